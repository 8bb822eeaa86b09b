using System.Collections;
using ru.evrevex.logic;
using UnityEngine;

namespace ru.evrevex.unity {

/// <summary>
/// on_wait_pause(seconds, name): after that many seconds the name is sent to the active state.
/// </summary>
public class WaitPauseAssigner : AssignerBase {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		if (args.EventName == "on_wait_pause")
			StartCoroutine(Wait((float)args.Args[0], (string)args.Args[1]));
	}

	private IEnumerator Wait(float seconds, string name) {
		yield return new WaitForSeconds(seconds);
		SendActiveLogic(name);
	}
}

}
