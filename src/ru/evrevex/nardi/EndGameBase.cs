/*
 * Serves as the shared base for the screens shown after an online game ends. Several fields are
 * static, so the game time, result, rolls, queued rematch events and the presence and ad flags
 * stay the same across subclasses and survive logic switches. End handles the chat and the
 * statistics, keeps the connection alive through the ad, ends on connection loss via "dc", queues
 * rematch events for subclasses, and enables Rematch only when the conditions hold. Btn drives the
 * menu, and Exit tears down the connection and returns to "init".
 */
using System;
using System.Collections.Generic;
using CoMu.Utils;
using MiniJSON;
using Stores;
using ru.evrevex.unity;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

#pragma warning disable 168

// ReSharper disable CheckNamespace

namespace ru.evrevex.nardi
{
    public class EndGameBase : NardiUnityLogicAdvanced
    {
        protected readonly INardiGame nardi = Nardi.Instance;
        protected readonly float showAdDelay = 3.0f;
        /// <summary>
        /// Read by Exit to log the game time in milliseconds.
        /// </summary>
        protected static TimeSpan gameTime;
        protected static GameResult gameRes;
        protected bool isShared;
        protected static string[] rolls;
        protected bool canDC;
        protected bool isRematch;
        /// <summary>
        /// Rematch responses and invites are only queued here. Reading the queue is left to
        /// subclasses.
        /// </summary>
        protected static readonly Queue<object[]> endGameResQueue = new Queue<object[]>();

        /// <summary>
        /// Cleared when the opponent leaves or a rematch is refused. It gates the chat button, the
        /// rematch button and the switch to "dc".
        /// </summary>
        protected static bool oppIsHere;
        /// <summary>
        /// Once set by "btn_MainMenu", connection status changes are ignored.
        /// </summary>
        protected static bool isMainMenu = false;
        protected static bool canMenu;
        /// <summary>
        /// While set, losing the connection starts a main server reconnect instead of opening "dc".
        /// That happens only once, because the flag is then cleared.
        /// </summary>
        protected static bool isAd;
        protected bool afterAd;

        public override void End(params object[] args)
        {
            var data = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_chat_msg":
                    if ((bool)data[0])
                    {
                        var mdata = data[1] as string[];
                        // Equal numeric IDs in mdata[0] and mdata[1] mark our own message. For
                        // example, {"1","1","hi"} becomes "[<MyName>]: hi" and is also added to
                        // ChatHistory.
                        var opName = Int32.Parse(mdata[0]) == Int32.Parse(mdata[1]) ? StaticHelpers.MyName : StaticHelpers.OpponentName;
                        var msg = String.Format("[{0}]: {1}", opName, mdata[2]);
                        ParentAdvanced.DoGlobalEvent(this, "on_new_message", new object[] { msg });
                        StaticHelpers.ChatHistory.Add(msg);
                    }
                    break;
                case "end_internet_status_changed":
                    // Without an ad, any status change opens "dc" while the opponent is present,
                    // whatever the value of data[0]. ParentAdvanced.Name is passed as the logic to
                    // return to.
                    if (!isMainMenu)
                    {
                        if (isAd)
                        {
                            if (!(bool) data[0])
                            {
                                isAd = false;
                                ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
                            }
                        }
                        else if(!isAd && oppIsHere)
                        {
                            ParentAdvanced.SetActiveLogic("dc", ParentAdvanced.Name);
                        }
                    }
                    break;
                case "end_main_connect":
                    // A successful connect asks to reconnect to the room. A failure schedules
                    // another delayed attempt.
                    if ((bool) data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + nardi.RoomUUID);
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
                    }
                    break;
                case "end_rematch_response":
                case "end_rematch_invite":
                    // A negative answer means the opponent is gone, so chat is disabled. The event
                    // is queued in either case.
                    if (!(bool) data[0])
                    {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "ChatBtn" });
                    }
                    endGameResQueue.Enqueue(args);
                    break;
                // ================================== STATISTIC ======================================
                case "end_stat_set":
                    // Successful statistics move on to "mp_rematch", with the full args passed
                    // along.
                    if ((bool)data[0])
                    {
                        ParentAdvanced.SetActiveLogic("mp_rematch", args);
                    }
                    break;
                case "end_stat_set_game":
                    if ((bool)data[0])
                    {
                        // myData[0] is our index, 0 or 1. Fields 2 to 5 each hold a
                        // comma-separated pair. With an index of 1 and field 2 equal to
                        // "1200,800", our XP is 800 and the opponent's is 1200, and both are
                        // converted with XpToLvl. The loop copies fields 3 to 5 the same way.
                        var myData = (string[]) data[1];
                        var myNumber = Int32.Parse(myData[0]);
                        var oppData = new string[4];
                        var myStat = new string[4];
                        myStat[0] = new MyXpController().XpToLvl(Int32.Parse(myData[2].Split(',')[myNumber])).ToString();
                        oppData[0] = new MyXpController().XpToLvl(Int32.Parse(myData[2].Split(',')[1-myNumber])).ToString();
                        for (int i = 1; i < oppData.Length; i++)
                        {
                            myStat[i] = myData[i + 2].Split(',')[myNumber];
                            oppData[i] = myData[i + 2].Split(',')[1 - myNumber];
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", myStat);
                        ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", oppData);
                    }
                    break;
                case "end_get_count_players":
                    if ((bool)data[0])
                    {
                        // The balance is the third '|'-separated field. It is copied into gameRes
                        // when a result exists.
                        Controller.Balance = Int32.Parse(((string) data[1]).Split('|')[2]);
                        if (gameRes != null)
                        {
                            gameRes.Balance = Controller.Balance;
                        }

                        // Rematch needs enough balance in a money game (Balance at least Cost), or
                        // any free game. It also needs no rematch in progress, the opponent
                        // present, a network connection and afterAd set.
                        if ((Controller.IsMoneyGame && (Controller.Balance >= Controller.CurrentMoneyGame.Cost)) ||
                         !Controller.IsMoneyGame)
                        {
                            if (!isRematch && oppIsHere && StaticHelpers.NetworkIsConnected && afterAd)
                            {
                                ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "Rematch" });
                            }
                        }
                    }
                    break;
                    // A confirmed departure clears presence and disables Rematch.
                    case "end_opponent_left":
                    if ((bool) data[0])
                    {
                        oppIsHere = false;
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "Rematch" });
                    }
                    break;
            }
        }
        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_MainMenu":
                    isMainMenu = true;
                    Exit();
                    break;

                // The chat button is offered only while the opponent is present.
                case "btn_MenuOn":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "MenuOff", "StatBtn" });
                    if (oppIsHere)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "ChatBtn" });
                    }
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;
                case "btn_MenuOff":
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "MenuOff", "ChatBtn", "StatBtn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "MenuOn" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    break;

            }
        }
        /// <summary>
        /// All buttons are disabled and both message panels hidden before the interstitial is
        /// requested.
        /// </summary>
        protected void ShowInterstitial()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_show_interstitial");
        }
        /// <summary>
        /// The room ID is cleared and the game time is logged before the server disconnect, the
        /// connection close and the clearing of the roll statistics. Control then goes back to
        /// "init".
        /// </summary>
        protected void Exit()
        {
            nardi.RoomUUID = string.Empty;
            MainSettings.GA.LogTiming("gametime", (long)gameTime.TotalMilliseconds, "multiplayer", "multiplayer");
            ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
            ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
            ParentAdvanced.DoGlobalEvent(this, "on_clear_roll_statistic");
            ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
            ParentAdvanced.SetActiveLogic("init");
        }
    }
}
