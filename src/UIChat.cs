/*
 * Runs the chat window. Typed text is mirrored into inputText and sent to the logic on submit, and
 * incoming or restored messages become prefab rows under scrollContainer. Show and Hide keep
 * StaticHelpers.ChatIsShow in step with the window; UIBotPanel reads that flag to decide whether a
 * message counts as unread. on_create_game destroys all rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ru.evrevex.logic;
using ru.evrevex.utils;
using UnityEngine;
using UnityEngine.UI;

public class UIChat : UIComponent {
  public InputField InputField;
  public Transform scrollContainer;

  private String inputText = string.Empty;
  private Button sendBtn;

  private readonly List<GameObject> items = new List<GameObject>();

  #region construction

  public override void _Start() {
    if (null == this.InputField) {
      this.InputField = this.GetComponentInChildren<InputField>();
    }
    StaticHelpers.ChatIsShow = false;

    this.InputField.onValueChange.AddListener(OnTextChanged);

    base._Start();
  }

  #endregion
  #region input field

  public void OnTextChanged(String text) {
    this.inputText = text;
  }

  public void OnSubmitClick(String s) {
    this.AddNewLineToChat();
  }

  /// <summary>
  /// Empty input sends nothing. Pipes become the letter I, and line breaks and tabs are dropped
  /// before sending, so "a|b\n" goes out as "aIb".
  /// </summary>
  private void AddNewLineToChat() {
    if (inputText.Length > 0) {
      var clearedText = new System.Text.StringBuilder(this.inputText);
      clearedText.Replace("|", "I").Replace("\n", string.Empty).Replace("\t", string.Empty);
      this.inputText = string.Empty;

      this.InputField.text = string.Empty;

      this.SendActiveLogic("end_submit_message", new string[] { clearedText.ToString() });
    }
  }
  #endregion

  #region chat history

  public void SetNewMessage(params object[] args) {
    // Each message is a new instance of the PrivateMesItem resource; SetParent with false keeps
    // its layout values instead of its world position.
    var item = (GameObject)Instantiate(Resources.Load("PrivateMesItem"));
    item.GetComponentInChildren<Text>().text = args[0] as String;
    item.transform.SetParent(this.scrollContainer, false);
    this.items.Add(item);

    // The sound plays only when a second argument is given and is false; restored history passes
    // one argument and stays silent.
    if (args.Length > 1 && !((Boolean)args[1])) {
      this.GetComponent<AudioSource>().Play();
    }
  }

  #endregion

  public override void Show() {
    base.Show();
    StaticHelpers.ChatIsShow = this.isShow;
    if (this.sendBtn == null) {
      // Looked up on first show; SingleOrDefault throws if more than one button is named SendBtn.
      this.sendBtn = this.buttons.SingleOrDefault(b => b.name == "SendBtn");
    }
    if (this.sendBtn != null) {
      this.sendBtn.interactable = true;
    }
  }

  public override void Hide() {
    base.Hide();
    StaticHelpers.ChatIsShow = this.isShow;
  }

  /// <summary>
  /// The first argument must be a List&lt;String&gt;; each entry is added as a row in list order.
  /// </summary>
  private void RestoreChatHistory(params object[] args) {
    List<String> chatHistory = args[0] as List<String>;
    for (int i = 0; i < chatHistory.Count; i++) {
      this.SetNewMessage(chatHistory[i]);
    }
  }

  private void Clear() {
    if (this.items != null) {
      foreach (GameObject i in this.items) {
        Destroy(i);
      }

      this.items.Clear();
    }
  }

  protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args) {
    switch (args.EventName) {
      case "on_new_message":
        this.SetNewMessage(args.Args[0], args.Args[1]);
        break;
      case "on_chat_show":
        this.Show();
        break;
      case "on_chat_hide":
        this.Hide();
        break;
      case "on_restore_chat_history":
        this.RestoreChatHistory(args.Args[0]);
        break;
      case "on_create_game":
        this.Clear();
        break;
      default:
        base.HandleOnGlobalEvent(sender, args);
        break;
    }
  }
}
