/*
 * A multiplayer lobby state that connects to the game server, selects or joins a room, and waits
 * for an opponent and both ready flags before handing off to "mp_start_game". Server replies come
 * in through End as a string key in args[0] and a payload array in args[1], whose first element is
 * the success flag. End reacts by raising global events through ParentAdvanced and by switching
 * the active logic. State that persists between these callbacks includes gotOpp, ready, isDced,
 * mpParams and the stored command queue. Game initialization must come before "end_late_gameinit"
 * and "end_game_created", because it fills mpParams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ru.evrevex.logic;
using ru.evrevex.utils;

namespace ru.evrevex.nardi
{
	public class MPRematch : NardiUnityLogicAdvanced
	{
		/// <summary>
		/// Set when the internet status reports a loss and cleared by a successful main connect or
		/// game initialization; while set, initialization skips the two-second pause.
		/// </summary>
		private bool isDced;
		private bool isPrivateGame;
		private bool isInitedGame;
		private string[] mpParams;
		private bool isLeaving;
		private float leavingTimer;
		/// <summary>
		/// Becomes true once the opponent's name message arrives, and stops a later room connect
		/// from disabling the Rdy button.
		/// </summary>
		private bool gotOpp;
		/// <summary>
		/// True only when both players' ready bits are set; after that, an opponent leaving no
		/// longer sends this state back to "init".
		/// </summary>
		private bool ready;
		private INardiGame nardi = Nardi.Instance;
		/// <summary>
		/// Collects commands that arrive after initialization and is passed whole to
		/// "mp_start_game".
		/// </summary>
		private Queue<object[]> storedCmdsForMp = new Queue<object[]>();
		/// <summary>
		/// Four stat strings per player, filled by "end_stat_set" and pushed to the UI once the
		/// game is created.
		/// </summary>
		private string[] mystats = new string[4];
		private string[] oppstats = new string[4];

		public override void OnEnter(params object[] args)
		{
			// The room id is saved around Init so that entering this state resets game data but
			// keeps the current room for reconnecting.
			string tempId = nardi.RoomUUID;
			nardi.Init();
			nardi.RoomUUID = tempId;
			// A placeholder model is used unless a money game is active, in which case the
			// controller's current money game replaces it.
			nardi.MoneyGame = new MoneyGameModel(string.Empty, string.Empty, -1, -1, -1, false, true);
			if (Controller.IsMoneyGame)
			{
				nardi.MoneyGame = Controller.CurrentMoneyGame;
			}
			this.ready = false;
			this.isDced = false;
			this.isPrivateGame = StaticHelpers.IsPrivateGame;
			this.isInitedGame = false;
			this.isLeaving = false;
			this.gotOpp = false;
			this.storedCmdsForMp = new Queue<object[]>();
			this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Rdy");
			this.ParentAdvanced.DoGlobalEvent(this, "on_reset_s4op");
			this.ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
			this.ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
			MainSettings.MPState = State.Connecting;
			this.ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Waiting for opponent"));
			this.ParentAdvanced.DoGlobalEvent(this, "on_hide_roll_btn");
			// Extra arguments are treated as an End callback, so the caller can deliver a first
			// server event on entry.
			if (args.Length > 0)
			{
				this.End(args);
			}
		}

		public override void Btn(params object[] args)
		{
			Debug.Log("-------======= " + (string)args[0] + " =======--------");
			this.ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
			// args[0] is the button name; names not listed below only play the click sound.
			string action = (string)args[0];
			switch (action)
			{
				case "btn_MenuOn":
				this.ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainMenu");
				this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "ChatBtn", "StatBtn");
				this.ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
				break;
				case "btn_MenuOff":
				this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "MainMenu", "ChatBtn", "StatBtn");
				this.ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
				break;
				case "btn_MainMenu":
				// Leaving sends disconnect code "3" and clears the room id so that no later
				// reconnect targets this room.
				this.ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
				this.ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
				this.nardi.RoomUUID = string.Empty;
				this.ParentAdvanced.SetActiveLogic("init");
				break;
				case "btn_Rdy":
				// Command "9" is sent once; disabling Rdy prevents a repeat until an opponent
				// message enables it again.
				this.ParentAdvanced.DoGlobalEvent(this, "on_send_cmd", "9");
				this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Rdy");
				break;
			}
		}

		protected void CallInterstitial()
		{
			if (!Controller.AdsEnabled)
			{
				return;
			}
			this.ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
		}

		public override void End(params object[] args)
		{
			Debug.Log("-------------------------- " + args[0].ToString());
			// Cases that read argData expect argData[0] to be a bool success flag and argData[1]
			// to hold the parsed fields.
			object[] argData = args[1] as object[];
			// Turn, game-over and double commands are queued only after game initialization. The
			// queue is handed to mp_start_game so that nothing arriving before the switch is lost.
			if (this.isInitedGame && ("end_end_turn" == (string)args[0] || "end_game_over" == (string)args[0] || "end_request_double" == (string)args[0] || "end_double_response" == (string)args[0]))
			{
				// Queued commands still fall through to the switch below, which has no case for
				// them.
				this.storedCmdsForMp.Enqueue(args);
			}
			switch ((string)args[0])
			{
				case "end_late_bt_create":
				this.ParentAdvanced.DoGlobalEvent(this, "on_bt_create");
				break;
				case "end_get_count_players":
				if ((bool)argData[0])
				{
					// The balance is the third '|' field; for "a|b|150" it becomes 150.
					Controller.Balance = int.Parse(((string)argData[1]).Split(new char[] { '|' })[2]);
				}
				break;
				case "end_late_bt_connect":
				this.ParentAdvanced.DoGlobalEvent(this, "on_bt_connect");
				break;
				case "end_late_exit":
				this.Exit();
				this.ParentAdvanced.SetActiveLogic("init");
				break;
				case "end_late_main_connect":
				this.ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
				break;
				case "end_main_connect":
				if ((bool)argData[0])
				{
					this.isDced = false;
					// After the main connection succeeds, the stored room is rejoined with code
					// "4", and the UI is restored according to how far the lobby had got.
					this.ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + this.nardi.RoomUUID);
					switch (MainSettings.MPState)
					{
						case State.Connecting:
						this.ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Connecting..."));
						break;
						case State.Searching:
                            this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
						break;
					}
				}
				else
                    this.ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
				break;
				case "end_chat_main_connect":
				if ((bool)argData[0])
				{
				}
				break;
				case "end_chat_room_connect":
				if ((bool)argData[0])
				{
				}
				break;
				case "end_server_connect":
				if ((bool)argData[0])
				{
					// A stored room id in a public game is rejoined with code 242. Otherwise a new
					// game is selected, and a money game appends its cost, so a cost of 100 gives
					// "1|05|05|2|100".
					if (this.nardi.RoomUUID.Length > 0 && this.isPrivateGame == false)
						this.ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "242|" + this.nardi.RoomUUID + "|" + Controller.MultiplayerID);
					else if (Controller.IsMoneyGame)
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_game_select", "1|05|05|2|" + Controller.CurrentMoneyGame.Cost);
					}
					else
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_game_select", "1|05|01|2");
					}
				}
				break;
				case "end_opponent_name_set":
				if ((bool)argData[0] && argData.Length > 1)
				{
					string[] fields = (string[])argData[1];
					// fields[0] is the local player's slot (0 or 1), and every pair is read by it;
					// with slot 1 and "x,y", MyHash is "y" and OppHash is "x".
					int playerIndex = int.Parse(fields[0]);
					Controller.MultiplayerID = playerIndex;
					StaticHelpers.MyHash = string.Empty;
					StaticHelpers.OppHash = string.Empty;
					string[] md5s = new string[2];
					if (fields.Length > 3)
					{
						md5s = fields[3].Split(new char[] {
							','
						});
						StaticHelpers.MyHash = md5s[playerIndex];
						StaticHelpers.OppHash = md5s[1 - playerIndex];
						this.ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
					}
					this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
					this.gotOpp = true;
					// Ready becomes possible only now, once an opponent is known.
					this.ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Rdy");
				}
				break;
				case "end_stat_set":
				if ((bool)argData[0])
				{
					string[] fields = (string[])argData[1];
					int playerIndex = int.Parse(fields[0]);
					mystats = new string[4];
					oppstats = new string[4];
					for (int i = 0; i < mystats.Length; i++)
					{
						// Fields 2 to 5 each hold a pair "p0,p1"; with playerIndex 1 and "12,7",
						// mystats gets "7" and oppstats gets "12".
						mystats[i] = fields[i + 2].Split(new char[] {
							','
						})[playerIndex];
						oppstats[i] = fields[i + 2].Split(new char[] {
							','
						})[1 - playerIndex];
					}
				}
				break;
				case "end_game_select":
				if ((bool)argData[0])
				{
					string[] parameters = (string[])argData[1];
					nardi.RoomUUID = parameters[0];
					MainSettings.GameServer = parameters[1];
					MainSettings.GAME = parameters[2];
					// The player id is reset to -1, so the room connect message carries "-1" as
					// its last field.
					Controller.MultiplayerID = -1;
					// The flag is "0" for a new room, created with room code 2; "1" joins an open
					// one with 222.
					bool isFree = Convert.ToBoolean(int.Parse(parameters[3]));
					if (!isFree)
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "2|" + this.nardi.RoomUUID + "|" + Controller.MultiplayerID);
					}
					else
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_room_connect", "222|" + this.nardi.RoomUUID + "|" + Controller.MultiplayerID);
					}
				}
				else
				{
					// A failed game selection disconnects and returns to "init".
					this.Exit();
					this.ParentAdvanced.SetActiveLogic("init");
				}
				break;
				case "end_status_ready":
				break;
				case "end_player_ready":
				if ((bool)argData[0])
				{
					string[] fields = (string[])argData[1];
					int playerIndex = int.Parse(fields[0]);
					// fields[1] has one digit per slot; with slot 0 and "10", my is true, opp is
					// false and ready stays false.
					bool my = int.Parse(fields[1].Substring(playerIndex, 1)) == 1;
					bool opp = int.Parse(fields[1].Substring(1 - playerIndex, 1)) == 1;
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", my, opp);
					this.ready = my && opp;
				}
				break;
				case "end_opponent_left":
				if ((bool)argData[0])
				{
					// Before both players are ready, an opponent leaving aborts the lobby; after
					// that, this state stays active.
					if (!this.ready)
					{
						this.Exit();
						this.ParentAdvanced.SetActiveLogic("init");
					}
				}
				break;
				case "end_opponent_connect_err":
				// A failure shows the slow-connection message only when the two payload indices
				// differ; success hides it and shows the search panel. Both paths clear the ready
				// indicators.
				if (!(bool)argData[0]) // oppnent again dc
				{
					string[] idxs = (string[])argData[1];
					if (int.Parse(idxs[0]) != int.Parse(idxs[1]))
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Your opponent's internet connection is running slowly or he was disconnected. Waiting for opponent ..."));
					}
				}
				else
				{
					this.ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
					this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
				}
				this.ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", false, false);
				break;
				case "end_opponent_joined":
				this.ParentAdvanced.DoGlobalEvent(this, "on_set_players_rdy", false, false);
				this.ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
				this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
				break;
				case "end_player_set_md5":
				if ((bool)argData[0])
				{
					StaticHelpers.MyHash = string.Empty;
					StaticHelpers.OppHash = string.Empty;
					string[] fields = (string[])argData[1];
					// playerIndex|md51,md52
					int playerIndex = int.Parse(fields[0]);
					string[] md5s = fields[1].Split(new char[] {
						','
					});
					StaticHelpers.MyHash = md5s[playerIndex];
					StaticHelpers.OppHash = md5s[1 - playerIndex];
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_players_md5", StaticHelpers.MyHash, StaticHelpers.OppHash);
				}
				break;
				case "end_room_connect":
				if ((bool)argData[0])
				{
					this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] {
						"Undo",
                        "ChatBtn",
                        "Restart"
					});
					// The chat room name is an optional second payload element and is empty when
					// absent.
					if (argData.Length > 1)
					{
						StaticHelpers.GameChatRoom = argData[1] as string;
					}
					else
					{
						StaticHelpers.GameChatRoom = string.Empty;
					}
					// Public games show the search panel and keep Rdy disabled until an opponent
					// is known; private games show a waiting message instead. The Searching state
					// set below decides what reconnect handlers restore.
					if (!isPrivateGame)
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
						if (!this.gotOpp)
						{
							this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Rdy");
						}
					}
					else
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Waiting for opponent"));
					}
					MainSettings.MPState = State.Searching;
				}
				else
				{
					// A failed room connect disconnects and returns to "init".
					this.Exit();
					this.ParentAdvanced.SetActiveLogic("init");
				}
				break;
				case "end_room_reconnect":
				if (!(bool)argData[0])
				{
					// A failed reconnect clears the room id before leaving, so the next lobby does
					// not try this room again.
					this.nardi.RoomUUID = string.Empty;
					this.Exit();
					this.ParentAdvanced.SetActiveLogic("init");
				}
				break;
				case "end_game_initialization":
				if ((bool)argData[0])
				{
					isInitedGame = true;
					string[] parameters = argData[1] as string[];
					mpParams = U.Copy(parameters, 0, parameters.Length - 1);
					// params for USE by mp_start_game
					if (Controller.IsMoneyGame)
					{
						// The bank shows both stakes combined; a cost of 50 displays 100.
						this.ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), this.nardi.MoneyGame.Cost * 2);
					}
					else
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
					}
					if (this.isDced) // fully reconnected
					{
						this.isDced = false;
						this.End(new object[] {"end_late_gameinit", mpParams});
					}
					else
					{
						// Without a prior disconnect, "end_late_gameinit" is requested after a
						// two-second pause.
						this.ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 2.0f, "end_late_gameinit");
					}
				}
				else
				{
					this.Exit();
					this.ParentAdvanced.SetActiveLogic("init");
				}
				break;
				case "end_late_gameinit":
					this.CallInterstitial();
					MainSettings.MPState = State.Playing;
					// The board is the saved choice in lower case (default "standart_b") or,
					// otherwise, the money game's name plus "_b".
					ParentAdvanced.DoGlobalEvent(this, "on_create_game", true, Controller.UsingMyBoard ? PlayerPrefs.GetString("choosen_board", "Standart_b").ToLower() : nardi.MoneyGame.Name + "_b");
				break;
				case "end_game_created":
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_myname", StaticHelpers.MyName);
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_name", StaticHelpers.OpponentName);
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_avatar", StaticHelpers.OppAvatar);
					if (Controller.IsMoneyGame)
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_set_bank", TextManager.GetString("Bank"), this.nardi.MoneyGame.Cost * 2);
					}
					else
					{
						this.ParentAdvanced.DoGlobalEvent(this, "on_set_bank", string.Empty, string.Empty);
					}
					this.ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", false);
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_my_stat", mystats);
					this.ParentAdvanced.DoGlobalEvent(this, "on_set_opp_stat", oppstats);
					// Money game listings are cleared and hidden because the match is about to
					// start.
					Controller.MoneyGames.RemoveAll();
					this.ParentAdvanced.DoGlobalEvent(this, "on_hide_moneygames");
					this.ParentAdvanced.DoGlobalEvent(this, "on_double_reset_multi");
					this.ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo");
					// mpParams and every command queued since initialization are passed on so the
					// game state can replay them.
					ParentAdvanced.SetActiveLogic("mp_start_game", mpParams, this.storedCmdsForMp);
				break;
				case "end_internet_status_changed":
				if (!(bool)argData[0])
				{
					this.isDced = true;
					// Setting isDced here makes the next main connect rejoin the room, and makes
					// game initialization skip its pause.
					StaticHelpers.WasDCAtStart = true;
					this.ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Establishing##Connection..."));
					this.ParentAdvanced.DoGlobalEvent(this, "on_late_reconnect", StaticHelpers.TimeoutBetweenConnectAttemp);
				}
				else if (this.isDced)
				{
					switch (MainSettings.MPState)
					{
						case State.Connecting:
						this.ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString("Connecting..."));
						break;
						case State.Searching:
						this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
						break;
					}
				}
				break;
				case "end_drop_resent_commands":
				// This reconnect takes the room id from the "uuid_game" preference, defaulting to
				// "-1", not from nardi.RoomUUID.
				this.ParentAdvanced.DoGlobalEvent(this, "on_room_reconnect", "4|" + PlayerPrefs.GetString("uuid_game", "-1"));
				break;
				case "end_late_reconnect":
				// A room join with code 242 is sent before the main connect is requested again.
				this.ParentAdvanced.DoGlobalEvent(this, "on_room_join", "242|" + this.nardi.RoomUUID + "|" + Controller.MultiplayerID);
				this.ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.GameServer, MainSettings.GAME);
				break;
				case "end_joined_room":
				this.CallInterstitial();
				if ((bool)argData[0])
				{
					this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_show");
				}
				break;
			}
		}

		/// <summary>
		/// While isLeaving is set, frame time is subtracted from leavingTimer, and "end_late_exit"
		/// runs once when it reaches zero.
		/// </summary>
		public override void OnUpdate(params object[] args)
		{
			if (this.isLeaving)
			{
				this.leavingTimer -= Time.deltaTime;
				if (this.leavingTimer <= 0f)
				{
					this.isLeaving = false;
					this.End("end_late_exit", null);
				}
			}
		}

		/// <summary>
		/// Disconnects with code "3" and closes the connection; every caller then switches the
		/// active logic to "init".
		/// </summary>
		void Exit()
		{
			this.ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
			this.ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
		}

		/// <summary>
		/// Hides the lobby message and the search panel so that neither stays visible in the next
		/// state.
		/// </summary>
		public override void OnExit(params object[] args)
		{
			this.ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			this.ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
		}

	}

}
