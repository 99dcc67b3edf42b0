/*
 * Shows a time-limited sale banner on the character select screen, reads its price from the in-app
 * purchase service and runs the purchase. OnEnable first hides the banner and picks the product
 * from m_packType. It then gets the price either at once or after the service finishes
 * initialising, and reveals the banner only while the account's age in seconds falls inside that
 * pack's window. AnimateTimer then counts down once per second and hides the banner when the
 * window ends. OnPressBuy subscribes OnCompeteBuy to purchase results, and a successful result
 * equips the two items it returned and hides the banner.
 */
using MMO.Client.Unity.Operations;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StarterPackBanner : MonoBehaviour
    {
        public SelectCharacterScreen m_root;
        public Text m_price;
        public Text m_time;
        public CanvasGroup m_canvasGroup;
        public ESalePackType m_packType;

        /// <summary>
        /// Not assigned when OnEnable returns early at the owned-item check, which is why OnDestroy
        /// tests it for null.
        /// </summary>
        private Utils.IAP m_inapp;
        /// <summary>
        /// OnEnable sets this again from m_packType, so this initial value only holds until then.
        /// </summary>
        private string m_productName = Utils.IAP.Instance.STARTER_PACK;

        public void OnPressBuy()
        {
            // Removing before adding keeps one subscription after repeated presses; OnDestroy
            // removes it.
            m_inapp.onOperationComplete -= OnCompeteBuy;
            m_inapp.onOperationComplete += OnCompeteBuy;
            m_inapp.TryBuy(m_productName);
        }

        /// <summary>
        /// Every completed purchase operation reaches here while subscribed. Only a successful
        /// Cl2Sv_BuyGolds response acts, and other handler types and failures are ignored. The two
        /// equip requests use the helmet and heal instance ids from the response, and each reply
        /// refreshes the preview of the selected vehicle whatever its result.
        /// </summary>
        private void OnCompeteBuy(MMO.Common.IOperationHandler handler)
        {
            var byHandler = handler as Cl2Sv_BuyGolds.Handler;
            if (byHandler != null && byHandler.Response.m_bSuccess)
            {
                Cl2Rc_TryChangeEquipSlot.SendRequest(Reseption.RcClient.Instance.Rc, string.Empty, byHandler.Response.m_helmetInstanceId, delegate (MMO.Common.IOperationHandler h, MMO.Common.EOpRet ret)
                {
                    m_root.ChangePreviewTank(m_root.SelectedVehicle);
                });

                Cl2Rc_TryChangeEquipSlot.SendRequest(Reseption.RcClient.Instance.Rc, string.Empty, byHandler.Response.m_healInstanceId, delegate (MMO.Common.IOperationHandler h, MMO.Common.EOpRet ret)
                {
                    m_root.ChangePreviewTank(m_root.SelectedVehicle);
                });

                // Hides and disables the banner at once, without waiting for the equip replies.
                m_canvasGroup.alpha = 0;
                m_canvasGroup.blocksRaycasts = false;
                m_canvasGroup.interactable = false;
            }
        }

        private void OnDestroy()
        {
            // If OnEnable never got past the owned-item check, nothing was subscribed and m_inapp
            // may still be null.
            if (m_inapp != null)
            {
                m_inapp.onOperationComplete -= OnCompeteBuy;
                m_inapp.onInitComplite -= OnInitComplete;
            }
        }

        /// <summary>
        /// Length of the starter pack window in seconds (one day); the other pack's window runs
        /// from one to three times this.
        /// </summary>
        private static int s_promoTime = 86400;

        private void OnEnable()
        {
            // The banner starts hidden and only the window checks below reveal it, so every early
            // exit leaves it invisible.
            m_canvasGroup.alpha = 0;
            m_canvasGroup.blocksRaycasts = false;
            m_canvasGroup.interactable = false;

            // For a starter pack banner, owning any item whose weapon_id is 55 ends OnEnable here.
            // No product, price or timer is set up and the banner stays hidden.
            foreach (var item in Reseption.RcClient.Instance.Rc.Items)
            {
                if (m_packType == ESalePackType.StarterPack)
                {
                    if (item.weapon_id.Value == 55) return;
                }
            }

            if (m_packType == ESalePackType.StarterPack)
                m_productName = Utils.IAP.Instance.STARTER_PACK;
            else
                m_productName = Utils.IAP.Instance.FREEDOM_PACK;

            m_inapp = Utils.IAP.Instance;
            // When the service is not ready, OnInitComplete fills the price label later. Removing
            // the handler first avoids a double subscription on repeated enables.
            if (m_inapp.Inited)
                m_price.text = m_inapp.GetPrice(m_productName);
            else
            {
                m_inapp.onInitComplite -= OnInitComplete;
                m_inapp.onInitComplite += OnInitComplete;
            }

            if (m_packType == ESalePackType.StarterPack)
            {
                // Account age is the server's creation age plus seconds since login. Example:
                // AccountCreateSecondsTime 80000 and 1000 seconds since login give 81000, which is
                // below 86400, so the starter banner shows.
                int timeDiff = (int)(Time.time - Reseption.RcClient.Instance.Rc.LoginTime);
                if ((s_promoTime) > Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff)
                {
                    m_canvasGroup.alpha = 1;
                    m_canvasGroup.blocksRaycasts = true;
                    m_canvasGroup.interactable = true;
                }
            }
            else
            {
                int timeDiff = (int)(Time.time - Reseption.RcClient.Instance.Rc.LoginTime);
                // The other pack shows only strictly between 86400 and 259200 seconds of age, so
                // an account exactly at either bound stays hidden.
                if ((s_promoTime) < Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff &&
                   (s_promoTime * 3) > Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff)
                {
                    m_canvasGroup.alpha = 1;
                    m_canvasGroup.blocksRaycasts = true;
                    m_canvasGroup.interactable = true;
                }
            }

            // Started for either pack even if the banner stayed hidden; the loop hides the banner
            // and stops once the window has passed.
            StartCoroutine(AnimateTimer());
        }

        /// <summary>
        /// Each second this recomputes the account age and writes the seconds left until the window
        /// end through Time2Str. Once past the end it hides the banner and leaves the loop.
        /// Example: a starter pack at age 81000 has 5400 seconds left, shown as 1:30:00.
        /// </summary>
        private IEnumerator AnimateTimer()
        {
            while (true)
            {
                int timeDiff = (int)(Time.time - Reseption.RcClient.Instance.Rc.LoginTime);

                if (m_packType == ESalePackType.StarterPack)
                {
                    if ((s_promoTime) < Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff)
                    {
                        m_canvasGroup.alpha = 0;
                        m_canvasGroup.blocksRaycasts = false;
                        m_canvasGroup.interactable = false;
                        break;
                    }
                    else
                    {
                        m_time.text = Time2Str(s_promoTime - (Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff));
                    }
                }
                else
                {
                    if ((s_promoTime * 3) < Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff)
                    {
                        m_canvasGroup.alpha = 0;
                        m_canvasGroup.blocksRaycasts = false;
                        m_canvasGroup.interactable = false;
                        break;
                    }
                    else
                    {
                        m_time.text = Time2Str(s_promoTime * 3 - (Reseption.RcClient.Instance.Rc.AccountCreateSecondsTime + timeDiff));
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Splits seconds into hours, minutes and seconds. Hours appear only when non-zero, minutes
        /// are padded to two digits only after hours, and seconds are always padded to two digits.
        /// Examples: 5400 gives 1:30:00, 125 gives 2:05, 45 gives 0:45.
        /// </summary>
        public string Time2Str(int iTime)
        {
            int seconds = 0;
            int minutes = 0;
            int hours = 0;

            int rest = iTime;

            if (rest >= 3600)
            {
                hours = rest / 3600;
                rest %= 3600;
            }
            if (rest >= 60)
            {
                minutes = rest / 60;
                rest %= 60;
            }
            seconds = rest;

            string strTime = string.Empty;
            if (hours > 0)
                strTime = hours.ToString() + ":";

            if (minutes < 10 && hours > 0)
                strTime = strTime + "0" + minutes.ToString() + ":";
            else
                strTime = strTime + minutes.ToString() + ":";

            if (seconds < 10 && (minutes > 0 || hours > 0))
                strTime = strTime + "0" + seconds.ToString();
            else
                if (seconds < 10)
                strTime = strTime + "0" + seconds.ToString();
            else
                strTime += seconds.ToString();

            return strTime;
        }

        /// <summary>
        /// A failed initialisation leaves the price label as it was.
        /// </summary>
        void OnInitComplete(bool sucess)
        {
            if (sucess)
            {
                m_price.text = m_inapp.GetPrice(m_productName);
            }
        }
    }
}
