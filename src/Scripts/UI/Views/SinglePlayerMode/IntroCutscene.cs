/*
 * Plays the long intro: dialogue 1, then dialogues 4 to 16 in order, over scenes 0 to 5, with
 * pans, screen shakes, sounds and image assets faded in between lines. Each line uses the same
 * wait loop, which polls every frame until the dialogue is complete and shows the next arrow once
 * the cutscene waits for input; Next advances a paragraph only while that arrow shows. A looping
 * shaking sound is grabbed when the ghosts appear and released after dialogue 16 or when the
 * object is disabled. Skip fades an overlay over 1 s, then stops the coroutine by name and sets
 * finished; otherwise finished is set 2 s after the final fade-out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameDataEditor;
using DG.Tweening;

public class IntroCutscene : CnCView
{
    public Cutscene cutscene;

    public CanvasGroup m_overlay;
    public Button m_skipButton;

    public Button nextButton;

    public Animator nextArrow;

    public RectTransform dialogueRect;

    public bool finished = false;

    /// <summary>
    /// Holds at most one grabbed looping sound; it is null when none is playing.
    /// </summary>
    Stem.SoundInstance molliShake;

    /// <summary>
    /// Ends the loop if the view is disabled partway through, for example after Skip stopped the
    /// coroutine before it reached its own ReleaseSFX.
    /// </summary>
    private void OnDisable()
    {
        ReleaseSFX();
    }

    private void ReleaseSFX()
    {
        // Looping is cleared before Stop, then the instance is returned to the SoundManager and
        // nulled, so calling this again does nothing.
        if (molliShake != null)
        {
            molliShake.Looped = false;
            molliShake.Stop();
            Stem.SoundManager.ReleaseSound(molliShake);
            molliShake = null;
        }
    }

    private void PlaySFX()
    {
        // With sound disabled nothing is grabbed, so molliShake stays null and ReleaseSFX has
        // nothing to do.
        if (AudioController.IsSoundEnabled)
        {
            // Releases any earlier instance first, so only one loop plays at a time.
            ReleaseSFX();

            molliShake = Stem.SoundManager.GrabSound("Molly ShakingLoop");
            
            if (molliShake != null)
            {
                molliShake.Looped = true;
                molliShake.Play();
            }
        }
    }

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);

        // correct button position for iPhone X safe area
        if (m_iPhoneX)
        {
            m_skipButton.getRect().anchoredPosition = new Vector2(m_skipButton.getRect().anchoredPosition.x, -14f);

            dialogueRect.anchoredPosition = new Vector2(0, 80f);

            nextArrow.getRect().anchoredPosition = new Vector2(-4f, 20f);
        }

        cutscene.Initialize();
        cutscene.ResetText();
        nextArrow.SetActive(false);
    }

    public override void open()
    {
        AudioController.PlayMusic("Intro Seq", true);

        // The name must match the string passed to StopCoroutine in Skip.
        StartCoroutine("playCutscene");

        m_skipButton.onClick.AddListener(Skip);
        nextButton.onClick.AddListener(Next);
    }

    public override void close()
    {
        m_skipButton.onClick.RemoveListener(Skip);
        nextButton.onClick.RemoveListener(Next);
        
        base.close();
    }

    public void Skip()
    {
        // Listeners come off at once, so more taps cannot start more fades.
        m_skipButton.onClick.RemoveListener(Skip);
        nextButton.onClick.RemoveListener(Next);

        nextArrow.SetActive(false);

        // The overlay snaps to transparent and blocks input, then fades to opaque over 1 s; the
        // coroutine keeps running until the fade ends.
        m_overlay.alpha = 0f;
        m_overlay.blocksRaycasts = true;
        m_overlay.interactable = true;
        m_overlay.DOFade(1f, 1f).OnComplete(() => {
            StopCoroutine("playCutscene");
            finished = true;
        });
    }

    public void Next()
    {
        if (nextArrow.isActive())
        {
            cutscene.NextParagraph();
        }
    }

    private IEnumerator playCutscene()
    {
        finished = false;

        yield return new WaitForSeconds(1f);

        // The first line is typed before any SetScene call, over whatever the cutscene shows after
        // initialize.
        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_1));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        nextArrow.SetActive(false);

        cutscene.SetScene(0, Cutscene.AnchorMode.LOWER_LEFT, Cutscene.Transition.FADE_IN);

        // The pan and the wait share this value, so dialogue 4 starts as the 4 s pan ends.
        float panDuration = 4f;
        cutscene.panScene(Cutscene.AnchorMode.LOWER_RIGHT, panDuration, Ease.OutQuad, Vector2.zero, 0f);

        yield return new WaitForSeconds(panDuration);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_4));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_5));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // Assets are picked by their position in the current display's m_assets; scene 0 uses
        // indices 0 to 5, so its asset order must match these lines.
        m_effectsController.ScreenShake(1f);

        cutscene.currentDisplay.m_assets[0].SetActive(true);

        GameObject molliRun = cutscene.currentDisplay.m_assets[1];
        molliRun.SetActive(true);
        // Alpha is set to 0 before the 0.5 s fade so each asset fades in from transparent whatever
        // colour it starts with; the same pattern repeats below.
        molliRun.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        molliRun.GetComponent<Image>().DOFade(1f, 0.5f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_6));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // Only faded out over 0.25 s; molliRun stays active.
        molliRun.GetComponent<Image>().DOFade(0f, 0.25f);

        GameObject kidYelling = cutscene.currentDisplay.m_assets[2];
        kidYelling.SetActive(true);
        kidYelling.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        kidYelling.GetComponent<Image>().DOFade(1f, 0.5f);

        GameObject molliRideBike = cutscene.currentDisplay.m_assets[5];
        molliRideBike.SetActive(true);
        molliRideBike.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        molliRideBike.GetComponent<Image>().DOFade(1f, 0.5f);

        // Waits as long as molliRun's fade-out before the next pan starts.
        yield return new WaitForSeconds(0.25f);

        panDuration = 4f;
        // The bike moves 150 units left with the same 4 s duration and InQuad ease as this pan, so
        // the two motions stay in step.
        cutscene.panScene(Cutscene.AnchorMode.LOWER_RIGHT, panDuration, Ease.InQuad, Vector2.left * 50f, 0f);
        molliRideBike.getRect().DOAnchorPosX(molliRideBike.getRect().anchoredPosition.x - 150, panDuration).SetEase(Ease.InQuad);

        // Asset 3 replaces asset 4 in scene 0 while dialogue 7 types.
        cutscene.currentDisplay.m_assets[3].SetActive(true);
        cutscene.currentDisplay.m_assets[4].SetActive(false);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_7));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // Each scene change clears the old text and hides the arrow, then waits 2 s before the
        // next line is typed.
        cutscene.SetScene(1, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_8));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        cutscene.SetScene(2, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        // Typed through startTypingDialogue with extra arguments instead of TypeDialogue; the
        // completion loop after it is the same.
        cutscene.startTypingDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_9), -1, true, true);

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        cutscene.SetScene(3, Cutscene.AnchorMode.LOWER_CENTER, Cutscene.Transition.FADE_OUT_IN);
        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        // The 16 s pan is not awaited, so it runs while dialogue 10 types.
        cutscene.panScene(Cutscene.AnchorMode.UPPER_CENTER, 16f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_10));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        cutscene.SetScene(4, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_11));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // In scene 4, asset 0 fades in here and is hidden again once asset 1 appears after the 2 s
        // shake.
        GameObject molliOpen = cutscene.currentDisplay.m_assets[0];
        molliOpen.SetActive(true);
        molliOpen.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        molliOpen.GetComponent<Image>().DOFade(1f, 0.5f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_12));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_13));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        m_effectsController.ScreenShake(2f);

        cutscene.currentDisplay.m_assets[1].SetActive(true);

        molliOpen.SetActive(false);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_14));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        cutscene.SetScene(5, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_15));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // Scene 5 assets by position: 0 is the head with an Animator, 1 is the eyes and 2 is the
        // ghosts.
        GameObject molliHead = cutscene.currentDisplay.m_assets[0];

        GameObject ghostEyes = cutscene.currentDisplay.m_assets[1];
        GameObject ghosts = cutscene.currentDisplay.m_assets[2];

        AudioController.Play("Spawn-Ghost");

        ghostEyes.SetActive(true);
        ghostEyes.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        // The callback runs when the 2 s eye fade completes, while dialogue 16 types and with no
        // wait on it; it starts the laugh, the shaking loop, the head's scared animation and a
        // fade of the ghosts to 0.8 alpha.
        ghostEyes.GetComponent<Image>().DOFade(1f, 2f).OnComplete(() => {
            AudioController.Play("GhostKing-Laugh-Nonloop");

            PlaySFX();

            molliHead.GetComponent<Animator>().Play("scared");

            ghosts.SetActive(true);
            ghosts.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            ghosts.GetComponent<Image>().DOFade(0.8f, 2f);
        });

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_introCutscene_16));

        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // Stops the shaking loop before the final fade-out.
        ReleaseSFX();

        cutscene.SetScene(-1, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT);

        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        // Set 2 s after the fade to scene -1 begins, matching the end of the shorter intro.
        finished = true;
    }
}
