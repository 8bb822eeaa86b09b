using Ads;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The rewarded video (free coins): on_get_adcolony_state answers end_get_adcolony_state with whether
/// a video is ready, on_show_adcolony plays one in a V4VC zone under the player's uuid. The ad
/// network's server reports the completed view to the game's server, which credits the coins; once it
/// ends the state hears the video's state again.
/// </summary>
public class RewardedVideoAssigner : AssignerBase {

	private readonly RewardedVideo video = new RewardedVideo();

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_get_adcolony_state":
			SendState();
			break;
		case "on_show_adcolony":
			video.Show(ADCVideoZoneType.V4VC.ToString(), AfApi.UUID, played => SendState());
			break;
		}
	}

	/// <summary>
	/// The money tables read the state as the reply's second argument itself.
	/// </summary>
	private void SendState() {
		Controller.Do("end_get_adcolony_state", video.IsReady);
	}
}
