/*
 * Drives the main menu state. On entry it resets its flags, resolves the server address on a
 * worker thread and enables the menu buttons, then reacts to buttons, server responses and
 * framework events. The worker only raises gotIp; OnUpdate picks that up and sends the init
 * request, and a delayed end_late_init resends it while no init reply has arrived. Responses are
 * decoded from JSON into a command name and dispatched to ExecuteResponse, which stores statistics
 * or init data on Controller. Time spent in the menu is counted per frame and logged on exit.
 */
using System;
using ru.evrevex.logic;
using UnityEngine;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using BestHTTP;

namespace ru.evrevex.nardi
{
    public class MainMenu : NardiUnityLogicAdvanced, ILogic, IUnityLogic
    {
        /// <summary>
        /// Chat channel created once the chat connection reports that it is up.
        /// </summary>
        private const string GeneralChannel = "general";

        /// <summary>
        /// Window flags read by Escape in OnUpdate; any flag that is set stops Escape from
        /// quitting.
        /// </summary>
        private bool pvpWind;
        private bool records;
        private bool settingsWnd;
        private bool isChat;
        /// <summary>
        /// Set when an init reply is parsed; it stops further resends from end_late_init.
        /// </summary>
        private bool gotInitResp = false;
        /// <summary>
        /// Resends left after the first init request; OnUpdate sets it back to 3 each time it
        /// sends.
        /// </summary>
        private int initRetry = 3;
        /// <summary>
        /// Milliseconds spent in the menu, accumulated only while isPauseGame is false and logged
        /// by OnExit.
        /// </summary>
        private float elapsedTimeInGame = 0;
        private bool isPauseGame = false;
        /// <summary>
        /// Set by end_dailybonus_inited; the daily bonus screen opens only after this.
        /// </summary>
        private bool db_inited = false;
        /// <summary>
        /// Written by the worker thread started in OnEnter and consumed once by OnUpdate on the
        /// main thread.
        /// </summary>
        private bool gotIp = false;

        public MainMenu()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable_only", "FwdBtn");
            ParentAdvanced.DoGlobalEvent(this, "on_close_chat_connection");
            pvpWind = false;
            records = false;
            settingsWnd = false;
            isChat = false;
            isPauseGame = false;
			elapsedTimeInGame = 0.0f;
            gotInitResp = false;
            gotIp = false;
            // The name lookup blocks, so it runs off the main thread. The finally block raises
            // gotIp whether the lookup succeeded or fell back, so OnUpdate sends init in either
            // case.
            ThreadPool.QueueUserWorkItem((x) =>
                                         {
                try
                {
                    // The first address the host resolves to becomes MainSettings.IP; an empty
                    // address list throws here and is handled by the catch.
                    MainSettings.IP = Dns.GetHostEntry(MainSettings.HOST).AddressList[0].ToString();
                }
                catch (Exception exc)
                {
                    Debug.LogException(exc);
                    MainSettings.IP = "203.0.113.64"; //backup server
                }
                finally
                {
                    gotIp = true;
                }
            });
            ParentAdvanced.DoGlobalEvent(this, "on_main_menu");
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainMenu", "GameBtn", "RecordsBtn", "SettingsBtn", "ShopBtn", "RulesBtn", "PvPBtn", "ChatBtn");
            ParentAdvanced.DoGlobalEvent(this, "on_fade", 1.0f);

            // Marks multiplayer as idle and clears any private-game mark left from earlier
            // screens.
            MainSettings.MPState = State.Idle;
            StaticHelpers.IsPrivateGame = false;
        }

        public override void Response(params object[] args)
        {
            // args[0] names the response kind. Both success kinds carry the JSON text in args[1],
            // and the error kinds are ignored.
            switch ((string)args[0])
            {
                case "response_jsonrpc":
                case "response_get_update_info":
                    string data = args[1] as string;
                    // Only cmd is read here; ExecuteResponse decodes the same text again into the
                    // type that cmd selects.
                    var extractCmd = JsonConvert.DeserializeObject<CmdModel>(data, new JsonSerializerSettings
                                                                             {
                        DefaultValueHandling = DefaultValueHandling.Populate
                    });
                    ExecuteResponse(data, extractCmd.cmd);
                    break;
                case "response_jsonrpc_error":
                    break;
                case "response_jsonrpc_rpcerror":
                    break;
            }
        }

