/*
 * Runs the setup phase of a two-player Bluetooth game and hands over to the "bt_multiplayer" logic
 * once the game can start. OnEnter initializes the shared game, settles the local display name and
 * asks for a board. End then reacts to events that can arrive in either order. Board creation sets
 * isInitedGame, and a join as client sets isJoined, so whichever of the two arrives second makes
 * the switch. A host connection ("end_network_connected") switches at once. The exit paths go
 * through ShowInterstitial, and the screen returns to "init" after the interstitial is shown or
 * fails to load.
 */
using System;
using System.Text;
using ru.evrevex.logic;
// ReSharper disable CheckNamespace

// ReSharper disable once RedundantUsingDirective
using ru.evrevex.unity;
using UnityEngine;

namespace ru.evrevex.nardi
{
    public class BTMultiplayerStart : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Game singleton shared with the other logics, so Init here resets the state they will
        /// read.
        /// </summary>
        readonly INardiGame nardi = Nardi.Instance;
        /// <summary>
        /// isServer is passed on to "bt_multiplayer". isInitedGame and isJoined together decide
        /// when the join path may switch logics.
        /// </summary>
        private bool isServer, isInitedGame, isJoined;
        private string[] mpParams;
        private float leavingTimer;
        /// <summary>
        /// Tracks whether the menu overlay is open, so HideMenu only sends the hide event when the
        /// menu is actually open.
        /// </summary>
        private bool isMenu;

