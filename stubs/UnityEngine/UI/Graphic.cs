// Stand-in for UnityEngine.UI's Graphic and Image (Unity UI): colour, material and sprite holders; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        static Material s_DefaultMaterial;
        // Without its own material a graphic uses the one default UI material, as in Unity.
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : s_DefaultMaterial ?? (s_DefaultMaterial = new Material { name = "Default UI Material" }); }
            set { m_Material = value; }
        }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }
}
