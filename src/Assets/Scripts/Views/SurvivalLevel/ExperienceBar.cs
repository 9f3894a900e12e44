/*
 * Shows the experience gained at the end of a run and replays it as an animated bar. Initialize
 * works out the XP from the game-state counters, applies it to the saved player level data
 * straight away and saves. animateLevelGain then replays that gain: it fills the bar once per
 * gained level, shows a reward popup for each, and finally fills up to the leftover XP. Initialize
 * must run first, because the coroutine reads m_levelsGained, m_xpOverflow and m_totalXpGained
 * from it. The finished flag is public; ExperienceInfoTallyPopup reads it through the finished
 * property.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using NaughtyAttributes;
using Stem;

public class ExperienceBar : ViewComponent
{
    public CanvasGroup m_background;
    public TextMeshProUGUI m_playerLevel;
    public TextMeshProUGUI m_xpGained;
    public Slider m_xpBar;
    public Slider m_extraXpBar;
    public Toggle m_xpInfoToggle;
    public CanvasGroup m_xpBarOverlay;
    public CanvasGroup m_xpBarOutline;
    public LevelUpRewardPopup m_levelUpRewardPopup;

    [Header("Tutorial")]
    public RectTransform m_tutorialFinger;

    /// <summary>
    /// XP left over after every level-up is taken; the final fill tween animates the bar to this
    /// value.
    /// </summary>
    private int m_xpOverflow;
    private bool m_finished;
    /// <summary>
    /// Number of level-ups applied in Initialize; the animation loop runs once for each.
    /// </summary>
    private int m_levelsGained;
    private int m_totalXpGained;
    /// <summary>
    /// Captured in Initialize so each level-up pulse restarts from the true size rather than the
    /// 1.5x grown size.
    /// </summary>
    private Vector2 m_xpBarOutlineOriginalSize;
    private SoundInstance exp;
    /// <summary>
    /// Starts as a no-op delegate, so OnXpInfoToggle can invoke it without a null check.
    /// </summary>
    public Action<bool> xpInfoTogglePressedAction = delegate (bool a) { return; };

    public int levelsGained { get { return m_levelsGained; } }
    public bool finished { get { return m_finished; } }

    /// <summary>
    /// Clearing the reference makes repeated calls harmless, since the null check then skips the
    /// body.
    /// </summary>
    private void ReleaseExpSFX()
    {
        if (exp != null)
        {
            exp.Stop();
            SoundManager.ReleaseSound(exp);
            exp = null;
        }
    }

    private void UpdateExpSFX()
    {
        if (exp != null)
        {
            // Pitch rises from 1 at an empty bar to 2 at a full one; for example, value 150 of max
            // 300 gives 1.5.
            exp.Pitch = 1.0f + (m_xpBar.value / m_xpBar.maxValue);
        }
    }

    private void PlayExpSFX()
    {

        if (AudioController.IsSoundEnabled)
        {
            // Releasing first means only one looped instance is held, even if this is called while
            // a previous one still plays.
            ReleaseExpSFX();
            exp = SoundManager.GrabSound("UI-ExpMeter");
            if (exp != null)
            {
                exp.Looped = true;
                exp.Play();
            }
        }
    }

    private void OnDisable()
    {
        // Without this, disabling the view mid-animation would leave the looped meter sound
        // playing.
        this.StopAllCoroutines();

        ReleaseExpSFX();
    }

    public override void Initialize()
    {
        base.Initialize();
        this.m_background.blocksRaycasts = true;
        this.m_background.interactable = true;
        m_finished = false;
        PlayerData playerData = m_dataController.playerData;
        this.m_playerLevel.text = playerData.levelData.level.ToString();

        this.m_xpBar.minValue = 0;
        this.m_xpBar.maxValue = playerData.levelData.getXpNeededForLevel(playerData.levelData.level + 1);
        this.m_xpBar.value = playerData.levelData.xp;

        m_levelUpRewardPopup.Initialize();
        m_levelUpRewardPopup.gameObject.SetActive(false);

        // The level-up was already applied for this game state, so the XP is not added again; the
        // bar stays at the saved values and input is released.
        if (m_gameController.gameState.finishedLevelUp)
        {
            m_finished = true;
            this.m_background.blocksRaycasts = false;
            this.m_background.interactable = false;
            return;
        }

        this.m_xpBarOutlineOriginalSize = this.m_xpBarOutline.GetComponent<RectTransform>().sizeDelta;

        // Weights are 1 per soul, 10 per ghost, 100 per room and 10 per streak point; for example,
        // 50 souls, 3 ghosts, 1 room and a streak of 4 give 50+30+100+40 = 220.
        int xpFromSouls = m_gameController.gameState.totalSoulsCollected;
        int xpFromGhosts = m_gameController.gameState.totalGhostsDefeated * 10;
        int xpFromRooms = m_gameController.gameState.totalRoomsCleared * 100;
        int xpFromStreaks = m_gameController.gameState.highestStreak * 10;
        m_totalXpGained = xpFromSouls + xpFromGhosts + xpFromRooms + xpFromStreaks;
        if (m_gameController.currentFlashlight.charms.Contains(GameDataEditor.GDEItemKeys.Charm_xpProCharm))
        {
            // The bonus is truncated to int; for example, 220 with a 0.25 bonus adds 55.
            var xpFromXpPro = (int)(this.m_totalXpGained * m_gameController.gameState.xpPercentBonus);
            m_totalXpGained += xpFromXpPro;
        }
        // Until the tutorial gameplay is finished, the gain is raised to at least
        // getXpNeededForLevel(2).
        if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished && m_totalXpGained < playerData.levelData.getXpNeededForLevel(2))
        {
            m_totalXpGained = playerData.levelData.getXpNeededForLevel(2);
        }

        m_xpGained.text = string.Format("+ {0}", m_totalXpGained);

        // Spends stored XP plus the gain on successive level requirements. Example: xp 100, gain
        // 500, needs 300 then 400: 600-300 = 300 levels up once, then 300-400 < 0 stops, leaving
        // xp 300 and m_levelsGained 1.
        bool leveling = true;
        int levelPointer = playerData.levelData.level;
        m_levelsGained = 0;
        m_xpOverflow = playerData.levelData.xp + m_totalXpGained;
        while (leveling)
        {
            int newXpRequired = playerData.levelData.getXpNeededForLevel(levelPointer + 1);
            float currentXp = m_xpOverflow - newXpRequired;
            // An exact match (difference 0) counts as a level-up, leaving 0 overflow.
            if (currentXp >= 0)
            {
                m_xpOverflow -= newXpRequired;
                playerData.levelData.levelUp();
                m_levelsGained++;
                levelPointer++;
            }
            else
            {
                leveling = false;
                playerData.levelData.xp = m_xpOverflow;
            }
        }

        // The data is saved before any animation, so the new level persists even if the animation
        // is cut short.
        m_gameController.gameState.finishedLevelUp = true;
        m_dataController.Save();


        m_xpInfoToggle.onValueChanged.AddListener(OnXpInfoToggle);

        // With no level gained, the view reports finished at once, even though animateLevelGain
        // may still tween the bar toward m_xpOverflow.
        if (m_levelsGained <= 0)
        {
            m_finished = true;
            this.m_background.blocksRaycasts = false;
            this.m_background.interactable = false;
        }
    }

    public void animateLevelGain()
    {
        // With zero XP there is nothing to animate, so the view finishes immediately.
        if (m_totalXpGained > 0)
        {
            StartCoroutine(animateLevelGainRoutine());
        }
        else
        {
            m_finished = true;
            this.m_background.blocksRaycasts = false;
            this.m_background.interactable = false;
        }
    }

    private IEnumerator animateLevelsGainUsingExtraXP()
    {
        yield return StartCoroutine(animateLevelGainRoutine());
    }

    private IEnumerator animateLevelGainRoutine()
    {
        m_background.DOFade(1, 0.25f);
        PlayerData playerData = m_dataController.playerData;
        // The saved level already includes the gains, so subtracting gives the level shown before
        // the animation starts.
        int level = playerData.levelData.level - m_levelsGained;
        float maxDuration = 2;

        Tweener xpBarTween = null;
        for (int i = 0; i < m_levelsGained; i++)
        {
            // The first fill starts from the stored XP, so a half-full bar takes 1.5 s; later
            // fills start at 0 and take the full 2 s.
            float duration = maxDuration - (m_xpBar.value / m_xpBar.maxValue);

            PlayExpSFX();

            xpBarTween = m_xpBar.DOValue(m_xpBar.maxValue, duration).SetEase(Ease.Linear).OnUpdate(() => { UpdateExpSFX(); });
            yield return new WaitForSeconds(duration);

            ReleaseExpSFX();
            AudioController.Play("UI-ExpMeterFull");
            // Level-up flash: the overlay fades in, then the outline, reset to its original size,
            // grows to 1.5x while both fade out.
            m_xpBarOverlay.alpha = 0;
            m_xpBarOutline.alpha = 0;
            m_xpBarOutline.GetComponent<RectTransform>().sizeDelta = this.m_xpBarOutlineOriginalSize;
            m_xpBarOverlay.DOFade(1, 0.25f);
            yield return new WaitForSeconds(0.25f);
            m_xpBarOutline.alpha = 1;
            m_xpBarOutline.GetComponent<RectTransform>().DOSizeDelta(this.m_xpBarOutlineOriginalSize * 1.5f, 0.25f);
            m_xpBarOutline.DOFade(0, 0.25f);
            m_xpBarOverlay.DOFade(0, 0.25f);
            level++;
            m_achievementsController.OnLevelUp();
            m_playerLevel.text = level.ToString();
            // On the first level-up before the tutorial is done, the flag is set, the finger bobs,
            // and the coroutine polls each frame until the tutorial dialogue closes.
            if (!playerData.tutorialData.tutorialGameplayFinished)
            {
                playerData.tutorialData.tutorialGameplayFinished = true;
                m_tutorialFinger.GetComponent<CanvasGroup>().alpha = 1;
                Vector2 targetAnchorPos = m_tutorialFinger.anchoredPosition + new Vector2(10, -10);
                m_tutorialFinger.DOAnchorPos(targetAnchorPos, 0.5f).SetLoops(-1, LoopType.Yoyo);

                DialogueMenu.instance.openDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_bunberTutorial_4), null);
                while (!DialogueMenu.instance.finished)
                {
                    yield return null;
                }
                m_tutorialFinger.GetComponent<CanvasGroup>().alpha = 0;
            }
            m_levelUpRewardPopup.showRewards(level);
            // Each level's reward popup must close before the bar resets for the next fill.
            while (!m_levelUpRewardPopup.finished)
            {
                yield return new WaitForEndOfFrame();
            }

            if (xpBarTween != null && xpBarTween.IsActive())
            {
                // Completing rather than just stopping the tween snaps the bar to full before it
                // is reset.
                xpBarTween.Kill(true);
            }
            m_xpBar.value = 0;
            // level has already been incremented, so this is the requirement for the level after
            // the new one.
            m_xpBar.maxValue = playerData.levelData.getXpNeededForLevel(level + 1);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        // The remainder fill always takes the full 2 s, however small m_xpOverflow is.
        if (m_xpOverflow > 0)
        {
            PlayExpSFX();

            TweenUtility.Kill(xpBarTween, true);

            xpBarTween = m_xpBar.DOValue(m_xpOverflow, maxDuration).SetEase(Ease.Linear).OnUpdate(() => { UpdateExpSFX(); });
            yield return new WaitForSeconds(maxDuration);


            ReleaseExpSFX();
        }

        // Input is released and finished is set only after every fill and popup has completed.
        m_background.DOFade(0, 0.25f);
        this.m_background.blocksRaycasts = false;
        this.m_background.interactable = false;
        m_finished = true;



    }

    private void OnXpInfoToggle(bool p_toggle)
    {
        xpInfoTogglePressedAction(p_toggle);
    }
}
