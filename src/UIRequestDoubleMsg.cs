/*
 * A Yes/No prompt whose question text comes from the first argument of
 * on_request_double_message_show. It closes on a game result, a new game, its own hide event or
 * on_double_message_hide, which also closes UIDoubleMsg; other events go to the base handler.
 */
using System;
using ru.evrevex.logic;
using UnityEngine.UI;

public class UIRequestDoubleMsg : UIComponent {
  public Text text;
  public Text YesBtntext, NoBtntext;

  #region construction

  public override void _Start() {
    this.YesBtntext.text = TextManager.GetString("Yes");
    this.NoBtntext.text = TextManager.GetString("No");
    base._Start();
    
  }

  #endregion

  public void SetInfo(params Object[] args) {
    this.text.text = args[0] as String;
  }

  protected override void HandleOnGlobalEvent(Object sender, LogicEventArgs args) {
    switch (args.EventName) {
      case "on_request_double_message_show":
        this.Show();
        this.SetInfo(args.Args[0]);
        break;
      case "on_gameresult_show":
      case "on_request_double_message_hide":
      case "on_create_game":
      case "on_double_message_hide":
        this.Hide();
        break;
      default:
        base.HandleOnGlobalEvent(sender, args);
        break;
    }
  }
}
