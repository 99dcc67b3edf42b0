using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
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
        private readonly Dictionary<int, OperationHandler> m_pending = new Dictionary<int, OperationHandler>();
        private readonly List<OperationHandler> m_failed = new List<OperationHandler>();
        private readonly TopPlayers m_top5Info = new TopPlayers();
        private Peer m_peer;
        private int m_lastRequestId;
        private List<item> m_items = new List<item>();
        private int m_vipSeconds;
        private int m_accountAgeSeconds;

        public Rc(IRcListener listener, NetSettings settings)
        {
            m_listener = listener;
            m_settings = settings;
            ConnectState = ERcConnectState.Off;
            Instance = this;
        }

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

        /// <summary>Seconds of VIP left now.</summary>
        public int VipEndSecondsTime
        {
            get { return Math.Max(0, m_vipSeconds - (int)(Time.time - LoginTime)); }
        }

        public bool IsVip
        {
            get { return VipEndSecondsTime > 0; }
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
            while (m_failed.Count > 0)
            {
                OperationHandler handler = m_failed[0];
                m_failed.RemoveAt(0);
                Complete(handler, EOpRet.Error);
            }
        }

        internal void Send(OperationHandler handler, Action<IOperationHandler, EOpRet> callback)
        {
            handler.m_callback = callback;
            int id = ++m_lastRequestId;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[EParameterCode.Data] = JSON.Serialize(handler.RequestData);
            parameters[EParameterCode.RequestId] = id;
            if (m_peer != null && m_peer.Send((byte)handler.Code, parameters))
                m_pending[id] = handler;
            else
                m_failed.Add(handler);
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
            m_failed.AddRange(m_pending.Values);
            m_pending.Clear();
            m_listener.OnDisconnect(statusCode);
        }

        internal void OnOperationResponse(OperationResponse response)
        {
            object id = response[EParameterCode.RequestId];
            OperationHandler handler;
            if (!(id is int) || !m_pending.TryGetValue((int)id, out handler))
                return;
            m_pending.Remove((int)id);
            string data = response[EParameterCode.Data] as string;
            if (data != null)
                handler.ReadResponse(data);
            Complete(handler, (EOpRet)response.ReturnCode);
        }

        /// <summary>
        /// What the server sends unasked.
        /// </summary>
        internal void OnEvent(EventData eventData)
        {
            Debug.Log("Reception event " + eventData.Code + " not handled.");
        }

        private void Complete(OperationHandler handler, EOpRet ret)
        {
            handler.OnResponse(this, ret);
            if (handler.m_callback != null)
                handler.m_callback(handler, ret);
        }

        internal void OnLogin(string token, Login.Response response)
        {
            AccountId = response.m_accountId;
            Token = token;
            UserName = response.m_userName;
            Xp = response.m_xp;
            Money = response.m_money;
            Golds = response.m_golds;
            m_items = response.m_items;
            m_vipSeconds = response.m_vipSeconds;
            m_accountAgeSeconds = response.m_accountAgeSeconds;
            LoginTime = Time.time;
            ConnectState = ERcConnectState.Authed;
            m_listener.OnLogining(AccountId, Token);
        }
    }
}
