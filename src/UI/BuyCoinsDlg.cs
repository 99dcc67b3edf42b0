/*
 * Runs the shop window: five tab pages with matching tab buttons, VIP bought through the store IAP
 * wrapper, gold and boxes paid with the player's Money through server requests, and a wait overlay
 * driven by child purchase tiles. OnEnable runs before Start, so it creates the box dialog, resets
 * to the money page, caches the IAP instance and lays out the bonus panels from the player's Sales
 * flags. Start waits for IAP initialisation, then fills the VIP prices. OnCompeteBuy marks Sales
 * flags after each successful gold purchase, and the next OnEnable reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity;
using MMO.Common;
using Reseption;
using MMO.Client.Unity.Operations;
using Utils;
using Core;
namespace UI
{
    /// <summary>
    /// Every page switch follows one pattern: exactly one page root is active, and that page's tab
    /// button is made non-interactable so the current tab cannot be pressed again.
    /// </summary>
    public class BuyCoinsDlg : MonoBehaviour
    {
        /// <summary>
        /// Filled by WritePrices with the store's price strings for the four VIP products.
        /// </summary>
        [Space(15)]
        public Text m_vip3Price;
        public Text m_vip7Price;
        public Text m_vip30Price;
        public Text m_vip180Price;

        [Space(15)]
        public Transform m_buyMoneyDlg;
        public Transform m_buyGoldsDlg;
        public Transform m_buyBoxDlg;
        public Transform m_buyVipDlg;
        public Transform m_freeMoneyDlg;

        public Button m_buyMoneyBtn;
        public Button m_buyGoldsBtn;
        public Button m_buyBoxBtn;
        public Button m_buyVipBtn;
        public Button m_freeMoneyBtn;

        /// <summary>
        /// Instantiated under m_boxInfoPivot on the first OnEnable only, then reused and shown or
        /// hidden on later openings.
        /// </summary>
        public BoxInfoDlg m_chestInfoDlgPref;
        public Transform m_boxInfoPivot;

        /// <summary>
        /// Bonus panels per pack tier, in 1.0x, 1.5x and 2.0x versions; OnEnable picks which are
        /// visible from the Sales flags.
        /// </summary>
        [Space(15)]
        public GameObject pnlSmall_x10;
        public GameObject pnlSmall_x15;
        public GameObject pnlSmall_x20;

        [Space(5)]
        public GameObject pnlMedium_x10;
        public GameObject pnlMedium_x15;
        public GameObject pnlMedium_x20;

        [Space(5)]
        public GameObject pnlBig_x10;
        public GameObject pnlBig_x15;
        public GameObject pnlBig_x20;

        [Space(5)]
        public GameObject pnlBig2_x10;
        public GameObject pnlBig2_x15;
        public GameObject pnlBig2_x20;

        [Space(5)]
        public GameObject pnlUltra_x10;
        public GameObject pnlUltra_x15;
        public GameObject pnlUltra_x20;

        public Text m_removeAdsText;

        /// <summary>
        /// Overlay shown by OnBeginPurchase and hidden by OnEndPurchase while a store purchase
        /// started by a child tile is running.
        /// </summary>
        public Transform m_waitIAP;
        private int m_iCount;
        /// <summary>
        /// Assigned in OnEnable before Start reads it, and again in WritePrices.
        /// </summary>
        Utils.IAP m_inapp;
        /// <summary>
        /// Looked up once in Start; may be null, so OnCompeteBuy checks it before touching its
        /// bonus marker.
        /// </summary>
        SelectCharacterScreen m_characterscreen;
        private BoxInfoDlg m_boxInfoDlg;
        /// <summary>
        /// Subscribes to completed IAP operations (removed again in OnDestroy), then polls every
        /// 0.1 s until the store is initialised and writes the VIP prices once.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            Utils.IAP.Instance.onOperationComplete += OnCompeteBuy;

            m_characterscreen = FindObjectOfType<SelectCharacterScreen>();
            while (true)
            {
                if (!m_inapp.IsInitialized())
                    yield return new WaitForSeconds(0.1f);
                else
                {
                    WritePrices();
                    break;
                }
            }
        }
        void OnDestroy()
        {
            Utils.IAP.Instance.onOperationComplete -= OnCompeteBuy;
        }

        public void OnPressExit()
        {
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Shows the money page; also used as the fallback whenever the player cannot afford a box
        /// or gold pack.
        /// </summary>
        public void OnPressOpenMoneyPage()
        {
            m_buyMoneyDlg.gameObject.SetActive(true);
            m_buyGoldsDlg.gameObject.SetActive(false);
            m_buyBoxDlg.gameObject.SetActive(false);
            m_buyVipDlg.gameObject.SetActive(false);
            m_freeMoneyDlg.gameObject.SetActive(false);
            m_buyMoneyBtn.interactable = false;
            m_buyGoldsBtn.interactable = true;
            m_buyBoxBtn.interactable = true;
            m_buyVipBtn.interactable = true;
            m_freeMoneyBtn.interactable = true;

        }

        public void OnPressOpenGoldPage()
        {
            m_buyMoneyDlg.gameObject.SetActive(false);
            m_buyGoldsDlg.gameObject.SetActive(true);
            m_buyBoxDlg.gameObject.SetActive(false);
            m_buyVipDlg.gameObject.SetActive(false);
            m_freeMoneyDlg.gameObject.SetActive(false);

            m_buyMoneyBtn.interactable = true;
            m_buyGoldsBtn.interactable = false;
            m_buyBoxBtn.interactable = true;
            m_buyVipBtn.interactable = true;
            m_freeMoneyBtn.interactable = true;
        }

        public void OnPressOpenVipPage()
        {
            m_buyMoneyDlg.gameObject.SetActive(false);
            m_buyGoldsDlg.gameObject.SetActive(false);
            m_buyBoxDlg.gameObject.SetActive(false);
            m_buyVipDlg.gameObject.SetActive(true);
            m_freeMoneyDlg.gameObject.SetActive(false);

            m_buyMoneyBtn.interactable = true;
            m_buyGoldsBtn.interactable = true;
            m_buyBoxBtn.interactable = true;
            m_buyVipBtn.interactable = false;
            m_freeMoneyBtn.interactable = true;
        }

        public void OnPressOpenBoxPage()
        {
            m_buyMoneyDlg.gameObject.SetActive(false);
            m_buyGoldsDlg.gameObject.SetActive(false);
            m_buyBoxDlg.gameObject.SetActive(true);
            m_buyVipDlg.gameObject.SetActive(false);
            m_freeMoneyDlg.gameObject.SetActive(false);

            m_buyMoneyBtn.interactable = true;
            m_buyGoldsBtn.interactable = true;
            m_buyBoxBtn.interactable = false;
            m_buyVipBtn.interactable = true;
            m_freeMoneyBtn.interactable = true;
        }
        public void OnPressOpenFreePage()
        {
            m_buyMoneyDlg.gameObject.SetActive(false);
            m_buyGoldsDlg.gameObject.SetActive(false);
            m_buyBoxDlg.gameObject.SetActive(false);
            m_buyVipDlg.gameObject.SetActive(false);
            m_freeMoneyDlg.gameObject.SetActive(true);

            m_buyMoneyBtn.interactable = true;
            m_buyGoldsBtn.interactable = true;
            m_buyBoxBtn.interactable = true;
            m_buyVipBtn.interactable = true;
            m_freeMoneyBtn.interactable = false;
        }

        /// <summary>
        /// Routes the box dialog's confirm action to OnBuyBox, so the actual purchase waits for the
        /// player's confirmation in that dialog.
        /// </summary>
        public void OnPressBuyBox(int boxId)
        {
            m_boxInfoDlg.m_customAction = OnBuyBox;
            m_boxInfoDlg.FillDialog(-1, boxId);
            m_boxInfoDlg.gameObject.SetActive(true);
        }


        /// <summary>
        /// Clears the dialog's action first so a later opening cannot reuse it. Buys only when
        /// Money covers the box's open_cost from StaticDb; otherwise it switches to the money page.
        /// The box dialog is hidden in both cases.
        /// </summary>
        public void OnBuyBox(int boxId)
        {
            m_boxInfoDlg.m_customAction = null;
            if (RcClient.Instance.Rc.Money >= StaticDb.Instance.box[boxId].open_cost.Value)
            {
                // The null callback means the response is not handled here; the shop closes right
                // after sending.
                Cl2Rc_TryReleaseBox.SendRequest(RcClient.Instance.Rc, -1, boxId, null);
                gameObject.SetActive(false);
                Utils.Analytics.AnalyticsManager.Instance.OnBuyBox(boxId);
            }
            else
                OnPressOpenMoneyPage();
            m_boxInfoDlg.gameObject.SetActive(false);
        }


        /// <summary>
        /// Fixed Money thresholds gate the known pack sizes. For example, iCount 7500 with Money
        /// 600 is below 650, so the money page opens and nothing is sent. Any other iCount skips
        /// the checks and goes straight to the request.
        /// </summary>
        public void OnPressBuyGold(int iCount)
        {
            if (iCount == 2500 && RcClient.Instance.Rc.Money < 250)
            {
                OnPressOpenMoneyPage();
                return;
            }

            if (iCount == 7500 && RcClient.Instance.Rc.Money < 650)
            {
                OnPressOpenMoneyPage();
                return;
            }

            if (iCount == 25000 && RcClient.Instance.Rc.Money < 2000)
            {
                OnPressOpenMoneyPage();
                return;
            }

            if (iCount == 75000 && RcClient.Instance.Rc.Money < 5400)
            {
                OnPressOpenMoneyPage();
                return;
            }

            if (iCount == 250000 && RcClient.Instance.Rc.Money < 16500)
            {
                OnPressOpenMoneyPage();
                return;
            }

            // The shop closes and analytics are logged only in the callback when the response
            // reports success; on failure the window stays open.
            Cl2Sv_BuyGolds.SendRequest(MMO.Client.Unity.Reseption.Rc.Instance, string.Empty, string.Empty, iCount, true, string.Empty, string.Empty, (IOperationHandler handler, EOpRet retCode) =>
             {
                 var h = handler as Cl2Sv_BuyGolds.Handler;
                 if (h.Response.m_bSuccess)
                 {
                     gameObject.SetActive(false);
                     Utils.Analytics.AnalyticsManager.Instance.OnSpendMoney("gold", iCount);
                     Utils.Analytics.AnalyticsManager.Instance.OnBuyGoldPack(iCount);
                 }
             }
            );
        }

        /// <summary>
        /// Any day count other than 7, 30 or 180 falls back to the 3-day product. The shop closes
        /// as soon as the store purchase is started, without waiting for its result.
        /// </summary>
        public void OnPressBuyVIP(int days)
        {
            string product = m_inapp.VIP_3;
            if (days == 7)
                product = m_inapp.VIP_7;
            if (days == 30)
                product = m_inapp.VIP_30;
            if (days == 180)
                product = m_inapp.VIP_180;

            m_inapp.TryBuy(product);
            gameObject.SetActive(false);
        }

        public void OnBeginPurchase()
        {
            m_waitIAP.gameObject.SetActive(true);
        }

        /// <summary>
        /// Only a successful purchase closes the shop; on failure the player stays on the current
        /// page.
        /// </summary>
        public void OnEndPurchase(bool success)
        {
            m_waitIAP.gameObject.SetActive(false);
            if (success)
                gameObject.SetActive(false);
        }
        /// <summary>
        /// Handles gold purchases that finish through the IAP wrapper. Each pack tier has a 2x
        /// bonus used first and a 1.5x bonus used second, so the first purchase of a tier sets its
        /// x20 flag, the second sets its x15 flag, and later ones change nothing.
        /// </summary>
        private void OnCompeteBuy(IOperationHandler handler)
        {
            var h = handler as Cl2Sv_BuyGolds.Handler;
            if (h != null && h.Response.m_bSuccess)
            {
                // The pack size is recovered from the request token using the session token; a
                // value that matches no tier falls to default and leaves every flag unchanged.
                var value = MMO.Common.Utils.Shop.GetMoneyFromHash(MMO.Client.Unity.Reseption.Rc.Instance.Token, h.Request.m_strToken);
                switch (value)
                {
                    case 500:
                        if (!RcClient.Instance.Rc.Sales.small_x20)
                            RcClient.Instance.Rc.Sales.small_x20 = true;
                        else if (!RcClient.Instance.Rc.Sales.small_x15)
                            RcClient.Instance.Rc.Sales.small_x15 = true;
                        break;
                    case 1200:
                        if (!RcClient.Instance.Rc.Sales.medium_x20)
                            RcClient.Instance.Rc.Sales.medium_x20 = true;
                        else if (!RcClient.Instance.Rc.Sales.medium_x15)
                            RcClient.Instance.Rc.Sales.medium_x15 = true;
                        break;
                    case 2500:
                        if (!RcClient.Instance.Rc.Sales.big_x20)
                            RcClient.Instance.Rc.Sales.big_x20 = true;
                        else if (!RcClient.Instance.Rc.Sales.big_x15)
                            RcClient.Instance.Rc.Sales.big_x15 = true;
                        break;
                    case 6500:
                        if (!RcClient.Instance.Rc.Sales.big2_x20)
                            RcClient.Instance.Rc.Sales.big2_x20 = true;
                        else if (!RcClient.Instance.Rc.Sales.big2_x15)
                            RcClient.Instance.Rc.Sales.big2_x15 = true;
                        break;
                    case 14000:
                        if (!RcClient.Instance.Rc.Sales.ultra_x20)
                            RcClient.Instance.Rc.Sales.ultra_x20 = true;
                        else if (!RcClient.Instance.Rc.Sales.ultra_x15)
                            RcClient.Instance.Rc.Sales.ultra_x15 = true;
                        break;
                    default:
                        break;
                }

                // The character screen's 2x marker stays visible while at least one tier still has
                // its 2x bonus unused.
                if (m_characterscreen)
                    m_characterscreen.x2bonus.SetActive(!RcClient.Instance.Rc.Sales.small_x20 || !RcClient.Instance.Rc.Sales.medium_x20 || !RcClient.Instance.Rc.Sales.big_x20 || !RcClient.Instance.Rc.Sales.big2_x20 || !RcClient.Instance.Rc.Sales.ultra_x20);
            }
        }

        /// <summary>
        /// Also assigns m_inapp, so the prices are written from the current IAP instance.
        /// </summary>
        private void WritePrices()
        {
            m_inapp = Utils.IAP.Instance;

            m_vip3Price.text = m_inapp.GetPrice(Utils.IAP.Instance.VIP_3);
            m_vip7Price.text = m_inapp.GetPrice(Utils.IAP.Instance.VIP_7);
            m_vip30Price.text = m_inapp.GetPrice(Utils.IAP.Instance.VIP_30);
            m_vip180Price.text = m_inapp.GetPrice(Utils.IAP.Instance.VIP_180);
        }

        /// <summary>
        /// Runs on every opening: it ensures the box dialog exists and is hidden, resets to the
        /// money page, refreshes prices and recomputes the bonus panels.
        /// </summary>
        private void OnEnable()
        {
            if (m_boxInfoDlg == null)
                m_boxInfoDlg = Instantiate(m_chestInfoDlgPref, m_boxInfoPivot);
            m_boxInfoDlg.gameObject.SetActive(false);

            m_buyMoneyDlg.gameObject.SetActive(true);
            m_buyGoldsDlg.gameObject.SetActive(false);
            m_buyBoxDlg.gameObject.SetActive(false);
            m_buyVipDlg.gameObject.SetActive(false);
            m_freeMoneyDlg.gameObject.SetActive(false);
            m_buyMoneyBtn.interactable = false;
            m_buyGoldsBtn.interactable = true;
            m_buyBoxBtn.interactable = true;
            m_buyVipBtn.interactable = true;
            m_freeMoneyBtn.interactable = true;

            m_inapp = Utils.IAP.Instance;
            WritePrices();

            // All 1.5x panels start hidden; the chain below shows at most one of them.
            pnlSmall_x15.SetActive(false);
            pnlMedium_x15.SetActive(false);
            pnlBig_x15.SetActive(false);
            pnlBig2_x15.SetActive(false);
            pnlUltra_x15.SetActive(false);

            // Tiers are tested from Ultra down and the first tier whose 2x is used but 1.5x unused
            // wins. It shows that tier's 1.5x panel only if no larger tier has used its 1.5x. For
            // example, with big2_x20 set and big2_x15 and ultra_x15 clear, only the Big2 1.5x
            // panel appears. If the winning tier is blocked, no panel is shown and smaller tiers
            // are not tested.
            if (RcClient.Instance.Rc.Sales.ultra_x20 && !RcClient.Instance.Rc.Sales.ultra_x15)
                pnlUltra_x15.SetActive(true);
            else if (RcClient.Instance.Rc.Sales.big2_x20 && !RcClient.Instance.Rc.Sales.big2_x15)
            {
                if (!RcClient.Instance.Rc.Sales.ultra_x15)
                    pnlBig2_x15.SetActive(true);
            }
            else if (RcClient.Instance.Rc.Sales.big_x20 && !RcClient.Instance.Rc.Sales.big_x15)
            {
                if (!RcClient.Instance.Rc.Sales.ultra_x15 && !RcClient.Instance.Rc.Sales.big2_x15)
                    pnlBig_x15.SetActive(true);
            }
            else if (RcClient.Instance.Rc.Sales.medium_x20 && !RcClient.Instance.Rc.Sales.medium_x15)
            {
                if (!RcClient.Instance.Rc.Sales.ultra_x15 && !RcClient.Instance.Rc.Sales.big2_x15 && !RcClient.Instance.Rc.Sales.big_x15)
                    pnlMedium_x15.SetActive(true);
            }
            else if (RcClient.Instance.Rc.Sales.small_x20 && !RcClient.Instance.Rc.Sales.small_x15 && !RcClient.Instance.Rc.Sales.ultra_x15 && !RcClient.Instance.Rc.Sales.big2_x15 && !RcClient.Instance.Rc.Sales.big_x15 && !RcClient.Instance.Rc.Sales.medium_x15)
                pnlSmall_x15.SetActive(true);

            // Per tier, 2x shows while its x20 flag is unset. Once x20 is set, 1.0x shows unless
            // that tier's 1.5x panel is currently showing. For example, small_x20 set, small_x15
            // clear and the small 1.5x panel visible leave both 1.0x and 2.0x hidden.
            pnlSmall_x10.SetActive(RcClient.Instance.Rc.Sales.small_x20 && (RcClient.Instance.Rc.Sales.small_x15 || !pnlSmall_x15.activeSelf));
            pnlSmall_x20.SetActive(!RcClient.Instance.Rc.Sales.small_x20);

            pnlMedium_x10.SetActive(RcClient.Instance.Rc.Sales.medium_x20 && (RcClient.Instance.Rc.Sales.medium_x15 || !pnlMedium_x15.activeSelf));
            pnlMedium_x20.SetActive(!RcClient.Instance.Rc.Sales.medium_x20);

            pnlBig_x10.SetActive(RcClient.Instance.Rc.Sales.big_x20 && (RcClient.Instance.Rc.Sales.big_x15 || !pnlBig_x15.activeSelf));
            pnlBig_x20.SetActive(!RcClient.Instance.Rc.Sales.big_x20);

            pnlBig2_x10.SetActive(RcClient.Instance.Rc.Sales.big2_x20 && (RcClient.Instance.Rc.Sales.big2_x15 || !pnlBig2_x15.activeSelf));
            pnlBig2_x20.SetActive(!RcClient.Instance.Rc.Sales.big2_x20);

            pnlUltra_x10.SetActive(RcClient.Instance.Rc.Sales.ultra_x20 && (RcClient.Instance.Rc.Sales.ultra_x15 || !pnlUltra_x15.activeSelf));
            pnlUltra_x20.SetActive(!RcClient.Instance.Rc.Sales.ultra_x20);
        }
    }
}
