/*
 * Save record for one flashlight: lock and purchase flags, level, available upgrade count and
 * attached charm ids. setId counts upgrades from the flashlight tables and removes duplicate charm
 * ids. initialize unlocks a locked flashlight once the player's level reaches the level that
 * rewards it. Price and secret status come from the table's rarity.
 */
using GameDataEditor;
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class FlashlightState
{
    public string id;
    public bool locked;
    public bool purchased;
    public int level;
    public int upgrades;
    public bool isNew;

    public List<string> charms;

    public FlashlightState()
    {
        id = string.Empty;
        locked = true;
        purchased = false;
        level = 1;
        charms = new List<string>();
    }

    public void initialize ()
    {
        // Already unlocked flashlights are left alone; initialize never locks one.
        if (!locked)
        {
            return;
        }

        GDEFlashlightData data = new GDEFlashlightData(id);
        GDELevelProgressionData levelData = PlayerUtils.levelProgress.Find(x => x.flashlightReward == data.Key);
        if (levelData == null)
        {
            // A flashlight that no level rewards stays locked here.
            return;
        }

        string levelStr = levelData.Key.Replace("Level", string.Empty);
        int levelId;
        // The number after "Level" is parsed ("Level7" gives 7); a non-numeric key leaves the
        // flashlight locked instead of throwing.
        bool parseSuccess = int.TryParse(levelStr, out levelId);
        if (parseSuccess)
        {
            ApplicationController appController = Singleton<ApplicationController>.Instance;
            DataController dataController = appController.GetController<DataController>();
            PlayerData playerData = dataController.playerData;
            if (playerData.levelData.level >= levelId)
            {
                locked = false;
            }
        }
    }

    public void setId(string p_id)
    {
        id = p_id;
        upgrades = 0;
        int level = 1;
        // Counts upgrade entries beyond level 1 and stops at the first missing level: entries for
        // levels 1 to 4 give 3. This local level is separate from the field.
        GDEFlashlightUpgradesData upgrade = FlashlightUtils.getFlashlightUpgrade(id, level);

        while (upgrade != null)
        {
            level++;
            upgrade = FlashlightUtils.getFlashlightUpgrade(id, level);
            if (upgrade != null)
            {
                upgrades++;
            }
        }
        if (charms != null && charms.Count > 0)
        {
            // Keeps the first occurrence of each charm id, in order.
            charms = charms.Distinct().ToList();
        }
    }

    public int getUpgradePrice()
    {
        int price = 0;
        GDEFlashlightData data = new GDEFlashlightData(id);
        // Price scales with the current level: a RARE flashlight at level 3 costs 2250. Any other
        // rarity gives 0.
        switch (data.rarity)
        {
            case "COMMON":
                price = 500 * level;
                break;
            case "RARE":
                price = 750 * level;
                break;
            case "EPIC":
                price = 1000 * level;
                break;
            case "SECRET":
                price = 5000 * level;
                break;
        }

        return price;
    }

    public bool IsSecretFlashlight()
    {
        GDEFlashlightData data = new GDEFlashlightData(id);
        return data.rarity.Equals("SECRET");
    }
}
