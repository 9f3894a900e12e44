/*
 * Finds flashlight upgrade records by flashlight key and level. All records are loaded from game
 * data on first use and kept in a static list.
 */
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

public static class FlashlightUtils 
{
    static List<GDEFlashlightUpgradesData> m_flashlightUpgrades;

    static List<GDEFlashlightUpgradesData> flashlightUpgrades
    {
        get
        {
            if (m_flashlightUpgrades == null)
            {
                m_flashlightUpgrades = GDEDataManager.GetAllItems<GDEFlashlightUpgradesData>();
            }
            return m_flashlightUpgrades;
        }
    }

    public static GDEFlashlightUpgradesData getFlashlightUpgrade(string p_key, int p_level)
    {
        // A key "abc" at level 3 gives "abc_Level_3"; Find returns the type's default when no
        // record matches.
        string upgradeKey = string.Format("{0}_Level_{1}", p_key, p_level);
        return flashlightUpgrades.Find(x => x.Key == upgradeKey);
    } 
}
