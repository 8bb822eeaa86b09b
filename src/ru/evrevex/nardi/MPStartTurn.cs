/*
 * Handles the gap between turns: on entry it enables only the chat and stats buttons and then
 * defers to the base logic, and each update passes at most one queued start-turn command to End,
 * which logs it before base handling.
 */
using System;
using ru.evrevex.utils;

namespace ru.evrevex.nardi
{
	/// <summary>
	/// Multiplayer manager.
	/// </summary>
	public class MPStartTurn : GamePlayBaseLogic {

		public override void OnEnter (params object[] args)
		{
			ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new [] {"ChatBtn", "StatBtn"});
			base.OnEnter (new object[0]);
		}
		
		public override void OnUpdate (params object[] args)
		{
			if(MPStartTurn.startTurnQueue!=null && MPStartTurn.startTurnQueue.Count>0)
				End (MPStartTurn.startTurnQueue.Dequeue());
			base.OnUpdate (args);
		}
		
		public override void End (params object[] args)	{
			UnityEngine.Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString () + "]ST------------------------ "+args[0].ToString());
			base.End (args);
		}
		
		protected override void EventEnd(params object[] args) {
			UnityEngine.Debug.Log ("[" + DateTime.Now.TimeOfDay.ToString () + "]ST EE------------------------ "+args[0].ToString());
			object[] data = args[1] as object[];
			
			// Only connection errors are handled here; all other events are ignored.
			switch ((string)args[0]) {
			case "end_opponent_connect_err":
				OpponentConnectionError((bool)data[0], (string[])data[1]);
				break;
			}
		}
	}
}
