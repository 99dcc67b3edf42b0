/*
 * Plays one clip picked at random from m_clips, with volume and pitch taken from
 * m_volume.GetRandom and m_pitch.GetRandom. It does nothing if there are no clips.
 */
using UnityEngine;

namespace Utils.Audio
{
    [CreateAssetMenu(menuName = "Audio Events/Simple")]
    public class SimpleAudioEvent : AudioEvent
    {
        public AudioClip[] m_clips;
        public RangedFloat m_volume;
        [MinMaxRange(0f, 2f)]
        public RangedFloat m_pitch;

        public override void Play(AudioSource source)
        {
            if (m_clips.Length == 0)
                return;

            // Random.Range with int arguments excludes the upper bound, so the index always stays
            // inside the array.
            source.clip = m_clips[Random.Range(0, m_clips.Length)];
            source.volume = m_volume.GetRandom();
            source.pitch = m_pitch.GetRandom();
            source.Play();
        }
    }
}
