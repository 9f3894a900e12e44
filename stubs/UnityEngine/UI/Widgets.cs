// Stand-in for UnityEngine.UI's Slider, ScrollRect, GridLayoutGroup and LayoutRebuilder (Unity UI): holders of
// their values; a slider keeps its value between minValue and maxValue. Layout is not computed.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; this.value = m_Value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
        public float value { get { return m_Value; } set { m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : EventSystems.UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub; Unity recalculates the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
