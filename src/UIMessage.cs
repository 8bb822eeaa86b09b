/*
 * Shows a message with optional Again and Menu buttons and reports button clicks through OnResult.
 * SetText stores the text and a reason key. Hide closes the message only when given that same
 * reason, so a hide request for a different reason leaves the current message open. The two
 * buttons are hidden on every Hide call.
 */
using System;
using ru.evrevex.logic;
using ru.evrevex.utils;
using UnityEngine;

public class UIMessage : GameComponentBase, IGameComponent {
  public UnityEngine.UI.Text UIText;
  public GameObject Message;
  public GameObject AgainBtn;
  public GameObject MenuBtn;
  // ----------------------------------------------------------------------------
  private String reason = string.Empty;
  public override event DLogicEvent OnResult;
  // ----------------------------------------------------------------------------
  void Start() {
    this.Hide(string.Empty);
  }

  void Update() {

  }

  public void SetText(params object[] pargs) {
    // The real arguments arrive nested as an array in the first slot: text, then reason, then a
    // flag that shows both buttons when true.
    object[] args = pargs[0] as object[];
    if ((args != null) && (args.Length > 0)) {
      Debug.LogError(U.ToString(args));

      if (this.UIText) {
        this.UIText.text = args[0] as String;
      }
      if (args.Length > 1) {
        this.reason = args[1] as String;
      }
      if ((args.Length > 2) && (Boolean)args[2]) {
        this.AgainBtn.SetActive(true);
        this.MenuBtn.SetActive(true);
      }
    }
  }

  public override void Show(params object[] args) {
    this.Message.SetActive(true);
  }

  public override void Hide(params object[] args) {
    // Start calls this with a reason equal to the field's initial value, so the message begins
    // hidden.
    if (this.reason == args[0] as String) {
      this.Message.SetActive(false);
    }
    this.AgainBtn.SetActive(false);
    this.MenuBtn.SetActive(false);
  }
  // ----------------------------------------------------------------------------
  public void OnBtnClick(String nameBtn) {
    // The clicked button's name becomes the event name, with no arguments.
    this.OnResult(this, new LogicEventArgs(nameBtn, new object[0]));
  }
  // ----------------------------------------------------------------------------
}
