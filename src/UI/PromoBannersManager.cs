/*
 * Shows at most one promo banner at startup and handles banner clicks. Every banner is initialised
 * before any is checked, because the checks read the counters that Init loads. The first enabled
 * banner in array order is then shown with the shared background.
 */
using UnityEngine;

namespace UI
{
    public class PromoBannersManager : MonoBehaviour
    {
        public SelectCharacterScreen m_root;
        public Transform m_bg;
        public PromoBanner[] m_banners;

        /////////////////////////////////////////////////////////////////////////////
        // engine methods

        private void Start()
        {
            foreach (var item in m_banners) {
                item.Init(this);
            }

            foreach (var item in m_banners) {
                if (item.IsEnable) {
                    item.Show();
                    m_bg.gameObject.SetActive(true);
                    break;
                }
            }
        }



        /////////////////////////////////////////////////////////////////////////////
        // interface methods

        public void OnPressClose()
        {
            m_bg.gameObject.SetActive(false);

            foreach (var item in m_banners) {
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Only OpenTank banners trigger an action, which opens the garage on their vehicle; other
        /// types just close.
        /// </summary>
        public void OnPressShow(PromoBanner banner)
        {
            switch (banner.m_type)
            {
                case EBannerType.OpenTank:
                    m_root.OnOpenGarageAndSelectVehicle(banner.m_tankId);
                    break;
            }
        }
    }
}
