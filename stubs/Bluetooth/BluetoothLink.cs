using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Bluetooth
{
    /// <summary>
    /// Stand-in for the phone's Bluetooth radio and its serial link (a device, not rebuilt). The host
    /// listens on 127.0.0.1 at Port, the joiner's discovery dials that port, and lines of text go
    /// both ways. Its failure answers: the radio off (NARDI_BLUETOOTH=off) and no device found (no
    /// host listening).
    /// </summary>
    public class BluetoothLink
    {
        /// <summary>
        /// The port both sides use; NARDI_BT_PORT sets it.
        /// </summary>
        public static int Port = int.TryParse(Environment.GetEnvironmentVariable("NARDI_BT_PORT"), out int port) ? port : 4560;

        public static bool Enabled = Environment.GetEnvironmentVariable("NARDI_BLUETOOTH") != "off";

        private TcpListener listener;
        private Socket socket;
        private string pending = string.Empty;

        public bool Listening
        {
            get { return listener != null; }
        }

        public bool Connected
        {
            get { return socket != null; }
        }

        /// <summary>
        /// False when another device holds the port.
        /// </summary>
        public bool Listen()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            try
            {
                listener.Start();
            }
            catch (SocketException)
            {
                listener = null;
            }
            return listener != null;
        }

        /// <summary>
        /// Takes a device that dialled the listener, if one has.
        /// </summary>
        public bool Accept()
        {
            if (listener == null || !listener.Pending())
                return false;
            Attach(listener.AcceptSocket());
            return true;
        }

        /// <summary>
        /// Discovery: false when no host listens.
        /// </summary>
        public bool Connect()
        {
            Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                s.Connect(IPAddress.Loopback, Port);
            }
            catch (SocketException)
            {
                s.Dispose();
                return false;
            }
            Attach(s);
            return true;
        }

        private void Attach(Socket s)
        {
            s.NoDelay = true;
            socket = s;
            pending = string.Empty;
        }

        /// <summary>
        /// A line sent while no link is up is lost.
        /// </summary>
        public void Send(string line)
        {
            if (socket == null)
                return;
            try
            {
                socket.Send(Encoding.UTF8.GetBytes(line + "\n"));
            }
            catch (SocketException)
            {
                Drop();
            }
        }

        /// <summary>
        /// The lines that have arrived; a link closed by the other side is dropped (Connected turns false).
        /// </summary>
        public List<string> Receive()
        {
            List<string> lines = new List<string>();
            try
            {
                while (socket != null && socket.Poll(0, SelectMode.SelectRead))
                {
                    byte[] buffer = new byte[4096];
                    int count = socket.Receive(buffer);
                    if (count == 0)
                        Drop();
                    pending += Encoding.UTF8.GetString(buffer, 0, count);
                }
            }
            catch (SocketException)
            {
                Drop();
            }
            int end;
            while ((end = pending.IndexOf('\n')) >= 0)
            {
                lines.Add(pending.Substring(0, end));
                pending = pending.Substring(end + 1);
            }
            return lines;
        }

        /// <summary>
        /// Closes the link and keeps listening, if it was.
        /// </summary>
        public void Drop()
        {
            if (socket != null)
                socket.Close();
            socket = null;
        }

        /// <summary>
        /// Discovery finds this device no more; a link that is up stays.
        /// </summary>
        public void StopListening()
        {
            if (listener != null)
                listener.Stop();
            listener = null;
        }

        public void Close()
        {
            Drop();
            StopListening();
        }
    }
}
