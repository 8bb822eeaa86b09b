// Stand-in's match part of the game server: it pairs two players who select the same table into a
// room, seats them when they create or join it on the game address, keeps their readiness, starts
// the game (the first roll and each turn's dice from its own generator), relays each end of turn
// and chat line, and answers the stats request. Codes it sends (after "code|1|"):
//   1  game select: room, game address, "Game", 0 create / 1 join
//   5  opponent left: players in the room, room size
//   6  names: my index, "name0,name1", "avatar0,avatar1", "md5_0,md5_1"
//   7  opponent joined: players, room size, my index, names, avatars
//   8 / 55  stats: my index, room, "xp0,xp1" (in a rematch's 8 the levels), "balance0,balance1",
//      "place0,place1", "won/lost0,…"
//   9  ready: my index, a flag per seat ("10")
//   11 game start: the first-roll pair, the first mover's dice, the first mover, my index, the turn
//      time, room
//   12 a turn: dice of the player to move, the player to move, my index, the last turn's moves on
//      my board, turn number
//   13 end of turn taken;  111 chat: sender, my index, text
//   14 double offer, to the other side: cube owner, sender, multiplier, my index,
//      "balance0:balance1"
//   15 double accepted, to both: my index, 1, multiplier, cube owner, "balance0:balance1", bank
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NardiServer
{
    public static partial class GameServer
    {
        /// <summary>Where the game address listens; game select sends players there.</summary>
        public static string GameAddress = "127.0.0.1:4531";

        /// <summary>Seconds a player has for a turn.</summary>
        public static int TurnSeconds = 40;

        static readonly Random random = new Random();
        static readonly List<Room> rooms = new List<Room>();

        /// <summary>
        /// "1|05|05|2|cost": a room at that stake with a free place, else a new one.
        /// </summary>
        static string[] Select(Player player, string[] data)
        {
            int stake = data.Length > 3 ? int.Parse(data[3]) : 0;
            foreach (Room r in rooms.Where(r => !r.Started))
                for (int i = 0; i < 2; i++)
                    if (r.Players[i] == player)
                        r.Players[i] = null;
            Room room = rooms.FirstOrDefault(r => !r.Started && r.Stake == stake && r.Players.Count(p => p != null) == 1);
            bool join = room != null;
            if (!join)
            {
                room = new Room { Id = Guid.NewGuid().ToString("N"), Stake = stake };
                rooms.Add(room);
            }
            room.Players[room.Players[0] == null ? 0 : 1] = player;
            player.WaitingStake = stake;
            return new[] { "1", room.Id, GameAddress, "Game", join ? "1" : "0" };
        }

        /// <summary>
        /// The player takes the place game select gave them in the room.
        /// </summary>
        static bool Seat(Connection connection, string roomId)
        {
            Room room = rooms.FirstOrDefault(r => r.Id == roomId);
            int seat = room == null ? -1 : Array.IndexOf(room.Players, connection.Player);
            if (seat < 0)
                return false;
            room.Seats[seat] = connection;
            connection.Room = room;
            connection.Seat = seat;
            return true;
        }

        /// <summary>Once both sit, each is told the other's name, avatar, hash and stats (levels in a rematch).</summary>
        static void Paired(Room room, bool rematch = false)
        {
            if (room != null && !room.Started && room.Seats.All(s => s != null))
            {
                for (int i = 0; i < 2; i++)
                {
                    // Each side's dice are rolled ahead and their hash shown now; the rolls are told at the end.
                    room.Rolls[i] = string.Concat(Enumerable.Range(0, 400).Select(n => random.Next(1, 7)));
                    room.Salts[i] = Guid.NewGuid().ToString("N");
                }
                string names = string.Join(",", room.Players.Select(p => p.Name.Length > 0 ? p.Name : "Player" + p.Uuid.Substring(0, 4)));
                string md5 = string.Join(",", Enumerable.Range(0, 2).Select(Hash(room)));
                room.Each(i => new[] { "6", "1", i.ToString(), names, ",", md5 });
                room.Each(i => new[] { "7", "1", "2", "2", i.ToString(), names, "," });
                room.Each(i => Stats("8", room, i, rematch));
            }
        }

        /// <summary>
        /// "5" or a closed connection: before the game starts the place is freed and the other
        /// player told, so they wait for a new opponent. A started match keeps the place (Drop,
        /// GameServerEnd.cs).
        /// </summary>
        static void Leave(Connection connection)
        {
            Room room = connection.Room;
            connection.Room = null;
            if (room == null)
                return;
            if (room.Started)
            {
                Drop(connection, room);
                return;
            }
            room.Seats[connection.Seat] = null;
            room.Players[connection.Seat] = null;
            room.Ready[0] = room.Ready[1] = false;
            connection.Player.WaitingStake = 0;
            room.Each(i => new[] { "5", "1", "1", "2" });
            if (room.Players.All(p => p == null))
                rooms.Remove(room);
        }

        static Func<int, string> Hash(Room room)
        {
            return i => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(room.Rolls[i] + ":" + room.Salts[i])).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// The players' stats; with level, the experience is sent as the level it makes (the
        /// rematch shows that field as it comes).
        /// </summary>
        static string[] Stats(string code, Room room, int i, bool level = false)
        {
            Func<Func<Player, object>, string> both = f => string.Join(",", room.Players.Select(p => p == null ? "0" : f(p).ToString()));
            Func<Player, object> place = p => 1 + Players.Locked(all => all.Count(o => o.Experience > p.Experience));
            Func<Player, object> xp = p => level ? new MyXpController().XpToLvl(p.Experience) : p.Experience;
            return new[] { code, "1", i.ToString(), room.Id, both(xp), both(p => p.Balance), both(place), both(p => Count(p, "win") + "/" + (Count(p, "game") - Count(p, "win"))) };
        }

        /// <summary>A counter of the game's statistics as the backend keeps them.</summary>
        static int Count(Player player, string name)
        {
            int value;
            player.Statistics.TryGetValue(name, out value);
            return value;
        }

        /// <summary>"9": ready; with both ready the stakes go to the bank and the game starts.</summary>
        static void Ready(Room room, int seat)
        {
            room.Ready[seat] = true;
            string flags = string.Concat(room.Ready.Select(r => r ? "1" : "0"));
            room.Each(i => new[] { "9", "1", i.ToString(), flags });
            if (!room.Ready.All(r => r))
                return;
            room.Started = true;
            foreach (Player p in room.Players)
            {
                p.Balance -= room.Stake;
                p.WaitingStake = 0;
            }
            int a = random.Next(1, 7), b = random.Next(1, 6);
            if (b >= a)
                b++;
            room.Turn = a > b ? 0 : 1;
            room.Multiplier = 1;
            room.Bank = room.Stake * 2;
            string dice = room.Roll(room.Turn);
            room.Each(i => new[] { "11", "1", a + "" + b, dice, room.Turn.ToString(), i.ToString(), TurnSeconds.ToString(), room.Id });
        }

        /// <summary>
        /// "13|moves": the mover's moves ("from to" pairs on their own board, "_" for none) reach
        /// the other side on its board, with the other side's dice.
        /// </summary>
        static string[] EndTurn(Room room, int seat, string moves)
        {
            if (!room.Started || room.Turn != seat)
                return new[] { "0" };
            if (moves == "_")
                moves = string.Empty;
            room.Relay.Add(seat + ":" + room.Dice + ":" + moves);
            for (int m = 0; m + 4 <= moves.Length; m += 4)
                if (moves.Substring(m + 2, 2) == "24")
                    room.BorneOff[seat]++;
            // The other side's board is turned half round: point p is p + 12 there, the tray 24 is 25.
            string theirs = string.Concat(Enumerable.Range(0, moves.Length / 2).Select(k => int.Parse(moves.Substring(k * 2, 2))).Select(p => (p == 24 ? 25 : (p + 12) % 24).ToString("D2")));
            room.Turn = 1 - seat;
            // Once the mover has borne off all fifteen no new dice are dealt: the winning turn goes
            // to the loser alone, with the dice it was played with.
            bool over = room.BorneOff[seat] >= 15;
            string dice = over ? room.Dice : room.Roll(room.Turn);
            room.Each(i => room.Last[i] = over && i == seat ? null : new[] { "12", "1", dice, room.Turn.ToString(), i.ToString(), i == seat ? moves : theirs, room.Relay.Count.ToString() });
            CheckEnd(room, seat);
            return new[] { "1" };
        }

        /// <summary>
        /// "14" from the mover, or a redouble: the other side is asked, with the offerer as the
        /// cube's owner and sender and the multiplier as it stands.
        /// </summary>
        static void Offer(Room room, int seat)
        {
            if (room.Started && !room.Over && room.Seats[1 - seat] != null)
                room.Seats[1 - seat].Send(14, new[] { "1", seat.ToString(), seat.ToString(), room.Multiplier.ToString(), (1 - seat).ToString(), Balances(room) });
        }

        /// <summary>
        /// "15|accept|redouble": a refusal loses the match. An accept takes each side's stake times
        /// the multiplier into the bank and doubles the cube, which the acceptor now holds; both are
        /// told, unless the acceptor doubles again and the offerer is asked in turn.
        /// </summary>
        static void Answer(Room room, int seat, string[] data)
        {
            if (!room.Started || room.Over)
                return;
            if (data[0] != "1")
            {
                GameOver(room, 1 - seat, 0);
                return;
            }
            foreach (Player p in room.Players)
                p.Balance -= room.Stake * room.Multiplier;
            room.Bank += 2 * room.Stake * room.Multiplier;
            room.Multiplier *= 2;
            if (data[1] == "1")
                Offer(room, seat);
            else
                room.Each(i => new[] { "15", "1", i.ToString(), "1", room.Multiplier.ToString(), seat.ToString(), Balances(room), room.Bank.ToString() });
        }

        /// <summary>The players' balances as the double's codes send them, "balance0:balance1".</summary>
        static string Balances(Room room)
        {
            return string.Join(":", room.Players.Select(p => p.Balance));
        }
    }

    /// <summary>A table's room: its two players, their connections once seated, and the match.</summary>
    class Room
    {
        public string Id;
        public int Stake;
        public readonly Player[] Players = new Player[2];
        public readonly Connection[] Seats = new Connection[2];
        public readonly bool[] Ready = new bool[2];
        public bool Started;
        /// <summary>Whose turn it is (a seat), and the dice that player rolled.</summary>
        public int Turn;
        public string Dice;
        /// <summary>The doubling cube's multiplier, and the bank the stakes and doublings make.</summary>
        public int Multiplier, Bank;
        /// <summary>Each seat's dice rolled ahead, the salt of its hash, and the rolls used.</summary>
        public readonly string[] Rolls = new string[2], Salts = new string[2];
        public readonly int[] Used = new int[2];
        public readonly int[] BorneOff = new int[2];
        /// <summary>Each turn as "seat:dice:moves" on the mover's board.</summary>
        public readonly List<string> Relay = new List<string>();
        /// <summary>The last turn sent to each seat (sent again when asked).</summary>
        public readonly string[][] Last = new string[2][];
        /// <summary>The match is over (GameServerEnd.cs); who offered a rematch.</summary>
        public bool Over;
        public readonly bool[] Rematch = new bool[2];
        /// <summary>Each seat's drops so far, the drop it is away by (0 when here), and the turns it had seen.</summary>
        public readonly int[] Drops = new int[2], Away = new int[2], Seen = new int[2];

        /// <summary>The seat's next dice, "35".</summary>
        public string Roll(int seat)
        {
            Dice = Rolls[seat].Substring(Used[seat]++ * 2 % Rolls[seat].Length, 2);
            return Dice;
        }

        /// <summary>Sends each seated player what message(i) makes for seat i, if anything.</summary>
        public void Each(Func<int, string[]> message)
        {
            for (int i = 0; i < 2; i++)
                if (Seats[i] != null)
                {
                    string[] m = message(i);
                    if (m != null)
                        Seats[i].Send(short.Parse(m[0]), m.Skip(1).ToArray());
                }
        }
    }
}
