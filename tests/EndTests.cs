using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of an online match: the result, its roll statistics, the rematch, leaving and the
/// reconnect, against MatchTests' second player.
/// </summary>
public partial class MatchTests
{
    /// <summary>The game's turn: the first chip offered to the farthest point offered, until the turn goes over.</summary>
    void PlayMyTurn()
    {
        Roll();
        FinishMyTurn(opp.Got.Count(m => m.StartsWith("12|")));
    }

    /// <summary>Plays what is offered until the server has relayed one more turn than turns.</summary>
    void FinishMyTurn(int turns)
    {
        bool selected = false;
        Until(() =>
        {
            string board = game.Output.ToString().Split('\n').Last(l => l.Contains("Board:"));
            if (game.Player.State == "mp_turn" && board.Contains("| tap "))
            {
                string[] taps = board.Split(new[] { "| tap " }, StringSplitOptions.None).Last().Trim().Split(' ');
                UnityEngine.Object.FindObjectOfType<BoardView>().Tap(int.Parse(selected ? taps.Last() : taps[0]));
                selected = !selected;
            }
            return opp.Got.Count(m => m.StartsWith("12|")) > turns;
        });
    }

    /// <summary>The opponent, on its turn, bears off fifteen chips (the stand-in counts them, it checks no rules).</summary>
    void OpponentBearsOff()
    {
        PlayMyTurn();
        opp.Client.OpCustom("13|" + string.Concat(Enumerable.Repeat("0024", 15)));
        Until(() => game.Player.State == "mp_end" && opp.Last("20") != null);
        // The result's buttons come after the pause for the interstitial.
        game.Player.Command("wait 4");
    }

    [Fact]
    public void TheFifteenthChipBorneOffEndsTheMatchForBothAndPaysTheWinner()
    {
        Start();
        OpponentBearsOff();
        // The opponent's game over: it won (its index is the winner's), a mars, 45 of the bank of 50.
        string[] over = opp.Last("20").Split('|');
        Assert.Equal(over[2], over[3]);
        Assert.Equal(new[] { "50", "1", "45", "-25", "10" }, over.Skip(4).Take(5));
        Assert.Contains("Result: You lost!", game.Output.ToString());
        Assert.Contains("WinAmount: -25", game.Output.ToString());
        Until(() => game.Shows("Balance: Balance: 975"));
        Assert.Equal(975, NardiServer.Players.Get(AfApi.UUID).Balance);
        game.Player.Command("click MainMenu");
        Assert.Contains("on_server_disconnect(3)", game.Output.ToString());
        Assert.Equal("mainmenu", game.Player.State);
    }

    [Fact]
    public void RollStatShowsBothPlayersRollsAndCopyMeCopiesMine()
    {
        Start();
        OpponentBearsOff();
        game.Player.Command("click RollStat");
        Assert.Equal("mp_end_stat", game.Player.State);
        string[] rolls = opp.Last("20").Split('|')[9].Split(',');
        int me = 1 - int.Parse(opp.Last("20").Split('|')[2]);
        string mine = rolls[me].Split(':')[0];
        // The one turn the game played: the winning turn deals no new dice.
        Assert.Equal(2, mine.Length);
        Assert.Contains("Mine: " + mine[0] + "-" + mine[1], game.Output.ToString());
        game.Player.Command("click CopyMe");
        Assert.Equal(rolls[me], Engine.Clipboard);
        game.Player.Command("click Back");
        Assert.Equal("mp_end", game.Player.State);
    }

    [Fact]
    public void ARematchBothAcceptStartsANewMatchInTheSameRoom()
    {
        Start();
        OpponentBearsOff();
        opp.Client.OpCustom("10|1");
        Until(() => game.Shows("RematchLine: OFFERED REMATCH"));
        game.Player.Command("click Rematch");
        Until(() => game.Player.State == "mp_rematch" && game.Shows("on_btn_enable_only(Rdy)"));
        opp.Got.Clear();
        game.Player.Command("click Rdy");
        opp.Client.OpCustom("9");
        Until(() => opp.Last("11") != null && game.Player.State != "mp_rematch");
        Assert.Equal(2, game.Output.ToString().Split('\n').Count(l => l == "== mp_start_game"));
        // The winner's 10 xp are level 1.
        Assert.Equal("  OppLVLValue: 1", game.Output.ToString().Split('\n').Last(l => l.Contains("OppLVLValue")));
        Assert.Equal(975 - 25, NardiServer.Players.Get(AfApi.UUID).Balance);
    }

    [Fact]
    public void ARematchIsRefusedWhenABalanceIsShortOfTheStake()
    {
        Start();
        OpponentBearsOff();
        NardiServer.Players.Get(AfApi.UUID).Balance = 10;
        opp.Client.OpCustom("10|1");
        Until(() => opp.Last("10") != null);
        Assert.Equal("10|0", opp.Last("10"));
        Assert.False(game.Shows("OFFERED REMATCH"));
    }

    [Fact]
    public void LeavingThroughTheMenuLosesAndTheOpponentWins()
    {
        Start();
        game.Player.Command("click MenuOn");
        game.Player.Command("click MainMenu");
        Until(() => opp.Last("20") != null && opp.Last("5") != null);
        Assert.Contains("Result: You Left!", game.Output.ToString());
        string[] over = opp.Last("20").Split('|');
        Assert.Equal(over[2], over[3]);
        Assert.Equal("2", over[5]);
    }

    [Fact]
    public void ADroppedConnectionRejoinsAndGetsTheTurnMadeMeanwhile()
    {
        Start();
        PlayMyTurn();
        // The network switch is the whole process's, so the opponent's client is left alone while it is off.
        game.Player.Command("net off");
        Assert.Equal("dc", game.Player.State);
        Assert.Contains("Attempting to reconnect", game.Output.ToString());
        opp.Client.OpCustom("13|0005");
        System.Threading.Thread.Sleep(500);
        game.Player.Command("net on");
        Until(() => game.Output.ToString().Contains("black 12:14 17:1") && opp.Last("17") != null && opp.Last("17").StartsWith("17|1"));
        Roll();
        Assert.Contains("on_room_join(242|", game.Output.ToString());
        Assert.Contains("on_room_reconnect(4|", game.Output.ToString());
        // The opponent was told of the drop and of the return.
        Assert.Equal(new[] { "17|0", "17|1" }, opp.Got.Where(m => m.StartsWith("17|")).Select(m => m.Substring(0, 4)));
    }

    [Fact]
    public void AReconnectAfterTheReconnectTimeEndsInTheTimeoutResult()
    {
        NardiServer.GameServer.ReconnectSeconds = 1;
        try
        {
            Start();
            game.Player.Command("net off");
            System.Threading.Thread.Sleep(1500);
            game.Player.Command("net on");
            Until(() => game.Player.State == "mp_end" && opp.Last("20") != null);
            Assert.Contains("Reconnect attempt failed. / Your opponent was awarded a win", game.Output.ToString());
            Assert.Equal("2", opp.Last("20").Split('|')[5]);
        }
        finally
        {
            NardiServer.GameServer.ReconnectSeconds = 20;
        }
    }
}
