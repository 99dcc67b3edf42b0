/*
 * Drives the game's start scene against a server run through the ServerStage base. The tests cover
 * a fresh login, the version and no-network dialogs, and the download of newer static tables. Each
 * test opens the stage and plays simulated time until the screen settles or a condition holds,
 * then checks the client singletons against the server's account. The data-version test changes
 * process-wide static tables, so a finally block restores them for later tests.
 */
using System;
using System.IO;
using GameServer;
using UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class StartScreenTests : ServerStage
    {

        [Fact]
        public void NewTokenLogsInToANewAccountAndLoadsTheHangar()
        {
            Account account = OpenHangar();

            string token = Core.LocalStorage.Instance.m_accessToken;
            Assert.NotNull(account);
            // The new token must have been written to playerprefs.json in the stage folder, not
            // only held in memory.
            Assert.Contains(token, File.ReadAllText(Path.Combine(Stage.Folder, "playerprefs.json")));
            // The UI-side client and the network client must share one Rc instance.
            Assert.Same(Reseption.RcClient.Instance.Rc, MMO.Client.Unity.Reseption.Rc.Instance);
            Assert.Equal(MMO.Client.Unity.Reseption.ERcConnectState.Authed, Reseption.RcClient.Instance.ConnectState);
            Assert.Equal(account.Id, Rc.AccountId);
            Assert.Contains(Rc.Items, it => it.weapon_id.Value == (int)MMO.DbProxy.StaticData.EConst.DEFAULT_WEAPON_ID);
        }

        [Fact]
        public void ProtocolSwitchedOffShowsTheVersionDialog()
        {
            // Turns off the setting keyed by the client's protocol id, so the screen should stop
            // at the version dialog and never connect.
            Stage.Open(Stage.Setting("Protocol_" + MMO.Common.Operations.Login.PROTOCOL_ID, false));
            Stage.Play(0.5f);

            StartScreen screen = UnityEngine.Object.FindObjectOfType<StartScreen>();
            Assert.False(screen.m_wifiErrorDlg.gameObject.activeSelf);
            Assert.True(screen.m_versionErrorDlg.gameObject.activeSelf);
            Assert.Equal(MMO.Client.Unity.Reseption.ERcConnectState.Off, Reseption.RcClient.Instance.ConnectState);
        }

        [Fact]
        public void NoNetworkShowsTheWifiDialog()
        {
            Stage.Open();
            Host.InternetReachability = NetworkReachability.NotReachable;
            // Reachability is set after the stage opens, so level 0 is loaded again to run the
            // start screen under it.
            Application.LoadLevel(0);
            Stage.Play(0.5f);

            StartScreen screen = UnityEngine.Object.FindObjectOfType<StartScreen>();
            Assert.True(screen.m_wifiErrorDlg.gameObject.activeSelf);
            Assert.Equal(MMO.Client.Unity.Reseption.ERcConnectState.Off, Reseption.RcClient.Instance.ConnectState);
        }

        [Fact]
        public void WrongProtocolAtTheServerShowsTheVersionDialog()
        {
            // The server's protocol id is one above the client's, so login must fail.
            StartServer(new ServerOptions { ProtocolId = MMO.Common.Operations.Login.PROTOCOL_ID + 1 });
            StartGame();

            StartScreen screen = UnityEngine.Object.FindObjectOfType<StartScreen>();
            Assert.True(Stage.PlayUntil(() => screen.m_versionErrorDlg.gameObject.activeSelf));
            Assert.Equal("Start", Application.loadedLevelName);
        }

        [Fact]
        public void OtherDataVersionDownloadsTheServersTablesAndLogsIn()
        {
            // The shipped tables and version are kept here because the download overwrites
            // StaticDb.Instance and DATA_VERSION for the whole process.
            StaticData.Data.ReplicateTables shipped = StaticDb.Instance.GetReplicationTables();
            int shippedVersion = StaticData.Data.DATA_VERSION;
            try
            {
                StartServer(new ServerOptions { DataVersion = StaticData.Data.DATA_VERSION + 1 });
                // The price is changed after the server starts and before the client connects, so
                // 4321 can only reach the client through the download.
                Server.Db.weapon[16].price = 4321;
                StartGame();

                Assert.True(Stage.PlayUntil(() => LevelIs("MechAngar"), 30f));
                Assert.Equal(4321, (int)StaticDb.Instance.weapon[16].price);
                Assert.Equal(Server.Options.DataVersion, StaticData.Data.DATA_VERSION);
                // The downloaded tables are saved under "data", the app version and ".bin".
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "data" + Application.version + ".bin")));
            }
            finally
            {
                shipped.OwerrideDbTables(StaticDb.Instance);
                StaticData.Data.DATA_VERSION = shippedVersion;
            }
        }
    }
}
