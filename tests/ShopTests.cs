/*
 * Tests the shop's coin packs and boards, the restoring of purchases and the fast-buy offer,
 * against servers started in this process. Start waits for the backend's init, takes any daily
 * bonus and opens the shop. Store.Pay controls whether the store takes payment; each test that
 * turns it on turns it off again in finally, because the setting is global. Results are checked
 * both in the text output and in the server's player record.
 */
using System.IO;
using Billing;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The game started against the servers' stand-in, once the backend's init has answered (its
    /// daily bonus taken), with its shop open unless shop is false.
    /// </summary>
    private static Harness Start(System.Action<string> prepare = null, bool shop = true)
    {
        NardiServer.Servers.Start();
        Harness game = new Harness(prepare);
        // The menu sends init once a thread has looked up the host; its answer brings the balance.
        for (int i = 0; i < 250 && !game.Shows("on_balance_changed("); i++)
        {
            System.Threading.Thread.Sleep(20);
            game.Player.Run(0.1f);
        }
        // A day's first start shows the bonus before the menu; taking it returns to the main menu,
        // so btnShop can be clicked.
        if (game.Player.State == "dailybonus")
            game.Player.Command("click TakeBtn");
        if (shop)
            game.Player.Command("click btnShop");
        return game;
    }

    private static void OpenTables(Harness game)
    {
        game.Player.Command("click btnTwoPlayer");
        game.Player.Command("click btnOnLineMode");
        Assert.Equal("moneygames", game.Player.State);
    }

    [Fact]
    public void TheShopListsPacksBoardsAndBalanceAndReturnsWhereItWasOpened()
    {
        Harness game = Start();
        Assert.Equal("appshopready", game.Player.State);
        Assert.True(game.Shows("coins.1000: coins.1000: $0.99"));
        Assert.True(game.Shows("board.royalnut: Royal Nut: 500 coins"));
        Assert.True(game.Shows("Balance: " + NardiServer.Players.StartingBalance));

        game.Player.Command("key escape");
        Assert.Equal("mainmenu", game.Player.State);
        Assert.Null(GameObject.Find("ShopUI"));

        OpenTables(game);
        // From the tables, BuyCoinsBtn opens the shop, and BackBtn then returns to the tables and
        // not to the main menu.
        game.Player.Command("click BuyCoinsBtn");
        Assert.Equal("appshopready", game.Player.State);
        game.Player.Command("click BackBtn");
        Assert.Equal("moneygames", game.Player.State);
    }

    [Fact]
    public void AStorePurchaseIsUnpaidUnlessTheStorePaysThenItsReceiptCreditsThePack()
    {
        Harness game = Start();
        game.Player.Command("click coins.1000");
        // By default the store takes no payment, so nothing is credited and the shop stays open.
        Assert.True(game.Shows("ShopMessage: Not paid: the store took no payment"));
        Assert.Equal("appshopready", game.Player.State);

        Store.Pay(true);
        try
        {
            game.Player.Command("click coins.5000");
        }
        finally
        {
            Store.Pay(false);
        }
        Assert.True(game.Shows("ShopMessage: Coins added"));
        int balance = NardiServer.Players.Get(AfApi.UUID).Balance;
        // The server credits the pack once: StartingBalance + 5000.
        Assert.Equal(NardiServer.Players.StartingBalance + 5000, balance);
        Assert.True(game.Shows("Balance: " + balance));
    }

    [Fact]
    public void ABoardIsBoughtForCoinsAndChosenOrRefusedForAShortBalance()
    {
        Harness game = Start();
        game.Player.Command("click board.royalnut");
        Assert.True(game.Shows("ShopMessage: Royal Nut is yours"));
        Assert.True(game.Shows("board.royalnut: Royal Nut: chosen"));
        Assert.True(game.Shows("Balance: " + (NardiServer.Players.StartingBalance - 500)));
        // Buying a board spends 500 coins and also chooses it, and the choice is stored locally
        // under choosen_board.
        Assert.Equal("Royal Nut_b", PlayerPrefs.GetString("choosen_board", string.Empty));

        game.Player.Command("click board.overthetop");
        Assert.True(game.Shows("ShopMessage: Not enough coins: Over The Top costs 1000"));
        Assert.True(game.Shows("board.overthetop: Over The Top: 1000 coins"));
        // A refused purchase leaves the server balance at StartingBalance − 500.
        Assert.Equal(NardiServer.Players.StartingBalance - 500, NardiServer.Players.Get(AfApi.UUID).Balance);

        // The money tables play on the bought board once UseBoardBtn turns it on.
        game.Player.Command("key escape");
        OpenTables(game);
        game.Player.Command("click UseBoardBtn");
        Assert.True(game.Shows("UseBoardBtn: My board: On"));
    }

    [Fact]
    public void RestoreBringsBackTheBoardsAndPaidReceiptsOnANewDataFolderOfTheSameUuid()
    {
        Harness first = Start();
        string uuid = AfApi.UUID;
        first.Player.Command("click board.royalnut");
        Store.Pay(true);
        try
        {
            first.Player.Command("click coins.1000");
        }
        finally
        {
            Store.Pay(false);
        }
        int balance = NardiServer.Players.Get(uuid).Balance;

        Harness second = Start(data =>
        {
            Directory.CreateDirectory(data);
            // The new folder holds only the version and the same uuid, so the start looks like a
            // fresh install that the server already knows.
            File.WriteAllText(Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"version\":11},\"strings\":{\"uuid\":\"" + uuid + "\"}}");
        });
        // Until a restore is done, the bought board is shown for sale again.
        Assert.True(second.Shows("board.royalnut: Royal Nut: 500 coins"));
        second.Player.Command("click RestoreBtn");
        Assert.True(second.Shows("ShopMessage: Purchases restored: 1 boards"));
        Assert.True(second.Shows("board.royalnut: Royal Nut: owned"));
        // The store's receipts were credited once, when bought; a paying player sees no ads.
        Assert.Equal(balance, NardiServer.Players.Get(uuid).Balance);
        Assert.Equal(1, PlayerPrefs.GetInt("ads_disable"));
    }

    [Fact]
    public void AStakeTheBalanceCantPayOffersAFastBuyThatIsUnpaidAndBackReturnsToTheTables()
    {
        Harness game = Start(shop: false);
        NardiServer.Players.Get(AfApi.UUID).Balance = 10;
        OpenTables(game);
        game.Player.Command("click 25");
        Assert.Equal("appfastbuy", game.Player.State);
        // The offer names the stake, the balance and the pack to buy.
        Assert.True(game.Shows("Offer: The stake is 25 coins, your balance 10. Buy coins.1000 for $0.99?"));

        game.Player.Command("click BuyBtn");
        Assert.True(game.Shows("ShopMessage: Not paid: the store took no payment"));
        Assert.Equal("appfastbuy", game.Player.State);
        game.Player.Command("click BackBtn");
        Assert.Equal("moneygames", game.Player.State);
        // BackBtn from fast buy returns to the tables and removes FastBuyUI.
        Assert.Null(GameObject.Find("FastBuyUI"));
    }
}
