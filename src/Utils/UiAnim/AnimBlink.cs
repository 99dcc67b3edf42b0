/*
 * Slides m_blink to the right at m_speed units per second, starting from the position recorded in
 * Awake. Once it has moved more than m_dist, it snaps back and waits m_delay before the next pass,
 * without end. Enabling resets the position and starts the loop when m_playOnStart is set;
 * disabling returns it to the start.
 */
using UnityEngine;
using System.Collections;

namespace Utils.UiAnim
{
    public class AnimBlink: MonoBehaviour
    {
        public float m_delay;
        public float m_speed;
        public Transform m_blink;
        public float m_dist;
        public bool m_playOnStart = false;

        Vector3 m_startPos;

        void Awake()
        {
            m_startPos = m_blink.transform.position;
        }

        void OnDisable()
        {
            m_blink.position = m_startPos;
        }

        void OnEnable()
        {
            m_blink.position = m_startPos;
            if ( m_playOnStart )
            {
                Play();
            }
        }

        void Play()
        {
            // Clears any running pass, so calling Play again does not stack two loops moving the
            // same transform.
            StopAllCoroutines();
            StartCoroutine( LoopAnimBlink() );
        }

        IEnumerator LoopAnimBlink()
        {
            m_blink.position = m_startPos;
            while ( true )
            {
                yield return new WaitForSeconds( m_delay );
                while ( true )
                {
                    yield return null;
                    m_blink.position += new Vector3( Time.deltaTime * m_speed, 0 );
                    
                    // With m_speed 200 and m_dist 100, a pass takes just over half a second before
                    // the reset.
                    if ( m_blink.position.x - m_startPos.x > m_dist )
                    {
                        m_blink.position = m_startPos;
                        break;
                    }
                }
            }
        }

    }
}
