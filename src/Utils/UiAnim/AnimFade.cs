/*
 * Fades the CanvasGroup's alpha from 0 to 1 over m_animTime seconds, or from 1 to 0 when m_reverse
 * is set, then invokes m_onEnd. With m_pinpong, each finished fade flips the direction and starts
 * again, so the fade cycles until the component is disabled. m_inAnim marks a fade in progress, so
 * OnDisable can fire m_onEnd for a fade it cuts short.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace Utils.UiAnim
{
    [RequireComponent( typeof( CanvasGroup ) )]
    public class AnimFade: MonoBehaviour
    {
        /// <summary>
        /// Checked in OnEnable, so the fade plays on every enable, not only the first.
        /// </summary>
        public bool m_playOnAwake = false;
        public float m_animTime = 1.0f;
        public bool m_reverse = false;
        public bool m_pinpong = false;
        public UnityEvent m_onEnd;

        /// <summary>
        /// Fetched lazily in Animate and OnDisable; the CanvasGroup property returns null until one
        /// of them has run.
        /// </summary>
        CanvasGroup m_group;
        bool m_inAnim;

        public CanvasGroup CanvasGroup
        {
            get
            {
                return m_group;
            }
        }

        void OnEnable()
        {
            // Clears any earlier fade before the optional restart.
            StopAllCoroutines();
            if ( m_playOnAwake )
            {
                Play();
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
            if ( m_group == null )
            {
                m_group = GetComponent<CanvasGroup>();
            }
            // Snaps to the end value of the current direction, so a fade disabled midway lands
            // where it would have finished.
            if ( m_reverse )
            {
                m_group.alpha = 0;
            }
            else
            {
                m_group.alpha = 1;
            }
            if ( m_inAnim )
            {
                if ( m_onEnd != null )
                {
                    m_onEnd.Invoke();
                }
                m_inAnim = false;
            }
        }

        public void Play()
        {
            // Does not stop a running fade; two calls run two coroutines that both write alpha
            // each frame.
            StartCoroutine( Animate() );
        }

        IEnumerator Animate()
        {
            m_inAnim = true;
            if ( m_group == null )
            {
                m_group = GetComponent<CanvasGroup>();
            }
            if ( m_reverse )
            {
                m_group.alpha = 1;
            }
            else
            {
                m_group.alpha = 0;
            }
            var startTime = Time.time;
            while ( true )
            {
                // Waiting one frame first means the starting alpha is shown for a frame.
                yield return null;
                if ( m_reverse )
                {
                    // With m_animTime 2, half a second in gives 0.75 in reverse and 0.25 forward;
                    // the last frame can overshoot before the snap below.
                    m_group.alpha = 1 - ( Time.time - startTime ) / m_animTime;
                }
                else
                {
                    m_group.alpha = ( Time.time - startTime ) / m_animTime;
                }
                if ( Time.time - startTime > m_animTime )
                    break;
            }
            if ( m_reverse )
            {
                m_group.alpha = 0;
            }
            else
            {
                m_group.alpha = 1;
            }
            if ( m_onEnd != null )
            {
                m_onEnd.Invoke();
            }
            m_inAnim = false;
            // Flips the direction and starts a new coroutine from inside this one, which then
            // ends; m_onEnd fires at every turn.
            if ( m_pinpong )
            {
                m_reverse = !m_reverse;
                Play();
            }
        }
    }
}
