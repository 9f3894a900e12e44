/*
 * Level-up screen that walks the player through one level's rewards in a fixed order: souls,
 * ectoplasm, CP, charm, heart spirits, then flashlight. Each step appears only when the level's
 * progression data has that reward, and an optional mystery charm from a loot box follows.
 * Initialize must run before showRewards, which resets the child popups and layout and starts the
 * coroutine that drives the steps. The coroutine waits on two flags that are set by the buttons
 * and by the loot box collection, and it clears them between steps. Callers can poll finished to
 * learn when the sequence has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class LevelUpRewardPopup : ViewComponent
{
    public CpRewardPopup m_cpRewardPopup;
    public CharmRewardPopup m_charmRewardPopup;
    public FlashlightRewardPopup m_flashlightRewardPopup;
    public HeartSpiritRewardPopup m_heartSpiritRewardPopup;
    public SoulRewardPopup m_soulRewardPopup;
    public EctoplasmRewardPopup m_ectoplasmRewardPopup;
    public LootBoxRewardView m_lootBoxRewardView; //drop from generic gift for Level Ups

    public TextMeshProUGUI m_levelXUnlockable; // LVL X UNLOCKABLE
    public TextMeshProUGUI m_subHeader; // CHARM OBTAINED, FLASHLIGHT OBTAINED, etc...
    public RectTransform m_container;
    public CanvasGroup m_background;
    public Image m_overlay;
    public Button m_nextButton;
    public Button m_finishButton;

    /// <summary>
    /// These flags are polled by showRewardsRoutine, set by the button handlers and by
    /// OnCollectCharm, and reset by the routine before each wait.
    /// </summary>
    private bool m_nextPressed = false;
    private bool m_finishPressed = false;
    private bool m_finished = false;

    /// <summary>
    /// Captured in Initialize and restored on each showRewards, because the loot box slide-in and
    /// slide-out move the loot box view.
    /// </summary>
    private Vector2 levelUpRewardPopupOriginalPos;
    private Vector2 lootBoxRewardPopupOriginalPos;
    /// <summary>
    /// Becomes true only after the last step of showRewardsRoutine, and is reset on each
    /// showRewards.
    /// </summary>
    public bool finished
    {
        get { return m_finished; }
    }

    private GameDataEditor.GDELevelProgressionData m_levelProgressData;

    /// <summary>
    /// reinit runs before the positions are read, so the child popups are initialized first. The
    /// listeners are cleared before being added, so repeated calls do not register the handlers
    /// twice.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        reinit();
        levelUpRewardPopupOriginalPos = m_container.anchoredPosition;
        lootBoxRewardPopupOriginalPos = m_lootBoxRewardView.getRect().anchoredPosition;
        m_nextButton.onClick.RemoveAllListeners();
        m_finishButton.onClick.RemoveAllListeners();
        m_nextButton.onClick.AddListener(OnNextButton);
        m_finishButton.onClick.AddListener(OnFinishButton);
    }

    /// <summary>
    /// Only three popups are hidden here; showRewardsRoutine hides all of them when it starts.
    /// </summary>
    private void reinit()
    {
        m_finished = false;
        m_cpRewardPopup.Initialize();
        m_charmRewardPopup.Initialize();
        m_flashlightRewardPopup.Initialize();
        m_heartSpiritRewardPopup.Initialize();
        m_soulRewardPopup.Initialize();
        m_ectoplasmRewardPopup.Initialize();
        m_lootBoxRewardView.Initialize();

        m_cpRewardPopup.gameObject.SetActive(false);
        m_charmRewardPopup.gameObject.SetActive(false);
        m_flashlightRewardPopup.gameObject.SetActive(false);
    }

    public void showRewards(int p_level)
    {
        reinit();
        m_finished = false;
        // A white overlay at zero alpha; it is faded up and back between steps as a flash that
        // covers the switch between popups.
        m_overlay.color = new Color(1f, 1f, 1f, 0f);
        m_levelProgressData = PlayerUtils.getLevelProgressData(p_level);
        m_nextPressed = false;
        m_finishPressed = false;
        // The background starts transparent and is faded in by the routine.
        m_background.alpha = 0;
        m_container.transform.localScale = Vector3.one;
        m_container.gameObject.SetActive(true);
        m_container.anchoredPosition = levelUpRewardPopupOriginalPos;
        m_lootBoxRewardView.getRect().anchoredPosition = lootBoxRewardPopupOriginalPos;
        TomUtils.SetActive(m_lootBoxRewardView, false);
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject.
        gameObject.SetActive(true);

        m_levelXUnlockable.text = string.Format("LVL <color=white>{0}</color> UNLOCKABLE", p_level);
        StartCoroutine(showRewardsRoutine());
    }

    private void setRewardPopupsInactive()
    {
        m_cpRewardPopup.gameObject.SetActive(false);
        m_charmRewardPopup.gameObject.SetActive(false);
        m_flashlightRewardPopup.gameObject.SetActive(false);
        m_heartSpiritRewardPopup.gameObject.SetActive(false);
        m_soulRewardPopup.gameObject.SetActive(false);
        m_ectoplasmRewardPopup.gameObject.SetActive(false);
        m_lootBoxRewardView.gameObject.SetActive(false);
    }

    private IEnumerator showRewardsRoutine()
    {
        setRewardPopupsInactive();

        m_background.DOFade(1f, 0.25f);
        // Fades the backdrop in and gives the container a short scale punch as the screen opens.
        m_container.DOPunchScale(Vector2.one * 0.1f, 0.25f, vibrato: 2, elasticity: 5);

        // +SOULS POPUP
        if (m_levelProgressData.soulReward > 0)
        {
            setRewardPopupsInactive();

            m_subHeader.text = "SOULS OBTAINED";
            m_soulRewardPopup.gameObject.SetActive(true);
            m_nextButton.gameObject.SetActive(true);
            m_finishButton.gameObject.SetActive(false);
            m_soulRewardPopup.setSoulIncrease(m_levelProgressData.soulReward);

            AudioController.Play("UI-Whoosh");
            while (!m_nextPressed) // wait until next button is pressed
            {
                yield return null;
            }

            // The souls are granted only after Next is pressed.
            m_soulRewardPopup.giveSouls();

            // SOUL FLOW + FADEOUT
            m_overlay.DOFade(1f, 0.25f);
            yield return new WaitForSeconds(0.25f);
            m_overlay.DOFade(0f, 0.25f);
        }

        setRewardPopupsInactive();
        // Clearing the flag here keeps the press that ended this step from also skipping the next
        // one.
        m_nextPressed = false;

        // +ECTOPLASM POPUP
        if (m_levelProgressData.ectoplasmReward > 0)
        {
            setRewardPopupsInactive();

            m_subHeader.text = "ECTOPLASM OBTAINED";
            m_ectoplasmRewardPopup.gameObject.SetActive(true);
            m_nextButton.gameObject.SetActive(true);
            m_finishButton.gameObject.SetActive(false);
            m_ectoplasmRewardPopup.setEctoplasmIncrease(m_levelProgressData.ectoplasmReward);

            AudioController.Play("UI-Whoosh");
            while (!m_nextPressed) // wait until next button is pressed
            {
                yield return null;
            }

            m_ectoplasmRewardPopup.giveEctoplasm();

            // SOUL FLOW + FADEOUT
            m_overlay.DOFade(1f, 0.25f);
            yield return new WaitForSeconds(0.25f);
            m_overlay.DOFade(0f, 0.25f);

        }
        
        setRewardPopupsInactive();
        m_nextPressed = false;

        // LVL X - CP INCREASE POPUP
        if (m_levelProgressData.cpReward > 0)
        {
            m_subHeader.text = "MAX CP INCREASED";
            m_cpRewardPopup.gameObject.SetActive(true);
            m_nextButton.gameObject.SetActive(true);
            m_finishButton.gameObject.SetActive(false);
            // Unlike souls and ectoplasm, the CP increase is applied and saved as soon as this
            // step is shown.
            m_cpRewardPopup.setCpIncrease(m_levelProgressData.cpReward);

            AudioController.Play("UI-Whoosh");
            while (!m_nextPressed)
            {
                yield return null;
            }

            m_overlay.DOFade(1f, 0.25f);
            yield return new WaitForSeconds(0.25f);
            m_overlay.DOFade(0f, 0.25f);
        }

        setRewardPopupsInactive();
        m_nextPressed = false;

        // LVL X - CHARM POPUP
        if (!m_levelProgressData.charmReward.Equals("none"))
        {
            m_subHeader.text = "NEW CHARM AVAILABLE";
            m_charmRewardPopup.gameObject.SetActive(true);
            m_nextButton.gameObject.SetActive(true);
            m_finishButton.gameObject.SetActive(false);
            m_charmRewardPopup.setCharm(m_levelProgressData.charmReward);

            AudioController.Play("UI-Whoosh");
            while (!m_nextPressed)
            {
                yield return null;
            }
            // Grants ectoplasm only when setCharm found a duplicate; otherwise the amount is 0 and
            // nothing happens.
            m_charmRewardPopup.giveEctoplasm();

            m_overlay.DOFade(1f, 0.25f);
            yield return new WaitForSeconds(0.25f);
            m_overlay.DOFade(0f, 0.25f);
        }

        setRewardPopupsInactive();
        m_nextPressed = false;
        // LEVEL X - HEART SPIRIT POPUP
        if (m_levelProgressData.heartSpiritReward > 0)
        {
            m_subHeader.text = "COLLECTED HEART SPIRIT";
            m_heartSpiritRewardPopup.gameObject.SetActive(true);
            m_nextButton.gameObject.SetActive(true);
            m_finishButton.gameObject.SetActive(false);
            m_heartSpiritRewardPopup.setHeartSpiritIncrease(m_levelProgressData.heartSpiritReward);

            AudioController.Play("UI-Whoosh");
            while (!m_nextPressed)
            {
                yield return null;
            }

            m_overlay.DOFade(1f, 0.25f);
            yield return new WaitForSeconds(0.25f);
            m_overlay.DOFade(0f, 0.25f);
        }

        setRewardPopupsInactive();
        // The finish flag is cleared as well, because the flashlight step may wait on it.
        m_finishPressed = false;
        m_nextPressed = false;
        // LVL X - FLASHLIGHT POPUP
        if (!m_levelProgressData.flashlightReward.Equals("none"))
        {
            m_subHeader.text = "NEW FLASHLIGHT AVAILABLE";
            m_flashlightRewardPopup.gameObject.SetActive(true);
            // When a mystery reward follows, this step shows Next; otherwise it shows Finish as
            // the last button of the sequence.
            m_nextButton.gameObject.SetActive(m_levelProgressData.mysteryReward);
            m_finishButton.gameObject.SetActive(!m_levelProgressData.mysteryReward);
            // SetFlashlight is called without p_purchase, so it reports either an unlock or a
            // duplicate.
            m_flashlightRewardPopup.SetFlashlight(m_levelProgressData.flashlightReward);

            AudioController.Play("UI-Whoosh");

            if (m_levelProgressData.mysteryReward)
            {
                while (!m_nextPressed)
                {
                    yield return null;
                }
            }
            else
            {
                while (!m_finishPressed)
                {
                    yield return null;
                }
            }
            
        }

        // Closing: flash the overlay, hide the container while the overlay covers it, then fade
        // the overlay and the backdrop out together over dissolveTime.
        m_overlay.DOFade(1f, 0.25f);
        yield return new WaitForSeconds(0.25f);

        float dissolveTime = 0.25f;
        
        m_container.gameObject.SetActive(false);
        m_overlay.DOFade(0f, dissolveTime);
        m_background.DOFade(0f, dissolveTime);
        yield return new WaitForSeconds(dissolveTime);
        
        // Cleared so the press that closed the last step does not also end the wait for the
        // mystery reward.
        m_finishPressed = false;
        m_nextPressed = false;

        // MYSTERY REWARD
        if (m_levelProgressData.mysteryReward)
        {
            // This wait ends only when the slide-out in OnCollectCharm completes and sets the
            // finish flag.
            openLootBoxRewardView();
            while (!m_finishPressed)
            {
                yield return null;
            }
        }

        
        // button is pressed
        m_finished = true;
        gameObject.SetActive(false);
        // reset CPMenu
        m_container.gameObject.SetActive(true);

    }

    /// <summary>
    /// Draws a charm from the generic gift drop table using the game controller's percentage bonus
    /// and shows it in the loot box view. It also subscribes OnCollectCharm to the view's Collected
    /// event and makes the view visible and clickable.
    /// </summary>
    private void openLootBoxRewardView()
    {
        DropItemCharm charmReward = m_dataController.playerData.dropTables.GetGenericGiftDrop(m_gameController.GetPercentageBonus());
        m_lootBoxRewardView.gameObject.SetActive(true);
        m_lootBoxRewardView.setupCharmReward(m_dataController.playerData.charmData.GetCharmState(charmReward.id), true);
        m_lootBoxRewardView.Collected += OnCollectCharm;

        CanvasGroup canvasGroup = m_lootBoxRewardView.GetComponent<CanvasGroup>();
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;

        // This position is read before the view is moved, so it is the position restored by
        // showRewards.
        Vector2 originalPosition = m_lootBoxRewardView.getRect().anchoredPosition;
        // Places the view just below the screen and slides it up. With a target height of 1920 and
        // a view height of 400, y starts at -960 - 200 = -1160.
        m_lootBoxRewardView.getRect().anchoredPosition = new Vector2(0, -m_viewController.targetScreenSize.y * 0.5f - m_lootBoxRewardView.getRect().sizeDelta.y * 0.5f);
        
        m_lootBoxRewardView.getRect().DOAnchorPosY(originalPosition.y, 1f).SetEase(Ease.OutBack);

    }
    private void OnCollectCharm()
    {


        // Fades the view out over 0.8s while it slides back to the same off-screen spot that
        // openLootBoxRewardView starts from.
        CanvasGroup lootBoxCanvasGroup = m_lootBoxRewardView.GetComponent<CanvasGroup>();
        lootBoxCanvasGroup.DOFade(0, 0.8f);
        Vector2 originalPosition = new Vector2(0, -m_viewController.targetScreenSize.y * 0.5f - m_lootBoxRewardView.getRect().sizeDelta.y * 0.5f);
        m_lootBoxRewardView.getRect().DOAnchorPosY(originalPosition.y, 1f).SetEase(Ease.InBack).OnComplete(() =>
        {
            // The flags are set only when the slide-out completes, so the routine keeps waiting
            // until the view is off screen and hidden.
            m_nextPressed = true;
            m_finishPressed = true;
            lootBoxCanvasGroup.interactable = false;
            lootBoxCanvasGroup.blocksRaycasts = false;
            m_lootBoxRewardView.gameObject.SetActive(false);
        });
        
    }

    /// <summary>
    /// Both button handlers set both flags, so whichever wait loop is active ends when either
    /// button is pressed.
    /// </summary>
    private void OnNextButton()
    {
        m_nextPressed = true;
        m_finishPressed = true;
    }

    private void OnFinishButton()
    {
        m_nextPressed = true;
        m_finishPressed = true;
    }



}
