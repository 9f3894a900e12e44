/*
 * Shows a soul count that follows either the current run's collected souls or the player's saved
 * total, chosen by m_showsOnlyGameSoulsCollected. Start reads the starting value. Update then
 * polls that source every frame and redraws the label when the number changes. createRewardFlow
 * pauses this polling, tweens the shown number up to a new total and spawns currency particles
 * that fly to m_hitPoint. Each particle that arrives makes the counter punch and play a tally
 * sound. When the tween ends, polling resumes or stays off, as the caller chose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;
using NaughtyAttributes;

public class SoulCounterView : ViewComponent
{
    #region Variables

    [BoxGroup("EXTERNAL")] public bool m_showsOnlyGameSoulsCollected = false;
    [BoxGroup("EXTERNAL")] public TextMeshProUGUI m_soulAmountLabel = null;
    [BoxGroup("EXTERNAL")] public Transform m_hitPoint = null;
    [BoxGroup("EXTERNAL")] public Transform m_rewardPrefab = null;

    private int m_amount = 0;
    /// <summary>
    /// While this is false, Update does not overwrite the number that the reward tween is
    /// animating.
    /// </summary>
    private bool m_update = false;
    private Tweener m_increaseAmountTween = null;
    private Tweener m_punchTween = null;
    private Vector2 m_originPosition = Vector2.zero;

    #endregion

    // ------
    // SETUPS
    // ------

    private void Start()
    {
        Initialize();

        m_update = true;
        // Saved position that every punch starts from, so repeated punches cannot drift the
        // counter away.
        m_originPosition = rect.position;

        if (m_showsOnlyGameSoulsCollected)
        {
            GameState gameState = m_gameController.gameState;
            m_amount = gameState.totalSoulsCollected;
        }
        else
        {
            PlayerData playerData = m_dataController.playerData;
            m_amount = playerData.souls;
        }

        refresh();
    }

    #region Updates

    public void Update()
    {
        if (!m_update)
            return;

        if (m_showsOnlyGameSoulsCollected)
        {
            GameState gameState = m_gameController.gameState;
            animateAmount(gameState.totalSoulsCollected);
        }
        else
        {
            PlayerData playerData = m_dataController.playerData;
            animateAmount(playerData.souls);
        }
    }

    /// <summary>
    /// Jumps straight to the target and only redraws when the value has changed, so it does not
    /// rewrite the label every frame.
    /// </summary>
    private void animateAmount(int p_target)
    {
        if (m_amount != p_target)
        {
            m_amount = p_target;
            refresh();
        }
    }

    private void refresh()
    {
        // N0 adds group separators and no decimals, so 12345 shows as 12,345 under an English
        // culture.
        if (m_soulAmountLabel)
            m_soulAmountLabel.text = m_amount.ToString("N0");
    }

    // ---------
    // BEHAVIORS
    // ---------

    public void createRewardFlow(int p_given, int p_total, RectTransform p_startRect, bool p_updateAfterAnimation = true)
    {
        createRewardFlow(p_given, p_total, p_startRect.position, p_updateAfterAnimation);
    }

    public void createRewardFlow(int p_given, int p_total, Vector2 p_position, bool p_updateAfterAnimation = true)
    {
        if (m_increaseAmountTween == null || !m_increaseAmountTween.IsActive())
        {
            m_update = false;
            // After a 1 second delay the number counts linearly to p_total over 1 second and
            // refreshes the label on each step. At the end polling resumes only if
            // p_updateAfterAnimation is true.
            m_increaseAmountTween = DOTween.To(() => m_amount, x => m_amount = x, p_total, 1f).SetEase(Ease.Linear).SetDelay(1f).OnUpdate(refresh).OnComplete(() => m_update = p_updateAfterAnimation);
        }
        else
        {
            m_update = false;
            // While a count is already running, it restarts from the value shown now toward the
            // new total, with 0.5 seconds more than the old duration.
            m_increaseAmountTween.ChangeValues(m_amount, p_total, m_increaseAmountTween.Duration(true) + 0.5f);
        }

        // One particle per five souls, clamped to 1 through 5. For example, 3 gives 1, 17 gives
        // 3.4 floored to 3, and 100 gives 5.
        int prefabsToSpawn = Mathf.FloorToInt(Mathf.Clamp(p_given / 5f, 1f, 5f));
        StartCoroutine(animateRewardFlow2(prefabsToSpawn, p_position));
    }

    private IEnumerator animateRewardFlow2(int p_prefabsToSpawn, Vector2 p_startPoint)
    {
        float maxDistance = 1f;
        float randSeconds = 0;

        for (int i = 0; i < p_prefabsToSpawn; i++)
        {
            yield return new WaitForSeconds(Random.Range(0.01f, 0.1f));

            Transform reward = Instantiate(m_rewardPrefab);
            // The particle is parented without keeping its world position, then placed at the
            // start point in world space.
            reward.SetParent(transform, false);
            reward.position = p_startPoint;

            // Each particle first scatters to a random point within 1 unit of the start, then goes
            // on to the hit point, with a random 0.25 to 0.5 second value for the second leg.
            Vector2 randomPoint = p_startPoint + Random.insideUnitCircle * maxDistance;
            randSeconds = Random.Range(0.25f, 0.5f);

            CurrencyParticle currencyParticle = reward.GetComponent<CurrencyParticle>();
            currencyParticle.move(randomPoint, 0.5f, m_hitPoint.position, randSeconds, OnComplete);
        }
    }

    /// <summary>
    /// Called once for each particle that arrives. The previous punch is completed and the position
    /// reset, so overlapping arrivals all punch from the same origin.
    /// </summary>
    private void OnComplete()
    {
        if (m_punchTween != null && m_punchTween.IsActive())
            m_punchTween.Kill(true);

        //Animate Points
        transform.position = m_originPosition;
        m_punchTween = transform.DOPunchPosition(Vector2.right, 0.1f, 10, 1f, false);
        AudioController.Play("Tally-Ecto");
    }

    #endregion
}
