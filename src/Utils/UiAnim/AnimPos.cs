/*
 * Moves this RectTransform between its position at Awake and m_target's position over m_animTime
 * seconds, then invokes m_onEnd. It moves from the start to the target, or from the target back to
 * the start when m_reverse is set. As in AnimFade, m_inAnim lets OnDisable snap to the end of the
 * move and still fire m_onEnd when a move is cut short.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace Utils.UiAnim
{
    [RequireComponent( typeof( RectTransform ) )]
    public class AnimPos: MonoBehaviour
    {
        public bool m_playOnAwake = false;
        public float m_animTime = 1.0f;
        public bool m_reverse = false;
        public RectTransform m_target;
        public UnityEvent m_onEnd;

        RectTransform m_rect;
        bool m_inAnim;
        /// <summary>
        /// World-space position taken in Awake. m_target is read every frame, so the move follows a
        /// target that moves.
        /// </summary>
        Vector3 m_startPos;

        void Awake()
        {
            m_startPos = transform.position;
        }

        void OnEnable()
        {
            StopAllCoroutines();

            if ( m_playOnAwake )
            {
                Play();
            }
        }

        void OnDisable()
        {
            StopAllCoroutines();
            if ( m_inAnim )
            {
                // Jumps to the end point of the current direction: the target forward, the start
                // in reverse.
                ApplyPos( m_reverse );
                if ( m_onEnd != null )
                {
                    m_onEnd.Invoke();
                }
                m_inAnim = false;
            }
        }

        public void Play()
        {
            StartCoroutine( Animate() );
        }

        /// <summary>
        /// true places the rect at the recorded start and false at the target. Animate passes
        /// !m_reverse first and m_reverse last, so each move ends where the other begins.
        /// </summary>
        void ApplyPos( bool startPos )
        {
            if ( m_rect == null )
            {
                m_rect = GetComponent<RectTransform>();
            }
            if ( startPos )
            {
                m_rect.position = m_startPos;
            }
            else
            {
                m_rect.position = m_target.position;
            }
        }

        IEnumerator Animate()
        {
            m_inAnim = true;
            if ( m_rect == null )
            {
                m_rect = GetComponent<RectTransform>();
            }
            ApplyPos( !m_reverse );
            var startTime = Time.time;
            while ( true )
            {
                yield return null;
                if ( m_reverse )
                {
                    // Vector3.Lerp clamps t to 0..1, so an overshoot on the last frame stays at
                    // the end point. With m_animTime 1, a reverse move 0.25 s in sits 75% of the
                    // way from the start to the target.
                    m_rect.position = Vector3.Lerp( m_startPos, m_target.position, 1 - ( Time.time - startTime ) / m_animTime );
                }
                else
                {
                    m_rect.position = Vector3.Lerp( m_startPos, m_target.position, ( Time.time - startTime ) / m_animTime );
                }
                if ( Time.time - startTime > m_animTime )
                    break;
            }

            ApplyPos( m_reverse );
           
            if ( m_onEnd != null )
            {
                m_onEnd.Invoke();
            }
            m_inAnim = false;
        }
    }
}
