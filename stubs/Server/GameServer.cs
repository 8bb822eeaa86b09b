// Stand-in for the game server (the Photon custom server the game's CustomServer.Client talks to):
// the master on 127.0.0.1:4530 and the game server on 127.0.0.1:4531, as MainSettings.MasterServer
// and MainSettings.GameServer name them. Not the real server: it speaks the Photon stand-in's
// framing (stubs/Photon), authorises a player by uuid and answers the custom commands from the
// shared player store (Players.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

namespace NardiServer
{
    public static partial class GameServer
    {
        // The game's OperationCode and ParameterCode values.
        const byte Authorization = 1, JoinRoom = 2, CreateRoom = 3, Custom = 4, DisconnectMessage = 5;
        const byte SubCode = 1, Data = 2, TransmissionData = 3, RoomId = 4;
        const short GameIdNotExists = 0x7FF6;

        /// <summary>The stakes of the money tables, in the order the game lists them.</summary>
        static readonly int[] Stakes = { 25, 50, 100, 250, 500, 1000, 2500, 5000, 10000, 25000 };

        /// <summary>Operations are served one at a time, whatever connection they come from.</summary>
        static readonly object gate = new object();

        public static void Start()
        {
            Listen(4530);
            Listen(int.Parse(GameAddress.Split(':')[1]));
        }

        static void Listen(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(new Connection(client))) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Serve(Connection connection)
        {
            try
            {
                while (true)
                {
                    Protocol.Message m = Protocol.Read(connection.Stream);
                    lock (gate)
                        Operation(connection, m.Code, m.Parameters);
                }
            }
            catch (Exception)
            {
                // The client went away (or sent what this stand-in does not read).
                connection.Client.Close();
                lock (gate)
                    Leave(connection);
            }
        }

        static void Operation(Connection connection, byte op, Dictionary<byte, object> parameters)
        {
            switch (op)
            {
                case Authorization:
                    connection.Player = Players.Get((string)parameters[TransmissionData]);
                    connection.Respond(op, new Dictionary<byte, object>());
                    break;
                case JoinRoom:
                case CreateRoom:
                    connection.Respond(op, new Dictionary<byte, object>(), Seat(connection, (string)parameters[RoomId]) ? (short)0 : GameIdNotExists);
                    Paired(connection.Room);
                    break;
                case Custom:
                    short sub = (short)parameters[SubCode];
                    string[] reply = Command(connection, sub, (string[])parameters[Data]);
                    if (reply != null)
                        connection.Respond(op, new Dictionary<byte, object> { { SubCode, sub }, { Data, reply } });
                    break;
                case DisconnectMessage:
                    Quit(connection);
                    connection.Respond(op, new Dictionary<byte, object>());
                    break;
            }
        }

        /// <summary>
        /// A custom command ("sub|data…" from the game) and its reply's fields after the code: "1"
        /// (done) or "0" first, then what the command answers; null for a command with no reply.
        /// </summary>
        static string[] Command(Connection connection, short sub, string[] data)
        {
            Player player = connection.Player;
            // A command that comes before the authorization is answered (from a client that has
            // just connected) goes unanswered.
            if (player == null)
                return null;
            switch (sub)
            {
                case 130:
                    // Count players: balance, "cost:waiting,…" for each table, experience.
                    string counts = string.Join(",", Stakes.Select(s => s + ":" + Players.Locked(all => all.Count(p => p.WaitingStake == s))));
                    return new[] { "1", player.Balance.ToString(), counts, player.Experience.ToString() };
                case 1:
                    return Select(player, data);
            }
            Room room = connection.Room;
            if (room == null)
                return null;
            switch (sub)
            {
                case 5:
                    Leave(connection);
                    break;
                case 4:
                    return Back(room, connection);
                case 9:
                    Ready(room, connection.Seat);
                    break;
                case 10:
                    return Rematch(room, connection.Seat);
                case 13:
                    return EndTurn(room, connection.Seat, data[0]);
                case 14:
                    if (room.Turn == connection.Seat)
                        Offer(room, connection.Seat);
                    break;
                case 15:
                    Answer(room, connection.Seat, data);
                    break;
                case 33:
                    // A turn the client could not read is sent again.
                    if (room.Last[connection.Seat] != null)
                        connection.Send(12, room.Last[connection.Seat].Skip(1).ToArray());
                    break;
                case 55:
                    return Stats("55", room, connection.Seat).Skip(1).ToArray();
                case 111:
                    room.Each(i => new[] { "111", "1", connection.Seat.ToString(), i.ToString(), data[0] });
                    break;
            }
            return null;
        }
    }

    /// <summary>One client's connection to the game server and the player it authorised as.</summary>
    class Connection
    {
        public readonly TcpClient Client;
        public readonly NetworkStream Stream;
        public Player Player;
        /// <summary>The room the player sits in on the game address, and their place there.</summary>
        public Room Room;
        public int Seat;

        public Connection(TcpClient client)
        {
            Client = client;
            Stream = client.GetStream();
        }

        public void Respond(byte op, Dictionary<byte, object> parameters, short returnCode = 0)
        {
            Protocol.Write(Stream, new Protocol.Message { Kind = Protocol.Response, Code = op, ReturnCode = returnCode, Parameters = parameters });
        }

        /// <summary>An event the server sends on its own: "code|data…" for the game.</summary>
        public void Send(short code, string[] data)
        {
            try
            {
                Protocol.Write(Stream, new Protocol.Message { Kind = Protocol.Event, Code = 1, Parameters = new Dictionary<byte, object> { { 1, code }, { 2, data } } });
            }
            catch (Exception)
            {
                // Gone; its reader thread ends the connection.
            }
        }
    }
}
