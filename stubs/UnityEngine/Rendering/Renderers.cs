// Stand-in for UnityEngine's Renderer, SpriteRenderer, SpriteMask and UnityEngine.Rendering.SortingGroup
// (Unity engine): they keep what is set on them (sprite, colour, size, sorting, mask, material); nothing is drawn.
namespace UnityEngine
{
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        [SerializeField] Material m_Material;

        public Material material
        {
            get { return m_Material ?? (m_Material = new Material { name = "Default-Material" }); }
            set { m_Material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
        public Vector2 size = Vector2.one;
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite;
        public int backSortingOrder;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
