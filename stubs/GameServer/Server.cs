// Stand-in for the game's servers (not rebuilt): the reception server. It answers the client's
// operations from an in-memory account store keyed by device token, sends the client's events
// (questions, group states, battle joins), and serves the static data over HTTP in the form
// DownloadDb reads.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.StandIn;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.World.Rules;
using MMO.DbProxy;

namespace GameServer
{
    public class ServerOptions
    {
        public string Host = "127.0.0.1";
        /// <summary>0 picks a free port.</summary>
        public int Port = 5055;
        /// <summary>Where the static data is served (DownloadDb asks port 1991); 0 serves none.</summary>
        public int HttpPort = 1991;
        /// <summary>Version of the static data served; a client with another one must download it.</summary>
        public int DataVersion = StaticData.Data.DATA_VERSION;
        public int ProtocolId = Login.PROTOCOL_ID;
        /// <summary>Gems and gold of a new account.</summary>
        public int StartMoney = 30;
        public int StartGolds = 1000;
        /// <summary>Weapons a new account has equipped besides the default one (its buy count of each).</summary>
        public List<int> Weapons = new List<int>();
        /// <summary>Questions asked of every new account.</summary>
        public List<string> Questions = new List<string>();
        /// <summary>Rewards queued for every new account (their tokens are made anew).</summary>
        public List<Reward> Rewards = new List<Reward>();
        /// <summary>Chests put in the slots of every new account.</summary>
        public List<int> Boxes = new List<int>();
        /// <summary>The sales running (Cl2Rc_GetSpecialOffers).</summary>
        public List<SpecialOffer> Offers = new List<SpecialOffer>();
        /// <summary>Port of the battle room; 0 picks a free port.</summary>
        public int BattlePort = 5056;
        /// <summary>Bots in the battle room from its start (--bot N).</summary>
        public int Bots;
        /// <summary>Length of a battle round, and the score that ends it sooner.</summary>
        public int RoundSeconds = 300;
        public int ScoreToWin = 10;
        /// <summary>The level and rules of the battle room, sent with each join.</summary>
        public string Level;
        public EGameRules GameRules = EGameRules.Deathmatch;
        /// <summary>Each this many accounts that log in form a group, the first its leader (--group N).</summary>
        public int GroupSize;
        /// <summary>The names the battle room is listed under (--servers N), which the Lobby pings.</summary>
        public int Servers = 1;

        /// <summary>The level given, else the start's level of the rules: "Map_3", "Map_3_" + the rules of another mode.</summary>
        public string LevelName
        {
            get { return Level ?? (GameRules == EGameRules.Deathmatch ? "Map_3" : "Map_3_" + GameRules); }
        }
    }

    public class Server
    {
        readonly ServerOptions m_options;
        readonly PeerListener m_listener;
        readonly HttpListener m_http = new HttpListener();
        readonly object m_lock = new object();
        readonly Dictionary<Account, PeerConnection> m_online = new Dictionary<Account, PeerConnection>();
        /// <summary>The accounts logged in towards the next group (GroupSize).</summary>
        public readonly List<Account> NextGroup = new List<Account>();

        public Server(ServerOptions options)
        {
            m_options = options;
            m_listener = new PeerListener(IPAddress.Parse(options.Host), options.Port);
            Db = StaticDb.Load();
            Accounts = new Accounts(options, Db);
            Battle = new BattleRoom(this);
            m_http.Prefixes.Add("http://" + options.Host + ":" + options.HttpPort + "/");
        }

        public Accounts Accounts { get; private set; }
        /// <summary>The static data this server serves; a test may change it.</summary>
        public StaticDb Db { get; private set; }
        public int Port { get { return m_listener.Port; } }
        public BattleRoom Battle { get; private set; }
        /// <summary>The port the battle room listens on.</summary>
        public int BattlePort { get { return Battle.Port; } }
        /// <summary>Held by whatever reads or changes accounts, the battle room too.</summary>
        public object Lock { get { return m_lock; } }
        /// <summary>"host:port" of the battle room.</summary>
        public string BattleAddress { get { return m_options.Host + ":" + BattlePort; } }

        public void Start()
        {
            m_listener.Start(OnConnect);
            Battle.Start();
            if (m_options.HttpPort <= 0)
                return;
            m_http.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            Battle.Stop();
            if (m_http.IsListening)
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
            connection.OnDisconnect += OnDisconnect;
        }

        void OnDisconnect(PeerConnection connection)
        {
            lock (m_lock)
            {
                Account account = connection.UserData as Account;
                PeerConnection online;
                if (account != null && m_online.TryGetValue(account, out online) && online == connection)
                    m_online.Remove(account);
            }
        }

        /// <summary>Sends an event to the account's client when it is connected.</summary>
        public void SendEvent(Account account, ERcEventCode code, object data)
        {
            lock (m_lock)
            {
                PeerConnection connection;
                if (!m_online.TryGetValue(account, out connection))
                    return;
                Dictionary<byte, object> parameters = new Dictionary<byte, object>();
                parameters[EParameterCode.Data] = JSON.Serialize(data);
                connection.SendEvent(new EventData { Code = (byte)code, Parameters = parameters });
            }
        }

        /// <summary>Asks the account a question; its client hears it now, or at its next login.</summary>
        public Question QueueQuestion(Account account, string text)
        {
            Question question = new Question(text);
            lock (m_lock)
            {
                account.Questions.Add(question);
                SendEvent(account, ERcEventCode.QuestionTask, question.ToTask());
            }
            return question;
        }

        /// <summary>Puts the accounts in a group, the first its leader, and tells each of it.</summary>
        public Group MakeGroup(params Account[] accounts)
        {
            Group group = new Group();
            lock (m_lock)
            {
                group.Members.AddRange(accounts);
                foreach (Account account in accounts)
                {
                    account.Group = group;
                    SendEvent(account, ERcEventCode.ChangeGroupState, Reception.GroupState(group, 1));
                }
            }
            return group;
        }

        void OnRequest(PeerConnection connection, OperationRequest request)
        {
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
                    if (account != null)
                        m_online[account] = connection;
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
                // Sent in the lock, as every message to a client is, so that messages from
                // several threads do not interleave and accounts do not change while written.
                Respond(connection, request, ret, response);
                if (code == EOperationCode.Login && account != null)
                    Reception.AfterLogin(this, account);
            }
        }

        /// <summary>Answers a request: its request id copied, and the response as JSON when not null.</summary>
        internal static void Respond(PeerConnection connection, OperationRequest request, EOpRet ret, object response)
        {
            object id;
            request.Parameters.TryGetValue(EParameterCode.RequestId, out id);
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[EParameterCode.RequestId] = id;
            if (response != null)
                parameters[EParameterCode.Data] = JSON.Serialize(response);
            connection.SendResponse(new OperationResponse { OperationCode = request.OperationCode, ReturnCode = (short)ret, Parameters = parameters });
        }

        public ServerOptions Options { get { return m_options; } }
    }
}
