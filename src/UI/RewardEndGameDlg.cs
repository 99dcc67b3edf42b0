/*
 * Shows the pending end-of-game reward and claims it. Each enable asks the server for the next
 * reward, and a successful type-0 response fills the gold, XP, box and VIP texts, stores the claim
 * token and shows the view. Pressing the reward button sends that token, hides the view and
 * requests the next reward info again, so several pending rewards appear one after another. A
 * claim response flagged as a level-up opens the level-up dialog under the root screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class RewardEndGameDlg : MonoBehaviour
    {
        public SelectCharacterScreen m_root;
        public Text m_rewardMoney;
        public Text m_rewardSilver;
        public Text m_rewardXp;
        public Image m_boxIcon;
        public Transform m_allSlotsBusy;
        public Transform m_view;
        public Button m_rewardBtn;
        public LevelUpDlg m_levelUpPref;

        //////////////////
        // VIP

        public CanvasGroup m_vipWnd;
        public Text m_vipGold;
        public Text m_vipExp;
        public Button m_getVipBtn;


        ///////////////////
        // private fields

        private Int32 m_goldRewards;
        private Boolean m_haveBox;


        /////////////////////////////////////////////////////////////////////////////
        // events

        public void OnPressBuyVIP()
        {
            m_root.OnPressShowBuyGoldsDlgBuyVIP();
        }

        /// <summary>
        /// Token of the reward currently displayed; it is cleared once sent, so it stays empty
        /// until the next type-0 reward arrives.
        /// </summary>
        String m_activeToken = String.Empty;

        public void OnPressGetReward()
        {
            MMO.Client.Unity.Operations.Cl2Rc_GetReward.SendRequest(Reseption.RcClient.Instance.Rc, m_activeToken, Responce_Cl2Rc_GetReward);
            m_view.gameObject.SetActive(false);
            m_activeToken = String.Empty;

            // Logged when the claim is sent, before the server answers, using the gold and box
            // values from the last shown reward.
            Utils.Analytics.AnalyticsManager.Instance.AddRewardGold(m_goldRewards, m_haveBox);
            MMO.Client.Unity.Operations.Cl2Rc_GetNextRewardInfo.SendRequest(Reseption.RcClient.Instance.Rc, OnResponce_GetNextRewardInfo);
        }

        private void Responce_Cl2Rc_GetReward(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
        {
            
            // Failures return silently, so a failed claim opens no level-up dialog.
            if (retCode != MMO.Common.EOpRet.Success) return;

            var responce = (MMO.Common.Operations.Cl2Rc_GetReward.Response)handler.GetResponse();

            if (responce.m_levelUp)
            {
                var levelUpDlg = GameObject.Instantiate(m_levelUpPref, m_root.transform);
                // The dialog's close handler calls m_root, so it is assigned right after
                // instantiation, before the dialog can be closed.
                levelUpDlg.m_root = m_root;
            }
        }



        /////////////////////////////////////////////////////////////////////////////
        // engine methods

        void Start()
        {
            // The view stays hidden until a type-0 reward response turns it on.
            m_view.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            MMO.Client.Unity.Operations.Cl2Rc_GetNextRewardInfo.SendRequest(Reseption.RcClient.Instance.Rc, OnResponce_GetNextRewardInfo);
        }

        void OnResponce_GetNextRewardInfo(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
        {
            if (retCode != MMO.Common.EOpRet.Success) return;

            var responce = handler.GetResponse() as MMO.Common.Operations.Cl2Rc_GetNextRewardInfo.Response;
            TryShowView(responce);
        }

        void TryShowView(MMO.Common.Operations.Cl2Rc_GetNextRewardInfo.Response reward)
        {
            // VIP stuff
            if (MMO.Client.Unity.Reseption.Rc.Instance.IsVip)
            {
                // VIP players see the bonus panel at full opacity without the buy button; others
                // see it dimmed to 0.7 with the button shown.
                m_vipWnd.alpha = 1;
                m_getVipBtn.gameObject.SetActive(false);
            }
            else
            {
                m_vipWnd.alpha = 0.7f;
                m_getVipBtn.gameObject.SetActive(true);
            }

            // other stuff
            if (reward.m_type == 0)
            {
                // Only reward type 0 is displayed; any other type leaves the view and token as
                // they were.
                m_activeToken = reward.m_token;
                m_goldRewards = reward.m_gold;

                m_haveBox = reward.m_boxId > 0;

                m_rewardSilver.text = reward.m_gold.ToString();
                m_rewardXp.text = reward.m_xp.ToString();

                // The box id selects the state: 5 shows box sprite 5, 0 shows neither the icon nor
                // the notice, and a negative id shows the all-slots-busy notice.
                if (reward.m_boxId > 0)
                {
                    m_boxIcon.gameObject.SetActive(true);
                    m_allSlotsBusy.gameObject.SetActive(false);
                    m_boxIcon.sprite = LevelObjects.Factory.Instance.m_boxes[reward.m_boxId].sprite;
                }
                else if (reward.m_boxId == 0)
                {
                    m_boxIcon.gameObject.SetActive(false);
                    m_allSlotsBusy.gameObject.SetActive(false);
                }
                else
                {
                    m_boxIcon.gameObject.SetActive(false);
                    m_allSlotsBusy.gameObject.SetActive(true);
                }

                // The VIP panel repeats the same gold and XP amounts with a plus sign.
                m_vipGold.text = "+" + reward.m_gold.ToString();
                m_vipExp.text = "+" + reward.m_xp.ToString();

                m_view.gameObject.SetActive(true);
            }
        }
    }
}
