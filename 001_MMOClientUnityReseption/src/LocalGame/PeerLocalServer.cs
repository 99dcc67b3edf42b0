using ExitGames.Client.Photon;
using MMO.Client.Unity.Reseption;

namespace MMO.Client.Unity.LocalGame
{
    /// <summary>
    /// A peer for a server run on this device: it connects to the loopback address at the port
    /// the settings name.
    /// </summary>
    public class PeerLocalServer : Peer
    {
        public PeerLocalServer(Rc rc, ConnectionProtocol protocol, bool reliable)
            : base(rc, protocol, reliable)
        {
        }

        public override bool Connect(string serverAddress, string applicationName)
        {
            string port = serverAddress.Substring(serverAddress.LastIndexOf(':') + 1);
            return base.Connect("127.0.0.1:" + port, applicationName);
        }
    }
}
