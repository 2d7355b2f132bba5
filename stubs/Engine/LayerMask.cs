// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask (bit n = layer n) plus the layer-name table.
// Names: 0 Default, 5 UI, 20 UIRender, 23 Planes, 24 PlayerShot, 25 Ignore25, 26 EnemyShot, 27 Terrain,
// 30 Clouds.
namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default"; s_Names[5] = "UI"; s_Names[20] = "UIRender"; s_Names[23] = "Planes";
            s_Names[24] = "PlayerShot"; s_Names[25] = "Ignore25"; s_Names[26] = "EnemyShot"; s_Names[27] = "Terrain";
            s_Names[30] = "Clouds";
        }

        /// <summary>The layer's name, or "" if it has none.</summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        /// <summary>The layer with this name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null) return 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
