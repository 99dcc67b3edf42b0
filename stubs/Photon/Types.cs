// Replacement for the Photon client library (ExitGames.Client.Photon): the listener interface,
// status codes and the request, response and event messages a peer exchanges.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1 }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public enum PeerStateValue : byte { Disconnected = 0, Connecting = 1, Connected = 3, Disconnecting = 4 }

    /// <summary>
    /// Only some of Photon's status codes are declared here, and this peer raises just Connect,
    /// Disconnect, ExceptionOnConnect and DisconnectByServer.
    /// </summary>
    public enum StatusCode
    {
        Connect = 1024,
        Disconnect = 1025,
        Exception = 1026,
        ExceptionOnConnect = 1023,
        SendError = 1030,
        TimeoutDisconnect = 1040,
        DisconnectByServer = 1041,
    }

    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnStatusChanged(StatusCode statusCode);
        void OnEvent(EventData eventData);
    }

    public class OperationRequest
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;

        public object this[byte parameterCode]
        {
            get { object v; return Parameters != null && Parameters.TryGetValue(parameterCode, out v) ? v : null; }
        }
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        public object this[byte key]
        {
            get { object v; return Parameters != null && Parameters.TryGetValue(key, out v) ? v : null; }
        }
    }
}
