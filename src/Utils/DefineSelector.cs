/*
 * Deactivates its GameObject each time it is enabled if m_activeInAndroid is false.
 */
using UnityEngine;

namespace Utils
{
    public class DefineSelector : MonoBehaviour
    {
        public bool m_activeInAndroid;
        public bool m_activeInIOS;

        void OnEnable()
        {
            if (!m_activeInAndroid)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
