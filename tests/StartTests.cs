/*
 * Starts the game on a data folder with saved prefs where side is 1, checks that the main menu
 * shows Black as the colour, and checks that escape in the menu quits.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartOpensTheMainMenuWithTheStoredSettings()
    {
        // what an earlier run saved
        Harness game = new Harness(data =>
        {
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"version\":11,\"side\":1},\"strings\":{}}");
        });

        Assert.Equal("mainmenu", game.Player.State);
        string shown = game.Output.ToString();
        Assert.Contains("on_create_main_menu()", shown);
        Assert.Contains("on_set_stat(", shown);
        Assert.Contains("btnOnePlayer: Single player", shown);
        Assert.Contains("btnColorOpt: Black", shown);

        game.Player.Command("key escape");
        Assert.True(game.Player.Quit);
    }
}
