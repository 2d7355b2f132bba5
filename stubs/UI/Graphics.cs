// Stand-ins for UnityEngine.UI Graphic, Text, Image and RawImage. Nothing is drawn; the values
// the scripts set are kept for the host to read. color defaults to white; enabled is Behaviour's.
// rectTransform is the object's transform as a RectTransform (null if the object has a plain Transform).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => transform as RectTransform;
    }

    /// <summary>Not sealed: UITouchableArea derives from it and chains to Awake.</summary>
    public class Text : Graphic
    {
        /// <summary>The string as set, rich-text tags included.</summary>
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        float fill = 1f;

        /// <summary>0..1 (clamped); 1 by default.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}
