// Stand-ins for UnityEngine.Renderer, MeshRenderer, TrailRenderer, SpriteRenderer, ParticleSystemRenderer.
// Nothing is drawn. A renderer has material slots: host sets sharedMaterial (the asset in slot 0).
// materials (and material, slot 0) replace each slot's asset by this renderer's own copy the first
// time they are read and then keep returning those copies (the same array), so Set* on them changes
// only this renderer. Setting sharedMaterial puts the given material in slot 0 as is.
// enabled hides the renderer (host-readable) and does not affect messages.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Which renderer made a material instance / owns a slot array. Kept outside the fields, so that
        // a copy made by Instantiate makes its own instances instead of sharing the original's.
        static readonly ConditionalWeakTable<Material, Renderer> instanceOwner = new ConditionalWeakTable<Material, Renderer>();
        static readonly ConditionalWeakTable<Material[], Renderer> arrayOwner = new ConditionalWeakTable<Material[], Renderer>();

        Material[] slots = new Material[0];

        public bool enabled = true;

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set
            {
                OwnSlots();
                if (slots.Length == 0) slots = new Material[1];
                slots[0] = value;
            }
        }

        /// <summary>This renderer's own material instances, one per slot (the array is kept).</summary>
        public Material[] materials
        {
            get
            {
                OwnSlots();
                for (int i = 0; i < slots.Length; i++)
                {
                    Material m = slots[i];
                    if (m == null || (instanceOwner.TryGetValue(m, out Renderer r) && ReferenceEquals(r, this))) continue;
                    Material copy = new Material(m) { name = m.name + " (Instance)" };
                    instanceOwner.Add(copy, this);
                    slots[i] = copy;
                }
                // This returns the kept slot array, so writing to it changes the slots. Unity
                // returns a new array on each read, which must be assigned back.
                return slots;
            }
        }

        /// <summary>This renderer's own instance of slot 0 (a plain material is made if there is no slot).</summary>
        public Material material
        {
            get
            {
                if (slots.Length == 0) sharedMaterial = new Material("Default-Material");
                return materials[0];
            }
        }

        void OwnSlots()
        {
            if (arrayOwner.TryGetValue(slots, out Renderer r) && ReferenceEquals(r, this)) return;
            slots = (Material[])slots.Clone();
            arrayOwner.Add(slots, this);
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }
}
