/*
 * Switches m_content between active and inactive every m_fTime seconds, with the first switch
 * after m_fTime seconds.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Utils
{
    public class           AnimationHide : MonoBehaviour
    {
        public float m_fTime;
        public Transform m_content;

        private void           Start()
		{
            InvokeRepeating("AnimateHide", m_fTime, m_fTime);
        }
        void AnimateHide()
        {
            m_content.gameObject.SetActive(!m_content.gameObject.activeInHierarchy);
        }
    }
}
