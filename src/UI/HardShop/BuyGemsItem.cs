/*
 * A single purchase tile in the shop. It maps its inspector-chosen product to an IAP store id,
 * shows that product's store price, starts the store purchase on click and reports start and end
 * to the owning BuyCoinsDlg, which toggles its wait overlay. Every frame it also scans the
 * player's special offers and, while one applies to this tile, shows a sale window with a
 * countdown and a 1.5x or 2x badge.
 */
using Core;
using MMO.Common.Operations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;


namespace UI.HardShop {
    public class BuyGemsItem : MonoBehaviour {
        /// <summary>
        /// Chosen in the inspector; Start turns it into the matching IAP product id.
        /// </summary>
        public enum EProducts {
            GOLDS_PACK_ULTRA,
            GOLDS_PACK_BIG2X,
            GOLDS_PACK_BIG,
            GOLDS_PACK_MEDIUM,
            GOLDS_PACK_SMALL,
            GOLDS_PACK_MICRO,
            SOFT_PACK_ULTRA,
            SOFT_PACK_BIG2X,
            SOFT_PACK_BIG,
            SOFT_PACK_MEDIUM,
            SOFT_PACK_SMALL,
            SOFT_PACK_MICRO
        }

        public BuyCoinsDlg m_owner;
        public EProducts m_product;

        public Transform m_saleWnd;
        public Text m_timer;
        public Text m_price;
        public bool m_isGemsItem = true;

        /// <summary>
        /// Badges shown by the sale logic in Update; Start resets them to the 1.0x state.
        /// </summary>
        public Transform m_x10;
        public Transform m_x15;
        public Transform m_x20;

        string m_storeId;
        Button m_button;

        /// <summary>
        /// Hides the sale window, shows the 1.0x badge and hooks the click before the product id is
        /// known. A value outside the listed cases leaves m_storeId unset.
        /// </summary>
        void Start() {
            m_saleWnd.gameObject.SetActive(false);
            m_x10.gameObject.SetActive(true);
            m_x15.gameObject.SetActive(false);
            m_x20.gameObject.SetActive(false);
            m_button = GetComponent<Button>();

            m_button.onClick.AddListener(OnClick);

            switch (m_product) {
                case EProducts.GOLDS_PACK_ULTRA:
                    m_storeId = IAP.Instance.GOLDS_PACK_ULTRA;
                    break;
                case EProducts.GOLDS_PACK_BIG2X:
                    m_storeId = IAP.Instance.GOLDS_PACK_BIG2X;
                    break;
                case EProducts.GOLDS_PACK_BIG:
                    m_storeId = IAP.Instance.GOLDS_PACK_BIG;
                    break;
                case EProducts.GOLDS_PACK_MEDIUM:
                    m_storeId = IAP.Instance.GOLDS_PACK_MEDIUM;
                    break;
                case EProducts.GOLDS_PACK_SMALL:
                    m_storeId = IAP.Instance.GOLDS_PACK_SMALL;
                    break;
                case EProducts.GOLDS_PACK_MICRO:
                    m_storeId = IAP.Instance.GOLDS_PACK_MICRO;
                    break;
                case EProducts.SOFT_PACK_ULTRA:
                    m_storeId = IAP.Instance.SOFT_PACK_ULTRA;
                    break;
                case EProducts.SOFT_PACK_BIG2X:
                    m_storeId = IAP.Instance.SOFT_PACK_BIG2X;
                    break;
                case EProducts.SOFT_PACK_BIG:
                    m_storeId = IAP.Instance.SOFT_PACK_BIG;
                    break;
                case EProducts.SOFT_PACK_MEDIUM:
                    m_storeId = IAP.Instance.SOFT_PACK_MEDIUM;
                    break;
                case EProducts.SOFT_PACK_SMALL:
                    m_storeId = IAP.Instance.SOFT_PACK_SMALL;
                    break;
                case EProducts.SOFT_PACK_MICRO:
                    m_storeId = IAP.Instance.SOFT_PACK_MICRO;
                    break;
                default:
                    break;
            }
            // Initialises the IAP wrapper if needed, so the price lookup below has a store to
            // query.
            if (!IAP.Instance.Inited)
                IAP.Instance.Init();

            m_price.text = IAP.Instance.GetPrice(m_storeId);
        }

        /// <summary>
        /// Shows the owner's wait overlay before the purchase starts; the result returns through
        /// onEndPurchase to OnEndPurchase.
        /// </summary>
        void OnClick() {
            m_owner.OnBeginPurchase();
            IAP.Instance.onEndPurchase.Action += OnEndPurchase;
            IAP.Instance.TryBuy(m_storeId);
        }

        void OnEndPurchase(bool success) {
            m_owner.OnEndPurchase(success);
        }

        /// <summary>
        /// Hides the sale window every frame and re-shows it only when an offer matches, so it
        /// disappears as soon as no offer applies. The badges are not reset here, so the last
        /// offer's badge stays after the offer is gone.
        /// </summary>
        private void Update() {
            m_saleWnd.gameObject.SetActive(false);
            if (Reseption.RcClient.Instance.Rc.SpecialOffers != null) {
                foreach (var h in Reseption.RcClient.Instance.Rc.SpecialOffers.m_offersInfo) {
                    // An offer applies when it names this product, targets this tile's kind
                    // ("@GEMS" or "@GOLD") or targets the whole store ("@STORE"). Only the first
                    // match is used.
                    if (h.m_place == m_storeId || (h.m_place == "@GEMS" && m_isGemsItem) || (h.m_place == "@GOLD" && !m_isGemsItem) || h.m_place == "@STORE") {
                        m_saleWnd.gameObject.SetActive(true);
                        // Remaining time is the offer's seconds-to-end minus the seconds since the
                        // offers were received. For example, 3600 received at 100 s, now 160 s,
                        // gives 3540.
                        m_timer.text = Core.Game.Time2Str(h.m_sec2End - (int)(Time.time - Reseption.RcClient.Instance.Rc.SpecialOffers.m_receiveTime));
                        if (h.m_value == "X2") {
                            m_x10.gameObject.SetActive(false);
                            m_x15.gameObject.SetActive(false);
                            m_x20.gameObject.SetActive(true);
                        }
                        // Offer values other than "X2" and "X1.5" still show the sale window but
                        // leave the badges unchanged.
                        if (h.m_value == "X1.5") {
                            m_x10.gameObject.SetActive(false);
                            m_x15.gameObject.SetActive(true);
                            m_x20.gameObject.SetActive(false);
                        }
                        break;
                    }
                }
            }
            // The price is re-read every frame, so it appears once the store finishes
            // initialising.
            m_price.text = IAP.Instance.GetPrice(m_storeId);
        }
    }
}
