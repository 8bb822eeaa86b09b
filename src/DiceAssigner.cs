using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// Joins a DiceComponent to the game: rolls reach it, and its finished rolls reach the active state.
/// </summary>
public class DiceAssigner : AssignerBase, IAssigner {

	protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_dice_first_rolled":
			Do("FirstRoll", args.Args);
			break;
		case "on_dice_rolled":
			Do("RollDices", args.Args);
			break;
		case "on_dice_restored":
			Do("RestoreDices", args.Args);
			break;
		case "on_reset_dices":
			Do("ResetDices");
			break;
		}
	}

	protected override void HandleOnResult(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "EventDiceFirstRolled":
			SendActiveLogic("end_dice_first_rolled");
			break;
		case "EventDiceRolled":
			SendActiveLogic("end_dice_rolled");
			break;
		}
	}
}
