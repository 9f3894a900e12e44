/*
 * Keeps the saved per-enemy bestiary records in step with the bestiary table from GameDataEditor
 * and supplies kill targets based on rarity. initialize normalizes saved ids through GetEnemyId,
 * drops duplicates and ids the table no longer has, adds a record for each new table entry, and
 * sorts the list into table order. GetBestiaryState normalizes ids the same way for lookups, so
 * callers may pass either the old or the current spelling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;

[Serializable]
public class BeastiaryData
{
    public List<BeastiaryState> beastiaryStates;

    public BeastiaryData()
    {
        beastiaryStates = new List<BeastiaryState>();
    }

    public void initialize()
    {
        List<GDEBestiaryData> allBestiaryData = GDEDataManager.GetAllItems<GDEBestiaryData>();
        for (int i = 0; i < beastiaryStates.Count; i++)
        {
            beastiaryStates[i].id = GetEnemyId(beastiaryStates[i].id);
        }
        // GroupBy keeps the first record for each id, so once renamed, an old "GreenSlime" record
        // and a later slime record collapse into whichever came first in the saved list.
        beastiaryStates = beastiaryStates.GroupBy(x => x.id).Select(x => x.First()).ToList();

        // Walks backwards so RemoveAt does not shift records still waiting to be checked.
        for (int i = beastiaryStates.Count - 1; i > -1; i--)
        {
            GDEBestiaryData temp = allBestiaryData.Find(x => x.Key == beastiaryStates[i].id);
            if (temp == null)
            {
                beastiaryStates.RemoveAt(i);
            }
        }

        for (int i = 0; i < allBestiaryData.Count; i++)
        {
            BeastiaryState temp = GetBestiaryState(allBestiaryData[i].Key);
            if (temp == null)
            {
                temp = new BeastiaryState()
                {
                    id = allBestiaryData[i].Key
                };
                beastiaryStates.Add(temp);
                // Only these three starting enemies begin already seen and flagged new; every
                // other added record starts unseen.
                if (    temp.id.Equals(GDEItemKeys.Bestiary_Ghost) ||
                        temp.id.Equals(GDEItemKeys.Bestiary_Slime) ||
                        temp.id.Equals(GDEItemKeys.Bestiary_Skeleton))
                {
                    temp.seen = true;
                    temp.isNew = true;
                }

            }
            // index is set for existing and new records alike to the entry's position in the
            // table, which the sort below relies on.
            temp.index = i;
        }
        beastiaryStates = beastiaryStates.OrderBy(x => x.index).ToList();
    }

    public static string GetEnemyPluralName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }

        // Adds "s" unless the name already ends in a lowercase s: "Ghost" gives "Ghosts", "Boss"
        // stays "Boss".
        return (name.Last()) == 's' ? name : name + "s";

    }

    public static string GetEnemyId(string id)
    {
        string modifiedId = id;
        // Both spellings become "slime" before FirstToUpper runs, so old slime ids match the
        // current key.
        if (modifiedId.Equals("GreenSlime") || modifiedId.Equals("greenSlime"))
        {
            modifiedId = "slime";
        }
        return TomUtils.FirstToUpper(modifiedId);
    }

    public BeastiaryState GetBestiaryState(string id)
    {
        id = GetEnemyId(id);

        BeastiaryState temp = beastiaryStates.Find(x => x.id == id);
        return temp;
    }

    public static int[] GetDailyChallengeDefeatAmounts (string id)
    {
        id = GetEnemyId(id);
        GDEBestiaryData data = new GDEBestiaryData(id);
        // A rarity other than the three below leaves three zeros.
        int[] challengeValues = new int[3];
        if (data.rarity.Equals("COMMON"))
        {
            challengeValues = new int[] { 10, 20, 30 };
        }
        else if (data.rarity.Equals("RARE"))
        {
            challengeValues = new int[] { 5, 10, 15 };
        }
        else if (data.rarity.Equals("EPIC"))
        {
            challengeValues = new int[] { 1, 3, 5 };
        }
        return challengeValues;
    }
    public static int GetHectorQuestDefeatAmount(GDEBestiaryData p_bestiaryData)
    {
        int value = 0;

        // Any rarity other than these three gives 0.
        if (p_bestiaryData.rarity.Equals("COMMON"))
        {
            value = 200;
        }
        else if (p_bestiaryData.rarity.Equals("RARE"))
        {
            value = 100;
        }
        else if (p_bestiaryData.rarity.Equals("EPIC"))
        {
            value = 15;
        }
        return value;
    }
}
