using System.Collections.Generic;
using ru.evrevex.logic;
using UnityEngine;

/// <summary>
/// The scene's sprite buttons: a click on one in the list sends "btn_" + its name to the active
/// state; on_btn_enable_only / on_btn_disable_only switch the named ones, on_btn_disable all.
/// </summary>
public class NativeButtonsBase : MonoBehaviour {

	public List<Native2dSimpleButton> buttons = new List<Native2dSimpleButton>();

	private ILogicControllerAdvanced controller;

	/// <summary>
	/// Called again by a screen that hands in a new list.
	/// </summary>
	public void Start() {
		if (controller == null) {
			controller = FindObjectOfType<GameMainLogic>().Controller;
			controller.OnGlobalEvent += HandleOnGlobalEvent;
		}
		foreach (Native2dSimpleButton b in buttons)
			b.owner = this;
	}

	private void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_btn_enable_only":
		case "on_btn_disable_only":
			foreach (Native2dSimpleButton b in buttons)
				if (System.Array.IndexOf(args.Args, b.name) >= 0)
					b.interactable = args.EventName == "on_btn_enable_only";
			break;
		case "on_btn_disable":
			foreach (Native2dSimpleButton b in buttons)
				b.interactable = false;
			break;
		}
	}

	public void Click(Native2dSimpleButton button) {
		if (buttons.Contains(button) && button.interactable)
			controller.Do("btn_" + button.name, new object[0]);
	}
}

public class Native2dSimpleButton : MonoBehaviour {

	public bool interactable = true;
	public NativeButtonsBase owner;

	void OnMouseUpAsButton() {
		if (owner != null)
			owner.Click(this);
	}
}

public class Native2dSimpleButtonWithText : Native2dSimpleButton {

	public TextMesh textOnButton;
}
