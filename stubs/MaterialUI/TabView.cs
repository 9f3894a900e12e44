// Stand-in for MaterialUI's tab view (MaterialUI, a Material Design UI kit for Unity): TabView and TabPage as
// FlashlightScreen and UIParallaxGroup use them. The pages are the TabPage components under pagesContainer;
// SetPage selects one (kept in currentPage). Nothing is animated or drawn.
using UnityEngine;

namespace MaterialUI
{
    public class TabPage : MonoBehaviour { }

    public class TabView : MonoBehaviour
    {
        public RectTransform pagesContainer;

        TabPage[] m_pages = new TabPage[0];
        int m_currentPage;

        public TabPage[] pages { get { return m_pages; } set { m_pages = value ?? new TabPage[0]; } }
        public int currentPage { get { return m_currentPage; } }

        public void InitializeTabs()
        {
            m_pages = pagesContainer != null ? pagesContainer.GetComponentsInChildren<TabPage>(true) : new TabPage[0];
            SetPage(m_currentPage, false);
        }

        // The project's call after it has replaced the pages: collect them again and select the first one.
        public void resetTabs()
        {
            m_currentPage = 0;
            InitializeTabs();
        }

        public void SetPage(int index, bool animate)
        {
            m_currentPage = m_pages.Length == 0 ? 0 : Mathf.Clamp(index, 0, m_pages.Length - 1);
        }
    }
}
