// Part of the Photon replacement, not of Photon's client API: the server end of its wire
// protocol, which the game server stand-in listens with.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ExitGames.Client.Photon.StandIn
{
    /// <summary>Accepts peers on a TCP port; each connection reads requests on its own thread.</summary>
    public class PeerListener
    {
        readonly TcpListener m_listener;

        public PeerListener(IPAddress address, int port)
        {
            m_listener = new TcpListener(address, port);
        }

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        public void Start(Action<PeerConnection> onConnect)
        {
            m_listener.Start();
            Thread t = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = m_listener.AcceptTcpClient();
                        PeerConnection c = new PeerConnection(client);
                        new Thread(() => c.Run(onConnect)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        public void Stop() { m_listener.Stop(); }
    }

    public class PeerConnection
    {
        readonly TcpClient m_client;
        readonly NetworkStream m_stream;

        internal PeerConnection(TcpClient client)
        {
            m_client = client;
            m_stream = client.GetStream();
        }

        public event Action<PeerConnection, OperationRequest> OnRequest;
        public event Action<PeerConnection> OnDisconnect;
        public object UserData { get; set; }

        internal void Run(Action<PeerConnection> onConnect)
        {
            try
            {
                byte kind;
                object body;
                if (!Protocol.ReadFrame(m_stream, out kind, out body) || kind != Protocol.KindInit) return;
                onConnect(this);
                while (Protocol.ReadFrame(m_stream, out kind, out body))
                {
                    Action<PeerConnection, OperationRequest> handler = OnRequest;
                    if (kind == Protocol.KindRequest && handler != null) handler(this, Protocol.UnpackRequest(body));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                m_client.Dispose();
                Action<PeerConnection> handler = OnDisconnect;
                if (handler != null) handler(this);
            }
        }

        public void SendResponse(OperationResponse response) { Send(Protocol.KindResponse, Protocol.Pack(response)); }
        public void SendEvent(EventData eventData) { Send(Protocol.KindEvent, Protocol.Pack(eventData)); }
        public void Disconnect() { m_client.Dispose(); }

        void Send(byte kind, object body)
        {
            try { Protocol.WriteFrame(m_stream, kind, body); }
            catch (Exception) { m_client.Dispose(); }
        }
    }
}
