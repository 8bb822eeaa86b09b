/*
 * Checks the daily bonus and the rewarded-video coins against servers started in this process. The
 * first test takes the bonus, then moves the same data folder into a second start, so the install
 * keeps its uuid and that day's bonus must not come again. The second test plays the free-coins
 * video at the money tables and waits for the shown balance to grow. Both poll with Until, because
 * the server answers on other threads.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class BonusTests
{
    [Fact]
    public void TheDaysFirstStartShowsTheDailyBonusTheSecondShowsNone()
    {
        NardiServer.Servers.Start();
        int[] amounts = { 100, 200 };
        Harness first = new Harness(path => NardiServer.Backend.DailyBonus = amounts);
        Until(first, () => first.Player.State == "dailybonus");
        // The day-1 bonus is the first entry of amounts, so with { 100, 200 } the expected balance
        // is StartingBalance + 100.
        int balance = NardiServer.Players.StartingBalance + amounts[0];
        Assert.True(first.Shows("DailyBonusMessage: Daily bonus, day 1 in a row! Your balance: " + balance));
        first.Player.Command("click TakeBtn");
        Assert.Equal("mainmenu", first.Player.State);
        Assert.Null(GameObject.Find("DailyBonusUI"));
        Assert.Equal(balance, PlayerPrefs.GetInt("game_balance", 0));

        // The same install (its uuid) started again the same day.
        string data = Engine.DataPath;
        Harness second = new Harness(path =>
        {
            // Moving the first run's folder into the new path carries its playerprefs, uuid
            // included, into the second start.
            Directory.Move(data, path);
            NardiServer.Backend.DailyBonus = amounts;
        });
        // The balance callback means the backend's init has answered, and only after that does a
        // missing bonus prove anything.
        Until(second, () => second.Shows("on_balance_changed(" + balance + ")"));
        // One more second of frames gives a late bonus callback time to show before it is ruled
        // out.
        second.Player.Run(1f);
        Assert.False(second.Shows("on_show_dailybonus"));
        Assert.Equal("mainmenu", second.Player.State);
    }

    [Fact]
    public void AVideoWatchedAtTheMoneyTablesRaisesTheBalanceTheyShow()
    {
        NardiServer.Servers.Start();
        Harness game = new Harness();
        game.Player.Command("click btnTwoPlayer");
        game.Player.Command("click btnOnLineMode");
        int balance = NardiServer.Players.Get(AfApi.UUID).Balance;
        Until(game, () => game.Shows("Balance: " + balance));
        Assert.True(game.Shows("on_set_freecoins_btn_state(True)"));

        game.Player.Command("click GetFreeCoins");
        Assert.True(game.Shows("ad network: a rewarded video played (V4VC zone)"));
        Until(game, () => game.Shows("Balance: " + (balance + NardiServer.VideoReward.Reward)));
        Assert.Equal("moneygames", game.Player.State);
    }

    /// <summary>
    /// Runs frames while the servers answer on their own threads.
    /// </summary>
    private static void Until(Harness game, Func<bool> done)
    {
        // At most 100 rounds, 50 ms apart, each advancing the game 0.1 s, which is about five
        // seconds of wall time; the final assert fails the test if the condition still does not
        // hold.
        for (int i = 0; i < 100 && !done(); i++)
        {
            Thread.Sleep(50);
            game.Player.Run(0.1f);
        }
        Assert.True(done());
    }
}
