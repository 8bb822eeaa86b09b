using System.Linq;
using Xunit;

[Collection("Nardi.Instance")]
public class GameTests
{
    [Fact]
    public void ARefusedTargetShowsTheHigherDieHintAndMovesNothing()
    {
        // A black chip on point 11 blocks both ways to use 6 and 5, so only the 6 may be played.
        using Harness game = Harness.Game(new int[0], new[] { 11 }, 6, 5);
        game.Player.Command("tap 0");
        Assert.True(game.Shows("on_active_moves([0, 6])"));
        game.Player.Command("tap 5");
        Assert.True(game.Shows("Hint: Higher dice must be used"));
        Assert.False(game.Shows("on_mv_ch"));
    }

    [Fact]
    public void OnlyChipsThatCanMoveAreOffered()
    {
        // Once a chip has left the head on a roll that is not a double, the head has no move.
        using Harness game = Harness.Game(new int[0], new int[0], 5, 3);
        game.Player.Command("tap 0");
        game.Player.Command("tap 5");
        Assert.True(game.Shows("on_active_player([5])"));
        Assert.EndsWith("white 0:14 5:1 | black 12:15 | tap 5", game.Output.ToString().Split('\n').Last(line => line.Contains("Board:")).Trim());
    }

    [Fact]
    public void ChipsLaidOnOnePointStandOneAboveAnother()
    {
        using Harness game = Harness.Game(new[] { 5, 5, 5 }, new[] { 17, 17, 17 }, 6, 5);
        foreach (int point in new[] { 5, 17 })
            Assert.Equal(3, Nardi.Instance.Chips.Where(c => c.Pos == point).Select(c => c.view.transform.position.y).Distinct().Count());
    }

    [Fact]
    public void BearingOffTheLastChipWinsWithMarsAndCountsIt()
    {
        // White has borne off fourteen chips and has one on point 23; black is still on its head.
        int games = StatisticSP.Games, wins = StatisticSP.Wins, mars = StatisticSP.Mars;
        using Harness game = Harness.Game(Enumerable.Repeat(24, 14).Concat(new[] { 23 }).ToArray(), new int[0], 2, 1);
        game.Player.Command("tap 23");
        Assert.True(game.Shows("on_active_moves([23, 24])"));
        game.Player.Command("tap 24");
        game.Player.Command("wait 3");

        Assert.True(game.Shows("Info: White won! / Mars!"));
        Assert.Equal("mainmenu", game.Player.State);
        Assert.Equal(games + 1, StatisticSP.Games);
        Assert.Equal(wins + 1, StatisticSP.Wins);
        Assert.Equal(mars + 1, StatisticSP.Mars);
    }
}
