/*
 * Each frame sizes the reticle from the active weapon's scatter and fills the shoot-delay image
 * from its shoot-delay progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace UI
{
    namespace Battle
    {
        /// <summary>
        /// 显示了子弹散步，fireDelay等
        /// </summary>
        public class Reticle : MonoBehaviour
        {
            public RectTransform m_reticle;

            public float m_minScaterSize = 25;
            public float m_maxScaterSize = 100;

            public Image m_shootDelay;


            private float m_currScater;

            // Update is called once per frame
            void Update()
            {
                if (Game.Instance.Rules != null && Game.Instance.Rules.LocalPlayer != null)
                {
                    var weaponController = Game.Instance.Rules.LocalPlayer.ActiveWeapon;
                    if (weaponController == null)
                    { 
                        return; 
                    }

                    var aimAng = weaponController.GetCurrScatter();
                    // At 60 fps the factor is about 0.17, so each frame closes about a sixth of
                    // the gap to the new scatter instead of snapping.
                    m_currScater = Mathf.Lerp(m_currScater, aimAng, Time.deltaTime * 10.0f);

                    this.m_shootDelay.fillAmount = weaponController.ShootDelayProgress;
                }

                // Scatter 0 to 10 maps linearly onto the min and max size, e.g. 5 gives 62.5 with
                // the defaults; Mathf.Lerp clamps, so scatter above 10 stays at the max. Without
                // rules or a local player the last eased value is still applied.
                var size = Mathf.Lerp(this.m_minScaterSize, this.m_maxScaterSize, this.m_currScater / 10);
                this.m_reticle.sizeDelta = new Vector2(size, size);
                this.m_reticle.localPosition = Vector3.zero;
            }
        }
    }
}
