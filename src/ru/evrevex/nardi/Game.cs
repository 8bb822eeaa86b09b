/*
 * Runs one nardi match, either against the computer or hotseat, and drives the board view through
 * ParentAdvanced.DoGlobalEvent. OnEnter resets the flags and asks for the board. End then reacts
 * to "end_*" events: on end_game_created, InitAI restores a save or DiceFirstRoll starts a new
 * match. Each turn runs OnUpdate (consumes endOfTurn, DiceRoll), VisualRollDice, end_dice_rolled,
 * Roll, then PositionClick clicks or DoAI, MoveChip per step, and end_chip_moved until moveCtr
 * drains. All methods share the board, dice list and cube from Nardi.Instance. The match is saved
 * to two PlayerPrefs keys whose suffix is the hotseat flag, so hotseat and computer games keep
 * separate saves.
 */
using Extentions;
using Newtonsoft.Json;
using ru.evrevex.logic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// Takes button names through Btn and completion events through End, and only sends requests
    /// back to the view as named global events.
    /// </summary>
    public class Game : NardiUnityLogicAdvanced, ILogic, IUnityLogic
    {
        /// <summary>
        /// The same instance is reused across matches; OnEnter calls Init on it before anything
        /// else reads it.
        /// </summary>
        private INardiGame nardi = Nardi.Instance;
        protected bool interstitialPressed = false;
        protected bool failedReceiveInterstitial = false;
        protected bool interstitialShowing = false;
        /// <summary>
        /// Set by several handlers and by SetEndTurn, and consumed exactly once by the next
        /// OnUpdate, which clears it before rolling for the next player.
        /// </summary>
        protected bool EndOfTurn = false;
        public bool endOfTurn {
            get { return EndOfTurn; }
            set { EndOfTurn = value; }
        }
        /// <summary>
        /// Passed to the "init" logic when the interstitial finishes; set only by EndGame, for a
        /// human win against the computer or any hotseat win.
        /// </summary>
        private bool isWin = false;
        protected IAI ai = null;
        /// <summary>
        /// Chip positions recorded by the last ActivatePlayer call; PositionClick hands them to
        /// GetAvailableMoves when the two dice differ.
        /// </summary>
        private List<int> playersActiveChips = new List<int>();
        /// <summary>
        /// One flag per player index (0 and 1); hotseat keeps FirstRoll set until both entries are
        /// false.
        /// </summary>
        bool[] hotseatFirstRoll;
        /// <summary>
        /// Rebuilt from scratch on each DoAI call and filled by the AI's move generation.
        /// </summary>
        protected Dictionary<int, List<MovesTree>> movesTree;
        protected bool isPause = false;
        protected bool isDisp = false;
        protected bool isMenu = false;
        protected bool isLoaded = false;
        protected bool isMoving = false;
        protected bool callInterstitial = false;
        /// <summary>
        /// Targets of the currently selected chip; the first entry is the chip's own position.
        /// </summary>
        protected int[] posMoves = null;
        /// <summary>
        /// Saved with the game and restored by Load, so a pending double offer survives a restart;
        /// VisualRollDice and btn_RollBtn reset it to None.
        /// </summary>
        protected DoubleState doubleState = DoubleState.None;
        /// <summary>
        /// True while the computer has answered a human double with a beaver (OfferAIDouble result
        /// 2); btn_AcceptDouble then shows the dice instead of letting the computer play.
        /// </summary>
        protected bool isBeaver = false;
        /// <summary>
        /// Set by btn_MainMenu so the save written there is not wiped when the interstitial ends.
        /// </summary>
        bool menuPressed;
        /// <summary>
        /// Number of chip animations still pending: MoveChip adds one per accepted step, and
        /// end_chip_moved subtracts one. Only when it reaches zero does the turn continue.
        /// end_end_turn resets it before replaying the computer's moves.
        /// </summary>
        private int moveCtr = 0;
        private int side;
        /// <summary>
        /// Milliseconds of play, because OnUpdate adds Time.deltaTime * 1000; it stops growing
        /// while the app is in the background and is logged in ShowInterstitial.
        /// </summary>
        private float elapsedTimeInGame = 0;
        private bool isPauseGame;
        /// <summary>
        /// args[0], when present, is the hotseat flag; with no arguments the match is against the
        /// computer. Every flag is reset here because the same Game object is entered again on
        /// restart.
        /// </summary>
        public override void OnEnter(params object[] args)
        {
            interstitialPressed = false;
            interstitialShowing = false;
            failedReceiveInterstitial = false;
            callInterstitial = false;
            endOfTurn = false;
            menuPressed = false;
            isPauseGame = false;
            elapsedTimeInGame = 0;
            isPause = false;
            isDisp = false;
            isMenu = false;
            isMoving = false;
            isLoaded = false;
            isWin = false;
            nardi.Init();
            moveCtr = 0;
            hotseatFirstRoll = new bool[] { true, true };
            doubleState = DoubleState.None;
            isBeaver = false;
            side = PlayerPrefs.GetInt("side", 0);
            nardi.IsHotseat = args.Length > 0 && (bool)args[0];
            if (PlayerPrefs.GetInt("rnd", 0) != 1)
                Dice.IsLocal = true;
            ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
            // Setup continues when End receives end_game_created.
            ParentAdvanced.DoGlobalEvent(this, "on_create_game", nardi.IsHotseat, string.Empty);
            Dice.IsLocal = true;
            ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", args: new object[] { true });
        }

        /// <summary>
        /// Player is flipped first, so Dice.Roll gets the player who just finished. Example: Player
        /// 0 becomes 1, and Roll receives 0. SetDices then loads both values into the game's dice
        /// list used for move checks.
        /// </summary>
        private void DiceRoll()
        {
            nardi.Player = nardi.MoveRules.OppositePlayer(nardi.Player);
            Dice.Roll(nardi.IsHotseat, nardi.MoveRules.OppositePlayer(nardi.Player));
            nardi.SetDices(Dice.D1, Dice.D2);
        }

        /// <summary>
        /// The third argument picks the side the dice appear on. In hotseat it is the real player.
        /// Against the computer with side 0 it is the player; otherwise it is the opposite player,
        /// so the user's colour always sits on the same screen side.
        /// </summary>
        private void VisualRollDice()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.IsHotseat ? nardi.Player : PlayerPrefs.GetInt("side", 0) == 0 ? nardi.Player : nardi.MoveRules.OppositePlayer(nardi.Player));
            doubleState = DoubleState.None;
        }

        private void DiceFirstRoll()
        {
            Dice.FirstRoll();
            // The higher first die decides who starts. Dice.FirstRoll rerolls a pair, so only test dice
            // can be equal, and then the player is left unchanged.
            if (Dice.D1 > Dice.D2)
                nardi.Player = nardi.Computer;
            else if (Dice.D1 < Dice.D2)
                nardi.Player = nardi.Human;
            // With side not 0 against the computer, the two dice are passed in swapped order, so
            // each die shows on its owner's screen side.
            ParentAdvanced.DoGlobalEvent(this, "on_dice_first_rolled", nardi.IsHotseat ? Dice.D1 : PlayerPrefs.GetInt("side", 0) == 0 ? Dice.D1 : Dice.D2, nardi.IsHotseat ? Dice.D2 : PlayerPrefs.GetInt("side", 0) == 0 ? Dice.D2 : Dice.D1);
        }

        /// <summary>
        /// args[0] is the button name; every press plays the button sound before the switch.
        /// </summary>
        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                // Wipes this mode's saved game, then re-enters the "game" logic with the same
                // hotseat flag, so a fresh match begins.
                case "btn_Restart":
                    nardi.MovesStack.Clear();
                    PlayerPrefs.SetString("savegamevar_hs_" + nardi.IsHotseat.ToString().ToLower(), string.Empty);
                    PlayerPrefs.SetString("savegameobj_hs_" + nardi.IsHotseat.ToString().ToLower(), string.Empty);
                    PlayerPrefs.Save();
                    ParentAdvanced.SetActiveLogic("game", nardi.IsHotseat);
                    break;
                case "btn_Resume":
                    isPause = false;
                    isMenu = false;
                    ParentAdvanced.DoGlobalEvent(this, "on_pause", isPause);
                    if (!nardi.IsHotseat)
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "StatBtn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;
                // Both names flip the same flag, so either button toggles the menu.
                case "btn_MenuOn":
                case "btn_MenuOff":
                    isMenu = !isMenu;
                    if (isMenu)
                    {
                        // An earlier on_btn_disable (leaving PVPMenu, a game's end) turned these off.
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "Resume", "MainMenu" });
                        ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    }
                    else
                        ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;
                // Closes the stats panel and saves before leaving; menuPressed keeps this save
                // when end_interstitial_showed or end_interstitial_not_loaded arrives.
                case "btn_MainMenu":
                    Btn("btn_CloseStat");
                    SaveGame();
                    menuPressed = true;
                    ShowInterstitial();
                    break;
                case "btn_Undo":
                    UndoMove();
                    break;
                // Toggle. Opening clears highlights, drops any selected chip and pauses. Closing
                // goes through btn_CloseStat, which clears isPause, so the on_pause broadcast
                // below sends false.
                case "btn_StatBtn":
                    isDisp = !isDisp;
                    if (isDisp)
                    {
                        ActivateMoves(new int[0]);
                        nardi.UnselectChip();
                        isPause = true;
                        ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispGame, Dice.NumOfRollsGame);
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "CloseStat", "StatBtn", "Player", "AI" });
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
                    }
                    else
                        Btn("btn_CloseStat");
                    ParentAdvanced.DoGlobalEvent(this, "on_pause", isPause);
                    break;
                // ActivatePlayer re-highlights the movable chips of the current player and also
                // clears isPause.
                case "btn_CloseStat":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_hide");
                    EnableUndoBtn();
                    if (!nardi.IsHotseat)
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "StatBtn" });
                    isPause = false;
                    isDisp = false;
                    ActivatePlayer(nardi.Player);
                    break;
                case "btn_Player":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispGame, Dice.NumOfRollsGame);
                    break;
                case "btn_AI":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispAIGame, Dice.NumOfRollsGame);
                    break;
                // The human confirms a double offer. This applies only against the computer, on
                // the human's turn, while the human holds the cube and the stake is below 64. The
                // cube leaves the human before the computer answers. Otherwise play stays paused.
                case "btn_YesDouble":
                    ActivateMoves(new int[0]);
                    nardi.UnselectChip();
                    isPause = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_request_double_message_hide");
                    if (!nardi.IsHotseat && nardi.Player == nardi.Human && nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64)
                    {
                        nardi.IsDoubleCubeMine = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
                        OfferAIDouble(false);
                    }
                    break;
                // The human declines to double, so the dice rolled in OnUpdate are simply shown.
                case "btn_NoDouble":
                    ParentAdvanced.DoGlobalEvent(this, "on_request_double_message_hide");
                    ActivatePlayer(nardi.Player);
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
                    isPause = false;
                    VisualRollDice();
                    break;
                // Pauses play and clears highlights while the double confirmation text is on
                // screen.
                case "btn_DoubleBet":
                    ActivateMoves(new int[0]);
                    nardi.UnselectChip();
                    isPause = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
                    ParentAdvanced.DoGlobalEvent(this, "on_request_double_message_show", TextManager.GetString("Do you really want to offer double?"));
                    break;
                // The dice for this turn were already rolled by DiceRoll in OnUpdate; choosing to
                // roll only reveals them.
                case "btn_RollBtn":
                    doubleState = DoubleState.None;
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
                    VisualRollDice();
                    break;
                // The human accepts a computer double and the stake doubles. In the normal case
                // the computer then plays its roll and the human takes the cube. After a computer
                // beaver, the stake doubles once more and the human's own dice are shown.
                case "btn_AcceptDouble":
                    ParentAdvanced.DoGlobalEvent(this, "on_double_message_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    DoubleMulti();
                    if (!isBeaver)
                    {
                        DoAI(false);
                        nardi.IsDoubleCubeMine = true;
                    }
                    else
                        VisualRollDice();
                    break;
                // Declining a double ends the match for the computer with a score of 1.
                case "btn_RejectDouble":
                    ParentAdvanced.DoGlobalEvent(this, "on_double_message_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    EndGame(nardi.Computer, true);
                    break;
                // The human redoubles: the stake doubles and the cube moves to the human before
                // the computer answers. Example: with a stake of 32, 32 * 2 = 64 fails the test
                // and the press does nothing.
                case "btn_DoubleDouble":
                    if ((nardi.DoubleMulti * 2) < 64)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_double_message_hide");
                        ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                        nardi.IsDoubleCubeMine = true;
                        nardi.DoubleMulti *= 2;
                        OfferAIDouble(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only requests loading; showing happens later in ShowInterstitial.
        /// </summary>
        protected void CallInterstitial()
        {
            if (Controller.AdsEnabled)
                ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }

        /// <summary>
        /// The ad result comes back as end_interstitial_showed, end_interstitial_not_loaded or
        /// end_interstitial_failed.
        /// </summary>
        protected void ShowInterstitial()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            MainSettings.GA.LogTiming("gametime", (long)elapsedTimeInGame, "singleplayer", "singleplayer");
            ParentAdvanced.DoGlobalEvent(this, "on_show_interstitial");
        }

        /// <summary>
        /// args[0] is the event name and args[1] an object[] of extra values; cases that read ea
        /// expect that array.
        /// </summary>
        public override void End(params object[] args)
        {
            UnityEngine.Debug.Log("-------------------" + args[0]);
            object[] ea = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_game_created":
                    ParentAdvanced.DoGlobalEvent(this, "on_reset_dices");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    // A restored board keeps its highlights; a new game starts with none.
                    if (!isLoaded)
                        ActivateMoves(new int[0]);
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });

                    CallInterstitial();
                    int maxLen = 15;
                    string my = Controller.UserName;
                    if (my.Length == 0)
                        my = "Player_" + UnityEngine.Random.Range(0, 99999);
                    if (maxLen < my.Length)
                        my = my.Substring(0, maxLen) + "...";
                    ParentAdvanced.DoGlobalEvent(this, "on_set_myname", string.Empty);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_name", string.Empty);
                    // The opponent panel reuses the game count with losses and computer mars, and
                    // shows 0 in place of a balance.
                    ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", Controller.Games, Controller.Wins, Controller.Mars, Controller.Balance);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", Controller.Games, Controller.Lose, Controller.AIMars, 0);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                    ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", args: new object[] { true });
                    ParentAdvanced.DoGlobalEvent(this, "on_double_reset_multi");
                    // InitAI loads any save, so the pip count below is taken from the restored
                    // board; a restored match returns before the first roll.
                    InitAI(nardi.Chips);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_pips", nardi.MoveRules.GetPipsCount());
                    if (isLoaded)
                        return;
                    DiceFirstRoll();
                    break;
                // Pauses the play-time counter in OnUpdate while the app is in the background.
                case "end_game_background":
                    isPauseGame = (bool)ea[0];
                    break;
                case "end_chip_restored":
                    if (!nardi.IsHotseat)
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "StatBtn" });
                    break;
                case "end_position_clicked":
                    ParentAdvanced.DoGlobalEvent(this, "on_ui_message_hide", string.Empty);
                    PositionClick((int)ea[0]);
                    break;
                // The condition holds in hotseat or on the human's turn. When the tapped position
                // is one that breaks the higher-die rule, a message appears and the delayed
                // end_late_hide_message removes it after two seconds.
                case "end_disable_position_clicked":
                    if ((!nardi.IsHotseat && nardi.Player == nardi.Human) || nardi.IsHotseat)
                        if (nardi.MovingChip != null)
                        {
                            int pos = (int)ea[0];
                            if (nardi.MoveRules.MaxMoveDisallowed.Contains(pos))
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_ui_message_show", TextManager.GetString("Higher dice must be used for move or you can make a full move with another checker"), string.Empty);
                                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2f, "end_late_hide_message");
                            }
                        }
                    break;
                case "end_restored_ai_turn":
                    // The AI may first offer a double.
                    if (ai.OfferDouble(nardi.DoubleMulti * 2))
                    {
                        doubleState = DoubleState.ResponseDouble;
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "DoubleDouble" });
                        ParentAdvanced.DoGlobalEvent(this, "on_double_message_show", nardi.DoubleMulti * 2);
                        ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    }
                    else
                        DoAI();
                    break;
                case "end_late_hide_message":
                    ParentAdvanced.DoGlobalEvent(this, "on_ui_message_hide", string.Empty);
                    break;
                case "end_dice_rolled":
                    Roll();
                    break;
                // OnUpdate's DiceRoll flips Player before rolling, so the first regular roll is
                // for the opposite of the player set by DiceFirstRoll.
                case "end_dice_first_rolled":
                    endOfTurn = true;
                    if (!nardi.IsHotseat)
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "StatBtn" });
                    break;
                case "end_app_save":
                    SaveGame();
                    break;
                // ea[0] must be true and ea[1] is a string array whose first element holds the
                // whole move list in 4-digit groups: 2 digits for the source unit and 2 for the
                // target. Example: "05080510" moves the top chip at 5 to 8, then the top chip at 5
                // to 10. An empty list ends the turn at once.
                case "end_end_turn":
                    if ((bool)ea[0])
                    {
                        string[] s = (string[])ea[1];
                        moveCtr = 0;
                        if (s[0].Length > 0)
                        {
                            int num = s[0].Length / 4;
                            for (int n = 0; n < num; n++)
                            {
                                var st = n * 4;
                                int index = int.Parse(s[0].Substring(0 + st, 2));
                                var val = int.Parse(s[0].Substring(2 + st, 2));
                                MoveChip(this.nardi.Board.units[index].Peek(), val, false, n, false);
                            }
                        }
                        else
                        {
                            endOfTurn = true;
                        }
                    }
                    break;
                // Each finished animation lowers moveCtr. When none remain, a human or hotseat
                // turn goes to PlayerChipMoved to check for further moves, while a computer turn
                // simply ends. Pips update after every single step.
                case "end_chip_moved":
                    isMoving = false;
                    moveCtr--;
                    UnityEngine.Debug.LogError("moveCtr: " + moveCtr);
                    if (moveCtr <= 0)
                    {
                        if (!nardi.IsHotseat)
                        {
                            if (nardi.Player == nardi.Human)
                                PlayerChipMoved();
                            else
                                endOfTurn = true;
                        }
                        else
                            PlayerChipMoved();
                    }
                    ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", nardi.Player, nardi.MoveRules.GetPlayerPipsCount(nardi.Player));
                    break;
                case "end_late_show_ad":
                    ShowInterstitial();
                    break;
                // Unless the player left through the main menu, the finished match's save is wiped
                // before returning to the "init" logic with isWin.
                case "end_interstitial_not_loaded":
                case "end_interstitial_showed":
                    if (!menuPressed)
                    {
                        PlayerPrefs.SetString("savegamevar_hs_" + nardi.IsHotseat.ToString().ToLower(), string.Empty);
                        PlayerPrefs.SetString("savegameobj_hs_" + nardi.IsHotseat.ToString().ToLower(), string.Empty);
                        PlayerPrefs.Save();
                    }
                    ParentAdvanced.SetActiveLogic("init", isWin);
                    break;
                case "end_interstitial_failed":
                    failedReceiveInterstitial = true;
                    break;
                // Clears every PlayerPrefs key, including both saves and the side setting, then
                // returns to the "init" logic.
                case "end_late_test":
                    PlayerPrefs.DeleteAll();
                    PlayerPrefs.Save();
                    Btn("btn_Menu");
                    ParentAdvanced.SetActiveLogic("init");
                    break;
            }
        }

        /// <summary>
        /// Runs every frame. A pending endOfTurn is processed before the timer and the Escape key
        /// are handled.
        /// </summary>
        public override void OnUpdate(params object[] args)
        {
            if (endOfTurn)
            {
                endOfTurn = false;
                ActivateMoves(new int[0]);
                nardi.MovesStack.Clear();
                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
                // Unit 24 + Player holds that player's borne-off chips: 24 for player 0 and 25 for
                // player 1. The check runs before DiceRoll flips Player, so it tests the player
                // who just moved.
                if (nardi.Board.units[24 + nardi.Player].Chips == 15)
                {
                    EndGame(nardi.Player);
                    return;
                }
                DiceRoll();
                // The human holding the cube chooses between rolling and offering a double.
                if (!nardi.IsHotseat && nardi.Player == nardi.Human && nardi.IsDoubleCubeMine && nardi.DoubleMulti < 64)
                    ParentAdvanced.DoGlobalEvent(this, "on_show_roll_btn", 0);
                else
                    VisualRollDice();
                nardi.MovesStack.Clear();
            }
            if (!isPauseGame)
                elapsedTimeInGame += Time.deltaTime * 1000;
            // Escape opens the menu, or closes the stats panel when that is open; both are ignored
            // while an ad is showing or queued.
            if (Input.GetKeyDown(KeyCode.Escape) && !interstitialShowing && !callInterstitial && !isDisp)
                Btn("btn_MenuOn");
            if (Input.GetKeyDown(KeyCode.Escape) && !interstitialShowing && !callInterstitial && isDisp)
                Btn("btn_CloseStat");
        }

        /// <summary>
        /// The second argument gives cube ownership from the user's side, so it is inverted when
        /// the side preference is not 0.
        /// </summary>
        private void DoubleMulti()
        {
            nardi.DoubleMulti *= 2;
            ParentAdvanced.DoGlobalEvent(this, "on_double_set_multi", nardi.DoubleMulti, PlayerPrefs.GetInt("side", 0) == 0 ? nardi.IsDoubleCubeMine : !nardi.IsDoubleCubeMine);
        }

        /// <summary>
        /// Result 1: the computer accepts, the stake doubles and the human's dice are shown. Result
        /// 2: it beavers, the stake doubles at once, and the human is asked to accept twice that
        /// with DoubleDouble disabled. Any value of 0 or less: it declines and the human wins one
        /// point. Example: stake 1, beaver makes 2, the message shows 4, and btn_AcceptDouble
        /// raises it to 4.
        /// </summary>
        private void OfferAIDouble(bool isBeaver = false)
        {
            int r = ai.ResponseToDouble(nardi.DoubleMulti * 2, isBeaver);
            if (r > 0)
            {
                if (r == 1)
                {
                    DoubleMulti();
                    this.isBeaver = false;
                    VisualRollDice();
                }
                else if (r == 2)
                {
                    nardi.DoubleMulti *= 2;
                    doubleState = DoubleState.ResponseBeaver;
                    this.isBeaver = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "DoubleDouble" });
                    ParentAdvanced.DoGlobalEvent(this, "on_double_message_show", nardi.DoubleMulti * 2);
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                }
            }
            else
            {
                EndGame(nardi.Human, true);
            }
        }

        /// <summary>
        /// Wipes this mode's save and disables the buttons. The score is 1 for a declined double,
        /// otherwise GetScoreWin; a score of 2 adds the mars text. Games, wins and mars are counted
        /// only against the computer. A computer win subtracts the score from AIScore, clamped at
        /// 0. After a one-second pause the ad is shown.
        /// </summary>
        private void EndGame(int winPlayer, bool rejected = false)
        {
            Dice.ResetGameStat();
            PlayerPrefs.SetString("savegamevar_hs_" + nardi.IsHotseat.ToString().ToLower(), string.Empty);
            PlayerPrefs.SetString("savegameobj_hs_" + nardi.IsHotseat.ToString().ToLower(), string.Empty);
            PlayerPrefs.Save();
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            int side = PlayerPrefs.GetInt("side", 0);
            // The human is White in hotseat, and against the computer when side is 0; the colour
            // names swap otherwise.
            string sMyWin = nardi.IsHotseat ? TextManager.GetString("White won!") : side == 0 ? TextManager.GetString("White won!") : TextManager.GetString("Black won!");
            string sOppWin = nardi.IsHotseat ? TextManager.GetString("Black won!") : side == 0 ? TextManager.GetString("Black won!") : TextManager.GetString("White won!");
            string message = winPlayer == nardi.Human ? sMyWin : sOppWin;
            int score = rejected ? 1 : nardi.MoveRules.GetScoreWin(winPlayer);
            if (!nardi.IsHotseat)
                Controller.Games++;
            if (score == 2)
            {
                message += TextManager.GetString("##Mars!");
            }
            if (!nardi.IsHotseat && winPlayer == nardi.Human)
            {
                Controller.AIScore += score;
                Controller.Wins++;
                isWin = true;
                if (score == 2)
                    Controller.Mars++;
            }
            else if (!nardi.IsHotseat && winPlayer == nardi.Computer)
            {
                Controller.AIScore -= score;
                if (score == 2)
                    Controller.AIMars++;
                if (Controller.AIScore < 0)
                    Controller.AIScore = 0;
            }
            else if (nardi.IsHotseat)
            {
                isWin = true;
            }

            // Leaderboard statistics are sent only after the cloud service has been initialised.
            if (Controller.IsInitedCloud)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_lb", new SetStatisticRequest(Controller.Games, Controller.AIScore, Controller.Wins, Controller.Mars, Controller.Oin, Controller.Koks).ToDictionary(), "GET");
            }
            ParentAdvanced.DoGlobalEvent(this, "on_message_show", message);
            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 1f, "end_late_show_ad");
            // Blocks the Escape handling in OnUpdate from here until the logic changes.
            callInterstitial = true;
        }

        /// <summary>
        /// Saves the current die values together with the board.
        /// </summary>
        private void SaveGame()
        {
            Save(nardi, new int[] { Dice.D1, Dice.D2 });
        }

        /// <summary>
        /// The "var" key holds the dice, the double state and the beaver flag, and the "obj" key
        /// holds the Nardi object. The cast needs the concrete Nardi type. IgnoreAndPopulate leaves
        /// default-valued members out of the JSON, and they take their defaults again when read
        /// back.
        /// </summary>
        private void Save(INardiGame n, int[] dices)
        {
            PlayerPrefs.SetString("savegamevar_hs_" + n.IsHotseat.ToString().ToLower(),
                JsonConvert.SerializeObject(new SaveGameVars
                {
                    Dices = dices,
                    DoubleState = doubleState,
                    IsBeaver = isBeaver
                }));
            PlayerPrefs.SetString("savegameobj_hs_" + n.IsHotseat.ToString().ToLower(),
                JsonConvert.SerializeObject((Nardi)n, Formatting.None, new JsonSerializerSettings()
                {
                    DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate
                }));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Both keys must be non-empty for a restore. The board is read back as JNardi and copied
        /// into the shared game. Any exception is only logged, so isLoaded stays false and the
        /// caller starts a new match.
        /// </summary>
        private void Load(bool hs)
        {
            try
            {
                var varGame = PlayerPrefs.GetString("savegamevar_hs_" + hs.ToString().ToLower(), string.Empty);
                var objGame = PlayerPrefs.GetString("savegameobj_hs_" + hs.ToString().ToLower(), string.Empty);
                if (varGame.Length > 0 && objGame.Length > 0)
                {
                    var vars = JsonConvert.DeserializeObject<SaveGameVars>(varGame);
                    Dice.D1 = vars.Dices[0];
                    Dice.D2 = vars.Dices[1];
                    doubleState = vars.DoubleState;
                    isBeaver = vars.IsBeaver;
                    var jnardi = JsonConvert.DeserializeObject<JNardi>(objGame);
                    ((Nardi)nardi).RestoreFromJson(jnardi);
                    RestoreDices();
                    isLoaded = true;
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Shows the saved dice on the same screen side VisualRollDice would use, and sets
        /// StaticHelpers.FDRolled.
        /// </summary>
        private void RestoreDices()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_dice_restored", Dice.D1, Dice.D2,
                   nardi.IsHotseat ? nardi.Player : PlayerPrefs.GetInt("side", 0) == 0 ? nardi.Player : nardi.MoveRules.OppositePlayer(nardi.Player));
            StaticHelpers.FDRolled = true;
        }

        /// <summary>
        /// Works in two clicks: the first selects a chip and highlights its targets, and the second
        /// moves it there or, on the same position, deselects it. Clicks are ignored while isMoving
        /// is set.
        /// </summary>
        protected virtual void PositionClick(int pos)
        {
            UnityEngine.Debug.LogError("Pos is :" + pos);
            if (isMoving)
                return;
            if (nardi.MovingChip == null)
            {
                if (nardi.Board.units[pos].Count > 0 && nardi.Dices.Count > 0)
                {
                    nardi.MovingChip = nardi.Board.units[pos].Peek();
                    // When two different dice are left and not all 15 chips are home, the targets
                    // come from GetAvailableMoves using the active chip list; otherwise from
                    // GetPossibleMovesForChip.
                    if (!nardi.IsDouble && nardi.Dices.Count > 1 && nardi.MoveRules.CountInHomeFull(nardi.Player) != 15)
                    {
                        posMoves = nardi.MoveRules.GetAvailableMoves(nardi.MovingChip, playersActiveChips);
                    }
                    else
                        posMoves = nardi.MoveRules.GetPossibleMovesForChip(nardi.MovingChip);
                    // The list starts with the chip's own position, so a length of one means
                    // there is no target, and the selection is dropped.
                    if (posMoves.Length > 1)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
                        nardi.MovingChip.Select = true;
                        ActivateMoves(posMoves);
                    }
                    else
                    {
                        nardi.MovingChip = null;
                    }
                }
            }
            else
            {
                var newPos = pos;
                var oldPos = nardi.MovingChip.Pos;
                if (newPos == oldPos)
                {
                    nardi.UnselectChip();
                    ActivateMoves(new int[0]);
                    if (nardi.Dices.Count > 0)
                        ActivatePlayer(nardi.Player);
                    EnableUndoBtn();
                    return;
                }
                // Units 26 and 27 are remapped to -1 and 24 so that newPos - oldPos counts pips.
                // Example: from 26 to 3 gives 3 - (-1) = 4.
                if (oldPos == 26)
                {
                    oldPos = -1;
                }
                if (oldPos == 27)
                {
                    oldPos = 24;
                }
                var logPos = newPos - oldPos;
                // For player 1 the distance is recomputed through ai.AILoop. This happens when
                // bearing off to 25 with all 15 chips home, or when the target is below 23 and the
                // start lies from 12 to 23.
                if (nardi.Player == 1)
                {
                    if (nardi.MoveRules.CountInHomeFull(nardi.Player) == 15 && newPos == 25)
                        logPos = newPos - ai.AILoop(nardi.Player, oldPos);
                    else if (newPos < 23 && oldPos <= 23 && oldPos >= 12)
                        logPos = ai.AILoop(nardi.Computer, newPos) - ai.AILoop(nardi.Computer, oldPos);
                }
                // SplitMove returns the path as a list of positions, and each neighbouring pair is
                // played as its own MoveChip step. Example: [3, 7, 12] plays 3→7, then 7→12.
                var listMoves = nardi.MoveRules.SplitMove(nardi.MovingChip, newPos, logPos);
                for (int i = 0; i < listMoves.Count - 1; i++)
                {
                    MoveChip(nardi.Board.units[listMoves[i]].Peek(), listMoves[i + 1]);
                }
                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
                ActivateMoves(new int[0]);
                // Without doubles, dice are spent by distance. With dice 5 and 2, a distance of 7
                // clears both. A distance of 6 (over the larger die, under the sum) also clears
                // both. A distance of 2 removes the 2, and a distance of 3 or 1 removes the 5.
                if (nardi.Dices.Count == 2 || (nardi.Dices.Count == 1 && nardi.DoubleCntr == 0))
                {
                    // For the computer bearing off onto 25, a distance one above a die or the sum
                    // is cut by one. Example: dice 4 and 2 with distance 5 becomes 4.
                    if (nardi.Player == nardi.Computer)
                        if (newPos == 25)
                        {
                            if (logPos == Dice.D1 + Dice.D2 + 1 || logPos == Dice.D1 + 1 || logPos == Dice.D2 + 1)
                                logPos--;
                        }
                    if (logPos == Dice.D1 + Dice.D2)
                        nardi.Dices.Clear();
                    else if (logPos > nardi.Dices.Max() && logPos < Dice.D1 + Dice.D2)
                        nardi.Dices.Clear();
                    else
                    {
                        if (logPos < nardi.Dices.Min() || (logPos > nardi.Dices.Min() && logPos < nardi.Dices.Max()))
                            logPos = nardi.Dices.Max();
                        nardi.Dices.Remove(logPos);
                    }
                }
                else if (nardi.Dices.Count == 1 && nardi.DoubleCntr > 0)
                {
                    if (nardi.Player == 1)
                    {
                        // For player 1 a distance with remainder 1 is cut by one first. Example:
                        // die 3 and distance 7 become 6, costing 2 uses.
                        if ((logPos % nardi.DoubleDice == 1) || (nardi.DoubleDice == 1 && newPos == 25))
                            logPos--;
                    }
                    nardi.DoubleCntr -= Mathf.CeilToInt(logPos / (float)nardi.DoubleDice);
                    // On the first roll, 6-6 ends after two uses: the counter is forced from 2 to
                    // 0.
                    if (nardi.FirstRoll && Dice.D1 == Dice.D2 && Dice.D1 == 6 && nardi.DoubleCntr == 2)
                        nardi.DoubleCntr = 0;
                    if (nardi.DoubleCntr == 0)
                        nardi.Dices.Remove(nardi.Dices[0]);
                }
                // The start implied by newPos - logPos is compared with ai.AILoop(nardi.Player,
                // 0); a match counts one more chip taken from the head, which UndoMove gives back.
                if (newPos - logPos == ai.AILoop(nardi.Player, 0))
                    nardi.TakenFromHead++;
                // Cleared by end_chip_moved; until then further clicks are ignored.
                isMoving = true;
                nardi.UnselectChip();
            }
        }

        /// <summary>
        /// Called once the last animation of a human or hotseat move has finished. If dice remain,
        /// the movable chips are re-highlighted and the turn ends only when none can move. With no
        /// dice left, the turn ends.
        /// </summary>
        protected virtual void PlayerChipMoved()
        {
            bool end = false;
            if (nardi.Dices.Count > 0)
            {
                var pchips = ActivatePlayer(nardi.Player);
                end = !nardi.MoveRules.CheckPossibleMoves(pchips);
                if (end)
                    SetEndTurn();
                else
                {
                    if (!nardi.IsHotseat)
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "StatBtn" });
                    EnableUndoBtn();
                }
            }
            else
            {
                SetEndTurn();
            }
        }

        /// <summary>
        /// Against the computer FirstRoll clears after the first turn that ends here. In hotseat it
        /// clears only once both players have ended a turn. Example: player 0 gives [false, true],
        /// FirstRoll stays set, then player 1 gives [false, false].
        /// </summary>
        private void SetEndTurn()
        {
            endOfTurn = true;
            if (!nardi.IsHotseat)
                nardi.FirstRoll = false;
            else if (nardi.FirstRoll)
            {
                hotseatFirstRoll[nardi.Player] = false;
                if (hotseatFirstRoll.All(f => !f))
                    nardi.FirstRoll = false;
            }
        }

        /// <summary>
        /// Creates a new AI, then tries to restore this mode's save; ai.Init runs only after Load.
        /// A restored game gets its chip views and, when the stake is above 1, the cube display. A
        /// new game starts with cleared dice statistics.
        /// </summary>
        protected virtual void InitAI(ChipModel[] chips)
        {
            ai = new AI();
            Load(nardi.IsHotseat);
            if (isLoaded)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_restore_chips", nardi.Chips);
                if (nardi.DoubleMulti > 1)
                {
                    ParentAdvanced.DoGlobalEvent(this, "on_double_set_multi", nardi.DoubleMulti, PlayerPrefs.GetInt("side", 0) == 0 ? nardi.IsDoubleCubeMine : !nardi.IsDoubleCubeMine);
                }
            }
            else
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
                Dice.ResetGameStat();
            }
            ai.Init();
            if (isLoaded)
            {
                // Undo is offered only when the restored move stack is non-empty and it is either
                // hotseat or player 0's turn.
                if ((!nardi.IsHotseat && nardi.MovesStack.Count > 0 && nardi.Player == 0) || (nardi.IsHotseat && nardi.MovesStack.Count > 0))
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "Undo" });
                else
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
                if (!nardi.IsHotseat)
                {
                    // A restored computer turn, or a human turn with no legal move, goes to the
                    // AI once the new chips and panels have taken on_create_game (a frame later).
                    if (nardi.Computer == nardi.Player || !nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Human, true)))
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 0f, "end_restored_ai_turn");
                    else
                    {
                        ai.maxChain = 1;
                        // While a double request is pending, the human's chips stay unhighlighted.
                        if (doubleState != DoubleState.ReqDouble)
                            ActivatePlayer(nardi.Player);
                    }
                }
                else
                {
                    if (nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Player, true)))
                    {
                        ai.maxChain = 1;
                        ActivatePlayer(nardi.Player);
                    }
                    else
                        endOfTurn = true;
                }
            }
            else
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
            }
        }

        /// <summary>
        /// Does nothing if there is no move, the game is paused, or it is the computer's turn
        /// against the computer. The last move and any hit it made are played back with isUndo, so
        /// the stack gains no new entry.
        /// </summary>
        protected virtual void UndoMove()
        {
            if (nardi.MovesStack.Count == 0)
                return;
            if (isPause)
                return;
            if (!nardi.IsHotseat && nardi.Player != nardi.Human)
                return;
            ActivateMoves(new int[0]);
            var move = nardi.MovesStack.Pop();
            MoveChip(move.Chip, move.OldPos, true);
            if (move.HitMove != null)
                MoveChip(move.HitMove.Chip, move.HitMove.OldPos, true, isUndoHit: true);
            // With a double in progress (counter 1 to 3), uses are given back by distance. For a
            // bear-off to 24 + Player, player 0 rounds the distance up and player 1 measures from
            // OldPos + 13. A backward move for player 1 is unwrapped by 24. Example: double 2s,
            // player 0 moving 3→7, gets back 2.
            if (nardi.DoubleCntr > 0 && nardi.DoubleCntr < 4)
            {
                if (24 + nardi.Player == move.NewPos)
                {
                    if (nardi.Player == 0)
                        nardi.DoubleCntr += Mathf.CeilToInt((move.NewPos - move.OldPos) / (float)nardi.DoubleDice);
                    else
                        nardi.DoubleCntr += Mathf.CeilToInt((move.NewPos - (move.OldPos + 13)) / (float)nardi.DoubleDice);
                }
                else if (nardi.Player == 1 && move.OldPos > move.NewPos)
                    nardi.DoubleCntr += (move.NewPos - (move.OldPos - 24)) / nardi.DoubleDice;
                else
                    nardi.DoubleCntr += (move.NewPos - move.OldPos) / nardi.DoubleDice;
            }
            else
            {
                // Otherwise the missing die is returned, D1 checked before D2.
                if (!nardi.Dices.Contains(Dice.D1))
                    nardi.Dices.Add(Dice.D1);
                else if (!nardi.Dices.Contains(Dice.D2))
                    nardi.Dices.Add(Dice.D2);
            }
            nardi.UnselectChip();
            if (nardi.TakenFromHead > 0)
            {
                if (move.OldPos == 0 || move.OldPos == 12)
                    nardi.TakenFromHead--;
            }
            ActivatePlayer(nardi.Player);
            // Undo is turned off after every undo; EnableUndoBtn, called from PlayerChipMoved and
            // btn_CloseStat, turns it back on while moves remain.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo" });
        }

        /// <summary>
        /// Only ever enables the button: in hotseat whenever moves are stacked, against the
        /// computer only on player 0's turn.
        /// </summary>
        private void EnableUndoBtn()
        {
            if ((!nardi.IsHotseat && nardi.MovesStack.Count > 0 && nardi.Player == 0) || (nardi.IsHotseat && nardi.MovesStack.Count > 0))
                ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "Undo" });
        }

        /// <summary>
        /// The AI plans with the remaining dice. ai.moves is cleared and then filled by
        /// BoardPostpass with the chosen source and target numbers. Each number is written as two
        /// digits and the digits are joined, so s[0] in end_end_turn holds the whole sequence.
        /// Example: {5, 8, 5, 10} becomes "05080510".
        /// </summary>
        private void DoAI(bool test = false)
        {
            ai.moves = nardi.Dices.ToArray();
            movesTree = new Dictionary<int, List<MovesTree>>();
            ai.maxChain = 0;
            ai.BoardPrepass();
            ai.GenerateMoves(1, false, 0, movesTree, test);
            ai.moves = new int[0];
            ai.BoardPostpass(movesTree, -1, test);
            var ms = new string[ai.moves.Length];
            for (int i = 0; i < ms.Length; i++)
            {
                ms[i] = ai.moves[i].ToString("D2");
            }
            var vs = string.Join(string.Empty, ms);
            End("end_end_turn", new object[] { true, vs.Split('|') });
        }

        /// <summary>
        /// Runs once the dice are shown. The computer plays through DoAI. A human or hotseat player
        /// is first checked against all of their chip positions: with no legal move the turn ends,
        /// otherwise the movable chips are highlighted.
        /// </summary>
        protected virtual void Roll()
        {
            if (!nardi.IsHotseat)
            {
                if (nardi.Computer == nardi.Player)
                    DoAI();
                else
                    if (!nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Human, true)))
                    endOfTurn = true;
                else
                {
                    ai.maxChain = 1;
                    ActivatePlayer(nardi.Player);
                }
            }
            else
            {
                if (nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Player, true)))
                {
                    ai.maxChain = 1;
                    ActivatePlayer(nardi.Player);
                }
                else
                    endOfTurn = true;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the target equals the current position, CanPlace
        /// rejects it, player 0 goes beyond 24, or the chip is not on top of its unit. A chip with
        /// a negative Pos is not taken from any unit.
        /// </summary>
        public virtual bool MoveChip(ChipModel chip, int pos, bool isUndo = false, int num = 0, bool isUndoHit = false)
        {
            if (chip.Equals(null))
                return false;
            if (pos == chip.Pos)
                return false;
            bool isHitOpp = false;
            if (!nardi.MoveRules.CanPlace(chip, pos))
                return false;

            if (nardi.Player == 0 && pos > 24)
                return false;
            if (chip.Pos > -1)
            {
                var u = nardi.Board.units[chip.Pos];
                if (u.Count > 0 && !(u.Peek().Equals(chip)))
                    return false;
                u.Pop();
            }
            ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");

            Move hitChip = null;
            // The count before the push is the slot the chip will take, and the same value goes
            // into CPos.
            ParentAdvanced.DoGlobalEvent(this, "on_mv_ch", chip, pos, nardi.Board.units[pos].Count, isHitOpp || isUndoHit);
            nardi.Board.units[pos].Push(chip);
            chip.CPos = nardi.Board.units[pos].Count - 1;
            if (!isUndo)
                nardi.MovesStack.Push(new Move(chip, chip.Pos, pos, hitChip));
            chip.Pos = pos;
            moveCtr++;
            return true;
        }

        /// <summary>
        /// Callers pass an empty array to clear all target highlights.
        /// </summary>
        protected virtual void ActivateMoves(int[] moves)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_active_moves", moves);
        }

        /// <summary>
        /// Always clears isPause, which btn_CloseStat and btn_NoDouble rely on. With check set it
        /// returns every position of the player's chips and highlights nothing; Roll and InitAI use
        /// it only to test for legal moves.
        /// </summary>
        protected virtual int[] ActivatePlayer(int pl, bool check = false)
        {
            List<int> pchips = new List<int>();
            isPause = false;
            pchips = nardi.MoveRules.GetPlayerChipsPositions(pl);
            playersActiveChips = pchips;
            // The active set, returned and shown, is narrowed to the chips with a move.
            if (!check)
            {
                playersActiveChips = nardi.MoveRules.GenerateAllAvailableMoves(playersActiveChips);
            }
            var active = check ? pchips : playersActiveChips;
            if (!check)
                ParentAdvanced.DoGlobalEvent(this, "on_active_player", active.ToArray());
            return active.ToArray();
        }

        /// <summary>
        /// JSON layout of the "var" save key, written by Save and read by Load, which uses Dices[0]
        /// and Dices[1] as the two dice.
        /// </summary>
        private class SaveGameVars
        {
            public int[] Dices { get; set; }
            public List<byte[]> DicePool_0 { get; set; }
            public List<byte[]> DicePool_1 { get; set; }
            public DoubleState DoubleState { get; set; }
            public bool IsBeaver { get; set; }
        }
    }
}
