/*
 * Tests the lobby chat panel against a chat service started in this process, and the panel when
 * nothing listens. The first test adds a second member as a raw TCP client that sends lines of
 * pipe-separated fields, and checks that lines travel both ways tagged with channel and sender.
 * The second points MainSettings.ChatServer at a port that was just freed, so the connection
 * fails, and checks that the panel still closes. Each test restores the shared setting it changed.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ru.evrevex.nardi;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyChatTests
{
    [Fact]
    public void LinesInTheGeneralChannelReachTheOthersWithTheSendersName()
    {
        NardiServer.Servers.Start();
        Harness game = new Harness();
        // UserName is the sender name the service attaches to the game's lines, and the test sets
        // it back to empty at the end.
        NardiController controller = (NardiController)UnityEngine.Object.FindObjectOfType<GameMainLogic>().Controller;
        controller.UserName = "Anna";
        // The second participant: a plain client of the chat service.
        string[] address = NardiServer.Chat.Address.Split(':');
        using TcpClient boris = new TcpClient(address[0], int.Parse(address[1]));
        // The five-second read timeout makes a missing line fail the test instead of hanging it.
        boris.ReceiveTimeout = 5000;
        StreamReader borisIn = new StreamReader(boris.GetStream());
        StreamWriter borisOut = new StreamWriter(boris.GetStream()) { AutoFlush = true };
        // A join|channel|name line puts Boris in channel general.
        borisOut.WriteLine("join|general|Boris");

        game.Player.Command("click ChatBtn");
        Until(game, () => game.Shows("on_create_chat_channel(general)"));
        // While the panel is open, the button that opened it is disabled.
        Assert.False(GameObject.Find("ChatBtn").GetComponent<Button>().interactable);
        game.Player.Command("type hello from Anna");
        game.Player.Command("click SendBtn");
        // The service relays a line as channel|sender|text to every member, Boris included.
        Assert.Equal("general|Anna|hello from Anna", borisIn.ReadLine());

        borisOut.WriteLine("msg|general|hi Anna");
        // Boris's own message comes back to him, so the service has relayed it before the game is
        // polled.
        Assert.Equal("general|Boris|hi Anna", borisIn.ReadLine());
        Until(game, () => game.Shows("ChatLines: Anna: hello from Anna / Boris: hi Anna"));

        game.Player.Command("key escape");
        Assert.Null(GameObject.Find("LobbyChatUI"));
        Assert.True(GameObject.Find("ChatBtn").GetComponent<Button>().interactable);
        // Entering the menu again closes the connection: Boris's next line no longer arrives.
        game.Player.Command("click btnRules");
        game.Player.Command("click CloseBtn");
        Assert.Equal("mainmenu", game.Player.State);
        borisOut.WriteLine("msg|general|still there?");
        // The echo to Boris still arrives, so the service is running and only the game's
        // connection is gone.
        Assert.Equal("general|Boris|still there?", borisIn.ReadLine());
        // The sleep and a full second of frames give a late line time to reach the game before its
        // absence is checked.
        Thread.Sleep(200);
        game.Player.Run(1f);
        Assert.False(game.Shows("still there?"));
        controller.UserName = string.Empty;
    }

    [Fact]
    public void WithTheChatServiceDownBackAndEscapeStillCloseThePanel()
    {
        string chatServer = MainSettings.ChatServer;
        // Port 0 takes a free loopback port, and stopping the listener right away leaves an
        // address that refuses connections.
        TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
        unused.Start();
        MainSettings.ChatServer = unused.LocalEndpoint.ToString();
        unused.Stop();
        Harness game = new Harness();

        game.Player.Command("click ChatBtn");
        // A chat: line without end_chat_connected means the connection attempt ended without
        // success.
        Until(game, () => game.Shows("chat: "));
        Assert.False(game.Shows("end_chat_connected"));
        Assert.NotNull(GameObject.Find("LobbyChatUI"));
        // The menu's buttons do nothing under the open panel.
        game.Player.Command("click btnRules");
        Assert.Equal("mainmenu", game.Player.State);
        game.Player.Command("click BackBtn");
        Assert.Null(GameObject.Find("LobbyChatUI"));

        game.Player.Command("click ChatBtn");
        Assert.NotNull(GameObject.Find("LobbyChatUI"));
        game.Player.Command("key escape");
        Assert.Null(GameObject.Find("LobbyChatUI"));
        Assert.Equal("mainmenu", game.Player.State);
        game.Player.Command("click btnRules");
        // Once the panel is closed, the menu's buttons work again and btnRules opens help.
        Assert.Equal("help", game.Player.State);
        MainSettings.ChatServer = chatServer;
    }

    /// <summary>
    /// Runs frames while the chat's connection works on its own thread.
    /// </summary>
    private static void Until(Harness game, Func<bool> done)
    {
        for (int i = 0; i < 100 && !done(); i++)
        {
            Thread.Sleep(50);
            game.Player.Run(0.1f);
        }
        Assert.True(done());
    }
}
