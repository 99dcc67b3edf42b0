/*
 * Registers a world object with the minimap held by Core.Game.Instance.Rules.MiniMap. Enabling
 * registers it a frame later, while disabling and destroying notify at once; when m_updatePos is
 * set, the position is also pushed every frame. Each call is skipped while Rules or MiniMap is
 * null.
 */
using System.Collections;
using UnityEngine;

namespace UI.MiniMap
{
    public class SimpleElement : MonoBehaviour
    {
        public ETileType m_eType;
        public Color m_color;
        /// <summary>
        /// Index into the minimap's layer array.
        /// </summary>
        [Range(0, 3)]
        public int m_iLayerId = 0;
        public bool m_updatePos = false;

        void OnEnable()
        {
            StartCoroutine(OnEnableDelay());
            if (m_updatePos)
            {
                StartCoroutine(OnUpdateDelay());
            }
        }

        void OnDisable()
        {
            if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
            {
                Core.Game.Instance.Rules.MiniMap.OnDisableTile(this);
            }
            // Stopping coroutines ends the per-frame position loop; the next OnEnable starts it
            // again.
            StopAllCoroutines();
        }

        void OnDestroy()
        {
            if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
            {
                Core.Game.Instance.Rules.MiniMap.OnDestroyTile(this);
            }
        }

        IEnumerator OnEnableDelay()
        {
            yield return null;
            if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
            {
                Core.Game.Instance.Rules.MiniMap.OnEnableTile(this);
            }
        }

        IEnumerator OnUpdateDelay()
        {
            yield return null;
            // Clearing m_updatePos at runtime ends this loop after the current frame.
            while (m_updatePos)
            {
                if (Core.Game.Instance.Rules != null && Core.Game.Instance.Rules.MiniMap != null)
                {
                    Core.Game.Instance.Rules.MiniMap.UpdatePos(this);
                }
                yield return null;
            }
        }
    }
}
