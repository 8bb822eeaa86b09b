using ru.evrevex.logic;

/// <summary>
/// Joins a NetworkComponent to the game: the states' connection events and commands reach it, and
/// the replies it makes of the server's answers reach the active state.
/// </summary>
public class NetworkAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_main_connect":
			Do("Connect", args.Args);
			break;
		case "on_send_cmd":
		case "on_send_collect":
		case "on_game_select":
		case "on_room_connect":
		case "on_room_join":
		case "on_room_reconnect":
		case "on_get_count_players":
		case "on_end_turn":
		case "on_end_turn_resend":
		case "on_offer_double":
		case "on_response_double":
		case "on_send_chat_msg":
		case "on_server_disconnect":
			Do("Send", args.Args);
			break;
		case "on_late_reconnect":
			Do("LateReconnect", args.Args);
			break;
		case "on_resend_commands":
			Do("Resend", args.Args);
			break;
		case "on_close_connection":
			Do("Close");
			break;
		}
	}

	protected override void HandleOnResult(object sender, LogicEventArgs args) {
		SendActiveLogic(args.EventName, args.Args);
	}
}
