using System.Linq;
using ru.evrevex.logic;
using UnityEngine.UI;

/// <summary>
/// The records screen: the winners (top) and records (around the player) tables, filled from the
/// RecordCollections the screen's state hands over, and the local statistics panel beside them.
/// </summary>
public class LeaderboardView : UIComponent {

	public Text winnersTable, recordsTable;
	public LocalStatisticsView statistics;

	private RecordCollection winners, records;

	public override void _Start() {
		base._Start();
		winnersTable.gameObject.SetActive(false);
		recordsTable.gameObject.SetActive(false);
	}

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_show_leaderboard":
			Show();
			break;
		case "on_hide_leaderboard":
			Hide();
			break;
		case "on_winners_init":
			winners = (RecordCollection)args.Args[0];
			break;
		case "on_records_init":
			records = (RecordCollection)args.Args[0];
			break;
		case "on_winners_show":
			ShowTable(winnersTable, winners, 1);
			break;
		case "on_records_show":
			ShowTable(recordsTable, records, 0);
			break;
		case "on_winners_hide":
			// Hiding the online tables brings the local panel back.
			if (winnersTable.gameObject.activeSelf) {
				winnersTable.gameObject.SetActive(false);
				SendActiveLogic("end_onilne_stat_hide");
			}
			break;
		case "on_records_hide":
		case "on_records_hide_scroll":
			recordsTable.gameObject.SetActive(false);
			break;
		case "on_statistics_show":
			statistics.Show();
			break;
		case "on_statistics_hide":
			statistics.Hide();
			break;
		}
	}

	/// <summary>
	/// A row per record: place, name, score. Winner places are kept 0-based, hence firstPlace.
	/// </summary>
	private void ShowTable(Text table, RecordCollection rows, int firstPlace) {
		table.gameObject.SetActive(true);
		table.text = string.Join("\n", rows.Select(r => (r.Place + firstPlace) + ". " + r.UserName + " " + r.Score));
	}
}
