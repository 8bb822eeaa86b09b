/*
 * Drives whole single-player and hotseat games through the Harness and checks the text output and
 * the scene. Harness.Game lays the white and black chips and the two dice, and every test disposes
 * it with using. The save tests keep the playerprefs.json path from the first harness and copy
 * that file into a fresh folder for a second start. The collection is shared with the rules tests,
 * so xUnit never runs them in parallel on the one Nardi.Instance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Nardi.Instance")]
public class InGameTests
{
    [Fact]
    public void HotseatPlaysBothColoursFromTheSameInput()
    {
        using Harness game = Harness.Game(new int[0], new int[0], 3, 2, hotseat: true);
        // Moving the head chip from 0 to 5 uses both dice (3 + 2), so the turn passes and the same
        // input then selects black's head at 12.
        game.Player.Command("tap 0");
        game.Player.Command("tap 5");
        Assert.True(game.Shows("on_active_player([12])"));
        game.Player.Command("tap 12");
        game.Player.Command("tap 17");
        Assert.True(game.Shows("Board: white 0:14 5:1 | black 12:14 17:1"));
        Assert.False(game.Shows("end_end_turn"));
    }

    [Fact]
    public void TheHotseatPauseMenuResumesAndLeavesWithASave()
    {
        using Harness game = Harness.Game(new int[0], new int[0], 3, 2, hotseat: true);
        game.Player.Command("click MenuOn");
        game.Player.Command("click Resume");
        Assert.Null(GameObject.Find("MenuUI"));
        game.Player.Command("click MenuOn");
        game.Player.Command("click MainMenu");
        Assert.Equal("mainmenu", game.Player.State);
        // Leaving a hotseat game saves it under savegameobj_hs_true, so a non-empty string proves
        // the save was written.
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString("savegameobj_hs_true", string.Empty));
    }

    [Fact]
    public void UndoTakesBackTheMoveAndGivesTheDieBack()
    {
        using Harness game = Harness.Game(new int[0], new int[0], 5, 3);
        // Undo with no move made changes nothing, so no on_mv_ch is written.
        game.Player.Command("click Undo");
        Assert.False(game.Shows("on_mv_ch"));

        game.Player.Command("tap 0");
        game.Player.Command("tap 5");
        game.Player.Command("click Undo");
        // The last Board line must show both heads full again and end with tap 0, the head still
        // selected.
        Assert.EndsWith("white 0:15 | black 12:15 | tap 0", game.Output.ToString().Split('\n').Last(line => line.Contains("Board:")).Trim());
        game.Player.Command("tap 0");
        // Selecting the head again lists 0, 3, 5 and 8 a second time; 8 is 5 + 3, so the undo gave
        // back the spent 5.
        Assert.Equal(2, game.Output.ToString().Split("on_active_moves([0, 3, 5, 8])").Length - 1);
    }

    [Fact]
    public void TheComputerDropsADoubleInALostRaceAndLosesOnePoint()
    {
        int score = StatisticSP.Score, mars = StatisticSP.Mars;
        using Harness game = Harness.Game(Enumerable.Repeat(24, 14).Concat(new[] { 23 }).ToArray(), new int[0], 2, 1, roll: false);
        Assert.True(game.Shows("on_show_roll_btn(0)"));
        game.Player.Command("click DoubleBet");
        Assert.True(game.Shows("Question: Do you really want to offer double?"));
        game.Player.Command("click YesDouble");
        game.Player.Command("wait 3");

        Assert.True(game.Shows("Info: White won!"));
        Assert.False(game.Shows("Mars!"));
        // Score grows by one and Mars stays unchanged, so the dropped double is counted as a
        // single point and not as a mars.
        Assert.Equal(score + 1, StatisticSP.Score);
        Assert.Equal(mars, StatisticSP.Mars);
        Assert.Equal("mainmenu", game.Player.State);
    }

    [Fact]
    public void RefusingTheComputersBeaverLosesThePlayerOnePoint()
    {
        using Harness game = Harness.Game(new int[0], Enumerable.Repeat(8, 15).ToArray(), 2, 1, roll: false);
        int wins = StatisticSP.Wins, score = StatisticSP.Score;
        game.Player.Command("click DoubleBet");
        game.Player.Command("click YesDouble");
        // The computer's beaver raises the offered 2 to 4.
        Assert.True(game.Shows("on_double_message_show(4)"));
        game.Player.Command("click RejectDouble");
        game.Player.Command("wait 3");

        Assert.True(game.Shows("Info: Black won!"));
        Assert.Equal(wins, StatisticSP.Wins);
        // Math.Max keeps the expected score at zero when it started at zero.
        Assert.Equal(Math.Max(score - 1, 0), StatisticSP.Score);
    }

    [Fact]
    public void LeavingThroughTheMenuSavesAndTheNextStartResumesUntilRestart()
    {
        string saved;
        using (Harness game = Harness.Game(new int[0], new int[0], 5, 3))
        {
            game.Player.Command("tap 0");
            game.Player.Command("tap 5");
            game.Player.Command("click MenuOn");
            game.Player.Command("click MainMenu");
            Assert.Equal("mainmenu", game.Player.State);
            Assert.NotEqual(string.Empty, PlayerPrefs.GetString("savegameobj_hs_false", string.Empty));
            // Only the path is kept; the file is copied for the next start after this harness is
            // disposed.
            saved = Path.Combine(Engine.DataPath, "playerprefs.json");
        }

        // The program starts again on the saved data.
        Harness again = new Harness(data =>
        {
            Directory.CreateDirectory(data);
            File.Copy(saved, Path.Combine(data, "playerprefs.json"));
        });
        again.Player.Command("click btnOnePlayer");
        // The saved dice 5 and 3 come back, and the board already shows the move from 0 to 5.
        Assert.True(again.Shows("on_dice_restored(5, 3, 0)"));
        Assert.True(again.Shows("Board: white 0:14 5:1 | black 12:15 | tap 5"));

        again.Player.Command("click MenuOn");
        // The output length is noted so that the next assert reads only what Restart wrote.
        int shown = again.Output.ToString().Length;
        again.Player.Command("click Restart");
        // Restart clears the save, so a later start would not resume.
        Assert.Equal(string.Empty, PlayerPrefs.GetString("savegameobj_hs_false", string.Empty));
        Assert.Contains("Board: white 0:15 | black 12:15", again.Output.ToString().Substring(shown));
    }

    [Fact]
    public void AGameLeftOnTheComputersTurnResumesWithItsMoveOrItsDouble()
    {
        using (Harness again = ResumeLeftOnTheComputersTurn(new int[0], 8))
            Assert.True(again.Shows("on_show_roll_btn(0)"));

        // Far ahead, the computer offers a double that stays open for an answer.
        using (Harness again = ResumeLeftOnTheComputersTurn(Enumerable.Repeat(8, 15).ToArray(), 5))
        {
            Assert.NotNull(GameObject.Find("OfferUI"));
            again.Player.Command("click AcceptDouble");
            // Accepting the computer's double sets the bet multiplier to 2.
            Assert.True(again.Shows("BetMulti: 2"));
        }
    }

    /// <summary>
    /// White moves a chip from the head to the point given, leaves through the main-menu button
    /// while the computer's chips move, and the program starts again on that save.
    /// </summary>
    private static Harness ResumeLeftOnTheComputersTurn(int[] black, int to)
    {
        string saved;
        using (Harness game = Harness.Game(new int[0], black, 5, 3))
        {
            game.Player.Command("tap 0");
            // The head chip is moved to the given point. Then frames run in 0.02 s steps, at most
            // 500 of them, until Player=1 appears, which is the computer's turn.
            UnityEngine.Object.FindObjectOfType<BoardView>().Tap(to);
            for (int i = 0; i < 500 && !game.Shows("Player=1"); i++)
                game.Player.Run(0.02f);
            // btn_MainMenu is called on the controller while the computer's chips are still
            // moving.
            UnityEngine.Object.FindObjectOfType<GameMainLogic>().Controller.Do("btn_MainMenu", new object[0]);
            saved = Path.Combine(Engine.DataPath, "playerprefs.json");
        }
        Harness again = new Harness(data =>
        {
            Directory.CreateDirectory(data);
            File.Copy(saved, Path.Combine(data, "playerprefs.json"));
        });
        // The caller gets the resumed single-player game and must dispose it.
        again.Player.Command("click btnOnePlayer");
        return again;
    }

    [Fact]
    public void TheStatisticsButtonShowsThisGamesRollsForEachSide()
    {
        using Harness game = Harness.Game(new int[0], new int[0], 5, 3);
        game.Player.Command("click StatBtn");
        Assert.True(game.Shows("on_disp_show_player("));
        Assert.True(game.Shows("6:6: "));
        game.Player.Command("click AI");
        // Clicking AI shows the other side's table, so on_disp_show_player appears twice.
        Assert.Equal(2, game.Output.ToString().Split("on_disp_show_player(").Length - 1);
        game.Player.Command("click CloseStat");
        Assert.True(game.Shows("on_disp_hide()"));
        Assert.Equal("game", game.Player.State);
    }

    [Fact]
    public void ThePauseMenuOpensWithMenuOnOrEscapeAndResumeClosesIt()
    {
        using Harness game = Harness.Game(new int[0], new int[0], 5, 3);
        game.Player.Command("click MenuOn");
        Assert.NotNull(GameObject.Find("MenuUI"));
        game.Player.Command("click Resume");
        Assert.Null(GameObject.Find("MenuUI"));
        // Escape opens the menu just as MenuOn did.
        game.Player.Command("key escape");
        Assert.NotNull(GameObject.Find("MenuUI"));
    }
}
