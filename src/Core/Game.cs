using System;
using System.Collections;
using System.Collections.Generic;
using LevelObjects;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.NetData;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The game as a whole: the battle the player is in (its NetGame, the rules object of the
    /// level, the views of the world's items) and the helpers the screens share.
    /// </summary>
    public class Game
    {
        private static Game s_instance;

        private readonly List<Action<Item>> m_waitPlayerConnected = new List<Action<Item>>();
        private NetGame m_netGame;
        /// <summary>The battle has been left; its NetGame stays readable until the level has gone.</summary>
        private bool m_ended;
        private bool m_worldLoaded;
        private DestructibleEnvPoolObj m_destructibleEnvPool;

        /// <summary>True once connected to the battle server, false when that fails or ends.</summary>
        public event Action<bool> OnConnectingResult;
        /// <summary>A player's mech came into the battle, the local one too.</summary>
        public event Action<Item> OnConnectPlayer;
        public event Action OnLocalPlayerDeath;
        /// <summary>The winner team and every player's result.</summary>
        public event Action<int, List<PlayerInfo>> OnGameEndResult;
        public event Action<string, object> onGameRulesPropertyChanged;

        public static Game Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new Game();
                return s_instance;
            }
        }

        /// <summary>The settings of the battle Init was last given.</summary>
        public GameSettings Settings { get; private set; }
        public NetGame NetGame { get { return m_netGame; } }
        /// <summary>The rules object of the level loaded; it sets itself.</summary>
        public Rules.GameRules Rules { get; set; }

        public Vector3 LocalPlayerPos
        {
            get { return m_netGame.Avatar.Position; }
        }

        /// <summary>
        /// The grid that wakes the level's scenery near the player, made with the level's first
        /// piece of scenery.
        /// </summary>
        public DestructibleEnvPoolObj DestructibleEnvPool
        {
            get
            {
                if (m_destructibleEnvPool == null)
                    m_destructibleEnvPool = new GameObject("DestructibleEnvPool").AddComponent<DestructibleEnvPoolObj>();
                return m_destructibleEnvPool;
            }
        }

        /// <summary>True once the grid has gone with its level (or before it is made).</summary>
        public bool DestructibleEnvPoolObjReleased
        {
            get { return m_destructibleEnvPool == null; }
        }

        /// <summary>
        /// Connects to the battle server the settings name (on this device for the local game)
        /// and drops any battle before; OnConnectingResult tells how it went.
        /// </summary>
        public void Init(GameSettings settings)
        {
            EndGame();
            Settings = settings;
            m_ended = false;
            m_worldLoaded = false;
            m_netGame = new NetGame(settings);
            m_netGame.OnConnectingResult += NetGame_OnConnectingResult;
            m_netGame.OnItemCreated += NetGame_OnItemCreated;
            m_netGame.OnDamageInfo += NetGame_OnDamageInfo;
            m_netGame.OnGameRulerEvent += NetGame_OnGameRulerEvent;
            m_netGame.OnGameEndResult += NetGame_OnGameEndResult;
            m_netGame.Scene.RulesImpl.PropertyChanged += RulesImpl_PropertyChanged;
            if (!m_netGame.Connect())
                NetGame_OnConnectingResult(false);
        }

        /// <summary>
        /// Leaves the battle: the connection is closed and nothing more of it is told. The
        /// NetGame stays for the level's scripts, which still run until the level unloads.
        /// </summary>
        public void EndGame()
        {
            if (m_netGame == null || m_ended)
                return;
            m_netGame.Disconnect();
            m_ended = true;
            m_waitPlayerConnected.Clear();
        }

        /// <summary>
        /// Delivers what the battle server sent; the entry object calls it every frame. A game
        /// left is dropped once its level's rules have gone.
        /// </summary>
        public void Update()
        {
            if (m_netGame != null && !m_ended)
                m_netGame.Update();
            else if (m_ended && Rules == null)
                m_netGame = null;
        }

        /// <summary>
        /// The level has loaded: the player's mech enters it.
        /// </summary>
        public void OnLoadingWorldComplite()
        {
            m_worldLoaded = true;
            if (m_netGame != null && m_netGame.IsConnected)
                EnterWorld();
        }

        /// <summary>
        /// Calls back with the player's own mech once it is in the battle, at once if it is.
        /// </summary>
        public void WaitPlayerConnected(Action<Item> action)
        {
            if (m_netGame != null && m_netGame.Avatar != null)
                action(m_netGame.Avatar);
            else
                m_waitPlayerConnected.Add(action);
        }

        public void OnDeathLocalPlayer()
        {
            if (OnLocalPlayerDeath != null)
                OnLocalPlayerDeath();
        }

        /// <summary>
        /// The Apple-review build plays a local game only (remote setting "AppleReview").
        /// </summary>
        public bool IsAppleReviw()
        {
            return RemoteSettings.GetBool("AppleReview", false);
        }

        /// <summary>
        /// The text of a key in the language chosen; any other string, as a player's name, as it is.
        /// </summary>
        public string LocalizeString(string key)
        {
            foreach (StaticData.text row in StaticDb.Instance.text.Values)
            {
                if (row.key.Value != key)
                    continue;
                if (UI.LocalizedText.Language == UI.ELanguage.RU)
                    return row.ru.Value;
                if (UI.LocalizedText.Language == UI.ELanguage.PL)
                    return row.pl.Value;
                return row.en.Value;
            }
            return key;
        }

        /// <summary>
        /// The player's level for an amount of xp.
        /// </summary>
        public static int Xp2LevelId(int xp)
        {
            return StaticData.Player.PlayerUtils.Xp2Level(xp);
        }

        /// <summary>
        /// The player's level for an amount of xp, as shown.
        /// </summary>
        public static string Xp2LevelName(int xp)
        {
            return Xp2LevelId(xp).ToString();
        }

        /// <summary>
        /// Seconds as "H:MM:SS", with the days before when there are some ("2d 3:04:05").
        /// </summary>
        public static string Time2Str(int seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            string text = time.Hours + ":" + time.Minutes.ToString("00") + ":" + time.Seconds.ToString("00");
            return time.Days > 0 ? time.Days + "d " + text : text;
        }

        /// <summary>
        /// Seconds as the two largest units: "2d 3h", "3h 4m", "4m 5s".
        /// </summary>
        public static string Time2StrShort(int seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            if (time.Days > 0)
                return time.Days + "d " + time.Hours + "h";
            if (time.Hours > 0)
                return time.Hours + "h " + time.Minutes + "m";
            return time.Minutes + "m " + time.Seconds + "s";
        }

        private void EnterWorld()
        {
            m_netGame.EnterWorld(Reseption.RcClient.Instance.Rc.Token, LocalStorage.Instance.m_selectedMech, LocalStorage.Instance.m_hatId);
        }

        private void NetGame_OnConnectingResult(bool connected)
        {
            if (connected && m_worldLoaded)
                EnterWorld();
            if (OnConnectingResult != null)
                OnConnectingResult(connected);
        }

        /// <summary>
        /// Gives the item its view in the level: a Player for the player's own mech, a
        /// ForeignPlayer for another, a Bullet, or a weapon lying there.
        /// </summary>
        private void NetGame_OnItemCreated(Item item)
        {
            LevelObjects.ItemView view;
            Quaternion rotation = Quaternion.Euler(0, item.Rotation, 0);
            if (item is MyItem)
                view = Factory.Instance.InstanceObject("Player", item.Position, rotation).GetComponent<Player>();
            else if (item is ForeignItem)
                view = Factory.Instance.InstanceObject("ForeignPlayer", item.Position, rotation).GetComponent<ForeignPlayer>();
            else if (item is MMO.Client.Unity.Items.Bullet)
                view = Factory.Instance.InstanceBullet(item.Replication.m_dbId, item.Position, rotation).GetComponent<LevelObjects.Bullet>();
            else
                view = UnityEngine.Object.Instantiate(Factory.Instance.m_weaponInLevelView, item.Position, rotation);
            item.UserData = new ItemUserData { m_unityObject = view.transform };
            item.OnDestroy += Item_OnDestroy;
            view.AttachTo(item);

            if (item.Type != EItemType.Player)
                return;
            if (OnConnectPlayer != null)
                OnConnectPlayer(item);
            if (item is MyItem)
            {
                List<Action<Item>> actions = new List<Action<Item>>(m_waitPlayerConnected);
                m_waitPlayerConnected.Clear();
                foreach (Action<Item> action in actions)
                    action(item);
            }
        }

        /// <summary>
        /// The item has left the world: its view is let go, a pooled one back to its pool; a
        /// destroyed one keeps its item until it goes (ItemView.OnDestroy lets it go), as its
        /// scripts still run in this frame.
        /// </summary>
        private void Item_OnDestroy(Item item)
        {
            Transform obj = ((ItemUserData)item.UserData).m_unityObject;
            if (obj == null)
                return;
            LevelObjects.ItemView view = obj.GetComponent<LevelObjects.ItemView>();
            Utils.ObjectInPool pooled = obj.GetComponent<Utils.ObjectInPool>();
            if (pooled != null)
            {
                view.AttachTo(null);
                pooled.SetNoUse(view.DestroyDelay);
            }
            else
                EntryPoint.AppEntry.DestroyGameObject(obj.gameObject, view.DestroyDelay);
        }

        private void NetGame_OnDamageInfo(Item caster, Sv2Cl_DamageInfo data)
        {
            if (Rules != null)
                Rules.OnPlayerDamageInfo(caster, data);
        }

        private void NetGame_OnGameRulerEvent(int eventId, Hashtable param)
        {
            if (Rules != null)
                Rules.OnGameRulerEvent(eventId, param);
        }

        private void NetGame_OnGameEndResult(int winnerTeam, List<PlayerInfo> players)
        {
            if (OnGameEndResult != null)
                OnGameEndResult(winnerTeam, players);
        }

        private void RulesImpl_PropertyChanged(string name, object value)
        {
            if (onGameRulesPropertyChanged != null)
                onGameRulesPropertyChanged(name, value);
        }
    }
}
