using System.Collections;
using System.Collections.Generic;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI panel: its buttons send "btn_" + their name to the active state and are enabled or disabled
/// by on_btn_enable_only / on_btn_disable_only (the named ones) and on_btn_disable (all).
/// </summary>
public class UIComponent : MonoBehaviour {

	public List<Button> buttons = new List<Button>();
	protected Dictionary<string, Button> buttonsDict = new Dictionary<string, Button>();

	/// <summary>
	/// What Show and Hide switch on and off.
	/// </summary>
	public GameObject ThisUIObject;

	public bool isShow { get; private set; }

	private ILogicControllerAdvanced controller;

	void Start() {
		controller = FindObjectOfType<GameMainLogic>().Controller;
		controller.OnGlobalEvent += HandleOnGlobalEvent;
		foreach (Button b in buttons) {
			string name = "btn_" + b.name;
			b.onClick.AddListener(() => SendActiveLogic(name));
		}
		_Start();
	}

	/// <summary>
	/// A panel starts hidden.
	/// </summary>
	public virtual void _Start() {
		Hide();
	}

	protected virtual void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
		switch (args.EventName) {
		case "on_btn_enable_only":
		case "on_btn_disable_only":
			foreach (object name in args.Args)
				EnableBtn(args.EventName == "on_btn_enable_only", (string)name);
			break;
		case "on_btn_disable":
			Enable(false);
			break;
		}
	}

	public virtual void Show() {
		isShow = true;
		if (ThisUIObject != null)
			ThisUIObject.SetActive(true);
	}

	public virtual void Hide() {
		isShow = false;
		if (ThisUIObject != null)
			ThisUIObject.SetActive(false);
	}

	public void Enable(bool enable) {
		foreach (Button b in buttons)
			EnableBtn(enable, b.name);
	}

	public virtual void EnableBtn(bool enable, string name) {
		foreach (Button b in buttons)
			if (b.name == name)
				b.interactable = enable;
	}

	public void SendActiveLogic(string name, params object[] args) {
		controller.Do(name, args);
	}

	/// <summary>
	/// Raises a global event straight from the panel.
	/// </summary>
	public void SendEventDirect(LogicEventArgs args) {
		controller.DoGlobalEvent(this, args);
	}
}
