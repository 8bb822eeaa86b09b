/*
 * Connects the logic layer to an in-app purchase view. Global events for initialising, buying and
 * restoring are passed to the inherited Do as method names; "on_buy_item" and "on_fastbuy_item"
 * both lead to "BuyItem". Purchase and restore results come back to the active logic as "end_*"
 * commands, carrying their arguments except for a failed restore. Event names that match no case
 * are ignored.
 */
using ru.evrevex.logic;
using UnityEngine;

public class UnibillAssigner : AssignerBase, IAssigner
{
    public UnibillAssigner()
    {
    }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "on_init_unibill":
                Do("Init", args.Args);
                break;
            case "on_buy_item":
            case "on_fastbuy_item":
                Do("BuyItem", args.Args);
                break;
            case "on_restore_items":
                Do("RestoreItems");
                break;
        }
    }

    protected override void HandleOnResult(object sender, LogicEventArgs args)
    {
        switch (args.EventName)
        {
            case "EventOnPurchased":
                SendActiveLogic("end_purchased_item", args.Args);
                break;
            case "EventOnPurchaseFailed":
                SendActiveLogic("end_purchase_failed", args.Args);
                break;
            case "EventOnPurchaseCancelled":
                SendActiveLogic("end_purchase_cancelled", args.Args);
                break;
            case "EventOnTransactionsRestoredOk":
                SendActiveLogic("end_restored_items_ok", args.Args);
                break;
            case "EventOnTransactionsRestoredFail":
                SendActiveLogic("end_restored_items_fail");
                break;
        }
    }
}
