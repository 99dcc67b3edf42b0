/*
 * Shows the profile's VIP time and name and links the account to Google Play Games. Both sync
 * entry points activate the Play Games platform, sign in the local user and send that user's id in
 * a TrySaveLoadAcc request. The automatic SynchAccWithCloud runs this only while the
 * TrySaveLoadAccCalls preference is 0, and opens the dialog only when the server lists other
 * accounts. The button press always runs it. Choosing a listed account replaces the stored access
 * token and restarts from the Start scene.
 */
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UserProfileDlg : MonoBehaviour
    {
        public ChangeNameDlg m_changeNameDlg;

        public Transform m_selectAccountDlg;

        public Transform m_accountsList;
        public Button m_accountListPref;

        public Transform m_googleOk;
        public SelectCharacterScreen m_root;

        public Text m_vipTime;
        public Text m_playerName;

        public void SynchAccWithCloud()
        {
            GooglePlayGames.PlayGamesPlatform.Activate();
            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    // The first successful reply sets this flag to 1, so the automatic sync stops
                    // running. A failed request leaves the flag at 0 and the sync is tried again.
                    int trySave = PlayerPrefs.GetInt("TrySaveLoadAccCalls", 0);
                    if (trySave == 0)
                    {
                        UM_OnPlayerConnected(Responce_Cl2Rc_TrySaveLoadAcc_FirstLogin);
                    }
                }
            });
        }

        private void Update()
        {
            // Redrawn every frame: "No" when not VIP, otherwise VipEndSecondsTime formatted by
            // Core.Game.Time2Str.
            if(!Reseption.RcClient.Instance.Rc.IsVip)
                m_vipTime.text = "No";
            else
                m_vipTime.text = Core.Game.Time2Str(Reseption.RcClient.Instance.Rc.VipEndSecondsTime);

            m_playerName.text = Reseption.RcClient.Instance.Rc.UserName;
        }

        public void OnPressBuyVip()
        {
            gameObject.SetActive(false);
            m_root.OnPressShowBuyGoldsDlg();
        }

        public void OnPressChangeName()
        {
            m_changeNameDlg.gameObject.SetActive(true);
        }

        public void OnPressChangeNameClose()
        {
            m_changeNameDlg.gameObject.SetActive(false);
        }

        public void OnPressCloseSelectAcc()
        {
            m_selectAccountDlg.gameObject.SetActive(false);
        }

        public void OnPressSynchGooglePlay()
        {
            GooglePlayGames.PlayGamesPlatform.Activate();

            UnityEngine.Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    UM_OnPlayerConnected(Responce_Cl2Rc_TrySaveLoadAcc);
                }
            });
        }

        void UM_OnPlayerConnected(System.Action<IOperationHandler, EOpRet> onSuccess)
        {
            //LocalUser uses the implicit SignIn Client so we use its value like id
            string userID = string.Empty;
            userID = UnityEngine.Social.localUser.id;
            Cl2Rc_TrySaveLoadAcc.SendRequest(Reseption.RcClient.Instance.Rc, EAccSynchType.GooglePlay, userID, onSuccess);
        }

        private void Responce_Cl2Rc_TrySaveLoadAcc_FirstLogin(IOperationHandler handler, EOpRet ret)
        {
            if (ret != EOpRet.Success)
                return;

            // Set before the result is checked, so an error or an empty account list also stops
            // later automatic attempts.
            PlayerPrefs.SetInt("TrySaveLoadAccCalls", 1);
            PlayerPrefs.Save();

            var saveLoadHandler = handler as Cl2Rc_TrySaveLoadAcc.Handler;
            if (saveLoadHandler.Response.m_error != (int)ESaveLoadError.Ok || saveLoadHandler.Response.m_otherAccounts.Count == 0)
            {
                return;
            }

            gameObject.SetActive(true);
            Responce_Cl2Rc_TrySaveLoadAcc(handler, ret);
        }

        private void Responce_Cl2Rc_TrySaveLoadAcc(IOperationHandler handler, EOpRet ret)
        {
            if (ret != EOpRet.Success)
                return;

            // Destroy takes effect at the end of the frame, so childCount stays the same while the
            // loop runs and every old button is removed.
            for (int i = 0; i < m_accountsList.childCount; i++)
            {
                Destroy(m_accountsList.GetChild(i).gameObject);
            }

            // Shown for any successful reply, even when m_error reports a failure.
            m_googleOk.gameObject.SetActive(true);
            var saveLoadHandler = handler as Cl2Rc_TrySaveLoadAcc.Handler;
            if (saveLoadHandler.Response.m_error == (int)ESaveLoadError.Ok)
            {
                if (saveLoadHandler.Response.m_otherAccounts.Count > 0)
                {
                    m_selectAccountDlg.gameObject.SetActive(true);
                    // Keys of m_otherAccounts are access tokens, and the values are the labels
                    // shown on the buttons.
                    foreach (var item in saveLoadHandler.Response.m_otherAccounts.Keys)
                    {
                        var button = Instantiate(m_accountListPref);
                        button.transform.SetParent(m_accountsList, false);
                        button.transform.GetComponentInChildren<Text>().text = saveLoadHandler.Response.m_otherAccounts[item];
                        // Copied into a local so each click handler keeps its own token.
                        string accessToken = item;
                        button.onClick.AddListener(() =>
                        {
                            // The chosen token is stored and saved before the client disconnects
                            // and the Start scene loads.
                            Core.LocalStorage.Instance.m_accessToken = accessToken;
                            Core.LocalStorage.Instance.Save();

                            Reseption.RcClient.Instance.Disconnect();
                            UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
                        });
                    }
                }
            }
        }
    }
}
