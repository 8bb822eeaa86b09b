using ru.evrevex.logic;

/// <summary>
/// Joins the turn timer (TimerAlphaScript on the same object) to the game: on_start_timer(seconds)
/// starts its countdown and on_pause_timer(bool) pauses or resumes it.
/// </summary>
public class TimerAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_start_timer":
			GetComponent<TimerAlphaScript>().StartAlphaTimer((float)args.Args[0]);
			break;
		case "on_pause_timer":
			GetComponent<TimerAlphaScript>().PauseAlphaTimer((bool)args.Args[0]);
			break;
		}
	}
}
