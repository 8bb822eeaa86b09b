/*
 * Handles only the global event on_afapi_request, passing its arguments to the inherited Do; each
 * result is handed to the controller's Active object through its Do.
 */
using UnityEngine;
using ru.evrevex.utils;
using ru.evrevex.logic;

public class AfApiAssigner : AssignerBase, IAssigner
{
    public AfApiAssigner() : base() { }

    protected override void HandleOnGlobalEvent(object sender, LogicEventArgs args)
    {
        if (args.EventName == "on_afapi_request")
        {
            Do("Do", args.Args);
        }
    }

    protected override void HandleOnResult(object sender, LogicEventArgs args)
    {
        ((ILogicController)Controller).Active.Do(U.Insert<object>(args.Args, args.EventName, 0));
    }
}
