/*
 * Keeps a row of FlashlightTab children built from a prefab and tracks which one is selected. init
 * clears the row and creates the list, so it must run before createTab or refreshTabs. Tab indices
 * follow the order of createTab calls.
 */
using UnityEngine;

using System.Collections.Generic;
using TMPro;

public class FlashlightPageTabs : MonoBehaviour {

    public RectTransform m_tabPrefab;

    private List<FlashlightTab> m_tabs;

    /// <summary>
    /// -1 means no tab is selected.
    /// </summary>
    private int m_selectedTab = -1;

    public void init() {

        // Destroy is deferred to the end of the frame, so existing children still count until
        // then.
        for(int i = transform.childCount - 1; i > -1; i--) {
            Destroy(transform.GetChild(i).gameObject);
        }

        m_tabs = new List<FlashlightTab>();
    }

    public void refreshTabs() {

        for(int i = 0; i < m_tabs.Count; i++) {

            m_tabs[i].refreshView();
        }
    }

    public void createTab(string p_flashlightId) {
        RectTransform createdTab = Instantiate(m_tabPrefab);
        // false keeps the prefab's local layout instead of its world position.
        createdTab.SetParent(transform, false);

        FlashlightTab createdFlashlightTab = createdTab.GetComponent<FlashlightTab>();
        createdFlashlightTab.setFlashlightId(p_flashlightId);

        m_tabs.Add(createdFlashlightTab);
    }

    /// <summary>
    /// Deselects the previous index, then selects the new one; an out-of-range index such as -1
    /// just clears the selection.
    /// </summary>
    public void selectTab(int p_selectedTab) {
        if(m_selectedTab >= 0 && m_selectedTab < m_tabs.Count) {
            FlashlightTab previousTab = m_tabs[m_selectedTab];
            previousTab.OnDeselect();
        }

        m_selectedTab = p_selectedTab;

        if(m_selectedTab >= 0 && m_selectedTab < m_tabs.Count) {
            FlashlightTab selectedTab = m_tabs[m_selectedTab];
            selectedTab.OnSelected();
        }
    }
}
