/*
 * Tests the multiplayer screen and the money tables against servers started in this process.
 * Online starts the servers and a harness and opens the two-player screen. Tests set the balance
 * on the server's record for AfApi.UUID before the tables open, so the balance shown and what a
 * table accepts follow from that value.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Online play through the network bridge and the Photon stand-in against the server stand-in,
/// started in this process.
/// </summary>
public class OnlineTests
{
    static Harness Online()
    {
        NardiServer.Servers.Start();
        Harness game = new Harness();
        game.Player.Command("click btnTwoPlayer");
        return game;
    }

    static Button Button(string name)
    {
        // Finds the button by GameObject name among Engine.Objects; First throws if no object has
        // that name.
        return Engine.Objects.First(o => o.name == name).GetComponent<Button>();
    }

    [Fact]
    public void MultiplayerShowsOnlineWhenTheServerAnswers()
    {
        Harness game = Online();
        Assert.Contains("on_set_online_status(True)", game.Output.ToString());
        Assert.True(Button("btnOnLineMode").interactable);
        Assert.Contains("end_get_count_players", game.Output.ToString());
    }

    [Fact]
    public void MultiplayerShowsOfflineWithNoServer()
    {
        string master = MainSettings.MasterServer;
        MainSettings.MasterServer = "127.0.0.1:4539";
        // The finally block restores the master server even when an assert fails, because
        // MainSettings is shared by later tests.
        try
        {
            Harness game = new Harness();
            game.Player.Command("click btnTwoPlayer");
            Assert.Contains("on_set_online_status(False)", game.Output.ToString());
            Assert.False(Button("btnOnLineMode").interactable);
        }
        finally
        {
            MainSettings.MasterServer = master;
        }
    }

    [Fact]
    public void MoneyTablesShowTheServersBalanceAndATablePaidForStartsTheSearch()
    {
        Harness game = Online();
        NardiServer.Player me = NardiServer.Players.Get(AfApi.UUID);
        // 60 coins pay the 25 table and leave 35.
        me.Balance = 60;
        game.Player.Command("click btnOnLineMode");
        Assert.Equal("moneygames", game.Player.State);
        Assert.Contains("Balance: 60", game.Output.ToString());
        Assert.Contains("25: Standart: 0 waiting", game.Output.ToString());
        Assert.Contains("50: Royal Nut: locked, level 3", game.Output.ToString());
        // The 50 table is locked by level, so its button stays disabled whatever the balance.
        Assert.False(Button("50").interactable);

        game.Player.Command("click 25");
        Assert.Equal("mp_start", game.Player.State);
        Assert.Contains("Balance: 35", game.Output.ToString());
    }

    [Fact]
    public void ATableTheBalanceCannotPayGoesToFastBuy()
    {
        Harness game = Online();
        NardiServer.Players.Get(AfApi.UUID).Balance = 10;
        game.Player.Command("click btnOnLineMode");
        game.Player.Command("click 25");
        // 10 coins cannot pay the 25 stake, so the click opens fast buy instead of starting the
        // search.
        Assert.Equal("appfastbuy", game.Player.State);
    }
}
