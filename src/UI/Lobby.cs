/*
 * Runs the matchmaking lobby. When FromCustomGame is false, Start asks for the game server list,
 * the servers are pinged, the pings are reported, and a game request is sent with the stored
 * vehicle and the chosen rules. When the server answers with a host and a level, the lobby waits
 * two seconds and starts the game connection. A successful connection loads that level and a
 * failed one returns to the Start scene. Failures and waits of more than five minutes reload the
 * Lobby scene through RestartLobby, and Update shows the elapsed time as mm:ss.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.World.Rules;
using Core;
using Reseption;
using UnityEngine.UI;
using System;
using System.Collections.Generic;


namespace UI
{
    public class Lobby : MonoBehaviour
    {
        public Text m_findGameTimer;
        public Text m_servers;


        private string m_strLevelName;

        private bool m_fromCustomGame;
        public bool FromCustomGame
        {
            get { return m_fromCustomGame; }
            set { m_fromCustomGame = value; }
        }

        /// <summary>
        /// Reads local storage on every access, so it always gives the latest saved selection.
        /// </summary>
        public static int SelectedVehicle
        {
            get
            {
                return Core.LocalStorage.Instance.m_selectedMech;
            }
        }

        /// <summary>
        /// Static, so it is shared by all instances and kept when the lobby scene is reloaded.
        /// </summary>
        private static EGameRules m_selectedRules;
        public static EGameRules SelectedRules
        {
            get { return m_selectedRules; }
            set { m_selectedRules = value; }
        }

        private DateTime m_startTime;


        void Start()
        {
            m_startTime = DateTime.Now;
            // Both handlers are removed in OnDestroy, so callbacks stop reaching this lobby once
            // its scene is unloaded.
            RcClient.Instance.Rc.OnRequestJoinGame += new Action<string, string, EGameRules>(OnRequestJoinGame);
            Game.Instance.OnConnectingResult += new Action<bool>(Game_OnConnectingResult);

            // A lobby opened from a custom game skips the whole chain of ping, report and request.
            if (!m_fromCustomGame)
                Cl2Rc_GetGameServersList.SendRequest(RcClient.Instance.Rc, Responce_GetGameServersList);
            UnityEngine.Analytics.Analytics.CustomEvent("LobbyStart");
        }

     

        void Responce_GetGameServersList(IOperationHandler handler, EOpRet ret)
        {
            // Any failure reloads the Lobby scene, and the new instance runs this flow again from
            // Start.
            if (ret != EOpRet.Success)
            {
                RestartLobby("GetGameServersList", ret.ToString());
                return;
            }
            if (!m_fromCustomGame)
                StartCoroutine(CollectServersPing());
        }

        /// <summary>
        /// pingObj hosts the per-server ping coroutines, and success runs once after all rounds. A
        /// single server gets ping 0 without being measured. Otherwise each round (the
        /// PingIterations remote setting, default 2) starts one ping per server with a 2.0
        /// argument, then polls every frame until all pings are done and keeps the lowest result
        /// per server. With an empty server list no ping runs and success is still called.
        /// </summary>
        public static IEnumerator CollectServersPing(MonoBehaviour pingObj, Action success)
        {
            bool bIsSingleServer = RcClient.Instance.Rc.GameServers.Count == 1;
            if (bIsSingleServer)
            {
                RcClient.Instance.Rc.GameServers[0].ping = 0;
            }
            else
            {
                int pingIter = UnityEngine.RemoteSettings.GetInt("PingIterations", 2);
                for (int i = 0; i < pingIter; ++i)
                {
                    List<Utils.WWWPing> arPings = new List<Utils.WWWPing>();

                    foreach (GameServerInfo info in RcClient.Instance.Rc.GameServers)
                    {
                        Utils.WWWPing ping = new Utils.WWWPing();
                        ping.UserData = info;
                        pingObj.StartCoroutine(ping.StartPing(info.connectionString, 2.0f));
                        arPings.Add(ping);
                    }

                    while (true)
                    {
                        bool allDone = true;
                        foreach (Utils.WWWPing ping in arPings)
                        {
                            if (ping.IsDone)
                            {
                                GameServerInfo info = ping.UserData as GameServerInfo;
                                // A stored ping below zero counts as unset and is replaced by the
                                // first result. Finished pings are checked again on every pass,
                                // and the minimum rule makes that repeat change nothing. For
                                // example, stored -1, round one 80, round two 60: the stored ping
                                // ends at 60.
                                if (ping.Ping < info.ping || info.ping < 0)
                                    info.ping = ping.Ping;
                            }
                            else allDone = false;
                        }

                        if (allDone)
                            break;
                        else
                            yield return null;
                    }
                }
            }

            foreach (GameServerInfo info in RcClient.Instance.Rc.GameServers)
                Debug.Log("SV:" + info.name + " : " + info.ping.ToString());
            // An exception thrown by the callback reloads the lobby instead of ending the
            // coroutine with an error.
            try
            {
                success();
            }
            catch (Exception ex)
            {
                RestartLobby("PingSuccess", ex.ToString());
            }
        }
        /// <summary>
        /// After pinging, sends a map from server name to ping, and the reply starts the game
        /// request. A duplicate server name makes Add throw, and the catch in the shared routine
        /// turns that into a lobby restart.
        /// </summary>
        private IEnumerator CollectServersPing()
        {
            yield return CollectServersPing(this, () =>
            {
                if (!m_fromCustomGame)
                {
                    Dictionary<string, int> arInfos = new Dictionary<string, int>();
                    foreach (GameServerInfo info in RcClient.Instance.Rc.GameServers)
                        arInfos.Add(info.name, info.ping);
                    Cl2Rc_UpdateGameServersInfo.SendRequest(RcClient.Instance.Rc, arInfos, Responce_UpdateGameServersInfo);
                }
            });
        }

        /// <summary>
        /// Runs on any reply code. It sends the game request with the stored vehicle and the
        /// current rules, then writes the vehicle id back to storage and saves.
        /// </summary>
        void Responce_UpdateGameServersInfo(IOperationHandler handler, EOpRet retCode)
        {
            if (!m_fromCustomGame)
            {
                GameRequest.SendRequest(RcClient.Instance.Rc, SelectedVehicle, SelectedRules, null);
                Core.LocalStorage.Instance.m_selectedMech = SelectedVehicle;
                Core.LocalStorage.Instance.Save();
            }
        }

        /// <summary>
        /// Leaves matchmaking by disconnecting and returning to the Start scene.
        /// </summary>
        public void OnCancelRequest()
        {
            RcClient.Instance.Disconnect();
            Application.LoadLevel("Start");
        }

        void OnDestroy()
        {
            Game.Instance.OnConnectingResult -= Game_OnConnectingResult;
            RcClient.Instance.Rc.OnRequestJoinGame -= OnRequestJoinGame;
        }

        /// <summary>
        /// m_strLevelName was set by OnRequestJoinGame before the connection that reports here was
        /// started.
        /// </summary>
        void Game_OnConnectingResult(bool bIsConnected)
        {
            Debug.Log("Game_OnConnectingResult LOAD_LEVEL:" + m_strLevelName + " - Connected:" + bIsConnected);
            if (bIsConnected)
            {
                if (m_findGameTimer != null)
                    m_findGameTimer.text = "Loading...";
                Application.LoadLevel(m_strLevelName);
                Utils.Analytics.AnalyticsManager.Instance.OnStartBattle(m_strLevelName, SelectedRules.ToString());
            }
            else
            {
                Application.LoadLevel("Start");

                // The failure event records the level, the network reachability, the system
                // language and, when a Game instance exists, its server address.
                Dictionary<string, object> eventParams = new Dictionary<string, object>();
                eventParams.Add("level", m_strLevelName);
                eventParams.Add("internet", Application.internetReachability.ToString());
                eventParams.Add("lang", Application.systemLanguage.ToString());
                if (Game.Instance != null)
                    eventParams.Add("host", Game.Instance.Settings.ServerAddress);
                Fabric.Answers.Answers.LogCustom("LobbyDisconnect", eventParams);
                if(RcClient.Instance != null )
                    RcClient.Instance.Disconnect();
            }
        }
        /// <summary>
        /// Stores the level for Game_OnConnectingResult and delays the connection by two seconds.
        /// </summary>
        void OnRequestJoinGame(string host, string level, MMO.Common.World.Rules.EGameRules rules)
        {
            Debug.Log("OnRequestJoinGame LEVEL:" + level + " RULES:" + rules.ToString() + "  HOST:" + host);
            m_strLevelName = level;
            StartCoroutine(OnRequestJoinGameDelayed(host, level, rules));
        }
        System.Collections.IEnumerator OnRequestJoinGameDelayed(string host, string level, MMO.Common.World.Rules.EGameRules rules)
        {
            yield return new WaitForSeconds(2.0f);
            GameSettings settings = new GameSettings();
            settings.ServerAddress = host;
            settings.ApplicationName = "MMO";
            settings.GameRules = rules;
            Core.Game.Instance.Init(settings);
        }
        /// <summary>
        /// Static so that the static ping routine can call it. Reloading the scene runs Start again
        /// and restarts the timer.
        /// </summary>
        static void RestartLobby(string type, string err = "no")
        {
            Utils.Analytics.AnalyticsManager.Instance.OnLobbyRestart(type, err);
            Application.LoadLevel("Lobby");
        }
        void Update()
        {
            // Lobbies opened from a custom game show no timer and never time out.
            if (FromCustomGame)
                return;

            // Minutes and Seconds are parts of the span, not totals, so 65 seconds shows as 01:05.
            TimeSpan timeSpan = DateTime.Now - m_startTime;

            if (timeSpan.Minutes == 0)
                m_findGameTimer.text = "00";
            else if (timeSpan.Minutes < 10)
                m_findGameTimer.text = "0" + timeSpan.Minutes.ToString();
            else
                m_findGameTimer.text = timeSpan.Minutes.ToString();


            if (timeSpan.Seconds < 10)
                m_findGameTimer.text += ":0" + timeSpan.Seconds.ToString();
            else
                m_findGameTimer.text += ":" + timeSpan.Seconds.ToString();

            // After more than five minutes the scene reloads, and the new instance sets a fresh
            // m_startTime in Start.
            if (timeSpan.TotalMinutes > 5.0f)
                RestartLobby("Timer");
        }
    }
}
