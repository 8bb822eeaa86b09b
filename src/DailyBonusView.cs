using ru.evrevex.logic;
using UnityEngine.UI;

/// <summary>
/// The daily bonus panel. It tells the main menu it is ready (end_dailybonus_inited) each time the
/// menu opens; on_show_dailybonus shows the bonus's level and the balance, on_hide_dailybonus closes
/// it. Its TakeBtn takes the bonus.
/// </summary>
public class DailyBonusView : UIComponent {

	public Text message;

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_main_menu":
			SendActiveLogic("end_dailybonus_inited");
			break;
		case "on_show_dailybonus":
			Show();
			Enable(true);
			message.text = string.Format(TextManager.GetString("Daily bonus, day {0} in a row! Your balance: {1}"), args.Args);
			break;
		case "on_hide_dailybonus":
			Hide();
			break;
		}
	}
}
