using Ads;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The interstitial ad: on_load_interstitial loads one, on_show_interstitial shows it, and the active
/// state hears end_interstitial_showed once it is closed, or end_interstitial_not_loaded.
/// </summary>
public class InterstitialAssigner : AssignerBase {

	private readonly InterstitialAd ad = new InterstitialAd();

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_load_interstitial":
			ad.Load();
			break;
		case "on_show_interstitial":
			ad.Show(shown => SendActiveLogic(shown ? "end_interstitial_showed" : "end_interstitial_not_loaded"));
			break;
		}
	}
}
