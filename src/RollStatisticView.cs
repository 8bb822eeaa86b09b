using System.Collections.Generic;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rolls of an online match, both players side by side: a RollStatisticItem row per roll
/// (this player's roll, then the opponent's), the names and the hashes the server showed at the start.
/// Its Copy buttons (CopyMe, CopyOpp) answer "Copy" in on_btn_enable_only / on_btn_disable_only.
/// </summary>
public class RollStatisticView : UIComponent {

	public Text MyName, OppName, MyHash, OppHash;
	/// <summary>The row made for each roll, under RowsParent.</summary>
	public RollStatisticItem RowPrefab;
	public Transform RowsParent;

	private readonly List<GameObject> rows = new List<GameObject>();

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_populate_roll_statistic":
			Populate((List<string[]>)args.Args[0], (int)args.Args[1], (string)args.Args[2], (string)args.Args[3], (string)args.Args[4], (string)args.Args[5]);
			break;
		case "on_roll_statistic_show":
			Show();
			break;
		case "on_roll_statistic_hide":
			Hide();
			break;
		case "on_clear_roll_statistic":
			Clear();
			break;
		default:
			base.HandleOnGlobalEvent(sender, args);
			break;
		}
	}

	public override void EnableBtn(bool enable, string name) {
		foreach (Button b in buttons)
			if (b.name == name || name == "Copy" && b.name.StartsWith(name))
				b.interactable = enable;
	}

	/// <summary>
	/// rolls holds each seat's rolls ("3-4") in seat order; thisIdx is this player's seat.
	/// </summary>
	private void Populate(List<string[]> rolls, int thisIdx, string myName, string oppName, string myHash, string oppHash) {
		Clear();
		MyName.text = myName;
		OppName.text = oppName;
		MyHash.text = myHash;
		OppHash.text = oppHash;
		string[] mine = rolls[thisIdx], opp = rolls[1 - thisIdx];
		for (int i = 0; i < Mathf.Max(mine.Length, opp.Length); i++) {
			GameObject row = (GameObject)Instantiate(RowPrefab.gameObject);
			row.SetActive(true);
			row.transform.SetParent(RowsParent, false);
			row.GetComponent<RollStatisticItem>().SetStatistic(i + 1, new[] { i < mine.Length ? mine[i] : string.Empty, i < opp.Length ? opp[i] : string.Empty });
			rows.Add(row);
		}
	}

	private void Clear() {
		foreach (GameObject row in rows)
			Destroy(row);
		rows.Clear();
	}
}
