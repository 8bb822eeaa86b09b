using ru.evrevex.logic;

/// <summary>
/// on_set_stat(games, wins, losses, mars, score) reaches the LocalStatisticsView on the same object.
/// </summary>
public class LocalStatisticsAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		if (args.EventName == "on_set_stat")
			GetComponent<LocalStatisticsView>().SetStat(args.Args);
	}
}
