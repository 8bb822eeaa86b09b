using ru.evrevex.logic;
using UnityEngine.UI;

/// <summary>
/// The rules: on_create_help opens them on page 1, on_page_forwrd / on_page_back show the page
/// given, and the way back to the main menu (on_create_main_menu) closes them. The page pictures
/// are blank placeholders showing the page number.
/// </summary>
public class HelpView : UIComponent {

	public Text page;

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_create_help":
			Show();
			Enable(true);
			page.text = "Page 1";
			break;
		case "on_page_forwrd":
		case "on_page_back":
			page.text = "Page " + args.Args[0];
			break;
		case "on_create_main_menu":
			Hide();
			break;
		}
	}
}
