using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's chat panel and its connection to the chat service (MainSettings.ChatServer):
/// the line typed goes to the joined channel on SendBtn, and the channel's lines are listed with
/// their senders' names. Reports EventChatConnected and EventChatBack (BackBtn).
/// </summary>
public class LobbyChatComponent : GameComponentBase, IGameComponent
{
	public GameObject ChatUI;
	public InputField InputField;
	public Text Lines;
	public Button SendBtn, BackBtn;

	public override event DLogicEvent OnResult;

	private TcpClient client;
	private StreamWriter writer;
	private string channel;
	private readonly List<string> history = new List<string>();
	/// <summary>
	/// What the connection's thread hands to the main thread; Update runs it.
	/// </summary>
	private readonly Queue<Action> received = new Queue<Action>();

	void Start() {
		SendBtn.onClick.AddListener(Send);
		BackBtn.onClick.AddListener(() => OnResult(this, new LogicEventArgs("EventChatBack", null)));
		ChatUI.SetActive(false);
	}

	void Update() {
		lock (received) {
			while (received.Count > 0)
				received.Dequeue()();
		}
	}

	/// <summary>
	/// Opens the panel and connects, or reports the connection it already has.
	/// </summary>
	public override void Show(params object[] args) {
		ChatUI.SetActive(true);
		if (client == null)
			Connect();
		else if (writer != null)
			OnResult(this, new LogicEventArgs("EventChatConnected", null));
	}

	public override void Hide(params object[] args) {
		ChatUI.SetActive(false);
	}

	/// <summary>
	/// args: the channel's name and the player's name the lines are sent under.
	/// </summary>
	public void Join(params object[] args) {
		channel = (string)args[0];
		Write("join|" + channel + "|" + args[1]);
	}

	public void Close() {
		if (client != null)
			client.Close();
		client = null;
		writer = null;
		channel = null;
	}

	private void Send() {
		string text = InputField.text.Replace("\n", " ").Replace("\r", string.Empty);
		if (writer == null || channel == null || text.Length == 0)
			return;
		Write("msg|" + channel + "|" + text);
		InputField.text = string.Empty;
	}

	private void Write(string line) {
		try {
			writer.WriteLine(line);
		} catch (IOException e) {
			Debug.LogWarning("chat: " + e.Message);
			Close();
		}
	}

	/// <summary>
	/// Connects and reads on a thread of its own; a failed or lost connection leaves the panel
	/// open with no connection, and the next Show tries again.
	/// </summary>
	private void Connect() {
		TcpClient tcp = client = new TcpClient();
		string[] address = MainSettings.ChatServer.Split(':');
		new Thread(() => {
			try {
				tcp.Connect(address[0], int.Parse(address[1]));
				Post(() => Connected(tcp));
				StreamReader reader = new StreamReader(tcp.GetStream());
				for (string line = reader.ReadLine(); line != null; line = reader.ReadLine()) {
					string[] parts = line.Split(new[] { '|' }, 3);
					Post(() => AddLine(parts[1] + ": " + parts[2]));
				}
				Post(() => Lost(tcp, "closed by the server"));
			} catch (Exception e) {
				Post(() => Lost(tcp, e.Message));
			}
		}) { IsBackground = true }.Start();
	}

	private void Post(Action action) {
		lock (received) {
			received.Enqueue(action);
		}
	}

	/// <summary>
	/// A connection closed here with Close is not reported.
	/// </summary>
	private void Lost(TcpClient tcp, string reason) {
		if (client != tcp)
			return;
		Debug.LogWarning("chat: " + reason);
		Close();
	}

	private void Connected(TcpClient tcp) {
		if (client != tcp)
			return;
		writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
		OnResult(this, new LogicEventArgs("EventChatConnected", null));
	}

	private void AddLine(string line) {
		history.Add(line);
		Lines.text = string.Join("\n", history.ToArray());
	}
}
