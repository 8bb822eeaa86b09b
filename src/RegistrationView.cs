using ru.evrevex.logic;

/// <summary>
/// The account panel: on_show_registration opens it and on_hide_registration closes it.
/// </summary>
public class RegistrationView : UIComponent {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_show_registration":
			Show();
			break;
		case "on_hide_registration":
			Hide();
			break;
		}
	}
}
