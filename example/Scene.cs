using UnityEngine;
using ru.evrevex.unity;
using UnityEngine.UI;

/// <summary>
/// What the game's scene holds: the objects, the game's components on them and their inspector
/// fields. Unity would load these from the scene file; here they are built in code.
/// </summary>
public static partial class Scene
{
    public static GameMainLogic Build()
    {
        GameObject logic = new GameObject("GameMainLogic");
        logic.AddComponent<MainSettings>().nameGame = "nardi";
        GameMainLogic main = logic.AddComponent<GameMainLogic>();
        new GameObject("Buttons").AddComponent<NativeButtonsBase>();
        new GameObject("WaitPause").AddComponent<WaitPauseAssigner>();
        BuildMainMenu();
        BuildGameScreen();
        BuildMenuScreens();
        BuildLobbyChat();
        BuildBackend();
        BuildBonus();
        BuildOnline();
        BuildBluetooth();
        BuildShop();
        BuildAccount();
        BuildEnd();
        BuildMatch();
        return main;
    }

    /// <summary>
    /// The board, dice and panels of a game (GameScene.cs).
    /// </summary>
    static partial void BuildGameScreen();

    /// <summary>
    /// The rules, settings and statistics screens of the main menu (MenuScenes.cs).
    /// </summary>
    static partial void BuildMenuScreens();

    /// <summary>
    /// The main menu's lobby chat (LobbyChatScene.cs).
    /// </summary>
    static partial void BuildLobbyChat();

    /// <summary>
    /// The backend's client and the records screen (BackendScene.cs).
    /// </summary>
    static partial void BuildBackend();

    /// <summary>
    /// The daily bonus and the rewarded video (BonusScene.cs).
    /// </summary>
    static partial void BuildBonus();

    /// <summary>
    /// The game server's connection and the money tables (OnlineScene.cs).
    /// </summary>
    static partial void BuildOnline();

    /// <summary>
    /// The Bluetooth transport (BluetoothScene.cs).
    /// </summary>
    static partial void BuildBluetooth();

    /// <summary>
    /// The billing wrapper, the shop and the fast-buy panel (ShopScene.cs).
    /// </summary>
    static partial void BuildShop();

    /// <summary>
    /// The account panel's controls and the sign-in objects (AccountScene.cs).
    /// </summary>
    static partial void BuildAccount();

    /// <summary>
    /// The result screen of a Bluetooth or online game and an online match's roll statistics
    /// (EndScene.cs).
    /// </summary>
    static partial void BuildEnd();

    /// <summary>
    /// An online match's search panel, turn timer, chat window and stats popups (MatchScene.cs).
    /// </summary>
    static partial void BuildMatch();

    private static void BuildMainMenu()
    {
        GameObject root = new GameObject("MainMenuRoot");
        Canvas canvas = root.AddComponent<Canvas>();
        GameObject viewObject = Child(root, "MainMenuView");
        MainMenuView view = viewObject.AddComponent<MainMenuView>();
        view.mainCanvas = canvas;
        view.mainMenuBtns = Buttons(view, viewObject, "btnOnePlayer", "btnTwoPlayer", "btnSocial", "btnRules", "btnLeaders", "btnOptions", "btnShop", "btnExit");
        // Each button passes its own name to the click handler, the name its animation is found by.
        view.twoPlayerBtns = Buttons(view, viewObject, "btnOnLineMode", "btnHotSeatMode", "btnBluetoothMode", "btnBack");
        view.onlineBtns = Buttons(view, viewObject, "btnRandomGame", "btnRatingGame");
        view.bluetoothBtns = Buttons(view, viewObject, "btnBluetoothCreate", "btnBluetoothJoin");
        view.optionsBtns = Buttons(view, viewObject, "btnSoundOpt", "btnHelpOpt", "btnRandomOrgOpt", "btnColorOpt", "btnAnalyticOpt", "btnAccount");
        view.soundOptText = view.optionsBtns[0].GetComponentInChildren<Text>();
        view.helpOptText = view.optionsBtns[1].GetComponentInChildren<Text>();
        view.rndOptText = view.optionsBtns[2].GetComponentInChildren<Text>();
        view.colorOptText = view.optionsBtns[3].GetComponentInChildren<Text>();

        GameObject status = Child(viewObject, "OnlineStatus");
        OnlineMsgView pvpmsg = status.AddComponent<OnlineMsgView>();
        pvpmsg.onlineBtn = view.twoPlayerBtns[0].GetComponent<Button>();
        pvpmsg.textBtn = view.twoPlayerBtns[0].GetComponentInChildren<Text>();
        pvpmsg.icon = Child(status, "Icon").AddComponent<Image>();
        pvpmsg.statusBar = Child(status, "StatusBar").AddComponent<Image>();
        pvpmsg.infoMsgBack = Child(status, "InfoMsgBack").AddComponent<Image>();
        pvpmsg.infoMsg = Child(status, "InfoMsg").AddComponent<Text>();
        view.pvpmsg = pvpmsg;
    }

    /// <summary>
    /// A button per name, each with its animation and its label; a click passes the button's name.
    /// </summary>
    private static GameObject[] Buttons(MainMenuView view, GameObject parent, params string[] names)
    {
        GameObject[] buttons = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            string click = names[i];
            buttons[i] = Child(parent, click);
            buttons[i].AddComponent<Animation>();
            buttons[i].AddComponent<Button>().onClick.AddListener(() => view.OnBtnClick(click));
            Child(buttons[i], "Text").AddComponent<Text>();
        }
        return buttons;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
