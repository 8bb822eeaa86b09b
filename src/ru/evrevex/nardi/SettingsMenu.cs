using ru.evrevex.logic;
using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// The options of the main menu. The toggles are the menu view's own; this state opens the
    /// overall dice statistics and the account, and Back or Escape return to the main menu.
    /// </summary>
    public class SettingsMenu : NardiUnityLogicAdvanced
    {
        public SettingsMenu()
        {
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_DiceStatBtn":
                    ParentAdvanced.SetActiveLogic("dicestatoverall");
                    break;
                case "btn_AccountBtn":
                    ParentAdvanced.SetActiveLogic("registration");
                    break;
                case "btn_MainMenu":
                    ParentAdvanced.SetActiveLogic("mainmenu");
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                Btn("btn_MainMenu");
        }
    }
}
