/*
 * Shows a short message that hides itself two seconds after the latest SetInfo. The hide coroutine
 * is stopped and restarted by name, so each new message restarts the full two seconds. The listed
 * show events of other panels hide it at once.
 */
using System;
using System.Collections;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIInstaMsg : UIComponent {
  public Text text;

  public void SetInfo(params object[] args) {
    this.text.text = args[0] as String;

    this.StopCoroutine("HideEnum");
    this.StartCoroutine("HideEnum", 2.0f);
  }

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
    case "on_instant_message_show":
      this.Show();
      this.SetInfo(args.Args[0]);
      break;
    case "on_ui_message_show":
    case "on_s4op_show":
    case "on_message_show":
    case "on_gameresult_show":
    case "on_instant_message_hide":
      this.Hide();
      break;
    }
  }

  private IEnumerator HideEnum(Single seconds) {
    yield return new WaitForSeconds(seconds);
    base.Hide();
  }
}
