using ru.evrevex.logic;
using ru.evrevex.nardi;
using UnityEngine;

/// <summary>
/// Joins the main menu's LobbyChatComponent to the game: the menu's chat events reach it, and its
/// connection and Back reach the active state. Lines go out under the player's name.
/// </summary>
public class LobbyChatAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_show_chat":
			Do((bool)args.Args[0] ? "Show" : "Hide");
			break;
		case "on_create_chat_channel":
			Do("Join", new object[] { args.Args[0], ((NardiController)Controller).UserName });
			break;
		case "on_close_chat_connection":
			Do("Close");
			break;
		}
	}

	protected override void HandleOnResult(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "EventChatConnected":
			SendActiveLogic("end_chat_connected");
			break;
		case "EventChatBack":
			SendActiveLogic("end_chat_back");
			break;
		}
	}
}
