/*
 * Each frame counts the active message children and widens the background to 164 units per message
 * plus 60, so three messages give 552; with none, the background is hidden.
 */
using UnityEngine;

namespace UI
{
    public class MessageBox : MonoBehaviour
    {
        public RectTransform m_bg;
        public Transform m_messages;

        void Start()
        {

        }

        void Update()
        {
            int count = 0;
            for (int i = 0; i < m_messages.childCount; i++)
            {
                if (m_messages.GetChild(i).gameObject.activeInHierarchy)
                {
                    count++;
                }
            }
            if (count == 0)
            {
                m_bg.gameObject.SetActive(false);
            }
            else
            {
                m_bg.gameObject.SetActive(true);
                m_bg.sizeDelta = new Vector2(164 * count + 60, m_bg.sizeDelta.y);
            }
        }
    }
}
