/*
 * Holds a weapon view on a character. Attach parents the view to the attach point at the given
 * index, or to the slot itself when the index is out of range, and keeps the view's local pose.
 */
using UnityEngine;
using MMO.DbProxy.StaticData;

namespace Core.Weapon
{
    public class WeaponSlot : MonoBehaviour
    {
        public EWeaponSlotType m_type;
        public bool m_visual;
        public Transform[] m_attachPoints;

        public EWeaponSlotType Type { get { return m_type; } }

        public void Attach(Transform view, int index)
        {
            if (index >= 0 && index < m_attachPoints.Length)
                view.SetParent(m_attachPoints[index], false);
            else
                view.SetParent(transform, false);
        }
    }   
}
