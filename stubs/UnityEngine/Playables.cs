// Stand-in for the Unity engine's timeline player (UnityEngine.Playables.PlayableDirector): it
// holds its play state; nothing is played.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        bool m_playing;
        public void Play() { m_playing = true; }
        public void Stop() { m_playing = false; }
    }
}
