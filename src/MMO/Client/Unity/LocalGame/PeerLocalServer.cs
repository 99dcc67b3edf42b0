using ExitGames.Client.Photon;
using MMO.Client.Unity.Reseption;

namespace MMO.Client.Unity.LocalGame
{
    /// <summary>
    /// A peer for a server run on this device: it connects to the loopback address at the port
    /// the settings name, or at LocalPort when they name none (as "localhost").
    /// </summary>
    public class PeerLocalServer : Peer
    {
        /// <summary>
        /// Port of the battle server on this device.
        /// </summary>
        public static int LocalPort = 5056;

        public PeerLocalServer(Rc rc, ConnectionProtocol protocol, bool reliable)
            : base(rc, protocol, reliable)
        {
        }

        public PeerLocalServer(NetGame game, ConnectionProtocol protocol, bool reliable)
            : base(game, protocol, reliable)
        {
        }

        public override bool Connect(string serverAddress, string applicationName)
        {
            int colon = serverAddress.LastIndexOf(':');
            string port = colon >= 0 ? serverAddress.Substring(colon + 1) : LocalPort.ToString();
            return base.Connect("127.0.0.1:" + port, applicationName);
        }
    }
}
