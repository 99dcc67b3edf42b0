/*
 * Decides whether one promo banner may appear and records each showing in PlayerPrefs. A
 * remote-settings flag enables a banner, a show count and a delay counter limit it, and an
 * OpenTank banner is held back once the player owns that vehicle. The manager must call Init
 * before IsEnable because Init loads the counters. Clicking the banner or its optional Close child
 * hides it and reports back to the manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class PromoBanner : MonoBehaviour
    {
        public string m_enableKey;
        public EBannerType m_type;
        public int m_tankId;

        public int m_maxShowCount;
        public int m_maxShowDelay;

        /////////////////////////////////////////////////////////////////////////////
        // interface methods

        public bool IsEnable
        {
            get
            {
                if (RemoteSettings.GetBool(m_enableKey, false) == false)
                {
                    return false;
                }

                // The comparison is strict, so with m_maxShowCount 2 the stored counts 0, 1 and 2
                // all pass.
                if (m_showCount > m_maxShowCount)
                {
                    return false;
                }

                // Show stores m_maxShowDelay and each Init lowers it by one. With a delay of 3 the
                // next Inits read 2, 1 and 0, so the banner is held back twice and is eligible on
                // the third.
                if (m_showDelay > 0)
                {
                    return false;
                }

                if (m_type == EBannerType.OpenTank)
                {
                    foreach (var item in Reseption.RcClient.Instance.Rc.Items)
                    {
                        if (item.vehicle_id.Value == m_tankId)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);

            // Counters persist under keys ending with the remote token, so a new token starts from
            // zero counters. Only storage is updated here; the in-memory count stays as loaded.
            PlayerPrefs.SetInt(m_enableKey + ".showCount" + m_initialToken, m_showCount + 1);
            PlayerPrefs.SetInt(m_enableKey + ".showDelay" + m_initialToken, m_maxShowDelay);
            PlayerPrefs.Save();
        }

        public void Init(PromoBannersManager manager)
        {
            m_manager = manager;

            if (RemoteSettings.GetBool(m_enableKey, false) == true)
            {
                m_initialToken = RemoteSettings.GetString(m_enableKey + ".token", string.Empty);

                m_showCount = PlayerPrefs.GetInt(m_enableKey + ".showCount" + m_initialToken, 0);
                m_showDelay = PlayerPrefs.GetInt(m_enableKey + ".showDelay" + m_initialToken, 0);
                // Decremented on every Init while the flag is on, even when the banner is not
                // shown.
                m_showDelay--;

                PlayerPrefs.SetInt(m_enableKey + ".showDelay" + m_initialToken, m_showDelay);
                PlayerPrefs.Save();
            }
        }



        /////////////////////////////////////////////////////////////////////////////
        // engine methods

        private void Start()
        {
            // The Close child is optional; without it, only the banner button hides the banner.
            var close = transform.Find("Close");
            if (close != null)
            {
                m_buttonClose = close.GetComponent<Button>();
                if (m_buttonClose != null)
                {
                    m_buttonClose.onClick.AddListener(OnPressClose);
                }
            }

            var button = GetComponent<Button>();
            button.onClick.AddListener(OnPress);
        }

        private void OnDestroy()
        {
            if (m_buttonClose != null)
            {
                m_buttonClose.onClick.RemoveAllListeners();
            }
        }



        /////////////////////////////////////////////////////////////////////////////
        // gadgets methods

        private int m_showCount = 0;
        private int m_showDelay = 0;
        
        private Button m_buttonClose;
        private string m_initialToken = string.Empty;

        private PromoBannersManager m_manager;

        private void OnPressClose()
        {
            gameObject.SetActive(false);
            m_manager.OnPressClose();
        }

        /// <summary>
        /// The manager acts on the banner first, then the banner hides itself and the manager hides
        /// all banners.
        /// </summary>
        private void OnPress()
        {
            m_manager.OnPressShow(this);
            OnPressClose();
        }
    }
}
