/*
 * Shows a status message, either as plain text or with a seconds countdown below it. SetInfoLeave
 * arms the countdown and Update ticks it each frame. A plain message or any listed hide event
 * stops the countdown, and events not listed are not handed to the base handler.
 */
using System;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIInfoMsg : UIComponent {
  public Text text;
  private String timerText = string.Empty;
  private Single timer;
  private Boolean showTimer;

  public void SetInfo(params object[] args) {
    this.text.text = args[0] as String;
  }

  public void SetInfoLeave(params object[] args) {
    this.timerText = args[0] as String;
    // The second argument must be a boxed Single.
    this.timer = (Single)args[1];
    this.showTimer = true;
  }

  void Update() {
    if (this.showTimer) {
      this.timer -= Time.deltaTime;
      // The shown number is the whole part plus one: 2.4 s left reads 3 and 0.5 s reads 1. At
      // zero, only the text remains.
      this.SetInfo(this.timerText + "\n" + ((Int32)(this.timer) + 1));
      if (this.timer <= 0f) {
        this.SetInfo(this.timerText);
        this.showTimer = false;
      }
    }
  }

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
    case "on_message_show":
      this.Show();
      this.SetInfo(args.Args[0]);
      this.showTimer = false;
      break;
    case "on_message_show_leave":
      this.Show();
      this.SetInfoLeave(args.Args[0], args.Args[1]);
      break;
    case "on_ui_message_show":
    case "on_s4op_show":
    case "on_gameresult_show":
    case "on_message_hide":
      this.Hide();
      this.showTimer = false;
      break;
    }
  }
}
