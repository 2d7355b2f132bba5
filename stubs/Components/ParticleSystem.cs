// Stand-in for UnityEngine.ParticleSystem. Nothing is drawn: a system only knows whether it is
// playing and for how long. While playing (and its GameObject active) particleCount is
// PlayingParticleCount (10); after Stop(), or once its GameObject is inactive, it is 0.
// Play()/Stop() act on the child systems too, Play(false)/Stop(false) on this one only.
// The clock (time) advances with scaled time in EngineTick, and by t in Simulate(t, ...);
// Simulate does not start a stopped system unless restart is true.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        /// <summary>particleCount reported while a system plays.</summary>
        const int PlayingParticleCount = 10;

        bool playing;

        /// <summary>Seconds played since the last Play (or Simulate restart).</summary>
        public float time { get; private set; }

        public bool isPlaying
        {
            get
            {
                if (playing && !gameObject.activeInHierarchy) playing = false;
                return playing;
            }
        }

        public int particleCount => isPlaying ? PlayingParticleCount : 0;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (!ps.playing) ps.time = 0f;
                ps.playing = true;
            }
        }

        public void Stop() => Stop(true);

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren)) ps.playing = false;
        }

        /// <summary>Advances a playing system's clock by t seconds. restart starts it from 0 (playing).</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (restart) { ps.time = 0f; ps.playing = true; }
                if (ps.playing) ps.time += t;
            }
        }

        ParticleSystem[] Targets(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        internal override void EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (playing) time += deltaTime;
        }
    }
}
