// Stand-in's end-of-match part of the game server: the end when a player has borne off all
// fifteen chips (mars when the other has borne off none), a player who leaves or whose reconnect
// time runs out losing, a dropped player's place kept for the reconnect with the turn missed sent
// again, and the rematch in the same room. Codes it sends (after "code|ok|"):
//   4  room reconnect taken (a room that is gone is refused by the join itself)
//   5  opponent left (after the match)
//   10 rematch answer to the one who offered: 1 taken, 0 refused (a balance short of the stake)
//   16 rematch offered by the opponent
//   17 opponent's connection: ok 0 dropped, 1 back; the dropped seat, my index
//   20 game over: my index, the winner, the bank, type (0 normal, 1 mars, 2 timeout or left), cash
//      won, cash lost, xp, each seat's rolls "used:unused:salt" (the hash shown at the start is the
//      md5 of the rolls, ':' and the salt)
using System;
using System.Linq;
using System.Threading.Tasks;

namespace NardiServer
{
    public static partial class GameServer
    {
        /// <summary>Experience the winner of a match gets.</summary>
        public static int WinXp = 10;

        /// <summary>Seconds a dropped player has to come back before losing the match.</summary>
        public static int ReconnectSeconds = 20;

        /// <summary>After a turn: the mover who has borne off fifteen chips wins.</summary>
        static void CheckEnd(Room room, int seat)
        {
            if (room.BorneOff[seat] >= 15)
                GameOver(room, seat, room.BorneOff[1 - seat] == 0 ? 1 : 0);
        }

        /// <summary>
        /// The bank (both stakes, and what doublings added) goes to the winner less the 10% tips
        /// the result screen tells of, with the experience; both players are told.
        /// </summary>
        static void GameOver(Room room, int winner, int type)
        {
            room.Over = true;
            int bank = room.Bank, won = bank - bank / 10;
            Player w = room.Players[winner];
            w.Balance += won;
            w.Experience += WinXp;
            string rolls = string.Join(",", Enumerable.Range(0, 2).Select(i =>
            {
                int used = Math.Min(room.Used[i] * 2, room.Rolls[i].Length);
                return room.Rolls[i].Substring(0, used) + ":" + room.Rolls[i].Substring(used) + ":" + room.Salts[i];
            }));
            room.Each(i => new[] { "20", "1", i.ToString(), winner.ToString(), bank.ToString(), type.ToString(), won.ToString(), (-bank / 2).ToString(), WinXp.ToString(), rolls });
        }

        /// <summary>
        /// "3" (the game's disconnect): leaving a match loses it; the other player is told.
        /// </summary>
        static void Quit(Connection connection)
        {
            Room room = connection.Room;
            if (room == null || !room.Started)
                return;
            connection.Room = null;
            if (!room.Over)
                GameOver(room, 1 - connection.Seat, 2);
            Gone(room, connection.Seat);
        }

        /// <summary>
        /// The player's place is freed; the other is told the opponent left, or, having offered a
        /// rematch, that it is refused.
        /// </summary>
        static void Gone(Room room, int seat)
        {
            room.Seats[seat] = null;
            room.Players[seat] = null;
            room.Rematch[seat] = false;
            room.Each(i => room.Rematch[i] ? new[] { "10", "0" } : new[] { "5", "1", "1", "2" });
            if (room.Seats.All(s => s == null))
                rooms.Remove(room);
        }

        /// <summary>
        /// A started match's connection closed without "3": the place is kept (turns still go to it
        /// as its last turn) and the other told; with no reconnect in time the player loses.
        /// </summary>
        static void Drop(Connection connection, Room room)
        {
            int seat = connection.Seat;
            if (room.Over)
            {
                Gone(room, seat);
                return;
            }
            room.Away[seat] = ++room.Drops[seat];
            room.Seen[seat] = room.Relay.Count;
            Tell(room, 1 - seat, "0");
            int drop = room.Drops[seat];
            Task.Delay(ReconnectSeconds * 1000).ContinueWith(t =>
            {
                lock (gate)
                    if (room.Away[seat] == drop && !room.Over && rooms.Contains(room))
                    {
                        GameOver(room, 1 - seat, 2);
                        Gone(room, seat);
                    }
            });
        }

        /// <summary>
        /// "4|room" after the join: the player is back; the turn made meanwhile is sent again.
        /// </summary>
        static string[] Back(Room room, Connection connection)
        {
            int seat = connection.Seat;
            room.Away[seat] = 0;
            Tell(room, 1 - seat, "1");
            if (room.Relay.Count != room.Seen[seat] && room.Last[seat] != null)
                connection.Send(12, room.Last[seat].Skip(1).ToArray());
            return new[] { "1" };
        }

        /// <summary>Tells the seat whether its opponent's connection is up ("1") or dropped ("0").</summary>
        static void Tell(Room room, int seat, string up)
        {
            if (room.Seats[seat] != null)
                room.Seats[seat].Send(17, new[] { up, (1 - seat).ToString(), seat.ToString() });
        }

        /// <summary>
        /// "10|1": a rematch offer. The other is asked; with both agreed and both balances covering
        /// the stake, the room starts again: stats, then names and the new hashes, then readiness.
        /// </summary>
        static string[] Rematch(Room room, int seat)
        {
            int other = 1 - seat;
            if (!room.Over || room.Seats[other] == null || room.Players.Any(p => p.Balance < room.Stake))
                return new[] { "0" };
            room.Rematch[seat] = true;
            if (!room.Rematch[other])
            {
                room.Seats[other].Send(16, new[] { "1" });
                return new[] { "1" };
            }
            room.Seats[seat].Send(10, new[] { "1" });
            room.Over = room.Started = false;
            for (int i = 0; i < 2; i++)
            {
                room.Ready[i] = room.Rematch[i] = false;
                room.BorneOff[i] = room.Used[i] = 0;
                room.Last[i] = null;
            }
            room.Relay.Clear();
            // The stats take both to the rematch; pairing them again sends the names and new hashes.
            room.Each(i => Stats("8", room, i, true));
            Paired(room, true);
            return null;
        }
    }
}
