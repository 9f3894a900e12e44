/*
 * Save record for one charm: ownership and visibility flags, current level, and the number of
 * upgrades the charm tables offer. setId stores the id and the table's hidden default. initialize,
 * run afterwards, may unhide a level-unlocked charm once the player reaches that level, counts
 * upgrades, clamps the level and builds the formatted description; upgrade raises the level and
 * rebuilds it. Prices and unlock text come from the table's rarity and unlockCondition.
 */
using GameDataEditor;
using System;

[Serializable]
public class CharmState
{
    public string id;
    public int level;
    public int upgrades;
    public bool purchased;
    public bool hidden;
    public bool isNew;

    /// <summary>
    /// Result of CharmUtils.replacePropertiesWithValues for the current level; null until
    /// initialize or upgrade runs.
    /// </summary>
    private string formattedDescription;

    public CharmState()
    {
        level = 1;
        upgrades = 0;
        purchased = false;
        isNew = false;
    }

    public void initialize ()
    {
        GDECharmData data = new GDECharmData(id);

        if (data.unlockCondition.Equals("LEVEL"))
        {
            GDELevelProgressionData levelData = PlayerUtils.levelProgress.Find(x => x.charmReward == id);
            if (levelData != null)
            {
                // Level progression keys are read as "Level" plus a number, e.g. "Level12" gives
                // 12; int.Parse throws if the rest is not numeric. initialize only ever sets
                // hidden to false here, never back to true.
                int level = int.Parse(levelData.Key.Replace("Level", string.Empty)); 
                if (level <= Singleton<ApplicationController>.Instance.GetController<DataController>().playerData.levelData.level)
                {
                    hidden = false;
                }
            }
        }
        upgrades = 0;
        int currLevel = 1;
        // Upgrade data is probed from level 1 upward until a lookup returns null, and level 1
        // itself is not counted: with data for levels 1, 2 and 3, upgrades ends as 2.
        GDECharmUpgradesData upgrade = CharmUtils.getCharmUpgradeData(id, currLevel);

        while (upgrade != null)
        {
            currLevel++;
            upgrade = CharmUtils.getCharmUpgradeData(id, currLevel);
            if (upgrade != null)
            {
                upgrades ++;
            }
        }

        // Keeps level within 1 to upgrades + 1; in the example above a saved level of 5 becomes 3.
        if (level > upgrades)
        {
            level = upgrades + 1;
        }

        if (level < 1)
        {
            level = 1;
        }

        formattedDescription = CharmUtils.replacePropertiesWithValues(data.description, data.Key, level);
    }

    public void setId (string p_id)
    {
        id = p_id;
        GDECharmData data = new GDECharmData(id);
        hidden = data.hidden;
    }

    public void upgrade ()
    {
        // No upper bound is applied here; the description is rebuilt for the new level.
        level++;
        GDECharmData data = new GDECharmData(id);
        formattedDescription = CharmUtils.replacePropertiesWithValues(data.description, data.Key, level);
    }

    public string getHiddenDescription ()
    {
        string desc = string.Empty;

        // The photograph charm has fixed text whatever its unlock condition.
        if (id.Equals(GDEItemKeys.Charm_photograph))
        {
            return "Only through perseverance, discipline, and suffering can this charm be unlocked. Wield the weapon of a tragic, lovestruck boy and go forth in your quest to crush the curse.";
        }

       GDECharmData data = new GDECharmData(id);
        if (data.unlockCondition.Equals("LEVEL"))
        {
            GDELevelProgressionData levelData = PlayerUtils.levelProgress.Find(x => x.charmReward == id);
            // A LEVEL charm that no level reward lists falls back to the gift box text, as do
            // unknown conditions.
            if (levelData == null)
            {
                desc = string.Format("Obtained at random from a <color=#a6e232>Gift Box</color>.", id);
            }
            else
            {
                desc = string.Format("Purchasable at <color=white>level {0}</color>.", levelData.Key.Replace("Level", string.Empty));
            }
        }
        else if (data.unlockCondition.Equals("CHALLENGE"))
        {
            desc = string.Format("Obtained at random from a <color=#a6e232>Gift Box</color>.", id);
        }
        else if (data.unlockCondition.Equals("BOSS_CHEST"))
        {
            desc = string.Format("Obtained at random from a <color=#f86262>Boss Gift Box</color>.", id);
        }
        else if (data.unlockCondition.Equals("GAME_COMPLETE"))
        {
              desc = string.Format("Obtained by defeating the <color=#a6e232>Phantom King</color>.", id);
        }
        else if (data.unlockCondition.Equals("HECTOR_QUEST"))
        {
            desc = string.Format("Small chance to obtain when completing one of <color=#a6e232>Hectors Quests</color>.", id);
        }
        else if (data.unlockCondition.Equals("PAIGE_QUEST"))
        {
            desc = string.Format("Small chance to obtain when completing one of <color=#a6e232>Paiges Quests</color>.", id);
        }
        else if (data.unlockCondition.Equals("BEAT_GAME_OLLI"))
        {
            desc = string.Format("Obtained by defeating the <color=#a6e232>Phantom King</color> with <color=#a6e232>Talvanix's Flashlight</color>.", id);
        }
        else
        {
            desc = string.Format("Obtained at random from a <color=#a6e232>Gift Box</color>.", id);
        }
        return desc;
        
    }

    public int getUpgradePrice ()
    {
        int price = 0;
        GDECharmData data = new GDECharmData(id);
        // Price follows the next level: a COMMON charm at level 2 costs 400 × 3 = 1200. Any
        // unmatched rarity gives 0.
        switch (data.rarity)
        {
            case "COMMON":
                price = 400 * (level + 1);
                break;
            case "RARE":
                price = 600 * (level + 1);
                break;
            case "EPIC":
                price = 1000 * (level + 1);
                break;
            case "SECRET":
                price = 1000 * (level + 1);
                break;

        }

        return price;

    }

    public string getFormattedDescription ()
    {
        return formattedDescription;
    }
}
