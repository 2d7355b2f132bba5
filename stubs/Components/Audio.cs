// Stand-in for UnityEngine.AudioSource and AudioClip. Nothing is heard: an AudioSource only tracks
// whether it is playing. Play() starts it (if the source is enabled and its GameObject active) and
// isPlaying stays true until Stop(), unless the clip has a length > 0 and loop is off: then it stops
// once that many seconds (unscaled time x |pitch|) have passed. Host: new AudioClip(name, lengthSeconds).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        readonly float lengthSeconds;

        /// <summary>Host: a clip; length 0 means unknown (a source playing it plays until stopped).</summary>
        public AudioClip(string name, float lengthSeconds = 0f)
        {
            this.name = name;
            this.lengthSeconds = lengthSeconds;
        }

        internal float length => lengthSeconds;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        /// <summary>Host: a looping source never stops by itself.</summary>
        public bool loop;

        bool playing;
        float playedSeconds;

        /// <summary>False once the source is disabled or its GameObject inactive (that stops it).</summary>
        public bool isPlaying
        {
            get
            {
                if (playing && !(enabled && gameObject.activeInHierarchy)) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            playing = true;
            playedSeconds = 0f;
        }

        public void Stop() { playing = false; }

        internal override void EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            if (!playing || loop || clip == null || clip.length <= 0f) return;
            playedSeconds += unscaledDeltaTime * Math.Abs(pitch);
            if (playedSeconds >= clip.length) playing = false;
        }
    }
}
