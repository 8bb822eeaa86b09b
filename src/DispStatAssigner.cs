using ru.evrevex.logic;

/// <summary>
/// Joins the dice statistics table (DispStat) to the game: on_disp_show_player(disp, numOfRolls)
/// shows the table the state picked, player's or AI's, and on_disp_hide hides it.
/// </summary>
public class DispStatAssigner : AssignerBase, IAssigner {

	/// <summary>
	/// The table's own buttons (Player, AI, CloseStat), usable whenever the table is shown.
	/// </summary>
	public UIComponent tableButtons;

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_disp_show_player":
			// DispStat starts in percent view, which fills no cell; Dice.IsPercent picks the view.
			Do("SetViewType", new object[] { Dice.IsPercent });
			Do("ShowDisp", new object[] { true, args.Args[0], args.Args[0] });
			tableButtons.Enable(true);
			break;
		case "on_disp_hide":
			Do("Hide");
			break;
		}
	}
}
