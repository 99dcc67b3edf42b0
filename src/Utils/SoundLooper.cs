/*
 * Plays random clips from m_randomClips on an AudioSource in two kinds of loop. OnEnable starts a
 * fixed-interval loop when m_loop is set, and StartLoop starts a loop timed to each clip's length.
 * PlayOnce plays a single random clip, held back by minDelay against the last time it played.
 * m_looping keeps StartLoop from starting a second loop and StopLoop from acting when none runs.
 * StopLoop and Stop stop all coroutines, so either one also ends the OnEnable loop. The source is
 * taken from this object in Start, and again in PlayOnce and StartLoop if it is still null.
 */
using System.Collections;
using UnityEngine;

namespace Utils
{
    public class SoundLooper: MonoBehaviour
    {
        public float m_loopTime;
        public AudioClip[] m_randomClips;
        public bool m_loop = true;
        public bool m_forceStop;
        public AudioSource m_source;

        /// <summary>
        /// Set by StartLoop and cleared by StopLoop and Stop; the fixed-interval loop started in
        /// OnEnable never sets it.
        /// </summary>
        private bool m_looping;
        /// <summary>
        /// Time of the last PlayOnce that actually played; it starts at 0.
        /// </summary>
        private float m_oldPlayOnceTime;

        
        public AudioSource Audio
        {
            get
            {
                return m_source;
            }
        }

        /// <summary>
        /// Stops every coroutine, including one started by OnEnable, and ends the loop, so
        /// StartLoop starts it again.
        /// </summary>
        public void Stop()
        {
            StopAllCoroutines();
            m_looping = false;
            if ( m_source != null )
            {
                m_source.loop = false;
                if ( m_forceStop )
                {
                    m_source.Stop();
                }
            }
        }

        /// <summary>
        /// With restartIfPlay false, nothing happens while the source is playing. The delay test is
        /// strict: with the default minDelay of 0, a second call in the same frame sees 0 elapsed
        /// and plays nothing. With the last play at 5.0 and minDelay 0.5, a call at 5.3 sees 0.3
        /// and is skipped.
        /// </summary>
        public void PlayOnce( bool restartIfPlay = true, float minDelay = 0 )
        {
            if ( m_source == null )
            {
                m_source = GetComponent<AudioSource>();
            }
            if ( m_source.isPlaying && !restartIfPlay )
            {
                return;
            }

            if ( Time.time - m_oldPlayOnceTime > minDelay )
            {
                // The integer Random.Range excludes its upper bound, so the index runs from 0 to
                // Length-1.
                var randomClip = m_randomClips[ Random.Range( 0, m_randomClips.Length ) ];
                m_source.clip = randomClip;
                m_source.Play();

                m_oldPlayOnceTime = Time.time;
            }
        }

        public void StartLoop()
        {
            if ( m_looping )
            {
                return;
            }

            m_looping = true;
            if ( m_source == null )
            {
                m_source = GetComponent<AudioSource>();
            }

            // The first clip plays at once; the coroutine then waits out its length before the
            // next.
            var randomClip = m_randomClips[ Random.Range( 0, m_randomClips.Length ) ];
            m_source.clip = randomClip;
            m_source.Play();

            StartCoroutine( LoopStepWithLength() );
        }

        public void StopLoop()
        {
            if ( !m_looping )
            {
                return;
            }

            StopAllCoroutines();
            m_looping = false;
        }

        private void Start()
        {
            // Replaces any source set in the inspector with this object's own AudioSource.
            // OnEnable runs before Start, but LoopStep waits m_loopTime before it touches the
            // source.
            m_source = GetComponent<AudioSource>();
        }

        private void OnEnable()
        {
            if ( !m_loop )
            {
                return;
            }

            // Each enable starts another loop. It plays nothing until the first wait ends.
            StartCoroutine( LoopStep() );
        }

        private IEnumerator LoopStepWithLength()
        {
            while ( true )
            {
                // Clip length divided by pitch is the real play time: a 3-second clip at pitch 1.5
                // waits 2 seconds.
                yield return new WaitForSeconds( m_source.clip.length / m_source.pitch );

                // With no clips, the current clip is replayed.
                if ( m_randomClips != null && m_randomClips.Length > 0 )
                {
                    var randomClip = m_randomClips[ Random.Range( 0, m_randomClips.Length ) ];
                    m_source.clip = randomClip;
                }

                m_source.Play();
            }
        }

        private IEnumerator LoopStep()
        {
            while ( true )
            {
                // The interval ignores clip length, so a clip longer than m_loopTime is cut off by
                // the next Play.
                yield return new WaitForSeconds( m_loopTime );

                if ( m_randomClips != null && m_randomClips.Length > 0 )
                {
                    var randomClip = m_randomClips[ Random.Range( 0, m_randomClips.Length ) ];
                    m_source.clip = randomClip;
                }

                m_source.Play();
            }
        }
    }
}
