/*
 * Shows a breakdown popup of the run's XP by source. Initialize fills each row with a count and
 * its XP, using the same weights as ExperienceBar and always adding the xpPercentBonus share. open
 * shows the popup and runs openRoutine, which slides and fades the value labels in one after
 * another. close hides it again. The background group is shown or hidden only once the
 * ExperienceBar reports finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class ExperienceInfoTallyPopup : ViewComponent
{
    public CanvasGroup m_backgroundCanvasGroup;
    public CanvasGroup m_containerCanvasGroup;
    public ExperienceBar m_experienceBar;
    public RectTransform m_xpContainer;
    public RectTransform m_xpDetailsContainer;
    public TextMeshProUGUI m_soulsCollectedCount;
    public TextMeshProUGUI m_soulsCollectedXpgain;
    public TextMeshProUGUI m_ghostsDefeatedCount;
    public TextMeshProUGUI m_ghostsDefeatedXpgain;
    public TextMeshProUGUI m_bossesDefeatedCount;
    public TextMeshProUGUI m_bossesDefeatedXpgain;
    public TextMeshProUGUI m_highestStreakCount;
    public TextMeshProUGUI m_highestStreakXpgain;
    public TextMeshProUGUI m_totalXp;
    public Button m_exitButton;
    public Toggle m_experienceToggle;

    /// <summary>
    /// Resting positions of the value labels; openRoutine starts each label 40 units to the left
    /// and slides it back to these.
    /// </summary>
    private Vector2 m_soulsXpGainOriginPos;
    private Vector2 m_ghostsXpGainOriginPos;
    private Vector2 m_bossesXpGainOriginPos;
    private Vector2 m_highestStreakOriginPos;
    private Vector2 m_totalXpOriginPos;
    private Tweener m_containerPunchTween;
    private Sequence m_soulsTween;
    private Sequence m_ghostsTween;
    private Sequence m_bossesTween;
    private Sequence m_streakTween;
    private Sequence m_totalTween;

    public override void Initialize()
    {
        base.Initialize();
        GameState gameState = m_gameController.gameState;
        int xpFromSouls = gameState.totalSoulsCollected;
        m_soulsCollectedCount.text = gameState.totalSoulsCollected.ToString();
        m_soulsCollectedXpgain.text = string.Format("= {0}", xpFromSouls);
        // Same weights as ExperienceBar: 10 per ghost, 100 per room and 10 per streak point; souls
        // count 1 each.
        int xpFromGhosts = gameState.totalGhostsDefeated * 10;
        m_ghostsDefeatedCount.text = gameState.totalGhostsDefeated.ToString();
        m_ghostsDefeatedXpgain.text = string.Format("= {0}", xpFromGhosts);
        int xpFromRooms = gameState.totalRoomsCleared * 100;
        // The bosses row shows the rooms-cleared count, each worth 100.
        m_bossesDefeatedCount.text = gameState.totalRoomsCleared.ToString();
        m_bossesDefeatedXpgain.text = string.Format("= {0}", xpFromRooms);
        int xpFromStreaks = gameState.highestStreak * 10;
        m_highestStreakCount.text = gameState.highestStreak.ToString();
        m_highestStreakXpgain.text = string.Format("= {0}", xpFromStreaks);
        int totalXp = xpFromSouls + xpFromGhosts + xpFromRooms + xpFromStreaks;
        int xpFromXpPro = (int)(totalXp * m_gameController.gameState.xpPercentBonus);
        totalXp += xpFromXpPro;
        m_totalXp.text = string.Format("= {0}", totalXp);

        // Positions are captured here, so Initialize must run before open; otherwise the origins
        // stay at zero and the labels slide to the anchor origin.
        m_soulsXpGainOriginPos = this.m_soulsCollectedXpgain.rectTransform.anchoredPosition;
        m_ghostsXpGainOriginPos = this.m_ghostsDefeatedXpgain.rectTransform.anchoredPosition;
        m_bossesXpGainOriginPos = this.m_bossesDefeatedXpgain.rectTransform.anchoredPosition;
        m_highestStreakOriginPos = this.m_highestStreakXpgain.rectTransform.anchoredPosition;
        m_totalXpOriginPos = this.m_totalXp.rectTransform.anchoredPosition;
    }

    public void open()
    {
        // The background is only changed once the ExperienceBar has finished.
        if (m_experienceBar.finished)
        {
            m_backgroundCanvasGroup.alpha = 1;
            m_backgroundCanvasGroup.blocksRaycasts = true;
            m_backgroundCanvasGroup.interactable = true;
        }
        m_containerCanvasGroup.alpha = 1;
        m_containerCanvasGroup.blocksRaycasts = true;
        m_containerCanvasGroup.interactable = true;
        StartCoroutine(openRoutine());
    }

    public void close()
    {
        // Paired with the AddListener at the end of openRoutine, so the exit button only responds
        // after the rows have animated in.
        m_exitButton.onClick.RemoveListener(OnExitButton);
        if (m_experienceBar.finished)
        {
            m_backgroundCanvasGroup.alpha = 0;
            m_backgroundCanvasGroup.blocksRaycasts = false;
            m_backgroundCanvasGroup.interactable = false;
        }
        m_containerCanvasGroup.alpha = 0;
        m_containerCanvasGroup.blocksRaycasts = false;
        m_containerCanvasGroup.interactable = false;
    }

    private IEnumerator openRoutine()
    {
        // Kill(true) completes any tweens left from a previous open, so they cannot move the
        // labels after the reset below.
        if (m_containerPunchTween != null && m_containerPunchTween.IsActive())
        {
            m_containerPunchTween.Kill(true);
        }
        if (m_soulsTween != null && m_soulsTween.IsActive())
        {
            m_soulsTween.Kill(true);
        }
        if (m_ghostsTween != null && m_ghostsTween.IsActive())
        {
            m_ghostsTween.Kill(true);
        }
        if (m_bossesTween != null && m_bossesTween.IsActive())
        {
            m_bossesTween.Kill(true);
        }
        if (m_streakTween != null && m_streakTween.IsActive())
        {
            m_streakTween.Kill(true);
        }
        if (m_totalTween != null && m_totalTween.IsActive())
        {
            m_totalTween.Kill(true);
        }

        // Each label is reset 40 units left and fully transparent before it animates in.
        float animTime = 0.25f;
        float offsetX = -40;
        this.m_soulsCollectedXpgain.rectTransform.anchoredPosition = m_soulsXpGainOriginPos + (Vector2.right * offsetX);
        this.m_ghostsDefeatedXpgain.rectTransform.anchoredPosition = m_ghostsXpGainOriginPos + (Vector2.right * offsetX);
        this.m_bossesDefeatedXpgain.rectTransform.anchoredPosition = m_bossesXpGainOriginPos + (Vector2.right * offsetX);
        this.m_highestStreakXpgain.rectTransform.anchoredPosition = m_highestStreakOriginPos + (Vector2.right * offsetX);
        this.m_totalXp.rectTransform.anchoredPosition = m_totalXpOriginPos + (Vector2.right * offsetX);

        this.m_soulsCollectedXpgain.GetComponent<CanvasGroup>().alpha = 0;
        this.m_ghostsDefeatedXpgain.GetComponent<CanvasGroup>().alpha = 0;
        this.m_bossesDefeatedXpgain.GetComponent<CanvasGroup>().alpha = 0;
        this.m_highestStreakXpgain.GetComponent<CanvasGroup>().alpha = 0;
        this.m_totalXp.GetComponent<CanvasGroup>().alpha = 0;

        m_containerPunchTween = this.m_xpDetailsContainer.DOPunchScale(Vector2.one * 0.1f, animTime, 2, 5f);
        // Rows start 0.15 s apart and each lasts 0.25 s, so they overlap; the last row starts
        // about 0.6 s after the punch.
        yield return new WaitForSeconds(0.15f);

        m_soulsTween = DOTween.Sequence();
        m_soulsTween.Insert(0, this.m_soulsCollectedXpgain.rectTransform.DOAnchorPos(m_soulsXpGainOriginPos, animTime).SetEase(Ease.OutBack));
        m_soulsTween.Insert(0, this.m_soulsCollectedXpgain.GetComponent<CanvasGroup>().DOFade(1, animTime));
        yield return new WaitForSeconds(0.15f);

        m_ghostsTween = DOTween.Sequence();
        m_ghostsTween.Insert(0, this.m_ghostsDefeatedXpgain.rectTransform.DOAnchorPos(m_ghostsXpGainOriginPos, animTime).SetEase(Ease.OutBack));
        m_ghostsTween.Insert(0, this.m_ghostsDefeatedXpgain.GetComponent<CanvasGroup>().DOFade(1, animTime));
        yield return new WaitForSeconds(0.15f);

        m_bossesTween = DOTween.Sequence();
        m_bossesTween.Insert(0, this.m_bossesDefeatedXpgain.rectTransform.DOAnchorPos(m_bossesXpGainOriginPos, animTime).SetEase(Ease.OutBack));
        m_bossesTween.Insert(0, this.m_bossesDefeatedXpgain.GetComponent<CanvasGroup>().DOFade(1, animTime));
        yield return new WaitForSeconds(0.15f);

        m_streakTween = DOTween.Sequence();
        m_streakTween.Insert(0, this.m_highestStreakXpgain.rectTransform.DOAnchorPos(m_highestStreakOriginPos, animTime).SetEase(Ease.OutBack));
        m_streakTween.Insert(0, this.m_highestStreakXpgain.GetComponent<CanvasGroup>().DOFade(1, animTime));
        yield return new WaitForSeconds(0.15f);

        m_totalTween = DOTween.Sequence();
        m_totalTween.Insert(0, this.m_totalXp.rectTransform.DOAnchorPos(m_totalXpOriginPos, animTime).SetEase(Ease.OutBack));
        m_totalTween.Insert(0, this.m_totalXp.GetComponent<CanvasGroup>().DOFade(1, animTime));

        m_exitButton.onClick.AddListener(OnExitButton);
    }
    /// <summary>
    /// This only clears m_experienceToggle; the method does not call close itself.
    /// </summary>
    private void OnExitButton()
    {
        m_experienceToggle.isOn = false;
    }
}
