/*
 * Provides helpers over level progression records, which are loaded from game data once and
 * cached. getLevelProgressData maps a player level to its "Level<n>" record and clamps any level
 * above 40 to 41. getFlashlightUnlockLevel scans every record for one whose flashlight reward
 * matches the key and returns that record's level number. The six boss flashlights instead get
 * 100, and any other key with no match gets 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PlayerUtils 
{
    static List<GameDataEditor.GDELevelProgressionData> m_levelProgressData;

    public static List<GameDataEditor.GDELevelProgressionData> levelProgress
    {
        get
        {
            if (m_levelProgressData == null)
            {
                m_levelProgressData = GameDataEditor.GDEDataManager.GetAllItems<GameDataEditor.GDELevelProgressionData>();
            }
            return m_levelProgressData;
        }
    }
    
    public static GameDataEditor.GDELevelProgressionData getLevelProgressData(int p_level)
    {
        // Level 45 becomes 41 and looks up "Level41"; level 40 and below are used unchanged.
        if (p_level > 40)
        {
            p_level = 41;
        }
        string levelProgressKey = string.Format("Level{0}", p_level);
        return PlayerUtils.levelProgress.Find(x => x.Key == levelProgressKey);
    }

    public static int getFlashlightUnlockLevel(string p_flashlightkey)
    {
        int unlockLevel = 0;
        // The loop never breaks early, so the last record that sets the value wins.
        for (int i = 0; i < PlayerUtils.levelProgress.Count; i++)
        {
            if (PlayerUtils.levelProgress[i].flashlightReward == p_flashlightkey)
            {
                // Strips "Level" from the key and parses the rest: "Level12" gives 12. int.Parse
                // throws if the remainder is not an integer.
                unlockLevel = int.Parse(PlayerUtils.levelProgress[i].Key.Replace("Level", string.Empty));
            }
            else if (p_flashlightkey.Equals(GameDataEditor.GDEItemKeys.Flashlight_KingsBeacon)
                     || p_flashlightkey.Equals(GameDataEditor.GDEItemKeys.Flashlight_HotHeadsChamberstick)
                     || p_flashlightkey.Equals(GameDataEditor.GDEItemKeys.Flashlight_NecroScythe)
                     || p_flashlightkey.Equals(GameDataEditor.GDEItemKeys.Flashlight_WormLight)
                     || p_flashlightkey.Equals(GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade)
                     || p_flashlightkey.Equals(GameDataEditor.GDEItemKeys.Flashlight_PhantomsLantern))
            {
                // Set on any record whose reward is not this key, so a boss flashlight ends at 100
                // unless the last such record names it as a reward.
                unlockLevel = 100;
            }
        }
        return unlockLevel;
    } 
}
