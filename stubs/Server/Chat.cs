// Stand-in for the game's chat service (the lobby's channels). Plain text lines over TCP:
//   join|<channel>|<name>   joins the channel under that name
//   msg|<channel>|<text>    sends a line to the channel
// and to everyone joined to a channel, the sender included, each line as <channel>|<name>|<text>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NardiServer
{
    public static class Chat
    {
        /// <summary>Where the chat service listens (the game's MainSettings.ChatServer).</summary>
        public static string Address = "127.0.0.1:4550";

        /// <summary>The joined members of each channel, by the channel's name: their writer and name.</summary>
        private static readonly Dictionary<string, Dictionary<StreamWriter, string>> channels = new Dictionary<string, Dictionary<StreamWriter, string>>();

        public static void Start()
        {
            TcpListener listener = new TcpListener(IPEndPoint.Parse(Address));
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// One connection: its lines until it closes; then it leaves every channel.
        /// </summary>
        private static void Serve(TcpClient client)
        {
            StreamReader reader = new StreamReader(client.GetStream());
            StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] parts = line.Split('|', 3);
                    if (parts.Length < 3)
                        continue;
                    lock (channels)
                    {
                        Dictionary<StreamWriter, string> members;
                        if (!channels.TryGetValue(parts[1], out members))
                            channels[parts[1]] = members = new Dictionary<StreamWriter, string>();
                        if (parts[0] == "join")
                            members[writer] = parts[2];
                        else if (parts[0] == "msg" && members.ContainsKey(writer))
                            Relay(members, parts[1] + "|" + members[writer] + "|" + parts[2]);
                    }
                }
            }
            catch (IOException)
            {
            }
            lock (channels)
                foreach (Dictionary<StreamWriter, string> members in channels.Values)
                    members.Remove(writer);
            client.Close();
        }

        private static void Relay(Dictionary<StreamWriter, string> members, string line)
        {
            foreach (StreamWriter member in members.Keys)
            {
                try
                {
                    member.WriteLine(line);
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }
    }
}
