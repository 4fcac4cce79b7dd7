// Stand-in for the Unity engine's renderers: placeholders that draw nothing and keep what is set on
// them (enabled, sorting, material, sprite, color); each starts with a blank default material. bounds is the sprite's size (else none) placed and
// scaled by the Transform, so code that lays objects out by their bounds gets sizes to work with.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material = new Material(Shader.Find("Sprites/Default")) { name = "Default-Material" };
        bool m_OwnMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>The material of this renderer alone: the shared one is copied the first time it is asked for,
        /// as Unity does; one that is set is the renderer's own.</summary>
        public Material material
        {
            get { if (m_Material != null && !m_OwnMaterial) { m_Material = new Material(m_Material); m_OwnMaterial = true; } return m_Material; }
            set { m_Material = value; m_OwnMaterial = true; }
        }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_OwnMaterial = false; } }

        /// <summary>Local size of what is drawn, before the Transform's scale.</summary>
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.position, size);
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        // Serialized as Unity's m_Sprite: a prefab line's SpriteRenderer gets its blank sprite from the loader.
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get; set; } = Color.white;
        internal override Vector3 LocalSize { get { return sprite != null ? sprite.bounds.size : Vector3.zero; } }
    }

    public class MeshRenderer : Renderer { }
}

namespace UnityEngine
{
}
