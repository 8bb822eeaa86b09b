using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// An online match: the game in this process against a second player, a plain CustomServer.Client
/// of the server stand-in (started in this process too).
/// </summary>
public partial class MatchTests : IDisposable
{
    /// <summary>The second player: what the server sent it, as the game's client reports it.</summary>
    class Opponent
    {
        public readonly CustomServer.Client Client = new CustomServer.Client(Guid.NewGuid().ToString());
        public readonly List<string> Got = new List<string>();

        public Opponent()
        {
            Client.OnConnectStatusChanged += args => { };
            Client.OnDataReceived += args => Got.Add((string)args[0]);
        }

        public string Last(string code)
        {
            return Got.LastOrDefault(m => m.StartsWith(code + "|"));
        }
    }

    Harness game;
    Opponent opp = new Opponent();

    /// <summary>Runs the game's frames and the opponent's client until the condition holds.</summary>
    void Until(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.ElapsedMilliseconds < 10000, "timed out");
            opp.Client.Service();
            game.Player.Run(0.1f);
        }
    }

    /// <summary>
    /// The game enters the 25 table and the opponent selects it, switches to the game address and
    /// sits; both are ready unless told otherwise, and the match starts with the game to move
    /// (rolling unless told otherwise).
    /// </summary>
    void Start(bool ready = true, bool roll = true)
    {
        NardiServer.Servers.Start();
        game = new Harness();
        game.Player.Command("click btnTwoPlayer");
        game.Player.Command("click btnOnLineMode");
        game.Player.Command("click 25");
        opp.Client.Connect(MainSettings.GameServer, MainSettings.GAME);
        Until(() => opp.Got.Contains("2|1|0") || opp.Client.Status == "Connected");
        opp.Client.OpCustom("1|05|05|2|25");
        Until(() => opp.Last("1") != null);
        string[] select = opp.Last("1").Split('|');
        opp.Client.OpCustom((select[5] == "0" ? "2|" : "222|") + select[2] + "|-1");
        opp.Client.Connect(select[3], select[4]);
        Until(() => game.Shows("on_btn_enable_only(Rdy)"));
        if (!ready)
            return;
        game.Player.Command("click Rdy");
        opp.Client.OpCustom("9");
        Until(() => opp.Last("11") != null && game.Shows("on_dice_first_rolled"));
        // When the opponent has the first turn it passes it, so the game is to move.
        if (!MyTurnFirst)
            opp.Client.OpCustom("13|_");
        Until(() => game.Player.State == "mp_double_req" || game.Player.State == "mp_turn");
        if (roll)
            Roll();
    }

    /// <summary>At the start of the game's turn, the roll (offered while it holds the cube).</summary>
    void Roll()
    {
        Until(() => game.Player.State == "mp_double_req" || game.Player.State == "mp_turn");
        game.Player.Command("click RollBtn");
        Until(() => game.Player.State == "mp_turn");
    }

    /// <summary>Both players go, so no later test is paired with them.</summary>
    public void Dispose()
    {
        opp.Client.Disconnect();
        if (game != null)
            UnityEngine.Object.FindObjectOfType<NetworkComponent>().Close();
    }

    bool MyTurnFirst
    {
        get { string[] init = opp.Last("11").Split('|'); return init[4] != init[5]; }
    }

    [Fact]
    public void TwoPlayersAtOneTableArePairedAndStartOnTheChosenBoard()
    {
        Start();
        Assert.Contains("SearchOppName: Player", game.Output.ToString());
        Assert.Contains("OppReady: Ready", game.Output.ToString());
        Assert.Contains("on_create_game(True, Standart_b)", game.Output.ToString());
        Assert.Contains("BankAmount: 50", game.Output.ToString());
        // The first roll the server sent is the one the game shows.
        string[] init = opp.Last("11").Split('|');
        int[] pair = { init[2][0] - '0', init[2][1] - '0' };
        Assert.Contains("on_dice_first_rolled(" + (MyTurnFirst ? pair.Max() + ", " + pair.Min() : pair.Min() + ", " + pair.Max()) + ")", game.Output.ToString());
        Assert.Equal(NardiServer.Players.StartingBalance - 25, NardiServer.Players.Get(AfApi.UUID).Balance);
    }

    [Fact]
    public void LeavingTheSearchWhenReadyTellsTheOpponentAndReturnsToTheTables()
    {
        Start(ready: false);
        game.Player.Command("click Rdy");
        game.Player.Command("click MainMenuBtn");
        Assert.Contains("on_send_cmd(5)", game.Output.ToString());
        Until(() => game.Player.State == "moneygames");
        Assert.Contains("Leaving... / 1", game.Output.ToString());
        Assert.Equal("5|1|1|2", opp.Last("5"));
    }

    [Fact]
    public void TurnsGoOutAndTheOpponentsChipsMoveOnTheBoard()
    {
        Start();
        game.Player.Command("tap 0");
        string[] targets = game.Output.ToString().Split('\n').Last(l => l.Contains("| tap 0 ")).Split(new[] { "| tap 0 " }, StringSplitOptions.None)[1].Trim().Split(' ');
        game.Player.Command("tap " + targets[0]);
        game.Player.Command("click Undo");
        Assert.Contains("Board: white 0:15 | black 12:15 | tap 0", game.Output.ToString().Split('\n').Last(l => l.Contains("Board:")));
        int turns = opp.Got.Count(m => m.StartsWith("12|"));
        game.Player.Command("tap 0");
        game.Player.Command("tap " + targets.Last());
        // A double leaves moves to play.
        FinishMyTurn(turns);
        // The move is sent in the steps the rules split it into.
        Assert.Matches(@"on_end_turn\(13\|00(\d\d)*" + int.Parse(targets.Last()).ToString("D2"), game.Output.ToString());
        // The opponent's move from its head to its point 5 is 12 to 17 here.
        opp.Client.OpCustom("13|0005");
        Until(() => game.Output.ToString().Contains("black 12:14 17:1"));
        Roll();
        Assert.Contains("on_start_timer(40)", game.Output.ToString());
    }

    [Fact]
    public void TheGameFirstAtATableCreatesTheRoom()
    {
        Start(ready: false);
        Assert.Contains("on_room_connect(2|" + opp.Last("1").Split('|')[2] + "|0)", game.Output.ToString());
    }

    [Fact]
    public void ATurnTheOpponentPlaysWhileTheBoardIsMadeIsShownAfterTheFirstRoll()
    {
        // Matches start again until the opponent has the first turn.
        for (int tries = 0; game == null || MyTurnFirst; tries++)
        {
            Assert.True(tries < 20);
            if (game != null)
            {
                Dispose();
                opp = new Opponent();
            }
            Start(ready: false);
            game.Player.Command("click Rdy");
            opp.Client.OpCustom("9");
            Until(() => opp.Last("11") != null);
        }
        // Sent in the game's pause before its board is made (the server answers after relaying it).
        opp.Client.OpCustom("13|0005");
        for (Stopwatch clock = Stopwatch.StartNew(); opp.Last("13") == null && clock.ElapsedMilliseconds < 5000; )
            opp.Client.Service();
        Until(() => game.Output.ToString().Contains("black 12:14 17:1"));
        Assert.Contains("on_dice_first_rolled(", game.Output.ToString());
    }

    [Fact]
    public void AtItsTurnTheCubesHolderRollsOrOffersADouble()
    {
        Start(roll: false);
        Assert.True(game.Shows("on_show_roll_btn(0)"));
        game.Player.Command("click DoubleBet");
        Assert.True(game.Shows("Question: Do you really want to offer double?"));
        game.Player.Command("click YesDouble");
        Assert.Contains("on_offer_double(14)", game.Output.ToString());
        Assert.True(game.Shows("You have offered Double Bet"));
        // The opponent is asked with the game as the cube's owner and sender, and accepts.
        string me = (1 - int.Parse(opp.Last("11").Split('|')[5])).ToString();
        Until(() => opp.Last("14") != null);
        Assert.StartsWith("14|1|" + me + "|" + me + "|1|", opp.Last("14"));
        opp.Client.OpCustom("15|1|0");
        Until(() => game.Shows("on_double_set_multi(2, False)"));
        Until(() => game.Player.State == "mp_turn");
        Assert.Contains("on_dice_rolled(", game.Output.ToString().Split(new[] { "on_double_set_multi(2, False)" }, StringSplitOptions.None)[1]);
        Assert.Contains("BankAmount: 100", game.Output.ToString());
        Assert.Equal(NardiServer.Players.StartingBalance - 50, NardiServer.Players.Get(AfApi.UUID).Balance);
    }

    [Fact]
    public void ARefusedDoubleLosesTheMatchToTheOfferer()
    {
        Start();
        FinishMyTurn(opp.Got.Count(m => m.StartsWith("12|")));
        opp.Client.OpCustom("14");
        Until(() => game.Player.State == "mp_double_resp");
        game.Player.Command("click RejectDouble");
        Until(() => game.Player.State == "mp_end" && opp.Last("20") != null);
        Assert.Contains("on_response_double(15|0|0)", game.Output.ToString());
        Assert.Contains("You lost!", game.Output.ToString());
        // The opponent's game over: it won the bank of 50.
        string[] over = opp.Last("20").Split('|');
        Assert.Equal(over[2], over[3]);
        Assert.Equal("50", over[4]);
    }

    [Fact]
    public void TheOpponentsDoubleOfferShowsEachSidesOwnBalance()
    {
        Start();
        int me = 1 - int.Parse(opp.Last("11").Split('|')[5]);
        string[] cash = new string[2];
        cash[me] = "975";
        cash[1 - me] = "500";
        // The server's request from the opponent, the cube's owner: owner, sender, multiplier, my index, balances.
        UnityEngine.Object.FindObjectOfType<GameMainLogic>().Controller.Do("end_request_double", new object[] { true, new[] { (1 - me).ToString(), (1 - me).ToString(), "2", me.ToString(), string.Join(":", cash) } });
        game.Player.Run(1f);
        Assert.Equal("mp_double_resp", game.Player.State);
        Assert.Contains("on_set_mebalance(975)", game.Output.ToString());
        Assert.Contains("on_set_oppbalance(500)", game.Output.ToString());
    }

    [Fact]
    public void ChatLinesGoToTheOpponentAndComeBackWithTheUnreadMark()
    {
        Start();
        game.Player.Command("click MenuOn");
        game.Player.Command("click ChatBtn");
        Assert.Equal("chat", game.Player.State);
        game.Player.Command("type hello there");
        game.Player.Command("click SendBtn");
        Until(() => opp.Last("111") != null);
        Assert.Equal("111|1|0|1|hello there", opp.Last("111"));
        game.Player.Command("click CloseChat");
        Assert.NotEqual("chat", game.Player.State);
        opp.Client.OpCustom("111|hi");
        Until(() => game.Shows("]: hi, False)"));
        Assert.Contains("]: hi", StaticHelpers.ChatHistory.Last());
        Assert.True(Engine.Objects.First(o => o.name == "ChatNewMsgSign").activeSelf);
    }

    [Fact]
    public void StatBtnShowsThisMatchsRollsAndReturns()
    {
        Start();
        string before = game.Player.State;
        game.Player.Command("click MenuOn");
        game.Player.Command("click StatBtn");
        Assert.Equal("dicestat", game.Player.State);
        // One roll of mine so far, the first one counted once.
        Assert.EndsWith(", 1])", game.Output.ToString().Split('\n').Last(l => l.StartsWith("on_disp_show_player")).Trim());
        game.Player.Command("click AI");
        game.Player.Command("click CloseStat");
        Assert.Equal(before, game.Player.State);
    }

    [Fact]
    public void APressOnTheOpponentsAvatarAsksTheServersStats()
    {
        Start();
        game.Player.Command("click OppAva");
        Until(() => game.Shows("on_set_opp_stat(1, 975, "));
        Assert.Contains("on_send_cmd(55)", game.Output.ToString());
    }

    [Fact]
    public void AMalformedTurnAsksTheServerToSendItAgain()
    {
        Start();
        UnityEngine.Object.FindObjectOfType<GameMainLogic>().Controller.Do("end_end_turn", new object[] { true, new[] { "x5", "0", "0", "", "7" } });
        game.Player.Run(1f);
        Assert.Contains("on_send_cmd(33|-42|7)", game.Output.ToString());
    }
}
