using System;
using System.Linq;
using System.Collections.Generic;
using ru.evrevex.utils;
using UnityEngine;

namespace ru.evrevex.nardi
{
	/// <summary>
	/// Local player's move phase: selecting, moving and undoing checkers and using up dice.
	/// </summary>
	public class MPTurn : GamePlayBaseLogic {
		
		private List<int> playersActiveChips = new List<int>(); //global list of active chips for players
		private bool isDisconnected; //our user is disconnected
		
		private int[] posMoves;

		/// <summary>
		/// The move counter is reset on entry. A turn with no legal move ends at once; on the
		/// opponent's turn it ends too unless the end-turn command was already delivered.
		/// </summary>
		public override void OnEnter(params object[] args)
		{
			moveCtr = 0;
			ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new [] {"MenuOn"});

			if(nardi.IsMyTurn)
			{
				if (nardi.MoveRules.CheckPossibleMoves (ActivatePlayer (nardi.Player, true)))
				{
					ActivatePlayer (nardi.Player);
					EnableUndoBtn ();
				}
				else EndTurn (false);
			}
			else
			if(!nardi.IsMyTurn && !endTurnCmdDelivered) EndTurn(false);
		}
		
		private void EnableUndoBtn()
		{			
			if (nardi.UndoCtr > 0 && nardi.IsMyTurn && !isDisconnected) {
				ParentAdvanced.DoGlobalEvent (this, "on_btn_enable_only", new [] {"Undo"});
			}
		}
		
		public override void Btn(params object[] args)
		{
			switch ((string)args[0]) {
				
			case "btn_Undo":
				ParentAdvanced.DoGlobalEvent (this, "on_btn_sound");
				UndoMove ();	
				break;
			
			default:
				base.Btn (args);
				break;
			}
		}
		
		public override void End(params object[] args)
		{			
			Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString () + "]TURN------------------------ "+args[0].ToString());
			
