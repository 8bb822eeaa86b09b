/*
 * Runs the registration screen. It shows the screen on entry and turns the social-login buttons
 * into auth events. After a successful login it sends an init request to the backend and resends
 * it on a 5-second timer until a reply arrives or the retries run out. Button presses come in
 * through Btn, results of the events it raised (auth, rename, wait timers) come through End, and
 * backend replies come through Response, which passes the "init" reply on to ExecuteResponse. End
 * and ExecuteResponse share sentBindReq and bindRetry, and the init reply clears sentBindReq to
 * stop the resend loop.
 */
using ru.evrevex.logic;
using Newtonsoft.Json;

namespace ru.evrevex.nardi
{
    public class AppRegistrationInit : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Name of the logic to return to on close or after a good init reply. OnEnter sets it from
        /// its first argument or falls back to "settingsmenu".
        /// </summary>
        private string nameBlock = "settingsmenu";
        /// <summary>
        /// True while an init request is waiting for a reply. The init reply clears it, and so does
        /// running out of retries.
        /// </summary>
        private bool sentBindReq = false;

        /// <summary>
        /// Resends left in the end_late_bind loop. Each successful login resets it to 3.
        /// </summary>
        private int bindRetry = 3;

        public AppRegistrationInit()
        {
        }

        public override void OnEnter(params object[] args)
        {
            // When present, args[0] must be a string, or the cast throws.
            if (args.Length > 0)
                nameBlock = (string) args[0];
            else
                nameBlock = "settingsmenu";
            ParentAdvanced.DoGlobalEvent(this, "on_show_registration");
            // NardiController.UserName takes the name from the loaded user data or from the saved
            // "player_name" value, so it may be empty here.
            ParentAdvanced.DoGlobalEvent(this, "on_set_myname", Controller.UserName);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string) args[0])
            {
                case "btn_BackBtn":
                case "btn_CloseBtn":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "btn_RenameBtn":
                    // Renaming is offered only once a name exists. An empty name means no login
                    // has filled one in yet.
                    if (Controller.UserName.Length > 0)
                        ParentAdvanced.DoGlobalEvent(this, "on_select_inputfield");
                    else
                        ParentAdvanced.DoGlobalEvent(this, "on_show_fail", "*Сперва необходимо залогиниться какой-либо социвальной сетью!");
                    break;
                case "btn_FacebookBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_fb");
                    break;
                case "btn_GooglePlusBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_g+");
                    break;
                case "btn_TwitterBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_tw");
                    break;
                case "btn_VKontakteBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_auth_vk");
                    break;
            }
        }

        public override void End(params object[] args)
        {
            // End expects an object array in args[1]. The end_close and end_late_bind cases never
            // read param.
            object[] param = args[1] as object[];
            
            UnityEngine.Debug.Log("---------------- " +args[0]);

            switch ((string) args[0])
            {
                case "end_auth_ok":
                    // Expects param[0] to hold the user info JSON and param[1] the AuthType. The
                    // auth type is set first, because GetUserData and AuthToServer both read it.
                    Controller.AuthType = (AuthType)param[1];
                    StaticHelpers.GetUserData(Controller, Controller.AuthType,(string)param[0]);
                    ParentAdvanced.DoGlobalEvent(this, "on_set_myname", Controller.UserName);
                    // The AuthToServer dictionary is built after GetUserData, so the request
                    // carries the name, id and auth type as that call leaves them on the
                    // controller.
                    ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init",
                        Controller.AuthToServer, "POST");

                    // Starts the resend timer. After 5 seconds an end_late_bind End arrives and
                    // resends, unless the reply has cleared sentBindReq by then.
                    ParentAdvanced.DoGlobalEvent(this, "on_wait_pause", 5f, "end_late_bind");

                    sentBindReq = true;
                    bindRetry = 3;
                    ParentAdvanced.DoGlobalEvent(this, "on_enable_btns");
                    break;
                case "end_data_fail":
                case "end_auth_fail":
                    ParentAdvanced.DoGlobalEvent(this, "on_enable_btns");
                    ParentAdvanced.DoGlobalEvent(this, "on_show_fail", TextManager.GetString("Something wrong. Please try again later"));
                    break;
                case "end_rename":
                    // The name typed into the field becomes the player's name here and on the
                    // backend; an empty one changes nothing.
                    string name = ((string) param[0]).Trim();
                    if (name.Length > 0)
                    {
                        Controller.UserName = name;
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_username",
                            new SetUsernameRequest(name, Controller.AuthType == AuthType.GPGS).ToDictionary(), "GET");
                        ParentAdvanced.DoGlobalEvent(this, "on_set_myname", name);
                    }
                    break;
                case "end_close":
                    ParentAdvanced.SetActiveLogic(nameBlock);
                    break;
                case "end_late_bind":
                    // Trace: bindRetry starts at 3, so up to three resends follow the first
                    // request, each about 5 seconds apart. When the fourth timer fires with
                    // bindRetry at 0, the failure message shows and sentBindReq is cleared.
                    if (sentBindReq && bindRetry > 0)
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_afapi_request", "send_init",Controller.AuthToServer, "POST");

                        ParentAdvanced.DoGlobalEvent(this, "on_wait_pause",5f,"end_late_bind");

                        bindRetry--;
                    }
                    else
                        if (bindRetry <= 0)
                        {
                            ParentAdvanced.DoGlobalEvent(this, "on_show_fail", TextManager.GetString("Something wrong. Please try again later"));
                            sentBindReq = false;
                        }
                    break;
            }
        }

        #region AfApi

        public override void Response(params object[] args)
        {
            switch ((string) args[0])
            {
                case "response_jsonrpc":
                case "response_get_update_info":
                    var data = args[1] as string;
                    // Only the cmd field is read here, and DefaultValueHandling.Populate fills
                    // absent fields with defaults. The full text goes to ExecuteResponse for a
                    // typed parse.
                    var cmd = JsonConvert.DeserializeObject<CmdModel>(data,
                        new JsonSerializerSettings()
                        {
                            DefaultValueHandling = DefaultValueHandling.Populate
                        });
                    this.ExecuteResponse(data, cmd.cmd);
                    break;
                case "response_jsonrpc_error":
                case "response_jsonrpc_rpcerror":
                    // RPC errors are only logged. The resend timer keeps running, so a failed init
                    // still ends in a resend or the failure message.
                    UnityEngine.Debug.LogError("ALARMA " + args[1]);
                    break;
            }
        }

        private void ExecuteResponse(string data, string cmd)
        {
            switch (cmd)
            {
                case "init":

                    // Cleared before the status check, so any init reply, good or bad, stops the
                    // end_late_bind loop.
                    sentBindReq = false;
                    InitResponse res = Newtonsoft.Json.JsonConvert
                        .DeserializeObject<InitResponse>(data,
                            new Newtonsoft.Json.JsonSerializerSettings()
                            {
                                DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling.Populate
                            });

                    if (res != null && res.status == "OK")
                    {
                        // A name already set, whether chosen or taken from the social profile,
                        // wins over the one the server returns.
                        if (Controller.UserName.Length == 0) Controller.UserName = res.username;
                        
                        ParentAdvanced.SetActiveLogic(nameBlock);
                    }
                    else
                    {
                        ParentAdvanced.DoGlobalEvent(this, "on_show_fail", TextManager.GetString("Something wrong. Please try again later"));
                    }
                    break;
            }
        }

        #endregion


        public override void OnExit(params object[] args)
        {
            // Hiding the screen here covers every way of leaving it.
            ParentAdvanced.DoGlobalEvent(this, "on_hide_registration");
        }
    }
}
