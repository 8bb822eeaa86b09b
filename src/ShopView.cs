using System.Collections.Generic;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop: on_show_shop(items, balance, chosen board id) lists the items, a row per item whose
/// button sends btn_BuyBtn(item id); on_balance_changed and on_game_board_changed keep the balance
/// and the rows up to date; on_hide_shop closes it. on_shop_message(text) shows a message over any
/// screen, on_shop_message() takes it away. Restore and Back are the panel's own buttons.
/// </summary>
public class ShopView : UIComponent {

	public Text balance;
	public Transform itemsParent;
	public Text message;

	private ItemCollection items;
	private string chosen;
	private Dictionary<string, Text> rows = new Dictionary<string, Text>();

	public override void _Start() {
		base._Start();
		message.gameObject.SetActive(false);
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_show_shop":
			// Shown again (back from a message), only the rows that changed are set.
			bool opening = !isShow;
			items = (ItemCollection)args.Args[0];
			chosen = (string)args.Args[2];
			Show();
			Enable(true);
			ShowItems(opening);
			if (opening)
				ShowBalance(args.Args[1]);
			break;
		case "on_hide_shop":
			Hide();
			break;
		case "on_balance_changed":
			if (isShow)
				ShowBalance(args.Args[0]);
			break;
		case "on_game_board_changed":
			chosen = (string)args.Args[0];
			if (isShow)
				ShowItems(false);
			break;
		case "on_shop_message":
			message.gameObject.SetActive(args.Args.Length > 0);
			if (args.Args.Length > 0)
				message.text = (string)args.Args[0];
			break;
		}
	}

	private void ShowBalance(object coins) {
		balance.text = coins.ToString();
	}

	/// <summary>
	/// A row per item, made the first time the item is shown; its label is the item and its price,
	/// or whether the board is owned or chosen. Unless all, only the labels that change are set.
	/// </summary>
	private void ShowItems(bool all) {
		foreach (ItemModel item in items) {
			Text label;
			if (!rows.TryGetValue(item.ItemId, out label)) {
				GameObject row = new GameObject(item.ItemId);
				row.transform.SetParent(itemsParent, false);
				string id = item.ItemId;
				row.AddComponent<Button>().onClick.AddListener(() => SendActiveLogic("btn_BuyBtn", id));
				GameObject labelObject = new GameObject("Text");
				labelObject.transform.SetParent(row.transform, false);
				label = rows[id] = labelObject.AddComponent<Text>();
			}
			string state = !item.Local ? item.Price
				: item.ItemId == chosen ? TextManager.GetString("chosen")
				: item.Owned ? TextManager.GetString("owned")
				: item.Price + " " + TextManager.GetString("coins");
			string text = item.ItemName + ": " + state;
			if (all || label.text != text)
				label.text = text;
		}
	}
}
