using System.Linq;
using Xunit;

[Collection("Nardi.Instance")]
public class GameTests
{
    /// <summary>
    /// Lays the position and the dice, and opens a game against the computer with white to move.
    /// </summary>
    private static Harness Play(int[] white, int[] black, int d1, int d2)
    {
        TESTNardi.SetChips(white, black);
        TESTNardi.FP = TESTNardi.FirstPlayer.White;
        TESTNardi.D1 = d1;
        TESTNardi.D2 = d2;
        TESTNardi.IsTEST = true;
        Harness game = new Harness();
        game.Player.Command("click btnOnePlayer");
        game.Player.Command("wait 3");
        return game;
    }

    [Fact]
    public void ARefusedTargetShowsTheHigherDieHintAndMovesNothing()
    {
        // A black chip on point 11 blocks both ways to use 6 and 5, so only the 6 may be played.
        try
        {
            Harness game = Play(new int[0], new[] { 11 }, 6, 5);
            game.Player.Command("tap 0");
            Assert.Contains("on_active_moves([0, 6])", game.Output.ToString());
            game.Player.Command("tap 5");
            Assert.Contains("Hint: Higher dice must be used", game.Output.ToString());
            Assert.DoesNotContain("on_mv_ch", game.Output.ToString());
        }
        finally
        {
            TESTNardi.IsTEST = false;
        }
    }

    [Fact]
    public void BearingOffTheLastChipWinsWithMarsAndCountsIt()
    {
        // White has borne off fourteen chips and has one on point 23; black is still on its head.
        int games = StatisticSP.Games, wins = StatisticSP.Wins, mars = StatisticSP.Mars;
        try
        {
            Harness game = Play(Enumerable.Repeat(24, 14).Concat(new[] { 23 }).ToArray(), new int[0], 2, 1);
            Assert.Contains("tap 23", game.Output.ToString());
            game.Player.Command("tap 23");
            Assert.Contains("on_active_moves([23, 24])", game.Output.ToString());
            game.Player.Command("tap 24");
            game.Player.Command("wait 3");

            Assert.Contains("Info: White won! / Mars!", game.Output.ToString());
            Assert.Equal("mainmenu", game.Player.State);
            Assert.Equal(games + 1, StatisticSP.Games);
            Assert.Equal(wins + 1, StatisticSP.Wins);
            Assert.Equal(mars + 1, StatisticSP.Mars);
        }
        finally
        {
            TESTNardi.IsTEST = false;
        }
    }
}
