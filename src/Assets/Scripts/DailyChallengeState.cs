/*
 * Save record for one daily challenge: progress toward maxCount, claim and notification flags, the
 * reroll count and what the challenge asks for. A non-empty ghostId makes it a defeat challenge,
 * optionally tied to a flashlight or a charm; otherwise one of the boolean flags picks the task.
 * Rewards and description text are derived from these fields, and the description looks the enemy
 * up in the player's bestiary data through DataController.
 */
using System;
using UnityEngine;
using GameDataEditor;

[Serializable]
public class DailyChallengeState 
{
    public string id;
    public int count;
    public int maxCount;
    public bool complete;
    public bool claimed;
    public int rerollTimes;
    public bool notified;

    public bool candyChallenge;
    public bool curseChallenge;
    public bool purchaseFlashlightChallenge;
    public bool upgradeFlashlightChallenge;
    public bool purchaseCharmChallenge;
    public bool upgradeCharmChallenge;
    public bool purchaseAnyChallenge;
    public bool upgradeAnyChallenge;

    public string ghostId;
    public string charmRequirement;
    public string flashlightRequirement;

    public DailyChallengeState()
    {
        count = 0;
        maxCount = 0;
        rerollTimes = 0;
        claimed = false;
        notified = false;
        complete = false;
        ghostId = string.Empty;
        charmRequirement = string.Empty;
        flashlightRequirement = string.Empty;
    }

    /// <summary>
    /// A challenge with no target, such as one made by the constructor alone, counts as invalid.
    /// </summary>
    public bool invalid()
    {
        return maxCount <= 0;
    }

    public int getRerollCost()
    {
        // Writes the clamped value back into rerollTimes. Cost doubles with each reroll: 0 gives
        // 1000 and 3 gives 8000; from 10 rerolls on (1,024,000) the result is capped at 999999.
        rerollTimes = Mathf.Clamp(rerollTimes, 0, 20);
        int cost = Mathf.FloorToInt(Mathf.Pow(2f, rerollTimes) * 1000f);
        return Mathf.Clamp(cost, 1000, 999999);
    }

    public int GetSoulReward()
    {
        int reward = 0;
        // Defeat challenges pay more. A single defeat gives 500; a ghost challenge with maxCount
        // 20 gives 200 + 100 = 300; a non-ghost challenge with maxCount 10 gives 150.
        if (!string.IsNullOrEmpty(ghostId))
        {
            if(maxCount <= 1)
            {
                reward = 500;
            }
            else
            {
                reward = 200 + (5 * maxCount);
            }
        }
        else
        {
            reward = 100 + (5 * maxCount);
        }
        return reward;
    }

    public int GetEctoplasmReward()
    {
        int reward = 0;
        // Same split as souls: a single defeat gives 100, 20 defeats give 50 + 40 = 90, and a
        // non-ghost challenge with maxCount 10 gives 45.
        if (!string.IsNullOrEmpty(ghostId))
        {
            if (maxCount <= 1)
            {
                reward = 100;
            }
            else
            {
                reward = 50 + (2 * maxCount);
            }
        }
        else
        {
            reward = 25 + (2 * maxCount);
        }
        return reward;
    }

    public override string ToString()
    {
        return string.Format("Count={0} Reroll Times={1} Claimed={2} Notified={3}", count, rerollTimes, claimed, notified);
    }

    public string getDescription()
    {
        string desc = "???";
        // ghostId wins over every flag; the flags are then tested in the order below, so only the
        // first true one shapes the text, and with none true the text stays "???".
        if (!string.IsNullOrEmpty(ghostId))
        {
            GDEBestiaryData data = new GDEBestiaryData(BeastiaryData.GetEnemyId(ghostId));
            BeastiaryState bestiaryState = Singleton<ApplicationController>.Instance.GetController<DataController>().playerData.beastiaryData.GetBestiaryState(ghostId);
            // For one target the article from GetThePrefix and the singular name are used;
            // otherwise the count and the plural, so maxCount 5 with the name "Slime" reads
            // "Defeat 5 Slimes."
            string countPrefix = maxCount <= 1 ? bestiaryState.GetThePrefix() : maxCount.ToString();
            string ghostName = maxCount <= 1 ? data.name : BeastiaryData.GetEnemyPluralName(data.name);
            // A flashlight requirement takes precedence over a charm requirement.
            if (!string.IsNullOrEmpty(flashlightRequirement))
            {
                desc = string.Format("Defeat {0} {1} using {2}.", countPrefix, ghostName, GetFlashlightName());
            }
            else if (!string.IsNullOrEmpty(charmRequirement))
            {
                desc = string.Format("Defeat {0} {1} with the {2} equipped.", countPrefix, ghostName, getCharmName());
            }
            else
            {
                desc = string.Format("Defeat {0} {1}.", countPrefix, ghostName);
            }
        }
        else if (candyChallenge)
        {
            desc = string.Format("Eat {0} candies.", maxCount);
        }
        else if (curseChallenge)
        {
            desc = string.Format("Eat {0} curses.", maxCount);
        }
        else if (purchaseFlashlightChallenge)
        {
            desc = "Purchase any flashlight.";
        }
        else if (purchaseCharmChallenge)
        {
            desc = "Purchase any charm.";
        }
        else if (upgradeFlashlightChallenge)
        {
            desc = "Upgrade any flashlight.";
        }
        else if (upgradeCharmChallenge)
        {
            desc = "Upgrade any charm.";
        }
        else if (purchaseAnyChallenge)
        {
            desc = "Purchase a flashlight or a charm.";
        }
        else if (upgradeAnyChallenge)
        {
            desc = "Upgrade a flashlight or a charm.";
        }
        return desc;
    }

    public string GetFlashlightName()
    {
        if (string.IsNullOrEmpty(flashlightRequirement))
        {
            return string.Empty;
        }
        // These five flashlights are named without a leading "the"; every other one gets "the "
        // prepended.
        if (flashlightRequirement.Equals(GDEItemKeys.Flashlight_MollisFlashlight) ||
            flashlightRequirement.Equals(GDEItemKeys.Flashlight_OllysFlashlight) ||
            flashlightRequirement.Equals(GDEItemKeys.Flashlight_GorgersLamp) ||
            flashlightRequirement.Equals(GDEItemKeys.Flashlight_HotHeadsChamberstick) ||
            flashlightRequirement.Equals(GDEItemKeys.Flashlight_PhantomsLantern))
        {
            return new GDEFlashlightData(flashlightRequirement).name;
        }
        return "the " + new GDEFlashlightData(flashlightRequirement).name;
    }

    public string getCharmName()
    {
        // An empty requirement yields an empty name instead of a table lookup.
        if (string.IsNullOrEmpty(charmRequirement))
        {
            return string.Empty;
        }
        return new GDECharmData(charmRequirement).name;
    }
}
