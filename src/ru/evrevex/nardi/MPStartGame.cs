/*
 * Starts a networked game from the opening data passed to OnEnter. It resets the shared command
 * queues and works out from the status fields whether the local player moves first. It then orders
 * the opening roll and dice to match, and either replays commands stored during a break or
 * announces the first roll. End handles the resulting commands by putting turn records on
 * newTurnQueue and switching to "mp_start_turn", and OnUpdate feeds it one queued start-game
 * command per update.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ru.evrevex.utils;

namespace ru.evrevex.nardi
{
	public class MPStartGame : GamePlayBaseLogic {

		private string[] data;


		//создание очереди команд для синхронизации состояния партии	
		private Queue<object[]> storedCmdsForMp = new Queue<object[]>();



		/// <summary>
		/// With no arguments this is a re-entry: a pending new-turn record sends control on to the
		/// turn logic, and the rest of this method is skipped except for the start time.
		/// </summary>
		public override void OnEnter(params object[] args)	{
			//доделываем очередной ход (с оппонентом) в разрыве партии
			if(args.Length==0 && MPStartGame.newTurnQueue!=null && MPStartGame.newTurnQueue.Count>0)
				ParentAdvanced.SetActiveLogic("mp_start_turn");			

			// A second argument replaces the stored command queue, so commands recorded during a
			// break are replayed below.
			if(args.Length>1)
				storedCmdsForMp=args[1] as Queue<object[]>;

			if(args.Length>0)
			{
				// InitGame must run before any queue is used, because it replaces every shared
				// queue with a new empty one.
				InitGame();
				
				string[] netData = (string[])args[0];

				// This five-field turn record is queued when the local player moves first; fields
				// 0 to 2 copy netData[1] to netData[3], followed by an empty string and a fixed
				// value.
				data = new string[5];
				Array.Copy (netData, 1, data, 0, 3);
				data [3] = String.Empty;
				data [4] = "-42";
				
				// The local player moves first only when both status fields parse to the same
				// number.
				int onlStatus = Int32.Parse (netData[2]);
				int myOnlStatus = Int32.Parse (netData[3]);

				// A missing or unparsable interval falls back to 40.
				try {
				        MPVariables.TimeoutTurnInterval = float.Parse (netData [4]);
				} catch {
				        MPVariables.TimeoutTurnInterval = 40.0f;
				}

				nardi.IsMyTurn = (onlStatus == myOnlStatus); 
				UnityEngine.Debug.Log (nardi.IsMyTurn);
				
				int bp;//back point
				int fp = 0;//first point

                // Each roll is read as two single-digit characters.
                var firstRoll0 = Int32.Parse (netData [0].Substring (0, 1));
                var firstRoll1 = Int32.Parse (netData [0].Substring (1, 1));
                var firstRoll = new int[]{ firstRoll0, firstRoll1 };
				var die0 = Int32.Parse (netData [1].Substring (0, 1));
                var die1 = Int32.Parse(netData[1].Substring(1, 1));
                var dice = new int[]{die0, die1};

				// For example, opening roll "53" and dice "42" give bp 5, fp 3, D1 4 and D2 2 on
				// our turn, and the reverse order on the opponent's turn.
				if (nardi.IsMyTurn) {
					bp = firstRoll.Max();
					fp = firstRoll.Min();
					Dice.D1 = dice.Max();
					Dice.D2 = dice.Min();
				} else {
					bp = firstRoll.Min();
					fp = firstRoll.Max();
					Dice.D1 = dice.Min();
					Dice.D2 = dice.Max();
				}

				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new [] {"ChatBtn", "StatBtn"});
				// A stored game-over command ends the game at once, and every such command is
				// passed to base.End.
				if(storedCmdsForMp.Any(cmd => (string)cmd[0]=="end_game_over"))
				{
					foreach(object[] cmd in storedCmdsForMp)
					{
						if((string)cmd[0]=="end_game_over") base.End(cmd);
					}
				}
				//if we were disconnected at start, last cmd is end_end_turn from wait_for_end
				else if ( StaticHelpers.WasDCAtStart && !nardi.IsMyTurn && storedCmdsForMp.Count>0 &&
					(string)storedCmdsForMp.Peek()[0]=="end_end_turn")
				{
					// In this reconnect case the opponent's first turn is already stored, so the
					// opening step is completed directly and FDRolled is set.
					End ("end_dice_first_rolled", null);
					StaticHelpers.FDRolled = true;
				}
				else{
					// A pending double offer or reply at the head of the queue is handled first,
					// and the roll is not announced.
					if(storedCmdsForMp.Count>0 &&
						((string)storedCmdsForMp.Peek()[0]=="end_request_double" || (string)storedCmdsForMp.Peek()[0]=="end_double_response"))
					{
						base.End (storedCmdsForMp.Dequeue ());
					}
					else
						ParentAdvanced.DoGlobalEvent (this, "on_dice_first_rolled", bp, fp);
				}
			}
			// This runs on every entry, including re-entry with no arguments.
			StaticHelpers.OnlineStartTime = DateTime.UtcNow;
		}

		private void InitGame()
		{
			MPStartGame.newTurnQueue = new Queue<String[]> ();
			MPStartGame.startGameQueue = new Queue<object[]> ();
			MPStartGame.startTurnQueue = new Queue<object[]> ();
			MPStartGame.mpTurnQueue = new Queue<object[]> ();
			MPStartGame.endGameQueue = new Queue<object[]> ();
						
			Dice.IsLocal = true;
			ParentAdvanced.DoGlobalEvent (this, "on_set_pips", nardi.MoveRules.GetPipsCount ());
			//статистика
			Dice.ResetMPDicesStat();
			StaticHelpers.Got33fromOpp = false;
			StaticHelpers.Last13Delivered = String.Empty;

			ParentAdvanced.DoGlobalEvent (this, "on_s4op_hide");
			ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
		}


		public override void Btn(params object[] args)	{
			switch ((string)args[0]) {
			
			case "btn_MenuOn":
				ParentAdvanced.DoGlobalEvent (this, "on_btn_sound");
				GamePlayBaseLogic.isMenuOpened = true;
				ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new [] {"MainMenu"});
				ParentAdvanced.DoGlobalEvent (this, "on_message_menu_show");
				break;

			default:
				base.Btn (args);
				break;
			}
		}

		/// <summary>
		/// Only one start-game command is handled per update, in the order it arrived.
		/// </summary>
		public override void OnUpdate(params object[] args)	{
			if (UnityEngine.Input.GetKeyDown (UnityEngine.KeyCode.Escape))
				Btn (new object[]{"btn_CloseChat"});

			if (	MPStartGame.startGameQueue != null && 
				MPStartGame.startGameQueue.Count > 0 )
			{
				End (MPStartGame.startGameQueue.Dequeue());
			}
		}

		/// <summary>
		/// Events are ignored in this state.
		/// </summary>
		protected override void EventEnd(params object[] args)
		{
		}
		
		public override void End(params object[] args)
		{
			
			UnityEngine.Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString () + "]SG------------------------ "+args[0].ToString());

			// data is null when slot 1 holds no object array, as in the reconnect call from
			// OnEnter; only the cases that read it depend on it.
			object[] data = args[1] as object[];

			switch ((string)args[0]) {

			case "end_dice_first_rolled":
				// The first mover's dice are counted when its first turn is parsed (NewTurnParse).
				if (!nardi.IsMyTurn)
					Dice.SetStatOnline (Dice.D1, Dice.D2, false);
				ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new [] {"ChatBtn"});
				if (!nardi.IsMyTurn) {
					// An end-of-turn stored during a break carries the opponent's turn record at
					// [1][1]; that record is queued and replayed instead of starting the timer.
					if(storedCmdsForMp.Count>0 && (string)storedCmdsForMp.Peek()[0]=="end_end_turn")
					{
						MPStartGame.newTurnQueue.Enqueue((storedCmdsForMp.Dequeue()[1] as object[])[1] as string[]);
						ParentAdvanced.SetActiveLogic("mp_start_turn");
					}
					else
					{
						ParentAdvanced.DoGlobalEvent (this, "on_start_timer", MPVariables.TimeoutTurnInterval);
						ParentAdvanced.DoGlobalEvent (this, "on_dice_rolled", Dice.D1, Dice.D2, nardi.MoveRules.OppositePlayer (nardi.Player));
					}
				} else {
					// The local player moves first, so the record built in OnEnter starts the
					// turn.
					MPStartGame.newTurnQueue.Enqueue (this.data);
					ParentAdvanced.SetActiveLogic("mp_start_turn");
				}
				break;

			case "end_end_turn":
				MPStartGame.newTurnQueue.Enqueue ((string[])data[1]);
				ParentAdvanced.SetActiveLogic ("mp_start_turn");
				break;

			case "end_opponent_connect_err":
				OpponentConnectionError((bool)data[0], (string[])data[1]);
				break;

			default:
				base.End (args);
				break;
			}
		}

	}
}
