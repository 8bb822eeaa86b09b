/*
 * Drains text commands from the shared MainSettings.inCommands queue, one per frame from Update.
 * When a command's first pipe-separated field is 75 or DC, or when handling it throws, it raises
 * OnResult with EventInternetIsNotAvailable and false; other codes are ignored.
 */
using System;
using ru.evrevex.logic;
using UnityEngine;

public class QueueController : GameComponentBase, IGameComponent
{
    public override event DLogicEvent OnResult;

    public void ProcessCommands()
    {
        // Taking at most one command per frame spreads a backlog over several frames.
        if (MainSettings.inCommands.Count > 0)
        {
            string cmd = MainSettings.inCommands.Dequeue();
            this.ProcessCommand(cmd);
        }
    }

    private void ProcessCommand(string strMessage)
    {
        try
        {
            string[] data = strMessage.Split("|".ToCharArray());
            string code = data[0];
            switch (code)
            {
                case "75":
                case "DC":
                    OnResult(this, new LogicEventArgs("EventInternetIsNotAvailable", new object[]
                    {
                        false
                    }));
                    break;
                default:
                    break;
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            OnResult(this, new LogicEventArgs("EventInternetIsNotAvailable", new object[]
            {
                false
            }));
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
        this.ProcessCommands();
    }
}
