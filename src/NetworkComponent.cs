using System.Collections.Generic;
using System.Linq;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The game's connection to the game server: it owns one CustomServer.Client (id: the player's
/// uuid), services it every frame, and turns what the client reports into the replies the states
/// read. It also watches the device's network (StaticHelpers.NetworkIsConnected).
/// </summary>
public class NetworkComponent : GameComponentBase {

	public override event DLogicEvent OnResult;

	private CustomServer.Client client;
	/// <summary>The server last connected to (MainSettings.MASTER or GAME).</summary>
	private string server = string.Empty;
	private bool connected;

	void Awake() {
		StaticHelpers.NetworkIsConnected = Application.internetReachability != NetworkReachability.NotReachable;
	}

	void Start() {
		// "DC" and "75" in MainSettings.inCommands mean the connection is to be dropped.
		GetComponent<QueueController>().OnResult += (sender, args) => Close();
	}

	void OnDestroy() {
		Close();
	}

	void Update() {
		if (client != null)
			client.Service();
		bool reachable = Application.internetReachability != NetworkReachability.NotReachable;
		if (reachable != StaticHelpers.NetworkIsConnected) {
			StaticHelpers.NetworkIsConnected = reachable;
			Result("end_internet_status_changed", reachable, server);
		}
	}

	/// <summary>
	/// The client is made at the first connect, once Init has settled the saved uuid.
	/// </summary>
	public void Connect(object[] args) {
		if (client == null) {
			client = new CustomServer.Client(AfApi.UUID);
			client.OnConnectStatusChanged += StatusChanged;
			client.OnDataReceived += DataReceived;
		}
		client.Connect((string)args[0], (string)args[1]);
	}

	public void Send(object[] args) {
		if (client != null)
			client.OpCustom((string)args[0]);
	}

	/// <summary>
	/// on_late_reconnect(seconds): end_late_reconnect after that many seconds (the next attempt).
	/// </summary>
	public void LateReconnect(object[] args) {
		StartCoroutine(Later((float)args[0]));
	}

	private System.Collections.IEnumerator Later(float seconds) {
		yield return new WaitForSeconds(seconds);
		Result("end_late_reconnect");
	}

	/// <summary>
	/// on_resend_commands(turn): asks the server again for the turns from that one ("33|turn").
	/// </summary>
	public void Resend(object[] args) {
		Send(new object[] { "33|" + args[0] });
	}

	public void Close() {
		if (client != null)
			client.Disconnect();
	}

	/// <summary>
	/// A connect that succeeds answers end_main_connect(true, server) and one that fails
	/// end_main_connect(false, server); an open connection that drops answers
	/// end_internet_status_changed(false, server).
	/// </summary>
	private void StatusChanged(params object[] args) {
		server = (string)args[1];
		bool now = (string)args[0] == "Connected";
		if (now || !connected)
			Result("end_main_connect", now, server);
		else
			Result("end_internet_status_changed", false, server);
		connected = now;
	}

	private void DataReceived(params object[] args) {
		string data = (string)args[0];
		if (data.Split('|')[0] == "75")
			MainSettings.inCommands.Enqueue(data);
		LogicEventArgs reply = Reply(data);
		if (reply != null)
			OnResult(this, reply);
	}

	/// <summary>
	/// The code-to-reply table: the reply a state reads for a "code|ok|field|…" string from the
	/// server (ok is "1" on success), with its arguments as the states index them; null for a code
	/// no state reads. Most states read (bool ok, string[] fields after ok).
	/// </summary>
	private static LogicEventArgs Reply(string data) {
		string[] fields = data.Split('|');
		bool ok = fields.Length > 1 && fields[1] == "1";
		switch (fields[0]) {
		case "130":
			// Balance, "cost:count,…" and experience, split by the state itself.
			return new LogicEventArgs("end_get_count_players", ok, data);
		case "13":
			// The end of my turn taken, or else the count of commands to send again.
			return new LogicEventArgs("end_end_status_turn", ok, ok || fields.Length < 3 ? -1 : int.Parse(fields[2]));
		}
		string name;
		if (!Replies.TryGetValue(fields[0], out name))
			return null;
		return new LogicEventArgs(name, ok, fields.Skip(2).ToArray());
	}

	/// <summary>The replies read as (bool ok, string[] fields after ok), by code.</summary>
	private static readonly Dictionary<string, string> Replies = new Dictionary<string, string> {
		{ "1", "end_game_select" },
		{ "2", "end_room_connect" },
		{ "4", "end_room_reconnect" },
		{ "5", "end_opponent_left" },
		{ "6", "end_opponent_name_set" },
		{ "7", "end_opponent_joined" },
		{ "8", "end_stat_set" },
		{ "9", "end_player_ready" },
		{ "10", "end_rematch_response" },
		{ "11", "end_game_initialization" },
		{ "12", "end_end_turn" },
		// Cube owner, sender, multiplier, my index, "balance0:balance1".
		{ "14", "end_request_double" },
		// My index, accept, multiplier, cube owner, "balance0:balance1", bank.
		{ "15", "end_double_response" },
		{ "16", "end_rematch_invite" },
		// The dropped player's index and mine; ok when the opponent is back.
		{ "17", "end_opponent_connect_err" },
		// My index, the winner's, the bank, game type, cash won, cash lost, xp, the rolls.
		{ "20", "end_game_over" },
		{ "55", "end_stat_set_game" },
		{ "111", "end_chat_msg" },
	};

	private void Result(string name, params object[] args) {
		OnResult(this, new LogicEventArgs(name, args));
	}
}
