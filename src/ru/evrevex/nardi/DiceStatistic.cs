/*
 * Shows the collected dice statistics and lets the player switch between the player's and the AI's
 * data. Entering shows the player's data, the buttons swap the data source, and closing or
 * pressing Escape hides the display and returns to "init".
 */
using ru.evrevex.logic;
using ru.evrevex.unity;
using UnityEngine;
#pragma warning disable 168

// ReSharper disable CheckNamespace

namespace ru.evrevex.nardi
{
    /// <summary> 
    /// ==================
    /// Отображает статистику половинок костей
    /// ==================
    /// </summary>
    public class DiceStatistic : NardiUnityLogicAdvanced
    {
        /// <summary>
        /// Only CloseStat is left enabled, and the player's data is shown first.
        /// </summary>
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_enable_only", new object[] { "CloseStat" });
            ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", new object[] { Dice.Disp, Dice.NumOfRolls });
        }
        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_CloseStat":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_hide");
                    ParentAdvanced.SetActiveLogic("init");
                    break;

                // Both views pass the same Dice.NumOfRolls. Only the distribution array differs:
                // Disp for the player, DispAI for the AI.
                case "btn_Player":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", new object[] { Dice.Disp, Dice.NumOfRolls });
                    break;
                case "btn_AI":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", new object[] { Dice.DispAI, Dice.NumOfRolls });
                    break;
            }
        }

        /// <summary>
        /// Escape goes through the close button, so the display is hidden before "init" is entered.
        /// </summary>
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Btn("btn_CloseStat");
            }
        }
    }
}
