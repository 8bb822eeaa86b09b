/*
 * Shows the Roll and Double buttons on either the player's panel or the other side's panel.
 * on_show_roll_btn passes a boxed Int32 side index and on_hide_roll_btn hides the component. Other
 * events are not passed to the base handler.
 */
using System;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIRollOrDouble : UIComponent {
  public Text RollBtntext, DoubleBtntext;
  public RectTransform PanelPlayerPos;
  public RectTransform PanelCompPos;
  private RectTransform[] Pos;

  #region construction

  public override void _Start() {
    this.RollBtntext.text = TextManager.GetString("Roll");
    this.DoubleBtntext.text = TextManager.GetString("Double");
    this.Pos = new RectTransform[] { this.PanelPlayerPos, this.PanelCompPos };
    base._Start();
  }

  #endregion

  /// <summary>
  /// pos picks the panel in Pos: 0 turns the player panel on and the other off, and 1 does the
  /// reverse. Any other value throws on the array access.
  /// </summary>
  private void Show(Int32 pos) {
    base.Show();
    this.Pos[pos].gameObject.SetActive(true);
    this.Pos[1 - pos].gameObject.SetActive(false);
  }

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
      case "on_show_roll_btn":
        this.Show(((Int32)args.Args[0]));
        break;
      case "on_hide_roll_btn":
        this.Hide();
        break;
    }
  }

}
