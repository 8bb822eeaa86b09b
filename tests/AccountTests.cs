using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The account panel against the servers' stand-in, with NARDI_SOCIAL_USER naming the player the
/// sign-in stand-ins sign in.
/// </summary>
public class AccountTests
{
    /// <summary>
    /// Starts the game (a new start: no profile in memory), in the data folder left by an earlier
    /// start when one is given, and opens Settings, then Account.
    /// </summary>
    private static Harness Account(string user, string earlier = null)
    {
        NardiServer.Servers.Start();
        Environment.SetEnvironmentVariable("NARDI_SOCIAL_USER", user);
        Harness game = new Harness(data =>
        {
            StaticHelpers.User = new UserData();
            Directory.CreateDirectory(data);
            if (earlier != null)
                foreach (string file in Directory.GetFiles(earlier))
                    File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
        });
        game.Player.Command("click btnOptions");
        game.Player.Command("click btnAccount");
        return game;
    }

    /// <summary>Runs frames until the condition holds (the backend answers in real time), at most 10 seconds.</summary>
    private static void Until(Harness game, Func<bool> condition)
    {
        for (int i = 0; i < 200 && !condition(); i++)
        {
            Thread.Sleep(50);
            game.Player.Run(0.1f);
        }
        Assert.True(condition());
    }

    /// <summary>The backend's player for this start's uuid.</summary>
    private static NardiServer.Player Bound()
    {
        return NardiServer.Players.Get(PlayerPrefs.GetString("uuid", string.Empty));
    }

    [Fact]
    public void VkSignInBindsTheProfileOnTheBackendAndReturnsToSettings()
    {
        Harness game = Account("Ann Smith");
        game.Player.Command("click VKontakteBtn");
        Until(game, () => game.Player.State == "settingsmenu");

        Assert.Contains("AccountName: Ann Smith", game.Output.ToString());
        NardiServer.Player player = Bound();
        Assert.Equal("Ann Smith", player.Name);
        Assert.Equal((int)AuthType.VK, player.AccountType);
        Assert.Equal(PlayerPrefs.GetString("player_id", string.Empty), player.AccountId);
        Assert.NotEmpty(player.AccountId);
    }

    [Fact]
    public void FacebookSignInSavesThePictureAsMyAvatar()
    {
        Harness game = Account("Ann Smith");
        game.Player.Command("click FacebookBtn");
        string saved = Path.Combine(Engine.DataPath, "myava.jpg");
        Until(game, () => File.Exists(saved));

        // The server's blank PNG, in my slot only: the opponent's avatar is not set.
        Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(saved), 1, 3));
        Assert.DoesNotContain("on_set_avatar", game.Output.ToString());
        Assert.EndsWith("/avatar/" + PlayerPrefs.GetString("player_id", string.Empty) + ".png", Bound().AvatarUrl);

        Account("Ann Smith", Engine.DataPath);
        Assert.NotSame(StaticHelpers.DefaultAvatar, StaticHelpers.MyAvatar);
    }

    [Fact]
    public void RenameAfterPlayGamesSignInIsSentAndKeptAtTheNextStart()
    {
        Harness game = Account("Ann Smith");
        game.Player.Command("click GooglePlusBtn");
        Until(game, () => game.Player.State == "settingsmenu");
        game.Player.Command("click btnAccount");
        game.Player.Command("click RenameBtn");
        game.Player.Command("type New Name");
        Assert.Contains("AccountName: New Name", game.Output.ToString());
        Until(game, () => Bound().Name == "New Name");

        Harness again = Account(string.Empty, Engine.DataPath);
        Assert.EndsWith("AccountName: New Name", again.Output.ToString().Split('\n').Last(line => line.Contains("AccountName")).Trim());
        Assert.Equal("New Name", Bound().Name);
    }

    [Fact]
    public void WithoutASocialUserSignInFailsAndRenameAsksToSignInFirst()
    {
        Harness game = Account(string.Empty);
        game.Player.Command("click RenameBtn");
        Assert.Contains("FailText: *Сперва", game.Output.ToString());
        Assert.Null(GameObject.Find("NameField"));

        foreach (string network in new[] { "VKontakteBtn", "FacebookBtn", "GooglePlusBtn" })
        {
            game.Player.Command("click " + network);
            Assert.EndsWith("FailText: Something wrong. Please try again later", game.Output.ToString().Trim());
            Assert.Equal("registration", game.Player.State);
            Assert.True(GameObject.Find(network).GetComponent<Button>().interactable);
        }
    }
}
