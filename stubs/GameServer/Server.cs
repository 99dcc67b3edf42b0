// Stand-in for the game's servers (not rebuilt): the reception server. It answers the client's
// operations from an in-memory account store keyed by device token, and serves the static data
// over HTTP in the form DownloadDb reads.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.StandIn;
using MMO.Common;
using MMO.Common.Operations;
using MMO.DbProxy;

namespace GameServer
{
    public class ServerOptions
    {
        public string Host = "127.0.0.1";
        /// <summary>0 picks a free port.</summary>
        public int Port = 5055;
        public int HttpPort = 1991;
        /// <summary>Version of the static data served; a client with another one must download it.</summary>
        public int DataVersion = StaticData.Data.DATA_VERSION;
        public int ProtocolId = Login.PROTOCOL_ID;
    }

    public class Server
    {
        readonly ServerOptions m_options;
        readonly PeerListener m_listener;
        readonly HttpListener m_http = new HttpListener();
        readonly object m_lock = new object();

        public Server(ServerOptions options)
        {
            m_options = options;
            m_listener = new PeerListener(IPAddress.Parse(options.Host), options.Port);
            Accounts = new Accounts();
            Db = StaticDb.Load();
            m_http.Prefixes.Add("http://" + options.Host + ":" + options.HttpPort + "/");
        }

        public Accounts Accounts { get; private set; }
        /// <summary>The static data this server serves; a test may change it.</summary>
        public StaticDb Db { get; private set; }
        public int Port { get { return m_listener.Port; } }

        public void Start()
        {
            m_listener.Start(OnConnect);
            m_http.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            m_http.Close();
        }

        void ServeHttp()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_http.GetContext();
                    byte[] body;
                    lock (m_lock)
                    {
                        StaticData.Data.ReplicateTables tables = Db.GetReplicationTables();
                        tables.m_version = m_options.DataVersion;
                        body = Encoding.UTF8.GetBytes(JSON.Serialize(tables));
                    }
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        void OnConnect(PeerConnection connection)
        {
            connection.OnRequest += OnRequest;
        }

        void OnRequest(PeerConnection connection, OperationRequest request)
        {
            object id;
            request.Parameters.TryGetValue(EParameterCode.RequestId, out id);
            string data = (string)request.Parameters[EParameterCode.Data];
            EOpRet ret = EOpRet.Success;
            object response;
            lock (m_lock)
            {
                Account account = connection.UserData as Account;
                EOperationCode code = (EOperationCode)request.OperationCode;
                if (code == EOperationCode.Login)
                {
                    Login.Response r = Reception.Login(this, JSON.Deserialize<Login.Request>(data), ref account);
                    connection.UserData = account;
                    ret = r.m_eLoginType == ELoginType.Normal || r.m_eLoginType == ELoginType.ErrorFixDb ? EOpRet.Success : EOpRet.Error;
                    response = r;
                }
                else if (account == null)
                {
                    ret = EOpRet.NotAuthorized;
                    response = null;
                }
                else
                {
                    response = Reception.Handle(this, account, code, data, out ret);
                }
            }
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[EParameterCode.RequestId] = id;
            if (response != null)
                parameters[EParameterCode.Data] = JSON.Serialize(response);
            connection.SendResponse(new OperationResponse { OperationCode = request.OperationCode, ReturnCode = (short)ret, Parameters = parameters });
        }

        public ServerOptions Options { get { return m_options; } }
    }
}
