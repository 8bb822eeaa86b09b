/*
 * Runs the end-of-game screen for a networked match and carries the players from the result into a
 * rematch. OnEnter logs the result, sets the result text and schedules an optional ad. Button
 * presses and server replies then arrive through Btn and End as string commands, and End passes
 * what it does not handle to the base class. A rematch moves through invite or response, ready
 * flags, game initialization, delayed board creation and finally a switch to the start-game logic.
 * That last step hands over the parameters and any turn commands buffered in between.
 */
using ru.evrevex.nardi.Common.Nardi;
using ru.evrevex.utils;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace ru.evrevex.nardi
{
    /// <summary>
    /// End-screen logic for multiplayer games; it shares many flags, such as isRematch, oppIsHere
    /// and afterAd, with EndGameBase.
    /// </summary>
    public class MPEndResult : EndGameBase
    {
        /// <summary>
        /// Set only when the local player left; InitButtons then exits at once instead of offering
        /// buttons.
        /// </summary>
        bool isLeaving = false;
        /// <summary>
        /// Game parameters saved at "end_game_initialization" and handed to "mp_start_game" once
        /// the board exists.
        /// </summary>
        string[] mpParams;
        /// <summary>
        /// True between game initialization and a new rematch exchange; while it is set,
        /// "end_end_turn" commands are buffered.
        /// </summary>
        bool isInitedGame = false;
        /// <summary>
        /// Buffer for "end_end_turn" commands that arrive before the new game's logic is active; it
        /// is passed along with mpParams.
        /// </summary>
        Queue<object[]> storedCmdsForMp = new Queue<object[]>();

        public MPEndResult() : base(){}

        public override void OnEnter(params object[] args)
        {
            // Blocked while the result is being shown; Win and Lose set it back to true.
            canDC = false;

            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_chat_hide");
            // An empty array clears the highlighted moves on the board.
            ParentAdvanced.DoGlobalEvent(this, "on_active_moves", new int[0]);
            
            // Two arguments (result and game time) mean a fresh entry, which resets every rematch
            // and ad flag. Any other count reuses the gameRes already stored and only rebuilds the
            // buttons.
            if (args.Length == 2)
            {
                gameRes = args[0] as GameResult;
                gameTime = (TimeSpan)args[1];
                isShared = false;
                isRematch = false;
                oppIsHere = true;
                isAd = false;
                isLeaving = false;
                afterAd = false;
                // The analytics value is the win amount on a win, the win amount minus the stake
                // on a gammon or backgammon loss, and 0 on a plain loss. For example, a win amount
                // of 100 and a cost of 50 on a gammon loss logs 50 as "Sink".
                MainSettings.GA.LogEvent(new EventHitBuilder()
                    .SetEventCategory(!gameRes.Result && gameRes.Score > 1 ? "Sink" : "Income")
                    .SetEventAction(gameRes.ResultState.ToString() + (gameRes.Score > 1 ? " Gammon" : string.Empty))
                    .SetEventValue((long)(gameRes.Result ? (int)gameRes.WinAmount : gameRes.Score > 1 ? (int)gameRes.WinAmount - Controller.CurrentMoneyGame.Cost : 0))
                    .SetEventLabel("Game"));
                // The ad decision is deferred: after showAdDelay the pause sends
                // "end_late_show_ad" back into End.
                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", showAdDelay, "end_late_show_ad");
            }
            else
            {
                InitButtons();
            }

            SetEndGameView(gameRes);
        }

        public override void OnUpdate(params object[] args)
        {
            // Takes at most one queued result per frame, so a burst of queued results is handled
            // across several updates.
            if (endGameResQueue != null && endGameResQueue.Count > 0)
            {
                End(endGameResQueue.Dequeue());
            }
        }

        public override void Btn(params object[] args)
        {
            switch((string)args[0])
            {
                case "btn_Rematch":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    // Sends the rematch request. isRematch then keeps the Rematch button hidden in
                    // InitButtons and lets a failed room connect exit the screen.
                    ParentAdvanced.DoGlobalEvent(this, "on_send_collect", "10|1");
                    isRematch = true;
                    break;
                case "btn_RollStat":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    ParentAdvanced.SetActiveLogic("mp_end_stat");
                    break;
                case "btn_Rdy":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
                    // Tells the server this player is ready; only the Rdy button is disabled, so
                    // the other buttons stay usable.
                    ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "9");
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Rdy");
                    break;
                default:
                    base.Btn(args);
                    break;
            }
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            // Turn commands received after initialization are kept for the next game's logic; the
            // command still falls through to the switch below.
            if (isInitedGame && "end_end_turn" == (string)args[0])
            {
                storedCmdsForMp.Enqueue(args);
            }
            // Server replies carry an object array whose first item is a success flag and whose
            // second item is the split fields. Commands without that payload leave objs null.
            object[] objs = args.Length > 1 ? args[1] as object[] : null;
            switch ((string)args[0])
            {
                // Whether or not the interstitial loaded, the buttons are only offered once the ad
                // step has finished.
                case "end_interstitial_not_loaded":
                    InitButtons();
                    break;
                case "end_interstitial_showed":
                    isAd = true;
                    // afterAd lets a later room reconnect rebuild the buttons.
                    afterAd = true;
                    InitButtons();
                    break;
                case "end_late_show_ad":
                    // When ads are off the ad step is skipped and the buttons are shown straight
                    // away.
                    if (Controller.AdsEnabled)
                    {
                        ShowInterstitial();
                    }
                    else
                    {
                        InitButtons();
                    }
                    break;
                case "end_rematch_response":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Rematch", "ChatBtn");
                    // A new rematch exchange starts, so turn commands stop being buffered until
                    // the next initialization.
                    isInitedGame = false;
                    if ((bool)objs[0])
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_wait");
                    else
                        Exit();
                    break;
                case "end_rematch_invite":
                    isInitedGame = false;
                    if ((bool)objs[0])
                        ParentAdvanced.DoGlobalEvent(this, "on_gameresult_rematch_invite");
                    else
                        Exit();
                        break;
                // A failed reconnect marks the opponent as gone and disables chat; after an ad the
                // buttons are rebuilt so Rematch reflects that state.
                case "end_room_reconnect":
                    if (!(bool)objs[0])
                    {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "ChatBtn");
                    }
                    if (afterAd)
                    {
                        InitButtons();
                    }
                        break;
                case "end_room_connect":
                    if (!(bool)objs[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "ChatBtn");
                        // Losing the room while a rematch is pending leaves the screen, because
                        // the rematch can no longer proceed.
                        if (isRematch)
                        {
                            Exit();
                        }
                    }
                        break;
                case "end_opponent_name_set":
                        if ((bool)objs[0] && objs.Length > 1)
                        {
                        string[] fields = (string[])objs[1];
                        // fields[0] is this player's seat index, 0 or 1. The other seat is 1 -
                        // thisIdx.
                        int thisIdx = Int32.Parse(fields[0]);
                        Controller.MultiplayerID = thisIdx;
                        // Clearing the hashes first stops values from an earlier game surviving
                        // when this reply has no hash field.
                        StaticHelpers.MyHash = string.Empty;
                        StaticHelpers.OppHash = string.Empty;
                        string[] hashes = new string[2];
                        if (fields.Length > 3)
                        {
                            // The fourth field holds both players' hashes comma separated in seat
                            // order; hashes[thisIdx] is ours and hashes[1 - thisIdx] the
                            // opponent's.
                            hashes = fields[3].Split(',');
                            StaticHelpers.MyHash = hashes[thisIdx];
                            StaticHelpers.OppHash = hashes[1 - thisIdx];
                            ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
                        }

                        ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Rdy");
                        }

                        break;
                case "end_status_ready":
                        // A failed ready status ends the rematch attempt.
                        if (!(bool)objs[0])
                        {
                        Exit();
                        }

                        break;
                case "end_player_ready":
                        if ((bool)objs[0])
                        {
                        string[] fields = (string[])objs[1];
                        int thisIdx = Int32.Parse(fields[0]);
                        // fields[1] carries one ready digit per seat, ordered by seat index. With
                        // thisIdx 1 and "01", this player is ready and the opponent is not.
                        bool isThisReady = Int32.Parse(fields[1].Substring(thisIdx,1)) == 1;
                        bool isOppReady = Int32.Parse(fields[1].Substring(1 - thisIdx, 1)) == 1;
                        ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", isThisReady, isOppReady);
                        }

                        break;
                case "end_player_set_md5":
                        if ((bool)objs[0])
                        {
                        string[] fields = (string[])objs[1];
                        StaticHelpers.MyHash = string.Empty;
                        StaticHelpers.OppHash = string.Empty;
                        int thisIdx = Int32.Parse(fields[0]);
                        // Unlike the name reply, the hashes come in fields[1]. With seat 0 and
                        // "a,b", MyHash is "a" and OppHash is "b".
                        string[] hashes = fields[1].Split(',');
                        StaticHelpers.MyHash = hashes[thisIdx];
                        StaticHelpers.OppHash = hashes[1 - thisIdx];
                        ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
                        }
                        break;
                case "end_game_initialization":
                        if ((bool)objs[0])
                        {
                        string[] fields = (string[])objs[1];
                        // The fields are saved for "mp_start_game", and from here on
                        // "end_end_turn" commands are buffered.
                        mpParams = fields.Copy(0, fields.Length - 1);
                        isInitedGame = true;
                        if (Controller.IsMoneyGame)
                        {
                            // During initialization the bank is shown as twice the stake; after
                            // the game is created it is set to the stake alone.
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                        }
                        else
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                        }
                        // The board is built two seconds later, through "end_late_gameinit".
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2f, "end_late_gameinit");
                        }
                        else
                        {
                        Exit();
                        }
                        break;
                case "end_late_gameinit":
                    MainSettings.MPState = State.Playing;
                    ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
                    ParentAdvanced.DoGlobalEvent(this, "on_create_game",
                                                        true,
                                                        Controller.UsingMyBoard ? PlayerPrefs.GetString("choosen_board", "Standart_b").ToLower() :
                                                                                  nardi.MoneyGame.Name + "_b");
                    break;
                case "end_game_created":
                        ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
                        ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
                        if (Controller.IsMoneyGame)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost);
                        }
                        else
                        {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", false);
                        // Starts loading an interstitial for later, only when ads are enabled.
                        CallInterstitial();
                        // Hands control to the game logic along with the saved parameters and the
                        // turn commands received during setup.
                        ParentAdvanced.SetActiveLogic("mp_start_game", mpParams, storedCmdsForMp);
                        break;
                default:
                    base.End(args);
                    break;
            }
        }

        /// <summary>
        /// Resets the game model for a rematch. The room id is saved before Init and restored after
        /// it, so the same room stays in use.
        /// </summary>
        void PrepareRematch()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_clear_roll_statistic");
            var roomUUID = nardi.RoomUUID;
            nardi.Init();
            nardi.RoomUUID = roomUUID;
            ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
        }

        /// <summary>
        /// Fills gr.ResultString according to the outcome, then sends the roll statistics and shows
        /// the panel. Bar is shown as a plain loss, and states not listed leave the text unchanged.
        /// </summary>
        void SetEndGameView(GameResult gr)
        {
            switch(gr.ResultState)
            {
                case GameResultState.Win:
                case GameResultState.Mars:
                    Win(gr);
                    break;
                case GameResultState.Bar:
                    Lose(gr);
                    break;
                case GameResultState.WinByTimeOut:
                case GameResultState.TimeOutWin:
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
                case GameResultState.LoseByRejectDouble:
                    Lose(gr, true);
                    break;
                case GameResultState.WinByRejectDouble:
                    Win(gr, true);
                    break;
                case GameResultState.Leave:
                    LeaveGame(gr);
                    break;
                case GameResultState.TimeOut:
                    TimeOut(gr);
                    break;
            }
            GetExtraData(gr);
            ParentAdvanced.DoGlobalEvent(this, "on_gameresult_show", gr);
        }

        /// <summary>
        /// The prefix depends on the score: 2 gives "Gammon!", 3 gives "Backgammon!", and other
        /// scores give none. A rejected double replaces the score prefix.
        /// </summary>
        void Lose(GameResult gr, bool rejectDouble = false)
        {
            canDC = true;
            string detail = string.Empty;
            if (!rejectDouble)
            {
                if (gr.Score == 2)
                {
                    detail = TextManager.GetString("Gammon!") + "\n";
                }
                else if (gr.Score == 3)
                {
                    detail = TextManager.GetString("Backgammon!") + "\n";
                }
            }
            else
            {
                detail = TextManager.GetString("You rejected double") + "\n";
            }
            Debug.LogError("LOOOOOSER");
            string result = TextManager.GetString("You lost!");
            gr.ResultString = detail + result;
        }

        /// <summary>
        /// Mirrors Lose, except that a rejected double here means the opponent refused it.
        /// </summary>
        void Win(GameResult gr, bool rejectDouble = false)
        {
            canDC = true;
            string result = TextManager.GetString("You won!");
            string detail = string.Empty;
            if (!rejectDouble)
            {
                if (gr.Score == 2)
                {
                    detail = TextManager.GetString("Gammon!") + "\n";
                }
                else if (gr.Score == 3)
                {
                    detail = TextManager.GetString("Backgammon!") + "\n";
                }
            }
            else
            {
                detail = TextManager.GetString("Double rejected") + "\n";
            }
            Debug.LogError("WIN");
            gr.ResultString = detail + result;
        }
        /// <summary>
        /// Runs only when the result carries extra data; it stores the split roll strings in the
        /// shared rolls field and publishes them per player.
        /// </summary>
        void GetExtraData(GameResult gr)
        {
            if (gr.Data != null)
            {
                int thisIdx = gr.Data.PlayerIdx;
                rolls = gr.Data.Rolls.Split(',');
                ParentAdvanced.DoGlobalEvent(this, "on_populate_roll_statistic", GetRolls(rolls), thisIdx, StaticHelpers.MyName, StaticHelpers.OpponentName, StaticHelpers.MyHash, StaticHelpers.OppHash);
            }
        }

        /// <summary>
        /// data[0] and data[1] hold the two players' rolls, and only the part before the first ':'
        /// is used. Each pair of characters is one roll, so "3512" becomes "3-5" and "1-2".
        /// </summary>
        List<string[]> GetRolls(string[] data)
        {
            string[][] rolls = { data[0].Split(':'), data[1].Split(':') };
            List<string[]> res = new List<string[]>();

            for (int i = 0; i < rolls.Length; i++)
            {
                var r = rolls[i][0];

                List<string> list = new List<string>();

                for (int j = 0; j < r.Length; j += 2)
                {
                    list.Add(r[j].ToString() + "-" + r[j + 1].ToString());
                }

                res.Add(list.ToArray());
            }
            return res;
        }

        void LoseByTimeOut(GameResult gr)
        {
            // Clearing oppIsHere keeps the Rematch button hidden after any timeout or leave
            // outcome.
            oppIsHere = false;
            Debug.LogError("LoseByTimeOut");
            gr.ResultString = TextManager.GetString("You lost!") + "\n" + TextManager.GetString("Timed Out!");
        }

        void TimeOut(GameResult gr)
        {
            oppIsHere = false;
            Debug.LogError("TimeOut");
            // This text is literal and is not passed through TextManager.
            gr.ResultString = "Reconnect attempt failed.\nYour opponent was awarded a win";
        }

        void WinByTimeout(GameResult gr)
        {
            Debug.LogError("WIN BY TIMEOUT");
            oppIsHere = false;
            gr.ResultString = TextManager.GetString("You won!") + "\n" + TextManager.GetString("Opponent Time Out!");
        }

        void LeaveGame(GameResult gr)
        {   
            // Marks the leave so InitButtons exits the screen once the ad step ends; the
            // connection is then closed with disconnect code "3".
            isLeaving = true;
            gr.ResultString = TextManager.GetString("You Left!");
            oppIsHere = false;
            ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
            ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
        }

        void WinByLeave(GameResult gr)
        {
            Debug.LogError("WIN_BY_LEAVE");
            string result = string.Empty;
            string detail = string.Empty;
            oppIsHere = false;
            // When IsBT is set, the outcome is shown as a lost connection with no detail line.
            // Otherwise the surrender detail is appended directly after the win text.
            if (!StaticHelpers.IsBT)
            {
                result = TextManager.GetString("You won!");
                detail = TextManager.GetString("##Your opponent surrendered!");
            }
            else
            {
                result = TextManager.GetString("Conection lost");
            }

            gr.ResultString = result + detail;
        }


        protected void CallInterstitial()
        {
            if (!Controller.AdsEnabled)
                return;
            ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }

        protected void InitButtons()
        {
            // After the local player left, no buttons are offered and the screen exits.
            if (isLeaving)
            {
                Exit();
            }
            else
            {
                ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MenuOn", "MainMenu", "RollStat");
                // Rematch needs an affordable stake (or a free game), no rematch already
                // requested, the opponent still present and a live network. For example, a balance
                // of 40 against a cost of 50 hides it.
                if (((Controller.IsMoneyGame && Controller.Balance >= Controller.CurrentMoneyGame.Cost) || !Controller.IsMoneyGame)
                   && !isRematch && oppIsHere && StaticHelpers.NetworkIsConnected)
                {
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Rematch");
                }
            }
        }

        public override void OnExit(params object[] args)
        {
            // Hides the result panel whether the screen ends by Exit or by switching to another
            // logic.
            ParentAdvanced.DoGlobalEvent(this, "on_gameresult_hide");
        }
    }
}
