/*
 * Drives the in-game player bar: names, avatars, bank, doubling cube, chat and menu buttons, and a
 * pop-up stat panel for each player. Global logic events reach HandleOnGlobalEvent, which routes
 * each one to a private setter that writes into the linked UI objects. The stat panels open after
 * a short delay through named coroutines and ask the logic for stats through RequestStat. A
 * countdown shared by Update and ResetInfoRequestTimer throttles those requests. Per-button
 * interactable states live in menuBtnsState, written by EnableBtn and re-applied by ShowMenu each
 * time the menu opens or closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ru.evrevex.logic;
using UnityEngine;
using UnityEngine.UI;

public class UIBotPanel : UIComponent {
  public TextMesh MyName, OppName;
  public Image MyAva, OppAva;
  public Image MyBorder, OppBorder;
  public Image MyBorderMask, OppBorderMask;
  public Image ChatBtn;
  public Sprite ChatBtnRead, ChatNewMsgBtn;
  public SpriteRenderer Bank;
  public Image ChatNewMsgSign, MenuNewMsgSign;

  public Text OppLVL, OppLVLValue;
  public Text OppCredits, OppCreditsValue;
  public Text OppLBPos, OppLBPosValue;
  public Text OppWL, OppWLValue;
  public GameObject OppStat;

  public Text MeLVL, MeLVLValue;
  public Text MeCredits, MeCreditsValue;
  public Text MeLBPos, MeLBPosValue;
  public Text MeWL, MeWLValue;
  public GameObject MeStat;

  public RectTransform Cube, DefaultCube, MeCube, OppCube;
  public Text BetMulti;
  public TextMesh BankText, BankAmount;

  private Boolean isMenu, unreadMsg;
  private Button restartBtn, chatBtn, menuOnBtn, menuOffBtn;

  public Boolean IsOffline = true;
  /// <summary>
  /// Interactable state per button name, filled with true in _Start. ShowMenu copies it back onto
  /// each button, so a state set by EnableBtn survives the menu being toggled.
  /// </summary>
  private readonly Dictionary<String, Boolean> menuBtnsState = new Dictionary<String, Boolean>();

  #region construction
  public override void _Start() {
    // Picks out the four buttons ShowMenu handles specially and registers every button in both
    // dictionaries; Add throws if two buttons share a name.
    foreach (var b in this.buttons) {
      if (b.name == "MenuOn") {
        this.menuOnBtn = b;
      }
      if (b.name == "MenuOff") {
        this.menuOffBtn = b;
      }
      if (b.name == "ChatBtn") {
        this.chatBtn = b;
      }
      if (b.name == "Restart") {
        this.restartBtn = b;
      }
      this.menuBtnsState.Add(b.name, true);
      this.buttonsDict.Add(b.gameObject.name, b);
    }

    // Falls back to the first UIObject found under this panel when none was linked.
    if (null == this.ThisUIObject) {
      this.ThisUIObject = this.GetComponentInChildren<UIObject>().gameObject;
    }

    // ShowMenu needs menuOnBtn, menuOffBtn, chatBtn and restartBtn found above; a missing one
    // throws here.
    this.Show();
    this.ShowMenu(false);
    if (this.OppStat != null) {
      this.OppLVL.text = TextManager.GetString("LVL");
      this.OppCredits.text = TextManager.GetString("CREDITS");
      this.OppLBPos.text = TextManager.GetString("LEADERBOARD##POSITION");
      this.OppWL.text = TextManager.GetString("WIN/LOSE");
    }
    if (this.MeStat != null) {
      this.MeLVL.text = TextManager.GetString("LVL");
      this.MeCredits.text = TextManager.GetString("CREDITS");
      this.MeLBPos.text = TextManager.GetString("LEADERBOARD##POSITION");
      this.MeWL.text = TextManager.GetString("WIN/LOSE");
    }

    // Allows the first stat request right away; after that RequestStat is throttled.
    this.canSendStat = true;
    this.MyName.text = StaticHelpers.MyName;
  }

  /// <summary>
  /// Expects the bank label in the first argument and the amount in the second.
  /// </summary>
  private void SetBankText(params object[] args) {
    this.BankText.text = args[0].ToString();
    this.BankAmount.text = args[1].ToString();
  }

  #endregion

  #region set names and avatars

  /// <summary>
  /// A new own name also resets the opponent side to an empty name and the default avatar, and
  /// clears any unread-chat marks.
  /// </summary>
  private void SetMyName(params object[] args) {
    this.MyName.text = args[0] as String;
    this.MyAva.sprite = StaticHelpers.MyAvatar;
    this.OppName.text = string.Empty;
    this.OppAva.sprite = StaticHelpers.DefaultAvatar;
    this.SetReadMessage();
  }

  private void SetOppName(params object[] args) {
    this.OppName.text = args[0] as String;
    this.OppAva.sprite = StaticHelpers.DefaultAvatar;
  }

  private void SetOppAvatar(params object[] args) {
    this.OppAva.sprite = args[0] as Sprite;
  }

  /// <summary>
  /// Starting the coroutine by name lets HideOppInfo stop it, so a hide within infoShowDelay (0.3
  /// s) cancels the panel before it appears.
  /// </summary>
  public void ShowOppIngo() {
    this.StartCoroutine("ShowOppInfoDelay", this.infoShowDelay);
  }
  public void HideOppInfo() {
    this.StopCoroutine("ShowOppInfoDelay");
    if (this.OppStat != null) {
      this.OppStat.SetActive(false);
    }
  }

  #endregion

  #region set balance

  /// <summary>
  /// A balance update counts as fresh data, so it restarts the 10-second window in which
  /// RequestStat sends nothing.
  /// </summary>
  private void SetOppBalance(params object[] args) {
    if (this.OppStat != null) {
      this.OppCreditsValue.text = args[0].ToString();
      this.ResetInfoRequestTimer();
    }
  }

  /// <summary>
  /// Takes the whole event argument array in fixed order: level, credits, leaderboard position,
  /// win/lose.
  /// </summary>
  private void SetOppStat(object[] args) {
    if (this.OppStat != null) {
      this.OppLVLValue.text = args[0].ToString();
      this.OppCreditsValue.text = args[1].ToString();
      this.OppLBPosValue.text = args[2].ToString();
      this.OppWLValue.text = args[3].ToString();
    }
  }

  public void ShowMyInfo() {
    this.StartCoroutine("ShowMyInfoDelay", this.infoShowDelay);
  }
  public void HideMyInfo() {
    this.StopCoroutine("ShowMyInfoDelay");
    if (this.MeStat != null) {
      this.MeStat.SetActive(false);
    }
  }

  private void SetMyBalance(params object[] args) {
    if (this.MeStat != null) {
      this.MeCreditsValue.text = args[0].ToString();
      this.ResetInfoRequestTimer();
    }
  }

  private void SetMyStat(object[] args) {
    if (this.MeStat != null) {
      this.MeLVLValue.text = args[0].ToString();
      this.MeCreditsValue.text = args[1].ToString();
      this.MeLBPosValue.text = args[2].ToString();
      this.MeWLValue.text = args[3].ToString();
    }
  }

  /// <summary>
  /// After the delay, asks for fresh stats if the throttle allows, and shows the panel with
  /// whatever values it already holds.
  /// </summary>
  IEnumerator ShowMyInfoDelay(float sec) {
    yield return new WaitForSeconds(sec);

    if (this.MeStat != null) {
      this.RequestStat();
      this.MeStat.SetActive(true);
    }
  }

  IEnumerator ShowOppInfoDelay(float sec) {
    yield return new WaitForSeconds(sec);

    if (this.OppStat != null) {
      this.RequestStat();
      this.OppStat.SetActive(true);
    }
  }

  private Single infoShowDelay = 0.3f;

  /// <summary>
  /// Blocks requests and restarts the countdown that Update runs down to re-enable them.
  /// </summary>
  private void ResetInfoRequestTimer() {
    this.canSendStat = false;
    this.sendStatInterval = this.timeInterval;
    this.sendStatTimer = true;
  }

  Boolean canSendStat, sendStatTimer;
  Single sendStatInterval = 10.0f;
  readonly Single timeInterval = 10.0f;
  /// <summary>
  /// Sends command "55" at most once per timeInterval. For example, a request goes out at 0 s; a
  /// balance arriving at 4 s restarts the countdown, so the next request is possible only from 14
  /// s.
  /// </summary>
  private void RequestStat() {
    if (this.canSendStat) {
      this.ResetInfoRequestTimer();
      this.SendEventDirect(new LogicEventArgs("on_send_cmd", new object[] { "55" }));
    }
  }

  /// <summary>
  /// Counts the throttle down by frame time; once it reaches zero the timer stops and requests are
  /// allowed again.
  /// </summary>
  void Update() {
    if (this.sendStatTimer) {
      this.sendStatInterval -= Time.deltaTime;
      if (this.sendStatInterval <= 0.0f) {
        this.sendStatTimer = false;
        this.canSendStat = true;
      }
    }
  }

  /// <summary>
  /// Unity calls this on both pause and resume; either way both stat panels close and their pending
  /// delays are cancelled.
  /// </summary>
  void OnApplicationPause(Boolean pauseStatus) {
    this.HideOppInfo();
    this.HideMyInfo();
  }
  #endregion

  #region menu

  /// <summary>
  /// Every button first takes its stored interactable state and the menu's visibility; then MenuOn
  /// shows only while the menu is closed and MenuOff only while it is open. Offline, the chat
  /// button stays hidden and Restart is usable only with the menu open, overriding its stored
  /// state; online, Restart is hidden.
  /// </summary>
  private void ShowMenu(Boolean status) {
    this.isMenu = status;
    foreach (var b in this.buttons) {
      b.interactable = menuBtnsState[b.name];
      b.gameObject.SetActive(status);
    }
    this.menuOnBtn.interactable = !status;
    this.menuOnBtn.gameObject.SetActive(!status);
    this.menuOffBtn.interactable = status;
    this.menuOffBtn.gameObject.SetActive(status);
    if (this.IsOffline) {
      this.chatBtn.gameObject.SetActive(false);
      this.restartBtn.interactable = status;
    }
    if (!this.IsOffline) {
      this.restartBtn.gameObject.SetActive(false);
    }

    // The menu's unread sign is hidden while the menu is open. On close it is shown again if an
    // unread message is waiting in online play.
    if (isMenu) {
      this.MenuNewMsgSign.gameObject.SetActive(false);
    }
    if (!isMenu && this.unreadMsg && !this.IsOffline) {
      this.MenuNewMsgSign.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// args[0] is the flag passed as the second argument of on_new_message. A false flag while the
  /// chat window is closed marks the message unread; anything else marks all read.
  /// </summary>
  private void SetUnreadMessage(params object[] args) {
    if (!StaticHelpers.ChatIsShow && !(Boolean)args[0]) {
      this.ChatBtn.sprite = ChatNewMsgBtn;
      this.ChatNewMsgSign.gameObject.SetActive(true);
      if (!isMenu) {
        this.MenuNewMsgSign.gameObject.SetActive(true);
      }
      this.unreadMsg = true;
    } else {
      this.SetReadMessage();
    }
  }

  private void SetReadMessage() {
    this.ChatBtn.sprite = ChatBtnRead;
    this.ChatNewMsgSign.gameObject.SetActive(false);
    this.MenuNewMsgSign.gameObject.SetActive(false);
    this.unreadMsg = false;
  }

  /// <summary>
  /// Offline mode hides avatars, borders, masks and the bank. It does not touch the chat or Restart
  /// buttons, which follow IsOffline on the next ShowMenu call.
  /// </summary>
  private void SetOfflineMode(params object[] args) {
    this.IsOffline = (Boolean)args[0];
    this.MyAva.gameObject.SetActive(!this.IsOffline);
    this.OppAva.gameObject.SetActive(!this.IsOffline);
    this.MyBorder.gameObject.SetActive(!this.IsOffline);
    this.OppBorder.gameObject.SetActive(!this.IsOffline);
    this.MyBorderMask.gameObject.SetActive(!this.IsOffline);
    this.OppBorderMask.gameObject.SetActive(!this.IsOffline);
    this.Bank.GetComponent<Renderer>().enabled = !this.IsOffline;
    this.BankText.GetComponent<Renderer>().enabled = !this.IsOffline;
    this.BankAmount.GetComponent<Renderer>().enabled = !this.IsOffline;
  }
  #endregion

  #region double

  private void SetDoubleMulti(params object[] args) {
    this.BetMulti.text = args[0].ToString();
  }

  /// <summary>
  /// The second argument tells whether the cube is now on the player's side.
  /// </summary>
  private void SetDoubleMultiWithPos(params object[] args) {
    this.SetDoubleMulti(args[0]);
    // Snaps the cube to the world position of the player's or the opponent's anchor.
    this.Cube.transform.position = ((Boolean)args[1] ? this.MeCube : this.OppCube).transform.position;
  }

  private void SetBarChip(params object[] args) {
  }

  /// <summary>
  /// Runs on on_create_game: re-enables the panel and clears the unread marks.
  /// </summary>
  private void Reset() {
    this.Enable(true);
    this.SetReadMessage();
  }

  /// <summary>
  /// Returns to the starting multiplier of 1 with the cube on its neutral anchor.
  /// </summary>
  private void ResetDouble() {
    this.BetMulti.text = "1";
    this.Cube.transform.position = this.DefaultCube.transform.position;
  }
  #endregion

  /// <summary>
  /// Events not listed go to the base handler.
  /// </summary>
  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
    case "on_new_message":
      this.SetUnreadMessage(args.Args[1]);
      break;
    case "on_chat_show":
      this.SetReadMessage();
      break;
    case "on_set_myname":
      this.SetMyName(args.Args[0]);
      break;
    case "on_set_name":
      this.SetOppName(args.Args[0]);
      break;
    case "on_set_avatar":
      this.SetOppAvatar(args.Args[0]);
      break;
    case "on_set_bank":
      this.SetBankText(args.Args[0], args.Args[1]);
      break;
    case "on_set_opp_stat":
      this.SetOppStat(args.Args);
      break;
    case "on_set_oppbalance":
      this.SetOppBalance(args.Args[0]);
      break;
    case "on_set_my_stat":
      this.SetMyStat(args.Args);
      break;
    case "on_set_mebalance":
      this.SetMyBalance(args.Args[0]);
      break;
    case "on_message_menu_show":
      this.ShowMenu(true);
      break;
    case "on_message_menu_hide":
      this.ShowMenu(false);
      break;
    case "on_offline_ui_mode":
      this.SetOfflineMode(args.Args[0]);
      break;
    case "on_mv_ch":
      this.SetBarChip(args.Args);
      break;
    case "on_create_game":
      this.Reset();
      break;
    case "on_double_reset_multi":
      this.ResetDouble();
      break;
    // Two arguments also move the cube; any other count leaves everything as is.
    case "on_double_set_multi":
      if (args.Args.Length == 2) {
        this.SetDoubleMultiWithPos(args.Args[0], args.Args[1]);
      } else if (args.Args.Length == 1) {
        this.SetDoubleMulti(args.Args[0]);
      }
      break;
    default:
      base.HandleOnGlobalEvent(sender, args);
      break;
    }
  }

  /// <summary>
  /// Only names known to both dictionaries are updated; others are ignored. ShowMenu later restores
  /// the stored state.
  /// </summary>
  public override void EnableBtn(Boolean enable, String name) {
    if (this.buttonsDict.ContainsKey(name) && this.menuBtnsState.ContainsKey(name)) {
      this.menuBtnsState[name] = enable;
      this.buttonsDict[name].interactable = enable;
    }
  }
}