        /// <summary>
        /// args[0] is optional. When it is absent, isServer keeps the value it had from the
        /// previous entry. When it is present it must be a bool, or the cast throws.
        /// </summary>
        public override void OnEnter(params object[] args)
        {
            nardi.Init();
            Debug.Log("BT: " + StaticHelpers.IsBT);
            if (args.Length > 0)
            {
                isServer = (bool) args[0];
            }
            // Per-entry flags and the opponent name are reset here, so a second visit cannot
            // switch logics on leftovers from the first.
            isInitedGame = false;
            isJoined = false;
            StaticHelpers.OpponentName = string.Empty;

            isMenu = false;

            StaticHelpers.MyName = Controller.UserName;
            Debug.Log(StaticHelpers.MyName);
            // Long names are cut and marked. With a NameMaxLength of 10, a 14-character name
            // becomes its first 10 characters plus "...", which is 13 characters in all.
            if (StaticHelpers.NameMaxLength < StaticHelpers.MyName.Length)
            {
                StaticHelpers.MyName = StaticHelpers.MyName.Substring(0, StaticHelpers.NameMaxLength) + "...";
            }
            // The board name comes from PlayerPrefs "choosen_board", defaults to "Standart_b", and
            // is lowercased. Its result returns as "end_game_created".
            ParentAdvanced.DoGlobalEvent(this, "on_create_game",
                                            new object[] {true, PlayerPrefs.GetString("choosen_board", "Standart_b").ToLower()});

            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "ChatBtn", "Rdy" });
        }
        /// <summary>
        /// args[0] is the button id. The sound plays for every press, including ids that match no
        /// case.
        /// </summary>
        public override void Btn(params object[] args)
        {
            Debug.Log("-------======= " + (string)args[0] + "=======--------");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_MenuOn":
                    isMenu = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "ChatBtn", "StatBtn", "Restart" });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_show");
                    break;
                case "btn_MenuOff":
                    HideMenu();
                    break;
                // Disconnects first, then runs the shared leave path through ShowInterstitial.
                case "btn_MainMenu":
                    ParentAdvanced.DoGlobalEvent(this, "on_photon_disconnect");
                    ShowInterstitial();
                    break;
            }
        }

        private void HideMenu()
        {
            if (isMenu)
            {
                isMenu = false;
                ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
            }
        }
        /// <summary>
        /// Only asks for an interstitial to be loaded, and only when ads are on. It is called when
        /// a room is joined so the ad is ready by the time the player leaves.
        /// </summary>
        protected void CallInterstitial()
        {
            if (!Controller.AdsEnabled) { return; }
            ParentAdvanced.DoGlobalEvent(this, "on_load_interstitial");
        }
        /// <summary>
        /// When ads are off, this switches to "init" immediately but still logs the screen and
        /// sends "on_show_interstitial". When ads are on, "init" follows from the interstitial end
        /// events.
        /// </summary>
        protected void ShowInterstitial()
        {
            ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
            ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");

            if (!Controller.AdsEnabled)
            {
                ParentAdvanced.SetActiveLogic("init");
            }

            MainSettings.GA.LogScreen("showinterstitial");
            ParentAdvanced.DoGlobalEvent(this, "on_show_interstitial");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0]);
            // With "as", data is null unless args[1] is an object[]. Only the cases that index
            // data rely on it.
            var data = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_game_created":
                    ParentAdvanced.DoGlobalEvent(this, "on_reset_dices");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_message_menu_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", new object[] { "Undo" });
                    ParentAdvanced.DoGlobalEvent(this, "on_set_myname", new object[] { StaticHelpers.MyName });
                    ParentAdvanced.DoGlobalEvent(this, "on_set_name", new object[] { string.Empty });
                    ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { TextManager.GetString("Connecting...") });
                    // Only the host creates the Bluetooth session, after a 1-second pause that
                    // comes back as "end_late_bt_create".
                    if (isServer)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", new object[] { 1f, "end_late_bt_create" });
                    }
                    ParentAdvanced.DoGlobalEvent(this, "on_offline_ui_mode", new object[] { true });
                    isInitedGame = true;
                    // A client that joined before the board existed is switched here instead of in
                    // "end_game_created".
                    if (isJoined)
                    {
                        ParentAdvanced.SetActiveLogic("bt_multiplayer", new object[] { isServer });
                    }
                    break;

                case "end_late_bt_create":
                    ParentAdvanced.DoGlobalEvent(this, "on_bt_create");
                    break;

                case "end_late_bt_connect":
                    ParentAdvanced.DoGlobalEvent(this, "on_bt_connect");
                    break;

                case "end_late_exit":
                    ParentAdvanced.DoGlobalEvent(this, "on_photon_disconnect");
                    ShowInterstitial();
                    break;

                case "end_bt_discovery_finish":
                case "end_bt_listen_stop":
                case "end_bt_disabled":
                    ShowInterstitial();
                    break;

                case "end_chips_inited":
                    break;

                case "end_network_name_sent":
                    // The opponent's name is truncated the same way as our own. Our own name is
                    // then sent back, so both sides end up knowing each other's names.
                    string name = (string)data[0];
                    if (StaticHelpers.NameMaxLength < name.Length)
                    {
                        name = name.Substring(0, StaticHelpers.NameMaxLength) + "...";
                    }
                    Debug.LogError("BT OPPONENT NAME: " + name);
                    StaticHelpers.OpponentName = name;
                    ParentAdvanced.DoGlobalEvent(this, "on_set_name", new object[] { name });
                    ParentAdvanced.DoGlobalEvent(this, "on_network_send_name", new object[] { "SendName", StaticHelpers.MyName });
                    break;

                case "end_network_connected":
                    ParentAdvanced.DoGlobalEvent(this, "on_message_hide");
                    ParentAdvanced.DoGlobalEvent(this, "on_network_send_name", new object[] { "SendName", StaticHelpers.MyName });
                    // The host switches without waiting for isInitedGame.
                    isServer = true;
                    ParentAdvanced.SetActiveLogic("bt_multiplayer", new object[] { isServer });
                    break;

                case "end_joined_room":
                    CallInterstitial();
                    // data[0] true shows the waiting message and keeps this logic active. False
                    // means we joined someone else's game as the client.
                    if ((bool)data[0])
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_message_show", new object[] { TextManager.GetString("Waiting for opponent") });
                    }
                    else
                    {
                        isJoined = true;
                        ParentAdvanced.DoGlobalEvent(this, "on_network_send_name", new object[] { "SendName", StaticHelpers.MyName });
                        isServer = false;
                        if (isInitedGame)
                        {
                            ParentAdvanced.SetActiveLogic("bt_multiplayer", new object[] { isServer });
                        }
                    }
                    break;

                // Both outcomes of the interstitial end the leave path by returning to the start
                // screen.
                case "end_interstitial_not_loaded":
                case "end_interstitial_showed":
                    ParentAdvanced.SetActiveLogic("init");
                    break;
            }
        }
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_Menu");
            }
        }
        /// <summary>
        /// Leaving this logic never keeps the menu overlay on screen.
        /// </summary>
        public override void OnExit(params object[] args)
        {
            HideMenu();
        }
    }
}
