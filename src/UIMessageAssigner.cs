using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// Joins the in-game message (UIMessage) to the game: on_ui_message_show(text, reason) shows it,
/// on_ui_message_hide(reason) hides it, and its buttons reach the active state as "btn_" + name.
/// </summary>
public class UIMessageAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_ui_message_show":
			Do("SetText", new object[] { args.Args });
			Do("Show");
			break;
		case "on_ui_message_hide":
			Do("Hide", args.Args);
			break;
		}
	}

	protected override void HandleOnResult(object sender, LogicEventArgs args) {
		SendActiveLogic("btn_" + args.EventName);
	}
}
