// Stand-in for the Photon client library (ExitGames.Client.Photon): the peer, its listener and the
// message types the game's CustomServer.Client uses. Connect only records the address for now; the
// connection to a game-server stand-in is made by a later issue, so the peer stays disconnected:
// OpCustom sends nothing and returns false, Service has nothing to dispatch.
using System.Collections.Generic;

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
        readonly ConnectionProtocol protocol;
        string serverAddress;
        bool connected;

        public DebugLevel DebugOut { get; set; }

        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocol)
        {
            this.listener = listener;
            this.protocol = protocol;
        }

        public bool Connect(string serverAddress, string applicationName)
        {
            this.serverAddress = serverAddress;
            return true;
        }

        public void Disconnect()
        {
            connected = false;
        }

        public void StopThread()
        {
            connected = false;
        }

        /// <summary>Dispatches what arrived; nothing does while disconnected.</summary>
        public void Service()
        {
        }

        public bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            return connected;
        }
    }
}
