/*
 * Copies the local player's active weapon icon into m_icon every frame; while there is no local
 * player or active weapon, the previous icon stays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 显示当前选中的技能
    /// </summary>
    public class LocalPLayerActiveSlotView : MonoBehaviour
    {
        public Image m_icon;
        void Update()
        {
            if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon != null)
            {
                m_icon.sprite = Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon.m_icon;
            }
        }
    }
}
