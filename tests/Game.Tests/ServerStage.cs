using System;
using GameServer;
using UnityEngine;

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

        protected string ServerAddress
        {
            get { return "127.0.0.1:" + Server.Port; }
        }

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
        /// Starts a server with these options, then the game, which logs in to a new account and
        /// opens the hangar; returns that account.
        /// </summary>
        protected Account OpenHangar(ServerOptions options = null)
        {
            StartServer(options ?? new ServerOptions());
            return OpenGame();
        }

        /// <summary>
        /// Opens the game as on another device (its own PlayerPrefs) against the running server;
        /// it logs in to a new account and opens the hangar; returns that account.
        /// </summary>
        protected Account OpenGame()
        {
            Stage.Open(Stage.Setting("Server_v1.0", ServerAddress));
            if (!Stage.PlayUntil(() => Application.loadedLevelName == "MechAngar"))
                throw new InvalidOperationException("The hangar did not open.");
            Stage.Play(0.5f);
            return Server.Accounts.Find(Core.LocalStorage.Instance.m_accessToken);
        }

        public void Dispose()
        {
            if (Server != null)
                Server.Stop();
        }
    }
}
