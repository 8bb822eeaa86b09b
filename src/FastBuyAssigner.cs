/*
 * Connects the logic layer to a fast-buy view. Global events ask the view to show, hide or set the
 * free-coins button state, each by passing a method name and the event's arguments to the
 * inherited Do. Button results coming back go to the active logic as "btn_*" commands with their
 * arguments. Event names that match no case are ignored.
 */
using ru.evrevex.logic;
using UnityEngine;

public class FastBuyAssigner : AssignerBase, IAssigner
{
    public FastBuyAssigner()
    {
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_show_fastbuy":
                Do("Show", args.Args);
                break;
            case "on_hide_fastbuy":
                Do("Hide", args.Args);
                break;
            case "on_set_freecoins_btn_state":
                Do("SetFreeCoinsBtnState", args.Args);
                break;
        }
    }

    protected override void HandleOnResult(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "EventOnBuyBtnClick":
                SendActiveLogic("btn_BuyBtn", args.Args);
                break;
            case "EventOnFreeCoinsBtnClick":
                SendActiveLogic("btn_GetFreeCoins", args.Args);
                break;
            case "EventOnBackBtnClick":
                SendActiveLogic("btn_BackBtn", args.Args);
                break;
        }
    }
}
