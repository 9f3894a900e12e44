/*
 * Save record for one bestiary enemy: its id, table position, defeat counters and seen/new flags,
 * with helpers that classify the enemy from its id. isBoss checks a fixed list of twelve boss
 * keys, GetThePrefix picks the article used in challenge text, and isKillable reads the enemy's
 * rarity from the table.
 */
using GameDataEditor;
using System;

[Serializable]
public class BeastiaryState
{
    public string id;
    public int index;
    public int defeatedCount;
    public int timesKilledMolli;
    public bool isNew;
    public bool seen;

    public BeastiaryState()
    {
        // With an empty id, isBoss is false and GetThePrefix returns "a".
        id = string.Empty;
        defeatedCount = 0;
        timesKilledMolli = 0;
        seen = false;
    }

    public bool isBoss()
    {
        return id.Equals(GDEItemKeys.Bestiary_GhostKing) ||
               id.Equals(GDEItemKeys.Bestiary_FireSpirit) ||
               id.Equals(GDEItemKeys.Bestiary_NecroWitch) ||
               id.Equals(GDEItemKeys.Bestiary_PhantomWorm) ||
               id.Equals(GDEItemKeys.Bestiary_Jack) ||
               id.Equals(GDEItemKeys.Bestiary_PhantomKing) ||
               id.Equals(GDEItemKeys.Bestiary_GhostBaron) ||
               id.Equals(GDEItemKeys.Bestiary_BlazeDevil) ||
               id.Equals(GDEItemKeys.Bestiary_NecroScholar) ||
               id.Equals(GDEItemKeys.Bestiary_BlastWorm) ||
               id.Equals(GDEItemKeys.Bestiary_PyroJack) ||
               id.Equals(GDEItemKeys.Bestiary_PhantomKingOmega);
    }

    public bool isKillable()
    {
        GDEBestiaryData data = new GDEBestiaryData(id);
        if (data == null)
        {
            DebugConsole.LogWarningFormat("State {0} is null.", id);
            return false;
        }
        // A missing rarity counts as not killable and logs a warning; otherwise only the
        // "IMPOSSIBLE" rarity makes the enemy unkillable.
        if (string.IsNullOrEmpty(data.rarity))
        {
            DebugConsole.LogWarningFormat("No rarity assigned for {0}", id);
            return false;
        }

        return (data != null && !data.rarity.Equals("IMPOSSIBLE"));
    }

    public string GetThePrefix ()
    {
        // The two Jack keys get no article, bosses get "the" and anything else "a", giving text
        // such as "Defeat the <boss>." or "Defeat a <enemy>."
        if (id.Equals(GDEItemKeys.Bestiary_PyroJack) || id.Equals(GDEItemKeys.Bestiary_Jack))
        {
            return string.Empty;
        }
        else
        {
            if(isBoss())
            {
                return "the";
            }
            else
            {
                return "a";
            }
        }
    }
}
