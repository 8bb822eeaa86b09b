using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// This match's dice statistics over a running online match: the player's rolls and the
    /// opponent's (Player / AI), then back to the state it was opened from. Turns that arrive
    /// meanwhile wait in the shared queues until that state runs again.
    /// </summary>
    public class Statistic : GamePlayBaseLogic
    {
        public override void OnEnter(params object[] args)
        {
            base.OnEnter(args);
            ActivateMoves(new int[0]);
            nardi.UnselectChip();
            ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispMPU, Dice.NumOfRollsMP);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_CloseStat":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_hide");
                    CallbackLogic();
                    break;
                case "btn_Player":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispMPU, Dice.NumOfRollsMP);
                    break;
                case "btn_AI":
                    ParentAdvanced.DoGlobalEvent(this, "on_disp_show_player", Dice.DispMPOpp, Dice.NumOfRollsMP);
                    break;
            }
        }

        /// <summary>Only Escape, which closes; queued turns are parsed by the state returned to.</summary>
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                Btn("btn_CloseStat");
        }

        protected override void EventEnd(params object[] args)
        {
        }
    }
}
