/*
 * Shows the end-of-game screen. on_gameresult_show fills it from a GameResult object via SetTexts
 * and then opens it; Show also refreshes both avatars from StaticHelpers. Rematch events only
 * change the one-line rematch notice, and balance events rewrite the balance line. The screen
 * closes on on_s4op_show or on_gameresult_hide.
 */
using System;
using System.Linq;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameResult : UIComponent {
  // texts
  public Text RematchBtnText, ShareBtnText, MenuBtnText, RollStatBtnText;

  // result
  public Image ResultImage;
  public Text MyName, OppName;
  public Image MyAva, OppAva;
  public Text GameResult;
  public Text WinAmount;
  public Text Balance;
  public Text Tips;

  public Image InvRematch;
  public Text invRematchText;

  public Sprite[] results;

  #region construction

  public override void _Start() {
    this.RematchBtnText.text = TextManager.GetString("Rematch");
    this.ShareBtnText.text = TextManager.GetString("Share");
    this.MenuBtnText.text = TextManager.GetString("Menu");
    this.RollStatBtnText.text = TextManager.GetString("Statistic");
    this.ResetRematch();
    base._Start();
  }

  #endregion

  public override void Show() {
    this.MyAva.sprite = StaticHelpers.MyAvatar;
    this.OppAva.sprite = StaticHelpers.OppAvatar;

    base.Show();
  }

  private void ResetRematch() {
    this.invRematchText.text = string.Empty;
    this.InvRematch.gameObject.SetActive(false);
  }

  private void SetTexts(params object[] args) {
    this.ResetRematch();
    var gr = args[0] as GameResult;

    // The results array needs exactly one sprite named for the outcome; Single throws on none or
    // several.
    this.ResultImage.sprite = this.results.Single(r => r.name == (gr.Result ? "you won" : "you lose"));
    GameResult.text = gr.ResultString;
    this.MyName.text = gr.MyName;
    this.OppName.text = gr.OppName;
    // A zero win amount leaves the field blank while any other amount is shown; the tips line
    // below appears only for a positive amount.
    this.WinAmount.text = gr.WinAmount != 0.0f ? gr.WinAmount.ToString() : string.Empty;
    this.UpdateBalance(gr.Balance);
    this.Tips.text = gr.WinAmount > 0.0f ? "-10% " + TextManager.GetString("tips") : string.Empty;
  }

  /// <summary>
  /// The rematch line: the opponent's offer, the wait for the opponent's answer, a refusal or
  /// the opponent gone.
  /// </summary>
  private void SetRematchInvite(string text) {
    this.InvRematch.gameObject.SetActive(true);
    // The key is localized first, then upper-cased for display.
    this.invRematchText.text = TextManager.GetString(text).ToUpper();
  }

  /// <summary>
  /// The first argument must be a boxed Int32 or the cast throws. A balance of 150 reads as the
  /// localized label plus ": 150"; any negative value blanks the line.
  /// </summary>
  private void UpdateBalance(params object[] args) {
    Int32 balance = (Int32)args[0];
    this.Balance.text = balance >= 0 ? TextManager.GetString("Balance") + ": " + balance : string.Empty;
  }

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
      case "on_gameresult_show":
        this.SetTexts(args.Args[0]);
        this.Show();
        break;
      case "on_gameresult_rematch_invite":
        this.SetRematchInvite("Offered rematch");
        break;
      case "on_gameresult_rematch_wait":
        this.SetRematchInvite("Waiting for opponent");
        break;
      case "on_gameresult_rematch_declined":
        this.SetRematchInvite("Rematch declined");
        break;
      case "on_gameresult_rematch_quit":
        this.SetRematchInvite("Opponent left");
        break;
      case "on_s4op_show":
      case "on_gameresult_hide":
        this.Hide();
        break;
      case "on_balance_changed":
        this.UpdateBalance(args.Args[0]);
        break;
      default:
        base.HandleOnGlobalEvent(sender, args);
        break;
    }
  }
}
