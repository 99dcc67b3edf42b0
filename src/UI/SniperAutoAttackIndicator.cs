/*
 * Fills m_progress each frame with the progress of the active weapon's targeting module; when the
 * weapon has no module, the fill keeps its last value.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Weapon;

namespace UI
{
    /// <summary>
    /// 自动攻击
    /// </summary>
    public class SniperAutoAttackIndicator : MonoBehaviour
    {
        public Image m_progress;
        

        void Update()
        {
            TargeringModule targeringModule = Game.Instance.Rules.LocalPlayer.ActiveWeapon.TargeringModule;
            if (targeringModule != null)
            {
                m_progress.fillAmount = targeringModule.GetProgress();
            }
        }
    }
}
