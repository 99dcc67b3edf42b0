using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that play against the server stand-in, started in-process on free ports,
    /// and stopped after the test. The static data is served (on DownloadDb's fixed port) only to a
    /// game that must download it, one with another data version.
    /// </summary>
    public abstract class ServerStage : IDisposable
    {
        protected Server Server { get; private set; }

        protected void StartServer(ServerOptions options)
        {
            options.Port = 0;
            options.BattlePort = 0;
            if (options.DataVersion == StaticData.Data.DATA_VERSION)
                options.HttpPort = 0;
            Server = new Server(options);
            Server.Start();
        }

        /// <summary>
        /// Starts a server with these options, then the game (with these remote settings too),
        /// which logs in to a new account and opens the hangar; returns that account.
        /// </summary>
        protected Account OpenHangar(ServerOptions options = null, params KeyValuePair<string, object>[] settings)
        {
            StartServer(options ?? new ServerOptions());
            return OpenGame(settings);
        }

        /// <summary>
        /// Opens the game as on another device (its own PlayerPrefs) against the running server,
        /// with these remote settings too; it logs in to a new account and opens the hangar;
        /// returns that account.
        /// </summary>
        protected Account OpenGame(params KeyValuePair<string, object>[] settings)
        {
            StartGame(settings);
            return WaitForHangar();
        }

        /// <summary>Opens the game on a new device against the running server, with these remote settings too.</summary>
        protected void StartGame(params KeyValuePair<string, object>[] settings)
        {
            List<KeyValuePair<string, object>> all = new List<KeyValuePair<string, object>>(settings);
            all.Add(Stage.Setting("Server_v1.0", "127.0.0.1:" + Server.Port));
            Stage.Open(all.ToArray());
        }

        /// <summary>Plays until the hangar has opened and settled; returns the server's account logged in.</summary>
        protected Account WaitForHangar()
        {
            if (!Stage.PlayUntil(() => LevelIs("MechAngar")))
                throw new InvalidOperationException("The hangar did not open.");
            Stage.Play(0.5f);
            return Server.Accounts.Find(Core.LocalStorage.Instance.m_accessToken);
        }

        /// <summary>
        /// Asserts that the analytics event reached Unity Analytics, Fabric Answers and Firebase
        /// (their stand-ins write to the log) with the fields every event shares.
        /// </summary>
        protected static void AssertEventSent(string name)
        {
            string[] lines = EntryPoint.AppEntry.Instance.Log.Split('\n');
            foreach (string service in new[] { "Analytics event ", "Answers event ", "Firebase.Analytics event " })
                Assert.Contains(lines, l => l.StartsWith(service + name + " ") && l.Contains("__ingame_time=") && l.Contains("__battle_counts=") && l.Contains("__level="));
        }

        /// <summary>
        /// Opens the hangar, starts a battle from it in the server's game mode, and plays until
        /// the server's level of that mode has loaded and holds the local player; returns the account.
        /// </summary>
        protected Account OpenBattle(ServerOptions options = null)
        {
            options = options ?? new ServerOptions();
            Account account = OpenHangar(options);
            HoldFire(false);
            StartBattle(options.GameRules);
            if (!Stage.PlayUntil(() => LocalPlayer != null && LocalPlayer.View != null))
                throw new InvalidOperationException("The battle did not start.");
            Assert.Equal(options.LevelName, Application.loadedLevelName);
            return account;
        }

        /// <summary>Presses the hangar's start and picks the game mode.</summary>
        protected static void StartBattle(MMO.Common.World.Rules.EGameRules rules)
        {
            Hangar.OnPressStartBtn();
            Stage.Play(0.1f);
            UnityEngine.Object.FindObjectOfType<UI.SelectGameRules>().OnSelectRules(rules);
        }

        /// <summary>Turns the local player and its camera to a point, as a drag on the screen does.</summary>
        protected static void Face(Vector3 point)
        {
            Vector3 to = point - LocalPlayer.transform.position;
            to.y = 0;
            LocalPlayer.transform.rotation = Quaternion.LookRotation(to);
            LocalPlayer.Camera3d.OnPlayerTeleport();
        }

        /// <summary>Holds the fire stick down, or lets it go.</summary>
        protected static void HoldFire(bool held)
        {
            Utils.Joystick.Joystick.SetValue("attack", held ? new Vector4(0, 0, 1, 0) : Vector4.zero);
        }

        /// <summary>The server's state of a player, by item id.</summary>
        protected BattlePlayer ServerPlayer(int id)
        {
            return Server.Battle.Players.Single(p => p.Id == id);
        }

        /// <summary>The reception client of the game.</summary>
        protected static MMO.Client.Unity.Reseption.Rc Rc
        {
            get { return MMO.Client.Unity.Reseption.Rc.Instance; }
        }

        /// <summary>The hangar screen of the scene loaded.</summary>
        protected static UI.SelectCharacterScreen Hangar
        {
            get { return UnityEngine.Object.FindObjectOfType<UI.SelectCharacterScreen>(); }
        }

        protected static bool LevelIs(string name)
        {
            return Application.loadedLevelName == name;
        }

        /// <summary>Runs frames until an object of the type is in the scene (and ready, if asked); returns it.</summary>
        protected static T Shown<T>(Func<T, bool> ready = null) where T : UnityEngine.Object
        {
            T found = null;
            Assert.True(Stage.PlayUntil(() => (found = UnityEngine.Object.FindObjectOfType<T>()) != null && (ready == null || ready(found))),
                typeof(T).Name + " is not shown.");
            return found;
        }

        /// <summary>The local player of the level loaded, null before it is made.</summary>
        protected static LevelObjects.Player LocalPlayer
        {
            get { return Core.Game.Instance.Rules != null ? Core.Game.Instance.Rules.LocalPlayer : null; }
        }

        /// <summary>Opens the hangar's shop.</summary>
        protected static UI.BuyCoinsDlg OpenShop()
        {
            Hangar.OnPressShowBuyGoldsDlg();
            Stage.Play(0.1f);
            return UnityEngine.Object.FindObjectOfType<UI.BuyCoinsDlg>();
        }

        /// <summary>Runs frames until the server has answered every request sent before.</summary>
        protected static void PlayUntilAnswered()
        {
            bool answered = false;
            Rc.BoxSlots.LoadAsynch(() => answered = true);
            if (!Stage.PlayUntil(() => answered))
                throw new InvalidOperationException("The server did not answer.");
        }

        public void Dispose()
        {
            if (Server != null)
                Server.Stop();
        }
    }
}
