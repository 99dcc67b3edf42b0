using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.World.Rules;
using MMO.DbProxy;
using StaticData;
using UnityEngine;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The client of the reception server: its connection state, the account it logged in to,
    /// and the operations on their way, each answered through its callback.
    /// </summary>
    public class Rc
    {
        /// <summary>
        /// The latest client made; RcClient makes them, so this is RcClient.Instance.Rc.
        /// </summary>
        public static Rc Instance { get; private set; }

        private readonly IRcListener m_listener;
        private readonly NetSettings m_settings;
        private readonly SentOperations m_sent = new SentOperations();
        private readonly TopPlayers m_top5Info = new TopPlayers();
        private readonly List<Rc2Cl_QuestionTask> m_tasks = new List<Rc2Cl_QuestionTask>();
        private Peer m_peer;
        private List<item> m_items = new List<item>();
        private Dictionary<int, int> m_equip = new Dictionary<int, int>();
        private int m_vipSeconds;
        private float m_vipReceiveTime;
        private int m_accountAgeSeconds;

        public Rc(IRcListener listener, NetSettings settings)
        {
            m_listener = listener;
            m_settings = settings;
            ConnectState = ERcConnectState.Off;
            BoxSlots = new BoxSlots(this);
            Sales = new SalesInfo();
            StarterBundle = new BundleInfo();
            RotateBundle = new BundleInfo();
            GameServers = new List<GameServerInfo>();
            Instance = this;
        }

        /// <summary>The server asks a question (Rc2Cl_QuestionTask); unheard ones wait in Tasks.</summary>
        public event Action<Rc2Cl_QuestionTask> OnServerQuestionTask;
        public event Action<Rc2Cl_ChangeGroupState> OnChangeGroupState;
        /// <summary>The answer to a GameRequest: battle server "host:port", level name, rules.</summary>
        public event Action<string, string, EGameRules> OnRequestJoinGame;
        /// <summary>A chest was opened (Cl2Rc_TryReleaseBox), with what it gave.</summary>
        public event Action<Cl2Rc_TryReleaseBox.Response> onReleaseBox;
        /// <summary>The running weapon upgrade started, ended or changed.</summary>
        public event Action OnChangeActiveUpgrade;

        public ERcConnectState ConnectState { get; private set; }
        public int AccountId { get; private set; }
        public string Token { get; private set; }
        public string UserName { get; private set; }
        public int Xp { get; private set; }
        /// <summary>Gems, the hard currency.</summary>
        public int Money { get; private set; }
        /// <summary>Gold, the soft currency.</summary>
        public int Golds { get; private set; }
        /// <summary>Time.time of the login.</summary>
        public float LoginTime { get; private set; }
        public IEnumerable<item> Items { get { return m_items; } }
        public TopPlayers Top5Info { get { return m_top5Info; } }
        /// <summary>Questions the server asked while nobody listened to OnServerQuestionTask.</summary>
        public List<Rc2Cl_QuestionTask> Tasks { get { return m_tasks; } }
        public BoxSlots BoxSlots { get; private set; }
        /// <summary>Which first-purchase bonuses are spent; the shop updates them after a purchase.</summary>
        public SalesInfo Sales { get; private set; }
        /// <summary>Null until Cl2Rc_GetSpecialOffers has answered.</summary>
        public SpecialOffersSvInfo SpecialOffers { get; internal set; }
        /// <summary>Null when no upgrade runs.</summary>
        public ActiveUpgradeInfo ActiveUpgrade { get; private set; }
        /// <summary>Null when the player is in no group.</summary>
        public Group Group { get; private set; }
        public ClanInfo ClanInfo { get; private set; }
        public List<GameServerInfo> GameServers { get; internal set; }
        public BundleInfo StarterBundle { get; internal set; }
        public BundleInfo RotateBundle { get; internal set; }

        /// <summary>Seconds of VIP left now.</summary>
        public int VipEndSecondsTime
        {
            get { return Math.Max(0, m_vipSeconds - (int)(Time.time - m_vipReceiveTime)); }
        }

        public bool IsVip
        {
            get { return VipEndSecondsTime > 0; }
        }

        /// <summary>VIP players see no ads.</summary>
        public bool RemoveAds
        {
            get { return IsVip; }
        }

        public bool IsHaveWeapon(int weaponId)
        {
            return m_items.Exists(it => !it.weapon_id.IsNull && it.weapon_id.Value == weaponId);
        }

        /// <summary>The item id equipped in the slot; -1 when the slot is empty.</summary>
        public int TryGetEquipSlotValue(MMO.DbProxy.StaticData.EWeaponSlotType slot)
        {
            int itemId;
            return m_equip.TryGetValue((int)slot, out itemId) ? itemId : -1;
        }

        /// <summary>The owned item with this id; null when there is none.</summary>
        public item FindItem(int itemId)
        {
            return m_items.Find(it => it.id.Value == itemId);
        }

        /// <summary>Asks for the bundles on offer into StarterBundle and RotateBundle.</summary>
        public void GetBundles(Action<IOperationHandler, EOpRet> callback)
        {
            Send(new Operations.Cl2Rc_GetBundles.Handler(), callback);
        }

        /// <summary>Asks the server to grant a bundle the store has been paid for.</summary>
        public void TryBuyBundle(int bundleId, string transactionId, string token, Action<IOperationHandler, EOpRet> callback)
        {
            Operations.Cl2Rc_TryBuyBundle.Handler handler = new Operations.Cl2Rc_TryBuyBundle.Handler();
            handler.Request.m_bundleId = bundleId;
            handler.Request.m_transactionId = transactionId;
            handler.Request.m_token = token;
            Send(handler, callback);
        }

        /// <summary>Age of the account in seconds at the login.</summary>
        public int AccountCreateSecondsTime
        {
            get { return m_accountAgeSeconds; }
        }

        /// <summary>
        /// Starts connecting through the peer to the settings' server; false if it cannot start,
        /// as when the peer is connecting or connected already.
        /// </summary>
        public bool Init(Peer peer)
        {
            m_peer = peer;
            bool started = peer.Connect(m_settings.ServerAddress, m_settings.ApplicationName);
            if (started)
                ConnectState = ERcConnectState.Connecting;
            return started;
        }

        /// <summary>
        /// Delivers what arrived since the last frame: status changes and responses.
        /// </summary>
        public void Update()
        {
            if (m_peer != null)
                m_peer.Service();
            m_sent.CompleteFailed(Complete);
        }

        internal void Send(OperationHandler handler, Action<IOperationHandler, EOpRet> callback)
        {
            m_sent.Send(m_peer, handler, callback);
        }

        internal void OnStatusChanged(StatusCode statusCode)
        {
            if (statusCode == StatusCode.Connect)
            {
                ConnectState = ERcConnectState.Login;
                m_listener.OnConnect();
                return;
            }
            ConnectState = ERcConnectState.Off;
            m_sent.Lose();
            m_listener.OnDisconnect(statusCode);
        }

        internal void OnOperationResponse(OperationResponse response)
        {
            OperationHandler handler = m_sent.Answer(response);
            if (handler != null)
                Complete(handler, (EOpRet)response.ReturnCode);
        }

        /// <summary>
        /// What the server sends unasked.
        /// </summary>
        internal void OnEvent(EventData eventData)
        {
            string data = eventData[EParameterCode.Data] as string;
            switch ((ERcEventCode)eventData.Code)
            {
                case ERcEventCode.QuestionTask:
                    Rc2Cl_QuestionTask task = JSON.Deserialize<Rc2Cl_QuestionTask>(data);
                    if (OnServerQuestionTask != null)
                        OnServerQuestionTask(task);
                    else
                        m_tasks.Add(task);
                    break;
                case ERcEventCode.ChangeGroupState:
                    Rc2Cl_ChangeGroupState state = JSON.Deserialize<Rc2Cl_ChangeGroupState>(data);
                    Group = state.m_state == 0 ? null : new Group
                    {
                        Members = state.m_members.ConvertAll(m => new Group.MemberInfo { accountId = m.m_accountId, ready = m.m_ready }).ToArray()
                    };
                    if (OnChangeGroupState != null)
                        OnChangeGroupState(state);
                    break;
                case ERcEventCode.RequestJoinGame:
                    Rc2Cl_RequestJoinGame join = JSON.Deserialize<Rc2Cl_RequestJoinGame>(data);
                    if (OnRequestJoinGame != null)
                        OnRequestJoinGame(join.m_host, join.m_level, join.m_rules);
                    break;
                default:
                    Debug.Log("Reception event " + eventData.Code + " not handled.");
                    break;
            }
        }

        /// <summary>
        /// Takes over the account a response carries, then lets the handler and the caller see it.
        /// </summary>
        private void Complete(OperationHandler handler, EOpRet ret)
        {
            AccountResponse accountResponse = handler.GetResponse() as AccountResponse;
            if (accountResponse != null && accountResponse.m_account != null)
                OnAccount(accountResponse.m_account);
            handler.OnResponse(this, ret);
            if (handler.m_callback != null)
                handler.m_callback(handler, ret);
        }

        internal void OnLogin(string token, Login.Response response)
        {
            AccountId = response.m_accountId;
            Token = token;
            UserName = response.m_userName;
            Sales = response.m_sales;
            m_tasks.Clear();
            m_tasks.AddRange(response.m_tasks);
            m_accountAgeSeconds = response.m_accountAgeSeconds;
            LoginTime = Time.time;
            OnAccount(response.m_account);
            ConnectState = ERcConnectState.Authed;
            m_listener.OnLogining(AccountId, Token);
        }

        /// <summary>
        /// Writes the new state of an item the client holds into its old object, so that whoever
        /// holds the item sees it change.
        /// </summary>
        private List<item> KeepItemObjects(List<item> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                item old = FindItem(items[i].id.Value);
                if (old == null)
                    continue;
                foreach (FieldInfo column in typeof(item).GetFields())
                    column.SetValue(old, column.GetValue(items[i]));
                items[i] = old;
            }
            return items;
        }

        internal void OnReleaseBox(Cl2Rc_TryReleaseBox.Response response)
        {
            if (onReleaseBox != null)
                onReleaseBox(response);
        }

        private void OnAccount(AccountInfo account)
        {
            Xp = account.m_xp;
            Money = account.m_money;
            Golds = account.m_golds;
            m_vipSeconds = account.m_vipSeconds;
            m_vipReceiveTime = Time.time;
            m_items = KeepItemObjects(account.m_items);
            m_equip = account.m_equip;
            BoxSlots.Set(account.m_boxSlots);

            ActiveUpgradeInfo old = ActiveUpgrade;
            UpgradeInfo upgrade = account.m_upgrade;
            ActiveUpgrade = upgrade == null ? null : new ActiveUpgradeInfo
            {
                ItemId = upgrade.m_itemId,
                UpgradeType = upgrade.m_type,
                ResponceTime = Time.time,
                TimeDiff = upgrade.m_passedSec
            };
            bool changed = (old == null || upgrade == null) ? old != ActiveUpgrade : (old.ItemId != upgrade.m_itemId || old.UpgradeType != upgrade.m_type);
            if (changed && OnChangeActiveUpgrade != null)
                OnChangeActiveUpgrade();
        }
    }
}
