using Bluetooth;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The Bluetooth transport: hosts or joins a link and carries the network commands over it as lines
/// "event|message|values"; it reports, under the names the Bluetooth states read, what arrives and
/// what becomes of the link. "trx" counts the logged commands sent, the ones a reconnect may resend.
/// </summary>
public class BluetoothComponent : GameComponentBase {

	public override event DLogicEvent OnResult;

	/// <summary>
	/// A host stays discoverable this long while no one joins; a joiner whose link dropped dials
	/// again every RetrySeconds.
	/// </summary>
	public float ListenSeconds = 120f, RetrySeconds = 1f;

	private readonly BluetoothLink link = new BluetoothLink();
	private bool isHost, wasLinked;
	private float listenTime, retryTime;
	// The logged commands received from the other side, reported to it after a reconnect.
	private int received;

	public void Create() {
		Close();
		isHost = true;
		if (!BluetoothLink.Enabled) {
			Result("end_bt_disabled");
		} else if (!link.Listen()) {
			Result("end_bt_listen_stop");
		} else {
			listenTime = ListenSeconds;
			Result("end_joined_room", true);
		}
	}

	/// <summary>
	/// Discovers the host and connects; with none found, discovery ends empty and the connection fails.
	/// </summary>
	public void Connect() {
		Close();
		if (!BluetoothLink.Enabled) {
			Result("end_bt_disabled");
			Result("end_bt_connect_failed");
		} else if (link.Connect()) {
			Linked();
		} else {
			Debug.Log("Bluetooth: no device found");
			Result("end_bt_discovery_finish");
			Result("end_bt_connect_failed");
		}
	}

	public void Close() {
		link.Close();
		isHost = false;
		wasLinked = false;
	}

	/// <summary>
	/// args: the event's name, then its own arguments.
	/// </summary>
	public void Send(object[] args) {
		string name = (string)args[0];
		if (name == "on_network_dice_rolled" || name == "on_network_move_chip" || name == "on_network_player_turn")
			PlayerPrefs.SetInt("trx", PlayerPrefs.GetInt("trx") + 1);
		link.Send(string.Join("|", args));
		if (name == "on_network_player_lose" || name == "on_network_player_leave")
			Ended();
	}

	/// <summary>
	/// The game is over once a side has lost or left: the host is no longer found and no later link
	/// is taken as a reconnect of it.
	/// </summary>
	private void Ended() {
		link.StopListening();
		isHost = false;
		wasLinked = false;
	}

	/// <summary>
	/// A new link is the game's connection; a later one is a reconnect, on which each side tells the
	/// other how many of its commands arrived.
	/// </summary>
	private void Linked() {
		if (wasLinked) {
			link.Send("trx|" + received);
			return;
		}
		wasLinked = true;
		received = 0;
		Result("end_network_connected");
		if (!isHost)
			Result("end_joined_room", false);
	}

	void Update() {
		if (isHost && link.Accept()) {
			Linked();
		} else if (isHost && !wasLinked && link.Listening && (listenTime -= Time.deltaTime) <= 0) {
			Close();
			Result("end_bt_listen_stop");
		} else if (!isHost && wasLinked && !link.Connected && (retryTime -= Time.deltaTime) <= 0) {
			retryTime = RetrySeconds;
			if (link.Connect())
				Linked();
		}
		bool up = link.Connected;
		foreach (string line in link.Receive())
			Receive(line.Split('|'));
		// The host waits for its opponent to come back; the joiner reconnects.
		if (up && !link.Connected)
			Result(isHost ? "end_network_connection_fail" : "end_connection_fail");
	}

	private void Receive(string[] m) {
		switch (m[0]) {
		case "on_network_send_name":
			Result("end_network_name_sent", m[2]);
			break;
		case "on_network_dice_rolled":
			received++;
			Result(m[1] == "DiceFirstRoll" ? "end_network_dice_first_roll" : "end_network_dice_roll", int.Parse(m[2]), int.Parse(m[3]));
			break;
		case "on_network_move_chip":
			received++;
			Result("end_network_move_chip", int.Parse(m[2]), int.Parse(m[3]));
			break;
		case "on_network_player_turn":
			received++;
			Result("end_network_player_turn");
			break;
		case "on_network_player_lose":
			// A win by time-out sends no score: it counts as a plain one.
			Result("end_network_player_lose", m.Length > 2 ? int.Parse(m[2]) : 1);
			Ended();
			break;
		case "on_network_player_leave":
			Result("end_network_player_left");
			Ended();
			break;
		case "trx":
			Result("end_network_reconnected", int.Parse(m[1]));
			break;
		}
	}

	private void Result(string name, params object[] args) {
		if (OnResult != null)
			OnResult(this, new LogicEventArgs(name, args));
	}
}
