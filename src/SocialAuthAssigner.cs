/*
 * Connects the logic layer to a social sign-in and sharing view. Global events ask for one of four
 * sign-ins or one of two shares, each by passing a method name to the inherited Do; no event
 * arguments are passed on. Sign-in results coming back go to the active logic as "end_auth_ok",
 * "end_auth_fail" or "end_data_fail" with their arguments. Event names that match no case are
 * ignored.
 */
using ru.evrevex.logic;
using UnityEngine;

public class SocialAuthAssigner : AssignerBase, IAssigner
{
    public SocialAuthAssigner()
    {
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_auth_vk":
                Do("AuthenticateVK");
                break;
            case "on_auth_fb":
                Do("AuthenticateFB");
                break;
            case "on_auth_g+":
                Do("AuthenticateGPlus");
                break;
            case "on_auth_gc":
                Do("AuthenticateGameCenter");
                break;
            case "on_share_fb":
                Do("ShareFB");
                break;
            case "on_share_vk":
                Do("ShareVK");
                break;
        }
    }

    protected override void HandleOnResult(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "EventAuthed":
                SendActiveLogic("end_auth_ok", args.Args);
                break;
            case "EventAuthedFAILED":
                SendActiveLogic("end_auth_fail", args.Args);
                break;
            case "EventGetDataFAILED":
                SendActiveLogic("end_data_fail", args.Args);
                break;
        }
    }
}
