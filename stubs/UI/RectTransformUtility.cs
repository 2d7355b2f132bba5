// Stand-in for UnityEngine.RectTransformUtility, for a Screen Space Overlay canvas: the rect's
// transform.position is its pivot in screen pixels (the centre with the default pivot) and the rect
// (RectTransform.rect, relative to the pivot) is scaled by lossyScale. Rotation is ignored; edges count as inside.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            Vector3 p = rect.position, s = rect.lossyScale;
            Rect r = rect.rect;
            float x0 = p.x + r.x * s.x, x1 = p.x + (r.x + r.width) * s.x;
            float y0 = p.y + r.y * s.y, y1 = p.y + (r.y + r.height) * s.y;
            return screenPoint.x >= System.Math.Min(x0, x1) && screenPoint.x <= System.Math.Max(x0, x1)
                && screenPoint.y >= System.Math.Min(y0, y1) && screenPoint.y <= System.Math.Max(y0, y1);
        }
    }
}
