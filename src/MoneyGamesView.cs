using ru.evrevex.logic;
using UnityEngine.UI;

/// <summary>
/// The coin-stake tables: each table's slot shows its name, stake and waiting players, or the level
/// that unlocks it, and a click on an open one sends end_on_item_click with the table. The balance,
/// the level and the own-board toggle are shown beside them. The collection is the one
/// on_init_moneygames hands in; the slots follow it as the state refreshes it.
/// </summary>
public class MoneyGamesView : UIComponent {

	public Button[] tables;
	public Text balance, level, useBoard;

	private MoneyGameCollection games = new MoneyGameCollection();

	public override void _Start() {
		base._Start();
		for (int i = 0; i < tables.Length; i++) {
			int index = i;
			tables[i].onClick.AddListener(() => SendActiveLogic("end_on_item_click", games[index]));
		}
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_init_moneygames":
			games = (MoneyGameCollection)args.Args[0];
			break;
		case "on_show_moneygames":
			Show();
			Enable(true);
			break;
		case "on_hide_moneygames":
			Hide();
			break;
		case "on_balance_changed":
			Set(balance, args.Args[0].ToString());
			break;
		case "on_refresh_xp":
			// At the top level the experience values are -1.
			Set(level, args.Args[0] + ((string)args.Args[2] == "-1" ? string.Empty : " (xp " + args.Args[1] + "/" + args.Args[2] + ")"));
			break;
		case "on_using_my_board_changed":
			Set(useBoard, TextManager.GetString("My board") + ": " + TextManager.GetString((bool)args.Args[0] ? "On" : "Off"));
			break;
		case "on_btn_enable_mm":
			EnableBtn((bool)args.Args[0], "MainMenuBtn");
			break;
		case "on_set_freecoins_btn_state":
			EnableBtn((bool)args.Args[0], "GetFreeCoins");
			break;
		}
	}

	void Update() {
		if (!isShow)
			return;
		for (int i = 0; i < tables.Length; i++) {
			bool filled = i < games.Count;
			tables[i].gameObject.SetActive(filled);
			if (!filled)
				continue;
			MoneyGameModel game = games[i];
			tables[i].name = game.Cost.ToString();
			tables[i].interactable = game.ActiveGame;
			Set(tables[i].GetComponentInChildren<Text>(), game.Name + ": " + (game.ActiveGame
				? (game.CountPlayers < 0 ? "..." : game.CountPlayers + " " + TextManager.GetString("waiting"))
				: TextManager.GetString("locked, level") + " " + game.Level));
		}
	}

	/// <summary>
	/// Sets a text only when it changes.
	/// </summary>
	private static void Set(Text text, string value) {
		if (text.text != value)
			text.text = value;
	}
}
