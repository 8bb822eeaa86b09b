using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NardiServer;
using ru.evrevex.nardi;
using UnityEngine;
using Xunit;

public class BackendTests
{
    [Fact]
    public void AGamesCountersReachTheBackendAndComeBackInANewInstall()
    {
        Servers.Start();
        // White has borne off fourteen chips and wins with the last one.
        TESTNardi.SetChips(Enumerable.Repeat(24, 14).Concat(new[] { 23 }).ToArray(), new int[0]);
        TESTNardi.FP = TESTNardi.FirstPlayer.White;
        TESTNardi.D1 = 2;
        TESTNardi.D2 = 1;
        TESTNardi.IsTEST = true;
        using Harness game = new Harness();
        RunUntil(game, () => Controller().IsInitedCloud);
        game.Player.Command("click btnOnePlayer");
        game.Player.Command("click RollBtn");
        game.Player.Command("tap 23");
        game.Player.Command("tap 24");
        game.Player.Command("wait 3");
        Assert.Equal("mainmenu", game.Player.State);

        string uuid = AfApi.UUID;
        int games = StatisticSP.Games, wins = StatisticSP.Wins, score = StatisticSP.Score;
        Dictionary<string, int> stored = Players.Get(uuid).Statistics;
        Assert.Equal(games, stored["game"]);
        Assert.Equal(wins, stored["win"]);
        Assert.Equal(score, stored["score"]);

        // A new data folder with the same uuid and no counters: its first init asks for them.
        using Harness again = new Harness(data =>
        {
            Prefs("\"uuid\":\"" + uuid + "\"")(data);
            StatisticSP.Games = StatisticSP.Wins = StatisticSP.Score = 0;
        });
        RunUntil(again, () => again.Shows("on_set_stat(" + games + ", " + wins + ","));
        Assert.Equal(games, StatisticSP.Games);
        Assert.Equal(score, StatisticSP.Score);
    }

    [Fact]
    public void TheRecordsTablesListTheBackendsPlayersInScoreOrder()
    {
        Servers.Start();
        // Only this test's players have a score (the store is shared by the tests in this process).
        Players.Locked(all => all.Count(p => p.Statistics.Remove("score")));
        string uuid = Guid.NewGuid().ToString();
        for (int i = 1; i <= 12; i++)
            Seed(Guid.NewGuid().ToString(), "p" + i, 10 * (13 - i));
        Seed(uuid, "me", 15);
        using Harness game = new Harness(Prefs("\"uuid\":\"" + uuid + "\",\"player_name\":\"me\""));
        game.Player.Command("click btnLeaders");
        game.Player.Command("click OnlineBtn");

        // The top ten, then the rows around the player that the top does not hold.
        string top = string.Join(" / ", Enumerable.Range(1, 10).Select(i => i + ". p" + i + " " + 10 * (13 - i)));
        Assert.True(game.Shows("Winners: " + top + Environment.NewLine));
        Assert.True(game.Shows("Records: 11. p11 20 / 12. me 15 / 13. p12 10" + Environment.NewLine));

        game.Player.Command("click ExitBtn");
        Assert.Equal("mainmenu", game.Player.State);
    }

    [Fact]
    public void WithNoServerTheRequestFailsAndTheMenuStillPlays()
    {
        string backend = MainSettings.Backend;
        // A port nothing listens on.
        MainSettings.Backend = "127.0.0.1:9";
        try
        {
            using Harness game = new Harness();
            List<string> results = new List<string>();
            UnityEngine.Object.FindObjectOfType<AfApi>().OnResult += (sender, args) => results.Add(args.EventName);
            RunUntil(game, () => results.Count > 0);
            Assert.Equal("response_jsonrpc_error", results[0]);
            Assert.False(Controller().IsInitedCloud);

            game.Player.Command("click btnOnePlayer");
            Assert.Equal("game", game.Player.State);
        }
        finally
        {
            MainSettings.Backend = backend;
        }
    }

    private static NardiController Controller()
    {
        return (NardiController)UnityEngine.Object.FindObjectOfType<GameMainLogic>().Controller;
    }

    /// <summary>
    /// Saved data holding those strings, at the game's current prefs version (else it is wiped).
    /// </summary>
    private static Action<string> Prefs(string strings)
    {
        return data =>
        {
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"version\":11},\"strings\":{" + strings + "}}");
        };
    }

    private static void Seed(string uuid, string name, int score)
    {
        NardiServer.Player player = Players.Get(uuid);
        player.Name = name;
        player.Statistics["score"] = score;
    }

    /// <summary>
    /// Runs frames until done, for at most ten seconds of real time: the menu sends its init once
    /// its address lookup, on another thread, has ended.
    /// </summary>
    private static void RunUntil(Harness game, Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < 10)
            game.Player.Run(0.1f);
        Assert.True(done());
    }
}
