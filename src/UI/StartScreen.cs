/*
 * Runs the client's start-up. StartScreen checks network reachability, waits briefly for remote
 * settings, stops on a disabled protocol version, applies any saved static-data file, reads the
 * server address and notice from remote settings, and logs in. DownloadDb manages the static-data
 * tables: TryOwerrideDb applies a previously saved file, and its Start coroutine runs when the
 * object is activated after a login reply of ErrorFixDb. That coroutine deletes the old file,
 * downloads, saves and applies a new one, then reloads scene 0. A successful login loads the
 * hangar scene, and other replies restart the scene or show the version dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class DownloadDb : MonoBehaviour
    {
        public UnityEngine.UI.Image m_progress;
        public UnityEngine.UI.Text m_progressText;

        /// <summary>
        /// Applies the data file saved for this app version, if there is one, over StaticDb. The
        /// version in the file name keeps files from other builds from being read. Errors are
        /// reported to analytics and logged rather than thrown, so start-up continues with the
        /// built-in tables.
        /// </summary>
        public void TryOwerrideDb()
        {
            try
            {
                string path = Application.persistentDataPath + "/data" + Application.version + ".bin";
                Debug.Log(">>> Try load db file:" + path);
                // No file was downloaded: the built-in data stays, and nothing failed.
                if (!System.IO.File.Exists(path))
                    return;
                using (System.IO.FileStream f = System.IO.File.Open(path, System.IO.FileMode.Open))
                {
                    Debug.Log(">>> db file length:" + f.Length);
                    if (f != null)
                    {
                        // Files of 10 bytes or less are skipped without any error.
                        if (f.Length > 10)
                        {
                            Salar.Bois.BoisSerializer serializer = new Salar.Bois.BoisSerializer();
                            var replicateTables = serializer.Deserialize<StaticData.Data.ReplicateTables>(f);
                            replicateTables.OwerrideDbTables(StaticDb.Instance);
                            StaticData.Data.DATA_VERSION = replicateTables.m_version;
                            f.Close();
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
                Utils.Analytics.AnalyticsManager.Instance.OnUpdateDb_ErrorLoad(exc.ToString());
                Debug.LogError(exc.ToString());
            }
        }

        /// <summary>
        /// Runs when this object becomes active. The old file is deleted first so that a failed
        /// download leaves no file for TryOwerrideDb; File.Delete raises no error for a file that
        /// does not exist.
        /// </summary>
        IEnumerator Start()
        {
            Utils.Analytics.AnalyticsManager.Instance.OnUpdateDb_Start();
            try
            {
                System.IO.File.Delete(Application.persistentDataPath + "/data" + Application.version + ".bin");
            }
            catch (System.Exception exc)
            {
                Debug.LogError(exc.ToString());
            }

            // Downloads from the game server's host on a fixed port, and Split(':')[0] drops the
            // port from a host:port address. The random h value gives each request a different
            // URL.
            string url = "http://" + Reseption.RcClient.Settings.ServerAddress.Split(':')[0] + ":1991?h=" + Random.Range(0, 100000000).ToString();
            Debug.Log("Start download db from: " + url);

            float timeStart = Time.time;
            WWW www = new WWW(url);
            // Polls once per frame, showing kilobytes received (bytes / 1000) and the progress as
            // the image fill, until the request finishes or 120 seconds pass.
            while (true)
            {
                m_progressText.text = (www.bytesDownloaded / 1000).ToString() + " Kb";
                m_progress.fillAmount = www.progress;
                if (www.isDone)
                {
                    break;
                }
                if (Time.time - timeStart > 120.0f)
                {
                    break;
                }
                yield return null;
            }

            try
            {
                // A failed download is not saved or loaded; it is reported below.
                if (www.error != null)
                {
                    Debug.LogError(www.error);
                    throw new System.Exception(www.error);
                }
                Debug.Log("Download done: " + Application.persistentDataPath + "/data" + Application.version + ".bin");
                // The bytes are written to disk before parsing, so a later TryOwerrideDb reads the
                // same data.
                System.IO.File.WriteAllBytes(Application.persistentDataPath + "/data" + Application.version + ".bin", www.bytes);

                Salar.Bois.BoisSerializer serializer = new Salar.Bois.BoisSerializer();
                var replicateTables = serializer.Deserialize<StaticData.Data.ReplicateTables>(www.bytes, 0, www.bytes.Length);
                replicateTables.OwerrideDbTables(StaticDb.Instance);
                StaticData.Data.DATA_VERSION = replicateTables.m_version;
            }
            catch(System.Exception exc)
            {
                Utils.Analytics.AnalyticsManager.Instance.OnUpdateDb_Error(exc.ToString(), url);
                Debug.LogError(exc.ToString());
            }
            // Waits 2 seconds, then reloads scene 0 whether or not the update succeeded.
            yield return new WaitForSeconds(2.0f);
            Application.LoadLevel(0);
        }
    }

    public class StartScreen : MonoBehaviour
    {
        public Transform m_wifiErrorDlg;
        public Transform m_versionErrorDlg;
        public Transform m_serverWorksDlg;
        public UnityEngine.UI.Text m_serverWorksText;
        public DownloadDb m_downloadDb;

        string m_debugGuid = string.Empty;

        /// <summary>
        /// Identity sent with Login. It is created as a new GUID on first use and saved to local
        /// storage, so later runs reuse the same value.
        /// </summary>
        public string AccessToken
        {
            get 
            {
                if (string.IsNullOrEmpty(Core.LocalStorage.Instance.m_accessToken))
                {
                    Core.LocalStorage.Instance.m_accessToken = System.Guid.NewGuid().ToString();
                    Core.LocalStorage.Instance.Save();
                }
                return Core.LocalStorage.Instance.m_accessToken; 
            }
        }

        /// <summary>
        /// If the client is not yet in the Login state, this starts a connection and waits for the
        /// connect-state event, and a failed Connect reloads the scene. If it is already in the
        /// Login state, the handler is called directly so the login goes out at once.
        /// </summary>
        public void Login()
        {
            if (Reseption.RcClient.Instance.ConnectState != MMO.Client.Unity.Reseption.ERcConnectState.Login)
            {
                if (!Reseption.RcClient.Instance.Connect())
                {
                    OnPressRefrash();
                }
            }
            else
            {
                RcClient_OnChangeConnectState(MMO.Client.Unity.Reseption.ERcConnectState.Login);
            }
        }

        public void OnPressRefrash()
        {
            Application.LoadLevel(Application.loadedLevelName);
        }

        public void OnPressUpdate()
        {
            string url = UnityEngine.RemoteSettings.GetString("UpdateLink", "https://play.google.com/store/apps/details?id=com.example.game");
            Application.OpenURL(url);
            Application.LoadLevel(Application.loadedLevelName);
        }

        /// <summary>
        /// With no network the wifi dialog stays up and nothing else runs. TryOwerrideDb runs
        /// before CheckRouter starts the login, and the connect-state handler is subscribed
        /// afterwards.
        /// </summary>
        private IEnumerator Start()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                m_wifiErrorDlg.gameObject.SetActive(true);
                yield break;
            }

            // Waits up to 3 seconds, checking every 0.1 seconds, for remote settings to hold the
            // key for this protocol id; after that, the default below applies.
            float startWaitTime = Time.time;
            while (true)
            {
                if (Time.time - startWaitTime > 3.0f)
                {
                    break;
                }
                else if (UnityEngine.RemoteSettings.HasKey("Protocol_" + MMO.Common.Operations.Login.PROTOCOL_ID))
                {
                    break;
                }
                yield return new WaitForSeconds(0.1f);
            }

            m_wifiErrorDlg.gameObject.SetActive(false);
            m_versionErrorDlg.gameObject.SetActive(false);

            // A missing key defaults to true, so only an explicit false in remote settings blocks
            // this protocol version.
            bool ActiveProtocol = UnityEngine.RemoteSettings.GetBool("Protocol_" + MMO.Common.Operations.Login.PROTOCOL_ID, true);
            if (!ActiveProtocol)
            {
                m_versionErrorDlg.gameObject.SetActive(true);
                yield break;
            }

            m_downloadDb.TryOwerrideDb();
            CheckRouter();
            CheckMessage();

            Core.GameSettings.ApplySound();
            Core.GameSettings.ApplyRenderQuality();

            Reseption.RcClient.Instance.OnChangeConnectState += RcClient_OnChangeConnectState;
            EntryPoint.AppEntry.Instance.EnableSound = true;
        }

        private void OnDestroy()
        {
            Reseption.RcClient.Instance.OnChangeConnectState -= RcClient_OnChangeConnectState;
        }

        /// <summary>
        /// Builds the A/B parameters sent with login. exp_mult is the remote-settings value times
        /// the Firebase Remote Config value, so 1.0 and 1.5 give 1.5. Any exception is swallowed
        /// and the login still proceeds, with A_B empty if serialization was not reached.
        /// </summary>
        private void RcClient_OnChangeConnectState(MMO.Client.Unity.Reseption.ERcConnectState state)
        {
            string A_B = string.Empty;
            try
            {
                Dictionary<string, System.Object> A_B_Params = new Dictionary<string, System.Object>();

                float localExpMult = UnityEngine.RemoteSettings.GetFloat("ABTest_ExpMult", 1.0f);
                A_B_Params.Add("exp_mult", localExpMult * (float)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ABTest_ExpMult").DoubleValue);

                A_B = MiniJSON.Json.Serialize(A_B_Params);
                Utils.Analytics.AnalyticsManager.Instance.SetUserProperty("exp_mult", (localExpMult * (float)Firebase.RemoteConfig.FirebaseRemoteConfig.GetValue("ABTest_ExpMult").DoubleValue).ToString());
            }
            catch { }

            switch (state)
            {
                case MMO.Client.Unity.Reseption.ERcConnectState.Login:
                    {
                        MMO.Client.Unity.Operations.Login.SendRequest(Reseption.RcClient.Instance.Rc, AccessToken, A_B, Login_Response);
                    }
                    break;

                // On disconnect, this refreshes remote settings and restarts scene 0 after 1
                // second through Invoke.
                case MMO.Client.Unity.Reseption.ERcConnectState.Off:
                    {
                        UnityEngine.RemoteSettings.ForceUpdate();
                        Invoke("RestartScene", 1.0f);
                    }
                    break;

                case MMO.Client.Unity.Reseption.ERcConnectState.Connecting:
                    break;
            }
        }

        /// <summary>
        /// Only a success code with the Normal login type counts as logged in. A success code with
        /// ErrorFixDb activates the database download. Every other result restarts the scene after
        /// 2 seconds, except ErrorVersion, which shows the version dialog.
        /// </summary>
        private void Login_Response(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
        {
            MMO.Client.Unity.Operations.Login.Handler resp = handler as MMO.Client.Unity.Operations.Login.Handler;
            if (retCode == MMO.Common.EOpRet.Success && resp.Response.m_eLoginType == MMO.Common.Operations.ELoginType.Normal)
            {
                Debug.Log("Login SUCCESS");
                Application.LoadLevel("MechAngar");
                Utils.Analytics.AnalyticsManager.Instance.OnLogin(true, Application.internetReachability.ToString(), retCode.ToString());
            }
            else if(retCode == MMO.Common.EOpRet.Success && resp.Response.m_eLoginType == MMO.Common.Operations.ELoginType.ErrorFixDb)
            {
                m_downloadDb.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("Login FAULED, code:" + retCode.ToString());
                if (resp.Response.m_eLoginType == MMO.Common.Operations.ELoginType.ErrorDbVersion)
                {
                    Invoke("RestartScene", 2.0f);
                }
                else if (resp.Response.m_eLoginType == MMO.Common.Operations.ELoginType.ErrorVersion)
                {
                    m_versionErrorDlg.gameObject.SetActive(true);
                }
                else
                {
                    Invoke("RestartScene", 2.0f);
                }
                Utils.Analytics.AnalyticsManager.Instance.OnLogin(false, Application.internetReachability.ToString(), retCode.ToString());
            }
        }


        void RestartScene()
        {
            Application.LoadLevel(0);
        }

        void CheckRouter()
        {
            // The server address comes from a remote-settings key built from the app version, with
            // a built-in fallback, and Login runs only after it is set.
            Reseption.RcClient.Settings.ServerAddress = UnityEngine.RemoteSettings.GetString("Server_v" + UnityEngine.Application.version, "game-server.example:5041");
            Login();
        }

        void CheckMessage()
        {
            // The default is one character. Only messages longer than 2 characters open the server
            // notice dialog, so remote values of up to 2 characters count as no message.
            string serverWorkMessage = UnityEngine.RemoteSettings.GetString("Message", "!");
            if (serverWorkMessage.Length > 2)
            {
                m_serverWorksDlg.gameObject.SetActive(true);
                m_serverWorksText.text = serverWorkMessage;
            }
        }
    }
}
