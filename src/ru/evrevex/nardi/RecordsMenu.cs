/*
 * Shows the records screen with the leaderboard and main-menu buttons enabled, and returns to the
 * main menu on that button. OnExit disables the buttons and hides the screen again.
 */
using UnityEngine;
using Newtonsoft.Json;
using ru.evrevex.logic;
using BestHTTP;

namespace ru.evrevex.nardi
{
    public class RecordsMenu : NardiUnityLogicAdvanced
    {
        public RecordsMenu()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_fade", 0.5f);
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", "LeaderboardBtn", "MainMenu");
            ParentAdvanced.DoGlobalEvent(this, "on_show_records", true);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            // Only the main-menu button is handled. Pressing the leaderboard button does nothing
            // in this class.
            switch ((string) args[0])
            {
                case "btn_MainMenu":
                    ParentAdvanced.SetActiveLogic("mainmenu");
                    break;
            }
        }

        public override void OnExit(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_disable");
            ParentAdvanced.DoGlobalEvent(this, "on_show_records", false);
        }

        /// <summary>
        /// No per-frame work is needed for this screen.
        /// </summary>
        public override void OnUpdate(params object[] args)
        {
        }
    }
}
