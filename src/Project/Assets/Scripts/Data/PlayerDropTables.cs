/*
 * Builds three weighted charm drop tables and picks gift charms from them, with a pity counter on
 * each charm. Initialize ensures there is one DropItemCharm for each charm record. The generic
 * table holds the charms whose base chance is at least 0.19. The rare table adds six named charms
 * to it, and the lucky table adds eight more to the rare table. A pick is weighted by each charm's
 * current drop percentage. Afterwards, counters reset when the charm is new, or grow for unowned
 * charms when it is a duplicate. The tables are rebuilt on every Initialize call.
 */
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using UnityEngine;

[System.Serializable]
public class PlayerDropTables 
{
    public List<DropItemCharm> charms;
    
    public DropTable genericGiftDrops;
    public DropTable rareGiftDrops;
    public DropTable luckyGiftDrops;
    
    #region Initialization

    public PlayerDropTables()
    {
        charms = new List<DropItemCharm>();
    }

    public void Initialize()
    {
        var charmDatas = GDEDataManager.GetAllItems<GDECharmData>();
        for (int i = 0; i < charmDatas.Count; i++)
        {
            // Skips charms already in the saved list, so their counters survive and no duplicates
            // appear.
            if (!charms.Any(x => x.id == charmDatas[i].Key))
            {
                var o = new DropItemCharm()
                {
                    id = charmDatas[i].Key
                };
                charms.Add(o);
            }
        }
        

        var genericCharmList = new List<DropTableItem>();
        for (int i = 0; i < charms.Count; i++)
        {
            // Includes COMMON (0.8) and RARE (0.19) charms, since 0.19f >= 0.19f holds. EPIC
            // (0.01) charms and charms with an unknown rarity (0) are excluded.
            if (charms[i].GetBasePercentage() >= 0.19f)
            {
                DropTableItem dropItem = new DropTableItem(charms[i]);
                genericCharmList.Add(dropItem);
            }
        }
        genericGiftDrops = new DropTable(genericCharmList);

        // Starts from a copy of the generic entries. A named charm that is also rare appears
        // twice, which doubles its weight in this table.
        var rareCharmList = new List<DropTableItem>(genericCharmList)
        {
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_discoveryCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_shockwaveCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_slowRhythmCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_lillipadCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_inventorsCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_devourCharm))
        };
        rareGiftDrops = new DropTable(rareCharmList);

        // Shockwave and slowRhythm are already in the rare list and are added again here, so each
        // has at least two entries in the lucky table.
        var luckyCharmList = new List<DropTableItem>(rareCharmList)
        {
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_rallyCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_trailblazerCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_clashCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_resistanceCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_pupCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_wingCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_shockwaveCharm)),
            new DropTableItem(charms.Find(x => x.id == GameDataEditor.GDEItemKeys.Charm_slowRhythmCharm))
        };
        luckyGiftDrops = new DropTable(luckyCharmList);
    }

    #endregion

    public DropItemCharm GetGenericGiftDrop(float bonus)
    {
        return GetDropTableItem(genericGiftDrops, bonus);
    }

    public DropItemCharm GetRareGiftDrop(float bonus)
    {
        return GetDropTableItem(rareGiftDrops, bonus);
    }

    public DropItemCharm GetLuckyGiftDrop(float bonus)
    {
        return GetDropTableItem(luckyGiftDrops, bonus);
    }

    private DropItemCharm GetDropTableItem(DropTable dropTable, float bonus)
    {
        // The selector picks an entry weighted by SelectionWeight, which is each charm's live drop
        // percentage.
        var item = dropTable.GetDrop(bonus);

        // Ownership is checked against the player's charm states in the global data controller.
        var alreadyOwned = IsOwned(item);
        if (!alreadyOwned)
        {
            for (int i = 0; i < dropTable.drops.Count; i++)
            {
                // The entries wrap the same DropItemCharm objects as the charms list, so this
                // reset also affects the other two tables.
                dropTable.drops[i].item.counter = 0;
            }
        }
        else
        {
            for (int i = 0; i < dropTable.drops.Count; i++)
            {
                if (!IsOwned(dropTable.drops[i]))
                {
                    // Only unowned charms gain weight. A rare charm with base 0.19 and a counter
                    // of 2 then weighs 0.19 + 0.38 = 0.57.
                    dropTable.drops[i].item.counter++;
                }
            }
        }

        return item.item;
    }

    private bool IsOwned(DropTableItem drop)
    {
        // Assumes that a charm state exists for every charm id in the tables.
        CharmState charm = Singleton<ApplicationController>.Instance.GetController<DataController>()
            .playerData.charmData.GetCharmState(drop.item.id);
        
        return charm.purchased;
    }
}

[System.Serializable]
public class DropItemCharm
{
    public string id;
    public int counter;

    public virtual float GetDropPercentage()
    {
        var basePercentage = GetBasePercentage();
        // The chance grows linearly by the base for each counter step: a COMMON charm with a
        // counter of 1 gives 0.8 + 0.8 = 1.6.
        return basePercentage + basePercentage * counter;
    }

    public virtual float GetBasePercentage()
    {
        // Reads the charm's rarity from its game-data record; the strings are compared exactly and
        // are case-sensitive.
        var gdeData = new GDECharmData(id);
        if (gdeData.rarity.Equals("COMMON"))
        {
            return 0.8f;
        }
        if (gdeData.rarity.Equals("RARE"))
        {
            return 0.19f;
        }
        if (gdeData.rarity.Equals("EPIC"))
        {
            return 0.01f;
        }

        return 0f;
    }
}

public class DropTable
{
    private Selectionator.Selector selector;
    public List<DropTableItem> drops;

    public DropTable(List<DropTableItem> _items)
    {
        selector = new Selectionator.Selector(Selectionator.SelectionPivot.Mean, Selectionator.SelectionRange.All);
        // Copies the list, so later changes to the caller's list do not alter this table; the
        // items themselves are shared.
        drops = new List<DropTableItem>(_items);
    }

    public DropTableItem GetDrop(float bonus)
    {
        return selector.Single(drops, bonus);
    }
}

public class DropTableItem : Selectionator.ISelectable
{
    public DropItemCharm item;
    public DropTableItem(DropItemCharm _item)
    {
        item = _item;
    }
    /// <summary>
    /// Computed on every read, so counter changes take effect without rebuilding the table;
    /// assignments are ignored.
    /// </summary>
    public float SelectionWeight
    {
        get
        {
            return item.GetDropPercentage();
        }
        set{ }
    }
}
