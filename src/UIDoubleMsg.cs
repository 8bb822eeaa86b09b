/*
 * Shows the prompt about the opponent's doubling offer, with localized texts set once in _Start.
 * on_double_message_show opens it and writes the multiplier from the first argument. A new game, a
 * game result or an explicit hide event closes it, and other events go to the base handler.
 */
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIDoubleMsg : UIComponent {
  public Text MainText;
  public Text SecondText;
  public Text doublMulti;
  public Text YesBtnText, BeaverBtnText, NoBtnText;

  #region construction

  public override void _Start() {
    this.MainText.text = TextManager.GetString("Opponent offers to double.");
    this.SecondText.text = TextManager.GetString("The bet is raised 2x, do you agree?");
    this.YesBtnText.text = TextManager.GetString("Yes");
    this.BeaverBtnText.text = TextManager.GetString("Yes and double again");
    this.NoBtnText.text = TextManager.GetString("No (lose game)");

    base._Start();
  }

  #endregion

  public void SetInfo(params object[] args) {
    this.doublMulti.text = args[0].ToString();
  }

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
    case "on_double_message_show":
      this.Show();
      this.SetInfo(args.Args[0]);
      break;
    case "on_create_game":
    case "on_gameresult_show":
    case "on_double_message_hide":
      this.Hide();
      break;
    default:
      base.HandleOnGlobalEvent(sender, args);
      break;
    }
  }
}
