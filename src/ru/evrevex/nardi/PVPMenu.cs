/*
 * Runs the player-versus-player menu. On entry it keeps the online button disabled while it waits
 * for the main server connection. It enables the button only after a true connect result and a
 * half-second pause. No response within ten seconds of frame time, a false result, or a socket
 * timeout each queue "DC" and mark the status offline. Buttons lead to money games, a local game,
 * btmenu or the main menu, and OnExit closes a live connection unless online play was chosen.
 * ExecuteResponse copies statistics and init data from backend replies into the controller.
 */
using System;
using ru.evrevex.logic;
using BestHTTP;

namespace ru.evrevex.nardi
{
    public class PVPMenu : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Last connect result. end_late_mp_available shows it once the pause has passed.
        /// </summary>
        private bool status;

        /// <summary>
        /// Set by a true connect result or when the timeout fires. It stops the OnUpdate countdown
        /// and turns end_socket_timeout into a no-op.
        /// </summary>
        private bool gotResponse;

        /// <summary>
        /// True only after the online button is pressed, which keeps the connection open in OnExit.
        /// </summary>
        private bool isOnline;
        /// <summary>
        /// Seconds of frame time since entry, compared against the ten-second limit.
        /// </summary>
        private float counter = 0f;

        public PVPMenu()
        {
        }

