/*
 * Bluetooth multiplayer menu state. On entry it selects the "bt" protocol, enables Join, Create
 * and MainMenu, and shows the Bluetooth panel, which OnExit hides again. Create marks the session
 * as Bluetooth and moves to "bt_start" at once. Join only asks for a connection:
 * "end_network_connected" then moves to "bt_start", and "end_bt_connect_failed" goes back to
 * "pvpmenu". The flag passed to "bt_start" is true for Create and false for a joined connection.
 */
using ru.evrevex.logic;
using UnityEngine;

namespace ru.evrevex.nardi
{
    public class BTMenu : NardiUnityLogicAdvanced
    {
        public override void OnEnter(params object[] args)
        {
            // Sets the network protocol the following states use for this session.
            StaticHelpers.NetworkProtocol = "bt";
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "BTJoin", "MainMenu", "BTCreate");
            ParentAdvanced.DoGlobalEvent(this, "on_show_bt", true);
        }

        public override void Btn(params object[] args)
        {          
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound"); 
            switch ((string)args[0])
            {
                case "btn_BTJoin":
                    StaticHelpers.IsBT = true;
                    ParentAdvanced.DoGlobalEvent(this, "on_bt_connect");
                    break;
                case "btn_BTCreate":
                    StaticHelpers.IsBT = true;
                    ParentAdvanced.SetActiveLogic("bt_start", true);
                    break;
                case "btn_MainMenu":
                    ParentAdvanced.SetActiveLogic("pvpmenu");
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_show_bt", false);
        }

        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_network_connected":
                    StaticHelpers.IsBT = true;
                    ParentAdvanced.SetActiveLogic("bt_start", false);
                    break;
                case "end_bt_connect_failed":
                    ParentAdvanced.SetActiveLogic("pvpmenu");
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            // Escape acts like the MainMenu button, with its sound, and returns to "pvpmenu".
            if (Input.GetKeyDown(KeyCode.Escape))
                this.Btn("btn_MainMenu");
        }
    }
}
