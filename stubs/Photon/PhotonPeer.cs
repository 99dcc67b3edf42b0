// Replacement for the Photon client library: a peer that connects to "host:port" over TCP, sends
// operation requests and hands responses, events and status changes to its listener when the
// game calls Service(), on the game's own thread.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        /// <summary>Makes a class of the game's a parameter value, by a code of its own; false if either is taken.</summary>
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            return Protocol.RegisterType(customType, code, serializeMethod, constructor);
        }

        readonly IPhotonPeerListener m_listener;
        readonly Queue<Action> m_incoming = new Queue<Action>();
        TcpClient m_client;
        NetworkStream m_stream;
        int m_connection;

        /// <summary>
        /// The protocolType argument is ignored, so this stub always connects over TCP, unlike
        /// Photon's peer, which uses the protocol it is given (UDP by default).
        /// </summary>
        public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
        {
            m_listener = listener;
        }

        public PeerStateValue PeerState { get; private set; }

        /// <summary>Starts connecting; the outcome arrives as a status change in Service().</summary>
        public virtual bool Connect(string serverAddress, string applicationName)
        {
            if (PeerState != PeerStateValue.Disconnected) return false;
            string[] parts = (serverAddress ?? "").Split(':');
            int port;
            if (parts.Length != 2 || parts[0].Length == 0 || !int.TryParse(parts[1], out port)) return false;
            PeerState = PeerStateValue.Connecting;
            int connection = ++m_connection;
            Task.Run(() => Run(connection, parts[0], port, applicationName));
            return true;
        }

        void Run(int connection, string host, int port, string applicationName)
        {
            TcpClient client = new TcpClient();
            NetworkStream stream;
            try
            {
                client.Connect(host, port);
                stream = client.GetStream();
                Protocol.WriteFrame(stream, Protocol.KindInit, applicationName);
            }
            catch (Exception e)
            {
                client.Dispose();
                Enqueue(connection, () => Closed(StatusCode.ExceptionOnConnect, e.Message));
                return;
            }
            Enqueue(connection, () =>
            {
                m_client = client;
                m_stream = stream;
                PeerState = PeerStateValue.Connected;
                m_listener.OnStatusChanged(StatusCode.Connect);
            });
            try
            {
                byte kind;
                object body;
                while (Protocol.ReadFrame(stream, out kind, out body))
                {
                    if (kind == Protocol.KindResponse)
                    {
                        OperationResponse r = Protocol.UnpackResponse(body);
                        Enqueue(connection, () => m_listener.OnOperationResponse(r));
                    }
                    else if (kind == Protocol.KindEvent)
                    {
                        EventData ev = Protocol.UnpackEvent(body);
                        Enqueue(connection, () => m_listener.OnEvent(ev));
                    }
                }
            }
            catch (Exception)
            {
            }
            Enqueue(connection, () => Closed(StatusCode.DisconnectByServer, null));
        }

        void Enqueue(int connection, Action a)
        {
            lock (m_incoming)
                m_incoming.Enqueue(() => { if (connection == m_connection) a(); });
        }

        void Closed(StatusCode code, string message)
        {
            if (message != null) m_listener.DebugReturn(DebugLevel.ERROR, message);
            Close();
            m_listener.OnStatusChanged(code);
        }

        void Close()
        {
            PeerState = PeerStateValue.Disconnected;
            if (m_client != null) m_client.Dispose();
            m_client = null;
            m_stream = null;
        }

        /// <summary>
        /// The state goes straight to Disconnected here and the Disconnect status arrives on the
        /// next Service() call, whereas Photon's peer passes through Disconnecting first.
        /// </summary>
        public virtual void Disconnect()
        {
            if (PeerState == PeerStateValue.Disconnected) return;
            int connection = ++m_connection;
            Close();
            Enqueue(connection, () => m_listener.OnStatusChanged(StatusCode.Disconnect));
        }

        /// <summary>Delivers what arrived since the last call; returns whether anything did.</summary>
        public virtual bool DispatchIncomingCommands()
        {
            Action a;
            lock (m_incoming)
            {
                if (m_incoming.Count == 0) return false;
                a = m_incoming.Dequeue();
            }
            a();
            return true;
        }

        /// <summary>
        /// This stub's Service() only dispatches what has arrived, because OpCustom writes to the
        /// socket at once; Photon's Service() also sends the queued outgoing commands.
        /// </summary>
        public virtual void Service()
        {
            while (DispatchIncomingCommands())
            {
            }
        }

        /// <summary>
        /// sendReliable is ignored and the frame is written immediately on the caller's thread,
        /// unlike Photon, which queues the operation and can send it unreliably.
        /// </summary>
        public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
        {
            if (PeerState != PeerStateValue.Connected) return false;
            try
            {
                Protocol.WriteFrame(m_stream, Protocol.KindRequest, Protocol.Pack(new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters }));
                return true;
            }
            catch (Exception e)
            {
                m_listener.DebugReturn(DebugLevel.ERROR, e.Message);
                return false;
            }
        }
    }
}
