/*
 * Runs the client side of a battle connection. It sends requests through a Peer and tracks them in
 * SentOperations until they are answered or lost. It turns server events into Item objects, kept
 * both by type and by id. The peer calls OnStatusChanged, OnOperationResponse and OnEvent only
 * while Update pumps it, so nothing is delivered between frames. Item moves are timed to give
 * PingTime and LostMoveFrame. Items are made in CreateItem, changed by events that carry their id,
 * and dropped from both maps on ItemDestroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.LocalGame;
using MMO.Client.Unity.World;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.DbProxy;

namespace MMO.Client.Unity
{
    /// <summary>
    /// The client of a battle server: its own connection, the world items it is sent (kept by
    /// type, the player's own Avatar among them), the rules properties, and the requests on their
    /// way. Whatever arrives is delivered when the game calls Update.
    /// </summary>
    public class NetGame
    {
        /// <summary>
        /// The latest client made; Core.Game makes them, so this is Core.Game.Instance.NetGame.
        /// </summary>
        public static NetGame Instance { get; private set; }

        private readonly NetSettings m_settings;
        private readonly Peer m_peer;
        private readonly SentOperations m_sent = new SentOperations();
        /// <summary>
        /// Items grouped by type, then by id; m_itemsById holds the same items by id alone, and the
        /// two maps must always change together.
        /// </summary>
        private readonly Dictionary<EItemType, Dictionary<int, Item>> m_items = new Dictionary<EItemType, Dictionary<int, Item>>();
        private readonly Dictionary<int, Item> m_itemsById = new Dictionary<int, Item>();
        /// <summary>
        /// Send times of ItemMove requests, oldest first; each answered move takes the oldest
        /// entry.
        /// </summary>
        private readonly Queue<long> m_moveSendTimes = new Queue<long>();
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private readonly Scene m_scene = new Scene();

        /// <summary>
        /// Told true once connected, false when the connection fails or is lost.
        /// </summary>
        public event Action<bool> OnConnectingResult;
        /// <summary>
        /// A new item, before its properties are applied (Item.SetProperty follows).
        /// </summary>
        public event Action<Item> OnItemCreated;
        public event Action<Item, Sv2Cl_DamageInfo> OnDamageInfo;
        public event Action<int, Hashtable> OnGameRulerEvent;
        public event Action<int, List<PlayerInfo>> OnGameEndResult;

        static NetGame()
        {
            // Registers Vec3 with Photon so it can travel as a parameter; this is done once for
            // the type, before any client exists.
            PhotonPeer.RegisterType(typeof(Mathv.Vec3), Mathv.Vec3.PHOTON_CODE, Mathv.Vec3.Serialize, Mathv.Vec3.Deserialize);
        }

        public NetGame(NetSettings settings)
        {
            m_settings = settings;
            // A local game talks to a server in the same process through PeerLocalServer; the rest
            // of NetGame treats both peers the same way.
            if (NetSettings.IsLocalGame)
                m_peer = new PeerLocalServer(this, ConnectionProtocol.Udp, true);
            else
                m_peer = new Peer(this, ConnectionProtocol.Udp, true);
            Instance = this;
        }

        public Dictionary<EItemType, Dictionary<int, Item>> Items { get { return m_items; } }
        /// <summary>The player's own mech; null until the server has made it.</summary>
        public MyItem Avatar { get; private set; }
        public Scene Scene { get { return m_scene; } }
        public bool IsConnected { get; private set; }
        /// <summary>Address of the battle server.</summary>
        public string LastServer { get { return m_settings.ServerAddress; } }
        /// <summary>Milliseconds the last answered move took to come back.</summary>
        public int PingTime { get; private set; }
        /// <summary>Moves sent and not answered yet.</summary>
        public int LostMoveFrame { get; private set; }
        /// <summary>Time.time of the last answered move.</summary>
        public float MoveSuccessTime { get; private set; }

        /// <summary>
        /// Starts connecting; false if it cannot start, as with an address without a port.
        /// </summary>
        public bool Connect()
        {
            return m_peer.Connect(m_settings.ServerAddress, m_settings.ApplicationName);
        }

        public void Disconnect()
        {
            m_peer.Disconnect();
        }

        /// <summary>
        /// Asks the server for the player's mech in the level that has been loaded.
        /// </summary>
        public void EnterWorld(string token, int vehicleId, int hatId)
        {
            SendItemRequest(EItemRequestCode.EnterWorld, new Cl2Sv_EnterWorld { m_token = token, m_vehicleId = vehicleId, m_hatId = hatId });
        }

        public bool TryGetItem(EItemType type, int id, out Item item)
        {
            item = null;
            Dictionary<int, Item> items;
            // Returns false when no item of that type has been made or none has that id; item is
            // null then.
            return m_items.TryGetValue(type, out items) && items.TryGetValue(id, out item);
        }

        /// <summary>
        /// Delivers what arrived since the last frame: status changes, responses and events.
        /// </summary>
        public void Update()
        {
            // Service sends queued requests and dispatches what has arrived, calling back into
            // this class on this thread; after that, requests SentOperations has marked failed get
            // their callbacks through Complete.
            m_peer.Service();
            m_sent.CompleteFailed(Complete);
        }

        internal void Send(OperationHandler handler, Action<IOperationHandler, EOpRet> callback)
        {
            m_sent.Send(m_peer, handler, callback);
        }

        internal void SendItemRequest(EItemRequestCode code, object request)
        {
            // Ping is measured only on moves. For example, moves sent at 100, 150 and 200 ms make
            // LostMoveFrame 3; an answer at 180 ms sets PingTime to 80 and LostMoveFrame to 0, and
            // leaves 150 and 200 queued.
            if (code == EItemRequestCode.ItemMove)
            {
                LostMoveFrame++;
                m_moveSendTimes.Enqueue(m_clock.ElapsedMilliseconds);
            }
            Send(new ItemRequest(code, request), null);
        }

        internal void OnStatusChanged(StatusCode statusCode)
        {
            // Every status other than Connect counts as not connected.
            IsConnected = statusCode == StatusCode.Connect;
            if (!IsConnected)
            {
                // Requests still waiting for an answer are handed to SentOperations as lost.
                m_sent.Lose();
            }
            if (OnConnectingResult != null)
                OnConnectingResult(IsConnected);
        }

        internal void OnOperationResponse(OperationResponse response)
        {
            // Answer matches the response to the request that was sent; a response it cannot match
            // is dropped.
            OperationHandler handler = m_sent.Answer(response);
            if (handler == null)
                return;
            if (response.OperationCode == (byte)EItemRequestCode.ItemMove)
            {
                // A single answer resets the unanswered count to zero, even when more moves are
                // still queued.
                LostMoveFrame = 0;
                MoveSuccessTime = UnityEngine.Time.time;
                PingTime = (int)(m_clock.ElapsedMilliseconds - m_moveSendTimes.Dequeue());
            }
            Complete(handler, (EOpRet)response.ReturnCode);
        }

        private void Complete(OperationHandler handler, EOpRet ret)
        {
            // Item requests carry no callback, so completing them does nothing more.
            if (handler.m_callback != null)
                handler.m_callback(handler, ret);
        }

        /// <summary>
        /// What the server sends unasked: the world's items and their changes, the rules, the end.
        /// </summary>
        internal void OnEvent(EventData eventData)
        {
            // The item is looked up whenever an int id comes with the event; an unknown id leaves
            // it null.
            object itemId = eventData[EBattleParameterCode.ItemId];
            Item item = null;
            if (itemId is int)
                m_itemsById.TryGetValue((int)itemId, out item);
            string data = eventData[EParameterCode.Data] as string;
            object value = eventData[EBattleParameterCode.Value];
            // The events in this switch need no known item and return; the ones in the next switch
            // act on the item and are skipped when it is unknown.
            switch ((EEventCode)eventData.Code)
            {
                case EEventCode.ItemCreated:
                    CreateItem(JSON.Deserialize<ItemReplicationSnapshot>(data), (Hashtable)eventData[EBattleParameterCode.Table]);
                    return;
                case EEventCode.RulesEvent:
                    if (OnGameRulerEvent != null)
                        OnGameRulerEvent((int)value, (Hashtable)eventData[EBattleParameterCode.Table]);
                    return;
                case EEventCode.RulesProperty:
                    m_scene.RulesImpl.SetProperty((string)eventData[EBattleParameterCode.Name], value);
                    return;
                case EEventCode.GameEnd:
                    if (OnGameEndResult != null)
                        OnGameEndResult((int)value, JSON.Deserialize<List<PlayerInfo>>(data));
                    return;
                case EEventCode.DamageInfo:
                    if (OnDamageInfo != null)
                        OnDamageInfo(item, JSON.Deserialize<Sv2Cl_DamageInfo>(data));
                    return;
            }
            if (item == null)
                return;
            switch ((EEventCode)eventData.Code)
            {
                case EEventCode.ItemDestroyed:
                    // The item is removed from both maps and cleared as Avatar before Destroy, so
                    // nothing reaches a destroyed item through NetGame.
                    m_itemsById.Remove(item.Id);
                    m_items[item.Type].Remove(item.Id);
                    if (item == Avatar)
                        Avatar = null;
                    item.Destroy();
                    break;
                case EEventCode.ItemProperty:
                    item.ChangeProperty((string)eventData[EBattleParameterCode.Name], value);
                    break;
                case EEventCode.ItemState:
                    // The value must be a boxed byte, because it is unboxed as byte before the
                    // enum cast.
                    item.ChangeState((EItemStates)(byte)value);
                    break;
                case EEventCode.ItemMoved:
                    item.Move(JSON.Deserialize<ItemMoved>(data));
                    break;
                case EEventCode.ItemSynchPos:
                    item.SynchPos(JSON.Deserialize<ItemSynchPos>(data));
                    break;
                case EEventCode.ItemJump:
                    item.Jump();
                    break;
                case EEventCode.ItemLook:
                    item.LookTo(ToVector(JSON.Deserialize<Mathv.Vec3>(data)));
                    break;
                // These three cases cast the item, so they require it to be an AvatarItem.
                case EEventCode.ItemInventory:
                    ((AvatarItem)item).ChangeInventory(JSON.Deserialize<List<WeaponReplicationSnapshot>>(data), (int)value);
                    break;
                case EEventCode.ItemActiveWeapon:
                    ((AvatarItem)item).ChangeActiveWeapon((int)value);
                    break;
                case EEventCode.WeaponState:
                    ((AvatarItem)item).ChangeWeaponState(JSON.Deserialize<WeaponReplicationSnapshot>(data));
                    break;
                case EEventCode.AddInteractor:
                    // The value holds two ints, passed in order as the two arguments.
                    item.AddInteractorInstance(((int[])value)[0], ((int[])value)[1]);
                    break;
                case EEventCode.RemoveInteractor:
                    item.RemoveInteractorInstance((int)value);
                    break;
                case EEventCode.Emoji:
                    item.ShowEmoji((string)value);
                    break;
            }
        }

        private void CreateItem(ItemReplicationSnapshot snapshot, Hashtable properties)
        {
            Item item;
            // A bullet is linked to its caster and target when they are known; either may be null.
            if (snapshot.m_type == EItemType.Bullet)
            {
                Item caster;
                Item target;
                m_itemsById.TryGetValue(snapshot.m_casterId, out caster);
                m_itemsById.TryGetValue(snapshot.m_targetId, out target);
                item = new MMO.Client.Unity.Items.Bullet(this, snapshot, properties, caster, target);
            }
            else if (snapshot.m_type == EItemType.Weapon)
                item = new MMO.Client.Unity.Items.Weapon(this, snapshot, properties);
            else if (snapshot.m_isMine)
                item = Avatar = new MyItem(this, snapshot, properties);
            else
                item = new ForeignItem(this, snapshot, properties);
            if (!m_items.ContainsKey(item.Type))
                m_items[item.Type] = new Dictionary<int, Item>();
            // An item whose id is already present replaces the old entry in both maps.
            m_items[item.Type][item.Id] = item;
            m_itemsById[item.Id] = item;
            // Subscribers see the item before its properties are applied.
            if (OnItemCreated != null)
                OnItemCreated(item);
            item.ApplyProperties();
        }

        /// <summary>
        /// Copies the vector component by component from the network type to Unity's.
        /// </summary>
        public static UnityEngine.Vector3 ToVector(Mathv.Vec3 v)
        {
            return new UnityEngine.Vector3(v.x, v.y, v.z);
        }

        /// <summary>
        /// Copies the vector component by component from Unity's type to the network one.
        /// </summary>
        public static Mathv.Vec3 ToVec3(UnityEngine.Vector3 v)
        {
            return new Mathv.Vec3(v.x, v.y, v.z);
        }

        /// <summary>
        /// A request about the player's items, with no answer the caller waits for.
        /// </summary>
        private class ItemRequest : OperationHandler<object, object>
        {
            /// <summary>
            /// The item request code doubles as the operation code, which is why
            /// OnOperationResponse compares the response code with ItemMove.
            /// </summary>
            public ItemRequest(EItemRequestCode code, object request)
                : base((EOperationCode)code)
            {
                Request = request;
            }
        }
    }
}
