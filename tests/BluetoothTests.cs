/*
 * Drives the game's Bluetooth two-player mode end to end. A Harness runs the game with a prefs
 * file written before it starts, and a BluetoothLink plays the other device, sending and reading
 * the transport's pipe-separated lines. Each test fixes the board and dice through the static
 * TESTNardi settings if it needs them, clicks through the menus to host or join, and then checks
 * the game's shown text and the lines the device received. Lines arrive a little later over the
 * loopback, so real sleeps and the Got poll come before the harness's wait command or the checks.
 * The collection attribute runs these tests one at a time with the others in that collection,
 * because TESTNardi and the engine's object lists are shared statics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bluetooth;
using UnityEngine;
using Xunit;

/// <summary>
/// One side is the game; the other device is a link of the test's own, speaking the transport's lines.
/// </summary>
[Collection("Nardi.Instance")]
public class BluetoothTests : IDisposable
{
    private readonly BluetoothLink device = new BluetoothLink();
    /// <summary>
    /// Holds every line read so far and is cleared only where a test says so, so Got also succeeds
    /// for a line that arrived during an earlier exchange.
    /// </summary>
    private readonly List<string> received = new List<string>();
    /// <summary>
    /// Set by Start, and Dispose calls it, so every test must call Start or Join first.
    /// </summary>
    private Harness game;

    private void Start(string name)
    {
        // The callback writes playerprefs.json into the game's data folder before the game reads
        // its prefs, so the game starts with this player name.
        game = new Harness(data =>
        {
            System.IO.Directory.CreateDirectory(data);
            System.IO.File.WriteAllText(System.IO.Path.Combine(data, "playerprefs.json"), "{\"ints\":{\"version\":11},\"strings\":{\"player_name\":\"" + name + "\"}}");
        });
        // Every test begins in the two-player Bluetooth menu that these two clicks open.
        game.Player.Command("click btnTwoPlayer");
        game.Player.Command("click btnBluetoothMode");
    }

    /// <summary>
    /// The game joins the device, which sends its name and a first roll of 1 against the joiner's 6.
    /// </summary>
    private void Join(int[] white, int d1, int d2, string name = "Boris")
    {
        TESTNardi.SetChips(white, new int[0]);
        TESTNardi.D1 = d1;
        TESTNardi.D2 = d2;
        TESTNardi.IsTEST = true;
        Start(name);
        // Join runs twice in one test, so the device first closes any earlier link, then listens
        // afresh for the game to join it.
        device.Close();
        Assert.True(device.Listen());
        game.Player.Command("click btnBluetoothJoin");
        Assert.True(device.Accept());
        device.Send("on_network_send_name|SendName|Anna");
        device.Send("on_network_dice_rolled|DiceFirstRoll|1|6");
        // Gives the loopback time to deliver both lines before the harness advances the game.
        System.Threading.Thread.Sleep(100);
        game.Player.Command("wait 3");
    }

    /// <summary>
    /// Waits up to a second of real time for the line: the loopback hands bytes on a little later.
    /// </summary>
    private bool Got(string line)
    {
        // Nothing is read when the line is already in received; otherwise each of the 20 tries
        // reads everything pending and sleeps 50 ms only if the line is still missing.
        for (int i = 0; i < 20 && !received.Contains(line); i++)
        {
            received.AddRange(device.Receive());
            if (!received.Contains(line))
                System.Threading.Thread.Sleep(50);
        }
        return received.Contains(line);
    }

    [Fact]
    public void TheHostGetsTheJoinersNameAndRollsFirst()
    {
        Start("Anna");
        game.Player.Command("click btnBluetoothCreate");
        Assert.True(game.Shows("Info: Waiting for opponent"));
        Assert.True(device.Connect());
        device.Send("on_network_send_name|SendName|Boris");
        System.Threading.Thread.Sleep(100);
        // Lets the host take in the joiner's name and answer with its own name and the first roll.
        game.Player.Command("wait 2");

        Assert.Equal("bt_multiplayer", game.Player.State);
        Assert.True(game.Shows("OppName: Boris"));
        Assert.True(Got("on_network_send_name|SendName|Anna"));
        // Only the prefix is checked, because this test does not fix the numbers of the first
        // roll.
        Assert.Contains(received, line => line.StartsWith("on_network_dice_rolled|DiceFirstRoll|"));
    }

    [Fact]
    public void TheGameScreenShowsMyOwnNameFromTheFirstGame()
    {
        Join(new int[0], 6, 5, "Clara");
        Assert.Equal("bt_multiplayer", game.Player.State);
        // The name shown is the one from the prefs, not the name "Anna" that the device sent.
        Assert.True(game.Shows("MyName: Clara"));
    }

    [Fact]
    public void AfterTheHostsGameEndedAJoinFindsNoGame()
    {
        Start("Anna");
        game.Player.Command("click btnBluetoothCreate");
        Assert.True(device.Connect());
        device.Send("on_network_send_name|SendName|Boris");
        System.Threading.Thread.Sleep(100);
        game.Player.Command("wait 2");
        device.Send("on_network_player_leave|LeaveGame");
        game.Player.Command("wait 1");
        Assert.True(game.Shows("Result: Conection lost"));
        device.Close();
        game.Player.Command("wait 1");
        // Once that game has ended and the device has closed, the game no longer accepts
        // connections, so a new Connect fails.
        Assert.False(device.Connect());
    }

    [Fact]
    public void AJoinWithNoHostEndsBackInTheMenu()
    {
        Start("Boris");
        game.Player.Command("click btnBluetoothJoin");
        // The device never listens in this test, so the join finds nothing and the game falls back
        // to the menu.
        Assert.True(game.Shows("Bluetooth: no device found"));
        Assert.Equal("pvpmenu", game.Player.State);
    }

    [Fact]
    public void DiceMovesAndTurnsGoBothWays()
    {
        Join(new int[0], 6, 5);
        Assert.True(game.Shows("OppName: Anna"));
        // The joiner's roll lies on its own side, the host's on the other.
        Assert.True(game.Shows("on_dice_rolled(6, 5, 0)"));
        Assert.True(Got("on_network_dice_rolled|DiceRoll|6|5"));
        game.Player.Command("tap 0");
        game.Player.Command("tap 6");
        game.Player.Command("click Undo");
        // The undo goes out as the reverse move, and the points are shifted by 12 for the other
        // side: the move from 0 to 6 is undone as 18 to 12.
        Assert.True(Got("on_network_move_chip|MoveChip|18|12"));
        game.Player.Command("tap 0");
        game.Player.Command("tap 11");
        // The same shift applies here: the tap on 0 and then on 11 reaches the device as 12 to 23.
        Assert.True(Got("on_network_move_chip|MoveChip|12|23"));
        Assert.True(Got("on_network_player_turn|EndPlayerTurn"));

        // The device takes its turn with the same three kinds of line, and its point numbers go
        // onto the board as black's without any shift.
        device.Send("on_network_dice_rolled|DiceRoll|3|4");
        device.Send("on_network_move_chip|MoveChip|12|19");
        device.Send("on_network_player_turn|EndPlayerTurn");
        game.Player.Command("wait 1");
        // This is the host's roll, so the last value is 1 where the joiner's own roll showed 0.
        Assert.True(game.Shows("on_dice_rolled(3, 4, 1)"));
        Assert.True(game.Shows("Board: white 0:14 11:1 | black 12:14 19:1 | tap 0 11"));
    }

    [Fact]
    public void AnOpponentSilentFor65SecondsLosesTheGame()
    {
        Join(new int[0], 6, 5);
        game.Player.Command("tap 0");
        game.Player.Command("tap 11");
        // Join's 3 seconds plus these 60 make 63, still under 65, so the game goes on; the 3 more
        // after this make 66 and end it.
        game.Player.Command("wait 60");
        Assert.Equal("bt_multiplayer", game.Player.State);
        game.Player.Command("wait 3");
        Assert.True(game.Shows("Result: Gammon! / You won!"));
        Assert.True(Got("on_network_player_lose|YouLose|2"));
    }

    [Fact]
    public void TheWinnerTellsTheLoserAndTheLoserSeesIt()
    {
        // Fourteen white chips stand on 24 and one on 23, so moving that last chip with the dice 2
        // and 1 ends the game.
        Join(Enumerable.Repeat(24, 14).Concat(new[] { 23 }).ToArray(), 2, 1);
        game.Player.Command("tap 23");
        game.Player.Command("tap 24");
        Assert.True(game.Shows("Result: Gammon! / You won!"));
        Assert.True(Got("on_network_player_lose|YouLose|2"));
    }

    [Fact]
    public void ALoseFromTheOtherSideShowsTheResult()
    {
        Join(new int[0], 6, 5);
        device.Send("on_network_player_lose|YouLose|1");
        game.Player.Command("wait 1");
        Assert.Equal("bt_end", game.Player.State);
        Assert.True(game.Shows("Result: You lost!"));
    }

    [Fact]
    public void WhoLeavesTellsTheOtherAndTheOtherWins()
    {
        Join(new int[0], 6, 5);
        game.Player.Command("click MenuOn");
        game.Player.Command("click MainMenu");
        Assert.True(Got("on_network_player_leave|LeaveGame"));
        game.Player.Command("wait 3");
        // The leaver is back in the main menu; the second Join below reopens the device and checks
        // the other direction.
        Assert.Equal("mainmenu", game.Player.State);

        Join(new int[0], 6, 5);
        device.Send("on_network_player_leave|LeaveGame");
        game.Player.Command("wait 1");
        Assert.True(game.Shows("Result: Conection lost"));
    }

    [Fact]
    public void EscapesMenuResumesTheGameOrLeavesIt()
    {
        Join(new int[0], 6, 5);
        game.Player.Command("key escape");
        game.Player.Command("click Resume");
        // The last menu line in the output must be the hide, which shows that Resume closed the
        // escape menu.
        Assert.Equal("on_message_menu_hide()", game.Output.ToString().Split('\n').Last(l => l.StartsWith("on_message_menu")).Trim());
        game.Player.Command("key escape");
        game.Player.Command("click MainMenu");
        Assert.True(game.Shows("Result: You Left!"));
        Assert.True(Got("on_network_player_leave|LeaveGame"));
    }

    [Fact]
    public void AfterADroppedLinkTheJoinerReconnectsAndResendsWhatWasLost()
    {
        Join(new int[0], 6, 5);
        Assert.True(Got("on_network_dice_rolled|DiceRoll|6|5"));
        game.Player.Command("tap 0");
        // The link drops between the two taps, so the move made by the tap on 11 and the end of
        // the turn are sent while it is down.
        device.Drop();
        game.Player.Command("tap 11");
        Assert.True(game.Shows("Info: Establishing / Connection..."));

        // The device is still listening, so the game reconnects to it; after trx|1 goes each way,
        // the lost move and the end of turn are sent again.
        Assert.True(device.Accept());
        Assert.True(Got("trx|1"));
        device.Send("trx|1");
        game.Player.Command("wait 1");
        Assert.True(Got("on_network_move_chip|MoveChip|12|23"));
        Assert.True(Got("on_network_player_turn|EndPlayerTurn"));

        // Dropped again before the resend was confirmed: the same commands go out again.
        received.Clear();
        device.Drop();
        game.Player.Command("wait 2");
        Assert.True(device.Accept());
        Assert.True(Got("trx|1"));
        device.Send("trx|1");
        game.Player.Command("wait 1");
        Assert.True(Got("on_network_move_chip|MoveChip|12|23"));
        Assert.True(Got("on_network_player_turn|EndPlayerTurn"));
    }

    [Fact]
    public void TheHostResendsTheFirstRollAsItWasRolled()
    {
        TESTNardi.SetChips(new int[0], new int[0]);
        TESTNardi.FP = TESTNardi.FirstPlayer.White;
        TESTNardi.D1 = 3;
        TESTNardi.D2 = 4;
        TESTNardi.IsTEST = true;
        Start("Anna");
        game.Player.Command("click btnBluetoothCreate");
        Assert.True(device.Connect());
        device.Send("on_network_send_name|SendName|Boris");
        // The link drops right after the name, before the host's first roll reaches the device.
        device.Drop();
        game.Player.Command("wait 3");
        Assert.True(game.Shows("on_network_dice_rolled(DiceRoll, 3, 4)"));

        Assert.True(device.Connect());
        // The host accepts the device again, and after trx|0 it sends the first roll and the later
        // roll once more.
        device.Send("trx|0");
        System.Threading.Thread.Sleep(100);
        game.Player.Command("wait 1");
        Assert.True(Got("on_network_dice_rolled|DiceFirstRoll|6|1"));
        Assert.True(Got("on_network_dice_rolled|DiceRoll|3|4"));
    }

    public void Dispose()
    {
        device.Close();
        // The game's own Bluetooth end is also closed, so the next test in the collection starts
        // with neither end open.
        UnityEngine.Object.FindObjectOfType<BluetoothComponent>().Close();
        game.Dispose();
    }
}
