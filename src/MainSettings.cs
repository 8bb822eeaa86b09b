using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene settings and shared statics: server addresses (this machine), analytics, the
/// multiplayer state and the queue of incoming network commands.
/// </summary>
public class MainSettings : MonoBehaviour
{
	public string nameGame = string.Empty;

	public static string HOST = "localhost";
	public static string IP = string.Empty;
	public static string MasterServer = "127.0.0.1:4530";
	public static string MASTER = "Master";
	public static string GameServer = "127.0.0.1:4531";
	public static string GAME = "Game";
	/// <summary>The game's HTTP backend (AfApi).</summary>
	public static string Backend = "127.0.0.1:4540";
	public static string BundleVersion = "1.0";
	/// <summary>The chat service (the lobby's channels).</summary>
	public static string ChatServer = "127.0.0.1:4550";
	public static bool InGame;
	public static State MPState;
	public static Queue<string> inCommands = new Queue<string>();
	public static GoogleAnalyticsV4 GA = new GoogleAnalyticsV4();

	/// <summary>
	/// Keeps the width of a 16:9 view at size 5 visible on any screen aspect.
	/// </summary>
	public static void AdjustCamera()
	{
		Camera.main.orthographicSize = 5f * (16f / 9f) / ((float)Screen.width / Screen.height);
	}
}
