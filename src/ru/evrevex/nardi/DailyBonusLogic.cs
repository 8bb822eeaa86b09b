using UnityEngine;

namespace ru.evrevex.nardi
{
    /// <summary>
    /// The daily bonus the backend credited on the day's first init (args: its level, the count of
    /// consecutive days): the view shows the level and the balance that includes it. Taking it
    /// (TakeBtn or Escape) returns to the main menu.
    /// </summary>
    public class DailyBonusLogic : NardiUnityLogicAdvanced
    {
        public DailyBonusLogic()
        {
        }

        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_show_dailybonus", (int)args[0], Controller.Balance);
        }

        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            switch ((string)args[0])
            {
                case "btn_TakeBtn":
                    ParentAdvanced.DoGlobalEvent(this, "on_hide_dailybonus");
                    ParentAdvanced.SetActiveLogic("init");
                    break;
            }
        }

        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                Btn("btn_TakeBtn");
        }
    }
}
