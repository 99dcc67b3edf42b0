// Stand-in for the Unity engine: ParticleSystem holds its settings (Unity's defaults: 5 s
// duration, start speed 5, no bursts) and play state; nothing is simulated or drawn, so no
// particle is ever alive. Its modules, as in Unity, are handles onto the system's own values.
namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
    public enum ParticleSystemStopBehavior { StopEmitting = 1 }

    public class ParticleSystem : Component
    {
        bool m_playing;
        float m_startSpeed = 5f;
        float m_startLifetimeMultiplier = 1f;
        float m_duration = 5f;
        Burst[] m_bursts = new Burst[0];
        bool m_velocityEnabled;
        MinMaxCurve m_velocityX, m_velocityY, m_velocityZ;
        ParticleSystemSimulationSpace m_velocitySpace;

        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        /// <summary>
        /// isPlaying stays true until Stop is called, while in Unity a non-looping system stops
        /// playing on its own once its duration and particles run out.
        /// </summary>
        public bool isPlaying { get { return m_playing; } }
        public void Play() { m_playing = true; }
        /// <summary>
        /// The withChildren flags here and in Stop are ignored: child systems are not played or
        /// stopped with this one, as Unity does when the flag is true.
        /// </summary>
        public void Play(bool withChildren) { m_playing = true; }
        public void Stop() { m_playing = false; }
        public void Stop(bool withChildren) { m_playing = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { m_playing = false; }
        public void Emit(int count) { }
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct Burst
        {
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }

        public struct Particle
        {
            public float remainingLifetime { get; set; }
            public Color32 color { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public MinMaxCurve startSpeed { get { return m_ps.m_startSpeed; } }
            public float startLifetimeMultiplier { get { return m_ps.m_startLifetimeMultiplier; } set { m_ps.m_startLifetimeMultiplier = value; } }
            public float duration { get { return m_ps.m_duration; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public int burstCount { get { return m_ps.m_bursts.Length; } }
            public int GetBursts(Burst[] bursts)
            {
                int n = System.Math.Min(bursts.Length, m_ps.m_bursts.Length);
                System.Array.Copy(m_ps.m_bursts, bursts, n);
                return n;
            }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_velocityEnabled; } set { m_ps.m_velocityEnabled = value; } }
            public MinMaxCurve x { get { return m_ps.m_velocityX; } set { m_ps.m_velocityX = value; } }
            public MinMaxCurve y { get { return m_ps.m_velocityY; } set { m_ps.m_velocityY = value; } }
            public MinMaxCurve z { get { return m_ps.m_velocityZ; } set { m_ps.m_velocityZ = value; } }
            public ParticleSystemSimulationSpace space { get { return m_ps.m_velocitySpace; } set { m_ps.m_velocitySpace = value; } }
        }
    }
}
