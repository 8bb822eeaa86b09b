/*
 * Runs the multiplayer lobby: it connects to a server, selects or joins a room, waits for an
 * opponent and for both ready flags, then hands control to the "mp_start_game" logic. OnEnter
 * resets every field and may start the connect sequence. Btn handles button presses, End receives
 * named result events whose args[1] is an object[] of parameters, and OnUpdate runs the per-frame
 * countdowns. Outgoing requests go through ParentAdvanced.DoGlobalEvent, and many results return
 * later as End events, some scheduled by "on_wait_pause" with the event name to fire. Exit clears
 * the room id and either drops the connection or switches to "moneygames".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ru.evrevex.logic;
using ru.evrevex.utils;

namespace ru.evrevex.nardi
{
    public class MPSearch4Opp : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Shared game object. Its RoomUUID decides whether a room must still be selected, which
        /// room a reconnect targets, and whether a delayed reconnect can proceed.
        /// </summary>
        private INardiGame nardi = Nardi.Instance;

        /// <summary>
        /// Milliseconds spent searching, since OnUpdate adds deltaTime * 1000 while isSearchingOpp
        /// is set. It is logged as the search timing when the game starts.
        /// </summary>
        private float elapsedTimeInSearch = 0;
        /// <summary>
        /// Seconds left in the leave countdown that the main menu button starts. The "prev" copy
        /// holds the last shown value so the message changes only once per whole second.
        /// </summary>
        private float leavingTimer = 0.0f;
        private float prevLeavingTimer = 0.0f;
        /// <summary>
        /// Countdown in seconds after a disconnect while ready, starting at 40. Zero means it is
        /// not running, so a new disconnect starts it fresh. When it reaches zero the game is
        /// reported lost.
        /// </summary>
        private float dcedExitTimer = 0.0f;
        private float prevDcedExitTimer = 0.0f;
        private bool isSearchingOpp = false;
        private bool isDced = false;
        /// <summary>
        /// While set, the main menu button is ignored. It is set for the 10 s pause after a
        /// disconnect while ready and cleared by "end_late_can_leave_dc" or a successful room
        /// connect.
        /// </summary>
        private bool isDcedExit = false;
        /// <summary>
        /// Gates the 40 s countdown in OnUpdate. It is cleared when the connection returns or a
        /// room reconnect succeeds.
        /// </summary>
        private bool isDcedExitCounting = false;
        private bool isPrivateGame = false;
        private bool isInitedGame = false;
        /// <summary>
        /// End events for turns, game over and doubles that arrive after game initialisation are
        /// collected here and passed to "mp_start_game".
        /// </summary>
        private Queue<object[]> storedCmdsForMp = new Queue<object[]>();
        /// <summary>
        /// Game start parameters copied in "end_game_initialization" and handed over on
        /// "end_game_created".
        /// </summary>
        string[] mpParams;

        private bool isLeaving = false;
        private bool gotOpp = false;
        private bool join = false;
        /// <summary>
        /// When set, a status change from the game server reconnects to the master server instead
        /// of being treated as a disconnect.
        /// </summary>
        private bool gameNotFound = false;
        private bool meRdy = false;

        /// <summary>
        /// Four stats per side. Index 0 is a level computed from XP, and indices 1 to 3 are raw
        /// values taken from "end_stat_set".
        /// </summary>
        private string[] mystats = new string[4];
		private string[] oppstats = new string[4];

        public override void OnEnter(params object[] args)
		{
			nardi.Init();
            // A default money model is installed first, so nardi.MoneyGame is set even when this
            // is not a money game.
            nardi.MoneyGame = new MoneyGameModel(String.Empty, String.Empty, -1, -1, -1, false, true);
            if (Controller.IsMoneyGame) {
                nardi.MoneyGame = Controller.CurrentMoneyGame;
            }

			elapsedTimeInSearch = 0;
            isSearchingOpp = false;
            isDced = false;
            isPrivateGame = StaticHelpers.IsPrivateGame;
            isInitedGame = false;
            meRdy = false;
            isDcedExitCounting = false;
            leavingTimer = 0.0f;
            prevLeavingTimer = 0.0f;
            dcedExitTimer = 0.0f;
            prevDcedExitTimer = 0.0f;
            isLeaving = false;
            gotOpp = false;
            join = false;
            gameNotFound = false;
            mystats = new string[4];
            oppstats = new string[4];
            storedCmdsForMp = new Queue<object[]>();

			StaticHelpers.MyName = Controller.UserName;
			// A long name is cut to NameMaxLength characters plus "...". For example, with a limit
			// of 10, a 13-character name becomes its first 10 characters followed by "...".
			if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length) {
				StaticHelpers.MyName = StaticHelpers.MyName.Substring (0, StaticHelpers.NameMaxLength) + "...";
			}
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", true);
			ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] {"Rdy"});

			// -1 means no seat has been assigned yet. "end_game_select" sets it to 0 for a room
			// creator, and "end_opponent_name_set" takes it from the server.
			Controller.MultiplayerID = -1;
			ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
			ParentAdvanced.DoGlobalEvent(this, "on_set_name", String.Empty);
			ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
			
			// A zero-length pause fires "end_late_main_connect" at once. Without a network
			// connection, OnEnter starts nothing here.
			if (StaticHelpers.NetworkIsConnected) {
				MainSettings.MPState = State.Connecting;
				ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 0.0f, "end_late_main_connect");
			}
		}

		public override void Btn(params object[] args)
		{
			Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString() + "] -------======= " + (string)args [0] + "=======--------");

			ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");

            switch ((string)args[0])
            {
			case "btn_MainMenuBtn":
				// Leaving is blocked during the pause that follows a disconnect while ready.
				if (isDcedExit) {
					return;
				}
				isLeaving = true;
				// Once searching, ready and connected, leaving sends a command and runs a 5 s
				// countdown in OnUpdate that ends in "end_leaving". In any other case the lobby is
				// exited immediately.
				if(isSearchingOpp && meRdy && !isDced) {
					ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "5");
					// prevLeavingTimer mirrors the start value so OnUpdate only refreshes the
					// message when the whole second changes.
					leavingTimer = 5.0f;
					prevLeavingTimer = leavingTimer;
					ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
				} else {
					gameNotFound = false;
					Exit ();
				}
                break;
            case "btn_Rdy":
                // Pressing Rdy sends a command, disables the button again, and schedules a delayed
                // event 3 s later.
                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 3.0f, "end_late_can_leave");
				ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "9");
				ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] {"Rdy"});
				
                break;
            }
		}

        protected void CallInterstitial() {

            // An interstitial is requested only when ads are enabled. This is called when the game
            // starts and when a room is joined.
            if (!Controller.AdsEnabled)
                return;
            ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }

		public override void End (params object[] args)
		{
            // args[0] is the event name and args[1] an object[] whose element 0 is usually a
            // success flag and element 1 a string[] payload.
            Debug.Log("-------------------------- "+args[0].ToString());
            object[] parms = args[1] as object[];
            // Once the game is initialised, end-turn, game-over and double commands are queued. The
            // queue is handed to "mp_start_game" so nothing arriving in the 2 s pause is lost.
            if (isInitedGame &&
                ("end_end_turn" == (string)args[0] || "end_game_over" == (string)args[0] ||
                "end_request_double" == (string)args[0] || "end_double_response" == (string)args[0])
                )
            {
                storedCmdsForMp.Enqueue(args);
            }

            switch ((string)args[0])
            {
            case "end_late_exit":
				Exit ();
				break;

			case "end_leaving":
                if (!isInitedGame) {
					gameNotFound = false;
                    Exit();
                }
                break;

            case "end_late_main_connect":
                isDced = false;
                // An empty RoomUUID means no room has been chosen, so a game select is requested.
                // In a money game, the cost is appended to the request string.
                if (nardi.RoomUUID.Length == 0) {
                    if (Controller.IsMoneyGame) {
                        ParentAdvanced.DoGlobalEvent(this, "on_game_select", "1|05|05|2|" + Controller.CurrentMoneyGame.Cost);
                    } else {
                        ParentAdvanced.DoGlobalEvent(this, "on_game_select", "1|05|01|2");
                    }
                }
                switch (MainSettings.MPState)
                {
                case State.Connecting:
                    ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Connecting..."));
                    break;
                case State.Searching:
                    ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
                    break;
                }
                break;
            case "end_main_connect":
				// parms[1] names the server that connected. A game-server connection that is not a
				// server switch and not a leave reconnects to the stored room. A switch only
				// clears the switch flag.
				if ((string)parms [1] == MainSettings.GAME) {
					if ((bool)parms [0] && !MPVariables.IsSwitchServer && !isLeaving) {
						ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + nardi.RoomUUID);
					} else if ((bool)parms [0] && MPVariables.IsSwitchServer) {
						MPVariables.IsSwitchServer = false;
					}
				} else if ((string)parms [1] == MainSettings.MASTER) {
						// A master connection restarts the connect sequence with a zero-length
						// pause.
						MainSettings.MPState = State.Connecting;
						ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 0.0f, "end_late_main_connect");
				}
                break;
            case "end_opponent_name_set":
				// Payload: [0] my seat id, [1] comma-separated names, [2] comma-separated avatars,
				// and an optional [3] with hashes. The opponent's index is 1 - mID, so seat 0
				// reads index 1 and seat 1 reads index 0.
				if ((bool)parms [0] && parms.Length > 1) {
					string[] sparms = (string[])parms [1];
					int mID = int.Parse (sparms [0]);
					Controller.MultiplayerID = mID;

					string[] names = sparms [1].Split (',');
					string[] avatars = sparms [2].Split (',');
					StaticHelpers.MyHash = String.Empty;
					StaticHelpers.OppHash = String.Empty;
					string[] md5 = new string[2];

					if (sparms.Length > 3) {
						md5 = sparms [3].Split (',');
						StaticHelpers.MyHash = md5 [mID];
						StaticHelpers.OppHash = md5 [1 - mID];
						ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
					}
				    
					StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
					if (avatars.Length > 1 - mID && avatars [1 - mID].Length > 0) {
						ParentAdvanced.DoGlobalEvent(this, "on_download_opp_avatar", avatars [1 - mID]);
					}

					if (names.Length == 2) {
						string opp = names [1 - mID];
						if (StaticHelpers.NameMaxLength < opp.Length) {
							opp = opp.Substring (0, StaticHelpers.NameMaxLength) + "...";
						}
						StaticHelpers.OpponentName = opp;
						ParentAdvanced.DoGlobalEvent(this, "on_set_name", opp);
						// An empty local user name is filled from the server's name list and
						// truncated in the same way as in OnEnter.
						if (Controller.UserName.Length == 0) {
							Controller.UserName = names [mID];
							StaticHelpers.MyName = Controller.UserName;
							if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length) {
								StaticHelpers.MyName = StaticHelpers.MyName.Substring (0, StaticHelpers.NameMaxLength) + "...";
							}
						}
						ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
					}
					// Finding an opponent is what enables the Rdy button.
					gotOpp = true;
					ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"Rdy"});
					ParentAdvanced.DoGlobalEvent(this, "on_opp_found_sound");


				}
                break;
			case "end_stat_set":
                if ((bool)parms[0]) {
					string[] sparms = (string[])parms [1];
				
					int mID = int.Parse (sparms [0]);
				
					mystats = new string[4];
					oppstats = new string[4];
				
					// sparms[2] holds XP per seat, which is converted to a level. The loop then
					// reads sparms[3..5]. For example, with mID 1 and sparms[3] "4,7", mystats[1]
					// is "7" and oppstats[1] is "4".
					mystats [0] = new MyXpController ().XpToLvl (int.Parse ((sparms [2].Split (','))[mID])).ToString ();
					oppstats [0] = new MyXpController ().XpToLvl (int.Parse ((sparms [2].Split (','))[1 - mID])).ToString ();

					for (int i = 1; i < mystats.Length; i++) {
						mystats [i] = sparms [i + 2].Split (',') [mID];
						oppstats [i] = sparms [i + 2].Split (',') [1 - mID];
					}
				}
		        break;
			case "end_game_select":
                if ((bool)parms[0]) {
                    // Payload: [0] room id, [1] game server, [2] game server name, [3] "0" or "1"
                    // for the join flag. Setting IsSwitchServer makes the next status change
                    // connect to this game server.
                    string[] sparms = (string[])parms[1];
					nardi.RoomUUID = sparms[0];
                    MainSettings.GameServer = sparms[1];
					MainSettings.GAME = sparms[2];
					MPVariables.IsSwitchServer = true;
                    Controller.MultiplayerID = -1;
					join = System.Convert.ToBoolean (int.Parse (sparms [3]));
					// A creator takes seat 0 and connects with its own id. A joiner connects with
					// seat -1 and receives its seat later.
					if (!join) {
						Controller.MultiplayerID = 0;
						ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "2|" + nardi.RoomUUID + "|" + Controller.MultiplayerID);
					} else {
						ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "222|" + nardi.RoomUUID + "|" + Controller.MultiplayerID);
					}

				} else {
                    Exit();
                }
                break;
            case "end_status_ready":
                // Success needs no action. Failure marks the game as not found, so the next
                // game-server status change falls back to the master server.
                if ((bool)parms[0])
                {
					break;
                }
                else
                {
					gameNotFound = true;
                    Exit();
                }
                break;
            case "end_opponent_joined": {
				
					if ((bool)parms[0]) {
						string[] sparms = (string[])parms[1];
						int rc = int.Parse(sparms[0]);
						int rm = int.Parse(sparms[1]);
						// When the first two payload numbers are equal, the opponent's avatar and
						// name are read as in "end_opponent_name_set". Otherwise the search
						// restarts.
						if (rc == rm) {
							int mID = int.Parse (sparms[2]);
							string[] names = sparms[3].Split (',');
							string[] avatars = sparms [4].Split (',');
							StaticHelpers.OppAvatar = StaticHelpers.DefaultAvatar;
							if (avatars.Length > 0 && avatars [1 - mID].Length > 0) {
								ParentAdvanced.DoGlobalEvent(this, "on_download_opp_avatar", avatars [1 - mID]);
							}
							
							if (names.Length == 2) {
								string opp = names [1 - mID];
								if (StaticHelpers.NameMaxLength < opp.Length) {
									opp = opp.Substring (0, StaticHelpers.NameMaxLength) + "...";
								}
								StaticHelpers.OpponentName = opp;
								ParentAdvanced.DoGlobalEvent(this, "on_set_name", opp);
								if (Controller.UserName.Length == 0) {
									Controller.UserName = names [mID];
									StaticHelpers.MyName = Controller.UserName;
									if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length) {
										StaticHelpers.MyName = StaticHelpers.MyName.Substring (0, StaticHelpers.NameMaxLength) + "...";
									}
								}
								ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
							}

							// Resetting to 0 lets a later disconnect start a fresh 40 s countdown.
							dcedExitTimer = 0;
                        } else {
							StartSearchNewOpponent();
                        }
						ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", false, false);
                    }
                }
                break;
            case "end_opponent_left": {
					if((bool)parms[0])
					{
                        string[] sparms = (string[])parms[1];
                        int rc = int.Parse(sparms[0]);
                        int rm = int.Parse(sparms[1]);
                        // The search restarts only when the two payload numbers differ.
                        if (rc != rm) { 
							StartSearchNewOpponent();
						}
					}
				}
                break;
            case "end_player_ready":
				if ((bool)parms [0]) {
                    string[] sparms = (string[])parms[1];
                    int id = int.Parse(sparms[0]);
                    // sparms[1] is a string of digits indexed by seat. For example, with id 1 and
                    // "01", meRdy is true (index 1 is '1') and oppRdy is false (index 0 is '0').
                    meRdy = (int.Parse(sparms[1].Substring(id, 1)) == 1);
					bool oppRdy = (int.Parse(sparms[1].Substring(1 - id, 1)) == 1);
					ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", meRdy, oppRdy);
					// Once both players are ready, the main menu button is disabled.
					if(meRdy && oppRdy) {
						ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", false);
					}
				}
                break;
            case "end_room_connect":
                if ((bool)parms[0])
                {
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[] { "Undo", "ChatBtn", "Restart" }); 
                    isSearchingOpp = true;
                    isDcedExit = false;

					// Private games show a waiting message instead of the search panel.
					if(!isPrivateGame) {
						ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
						if(!gotOpp) {
							ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Rdy"});
						}
						ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", false, false);
					} else {
						ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Waiting for opponent"));
					}
					MainSettings.MPState = State.Searching;
				}
                else
                {
                    Exit();
                }
                break;
            case "end_room_reconnect":
				// A failed reconnect clears the room, marks the game as not found and drops the
				// connection. A successful one stops the 40 s countdown.
				if (!((bool)parms [0])) {
					gameNotFound = true;
					nardi.RoomUUID = String.Empty;
					MPVariables.IsSwitchServer = false;
					ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
					ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
				} else {
					isDcedExitCounting = false;
				}
                break;
            case "end_game_initialization":
                if ((bool)parms[0])
                {
					if(isLeaving) {
						ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
						ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
					}
					// From here on, End queues game commands into storedCmdsForMp.
					isInitedGame = true;
                    string[] pps = (string[])parms[1];
                    mpParams = U.Copy<string>(pps, 0, pps.Length-1);
                    if (Controller.IsMoneyGame) {
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
                    }
                    else
                        ParentAdvanced.DoGlobalEvent(this, "on_set_bank", String.Empty, String.Empty);

                    // After a disconnect the game starts at once. Otherwise a 2 s pause comes
                    // first.
                    if (isDced) {
						isDced = false;
						End ("end_late_gameinit", mpParams);
                    } else {
						ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2.0f, "end_late_gameinit");
					}
                }
                else
                {
                    Exit();
                }
                break;
            case "end_late_gameinit":
                CallInterstitial();
                // The search timer stops here because isSearchingOpp is cleared. The board is
                // either the user's saved choice in lower case or the money game name plus "_b".
                MainSettings.MPState = State.Playing;
                isSearchingOpp = false;
                MainSettings.GA.LogTiming("searchtime", (long)elapsedTimeInSearch, "multiplayer", "multiplayer");
                MainSettings.GA.LogEvent(new EventHitBuilder().SetEventCategory("Sink").SetEventAction("Enter Game").SetEventLabel("Game").SetEventValue((long)Controller.CurrentMoneyGame.Cost));
				MainSettings.GA.LogScreen("multiplayer_" + Controller.CurrentMoneyGame.Cost);
                ParentAdvanced.DoGlobalEvent(this, "on_create_game", true, Controller.UsingMyBoard ? PlayerPrefs.GetString("choosen_board", "Standart_b").ToLower() : nardi.MoneyGame.Name + "_b");
                break;
            case "end_late_can_leave_dc":
                isDcedExit = false;
                break;
            case "end_game_created":
				// The UI gets names, avatar, bank and stats before the active logic switches,
				// because SetActiveLogic is the last step.
				ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
				ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
				ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
				ParentAdvanced.DoGlobalEvent(this, "on_set_avatar", StaticHelpers.OppAvatar);
				if (Controller.IsMoneyGame) {
					ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), nardi.MoneyGame.Cost * 2);
				}
				else
					ParentAdvanced.DoGlobalEvent(this, "on_set_bank", String.Empty, String.Empty);
                ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", false);

                ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", mystats);
                ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", oppstats);
				Controller.MoneyGames.RemoveAll();
				ParentAdvanced.DoGlobalEvent (this, "on_hide_moneygames");
				ParentAdvanced.DoGlobalEvent (this, "on_double_reset_multi");
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[] {"Undo"});
                ParentAdvanced.SetActiveLogic ("mp_start_game", new object[] { mpParams, storedCmdsForMp });
                break;

            case "end_internet_status_changed":  
				// parms[0] is the connected flag and parms[1] the server name. A pending server
				// switch is handled first, then a not-found game on the game server, and only then
				// a plain loss or restoration.
				Debug.Log (string.Format("Status: {0}, Server: {1}, MPVariables.IsSwitchServer: {2}, gameNotFound: {3}, isLeaving: {4}, isDced: {5}", parms[0], parms[1], MPVariables.IsSwitchServer, gameNotFound, isLeaving, isDced));
				if (MPVariables.IsSwitchServer) {
					ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
				} else if((string)parms[1] == MainSettings.GAME && gameNotFound) {
					ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
				} else {
					if (!((bool)parms[0])) {
                        // For a disconnect that is not part of leaving, a ready player gets a 10 s
                        // leave block and a 40 s countdown, unless the countdown is already
                        // running. Either way, a reconnect is scheduled.
                        if (!isLeaving) {
							isDced = true;
							StaticHelpers.WasDCAtStart = true;
							if(meRdy) {
								ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 10.0f, "end_late_can_leave_dc");
								isDcedExit = true;
								isDcedExitCounting = true;
								if(dcedExitTimer == 0)
								{
									dcedExitTimer = 40;
									prevDcedExitTimer = dcedExitTimer;
								}
							} else {
								ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Establishing##Connection..."));
							}
							ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);

						} else {
							// Losing the connection while leaving goes straight to "moneygames".
							ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
							ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Leaving..."));
							ParentAdvanced.SetActiveLogic("moneygames");
						}
                    } else {
						// When the connection returns, the countdown stops. If it had been lost,
						// the UI for the current state is shown again.
						isDcedExitCounting = false;
						if(isDced)
						{
							switch(MainSettings.MPState)
							{
							case State.Connecting:                          
								ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Connecting..."));
								break;
							case State.Searching:
								ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
								break;
							}
						}
					}
				}
                break;
			case "end_drop_resent_commands":
				// Reconnects to the room id saved under "uuid_game", falling back to "-1".
				ParentAdvanced.DoGlobalEvent (this, "on_room_reconnect", "4|" + PlayerPrefs.GetString ("uuid_game", "-1"));
				break;
			case "end_late_reconnect":
				// With a room id, the client rejoins the room and reconnects to the game server.
				// Without one, it exits.
				if (nardi.RoomUUID.Length > 0) {
					ParentAdvanced.DoGlobalEvent(this, "on_room_join", "242|" + nardi.RoomUUID + "|" + Controller.MultiplayerID);
					ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
				} else {
					Exit ();
				}
				break;
			case "end_joined_room":
				CallInterstitial();
				if((bool)parms[0]) {
					isSearchingOpp = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
                }
				break;
			default:
				break;
            }
		}

		/// <summary>
		/// Clears the opponent and ready state and resets the search UI. The room and
		/// elapsedTimeInSearch are kept, so search time keeps accumulating.
		/// </summary>
		private void StartSearchNewOpponent()
		{
			gotOpp = false;
			isSearchingOpp = true;
			meRdy = false;
			ParentAdvanced.DoGlobalEvent(this, "on_reset_ids");
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_mm", true);
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Rdy"});
			ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
			ParentAdvanced.DoGlobalEvent(this, "on_set_name", String.Empty);
			ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
			ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
		}

		public override void OnUpdate (params object[] args)
		{
            if (isSearchingOpp) {
                elapsedTimeInSearch += Time.deltaTime * 1000; 
            }
			// The leave countdown pauses while disconnected. For example, going from 5.0 to 4.98
			// changes the whole part from 5 to 4, so the message shows 5, the whole part plus 1.
			if(isLeaving && !isDced && leavingTimer > 0) {
				leavingTimer -= Time.deltaTime;
				if((int)leavingTimer != (int)prevLeavingTimer) {
					prevLeavingTimer = leavingTimer;
					ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Leaving...") + "\n" + ((int)leavingTimer+1));
				}
				// "end_leaving" exits only if the game has not been initialised.
				if(leavingTimer <= 0) {
					End ("end_leaving", new object[0]);
				}
			}
			// The disconnect countdown shows values from 40 down to 1. At zero it shows the lost
			// message and exits.
			if(isDcedExitCounting && dcedExitTimer > 0) {
				dcedExitTimer -= Time.deltaTime;
				if((int)dcedExitTimer != (int)prevDcedExitTimer) {
					prevDcedExitTimer = dcedExitTimer;
					ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Your game has already started, but there are problems with your internet connection. We'll try to bring you back to game. After that your current game will be lost.") + "\n" + ((int)dcedExitTimer+1));
				}
				if(dcedExitTimer <= 0) {
					ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("You lost!"));
					Exit ();
				}
			}
			// Escape behaves like the main menu button.
			if (Input.GetKeyDown (KeyCode.Escape)) {
				Btn("btn_MainMenuBtn");
			}
		}

		private void Exit()
		{
			nardi.RoomUUID = String.Empty;
			// If a connection or server switch is active, it is dropped. Otherwise the state
			// switches straight to "moneygames".
			if (StaticHelpers.NetworkIsConnected || MPVariables.IsSwitchServer) {
				MPVariables.IsSwitchServer = false;
				ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
				ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
			} else if(!StaticHelpers.NetworkIsConnected) {
				ParentAdvanced.SetActiveLogic("moneygames");
			}
		}

		public override void OnExit (params object[] args)
		{
			// Hides the waiting message and the search panel when this logic is left.
			ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
		}
    }
}
