/*
 * Lerps a label's font size from m_startSize to m_endSize over m_effectTime, with a coroutine on
 * the label. It keeps only the latest handle, and Play does not stop an earlier run on the same
 * label.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Utils.UiAnim
{
    [CreateAssetMenu( menuName = "Text Effects/Size anim" )]
    public class TextSizeEffect: TextChangeEffect
    {
        public int m_startSize;
        public int m_endSize;
        public float m_effectTime;

        Coroutine m_corutine;

        public override void Play( Text source )
        {
            if ( !source.gameObject.activeInHierarchy )
            {
                return;
            }
            m_corutine = source.StartCoroutine( EffectAnim( source ) );
        }

        public override void Stop()
        {
            // Only drops the handle; a running animation continues.
            m_corutine = null;
        }

        public IEnumerator EffectAnim( Text source )
        {
            // The start size shows for this frame; resizing begins on the next.
            source.fontSize = m_startSize;
            var endTime = Time.time + m_effectTime;
            var startTime = Time.time;
            yield return null;
            while ( true )
            {
                // Going from 20 to 40 over 1 s, 0.33 s in gives progress 0.33 and a lerp of 26.6.
                // The int cast truncates that to 26.
                var effectProgress = 1f - ( endTime - Time.time ) / ( endTime - startTime );
                if ( effectProgress < 0 || effectProgress > 1 )
                {
                    source.fontSize = m_endSize;
                    break;
                }
                source.fontSize = (int)Mathf.Lerp( (float)m_startSize, (float)m_endSize, effectProgress );
                yield return null;
            }
        }
    }
}
