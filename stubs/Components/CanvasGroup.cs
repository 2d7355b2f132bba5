// Stand-in for UnityEngine.CanvasGroup: a group alpha (default 1), clamped to 0..1.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float a = 1f;

        public float alpha
        {
            get => a;
            set => a = Mathf.Clamp01(value);
        }
    }
}
