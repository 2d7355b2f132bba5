// Stand-ins for UnityEngine.UI CanvasScaler and GridLayoutGroup: inspector values only, no layout.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>The resolution the UI was laid out for (host sets it; 800x600 by default).</summary>
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }

    public class GridLayoutGroup : UIBehaviour
    {
        /// <summary>Size of each cell (host sets it; 100x100 by default).</summary>
        public Vector2 cellSize = new Vector2(100f, 100f);
    }
}
