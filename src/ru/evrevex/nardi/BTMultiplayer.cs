/*
 * Runs the local side of a networked two-player nardi game. End receives named results from the
 * network, the interface and chip animations, and dispatches them; outgoing events leave through
 * ParentAdvanced.DoGlobalEvent. A local move goes from PositionClick into MoveChip, which updates
 * the shared nardi board, sends the move converted through OpponentLoop and appends it to
 * commands. The animation's end_chip_moved then leads to PlayerChipMoved, which either keeps the
 * turn or passes it on in EndTurn. OnUpdate runs a turn timer, counted only during the opponent's
 * turn, and a reconnect timer; when either runs out, the game ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using ru.evrevex.logic;
using ru.evrevex.nardi;
using ru.evrevex.utils;
using LitJson;

namespace ru.evrevex.nardi {
public class BTMultiplayer : NardiUnityLogicAdvanced {
	private Nardi nardi = Nardi.Instance;
	/// <summary>
	/// Set while a local chip is being animated; PositionClick ignores clicks until end_chip_moved
	/// clears it.
	/// </summary>
	protected bool isMoving;
	/// <summary>
	/// True only during the opponent's turn, because every StartTimerTurn call passes
	/// !nardi.IsMyTurn.
	/// </summary>
	private bool isCountTimeoutTurn;
	private bool isPauseTimeoutTurn;
	private bool isCountTimeoutReconnect;
	private bool isDisconnected;
	/// <summary>
	/// Seconds left, decreased by Time.deltaTime in OnUpdate and reset to 65 by StartTimerTurn.
	/// </summary>
	private float timeoutTurn = 65;
	private float timeoutReconnect = 65;
	private DateTime startTime;
	/// <summary>
	/// Outgoing network events as {event name, message, data}, kept so ResendCommands can replay
	/// the newest ones after a reconnect.
	/// </summary>
	private List<string[]> commands = new List<string[]>();
	private bool isServer;
	private List<PossibilityToMove> allMoves;
	/// <summary>
	/// Number of chips whose animation has started; MoveChip increments it and end_chip_moved
	/// decrements it.
	/// </summary>
	private int moveCtr = 0;
	/// <summary>
	/// Shared between ActivatePlayer, which rewrites it, and PositionClick, which passes it to
	/// GetAvailableMoves.
	/// </summary>
	private List<int> playersActiveChips = new List<int> ();

	/// <summary>
	/// Resets all flags and the persisted trx counter for a new game. The server side then waits
	/// 1.5 seconds before the first roll; the client side starts its game clock at once.
	/// </summary>
	override public void OnEnter(params object[] args) {
		ClearTrx ();
		isMoving = false;
		isCountTimeoutTurn = false;
		isPauseTimeoutTurn = false;
		isCountTimeoutReconnect = false;
		isDisconnected = false;
		Dice.IsLocal = true;

		if (args.Length == 1)
		{
			// Without exactly one argument, isServer keeps the value from the previous entry.
			isServer = (bool)args[0];
			Debug.Log ("isServer: " + isServer);
		}

		ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
		ParentAdvanced.DoGlobalEvent(this, "on_s4op_hide");
		ParentAdvanced.DoGlobalEvent(this, "on_set_pips", nardi.MoveRules.GetPipsCount ());
		if (isServer) {
			ParentAdvanced.DoGlobalEvent (this, "on_wait_pause", 1.5f, "end_late_connect");
		} else {
			startTime = DateTime.UtcNow;
		}
	}

	/// <summary>
	/// Persists trx as 0 at once, so a later reconnect compares counts for this game only.
	/// </summary>
	private static void ClearTrx() {
		PlayerPrefs.SetInt("trx", 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// args[0] names the button; the click sound plays before any case, even for btn_Restart, which
	/// does nothing else.
	/// </summary>
	override public void Btn(params object[] args) {
		ParentAdvanced.DoGlobalEvent (this, "on_btn_sound");
		
		switch ((string)args[0]) {
		case "btn_Restart":
			break;
		case "btn_Resume":
			if (nardi.MovesStack.Count > 0)
				ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"Undo"});
			ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
			break;
		case "btn_MenuOn":
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"Resume", "MainMenu"});
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Restart", "StatBtn"});
			ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
			break;
		case "btn_MenuOff":
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Resume", "MainMenu"});
			ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
			break;
		case "btn_MainMenu":
			// Leaving counts as a loss; the elapsed time comes from startTime.
			GameResult gameResult = new GameResult(false, GameResultState.Leave, StaticHelpers.MyName, StaticHelpers.OpponentName);
			TimeSpan timeSpan = DateTime.UtcNow - startTime;
			ParentAdvanced.SetActiveLogic("bt_end", gameResult, timeSpan);
			break;
		case "btn_Undo":
			UndoMove();
			break;
		}
	}

	/// <summary>
	/// args[1] carries the event payload as an object[]; cases that use objs cast its entries to
	/// the types that event sends.
	/// </summary>
	override public void End(params object[] args) {
		Debug.Log ("-------------------------- " + args[0].ToString());
		object[] objs = args[1] as object[];

		switch ((string)args[0]) {
		// Server side only. The first roll decides who starts, and the opponent gets the same dice
		// through on_network_dice_rolled.
		case "end_late_connect":
			Dice.FirstRoll();
			nardi.SetDices(Dice.D1, Dice.D2);
			// The timer then counts only if the opponent starts.
			nardi.IsMyTurn = (Dice.D1 > Dice.D2);
			StartTimerTurn (!nardi.IsMyTurn);
			// Logged so the roll can be resent after a reconnect.
			commands.Add(new string[] {"on_network_dice_rolled", "DiceFirstRoll", Dice.ToJsonString()});
			ParentAdvanced.DoGlobalEvent(this, "on_network_dice_rolled", "DiceFirstRoll", Dice.D1, Dice.D2);
			ParentAdvanced.DoGlobalEvent(this, "on_dice_first_rolled", Dice.D1, Dice.D2);
			ParentAdvanced.DoGlobalEvent(this, "on_network_send_name", new object[]{"SendName", StaticHelpers.MyName});
			break;
		case "end_position_clicked":
			if (nardi.IsMyTurn)
				PositionClick((int)objs[0]);
			break;
		case "end_dice_rolled":
			if (nardi.IsMyTurn)
				Roll();
			break;
		case "end_dice_first_rolled":
			if (nardi.IsMyTurn)
				StartTurn();
			break;
		case "end_chip_moved":
			isMoving = false;
			moveCtr--;
			if (nardi.IsMyTurn)
				PlayerChipMoved((int)objs[0] == nardi.Player);
			ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", (int)objs[0], nardi.MoveRules.GetPlayerPipsCount((int)objs[0]));
			break;
		// Any network message clears isDisconnected, since the link is evidently alive.
		case "end_network_move_chip":
			isDisconnected = false;
			int from = (int)objs[0];
			int to = (int)objs[1];
			// Positions out of range or an empty source point are dropped, so a stale or malformed
			// message cannot index past the board.
			if (!IsBoardPosition(from) || !IsBoardPosition(to) || nardi.Board.units[from].Count == 0)
				break;
			ChipModel chip = nardi.Board.units[from].Peek();
			// rpc false keeps the opponent's move out of commands and stops it being sent back.
			MoveChip(chip, to, false, false);
			break;
		case "end_network_dice_roll":
			isDisconnected = false;
			Dice.D1 = (int)objs[0];
			Dice.D2 = (int)objs[1];
			ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.MoveRules.OppositePlayer(nardi.Player));
			break;
		// Client side of the first roll.
		case "end_network_dice_first_roll":
			// The two values are swapped so that D1 is this side's die. Example: the server rolls
			// 5 and 3 and starts; here D1 becomes 3 and D2 becomes 5, so 3 > 5 is false and this
			// side waits.
			Dice.D1 = (int)objs[1];
			Dice.D2 = (int)objs[0];
			nardi.IsMyTurn = (Dice.D1 > Dice.D2);
			StartTimerTurn (!nardi.IsMyTurn);
			ParentAdvanced.DoGlobalEvent(this, "on_dice_first_rolled", Dice.D1, Dice.D2);
			break;
		case "end_joined_room":
			Debug.LogError ("end_joined_room " + (bool)objs[0]);
			if ((bool)objs[0]) {
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new string[] {"Undo"});
				ParentAdvanced.DoGlobalEvent (this, "on_message_show", TextManager.GetString ("Waiting for opponent"));
			} else {
				ParentAdvanced.DoGlobalEvent(this, "on_message_hide");	
				startTime = DateTime.UtcNow;
			}
			break;
		// Both sides send their name once their opponent's name is known. The exchange stops when
		// the side that already has a name receives the echo and does not reply.
		case "end_network_name_sent":
			if (StaticHelpers.OpponentName == string.Empty) {
				string opname = (string)objs [0];
				// Example: with NameMaxLength 10, a 14-character name becomes its first 10
				// characters plus "...".
				if (StaticHelpers.NameMaxLength < opname.Length) {
					opname = opname.Substring (0, StaticHelpers.NameMaxLength) + "...";
				}
				Debug.LogError("BT OPPONENT NAME: " + opname);
				StaticHelpers.OpponentName = opname;
				ParentAdvanced.DoGlobalEvent(this, "on_set_name", opname);
				ParentAdvanced.DoGlobalEvent(this, "on_network_send_name", new object[]{"SendName", StaticHelpers.MyName});
			}
			break;
		case "end_network_connected":
			ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			break;
		case "end_set_player":
			nardi.Player = (int)objs[0];
			break;
		// The local link dropped: any selection is cancelled, moves are hidden, the turn timer is
		// frozen and a 65-second reconnect countdown starts.
		case "end_connection_fail":
			if (nardi.MovingChip != null) {
				nardi.MovingChip.Select = false;
				nardi.MovingChip = null;
			}
			ActivateMoves (new int[]{ });
			
			// Local connection loss sets isDisconnected, so a reconnect timeout means a loss for
			// this side; when the opponent drops it stays false, so the timeout means a win.
			isDisconnected = true;
			PauseTimeoutTurn(true);
			StartTimerReconnect(true);
			ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString ("Establishing##Connection..."));
			break;
		// The opponent dropped. isDisconnected stays false, so OnUpdate scores a reconnect timeout
		// as a win for this side.
		case "end_network_connection_fail":
			if (nardi.MovingChip != null) {
				nardi.MovingChip.Select = false;
				nardi.MovingChip = null;
			}
			ActivateMoves (new int[]{ });
			
			isDisconnected = false;
			PauseTimeoutTurn(true);
			StartTimerReconnect(true);
			ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString ("Waiting for opponent"));
			break;
		// objs[0] is the opponent's trx count. Commands beyond it are resent before the timers and
		// the view are restored.
		case "end_network_reconnected":
			ResendCommands(PlayerPrefs.GetInt("trx"), (int)objs[0]);

			isDisconnected = false;
			PauseTimeoutTurn(false);
			StartTimerReconnect(false);
			ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
			
			// Rebuilds the highlights from the current board, or passes the turn if no move
			// remains.
			if (nardi.IsMyTurn) {
				if (nardi.MoveRules.CheckPossibleMoves(ActivatePlayer(nardi.Player, true)))
					ActivatePlayer(nardi.Player);
				else
					EndTurn ();
			}
			break;
		// The opponent passed the turn: the turn timer is reset and stopped, and StartTurn rolls
		// the dice for this side.
		case "end_network_player_turn":
			nardi.IsMyTurn = true;
			StartTimerTurn (!nardi.IsMyTurn);
			StartTurn();
			break;
		// objs[0] is passed to GameResult as an integer after the name fields.
		case "end_network_player_lose":
			Debug.LogError(StaticHelpers.OpponentName);
			ParentAdvanced.SetActiveLogic("bt_end", new GameResult(false, GameResultState.Lose, StaticHelpers.MyName, StaticHelpers.OpponentName, string.Empty, 0,(int)objs[0]), DateTime.UtcNow - startTime);
			break;
		case "end_network_player_left":
			ParentAdvanced.SetActiveLogic("bt_end", new GameResult(true, GameResultState.WinByLeave, StaticHelpers.MyName, StaticHelpers.OpponentName), DateTime.UtcNow - startTime);
			break;
		}
	}

	/// <summary>
	/// Valid indices run from 0 to one less than the number of board units.
	/// </summary>
	private bool IsBoardPosition(int pos) {
		return pos >= 0 && pos < nardi.Board.units.Count();
	}

	/// <summary>
	/// Example: local trx 7 and opponent trx 4 give cnt 3, so the last three commands are resent
	/// and trx drops to 4. An equal or larger opponent count sends nothing.
	/// </summary>
	private void ResendCommands(int myTrx, int opTrx) {
		int cnt = myTrx - opTrx;
		if (cnt <= 0)
			return;
		cnt = Mathf.Abs (cnt);
		// Resends the newest cnt commands of the log, which keeps every command "trx" counts.
		for (int i = commands.Count - cnt; i < commands.Count; i++) {
			string[] cmd = commands[i];
			ResendCommand (cmd);
		}

		// Lowers the persisted counter by the number resent, which brings it to the opponent's
		// count.
		int trx = PlayerPrefs.GetInt ("trx") - cnt;
		PlayerPrefs.SetInt ("trx", trx);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Rebuilds a logged command into its event. Data without braces is wrapped in them, and data
	/// that already has them collapses to a single pair.
	/// </summary>
	private void ResendCommand(string[] cmd) {
		string ename = cmd [0];
		string msg = cmd [1];
		string data = "{" + cmd [2] + "}";
		data = data.Replace ("{{", "{").Replace("}}", "}");
		// Empty data becomes "{}", which sends only the message, as EndTurn's turn hand-over does.
		if (data == "{}") {
			ParentAdvanced.DoGlobalEvent (this, ename, msg);
		} else {
			JsonData jdata = JsonMapper.ToObject (data);
			switch (ename) {
			case "on_network_dice_rolled":
				ParentAdvanced.DoGlobalEvent (this, ename, msg, (int)jdata["dices"][0], (int)jdata["dices"][1]);
				break;
			case "on_network_move_chip":
				ParentAdvanced.DoGlobalEvent (this, ename, msg, (int)jdata["OldPos"], (int)jdata["NewPos"]);
				break;
			// The stored data is a bare number, so the braces are stripped and the rest is parsed
			// as an int.
			case "on_network_player_lose":
				data = data.Replace ("{", string.Empty).Replace ("}", string.Empty);
				ParentAdvanced.DoGlobalEvent (this, ename, msg, int.Parse(data));
				break;
			}
		}
	}

	/// <summary>
	/// Resets the countdown to 65 seconds whether it counts or not, and tells the view to restart
	/// its timer.
	/// </summary>
	private void StartTimerTurn(bool isCounting) {
		isCountTimeoutTurn = isCounting;
		timeoutTurn = 65;
		ParentAdvanced.DoGlobalEvent(this, "on_start_timer", timeoutTurn);
	}
	
	private void PauseTimeoutTurn(bool isPaused) {
		isPauseTimeoutTurn = isPaused;
		ParentAdvanced.DoGlobalEvent(this, "on_pause_timer", isPauseTimeoutTurn);
	}

	/// <summary>
	/// Only resets the reconnect countdown; no view event is sent.
	/// </summary>
	private void StartTimerReconnect(bool isCounting) {
		isCountTimeoutReconnect = isCounting;
		timeoutReconnect = 65;
	}

	/// <summary>
	/// Escape opens the pause menu. The timers run every frame, scaled by Time.deltaTime.
	/// </summary>
	override public void OnUpdate(params object[] args) {
		if (Input.GetKeyDown (KeyCode.Escape)) {
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "Undo", "Restart");
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "Resume", "MainMenu");
			ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
		}

		// The turn timer counts only during the opponent's turn, so running out means the opponent
		// took too long; EndTurn(true) reports a win for this side.
		if (isCountTimeoutTurn) {
			if (!isPauseTimeoutTurn) {
				timeoutTurn -= Time.deltaTime;
				if (timeoutTurn <= 0) {
					Debug.LogError("Win by opponent timeout!");
					EndTurn (true);
					isCountTimeoutTurn = false;
				}
			}
		}
		// The reconnect countdown is not paused by PauseTimeoutTurn.
		if (isCountTimeoutReconnect) {
			timeoutReconnect -= Time.deltaTime;
			if (timeoutReconnect <= 0) {
				isCountTimeoutReconnect = false;

				// isDisconnected is true only after end_connection_fail, the local drop, so this
				// side loses.
				if (isDisconnected) {
					Debug.LogError("Lose by disconnect");
					ParentAdvanced.SetActiveLogic ("bt_end", new GameResult (false, GameResultState.LoseByTimeOut, StaticHelpers.MyName, StaticHelpers.OpponentName), DateTime.UtcNow - startTime);
				} else {
					//disconnected by us
					Debug.LogError("Win by disconnect");
					EndTurn (true);
				}
			}
		}
	}

	/// <summary>
	/// Clears all per-turn state. The game ends in a win if all 15 chips sit in unit 24 + Player or
	/// on a timeout; otherwise the turn is handed over and logged.
	/// </summary>
	private void EndTurn(bool isTimeOut = false) {
		nardi.DoubleCntr = 0;
		nardi.TakenFromHead = 0;
		nardi.Dices.Clear ();
		ActivateMoves (new int[]{});
		nardi.MovesStack.Clear ();
		if(nardi.Board.units [24 + nardi.Player].Chips == 15 || isTimeOut) {
			ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
			int score_inc = nardi.MoveRules.GetScoreWin (nardi.Player);
			ParentAdvanced.SetActiveLogic ("bt_end", new GameResult (true, GameResultState.Win, StaticHelpers.MyName, StaticHelpers.OpponentName, string.Empty, 0, score_inc), DateTime.UtcNow - startTime);
		} else {
			// The turn timer now counts the opponent's turn.
			nardi.IsMyTurn = false;
			StartTimerTurn (!nardi.IsMyTurn);
			commands.Add(new string[] {"on_network_player_turn", "EndPlayerTurn", string.Empty});
			ParentAdvanced.DoGlobalEvent(this, "on_network_player_turn", "EndPlayerTurn");
		}
	}

	/// <summary>
	/// Rolls and shows this side's dice, then logs and sends them. nardi.Dices is filled later, in
	/// Roll, through the end_dice_rolled case.
	/// </summary>
	private void StartTurn() {
		Dice.Roll (false, nardi.MoveRules.OppositePlayer(nardi.Player));
		nardi.SetDices (Dice.D1, Dice.D2);
		ParentAdvanced.DoGlobalEvent (this, "on_restore_chips", nardi.Chips);
		ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", 1, nardi.MoveRules.GetPlayerPipsCount(1));
		ParentAdvanced.DoGlobalEvent(this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.Player);

		commands.Add(new string[] {"on_network_dice_rolled", "DiceRoll", Dice.ToJsonString()});
		ParentAdvanced.DoGlobalEvent(this, "on_network_dice_rolled", "DiceRoll", Dice.D1, Dice.D2);
	}
	
	/// <summary>
	/// First click on a point with chips picks its top chip and highlights targets. A click on the
	/// same point cancels the selection. A click elsewhere tries the move and uses up the dice it
	/// covers.
	/// </summary>
	virtual protected void PositionClick(int pos) {
		//if is moving or turn ended do nothing
		if (!nardi.IsMyTurn) return;
		if (isMoving) return;

		if (nardi.MovingChip == null) {
			//if top chip clicked and have dices then start moving process
			if (nardi.Board.units [pos].Count > 0 && nardi.Dices.Count > 0) {
				nardi.MovingChip = nardi.Board.units [pos].Peek ();
				int[] pos_to_move;
				// With a double, a single die left or all 15 chips home, every legal target of the
				// chip is offered; otherwise the targets are narrowed with playersActiveChips.
				if (nardi.IsDouble || nardi.Dices.Count < 2 || nardi.MoveRules.CountInHomeFull (nardi.Player) == 15) {
					pos_to_move = nardi.MoveRules.GetPossibleMovesForChip (nardi.MovingChip);
				} else {
					pos_to_move = nardi.MoveRules.GetAvailableMoves (nardi.MovingChip, playersActiveChips);
				}
				// A result of one entry or fewer leaves nothing selected.
				if (pos_to_move.Length > 1) {
					ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Undo"});
					nardi.MovingChip.Select = true;
					ActivateMoves (pos_to_move);
				} else
					nardi.MovingChip = null;
			}
		} else {
			int pos_to = pos;
			int pl_pos = nardi.MovingChip.Pos;
			
			//reselect
			if (pos_to == pl_pos) {
				nardi.MovingChip.Select = false;
				nardi.MovingChip = null;
				ActivateMoves(new int[]{});
				if (nardi.Dices.Count > 0)
					ActivatePlayer(nardi.Player);
				if (nardi.MovesStack.Count > 0)
					ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"Undo"});
			} else {
				// The plain distance. For player 1 it is recomputed through OpponentLoop for
				// bearing off to 25 and for moves that start between points 12 and 23.
				int takeDiceCntr = pos_to - pl_pos;
				if (nardi.Player == 1) {
					if (nardi.MoveRules.CountInHomeFull (nardi.Player) == 15 && pos_to == 25) {
						takeDiceCntr = pos_to - nardi.MoveRules.OpponentLoop (nardi.Player, pl_pos);
					} else
					if(pos_to<23 && pl_pos <= 23 && pl_pos >= 12){
						takeDiceCntr = nardi.MoveRules.OpponentLoop(nardi.Player, pos_to) - nardi.MoveRules.OpponentLoop(nardi.Player, pl_pos);
					}
				}

				if (MoveChip (nardi.MovingChip, pos_to)) {
					ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Undo"});
					ActivateMoves(new int[]{});
					// Two dice, or one die that is not a double: the distance decides which die is
					// used up.
					if (nardi.Dices.Count == 2 || (nardi.Dices.Count == 1 && nardi.DoubleCntr == 0)) {
						if (nardi.Player == 1 && pos_to == 25) {
							if (takeDiceCntr == Dice.D1 + Dice.D2 + 1 || takeDiceCntr == Dice.D1 + 1 || takeDiceCntr == Dice.D2 + 1) {
								takeDiceCntr--;
							}
						}
						// Example: dice [5,3]. Distance 8 clears both; 4 lies between 3 and 5, so
						// 5 is removed and [3] remains; 2 is below 3, so 5 is removed as well.
						if (takeDiceCntr == Dice.D1 + Dice.D2)
							nardi.Dices.Clear ();
						else {
							if (takeDiceCntr < nardi.Dices.Min () ||
							    (takeDiceCntr > nardi.Dices.Min () && takeDiceCntr < nardi.Dices.Max ()))
								takeDiceCntr = nardi.Dices.Max ();
							nardi.Dices.Remove (takeDiceCntr);	
						}
					} else if (nardi.Dices.Count == 1 && nardi.DoubleCntr > 0) {
						// A double has one entry in Dices, and DoubleCntr holds the moves left.
						if (nardi.Player == 1 && takeDiceCntr%nardi.Dices[0] == 1) {
							takeDiceCntr--;
						}
						// Example: double 4s with DoubleCntr 4 and distance 8 gives ceil(8/4) = 2,
						// leaving 2; distance 6 also uses 2.
						nardi.DoubleCntr -=(int) Mathf.Ceil((float)takeDiceCntr / (float)nardi.Dices [0]);
						// A first-turn double six ends once the counter reaches 2, so it allows at
						// most two sixes.
						if (nardi.FirstRoll && Dice.D1 == Dice.D2 && Dice.D1 == 6 && nardi.DoubleCntr == 2) {
							nardi.DoubleCntr = 0;
						}
						if (nardi.DoubleCntr == 0)
							nardi.Dices.Remove(nardi.Dices [0]);
					}
					// The start point is rebuilt as the destination minus the distance; if it
					// equals the head, the chip was taken from the head.
					if (pos_to - takeDiceCntr == nardi.MoveRules.OpponentLoop(nardi.Player, 0)) {
						nardi.TakenFromHead++;
					}
					// Set only on success, so input waits for end_chip_moved. The selection is
					// cleared whether or not the move was accepted.
					isMoving = true;
				}
				
				nardi.MovingChip.Select = false;
				nardi.MovingChip = null;
			}
		}
	}

	/// <summary>
	/// Runs after a chip animation during this side's turn. For its own chips, it passes the turn
	/// once the dice are used up or no move remains, and clears FirstRoll.
	/// </summary>
	virtual protected void PlayerChipMoved(bool isMine) {
		if (!isMine)
			return;
		bool isEnd = false;
		if (nardi.Dices.Count > 0) {
			int[] pls_to_move = ActivatePlayer(nardi.Player, false);
			Debug.Log(U.ToString(pls_to_move));
			isEnd = !nardi.MoveRules.CheckPossibleMoves(pls_to_move);
			Debug.Log (isEnd);
			if (isEnd) {
				EndTurn ();
				nardi.FirstRoll = false;
			} else if(nardi.MovesStack.Count > 0)
				ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new string[]{"Undo"});
		} else {
			EndTurn();
			nardi.FirstRoll = false;
		}
	}
	
	override public void OnExit(params object[] args) {
	}
	
	/// <summary>
	/// Takes back the last own move. The reverse goes through MoveChip with rpc on, so it is logged
	/// and sent like any move, but isUndo keeps it off MovesStack.
	/// </summary>
	virtual protected void UndoMove() {
		if (nardi.MovesStack.Count == 0)
			return;
		// Only player 0 may undo.
		if (nardi.Player != 0)
			return;
		ActivateMoves (new int[]{ });
		Move moveto = nardi.MovesStack.Pop ();
		
		MoveChip (moveto.Chip, moveto.OldPos, isUndo:true);
		
		// While a double is partly used, its moves come back from distance / D1, rounded up for a
		// move to the bear-off unit 24 + Player. Otherwise D1 is restored if it is missing, else
		// D2.
		if (nardi.DoubleCntr > 0 && nardi.DoubleCntr < 4) {
			if(24 + nardi.Player == moveto.NewPos){
				nardi.DoubleCntr += (int) Mathf.Ceil((float)(moveto.NewPos - moveto.OldPos) / (float)Dice.D1);
			} else
				nardi.DoubleCntr += (moveto.NewPos - moveto.OldPos) / Dice.D1;
		} else {
			if (!nardi.Dices.Contains (Dice.D1)) {
				nardi.Dices.Add (Dice.D1);
			} else if(!nardi.Dices.Contains (Dice.D2)){
				nardi.Dices.Add(Dice.D2);
			}
		}
		
		if (nardi.MovingChip != null) {
			nardi.MovingChip.Select = false;
			nardi.MovingChip = null;
		}

		// A move that started at point 0 or 12 gives back one head take.
		if (nardi.TakenFromHead > 0) {
			if(moveto.OldPos == 0 || moveto.OldPos == 12){
				nardi.TakenFromHead--;
			}
		}

		//show new moves
		ActivatePlayer(nardi.Player);
		
		ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new string[]{"Undo"});
		return;
	}
	
	/// <summary>
	/// Orders the dice for the turn: a double gives one entry with DoubleCntr 4, and other rolls
	/// put the larger die first, so 2 and 5 give [5,2]. If no move is possible, the turn is passed
	/// at once.
	/// </summary>
	virtual protected void Roll() {
		nardi.Dices.Clear ();
		if (Dice.D1 == Dice.D2) {
			nardi.Dices.Add (Dice.D1);
			nardi.DoubleCntr = 4;
		} else if (Dice.D1 > Dice.D2) {
			nardi.Dices.AddRange (new int[]{ Dice.D1, Dice.D2 });
		} else {
			nardi.Dices.AddRange (new int[]{ Dice.D2, Dice.D1 });
		}
		if (nardi.MoveRules.CheckPossibleMoves (ActivatePlayer (nardi.Player, true))) {
			ActivatePlayer (nardi.Player);
		} else
			EndTurn ();
	}
	
	/// <summary>
	/// Validates and applies a move on the board model and starts its animation. check skips the
	/// animation event, MovesStack and sending; rpc false only skips sending; isUndo only skips
	/// MovesStack.
	/// </summary>
	virtual protected bool MoveChip(ChipModel chip, int pos, bool check = false, bool rpc = true, bool isUndo = false, int num = 0) {
		if (chip.Equals (null))
			return false;
		
		if (pos == chip.Pos)
			return false;
		
		if (!nardi.MoveRules.CanPlace (chip, pos))
			return false;

		if (nardi.IsMyTurn && chip.Player == 0) {
			if (pos > 24)
				return false;
		}

		// The sent positions go through OpponentLoop for the opposite player, and target 24 is
		// sent as 25.
		if (!check && rpc) {
			int my_pos_pl1 = nardi.MoveRules.OpponentLoop(nardi.MoveRules.OppositePlayer(nardi.Player), chip.Pos);
			int to_pos_pl1 = pos == 24 ? 25 : nardi.MoveRules.OpponentLoop(nardi.MoveRules.OppositePlayer(nardi.Player), pos);
			commands.Add(new string[] {"on_network_move_chip", "MoveChip", new Move(chip, my_pos_pl1, to_pos_pl1).ToString()});
			ParentAdvanced.DoGlobalEvent (this, "on_network_move_chip" , "MoveChip", my_pos_pl1, to_pos_pl1);
		}

		// A negative position skips the pop. The chip must be the top of its source unit, or the
		// move is refused.
		if (chip.Pos > -1) {
			Unit unit = nardi.Board.units [chip.Pos];
			if (unit.Count > 0)
			if (!unit.Peek ().Equals (chip))
				return false;
			unit.Pop ();
		}
		
		// The count before the push is the stack slot the chip will occupy, which matches CPos
		// below.
		if (!check)
			ParentAdvanced.DoGlobalEvent (this, "on_mv_ch", chip, pos, nardi.Board.units [pos].Count, false);

		nardi.Board.units [pos].Push (chip);
		chip.CPos = nardi.Board.units [pos].Count - 1;
		
		// The Move records the old position, so this must come before chip.Pos is updated.
		if (!check && !isUndo && chip.Player == nardi.Player)
			nardi.MovesStack.Push (new Move (chip, chip.Pos, pos));

		chip.Pos = pos;
		// Counts a chip once even if it is moved again before its animation ends.
		if (!chip.IsMoving) {
			chip.IsMoving = true;
			moveCtr++;
		}
		
		return true;
	}

	virtual protected void ActivateMoves(int[] moves) {
		ParentAdvanced.DoGlobalEvent(this, "on_active_moves", new object[] {moves});
	}

	virtual protected int[] ActivatePlayer(int pl, bool check = false) {
		List<int> activeChips = nardi.MoveRules.GetPlayerChipsPositions (pl);
		// With check set, playersActiveChips is left as every chip position, which changes what
		// PositionClick passes to GetAvailableMoves.
		playersActiveChips = activeChips;
		// The active set, and the list shown, is narrowed to the chips that have moves; the plain
		// chip positions are returned.
		if (!check)
			playersActiveChips = nardi.MoveRules.GenerateAllAvailableMoves (playersActiveChips);
		if (!check)
			ParentAdvanced.DoGlobalEvent (this, "on_active_player", new object[] { playersActiveChips.ToArray () });
		return activeChips.ToArray();
	}
}
}
