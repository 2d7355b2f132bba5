// Stand-ins for UnityEngine.Texture, Texture2D, RenderTexture and Sprite: sizes and references only, no pixels.
// Host: new Texture2D(width, height), new RenderTexture(width, height, depth), Sprite.Create(...).
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        Sprite() { }

        /// <summary>A sprite showing the rect part of texture (only the texture is kept).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture != null ? texture.name : "" };
    }
}
