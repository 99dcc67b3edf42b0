using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that play against the server stand-in, started in-process on free ports
    /// (the static data stays on its fixed HTTP port), and stopped after the test.
    /// </summary>
    public abstract class ServerStage : IDisposable
    {
        protected Server Server { get; private set; }

        protected string ServerAddress
        {
            get { return "127.0.0.1:" + Server.Port; }
        }

        protected void StartServer(ServerOptions options)
        {
            options.Port = 0;
            options.BattlePort = 0;
            Server = new Server(options);
            Server.Start();
        }

        /// <summary>
        /// Starts a server with these options, then the game (with these settings), which logs in
        /// to a new account and opens the hangar; returns that account.
        /// </summary>
        protected Account OpenHangar(ServerOptions options = null, params KeyValuePair<string, object>[] settings)
        {
            StartServer(options ?? new ServerOptions());
            Stage.Open(settings.Concat(new[] { Stage.Setting("Server_v1.0", ServerAddress) }).ToArray());
            if (!Stage.PlayUntil(() => Application.loadedLevelName == "MechAngar"))
                throw new InvalidOperationException("The hangar did not open.");
            Stage.Play(0.5f);
            return Server.Accounts.Find(Core.LocalStorage.Instance.m_accessToken);
        }

        /// <summary>
        /// Opens the hangar, starts a battle from it in the server's game mode, and plays until
        /// the level has loaded and holds the local player; returns the account.
        /// </summary>
        protected Account OpenBattle(ServerOptions options = null)
        {
            options = options ?? new ServerOptions();
            Account account = OpenHangar(options);
            UnityEngine.Object.FindObjectOfType<UI.SelectCharacterScreen>().OnPressStartBtn();
            Stage.Play(0.1f);
            UnityEngine.Object.FindObjectOfType<UI.SelectGameRules>().OnSelectRules(options.GameRules);
            if (!Stage.PlayUntil(() => LocalPlayer != null && LocalPlayer.View != null))
                throw new InvalidOperationException("The battle did not start.");
            return account;
        }

        /// <summary>The local player of the level loaded, null before it is made.</summary>
        protected static LevelObjects.Player LocalPlayer
        {
            get { return Core.Game.Instance.Rules != null ? Core.Game.Instance.Rules.LocalPlayer : null; }
        }

        public void Dispose()
        {
            if (Server != null)
                Server.Stop();
        }
    }
}
