/*
 * Renders one stat tile: an icon, a value label and a background, plus a select bracket that
 * pulses while the tile is selected. setStat looks up one value from the game state for the given
 * StatType and fills in the icon, label text and description. The NONE type turns the tile into an
 * empty slot that cannot be clicked. Clicking a tile plays a sound, swaps to the selected
 * background, shows the bracket and raises Selected so a parent can deselect the previous tile.
 * Initialize must run before setStat, because NONE replaces the background Initialize sets and
 * removes the click listener Initialize adds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using NaughtyAttributes;
using DG.Tweening;
using System;

public class StatContainer : ViewComponent
{
    #region Variables

    [BoxGroup("EXTERNAL")] public Image m_icon = null;
    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_statLabel = null;
    [BoxGroup("EXTERNAL")] public Image m_background = null;
    [BoxGroup("EXTERNAL")] public RectTransform m_selectBracket = null;
    [BoxGroup("EXTERNAL")] public Button m_button = null;

    [Header("Icons")]
    [BoxGroup("EXTERNAL")] public Sprite m_heartDropIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_soulHeartDropIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_ectoplasmDropIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_soulDropIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_fireDamageIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_poisonDamageIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_physicalDamageIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_projectileDamageIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_invincibilityTimeIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_speedMultiplierIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_meterDepletionMultiplierIcon = null;
    [BoxGroup("EXTERNAL")] public Sprite m_xpIncreaseMultiplierIcon = null;

    [Header("Backgrounds")]
    [BoxGroup("EXTERNAL")] public Sprite m_selectedBackground = null;
    [BoxGroup("EXTERNAL")] public Sprite m_normalBackground = null;
    [BoxGroup("EXTERNAL")] public Sprite m_emptyBackground = null;

    [BoxGroup("EXTERNAL")] [HideInInspector]
    public string description;

    public event Action<StatContainer> Selected = delegate { };
    /// <summary>
    /// True whenever setStat has given a description, that is, for every type except NONE. An unset
    /// tile is also not selectable.
    /// </summary>
    public bool selectable { get { return !string.IsNullOrEmpty(description); } }
    private Tweener m_selectBracketAnim = null;

    #endregion

    // -----
    // SETUP
    // -----

    public override void Initialize()
    {
        base.Initialize();

        m_background.sprite = m_normalBackground;
        m_button.onClick.AddListener(select);
    }

    public void setStat(StatsContainer.StatType p_statType)
    {
        // With no game controller or game state there are no values to read, so the tile keeps
        // what the prefab already shows.
        if (m_gameController == null || m_gameController.gameState == null)
            return;

        switch (p_statType)
        {
            case StatsContainer.StatType.HEART_DROP_RATE:
                m_icon.sprite = m_heartDropIcon;
                // Multipliers use the float's default formatting followed by x, so 1.5 shows as
                // 1.5x.
                m_statLabel.text = string.Format("{0}x", m_gameController.gameState.heartDropMultiplier);
                description = "Rate at which <color=#fd87b8>hearts</color> drop.";
                break;
            case StatsContainer.StatType.SOUL_HEART_DROP_RATE:
                m_icon.sprite = m_soulHeartDropIcon;
                m_statLabel.text = string.Format("{0}x", m_gameController.gameState.soulHeartDropMultiplier);
                description = "Rate at which <color=#8dcbe7>soul hearts</color> drop.";
                break;
            case StatsContainer.StatType.ECTOPLASM_DROP_RATE:
                m_icon.sprite = m_ectoplasmDropIcon;
                m_statLabel.text = string.Format("{0}x", m_gameController.gameState.ectoplasmDropMultiplier);
                description = "Rate at which <color=#99ffa6>ectoplasm</color> drop.";
                break;
            case StatsContainer.StatType.SOULS_DROP_RATE:
                m_icon.sprite = m_soulDropIcon;
                m_statLabel.text = string.Format("{0}x", m_gameController.gameState.soulDropMultiplier);
                description = "Rate at which <color=#8dcbe7>souls</color> drop.";
                break;
            case StatsContainer.StatType.FIRE_DAMAGE_MULTIPLIER:
                m_icon.sprite = m_fireDamageIcon;
                // At or below 0.25 the value is tinted green. The description explains that damage
                // is floored at 0.25x.
                if(m_gameController.gameState.fireDamageMultiplier <= 0.25f)
                {
                     m_statLabel.text = string.Format("<color=#99ffa6>{0}x</color>", m_gameController.gameState.fireDamageMultiplier);
                }
                else
                {
                    m_statLabel.text = string.Format("{0}x", m_gameController.gameState.fireDamageMultiplier);
                }
                description = "<color=#ffee6b>Fire damage</color> multiplier.\n<color=#ed5e5e>Damage cannot go below 0.25x.</color>";
                break;
            case StatsContainer.StatType.POISON_DAMAGE_MULTIPLIER:
                m_icon.sprite = m_poisonDamageIcon;
                if(m_gameController.gameState.poisonDamageMultiplier <= 0.25f)
                {
                     m_statLabel.text = string.Format("<color=#99ffa6>{0}x</color>", m_gameController.gameState.poisonDamageMultiplier);
                }
                else
                {
                    m_statLabel.text = string.Format("{0}x", m_gameController.gameState.poisonDamageMultiplier);
                }
                description = "<color=#b34ceb>Poison damage</color> multiplier.\n<color=#ed5e5e>Damage cannot go below 0.25x.</color>";
                break;
            case StatsContainer.StatType.PHYSICAL_DAMAGE_MULTIPLIER:
                m_icon.sprite = m_physicalDamageIcon;
                if(m_gameController.gameState.physicalDamageMultipler <= 0.25f)
                {
                     m_statLabel.text = string.Format("<color=#99ffa6>{0}x</color>", m_gameController.gameState.physicalDamageMultipler);
                }
                else
                {
                    m_statLabel.text = string.Format("{0}x", m_gameController.gameState.physicalDamageMultipler);
                }
                description = "<color=#8dcbe7>Physical damage</color> multiplier.\n<color=#ed5e5e>Damage cannot go below 0.25x.</color>";
                break;
            case StatsContainer.StatType.PROJECTILE_DAMAGE_MULTIPLIER:
                m_icon.sprite = m_projectileDamageIcon;
                if(m_gameController.gameState.projectileDamageMultiplier <= 0.25f)
                {
                     m_statLabel.text = string.Format("<color=#99ffa6>{0}x</color>", m_gameController.gameState.projectileDamageMultiplier);
                }
                else
                {
                    m_statLabel.text = string.Format("{0}x", m_gameController.gameState.projectileDamageMultiplier);
                }
                description = "<color=#fab194>Projectile damage</color> multiplier.\n<color=#ed5e5e>Damage cannot go below 0.25x.</color>";
                break;
            case StatsContainer.StatType.INVINCIBILITY_TIME:
                m_icon.sprite = m_invincibilityTimeIcon;
                // Uses a sec suffix instead of the x used by the other stats.
                m_statLabel.text = string.Format("{0} sec", m_gameController.gameState.invincibilityTimeMultiplier);
                description = "Invincibility time after taking damage.";
                break;
            case StatsContainer.StatType.SPEED_MULTIPLIER:
                m_icon.sprite = m_speedMultiplierIcon;
                m_statLabel.text = string.Format("{0}x", m_gameController.gameState.speedMultiplier);
                description = "Molli's movement speed.";
                break;
            case StatsContainer.StatType.METER_DEPLETION_MULTIPLIER:
                m_icon.sprite = m_meterDepletionMultiplierIcon;
                m_statLabel.text = string.Format("{0}x", m_gameController.gameState.chainDrainMultiplier);
                description = "Rate at which the chain meter is drained.";
                break;
            case StatsContainer.StatType.XP_INCREASE_MULTIPLIER:
                m_icon.sprite = m_xpIncreaseMultiplierIcon;
                // The bonus is stored as a fraction and shown as a percent, so 0.15 becomes +15%.
                m_statLabel.text = string.Format("+{0}%", m_gameController.gameState.xpPercentBonus * 100);
                description = "Additional XP granted at the end of the run.";
                break;
            // An empty slot: the icon and label are hidden and the description is cleared, which
            // makes selectable false. The empty background is shown and the click listener added
            // in Initialize is removed, so clicking does nothing.
            case StatsContainer.StatType.NONE:
                TomUtils.SetActive(m_icon, false);
                TomUtils.SetActive(m_statLabel, false);
                description = string.Empty;
                m_background.sprite = m_emptyBackground;
                m_button.onClick.RemoveListener(select);
                break;
        }
    }

    // ---------
    // BEHAVIORS
    // ---------

    public void select()
    {
        AudioController.Play("UI-SelectCharm-Preview");
        m_background.sprite = m_selectedBackground;
        TomUtils.SetActive(m_selectBracket, true);
        // Raised before the bracket animation starts, so the listener can deselect the previous
        // tile while this one is being highlighted.
        Selected(this);
        animateSelectBracket();
    }

    public void deselect()
    {
        // Restores the idle look by hiding the bracket and switching back to the normal
        // background.
        TomUtils.SetActive(m_selectBracket, false);
        m_background.sprite = m_normalBackground;
    }

    private void animateSelectBracket()
    {
        // Completing the previous pulse before starting again keeps a second yoyo loop from
        // running on the bracket.
        if (m_selectBracketAnim != null && m_selectBracketAnim.IsActive())
            m_selectBracketAnim.Kill(true);

        m_selectBracket.sizeDelta = new Vector2(72, 24);
        // The size is set to 72 by 24, then bounces between that and 70 by 22 every 0.25 seconds.
        // A loop count of -1 repeats forever.
        m_selectBracketAnim = m_selectBracket.DOSizeDelta(new Vector2(70, 22), 0.25f).SetLoops(-1, LoopType.Yoyo);
    }
}
