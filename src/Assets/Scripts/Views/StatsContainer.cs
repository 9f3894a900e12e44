/*
 * Builds a row of stat tiles from the m_stats list, one per entry in list order. It keeps track of
 * which tile is selected so choosing another one deselects the last. Each choice is raised again
 * through Selected.
 */
using System.Collections.Generic;
using UnityEngine;
using NaughtyAttributes;
using System;

public class StatsContainer : ViewComponent
{
    public enum StatType
    {
        /// <summary>
        /// NONE is the first member, so it is the default value. New entries in the list start as
        /// empty slots.
        /// </summary>
        NONE,
        HEART_DROP_RATE,
        SOUL_HEART_DROP_RATE,
        ECTOPLASM_DROP_RATE,
        SOULS_DROP_RATE,
        FIRE_DAMAGE_MULTIPLIER,
        POISON_DAMAGE_MULTIPLIER,
        PHYSICAL_DAMAGE_MULTIPLIER,
        PROJECTILE_DAMAGE_MULTIPLIER,
        INVINCIBILITY_TIME,
        SPEED_MULTIPLIER,
        METER_DEPLETION_MULTIPLIER,
        XP_INCREASE_MULTIPLIER,
    }

    #region Variables

    [BoxGroup("EXTERNAL")] public StatContainer m_statPrefab = null;
    [BoxGroup("EXTERNAL")] public List<StatType> m_stats = new List<StatType>();

    [BoxGroup("EXTERNAL")] [HideInInspector] public StatContainer m_lastStat = null;

    public event Action<StatContainer> Selected = delegate { };

    #endregion

    // -----
    // SETUP
    // -----

    public override void Initialize()
    {
        base.Initialize();
        createStats();
        // The first child is recorded as the selected tile and announced without calling its
        // select, so no sound plays and no bracket appears. This needs at least one child with a
        // StatContainer.
        OnSelected(transform.GetChild(0).GetComponent<StatContainer>());
    }

    private void createStats()
    {
        for (int i = 0; i < m_stats.Count; i++)
        {
            // Each tile is initialized before setStat, which the NONE case relies on.
            Transform stat = Instantiate(m_statPrefab.transform);
            stat.SetParent(transform, false);

            StatContainer statContainer = stat.GetComponent<StatContainer>();
            statContainer.Initialize();
            statContainer.setStat(m_stats[i]);
            statContainer.Selected += OnSelected;
        }
    }

    private void OnSelected(StatContainer p_stat)
    {
        // Unity's bool check on the component skips a tile that is unset or destroyed. Reselecting
        // the same tile does not deselect it.
        if (m_lastStat && m_lastStat != p_stat)
            m_lastStat.deselect();

        m_lastStat = p_stat;
        Selected(p_stat);
    }
}
