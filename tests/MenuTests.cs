using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void RulesTurnToTheLastPageAndBackToTheMenu()
    {
        Harness game = new Harness();
        game.Player.Command("click btnRules");
        Assert.Equal("help", game.Player.State);
        Assert.Contains("Page: Page 1", game.Output.ToString());

        for (int i = 0; i < 5; i++)
            game.Player.Command("click FwdBtn");
        Assert.Contains("Page: Page 5", game.Output.ToString());
        Assert.DoesNotContain("Page 6", game.Output.ToString());

        for (int i = 0; i < 5; i++)
            game.Player.Command("click BackBtn");
        Assert.Contains("on_page_back(1)", game.Output.ToString());
        Assert.Equal("mainmenu", game.Player.State);
        Assert.Null(GameObject.Find("HelpUI"));
    }

    [Fact]
    public void SettingsTogglesAreSavedAndTheSideShowsInTheNextGame()
    {
        Harness game = new Harness();
        game.Player.Command("click btnOptions");
        Assert.Equal("settingsmenu", game.Player.State);
        foreach (string toggle in new[] { "btnSoundOpt", "btnHelpOpt", "btnRandomOrgOpt", "btnColorOpt" })
            game.Player.Command("click " + toggle);
        string[] shown = { "btnSoundOpt: Sound Off", "btnHelpOpt: Hints Off", "btnRandomOrgOpt: Fast move", "btnColorOpt: Black" };
        Assert.All(shown, text => Assert.Contains(text, game.Output.ToString()));
        Assert.Equal(1, PlayerPrefs.GetInt("side", 0));

        game.Player.Command("key escape");
        Assert.Equal("mainmenu", game.Player.State);
        game.Player.Command("click btnOnePlayer");
        game.Player.Command("wait 10");
        game.Player.Command("click RollBtn");
        // Playing black, the player's own rolls are shown on black's side.
        string beforeTurn = game.Output.ToString().Split("| tap")[0];
        Assert.EndsWith(", 1)", beforeTurn.Split('\n').Last(line => line.StartsWith("on_dice_rolled(")).Trim());

        // A second start with the same saved data shows the same settings.
        string saved = Path.Combine(Engine.DataPath, "playerprefs.json");
        Harness again = new Harness(data =>
        {
            Directory.CreateDirectory(data);
            File.Copy(saved, Path.Combine(data, "playerprefs.json"));
        });
        Assert.All(shown, text => Assert.Contains(text, again.Output.ToString()));
    }

    [Fact]
    public void AccountOpensFromSettingsAndClosesBackToThem()
    {
        Harness game = new Harness();
        game.Player.Command("click btnOptions");
        game.Player.Command("click btnAccount");
        Assert.Equal("registration", game.Player.State);
        Assert.NotNull(GameObject.Find("RegistrationUI"));

        game.Player.Command("click CloseBtn");
        Assert.Equal("settingsmenu", game.Player.State);
        Assert.Null(GameObject.Find("RegistrationUI"));
    }

    [Fact]
    public void AnalyticsShowsTheAllTimeRollsOfPlayerAndAI()
    {
        Harness game = new Harness();
        // Rolls of a game against the computer, one each side with the higher die first, counted
        // for all time.
        do Dice.Roll(false, 0); while (Dice.D1 <= Dice.D2);
        do Dice.Roll(false, 1); while (Dice.D1 <= Dice.D2);
        // Leaving the multiplayer menu disables every button; the table's own come back with it.
        game.Player.Command("click btnTwoPlayer");
        game.Player.Command("click btnBack");
        game.Player.Command("click btnOptions");
        game.Player.Command("click btnAnalyticOpt");
        Assert.Equal("dicestatoverall", game.Player.State);
        Assert.Contains(Cells(Dice.Disp), game.Output.ToString());

        int shown = game.Output.ToString().Length;
        game.Player.Command("click AI");
        Assert.Contains(Cells(Dice.DispAI), game.Output.ToString().Substring(shown));

        game.Player.Command("click CloseStat");
        Assert.Equal("mainmenu", game.Player.State);
    }

    [Fact]
    public void TheMenuSendsTheLocalStatisticsToTheirPanel()
    {
        Harness game = new Harness();
        StatisticSP.Games += 3;
        StatisticSP.Wins += 2;
        // Back from the rules the menu is built again and sends the statistics.
        game.Player.Command("click btnRules");
        game.Player.Command("click CloseBtn");
        Assert.Contains("gamesCount: " + StatisticSP.Games, game.Output.ToString());
        Assert.Contains("WinCount: " + StatisticSP.Wins, game.Output.ToString());
        Assert.Contains("LoseCount: " + (StatisticSP.Games - StatisticSP.Wins), game.Output.ToString());
    }

    /// <summary>
    /// The table's cells as the output shows them: one per pair of dice, lower die first, counting
    /// the rolls of both orders.
    /// </summary>
    private static string Cells(int[][] disp)
    {
        return string.Concat(from i in Enumerable.Range(0, 6)
                             from j in Enumerable.Range(i, 6 - i)
                             select "  " + (i + 1) + ":" + (j + 1) + ": " + (disp[i][j] + (i < j ? disp[j][i] : 0)) + Environment.NewLine);
    }
}
