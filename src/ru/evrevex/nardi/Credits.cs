/*
 * Shows the credits screen and returns to "init" when the back button or Escape is pressed.
 */
using ru.evrevex.logic;
using ru.evrevex.unity;
using UnityEngine;

// ReSharper disable CheckNamespace

namespace ru.evrevex.nardi
{
    public class Credits : NardiUnityLogicAdvanced
    {
        public override void OnEnter(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_create_credits");
        }
        /// <summary>
        /// Every press plays a sound and is logged. Only "btn_BackBtn" leaves the screen.
        /// </summary>
        public override void Btn(params object[] args)
        {
            ParentAdvanced.DoGlobalEvent(this, "on_btn_sound");
            Debug.Log(args[0]);
            switch ((string)args[0])
            {
                case "btn_BackBtn":
                    ParentAdvanced.SetActiveLogic("init");
                    break;
            }

        }

        /// <summary>
        /// "end_created_credits" is accepted and needs no action.
        /// </summary>
        public override void End(params object[] args)
        {
            switch ((string)args[0])
            {
                case "end_created_credits":
                    break;
            }
        }

        /// <summary>
        /// Escape returns to "init" directly, without the button sound.
        /// </summary>
        public override void OnUpdate(params object[] args)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ParentAdvanced.SetActiveLogic("init");
            }
        }
    }
}
