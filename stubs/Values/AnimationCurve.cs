// Stand-in for UnityEngine.AnimationCurve: a piecewise-linear curve, clamped outside its keys.
// new AnimationCurve() is the linear 0..1 curve (Evaluate(t) = clamp01(t)), what a fresh
// component's curve field holds. Host: AnimationCurve.Linear(t0, v0, t1, v1) for another line.
namespace UnityEngine
{
    public class AnimationCurve
    {
        readonly float[] times;
        readonly float[] values;

        public AnimationCurve() : this(new[] { 0f, 1f }, new[] { 0f, 1f }) { }

        AnimationCurve(float[] times, float[] values) { this.times = times; this.values = values; }

        /// <summary>Host: the straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd });

        public float Evaluate(float time)
        {
            int n = times.Length;
            if (time <= times[0]) return values[0];
            if (time >= times[n - 1]) return values[n - 1];
            for (int i = 1; i < n; i++)
            {
                if (time <= times[i])
                {
                    float span = times[i] - times[i - 1];
                    float t = span > 0f ? (time - times[i - 1]) / span : 1f;
                    return values[i - 1] + (values[i] - values[i - 1]) * t;
                }
            }
            return values[n - 1];
        }
    }
}
