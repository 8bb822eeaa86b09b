using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, in a data folder of its own, and keeps what it printed.
/// </summary>
public class Harness : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Player Player;

    public Harness(Action<string> prepare = null)
    {
        Engine.Reset();
        Engine.DataPath = Path.Combine(Path.GetTempPath(), "nardi-test-" + Guid.NewGuid().ToString("N"));
        // No daily bonus from the servers' stand-in unless prepare sets its amounts.
        NardiServer.Backend.DailyBonus = new int[0];
        if (prepare != null)
            prepare(Engine.DataPath);
        Console.SetOut(Output);
        Player = new Player(Scene.Build(), Output);
        Player.Run(1f);
    }

    /// <summary>
    /// Lays the position and the dice (TESTNardi; the first roll lets white move first), opens a
    /// game against the computer (rolling white's first dice unless roll is false), or a hotseat
    /// game.
    /// </summary>
    public static Harness Game(int[] white, int[] black, int d1, int d2, bool hotseat = false, bool roll = true)
    {
        TESTNardi.SetChips(white, black);
        TESTNardi.FP = TESTNardi.FirstPlayer.White;
        TESTNardi.D1 = d1;
        TESTNardi.D2 = d2;
        TESTNardi.IsTEST = true;
        Harness game = new Harness();
        if (hotseat)
        {
            game.Player.Command("click btnTwoPlayer");
            game.Player.Command("click btnHotSeatMode");
        }
        else
        {
            game.Player.Command("click btnOnePlayer");
            if (roll)
                game.Player.Command("click RollBtn");
        }
        return game;
    }

    public bool Shows(string text)
    {
        return Output.ToString().Contains(text);
    }

    public void Dispose()
    {
        TESTNardi.IsTEST = false;
    }
}
