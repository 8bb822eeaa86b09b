using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Search-for-opponent panel: both players' names, their ready marks and hashes, and the Rdy
/// button. Leaving goes through the money tables' MainMenuBtn, shown beneath it.
/// </summary>
public class UISearch4Opp : UIComponent {
	public Text MyName, OppName, MyRdy, OppRdy, Hashes;

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		base.HandleOnGlobalEvent(sender, args);
		switch (args.EventName) {
		case "on_s4op_show":
			Show();
			break;
		case "on_s4op_hide":
			Hide();
			break;
		case "on_reset_s4op":
			OppName.text = TextManager.GetString("Waiting for opponent");
			SetReady(false, false);
			break;
		case "on_reset_ids":
			Hashes.text = string.Empty;
			break;
		case "on_set_myname":
			MyName.text = (string)args.Args[0];
			break;
		case "on_set_name":
			if (((string)args.Args[0]).Length > 0)
				OppName.text = (string)args.Args[0];
			break;
		case "on_set_players_rdy":
			SetReady((bool)args.Args[0], (bool)args.Args[1]);
			break;
		case "on_set_players_md5":
			Hashes.text = args.Args[0] + " / " + args.Args[1];
			break;
		case "on_opp_found_sound":
			GetComponent<AudioSource>().Play();
			break;
		}
	}

	private void SetReady(bool me, bool opp) {
		MyRdy.text = me ? TextManager.GetString("Ready") : "-";
		OppRdy.text = opp ? TextManager.GetString("Ready") : "-";
	}
}
