/*
 * Moves and rotates a map image by the local player's position and heading, and sizes the safe and
 * death zone circles from the scene's GameZone. A coroutine is started when the player connects or
 * the object is enabled. It waits for the rules, then updates every 0.1 s at 1.24 map units per
 * world unit.
 */
using System.Collections;
using System.Collections.Generic;
using MMO.Server.World.Objects;
using UnityEngine;
using UnityEngine.UI;
using LevelObjects;

namespace UI
{
    public class Radar : MonoBehaviour
    {
        public Image m_view;
        public RectTransform m_safeZone;
        public RectTransform m_deathZone;

        public bool m_bigMapMode;
        /// <summary>
        /// Set once the update coroutine runs. Disabling the object stops its coroutines, so the
        /// flag is cleared on disable and re-enabling starts the coroutine again.
        /// </summary>
        bool m_inited;

        // Use this for initialization
        void Start()
        {
            Core.Game.Instance.WaitPlayerConnected(OnLocalPlayerConnected);
        }

        void OnLocalPlayerConnected(MMO.Client.Unity.Item obj)
        {
            //防止角色创建过程中，启动协程报错
            if (gameObject.activeInHierarchy)
            {
                m_inited = true;
                StartCoroutine(UpdateRadar());
            }
            else
            {
                m_inited = false;
            }
        }

        public void OnEnable()
        {
            if ((m_bigMapMode || !m_inited))
            {              
                StartCoroutine(UpdateRadar());
            }
        }

        public void OnDisable()
        {
            m_inited = false;
        }

        IEnumerator UpdateRadar()
        {
            // After a half-second delay, the rules are polled every 0.1 s until they exist.
            yield return new WaitForSeconds(0.5f);

            while (true)
            {
                if (Core.Game.Instance.Rules != null)
                {
                    break;
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
            m_inited = true;

            var gameZone = GameObject.FindObjectOfType<GameZone>();
            // The local player is read once here and reused by every later update.
            var pl = Core.Game.Instance.Rules.LocalPlayer;

            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                {
                    //! 始终使自机保持向上
                    if (!m_bigMapMode)
                    {
                        // The minimap turns with the player's heading and rotates the offset the
                        // same way, keeping the player facing up. The big map uses the opposite
                        // rotation minus 180 degrees and an unrotated position.
                        m_view.transform.rotation = Quaternion.Euler(0, 0, pl.transform.rotation.eulerAngles.y);
                        m_view.transform.localPosition = Quaternion.Euler(0, 0, pl.transform.rotation.eulerAngles.y) * new Vector3(-pl.transform.position.x *1.24f + 100f,
                            -pl.transform.position.z * 1.24f);
                    }
                    else
                    {
                        m_view.transform.rotation = Quaternion.Euler(0, 0, -pl.transform.rotation.eulerAngles.y - 180);
                        m_view.transform.localPosition = new Vector3(pl.transform.position.x * 1.24f - 100f,
                                                                     pl.transform.position.z * 1.24f);
                    }

                    if (gameZone != null)
                    {
                        // The safe zone is the target circle and the death zone the current one;
                        // diameters are radius times 2 times 1.24, e.g. radius 50 gives 124.
                        m_safeZone.localPosition = new Vector3(gameZone.targetCenterX * 1.24f -100f, gameZone.targetCenterY * 1.24f);
                        m_safeZone.sizeDelta = new Vector2(gameZone.targetRadius * 2 * 1.24f, gameZone.targetRadius * 2 * 1.24f);

                        m_deathZone.localPosition = new Vector3(gameZone.centerX * 1.24f -100, gameZone.centerY * 1.24f);
                        m_deathZone.sizeDelta = new Vector2(gameZone.radius * 2 * 1.24f, gameZone.radius * 2 * 1.24f);
                    }
                }
            }    
        }
    }
}
