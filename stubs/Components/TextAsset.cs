// Stand-in for UnityEngine.TextAsset: a text or binary file's contents.
// Host: new TextAsset(string text) (stored as UTF-8) or new TextAsset(byte[] bytes).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset(string text) { data = new UTF8Encoding(false).GetBytes(text ?? ""); }

        public TextAsset(byte[] bytes) { data = (byte[])(bytes ?? new byte[0]).Clone(); }

        /// <summary>A copy of the contents.</summary>
        public byte[] bytes => (byte[])data.Clone();

        /// <summary>The contents decoded as UTF-8 (a leading byte-order mark is dropped).</summary>
        internal string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');

        public override string ToString() => text;
    }
}
