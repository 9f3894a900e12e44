/*
 * Runs a HUD combo gauge. Each frame in GAME_UPDATE it compares the game's defeated-ghost total
 * with its own count and adds one chain step per new defeat. Each step refills the chain bar,
 * which then drains over CHAIN_DURATION and breaks the combo when empty. A separate meter fills
 * per defeat and drains slowly; reaching 1 resets it and grants a reward chosen by the meter type.
 * refresh pushes both values into the sliders and shows the labels of the current combo tier.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChainGauge : ViewComponent {
    public enum MeterType {
        HEART,
        SOUL_HEART,
        SOUL,
        ECTOPLASM
    }

    public const float CHAIN_DURATION = 3f;
    public const float METER_DRAIN_PER_SECOND = 0.005f;

    public Slider m_chainBar;
    public Image m_chainFill;
    public Slider m_meterBar;
    public Image m_meterFill;
    // one per combo step: 0, LOW_COMBO_AMOUNT, GOLDEN_COMBO_AMOUNT, SUPER_GOLDEN_COMBO_AMOUNT
    public List<GaugeProperties> m_gauges;
    // one per MeterType
    public List<MeterProperties> m_meters;

    private int m_currentCombo;
    /// <summary>
    /// The defeat total already turned into chain steps; Update catches it up to the game state.
    /// </summary>
    private int m_ghostsCounted;
    /// <summary>
    /// Chain fill from 0 to 1; set to 1 on each step.
    /// </summary>
    private float m_chain;
    /// <summary>
    /// Reward meter from 0 to 1.
    /// </summary>
    private float m_meter;
    private MeterType m_meterType;
    private bool m_active;

    public int currentCombo {
        get { return m_currentCombo; }
    }

    public override void Initialize() {
        base.Initialize();
        m_currentCombo = 0;
        m_chain = 0;
        m_meter = 0;
        m_active = false;
        // Sets up the icon and sprite before refresh draws the first frame.
        setMeterType(MeterType.HEART);
        refresh();
    }

    public void OnEnterRoom() {
        gameObject.SetActive(true);
        m_active = true;
        // Starts from the current total, so defeats before entering the room add no steps.
        m_ghostsCounted = m_gameController.gameState.totalGhostsDefeated;
        chainBreak();
    }

    public void disable() {
        chainBreak();
        m_active = false;
        gameObject.SetActive(false);
    }

    public void setMeterType(MeterType p_type) {
        m_meterType = p_type;
        for (int i = 0; i < m_meters.Count; i++) {
            // Shows only the icon whose index matches the type.
            m_meters[i].meterIcon.SetActive(i == (int)p_type);
        }
        // Guards the sprite lookup when m_meters has fewer entries than the enum.
        if ((int)p_type < m_meters.Count) {
            m_meterFill.sprite = m_meters[(int)p_type].meterSprite;
        }
    }

    public void chainBreak() {
        m_currentCombo = 0;
        m_chain = 0;
        refresh();
    }

    private void Update() {
        if (!m_active || m_stateController.currentState != StateDefinition.GAME_UPDATE) {
            return;
        }

        GameState gameState = m_gameController.gameState;
        // A loop rather than an if, so several defeats in one frame each add a step and meter
        // fill.
        while (m_ghostsCounted < gameState.totalGhostsDefeated) {
            m_ghostsCounted++;
            addToChain(gameState);
        }

        float delta = GameTime.delta;
        // With multiplier 1, a full meter drains at 0.005 per second and takes 200 seconds to
        // empty; it is clamped at 0.
        m_meter = Mathf.Max(0, m_meter - METER_DRAIN_PER_SECOND * gameState.heartDrainMultiplier * delta);
        if (m_currentCombo > 0) {
            // With multiplier 1 the chain loses a third per second, so a full chain lasts 3
            // seconds; with 2 it lasts 1.5.
            m_chain -= delta / CHAIN_DURATION * gameState.chainDrainMultiplier;
            if (m_chain <= 0) {
                chainBreak();
            }
        }
        refresh();
    }

    private void addToChain(GameState p_gameState) {
        m_currentCombo++;
        m_chain = 1;
        // Records the best streak for this run and the longest combo in the saved player data.
        p_gameState.highestStreak = Mathf.Max(p_gameState.highestStreak, m_currentCombo);
        PlayerData playerData = m_dataController.playerData;
        playerData.longestCombo = Mathf.Max(playerData.longestCombo, m_currentCombo);

        // Each defeat adds heartFillMultiplier / ENEMIES_DEFEATED_SPAWN_HEART_COUNT; with
        // multiplier 1, a reward comes after that many defeats, less drain. Fill above 1 is
        // discarded by the reset.
        m_meter += p_gameState.heartFillMultiplier / GameSettings.ENEMIES_DEFEATED_SPAWN_HEART_COUNT;
        if (m_meter >= 1) {
            m_meter = 0;
            giveMeterReward(p_gameState);
        }
    }

    private void giveMeterReward(GameState p_gameState) {
        switch (m_meterType) {
            case MeterType.HEART:
            case MeterType.SOUL_HEART:
                m_gameController.spawnHeartFromHud();
                break;
            case MeterType.SOUL:
                // floor(max(1, soulNumber) × pickup value × soulValue); soulNumber 0, value 5 and
                // soulValue 1.5 give floor(7.5) = 7.
                int souls = Mathf.FloorToInt(Mathf.Max(1, p_gameState.soulNumber) * new GameDataEditor.GDEPickupData(GameDataEditor.GDEItemKeys.Pickup_smallSoul).value * p_gameState.soulValue);
                p_gameState.totalSoulsCollected += souls;
                m_dataController.playerData.totalSoulsCollected += souls;
                break;
            case MeterType.ECTOPLASM:
                // Unlike souls, ectoplasm is added only to the run's game state, not to player
                // data.
                p_gameState.totalEctoplasmCollected += Mathf.FloorToInt(Mathf.Max(1, p_gameState.ectoplasmNumber) * new GameDataEditor.GDEPickupData(GameDataEditor.GDEItemKeys.Pickup_ectoplasm).value * p_gameState.ectoplasmValue);
                break;
        }

        Player player = m_gameController.player;
        // These explosions play alongside any meter type's reward when their flags are set.
        if (player != null && p_gameState.sugarBombGauge) {
            player.playSugarBombExplosion();
        }
        if (player != null && p_gameState.candyBurstGauge) {
            player.playCandyBurstExplosion();
        }
    }

    private void refresh() {
        m_chainBar.value = m_chain * m_chainBar.maxValue;
        m_meterBar.value = m_meter * m_meterBar.maxValue;

        // Thresholds are checked from the highest down, so the combo lands in the highest tier it
        // reaches.
        int tier = m_currentCombo >= GameSettings.SUPER_GOLDEN_COMBO_AMOUNT ? 3
            : m_currentCombo >= GameSettings.GOLDEN_COMBO_AMOUNT ? 2
            : m_currentCombo >= GameSettings.LOW_COMBO_AMOUNT ? 1 : 0;
        for (int i = 0; i < m_gauges.Count; i++) {
            GaugeProperties gauge = m_gauges[i];
            // The tier is clamped to the last gauge, so a shorter list still shows one gauge.
            bool current = i == Mathf.Min(tier, m_gauges.Count - 1);
            gauge.numberLabel.gameObject.SetActive(current);
            gauge.gaugeLabel.gameObject.SetActive(current);
            if (current) {
                gauge.numberLabel.text = m_currentCombo.ToString();
                gauge.gaugeLabel.text = gauge.gaugeName;
                m_chainFill.sprite = gauge.gaugeBar;
                // The reward meter bar is shown or hidden by the current tier's gauge.
                m_meterBar.gameObject.SetActive(gauge.meterActive);
            }
        }
    }
}
