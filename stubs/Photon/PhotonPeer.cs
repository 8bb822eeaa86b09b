// Stand-in for the Photon client library (ExitGames.Client.Photon): the peer, its listener and the
// message types the game's CustomServer.Client uses. The peer is a small TCP client: Connect opens
// the connection on a thread of its own, OpCustom sends an operation, and Service delivers the status
// changes, operation responses and events that arrived, on the caller's (main) thread, as Photon does.
// The framing is this stand-in's own (Protocol below); the game-server stand-in (stubs/Server) reads
// and writes the same.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol { Udp, Tcp }

    public enum DebugLevel { OFF, ERROR, WARNING, INFO, ALL }

    public enum StatusCode
    {
        Connect,
        Disconnect,
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerUserLimit,
        DisconnectByServerLogic
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public Dictionary<byte, object> Parameters;
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }

    public class PhotonPeer
    {
        readonly IPhotonPeerListener listener;
        readonly Queue<Action> arrived = new Queue<Action>();
        TcpClient client;
        Stream stream;

        public DebugLevel DebugOut { get; set; }

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Starts connecting to "host:port"; false while a connection is open or being made. The result
        /// comes through Service: StatusCode.Connect, or StatusCode.Disconnect when it fails.
        /// </summary>
        public bool Connect(string serverAddress, string applicationName)
        {
            lock (arrived)
            {
                if (client != null)
                    return false;
                client = new TcpClient();
                UnityEngine.Engine.RealTime = true;
            }
            TcpClient connection = client;
            string[] address = serverAddress.Split(':');
            new Thread(() => Receive(connection, address[0], int.Parse(address[1]))) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>Closes the connection; Service then reports StatusCode.Disconnect. Game time keeps to
        /// the clock (Engine.RealTime) from Connect until the connection ends.</summary>
        public void Disconnect()
        {
            lock (arrived)
            {
                if (client == null)
                    return;
                client.Close();
                client = null;
                stream = null;
                UnityEngine.Engine.RealTime = false;
                arrived.Enqueue(() => listener.OnStatusChanged(StatusCode.Disconnect));
            }
        }

        public void StopThread()
        {
            Disconnect();
        }

        /// <summary>
        /// Delivers to the listener what arrived since the last call. With the device's network off
        /// (Engine.Reachable) a connection, open or being made, is lost.
        /// </summary>
        public void Service()
        {
            if (!UnityEngine.Engine.Reachable)
                Disconnect();
            while (true)
            {
                Action next;
                lock (arrived)
                {
                    if (arrived.Count == 0)
                        return;
                    next = arrived.Dequeue();
                }
                next();
            }
        }

        /// <summary>Sends the operation; false while not connected.</summary>
        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            Stream s = stream;
            if (s == null)
                return false;
            try
            {
                Protocol.Write(s, new Protocol.Message { Kind = Protocol.Request, Code = customOpCode, Parameters = customOpParameters });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The connection's thread: connects, then queues each message the server sends until the
        /// connection ends. A connection that Disconnect has already closed reports nothing more.
        /// </summary>
        void Receive(TcpClient connection, string host, int port)
        {
            try
            {
                connection.Connect(host, port);
                lock (arrived)
                {
                    if (client != connection)
                        return;
                    stream = connection.GetStream();
                    arrived.Enqueue(() => listener.OnStatusChanged(StatusCode.Connect));
                }
                Stream s = connection.GetStream();
                while (true)
                {
                    Protocol.Message m = Protocol.Read(s);
                    lock (arrived)
                    {
                        if (client != connection)
                            return;
                        if (m.Kind == Protocol.Event)
                            arrived.Enqueue(() => listener.OnEvent(new EventData { Code = m.Code, Parameters = m.Parameters }));
                        else
                            arrived.Enqueue(() => listener.OnOperationResponse(new OperationResponse { OperationCode = m.Code, ReturnCode = m.ReturnCode, Parameters = m.Parameters }));
                    }
                }
            }
            catch (Exception)
            {
                lock (arrived)
                {
                    if (client != connection)
                        return;
                    connection.Close();
                    client = null;
                    stream = null;
                    UnityEngine.Engine.RealTime = false;
                    arrived.Enqueue(() => listener.OnStatusChanged(StatusCode.Disconnect));
                }
            }
        }
    }

    /// <summary>
    /// This stand-in's framing: a message is its length (int) then its kind, code, return code and
    /// parameters, each a byte key and a tagged value (byte, short, int, string, string[], Hashtable).
    /// </summary>
    public static class Protocol
    {
        public const byte Request = 0, Response = 1, Event = 2;

        public class Message
        {
            public byte Kind;
            public byte Code;
            public short ReturnCode;
            public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();
        }

        public static void Write(Stream stream, Message message)
        {
            MemoryStream body = new MemoryStream();
            BinaryWriter w = new BinaryWriter(body);
            w.Write(message.Kind);
            w.Write(message.Code);
            w.Write(message.ReturnCode);
            w.Write((byte)message.Parameters.Count);
            foreach (KeyValuePair<byte, object> p in message.Parameters)
            {
                w.Write(p.Key);
                WriteValue(w, p.Value);
            }
            byte[] frame = new byte[4 + body.Length];
            BitConverter.GetBytes((int)body.Length).CopyTo(frame, 0);
            body.ToArray().CopyTo(frame, 4);
            lock (stream)
                stream.Write(frame, 0, frame.Length);
        }

        /// <summary>The next message; throws EndOfStreamException when the connection has ended.</summary>
        public static Message Read(Stream stream)
        {
            BinaryReader r = new BinaryReader(new MemoryStream(ReadExactly(stream, BitConverter.ToInt32(ReadExactly(stream, 4), 0))));
            Message m = new Message { Kind = r.ReadByte(), Code = r.ReadByte(), ReturnCode = r.ReadInt16() };
            for (int n = r.ReadByte(); n > 0; n--)
            {
                byte key = r.ReadByte();
                m.Parameters[key] = ReadValue(r);
            }
            return m;
        }

        static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        static void WriteValue(BinaryWriter w, object value)
        {
            switch (value)
            {
                case byte b: w.Write('b'); w.Write(b); break;
                case short s: w.Write('s'); w.Write(s); break;
                case int i: w.Write('i'); w.Write(i); break;
                case string s: w.Write('S'); w.Write(s); break;
                case string[] a:
                    w.Write('A');
                    w.Write(a.Length);
                    foreach (string s in a)
                        w.Write(s);
                    break;
                case Hashtable h:
                    w.Write('H');
                    w.Write(h.Count);
                    foreach (DictionaryEntry e in h)
                    {
                        WriteValue(w, e.Key);
                        WriteValue(w, e.Value);
                    }
                    break;
                default: throw new ArgumentException("no framing for " + value);
            }
        }

        static object ReadValue(BinaryReader r)
        {
            switch (r.ReadChar())
            {
                case 'b': return r.ReadByte();
                case 's': return r.ReadInt16();
                case 'i': return r.ReadInt32();
                case 'S': return r.ReadString();
                case 'A':
                    string[] a = new string[r.ReadInt32()];
                    for (int i = 0; i < a.Length; i++)
                        a[i] = r.ReadString();
                    return a;
                case 'H':
                    Hashtable h = new Hashtable();
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        object key = ReadValue(r);
                        h[key] = ReadValue(r);
                    }
                    return h;
            }
            throw new InvalidDataException("unknown value tag");
        }
    }
}
