/*
 * Locks or unlocks one account-event reward button according to the server's answer about that
 * event. On enable it sends a Cl2Rc_TryExecAccountEvent check, locks the button while time remains
 * and, for AfterRate, counts that time down once a second before checking again. Pressing the
 * button opens an external page for the like and follow events or, for AfterRate once time is up,
 * plays a rewarded ad and reports the event before re-checking.
 */
using Core;
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.DbProxy;
using Reseption;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.HardShop
{
    public class FollowItem : MonoBehaviour
    {
        public MMO.DbProxy.StaticData.EAccountEvents m_event;
        public Text m_waitTime;
        public Transform m_lock;
        public Transform m_wait;
        /// <summary>
        /// Seconds left as reported by the server, and the Time.time at which that report arrived;
        /// remaining time is always the first minus the seconds elapsed since the second.
        /// </summary>
        int m_timeToEnd;
        int m_responceTime;

        private void OnEnable()
        {
            if (m_waitTime != null)
                m_waitTime.text = string.Empty;
            TryCheck();
        }

        /// <summary>
        /// Shows the wait marker until ResponceCheck hides it after a successful reply.
        /// </summary>
        void TryCheck()
        {
            m_wait.gameObject.SetActive(true);
            Cl2Rc_TryExecAccountEvent.SendRequest(RcClient.Instance.Rc, (int)m_event, true, ResponceCheck);
        }

        /// <summary>
        /// Non-success replies return early, so the wait marker stays visible and the lock state is
        /// unchanged.
        /// </summary>
        void ResponceCheck(IOperationHandler handler, EOpRet retCode)
        {
            if (retCode != EOpRet.Success)
                return;

            var resp = (MMO.Common.Operations.Cl2Rc_TryExecAccountEvent.Response)handler.GetResponse();
            m_timeToEnd = resp.m_secPassed;
            m_responceTime = (int)Time.time;
            // A failed event or negative seconds unlocks the button; otherwise it is locked for
            // the reported seconds.
            if (!resp.m_success || resp.m_secPassed < 0)
                Activate();
            else
                Deactivate(resp.m_secPassed);

            m_wait.gameObject.SetActive(false);
        }

        void Activate()
        {
            m_lock.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only AfterRate runs a countdown; the other events stay locked until the next enable.
        /// </summary>
        void Deactivate(int time)
        {
            m_lock.gameObject.SetActive(true);

            if (m_event == MMO.DbProxy.StaticData.EAccountEvents.AfterRate)
                StartCoroutine(UpdateTimer());
        }

        /// <summary>
        /// Locks immediately so repeated presses do nothing visible. For example, with m_timeToEnd
        /// 30 and 40 s elapsed since the reply, time is -10, so an AfterRate press plays a ready
        /// rewarded ad.
        /// </summary>
        public void OnPress()
        {
            m_lock.gameObject.SetActive(true);
            if (m_event == MMO.DbProxy.StaticData.EAccountEvents.FaceBookLike)
            {
                Utils.Analytics.AnalyticsManager.Instance.OnLike("facebook");
                Application.OpenURL("https://www.facebook.com/ExamplePage");
                Cl2Rc_TryExecAccountEvent.SendRequest(RcClient.Instance.Rc, (int)m_event, false, null);
            }
            if (m_event == MMO.DbProxy.StaticData.EAccountEvents.TwitterFollow)
            {
                Utils.Analytics.AnalyticsManager.Instance.OnLike("twitter");
                Application.OpenURL("https://twitter.com/ExamplePage");
                Cl2Rc_TryExecAccountEvent.SendRequest(RcClient.Instance.Rc, (int)m_event, false, null);
            }

            int time = m_timeToEnd - (int)(Time.time - m_responceTime);
            if (m_event == MMO.DbProxy.StaticData.EAccountEvents.AfterRate && time < 0)
            {
                if (Utils.AdsManager.Instance.IsReadyRewarded())
                    Utils.AdsManager.Instance.ShowRewarded(OnRewardedVideoSuccess);
            }
        }

        /// <summary>
        /// Reports the event after the ad finishes, then re-checks to refresh the lock.
        /// </summary>
        void OnRewardedVideoSuccess()
        {
            Cl2Rc_TryExecAccountEvent.SendRequest(RcClient.Instance.Rc, (int)m_event, false, null);
            TryCheck();
        }

        /// <summary>
        /// After the first reply, once AfterRate's time has run out, the wait marker mirrors
        /// rewarded-ad readiness every frame.
        /// </summary>
        private void Update()
        {
            if (m_responceTime > 0)
            {
                int time = m_timeToEnd - (int)(Time.time - m_responceTime);
                if (m_event == MMO.DbProxy.StaticData.EAccountEvents.AfterRate && time < 0)
                {
                    if (Utils.AdsManager.Instance.IsReadyRewarded())
                        m_wait.gameObject.SetActive(false);
                    else
                        m_wait.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// For example, m_timeToEnd 90 received at 10 s shows 60 at 40 s. The countdown updates
        /// once per second and, when it reaches zero, re-checks with the server and ends.
        /// </summary>
        IEnumerator UpdateTimer()
        {
            m_waitTime.text = string.Empty;
            while (true)
            {
                int time = m_timeToEnd - (int)(Time.time - m_responceTime);
                if (time > 0)
                {
                    m_waitTime.text = Game.Time2Str(time);
                }
                else
                {
                    TryCheck();
                    break;
                }
                yield return new WaitForSeconds(1.0f);
            }
        }
    }
}
