/*
 * Runs the multiplayer end-of-game screen and the rematch handshake that can lead from it straight
 * into a new online game. OnEnter with a result and a game time stores them, sets the result text
 * and schedules the ad step. After the ad, or at once without ads, InitButtons unlocks the menu
 * and possibly Rematch. Network and UI results then arrive as End commands: rematch replies,
 * opponent data and game initialisation move the state on until a game is created and control
 * passes to "mp_start_game". Leaving goes through Exit, which returns to "init" and asks for a
 * disconnect.
 */
using System;
using System.Collections.Generic;
using ru.evrevex.logic;
using ru.evrevex.utils;
using UnityEngine;

namespace ru.evrevex.nardi

{
    public class BTEndResult : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Holds "end_end_turn" commands that arrive after the rematch game is initialised; they
        /// are handed to "mp_start_game" with the game parameters, so the next state receives them.
        /// </summary>
        private readonly Queue<object[]> storedCmdsForMp = new Queue<object[]>();
        protected INardiGame nardi = Nardi.Instance;

        /// <summary>
        /// Seconds to wait after a fresh entry before the ad step runs; passed to "on_wait_pause".
        /// </summary>
        protected readonly float showAdDelay = 3;
        private bool isLeaving = false;
        private bool afterAd = false;
        private string[] mpParams;
        private bool isInitedGame = false;

        /// <summary>
        /// The result data below, and oppIsHere and canMenu, are static, so they are shared by all
        /// instances of this class and keep their values when the state is entered again without
        /// new arguments.
        /// </summary>
        protected static TimeSpan gameTime;
        protected static GameResult gameRes;
        protected static string[] rolls;
        /// <summary>
        /// Drained by OnUpdate, one command per update.
        /// </summary>
        protected static Queue<object[]> endGameResQueue = new Queue<object[]>();

        protected bool canDC = false;
        protected bool isRematch = false;
        /// <summary>
        /// Set false once the opponent has timed out, lost the connection or refused or quit a
        /// rematch; while false, ChatBtn and Rematch are not enabled.
        /// </summary>
        protected static bool oppIsHere;
        /// <summary>
        /// Gates Btn: presses are ignored until InitButtons has run.
        /// </summary>
        protected static bool canMenu;
        protected bool isAd = false;

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_active_moves", new int[] { });

            // Two arguments, a GameResult and a TimeSpan, mark a fresh game end: the flags are
            // reset and the ad step is scheduled 3 seconds later. Any other count re-enters with
            // the stored result and unlocks the buttons at once.
            if (args.Length == 2)
            {
                gameRes = args[0] as GameResult;
                gameTime = (TimeSpan)args[1];
                isRematch = false;
                oppIsHere = true;
                canMenu = false;
                isAd = false;
                isLeaving = false;
                afterAd = false;

                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", showAdDelay, "end_late_show_ad");
            }
            else
            {
                InitButtons();
            }