        private void ExecuteResponse(string data, string cmd)
        {
            switch (cmd)
            {
                case "get_statistic":
                    LocalStatisticModel statData = JsonConvert.DeserializeObject<LocalStatisticModel>(data, new JsonSerializerSettings
                                                                             {
                        DefaultValueHandling = DefaultValueHandling.Populate
                    });
                    // A statistics reply without values changes nothing. Each counter is
                    // overwritten only when its value is above -1, so a -1 keeps the stored
                    // number. The stat event then sends the current counters, including Lose,
                    // which this reply never sets.
                    if (statData.values != null)
                    {
                        if (statData.values.game > -1)
                        {
                            Controller.Games = statData.values.game;
                        }
                        if (statData.values.win > -1)
                        {
                            Controller.Wins = statData.values.win;
                        }
                        if (statData.values.mars > -1)
                        {
                            Controller.Mars = statData.values.mars;
                        }
                        if (statData.values.score > -1)
                        {
                            Controller.AIScore = statData.values.score;
                        }
                        if (statData.values.oin > -1)
                        {
                            Controller.Oin = statData.values.oin;
                        }
                        if (statData.values.koks > -1)
                        {
                            Controller.Koks = statData.values.koks;
                        }
                        ParentAdvanced.DoGlobalEvent(this, "on_set_stat", Controller.Games, Controller.Wins, Controller.Lose, Controller.Mars, Controller.AIScore);
                    }
                    break;
                case "init":
                    var initData = JsonConvert.DeserializeObject<InitResponse>(data, new JsonSerializerSettings
                                                                                   {
                        DefaultValueHandling = DefaultValueHandling.Populate
                    });
                    // A null decode leaves gotInitResp false, so end_late_init keeps resending.
                    if (initData != null)
                    {
                        gotInitResp = true;
                        // A server username only fills an empty local one, while the balance is
                        // overwritten on every reply.
                        if (Controller.UserName.Length == 0)
                        {
                            Controller.UserName = initData.username;
                        }
                        Controller.Balance = initData.balance;
                        Controller.IsInitedCloud = true;
                        // The avatar is replaced only while it is still the default or missing. A
                        // non-empty URL starts an asynchronous download, and an empty one sets the
                        // default.
                        if (StaticHelpers.MyAvatar == StaticHelpers.DefaultAvatar || StaticHelpers.MyAvatar == null)
                        {
                            Controller.UserAvatarUrl = initData.ava_url;
                            if (initData.ava_url.Length > 0)
                            {
                                var avatarRequest = new HTTPRequest(new Uri(initData.ava_url), delegate(HTTPRequest req, HTTPResponse resp)
                                {
                                    // A failed download leaves the avatar as it is.
                                    if (resp == null || !resp.IsSuccess)
                                        return;
                                    var texture = resp.DataAsTexture2D;
                                    // The sprite covers the whole downloaded texture with its
                                    // pivot at the centre.
                                    StaticHelpers.MyAvatar = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                                });
                                avatarRequest.Send();
                            }
                            else
                            {
                                StaticHelpers.MyAvatar = StaticHelpers.DefaultAvatar;
                            }
                        }
                        // Statistics are requested only on the first init.
                        if (Controller.IsFirstInit)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_lb", new GetStatisticRequest().ToDictionary(), "GET");
                        }
                        // The daily bonus screen needs both the bonus module to be ready and the
                        // server flag to be set; it receives the level from the reply.
                        if (db_inited && initData.daily_bonus)
                        {
                            ParentAdvanced.SetActiveLogic("dailybonus", initData.daily_bonus_level);
                        }
                    }
                    break;
            }
        }

        public override void Btn(params object[] args)
        {
            // Every button press plays the sound before it is dispatched.
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");

            switch ((string)args[0])
            {
                case "btn_GameBtn":
                    MainSettings.GA.LogScreen("singleplayer");
                    ParentAdvanced.SetActiveLogic("game", false, string.Empty);
                    break;
                case "btn_PvPBtn":
                    ParentAdvanced.SetActiveLogic("pvpmenu");
                    break;
                case "btn_RecordsBtn":
                    ParentAdvanced.SetActiveLogic("recordsmenu");
                    break;
                case "btn_SettingsBtn":
                    ParentAdvanced.SetActiveLogic("settingsmenu");
                    break;
                case "btn_ShopBtn":
                    ParentAdvanced.SetActiveLogic("appshopinit");
                    break;
                case "btn_SocialBtn":
                    // Without a username, registration opens first and receives the social panel's
                    // name as its next target.
                    if (Controller.UserName.Length > 0)
                    {
                        ParentAdvanced.SetActiveLogic("appsocialstartpanel");
                    }
                    else
                    {
                        ParentAdvanced.SetActiveLogic("registration", "appsocialstartpanel");
                    }
                    break;
                case "btn_RulesBtn":
                    ParentAdvanced.SetActiveLogic("help");
                    break;
                case "btn_ChatBtn":
                    // isChat makes Escape close the chat instead of quitting, and all buttons stay
                    // disabled while the chat is shown.
                    isChat = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
                    ParentAdvanced.DoGlobalEvent(this, "on_show_chat", true);
                    break;
                case "btn_MainMenu":
                    // Restores the same button set and fade as OnEnter; this is used when leaving
                    // chat and by Escape from a sub-window.
                    ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "MainMenu", "GameBtn", "RecordsBtn", "SettingsBtn", "ShopBtn", "RulesBtn", "PvPBtn", "ChatBtn");
                    ParentAdvanced.DoGlobalEvent(this, "on_fade", 1.0f);
                    break;
                case "btn_Exit":
                    Application.Quit();
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            // Reports whole milliseconds, because the cast drops the fraction.
            MainSettings.GA.LogTiming("menutime", (long)elapsedTimeInGame, "mainmenu", "mainmenu");
        }

        public override void End(params object[] args)
        {
            Debug.Log("-------------------------- " + args[0].ToString());
            // subArgs is the payload array in args[1]. It is null when End is called directly with
            // null, as OnUpdate does for end_chat_back, a case that never reads it.
            var subArgs = args[1] as object[];
            switch ((string)args[0])
            {
                case "end_chat_connected":
                    ParentAdvanced.DoGlobalEvent(this, "on_create_chat_channel", GeneralChannel);
                    break;
                case "end_main_connect":
                    // subArgs[0] reports whether the master connection succeeded; only then is the
                    // cloud marked ready and statistics requested.
                    if ((bool)subArgs[0])
                    {
                        Controller.IsInitedCloud = true;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_lb", new GetStatisticRequest().ToDictionary(), "GET");
                    }
                    break;
                case "end_chat_back":
                    isChat = false;
                    Btn("btn_MainMenu");
                    ParentAdvanced.DoGlobalEvent(this, "on_show_chat", false);
                    break;
                case "end_game_background":
                    // While the game is in the background, menu time stops counting.
                    isPauseGame = (bool)subArgs[0];
                    break;
                case "end_dailybonus_inited":
                    db_inited = true;
                    break;
                case "end_server_new_event":
                    if ((bool)subArgs[0])
                    {
                        // subArgs[1] names the event and subArgs[2] carries its level as text. A
                        // daily bonus event is ignored until db_inited is set.
                        switch ((string)subArgs[1])
                        {
                            case "dailybonus":
                                if (db_inited)
                                {
                                    ParentAdvanced.SetActiveLogic("dailybonus", int.Parse((string)subArgs[2]));
                                }
                                break;
                        }
                    }
                    break;
                case "end_late_test":
                    // Jumps straight into single-player as if GameBtn had been pressed.
                    Btn("btn_GameBtn");
                    break;
                case "end_late_init":
                    // Fires 5 seconds after each init send. With no reply, the first send is
                    // followed by resends at 5, 10 and 15 seconds, and the call at 20 seconds
                    // finds initRetry at 0 and stops.
                    if (!gotInitResp && initRetry > 0)
                    {
                        initRetry--;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", Controller.AuthToServer, "POST");
                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5.0f, "end_late_init");
                    }
                break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            // Acts once per completed lookup, on the main thread, because gotIp is cleared at
            // once.
            if (gotIp)
            {
                gotIp = false;
                ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init", Controller.AuthToServer, "POST");
                ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5.0f, "end_late_init");
                gotInitResp = false;
                initRetry = 3;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape quits from the bare menu, closes the chat if it is open, and otherwise
                // returns to the main button set.
                if (!pvpWind && !records && !settingsWnd && !isChat)
                {
                    Application.Quit();
                }
                else if (isChat)
                {
                    End("end_chat_back", null);
                }
                else
                {
                    Btn("btn_MainMenu");
                }
            }
            if (!isPauseGame)
            {
                // Time.deltaTime is in seconds, so multiplying by 1000 gives milliseconds: a 0.016
                // s frame adds 16.
                elapsedTimeInGame += Time.deltaTime * 1000;
            }
        }
    }
}
