/*
 * Plays a one-scene intro: after 2 s it fades scene 0 in, starts a 30 s upward pan, types one
 * dialogue, then fades out and sets finished. finished is the completion signal, and it is set
 * either 2 s after that fade-out or when Skip's overlay has fully faded in. The next button
 * advances a paragraph only while the arrow shows, and the coroutine shows the arrow whenever the
 * cutscene waits for input.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameDataEditor;
using DG.Tweening;

public class IntroCCCutscene : CnCView
{
    public Cutscene cutscene;

    public CanvasGroup m_overlay;
    public Button m_skipButton;

    public Button nextButton;

    public Animator nextArrow;

    public bool finished = false;

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);

        // correct button position for iPhone X safe area
        if (m_iPhoneX)
        {
            m_skipButton.getRect().anchoredPosition = new Vector2(m_skipButton.getRect().anchoredPosition.x, -14f);
        }

        cutscene.Initialize();
        cutscene.ResetText();
        nextArrow.SetActive(false);
    }

    public override void open()
    {
        AudioController.PlayMusic("Intro Seq", true);

        // Started by name so that Skip can stop it with the same string; renaming the method means
        // changing both strings.
        StartCoroutine("PlayCutscene");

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
        // coroutine stops only when the fade ends.
        m_overlay.alpha = 0f;
        m_overlay.blocksRaycasts = true;
        m_overlay.interactable = true;
        m_overlay.DOFade(1f, 1f).OnComplete(() => {
            StopCoroutine("PlayCutscene");
            finished = true;
        });
    }

    public void Next()
    {
        // Taps are ignored until the arrow is shown, which happens only while the cutscene waits
        // for input.
        if (nextArrow.isActive())
        {
            cutscene.NextParagraph();
        }
    }

    private IEnumerator PlayCutscene()
    {
        finished = false;
        yield return new WaitForSeconds(2f);

        cutscene.SetScene(0, Cutscene.AnchorMode.LOWER_CENTER, Cutscene.Transition.FADE_IN);
        cutscene.panScene(Cutscene.AnchorMode.UPPER_CENTER, 30f, Ease.Linear, Vector2.zero, 10f);

        cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_intro_cc_cutscene_1));

        // Polls once per frame and turns the arrow on when input is awaited; the loop does not
        // turn it off itself.
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput() &&
                !nextArrow.isActive())
            {
                nextArrow.SetActive(true);
            }

            yield return null;
        }

        // Scene -1 is passed with a fade-out transition, and the 2 s wait below gives it time
        // before finished is set.
        cutscene.SetScene(-1, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT);

        cutscene.ResetText();
        nextArrow.SetActive(false);

        yield return new WaitForSeconds(2f);

        finished = true;
    }
}
