/*
 * Lerps a label's colour from m_startColor to m_endColor over m_effectTime. The coroutine runs on
 * the label itself, so one asset can serve many labels, with a handle for each label kept in
 * m_corutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Utils.UiAnim
{
    [CreateAssetMenu( menuName = "Text Effects/Color anim" )]
    public class TextColorEffect: TextChangeEffect
    {
        public Color m_startColor;
        public Color m_endColor;
        public float m_effectTime;

        /// <summary>
        /// Keyed by label; entries stay after an animation finishes and are removed only when Stop
        /// clears the whole dictionary.
        /// </summary>
        Dictionary<Text, Coroutine> m_corutines = new Dictionary<Text, Coroutine>();

        public override void Play( Text source )
        {
            // StartCoroutine cannot run on an inactive object, so hidden labels are skipped.
            if ( !source.gameObject.activeInHierarchy )
            {
                return;
            }
            // Stops the label's earlier animation so two colour lerps never overlap on it; each
            // label that shares the asset keeps its own handle.
            Coroutine corutine;
            if ( m_corutines.TryGetValue( source, out corutine ) && corutine != null )
            {
                source.StopCoroutine( corutine );
            }
            m_corutines[ source ] = source.StartCoroutine( EffectAnim( source ) );
        }

        /// <summary>
        /// Only forgets the handles; a running animation is not stopped.
        /// </summary>
        public override void Stop()
        {
            m_corutines.Clear();
        }

        public IEnumerator EffectAnim( Text source )
        {
            source.color = m_startColor;
            var endTime = Time.time + m_effectTime;
            var startTime = Time.time;
            // The start colour shows for this frame; lerping begins on the next.
            yield return null;
            while ( true )
            {
                // Starting at 10 with m_effectTime 0.5, time 10.2 gives 1 - 0.3/0.5 = 0.4; any
                // time past the end gives more than 1 and applies the end colour.
                var effectProgress = 1f - ( endTime - Time.time ) / ( endTime - startTime );
                if ( effectProgress < 0 || effectProgress > 1 )
                {
                    source.color = m_endColor;
                    break;
                }
                source.color = Color.Lerp( m_startColor, m_endColor, effectProgress );
                yield return null;
            }
        }
    }
}
