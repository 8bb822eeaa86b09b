using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, in a data folder of its own, and keeps what it printed.
/// </summary>
public class Harness
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Player Player;

    public Harness(Action<string> prepare = null)
    {
        Engine.Reset();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "nardi-test-" + Guid.NewGuid().ToString("N"));
        if (prepare != null)
            prepare(Engine.DataPath);
        Console.SetOut(Output);
        Player = new Player(Scene.Build(), Output);
        Player.Run(1f);
    }
}
