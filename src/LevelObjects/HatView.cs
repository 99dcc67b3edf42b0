/*
 * Holds two inspector flags and an icon sprite, with no behavior.
 */
using UnityEngine;

namespace LevelObjects
{
    public class HatView : MonoBehaviour
    {
        public bool m_isHat;
        public bool m_isMask;
        public Sprite m_icon;
    }
}
