// Stand-in's player store, shared by every part of stubs/Server: the balance the backend gives
// is the one the game server pays from.
using System;
using System.Collections.Generic;

namespace NardiServer
{
    public class Player
    {
        public string Uuid;
        public string Name = string.Empty;
        public int Balance;
        public int Experience;
        /// <summary>The day of the last daily bonus and its level (the consecutive days up to it).</summary>
        public DateTime BonusDay;
        public int BonusLevel;
        /// <summary>The game's counters as set_statistic last sent them (game, score, win, mars, oin, koks).</summary>
        public Dictionary<string, int> Statistics = new Dictionary<string, int>();
        /// <summary>The stake of the money table the player waits at for an opponent; 0 when not waiting.</summary>
        public int WaitingStake;
    }

    public static class Players
    {
        /// <summary>The coins a new player starts with.</summary>
        public static int StartingBalance = 1000;

        private static readonly Dictionary<string, Player> players = new Dictionary<string, Player>();

        /// <summary>The player of that uuid, made with the starting balance the first time.</summary>
        public static Player Get(string uuid)
        {
            lock (players)
            {
                Player player;
                if (!players.TryGetValue(uuid, out player))
                {
                    player = new Player { Uuid = uuid, Balance = StartingBalance };
                    players[uuid] = player;
                }
                return player;
            }
        }

        /// <summary>Runs an action on the store under its lock (reads and writes of several players at once).</summary>
        public static T Locked<T>(Func<IEnumerable<Player>, T> action)
        {
            lock (players)
                return action(players.Values);
        }
    }
}