			base.End (args);
		}
		
		protected override void EventEnd(params object[] args)
		{
			UnityEngine.Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString () + "]TURN EE------------------------ "+args[0].ToString());
			object[] data = args[1] as object[];
			
			switch ((string)args[0]) {
				
			case "end_end_status_turn":
				// The turn ends only on a positive status while a send is pending and undelivered;
				// otherwise a non-negative count triggers a resend.
				if((bool)data[0] && endTurnCmdSent && !endTurnCmdDelivered)
				{
					endTurnCmdSent = false;
					endTurnCmdDelivered = true;
					nardi.MovesStack.Clear ();
					MPTurn.endTurnResendMovesStack.Clear ();
					ParentAdvanced.SetActiveLogic ("mp_start_turn");
				}
				else
				{
					int cL = (int)data[1];
					if(cL>-1) ParentAdvanced.DoGlobalEvent(this, "on_resend_commands", cL);
				}
				break;
				
			case "end_position_clicked":
				if(nardi.IsMyTurn)
				{
					ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
					PositionClick((int)data[0]);
				}
				break;

			case "end_disable_position_clicked":
				if(nardi.IsMyTurn && nardi.MovingChip!=null)
				{
					int clPos = (int)data[0];
					if(nardi.MoveRules.MaxMoveDisallowed.Contains(clPos) && !isDisconnected)
					{
						ParentAdvanced.DoGlobalEvent(this, "on_message_show", TextManager.GetString ("Higher dice must be used for move or you can make a full move with another checker"));
						ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 3.0f, "end_late_hide_message");
					}
				}
				break;

			case "end_late_hide_message":
				ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
				break;
			}
		}
		
		/// <summary>
		/// Moves are animated, so the follow-up logic runs only when the last pending move reports
		/// back (counter at zero). The counter is clamped so extra callbacks cannot make it
		/// negative.
		/// </summary>
		protected override void ChipMoved (int p, bool u)
		{
			moveCtr--;
			if (moveCtr < 0)
				moveCtr = 0;

			if (nardi.IsMyTurn && moveCtr == 0) {
				if (p != nardi.Player && !u) {
					StartTurn ();
				} else {
					PlayerChipMoved (p == nardi.Player);
				}

				// A game-over that arrived mid-move is applied only after the move finishes.
				if(MPStartGame.endGameQueue.Count>0)
				{
					object[] egData = MPStartGame.endGameQueue.Dequeue()[1] as object[];
					EndGame((bool)egData[0], (string[])egData[1]);
				}
			}
			ParentAdvanced.DoGlobalEvent(this, "on_set_pl_pips", p, nardi.MoveRules.GetPlayerPipsCount (p));
		}
		
		public override void OnUpdate(params object[] args)
		{
			if (UnityEngine.Input.GetKeyDown (UnityEngine.KeyCode.Escape))
				Btn (new object[]{"btn_Menu"});
			
			if (	MPStartGame.mpTurnQueue != null && 
				    MPStartGame.mpTurnQueue.Count > 0 )
			{
				EventEnd (MPStartGame.mpTurnQueue.Dequeue());
			}
			
			base.OnUpdate (new object[0]);
		}
		
		public override void OnExit(params object[] args)
		{
			nardi.UnselectChip ();
			base.OnExit (args);
		}
		
		/// <summary>
		/// The first click selects the top checker on a point; the second click moves it, or
		/// deselects it if the target is not ahead.
		/// </summary>
		private void PositionClick (int pos)		{
			//if opponent's turn yet - do nothing
			if (!nardi.IsMyTurn) return;
			//if we are disconnected temporary, turn is inactive
			if (isDisconnected) return;
			
			
			if (nardi.MovingChip == null) //chip not selected
			{   
				if (nardi.Board.units [pos].Count > 0 && nardi.Dices.Count > 0)
				{
					nardi.MovingChip = nardi.Board.units [pos].Peek ();
					if(nardi.MovingChip.Player!=nardi.Player) //if not our chip - restart
					{
						nardi.MovingChip = null;
						return;
					}
					// if not double and dices>1 and not all in home - show all available moves per chip
				  	// else: just per chip
					if (!nardi.IsDouble && nardi.Dices.Count > 1 && nardi.MoveRules.CountInHomeFull (nardi.Player) != 15)
					 	posMoves = nardi.MoveRules.GetAvailableMoves (nardi.MovingChip, playersActiveChips);
					else
						posMoves = nardi.MoveRules.GetPossibleMovesForChip (nardi.MovingChip);

					// A single entry means nothing to move to, so the chip is dropped.
					if (posMoves.Length > 1) {
						ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new [] {"Undo"});
						nardi.MovingChip.Select = true;
						ActivateMoves (posMoves);
					} else
						nardi.MovingChip = null;
				}
			}
			else //chip selected
			{   
				int newpos = pos;
				int oldpos = nardi.MovingChip.Pos;
				//checks
				if (oldpos == 26) //from homeboard (point 0)
					oldpos = -1;
				if (oldpos == 27) //from homenboard (point 13)
					oldpos = 24;
				if (newpos <= oldpos) {	//deselected
					nardi.UnselectChip ();
					ActivateMoves (new int[0]);
					if(nardi.Dices.Count>0) ActivatePlayer (nardi.Player, false);
					EnableUndoBtn ();
					return;
				}
				
				int move = newpos - oldpos;
				List<int> positions = nardi.MoveRules.SplitMove (nardi.MovingChip, newpos, move); 
				for (int idx = 0; idx < positions.Count - 1; idx++)
					MoveChip (nardi.Board.units [positions [idx]].Peek (), positions [idx + 1]);
				
				ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new [] {"Undo"});
				ActivateMoves (new int[0]);
				
				//recall dices - if we use 2, 1 dice (not double) or 1 dice (double not used, but available)
				if (nardi.Dices.Count == 2 || (nardi.Dices.Count == 1 && nardi.DoubleCntr == 0)) {
					if (move == Dice.D1 + Dice.D2	|| 
						move > nardi.Dices.Max() && move < Dice.D1 + Dice.D2) //first greater than they are
						nardi.Dices.Clear ();
					else {
						if (move < nardi.Dices.Min() || //if wrong
							(move > nardi.Dices.Min() && move < nardi.Dices.Max())) //middle of them
							move = nardi.Dices.Max();
						
						nardi.Dices.Remove (move);
					} 
				} else if (nardi.Dices.Count == 1 && nardi.DoubleCntr > 0) { //dice not used, but available
					// A double with die 3: a move of 6 uses 2 of the remaining counter, and a move
					// of 7 rounds up to 3.
					nardi.DoubleCntr -= Mathf.CeilToInt ((float)move / (float)nardi.Dices [0]);
					if (nardi.FirstRoll && nardi.IsDouble && Dice.D1 == 6 && nardi.DoubleCntr == 2) 
						nardi.DoubleCntr = 0; //can't move 34 in this case
					
					if (nardi.DoubleCntr == 0) //all dices are used - turn is over
						nardi.Dices.Clear ();
				}
				
				// newpos - move is the starting point; a checker taken from the head is counted.
				if (newpos - move == nardi.MoveRules.OpponentLoop (nardi.Player,0)) //from head for counting
					nardi.TakenFromHead++;
				nardi.UnselectChip ();
			}
		}
		
		protected override void PlayerChipMoved (bool isMine)
		{
			bool IsMyTurnNull = false;	
			
			if(nardi.Dices.Count>0)
			{
				int[] pcp = ActivatePlayer (nardi.Player, check: false);
				IsMyTurnNull = !nardi.MoveRules.CheckPossibleMoves (pcp);
				if(IsMyTurnNull)
				{
					EndTurn(false);
					nardi.FirstRoll = false;
				}
				else
					EnableUndoBtn();
			}
			else
			{
				EndTurn(false);
				nardi.FirstRoll = false;
			}
		}
		
		/// <summary>
		/// основной метод хождения фишек
		/// </summary>
		public virtual bool MoveChip (ChipModel chip, int pos, bool isUndo = false, bool isUndoHit = false)
		{
			if (chip.Equals (null))
				return false;
			if (pos == chip.Pos)
				return false;
			
			bool IsHit = false; // hit
			
			// The top-of-stack check prevents moving a checker that is buried under others.
			if (!nardi.MoveRules.CanPlace (chip, pos)) //we cannot place here
				return false;
			if (nardi.Player == 0 && pos > 24) //special for convert
				return false;
			
			if (chip.Pos > -1) //remove chip from old position, if it's on board
			{
				Unit currUnit = nardi.Board.units [chip.Pos];
				if (currUnit.Count > 0 && !(currUnit.Peek ().Equals (chip))) {
					return false;
				}
				currUnit.Pop ();
			}
			
			ParentAdvanced.DoGlobalEvent (this, "on_hide_roll_btn");
			Move hitmove = null;
			
			//put chip on new position
			ParentAdvanced.DoGlobalEvent (this, "on_mv_ch", chip, pos, nardi.Board.units [pos].Count, IsHit || isUndoHit);
			
			nardi.Board.units [pos].Push (chip);
			// The stack index is stored for draw order within the point.
			chip.CPos = nardi.Board.units [pos].Count - 1; //index in unit array for sorting in units
			
			
			if (!isUndo) //add to moves stack for undo possibility
				nardi.MovesStack.Push (new Move (chip, chip.Pos, pos, hitmove));		
			
			// Pos is set after the Move is pushed, so the record keeps the old position.
			chip.Pos = pos;
			
			moveCtr++;
			UnityEngine.Debug.Log ("Turn MoveChip: "+moveCtr);
			return true;
		}
		/// <summary>
		/// Undos the move - takes the last move from stack and undo it
		/// </summary>
		protected virtual void UndoMove ()
		{
			// Undo applies only to player 0 and only while moves are on the stack.
			if(nardi.MovesStack.Count==0) return;
			if (nardi.Player != 0)
				return;
			
			ActivateMoves (new int[0]);
			
			Move mv = nardi.MovesStack.Pop ();
			Debug.Log ("UndoMove: " + mv);
			MoveChip (mv.Chip, mv.OldPos, true); //move back
			//hit move undo

			if (mv.HitMove != null)
				MoveChip (mv.HitMove.Chip, mv.HitMove.OldPos, true, true);
			
			//dices recovery
			if (nardi.DoubleCntr > 0 && nardi.DoubleCntr < 4) //if still in doubles
			{
				if (24 + nardi.Player == mv.NewPos)
					nardi.DoubleCntr += Mathf.CeilToInt ((float)(mv.NewPos - mv.OldPos) / (float)Dice.D1);
				else
					nardi.DoubleCntr += (mv.NewPos - mv.OldPos) / Dice.D1;
			} else if (!nardi.Dices.Contains (Dice.D1))
				nardi.Dices.Add (Dice.D1);
			else if (!nardi.Dices.Contains (Dice.D2))
				nardi.Dices.Add (Dice.D2);
			
			Debug.Log ("Undo moves: " + U.ToString (nardi.Dices));
			nardi.UnselectChip ();
			
			if (nardi.TakenFromHead > 0) { //if we have hole-in-head restore
				if (mv.OldPos == 0 || mv.OldPos == 12)
					nardi.TakenFromHead--;
			}
			
			ParentAdvanced.DoGlobalEvent (this, "on_btn_disable_only", new [] {"Undo"});
		}
		
		protected virtual int[] ActivatePlayer (int pl, bool check = false)
		{
			List<int> activeChips = nardi.MoveRules.GetPlayerChipsPositions (pl); //local list of active chips for concrete player
			//compute global active chips list
			if(!check)
				playersActiveChips = nardi.MoveRules.GenerateAllAvailableMoves (activeChips);
			 else playersActiveChips = activeChips;
			
			if(!check) ParentAdvanced.DoGlobalEvent (this, "on_active_player", playersActiveChips.ToArray ());
			
			ParentAdvanced.DoGlobalEvent (this, "on_message_hide");
			return activeChips.ToArray ();
		}
	}
}