            // Runs in both branches, so on re-entry the result text and panel are rebuilt from the
            // stored static result.
            SetEndGameView(gameRes);
        }

        public override void OnUpdate(params object[] args)
        {
            // At most one queued command is handled per update, so several queued commands are
            // spread over consecutive frames.
            if (endGameResQueue != null
                && endGameResQueue.Count > 0)
            {
                this.End(endGameResQueue.Dequeue());
            }
        }

        public override void Btn(params object[] args)
        {
            if (!canMenu)
            {
                return;
            }

            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");

            String btnName = (string)args[0];
            switch (btnName)
            {
                case "btn_MainMenu":
                    Exit();
                    break;
                case "btn_MenuOn":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "MenuOff" });
                    // ChatBtn is only offered while the opponent is still in the room.
                    if (oppIsHere)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "ChatBtn" });
                    }
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;
                case "btn_MenuOff":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "MenuOff", "ChatBtn", "StatBtn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "MenuOn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            // Turn ends are recorded here and still go through the switch, reaching base.End by
            // the default case.
            if (isInitedGame && "end_end_turn" == (string)args[0])
            {
                this.storedCmdsForMp.Enqueue(args);
            }
            // Null when the event carries no argument array; the cases that read data[0] need
            // one.
            object[] data = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_interstitial_showed":
                case "end_interstitial_not_loaded":
                    InitButtons();
                    break;
                case "end_late_show_ad":
                    // Without ads the buttons are unlocked directly; with ads, InitButtons waits
                    // for one of the two interstitial results above.
                    if (this.Controller.AdsEnabled)
                    {
                        ShowInterstitial();
                    }
                    else
                    {
                        InitButtons();
                    }
                    break;
                case "end_rematch_response":
                    // A rematch reply or invite clears the initialised flag, so later turn ends
                    // are no longer stored.
                    this.isInitedGame = false;
                    if ((bool)data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_wait");
                    }
                    else
                    {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_declined");
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Rematch", "ChatBtn" });
                    }
                    break;
                case "end_rematch_invite":
                    this.isInitedGame = false;
                    if ((bool)data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_invite");
                    }
                    else
                    {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_quit");
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Rematch", "ChatBtn" });
                    }
                    break;
                case "end_room_reconnect":
                    if (!(bool)data[0])
                    {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "ChatBtn" });
                    }
                    // afterAd becomes true only once InitButtons has run, so a reconnect during
                    // the ad wait does not unlock the buttons early.
                    if (this.afterAd)
                        InitButtons();
                    break;
                case "end_room_connect":
                    if (!(bool)data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "ChatBtn" });
                        // When this is a rematch, a failed connection ends the session through
                        // Exit.
                        if (this.isRematch)
                            Exit();
                    }
                    break;
                case "end_opponent_name_set":
                    // data[1] is a string array; index 1 holds "0" or "1", this player's side,
                    // and index 3, when present, holds two sides separated by ':', each with four
                    // comma-separated numbers.
                    if ((bool)data[0] && data.Length > 1)
                    {
                        string[] fields = ((string[])data[1]);
                        Debug.LogError(U.ToString(fields));
                        String[] stats = new String[1];

                        // Without a fourth field stats keeps its one-element array, and the Length
                        // == 2 check below skips the statistics.
                        if (fields.Length > 3)
                        {
                            stats = fields[3].Split(new char[] { ':' });
                        }
                        // Resets the game model for the rematch before the ready screen is shown.
                        this.PrepareRematch();
                        ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");

                        ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                        if (stats != null && stats.Length == 2)
                        {
                            // Example: fields[1] = "1" and fields[3] = "10,4,2,1:7,5,3,0" give
                            // stats ["10,4,2,1", "7,5,3,0"]; my reads stats[1] and opp reads
                            // stats[0], and each is parsed into four ints.
                            String[] my = stats[int.Parse(fields[1])].Split(new char[] { ',' });
                            String[] opp = stats[1 - int.Parse(fields[1])].Split(new char[] { ',' });

                            ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", int.Parse(my[0]), int.Parse(my[1]), int.Parse(my[2]), int.Parse(my[3]));
                            ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", int.Parse(opp[0]), int.Parse(opp[1]), int.Parse(opp[2]), int.Parse(opp[3]));
                        }
                        // Only Rdy is enabled, so from here the player can only confirm readiness.
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "Rdy" });
                    }
                    break;
                case "end_game_initialization":
                    if ((bool)data[0])
                    {
                        String[] par = ((string[])data[1]);
                        // mpParams is kept until "end_game_created" hands it to "mp_start_game".
                        this.mpParams = U.Copy(par, 0, par.Length - 1);
                        // From here on, "end_end_turn" commands are stored in storedCmdsForMp.
                        this.isInitedGame = true;
                        if (this.Controller.IsMoneyGame)
                        {
                            // At this step the bank shows both stakes, e.g. a cost of 50 shows
                            // 100; "end_game_created" later sets it to the single cost.
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                        }
                        // The rest of the setup runs 2 seconds later in "end_late_gameinit".
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2.0f, "end_late_gameinit");
                    }
                    else
                    {
                        this.Exit();
                    }
                    break;
                case "end_late_gameinit":
                    ParentAdvanced.DoGlobalEvent(this, "on_network_send_name", "SendName", StaticHelpers.MyName);
                    MainSettings.MPState = State.Playing;
                    ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
                    // The board is the player's saved choice, lowercased, so with none saved it is
                    // "standart_b"; otherwise it is the money game's name plus "_b".
                    ParentAdvanced.DoGlobalEvent(this, "on_create_game", true, Controller.UsingMyBoard ?
                            PlayerPrefs.GetString("choosen_board", "Standart_b").ToLower() :
                             nardi.MoneyGame.Name + "_b");
                    break;
                case "end_game_created":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                    if (this.Controller.IsMoneyGame)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost);
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                    }

                    ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", false);
                    // Requests an ad load only when ads are enabled, then switches to
                    // "mp_start_game", passing the parameters and the stored turn ends.
                    this.CallInterstitial();
                    ParentAdvanced.SetActiveLogic("mp_start_game", this.mpParams, storedCmdsForMp);
                    break;
                default:
                    base.End(args);
                    break;
            }
        }

        protected void Exit()
        {
            // Game time is logged in whole milliseconds, e.g. 2 min 5.5 s gives 125500.
            MainSettings.GA.LogTiming("gametime", (long)gameTime.TotalMilliseconds, "multiplayer", "multiplayer");
            ParentAdvanced.SetActiveLogic("init");
            ParentAdvanced.DoGlobalEvent(this, "on_photon_disconnect");
        }

        private void PrepareRematch()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_clear_roll_statistic");
            // RoomUUID is saved and restored, so the room identity survives nardi.Init.
            string uuid = this.nardi.RoomUUID;
            this.nardi.Init();
            this.nardi.RoomUUID = uuid;
            ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
        }

        private void SetEndGameView(GameResult gr)
        {
            // A state not listed here leaves ResultString unchanged, but the result is still
            // shown.
            switch (gr.ResultState)
            {
                case GameResultState.Win:
                    Win(gr);
                    break;
                case GameResultState.WinByTimeOut:
                    WinByTimeout(gr);
                    break;
                case GameResultState.Lose:
                    Lose(gr);
                    break;
                case GameResultState.LoseByTimeOut:
                    LoseByTimeOut(gr);
                    break;
                case GameResultState.WinByLeave:
                    WinByLeave(gr);
                    break;
                case GameResultState.Leave:
                    this.LeaveGame(gr);
                    break;
                case GameResultState.TimeOut:
                    this.TimeOut(gr);
                    break;
            }

            ParentAdvanced.DoGlobalEvent(this, "on_gameresult_show", gr);
        }

        private void Lose(GameResult gr)
        {
            canDC = true;

            String detail = String.Empty;

            // A score of 2 adds a "Gammon!" line above the main text, giving "Gammon!\nYou lost!"
            // in the current language.
            if (gr.Score == 2)
            {
                detail = TextManager.GetString("Gammon!") + "\n";
            }

            Debug.LogError("LOOOOOSER");
            String losttxt = TextManager.GetString("You lost!");

            gr.ResultString = detail + losttxt;
        }

        private void Win(GameResult gr)
        {
            canDC = true;
            String wontxt = TextManager.GetString("You won!");

            String detail = string.Empty;

            if (gr.Score == 2)
            {
                detail = detail + TextManager.GetString("Gammon!") + "\n";
            }

            Debug.LogError("WIN");

            gr.ResultString = detail + wontxt;

            // Of the outcomes here, only this one passes the score along with the lose notice.
            ParentAdvanced.DoGlobalEvent(this, "on_network_player_lose", TextManager.GetString("YouLose"), gr.Score);
        }

        private void LoseByTimeOut(GameResult gr)
        {
            // Both timeout outcomes mark the opponent as gone, which keeps Rematch and ChatBtn
            // off.
            oppIsHere = false;
            Debug.LogError("LoseByTimeOut");
            gr.ResultString = TextManager.GetString("You lost!") + "\n" + TextManager.GetString("Timed Out!");
        }

        private void TimeOut(GameResult gr)
        {
            oppIsHere = false;
            Debug.LogError("TimeOut");
            gr.ResultString = TextManager.GetString("You lost!") + "\n" + TextManager.GetString("Timed Out!");
        }

        private void WinByTimeout(GameResult gr)
        {
            Debug.LogError("WIN BY TIMEOUT");
            oppIsHere = false;
            gr.ResultString = TextManager.GetString("You won!") + "\n" + TextManager.GetString("Opponent Time Out!");
            ParentAdvanced.DoGlobalEvent(this, "on_network_player_lose", "YouLose");
        }

        private void LeaveGame(GameResult gr)
        {
            // Makes the next InitButtons call Exit instead of unlocking the buttons, so a player
            // who left returns to "init" after the ad step.
            isLeaving = true;
            gr.ResultString = TextManager.GetString("You Left!");
            ParentAdvanced.DoGlobalEvent(this, "on_network_player_leave", "LeaveGame");
        }

        private void WinByLeave(GameResult gr)
        {
            Debug.LogError("WIN_BY_LEAVE");
            string detail = string.Empty;
            string wontxt = string.Empty;
            // wontxt stays empty, so the text is only the connection-lost string.
            oppIsHere = false;
            detail = TextManager.GetString("Conection lost");
            gr.ResultString = detail + wontxt;
        }

        protected void CallInterstitial()
        {
            // Called when a new game is created; with ads off, no load is requested.
            if (!this.Controller.AdsEnabled)
            {
                return;
            }

            ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }

        protected void ShowInterstitial()
        {
            // Buttons are disabled and messages and the menu hidden before the ad is shown.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_show_interstitial");
        }

        protected void InitButtons()
        {
            // A player who left never gets the buttons; Exit takes them back to "init".
            if (isLeaving)
            {
                this.Exit();
                return;
            }
            canMenu = true;
            // afterAd lets a later "end_room_reconnect" call InitButtons again.
            afterAd = true;

            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "MenuOn", "MainMenu" });

            // && binds before ||, so this reads (money game and balance at least the cost) or not
            // a money game; e.g. a cost of 100 with a balance of 80 offers no Rematch.
            if (this.Controller.IsMoneyGame && this.Controller.Balance >= this.Controller.CurrentMoneyGame.Cost || !this.Controller.IsMoneyGame)
            {
                // Rematch is also held back over Bluetooth, once a rematch is under way, and after
                // the opponent has gone.
                if (!StaticHelpers.IsBT && !isRematch && oppIsHere)
                {
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[] { "Rematch" });
                }
            }

        }

        /// <summary>
        /// Also disconnects Photon, as Exit does, unless the rematch game was initialised and goes
        /// on in "mp_start_game" over the same connection.
        /// </summary>
        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_gameresult_hide");
            if (!isInitedGame)
                ParentAdvanced.DoGlobalEvent(this, "on_photon_disconnect");
        }
    }
}
