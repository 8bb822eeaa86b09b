using System.Linq;
using ru.evrevex.logic;

/// <summary>
/// Joins a BluetoothComponent to the game: hosting, joining, the network commands and the disconnect
/// reach it, and what it reports reaches the active state.
/// </summary>
public class BluetoothAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_bt_create":
			Do("Create");
			break;
		case "on_bt_connect":
			Do("Connect");
			break;
		case "on_photon_disconnect":
			Do("Close");
			break;
		case "on_network_send_name":
		case "on_network_dice_rolled":
		case "on_network_move_chip":
		case "on_network_player_turn":
		case "on_network_player_lose":
		case "on_network_player_leave":
			Do("Send", new object[] { args.EventName }.Concat(args.Args).ToArray());
			break;
		}
	}

	protected override void HandleOnResult(object sender, LogicEventArgs args) {
		SendActiveLogic(args.EventName, args.Args);
	}
}
