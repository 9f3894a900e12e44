/*
 * Tracks a drop chance for each boss flashlight and rolls whether the player gets one. initialize
 * adds an entry for each of six fixed flashlight ids only when the list lacks it. It can therefore
 * run on a restored list without creating duplicates. ObtainedFlashlight adds a bonus to the
 * entry's chance and compares the result with a random value. A miss increments the entry's
 * counter, which raises its next chance, and a success resets the counter to zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class PlayerBossFlashlightTable
{
    public List<BossFlashlightItem> bossFlashlights;
    
    #region Initialization

    public PlayerBossFlashlightTable()
    {
        bossFlashlights = new List<BossFlashlightItem>();
    }

    /// <summary>
    /// Can be called repeatedly; each check skips ids that are already present, so saved counters
    /// are kept.
    /// </summary>
    public void initialize()
    {
        if (!bossFlashlights.Any(x => x.id == GameDataEditor.GDEItemKeys.Flashlight_KingsBeacon))
        {
            bossFlashlights.Add(new BossFlashlightItem()
            {
                id = GameDataEditor.GDEItemKeys.Flashlight_KingsBeacon
            });
        }

        if (!bossFlashlights.Any(x => x.id == GameDataEditor.GDEItemKeys.Flashlight_HotHeadsChamberstick))
        {
            bossFlashlights.Add(new BossFlashlightItem()
            {
                id = GameDataEditor.GDEItemKeys.Flashlight_HotHeadsChamberstick
            });
        }

        if (!bossFlashlights.Any(x => x.id == GameDataEditor.GDEItemKeys.Flashlight_NecroScythe))
        {
            bossFlashlights.Add(new BossFlashlightItem()
            {
                id = GameDataEditor.GDEItemKeys.Flashlight_NecroScythe
            });
        }

        if (!bossFlashlights.Any(x => x.id == GameDataEditor.GDEItemKeys.Flashlight_WormLight))
        {
            bossFlashlights.Add(new BossFlashlightItem()
            {
                id = GameDataEditor.GDEItemKeys.Flashlight_WormLight
            });
        }

        if (!bossFlashlights.Any(x => x.id == GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade))
        {
            bossFlashlights.Add(new BossFlashlightItem()
            {
                id = GameDataEditor.GDEItemKeys.Flashlight_JackOSlashBlade
            });
        }

        if (!bossFlashlights.Any(x => x.id == GameDataEditor.GDEItemKeys.Flashlight_PhantomsLantern))
        {
            bossFlashlights.Add(new BossFlashlightItem()
            {
                id = GameDataEditor.GDEItemKeys.Flashlight_PhantomsLantern
            });
        }
    }
    #endregion

    public bool ObtainedFlashlight(string id, float percentBonus)
    {
        Debug.LogFormat("boss flashlight id = {0}", id);
        // The id must match an entry added by initialize; otherwise there is no item to read.
        var item = bossFlashlights.Find(x => x.id == id);
        var obtainedPercentage = item.GetDropPercentage() + percentBonus;
        // Random.value lies between 0 and 1, so a combined chance of 1 or more always succeeds.
        var got = obtainedPercentage >= UnityEngine.Random.value;
        if (!got)
        {
            item.counter++;
        }
        else
        {
            item.counter = 0;
        }
        return got;
    }
}

[System.Serializable]
public class BossFlashlightItem
{
    public string id;
    public int counter;

    public virtual float GetDropPercentage()
    {
        // Starts at 0.05 and rises by 0.05 per miss: a counter of 3 gives 0.20, and a counter of
        // 19 gives 1.0.
        return 0.05f + 0.05f * counter;
    }
}
