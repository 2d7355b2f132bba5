// Stand-in for UnityEngine.Animator (+ AnimatorStateInfo, AnimatorUpdateMode, RuntimeAnimatorController).
// No clips are played: an Animator only keeps, per layer, the name of the state it was last told to play
// and that state's clock. Every state lasts 1 second, so normalizedTime = seconds played x speed: it grows
// from 0 and reaches 1 after 1/speed seconds (states never loop). The clock advances in EngineTick by scaled
// time (Normal) or unscaled time (UnscaledTime), while the Animator is enabled and its GameObject active.
// Play(state) / Play(state, layer) keep the clock if that state is already playing on that layer, else
// start it at 0; Play(state, layer, normalizedTime) always (re)starts at normalizedTime. Layer -1 means 0.
// Stop() freezes the clock until the next Play. Host: GetPlayingState(layer), GetFloat(name).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
    }

    /// <summary>The controller asset; the scripts only null-check it. Host: new RuntimeAnimatorController().</summary>
    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        sealed class LayerState { public string name; public float time; public bool stopped; }
        sealed class State
        {
            public readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
            public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        }

        // Play state lives beside the component, not in its fields, so that a copy made by Instantiate
        // starts fresh instead of sharing it.
        static readonly ConditionalWeakTable<Animator, State> states = new ConditionalWeakTable<Animator, State>();
        Dictionary<int, LayerState> layers => states.GetValue(this, _ => new State()).layers;
        Dictionary<string, float> floats => states.GetValue(this, _ => new State()).floats;

        public float speed = 1f;
        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool isInitialized => true;

        public void Play(string stateName) => Begin(stateName, -1, null);
        public void Play(string stateName, int layer) => Begin(stateName, layer, null);
        public void Play(string stateName, int layer, float normalizedTime) => Begin(stateName, layer, normalizedTime);

        void Begin(string stateName, int layer, float? normalizedTime)
        {
            if (layer < 0) layer = 0;
            if (!layers.TryGetValue(layer, out LayerState s))
                layers[layer] = s = new LayerState();
            if (normalizedTime.HasValue || s.name != stateName)
                s.time = normalizedTime ?? 0f;
            s.name = stateName;
            s.stopped = false;
        }

        public void Stop()
        {
            foreach (LayerState s in layers.Values) s.stopped = true;
        }

        /// <summary>normalizedTime of the layer's state (0 if nothing was played on it).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            layers.TryGetValue(layerIndex < 0 ? 0 : layerIndex, out LayerState s);
            return new AnimatorStateInfo { normalizedTime = s == null ? 0f : s.time };
        }

        public void SetFloat(string name, float value) { floats[name] = value; }

        /// <summary>Host: last value given to SetFloat (0 if none).</summary>
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        /// <summary>Host: name of the state last played on the layer, or null.</summary>
        public string GetPlayingState(int layer) =>
            layers.TryGetValue(layer < 0 ? 0 : layer, out LayerState s) ? s.name : null;

        internal override void EngineTick(float deltaTime, float unscaledDeltaTime)
        {
            float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime) * speed;
            foreach (LayerState s in layers.Values)
                if (!s.stopped) s.time += dt;
        }
    }
}
