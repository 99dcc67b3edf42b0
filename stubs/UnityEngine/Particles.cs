// Stand-in for the Unity engine: ParticleSystem holds its settings and play state; nothing is
// simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool m_playing;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get { return m_playing; } }
        public void Play() { m_playing = true; }
        public void Play(bool withChildren) { m_playing = true; }
        public void Stop() { m_playing = false; }
        public void Stop(bool withChildren) { m_playing = false; }
    }
}
