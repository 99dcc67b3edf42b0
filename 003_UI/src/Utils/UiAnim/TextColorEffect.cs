using System.Collections;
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

        Coroutine m_corutine;

        /// <summary>
        /// The coroutine runs on the label, so disabling the label stops it.
        /// </summary>
        public override void Play( Text source )
        {
            if ( !source.gameObject.activeInHierarchy )
            {
                return;
            }
            // Stops the earlier animation so two colour lerps never overlap on the same label.
            if ( m_corutine != null )
            {
                source.StopCoroutine( m_corutine );
            }
            m_corutine = source.StartCoroutine( EffectAnim( source ) );
        }

        /// <summary>
        /// Only forgets the handle; a running animation is not stopped.
        /// </summary>
        public override void Stop()
        {
            m_corutine = null;
        }

        public IEnumerator EffectAnim( Text source )
        {
            source.color = m_startColor;
            // Progress goes from 0 to 1 over m_effectTime; a time of zero gives NaN, which fails
            // both comparisons and is passed to Lerp.
            var endTime = Time.time + m_effectTime;
            var startTime = Time.time;
            yield return null;
            while ( true )
            {
                var effectProgress = 1f - ( endTime - Time.time ) / ( endTime - startTime );
                // Past the end, the colour snaps to the end colour before the loop stops.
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
