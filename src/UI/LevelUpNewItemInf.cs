/*
 * Holds the icon and name slots of one new-item entry.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LevelUpNewItemInf : MonoBehaviour
    {
        public Image m_icon;
        public Text m_name;
    }
}