        public override void OnEnter(params object[] args)
        {
            // All four fields are reset, so each visit starts a fresh ten-second wait.
            status = false;
            gotResponse = false;
            counter = 0;
            isOnline = false;
            ParentAdvanced.DoGlobalEvent(this, "on_fade", 0.5f);
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "OnlineBtn");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "HotSeatBtn", "MainMenu", "BTBtn");
            ParentAdvanced.DoGlobalEvent(this, "on_show_pvp", true);
            ParentAdvanced.DoGlobalEvent(this, "on_show_check_status");
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string) args[0])
            {
                case "btn_OnlineBtn":
                    StaticHelpers.IsBT = false;
                    MainSettings.GA.LogScreen("raitinggame");
                    isOnline = true;
                    ParentAdvanced.SetActiveLogic("moneygames");
                    break;
                case "btn_HotSeatBtn":
                    ParentAdvanced.SetActiveLogic("game", true, string.Empty);
                    break;
                case "btn_BTBtn":
                    ParentAdvanced.SetActiveLogic("btmenu");
                    break;
                case "btn_MainMenu":
                    ParentAdvanced.SetActiveLogic("mainmenu");
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            // The connection is closed only when the player leaves for something other than online
            // play. The argument "3" is passed on as given.
            if (!isOnline && StaticHelpers.NetworkIsConnected)
            {
                ParentAdvanced.DoGlobalEvent(this, "on_server_disconnect", "3");
                ParentAdvanced.DoGlobalEvent(this, "on_close_connection");
            }
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
        }

        public override void End(params object[] args)
        {
            UnityEngine.Debug.Log("-------------------------- " +args[0].ToString());
            object[] param = args[1] as object[];
            switch ((string) args[0])
            {
                case "end_game_background":
                    break;
                case "end_main_connect":
                    // A true result records the response and schedules end_late_mp_available half
                    // a second later. A false result queues DC and shows offline, but leaves
                    // gotResponse unset, so the ten-second countdown keeps running.
                    if ((bool) (param[0]))
                    {
                        gotResponse = true;
                        status = (bool)(param[0]);
                        if ((bool)(param[0]))
                            ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 0.5f, "end_late_mp_available");
                        else
                            ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", (bool)(param[0]));

                        ParentAdvanced.DoGlobalEvent(this, "on_get_count_players", "130|05");
                    }
                    else
                    {
                        MainSettings.inCommands.Enqueue("DC");
                        ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", false);
                        break;
                    }

                    break;
                case "end_late_mp_available":
                    ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", status);
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "OnlineBtn");
                    break;
                case "end_socket_timeout":
                    if (!gotResponse)
                    {
                        MainSettings.inCommands.Enqueue("DC");
                        ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", false);
                    }
                    break;
                case "end_transition_btns":
                    // Connects only once MainSettings.IP is non-empty.
                    if (MainSettings.IP.Length > 0)
                        ParentAdvanced.DoGlobalEvent(this, "on_main_connect", MainSettings.MasterServer, MainSettings.MASTER);
                    break;
                case "end_internet_status_changed":
                    // If the internet comes back before any connect result, the connect step
                    // reruns through End, with a one-element array as its parameters.
                    if ((bool)(param[0]) && !gotResponse)
                        End("end_transition_btns", new object[1]);
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            // The Escape key, which Unity also raises for the Android back button, acts like the
            // main-menu button.
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape))
            {
                Btn("btn_MainMenu");
            }

            // The 10-second timeout is measured in frame time, so it pauses while the app is
            // suspended. Setting gotResponse ends the countdown so it fires once.
            if (!gotResponse)
            {
                counter += UnityEngine.Time.deltaTime;
                if (counter >= 10f)
                {
                    MainSettings.inCommands.Enqueue("DC");
                    ParentAdvanced.DoGlobalEvent(this, "on_set_online_status", false);
                    gotResponse = true;
                }
            }          
        }

        #region AF-api


        private void ExecuteResponse(string data, string cmd)
        {
            switch (cmd)
            {
                case "get_statistic":
                    LocalStatisticModel res = Newtonsoft.Json.JsonConvert
                        .DeserializeObject<LocalStatisticModel>(data,
                            new Newtonsoft.Json.JsonSerializerSettings()
                            {
                                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate
                            });
                    // A stat is applied only when the reply carries a value above -1. For example,
                    // win = -1 keeps the local win count. on_set_stat then shows the merged
                    // totals.
                    if (res.values != null)
                    {
                        if(res.values.game>-1) Controller.Games = res.values.game;
                        if (res.values.win > -1) Controller.Wins = res.values.win;
                        if (res.values.mars > -1) Controller.Mars = res.values.mars;
                        if (res.values.score > -1) Controller.AIScore = res.values.score;
                        if (res.values.oin > -1) Controller.Oin = res.values.oin;
                        if (res.values.koks > -1) Controller.Koks = res.values.koks;
                        ParentAdvanced.DoGlobalEvent(this, "on_set_stat", Controller.Games, Controller.Wins,
                            Controller.Lose, Controller.Mars, Controller.AIScore);
                    }
                    break;
                case "init":
                    InitResponse init = Newtonsoft.Json.JsonConvert
                        .DeserializeObject<InitResponse>(data,
                            new Newtonsoft.Json.JsonSerializerSettings()
                            {
                                DefaultValueHandling =
                                    Newtonsoft.Json.DefaultValueHandling.Populate
                            });

                    // A null parse skips every update, so the balance and cloud flag keep their
                    // previous values.
                    if (init != null)
                    {
                        if (Controller.UserName.Length == 0) Controller.UserName = init.username;
                        Controller.Balance = init.balance;
                        Controller.IsInitedCloud = true;
                        // The avatar is replaced only while the player has the default avatar or
                        // none. A server URL starts a download, and an empty URL sets the default.
                        if (StaticHelpers.MyAvatar == StaticHelpers.DefaultAvatar ||
                            StaticHelpers.MyAvatar == null)
                        {
                            Controller.UserAvatarUrl = init.ava_url;
                            if (init.ava_url.Length > 0)
                            {
                                new BestHTTP.HTTPRequest(new Uri(init.ava_url),
                                    (req, resp) =>
                                    {
                                        // A failed download leaves the avatar as it is.
                                        if (resp == null || !resp.IsSuccess)
                                            return;
                                        UnityEngine.Texture2D texture = resp.DataAsTexture2D;
                                        // The sprite spans the whole texture and is pivoted at its
                                        // centre.
                                        StaticHelpers.MyAvatar =
                                            UnityEngine.Sprite.Create(texture,
                                                new UnityEngine.Rect(0, 0, texture.width, texture.height),
                                                new UnityEngine.Vector2(0.5f, 0.5f));
                                    }).Send();
                            }
                            else
                                StaticHelpers.MyAvatar = StaticHelpers.DefaultAvatar;
                        }

                        // IsFirstInit is true only on the first read after preferences are
                        // cleared, so the statistics request is sent only then.
                        if (Controller.IsFirstInit)
                            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_lb",
                                new GetStatisticRequest().ToDictionary(), "GET");
                    }
                    break;
            }
        }

        #endregion

    }
}
