// Stand-in for the game's own servers: the HTTP backend, the game server (master and game
// addresses) and the chat service, in one program on 127.0.0.1. Not the real servers: each part
// answers what the game sends from the players it keeps in memory (Players.cs).
using System;
using System.Threading;

namespace NardiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Servers.Start();
            Console.WriteLine("servers running on 127.0.0.1; Ctrl+C stops them");
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// Starts every part once; tests call it in-process.
    /// </summary>
    public static class Servers
    {
        private static bool started;

        public static void Start()
        {
            lock (typeof(Servers))
            {
                if (started)
                    return;
                started = true;
            }
            Chat.Start();
            Backend.Start();
            GameServer.Start();
            VideoReward.Start();
        }
    }
}
