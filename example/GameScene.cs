/*
 * Builds the game screen under one "GameScreen" root. A helper adds each part: the board and its
 * chip template, two dice sets, the player panel, the menu, the message panels, the doubling
 * dialogs, the board buttons and the ads object. The helpers share nothing but the scene.
 * BuildMenuPanel looks up "UIBotPanel" by name, so BuildBotPanel has to run first. The match
 * builder later finds "GameScreen" and "UIBotPanel" the same way. Button puts the Button component
 * on the named object and its label on a child, so labels are fetched with GetComponentInChildren.
 */
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// Only one step of the order matters: if the bot panel were built after the menu,
    /// GameObject.Find in BuildMenuPanel would give null and the build would throw.
    /// </summary>
    static partial void BuildGameScreen()
    {
        GameObject root = new GameObject("GameScreen");
        BuildBoard(root);
        // Both sets are built the same way; only ignoreFirstRoll differs, false here and true for
        // "Dice".
        BuildDice(root, "FirstRollDice", false);
        BuildDice(root, "Dice", true);
        BuildBotPanel(root);
        BuildMenuPanel(root);
        BuildMessages(root);
        BuildDoubleDialogs(root);

        // Undo and the statistics button stay on the board whatever panel is open.
        UIComponent gameButtons = Child(root, "GameButtons").AddComponent<UIComponent>();
        // Undo and StatBtn are children of root itself, not of GameButtons; only this list links
        // them to that component.
        gameButtons.buttons.Add(Button(root, "Undo"));
        gameButtons.buttons.Add(Button(root, "StatBtn"));

        // The Ads object gets only this assigner.
        Child(root, "Ads").AddComponent<InterstitialAssigner>();
    }

    /// <summary>
    /// Builds the chip template and the board view that is given it.
    /// </summary>
    private static void BuildBoard(GameObject root)
    {
        GameObject chip = new GameObject("Chip");
        chip.AddComponent<AudioSource>();
        ChipView view = chip.AddComponent<ChipView>();
        view.SpriteRenderer = chip.AddComponent<SpriteRenderer>();
        // Selector is a second SpriteRenderer, on a child, apart from the chip's own renderer.
        view.Selector = Child(chip, "Selector").AddComponent<SpriteRenderer>();
        view.MoveChipLerpSpeed = 3f;
        view.MoveDelay = 0.2f;
        // The same chip object is registered as the "Chip" resource and also stored as the board's
        // ChipPrefab.
        Engine.AddResource("Chip", chip);

        BoardView board = Child(root, "Board").AddComponent<BoardView>();
        board.ChipPrefab = chip;
        board.BoardText = Child(board.gameObject, "Board").AddComponent<TextMesh>();
        board.WhitePips = Child(board.gameObject, "WhitePips").AddComponent<TextMesh>();
        board.BlackPips = Child(board.gameObject, "BlackPips").AddComponent<TextMesh>();
    }

    /// <summary>
    /// One set of dice plays the first roll, the other the turns' rolls.
    /// </summary>
    private static void BuildDice(GameObject root, string name, bool turnRolls)
    {
        // Everything for one set hangs under this child of root, named by the caller.
        GameObject dice = Child(root, name);
        dice.AddComponent<AudioSource>();
        DiceComponent component = dice.AddComponent<DiceComponent>();
        // FirstRollDice gets false and Dice gets true.
        component.ignoreFirstRoll = turnRolls;
        component.Dice1 = Child(dice, "Dice1").AddComponent<SpriteRenderer>();
        component.Dice2 = Child(dice, "Dice2").AddComponent<SpriteRenderer>();
        // Index 0 is the player's side and index 1 the computer's.
        component.positions = new[] { Child(dice, "PlayerSide"), Child(dice, "ComputerSide") };
        // Each face gets its own six-frame array, because Frames returns a new array on every
        // call.
        component.DiceAnim1 = Frames();
        component.DiceAnim2 = Frames();
        component.DiceAnim3 = Frames();
        component.DiceAnim4 = Frames();
        component.DiceAnim5 = Frames();
        component.DiceAnim6 = Frames();
        // DiceAssigner is added last, after every field above is filled.
        dice.AddComponent<DiceAssigner>();
    }

    /// <summary>
    /// Returns a new array of six sprites, each made with no texture and a zero-size rect.
    /// </summary>
    private static Sprite[] Frames()
    {
        Sprite[] frames = new Sprite[6];
        for (int i = 0; i < frames.Length; i++)
            frames[i] = Sprite.Create(null, new Rect(0, 0, 0, 0), Vector2.zero);
        return frames;
    }

    private static void BuildBotPanel(GameObject root)
    {
        GameObject panelObject = Child(root, "UIBotPanel");
        UIBotPanel panel = panelObject.AddComponent<UIBotPanel>();
        GameObject ui = Child(panelObject, "BotPanelUI");
        ui.AddComponent<UIObject>();
        // The panel component sits on UIBotPanel, while its ThisUIObject is the BotPanelUI child,
        // which also gets a UIObject component.
        panel.ThisUIObject = ui;
        panel.MyName = Child(ui, "MyName").AddComponent<TextMesh>();
        panel.OppName = Child(ui, "OppName").AddComponent<TextMesh>();
        panel.MyAva = Child(ui, "MyAva").AddComponent<Image>();
        panel.OppAva = Child(ui, "OppAva").AddComponent<Image>();
        panel.MyBorder = Child(ui, "MyBorder").AddComponent<Image>();
        panel.OppBorder = Child(ui, "OppBorder").AddComponent<Image>();
        panel.MyBorderMask = Child(ui, "MyBorderMask").AddComponent<Image>();
        panel.OppBorderMask = Child(ui, "OppBorderMask").AddComponent<Image>();
        panel.ChatNewMsgSign = Child(ui, "ChatNewMsgSign").AddComponent<Image>();
        panel.MenuNewMsgSign = Child(ui, "MenuNewMsgSign").AddComponent<Image>();
        panel.Bank = Child(ui, "Bank").AddComponent<SpriteRenderer>();
        panel.BankText = Child(ui, "BankText").AddComponent<TextMesh>();
        panel.BankText.gameObject.AddComponent<MeshRenderer>();
        panel.BankAmount = Child(ui, "BankAmount").AddComponent<TextMesh>();
        panel.BankAmount.gameObject.AddComponent<MeshRenderer>();
        // Adding a RectTransform turns the child's Transform into a RectTransform, so the cube
        // anchors are UI rects.
        panel.Cube = Child(ui, "Cube").AddComponent<RectTransform>();
        panel.DefaultCube = Child(ui, "DefaultCube").AddComponent<RectTransform>();
        panel.MeCube = Child(ui, "MeCube").AddComponent<RectTransform>();
        panel.OppCube = Child(ui, "OppCube").AddComponent<RectTransform>();
        // BetMulti is a child of Cube, so its text moves with the cube.
        panel.BetMulti = Child(panel.Cube.gameObject, "BetMulti").AddComponent<Text>();
        // Only the three anchors get world positions, all at x 14: y 0 for the default, y -3 for
        // this player and y 3 for the opponent.
        panel.DefaultCube.position = new Vector3(14, 0, 0);
        panel.MeCube.position = new Vector3(14, -3, 0);
        panel.OppCube.position = new Vector3(14, 3, 0);
        // After BuildMenuPanel runs, the list holds MenuOn, MenuOff, ChatBtn and then Restart, the
        // fourth entry.
        panel.buttons.Add(Button(ui, "MenuOn"));
        panel.buttons.Add(Button(ui, "MenuOff"));
        Button chat = Button(ui, "ChatBtn");
        // The Image goes on the button's own object, so ChatBtn holds the button's graphic while
        // its label stays on the "Text" child.
        panel.ChatBtn = chat.gameObject.AddComponent<Image>();
        panel.buttons.Add(chat);
    }

    private static void BuildMenuPanel(GameObject root)
    {
        GameObject menuObject = Child(root, "UIMenu");
        UIMenu menu = menuObject.AddComponent<UIMenu>();
        menu.ThisUIObject = Child(menuObject, "MenuUI");
        // All three menu buttons are children of MenuUI, Restart included, even though Restart is
        // listed by another panel.
        Button resume = Button(menu.ThisUIObject, "Resume");
        Button restart = Button(menu.ThisUIObject, "Restart");
        Button mainMenu = Button(menu.ThisUIObject, "MainMenu");
        menu.ResumeBtnText = resume.GetComponentInChildren<Text>();
        menu.RestartBtnText = restart.GetComponentInChildren<Text>();
        menu.MainMenuBtnText = mainMenu.GetComponentInChildren<Text>();
        // This panel's list holds only Resume and MainMenu.
        menu.buttons.Add(resume);
        // The lookup on the next line finds the panel only if BuildBotPanel has run and its object
        // is active; otherwise GameObject.Find gives null and GetComponent throws.
        menu.buttons.Add(mainMenu);
        // Restart belongs to the player panel's menu buttons.
        GameObject.Find("UIBotPanel").GetComponent<UIBotPanel>().buttons.Add(restart);
    }

    private static void BuildMessages(GameObject root)
    {
        // The info panel and the insta panel have one shape: the view on a child of root, its UI
        // object under it and one Text inside that.
        GameObject info = Child(root, "UIInfoMsg");
        UIInfoMsg infoMsg = info.AddComponent<UIInfoMsg>();
        infoMsg.ThisUIObject = Child(info, "InfoUI");
        infoMsg.text = Child(infoMsg.ThisUIObject, "Info").AddComponent<Text>();

        GameObject insta = Child(root, "UIInstaMsg");
        UIInstaMsg instaMsg = insta.AddComponent<UIInstaMsg>();
        instaMsg.ThisUIObject = Child(insta, "InstaUI");
        instaMsg.text = Child(instaMsg.ThisUIObject, "Notice").AddComponent<Text>();

        GameObject messageObject = Child(root, "UIMessage");
        UIMessage message = messageObject.AddComponent<UIMessage>();
        // UIMessage keeps its panel in Message rather than ThisUIObject, and AgainBtn and MenuBtn
        // get no Button or label here.
        message.Message = Child(messageObject, "MessageUI");
        message.UIText = Child(message.Message, "Hint").AddComponent<Text>();
        message.AgainBtn = Child(message.Message, "AgainBtn");
        message.MenuBtn = Child(message.Message, "MenuBtn");
        messageObject.AddComponent<UIMessageAssigner>();

        GameObject rollObject = Child(root, "UIRollOrDouble");
        UIRollOrDouble roll = rollObject.AddComponent<UIRollOrDouble>();
        roll.ThisUIObject = Child(rollObject, "RollUI");
        roll.PanelPlayerPos = Child(roll.ThisUIObject, "PanelPlayer").AddComponent<RectTransform>();
        roll.PanelCompPos = Child(roll.ThisUIObject, "PanelComp").AddComponent<RectTransform>();
        // Both buttons are children of PanelPlayer; PanelComp gets no buttons here.
        Button rollButton = Button(roll.PanelPlayerPos.gameObject, "RollBtn");
        Button doubleButton = Button(roll.PanelPlayerPos.gameObject, "DoubleBet");
        roll.RollBtntext = rollButton.GetComponentInChildren<Text>();
        roll.DoubleBtntext = doubleButton.GetComponentInChildren<Text>();
        roll.buttons.Add(rollButton);
        roll.buttons.Add(doubleButton);
    }

    private static void BuildDoubleDialogs(GameObject root)
    {
        GameObject requestObject = Child(root, "UIRequestDoubleMsg");
        UIRequestDoubleMsg request = requestObject.AddComponent<UIRequestDoubleMsg>();
        request.ThisUIObject = Child(requestObject, "RequestUI");
        request.text = Child(request.ThisUIObject, "Question").AddComponent<Text>();
        request.buttons.Add(Button(request.ThisUIObject, "YesDouble"));
        request.buttons.Add(Button(request.ThisUIObject, "NoDouble"));
        // The labels are read by position right after the adds: 0 is YesDouble and 1 is NoDouble,
        // so changing the order of the adds would swap the labels.
        request.YesBtntext = request.buttons[0].GetComponentInChildren<Text>();
        request.NoBtntext = request.buttons[1].GetComponentInChildren<Text>();

        GameObject offerObject = Child(root, "UIDoubleMsg");
        UIDoubleMsg offer = offerObject.AddComponent<UIDoubleMsg>();
        offer.ThisUIObject = Child(offerObject, "OfferUI");
        offer.MainText = Child(offer.ThisUIObject, "Offer").AddComponent<Text>();
        offer.SecondText = Child(offer.ThisUIObject, "Stake").AddComponent<Text>();
        // doublMulti is the OfferedStake text, kept apart from MainText and SecondText.
        offer.doublMulti = Child(offer.ThisUIObject, "OfferedStake").AddComponent<Text>();
        offer.buttons.Add(Button(offer.ThisUIObject, "AcceptDouble"));
        offer.buttons.Add(Button(offer.ThisUIObject, "DoubleDouble"));
        offer.buttons.Add(Button(offer.ThisUIObject, "RejectDouble"));
        // The same rule as in the request dialog applies: index 0 is AcceptDouble, 1 is
        // DoubleDouble (the beaver label) and 2 is RejectDouble.
        offer.YesBtnText = offer.buttons[0].GetComponentInChildren<Text>();
        offer.BeaverBtnText = offer.buttons[1].GetComponentInChildren<Text>();
        offer.NoBtnText = offer.buttons[2].GetComponentInChildren<Text>();
    }

    /// <summary>
    /// A UI button with its label; the panel that lists it wires its click.
    /// </summary>
    private static Button Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        // The label's Text goes on a child named "Text"; the returned Button is the only component
        // this adds to the named object.
        Child(button, "Text").AddComponent<Text>();
        return button.AddComponent<Button>();
    }
}
