/*
 * Pause menu panel with localized Resume, Restart and Main Menu labels. It opens on
 * on_message_menu_show, the same event UIBotPanel uses to show its menu buttons, and closes on a
 * game result or on_message_menu_hide.
 */
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIMenu : UIComponent {

  // texts
  public Text ResumeBtnText, RestartBtnText, MainMenuBtnText;

  #region construction

  public override void _Start() {
    this.ResumeBtnText.text = TextManager.GetString("Resume");
    this.RestartBtnText.text = TextManager.GetString("Restart");
    this.MainMenuBtnText.text = TextManager.GetString("Main Menu");

    base._Start();
  }

  #endregion

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
    case "on_message_menu_show":
      this.Show();
      break;
    case "on_gameresult_show":
    case "on_message_menu_hide":
      this.Hide();
      break;
    default:
      base.HandleOnGlobalEvent(sender, args);
      break;
    }
  }
}
