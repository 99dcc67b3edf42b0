/*
 * Plays one random clip from m_clips on the label's AudioSource, adding a source on first use.
 * Volume and pitch are drawn fresh from their ranges on each play.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utils.UiAnim
{
    [CreateAssetMenu( menuName = "Text Effects/Sound effect" )]
    public class TextSoundEffect: TextChangeEffect
    {
        public AudioClip[] m_clips;

        public RangedFloat m_volume;
        [MinMaxRange( 0, 2 )]
        public RangedFloat m_pitch;

        public override void Play( Text source )
        {
            // With no clips nothing plays. Unlike the other effects, there is no check that the
            // label is active.
            if ( m_clips.Length == 0 )
            {
                return;
            }
            var audioSource = source.GetComponent<AudioSource>();
            if ( audioSource == null )
            {
                audioSource = source.gameObject.AddComponent<AudioSource>();
            }
            // The integer Random.Range excludes its upper bound, so every clip can be picked.
            audioSource.clip = m_clips[ Random.Range( 0, m_clips.Length ) ];
            audioSource.volume = m_volume.GetRandom();
            audioSource.pitch = m_pitch.GetRandom();
            audioSource.Play();
        }

        public override void Stop()
        {
        }
    }
}
