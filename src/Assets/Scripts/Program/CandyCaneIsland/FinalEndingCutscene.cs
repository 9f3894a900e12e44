using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen ending view: plays scenes 0 to 6 in order with typed dialogue, rolls the credits,
/// then sets finished. Skip ends early behind a white fade.
/// </summary>
public class FinalEndingCutscene : CnCView
{
    public Cutscene cutscene;
    public CanvasGroup overlay;
    public Button skipButton;
    public Button nextButton;
    public Animator nextArrow;
    public ScrollRect credits;
    [HideInInspector]
    public bool finished = false;

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);
        if (m_iPhoneX)
        {
            TomUtils.getRect(skipButton).anchoredPosition = new Vector2(TomUtils.getRect(skipButton).anchoredPosition.x, -14f);
        }

        cutscene.Initialize();
        cutscene.ResetText();

        // Hidden at start so Next does nothing until the first dialogue asks for input.
        TomUtils.SetActive(nextArrow, false);
    }

    public override void open()
    {
        // Started by name because Skip stops it with StopCoroutine("PlayCutscene"), and a
        // coroutine can only be stopped by name if it was started by name.
        StartCoroutine("PlayCutscene");

        skipButton.onClick.AddListener(Skip);
        nextButton.onClick.AddListener(Next);
    }

    public override void close()
    {
        Time.timeScale = 1;
        skipButton.onClick.RemoveListener(Skip);
        base.close();
    }

    //Skip the whole cutscene
    public void Skip()
    {
        //Remove skip and next listeners.
        skipButton.onClick.RemoveListener(Skip);
        nextButton.onClick.RemoveListener(Next);
        
        //Immediately drop to whiteout
        TomUtils.SetActive(nextArrow, false);

        // Starting from 0 makes the fade run the full range in one second. Blocking raycasts keeps
        // buttons from reacting during the fade.
        overlay.alpha = 0;
        overlay.blocksRaycasts = true;
        overlay.interactable = true;
        overlay.DOFade(1f, 1f).OnComplete(delegate ()
        {
            // The coroutine is stopped only once the overlay is opaque, so the cutscene keeps
            // playing underneath until it is hidden.
            StopCoroutine("PlayCutscene");
            finished = true;
        });
    }

    public void Next()
    {
        // The arrow is visible only while the dialogue waits for input, so taps at any other time
        // are ignored.
        if (TomUtils.isActive(nextArrow))
        {
            cutscene.NextParagraph();
        }
    }

    private IEnumerator PlayCutscene()
    {
        // Reset so a replay is not read as already done.
        finished = false;

        //On initialize, fade in
        AudioController.PlayMusic("Outro", true);
        // The overlay colour is set here, so both this fade-in and the fade in Skip use white.
        overlay.GetComponent<Image>().color = Color.white;
        overlay.alpha = 1;
        overlay.blocksRaycasts = true;
        overlay.interactable = true;
        overlay.DOFade(0f, 2f).OnComplete(delegate ()
        {
            // Input is released only once the overlay is fully clear, two seconds in.
            overlay.blocksRaycasts = false;
            overlay.interactable = false;
        });

        // The first scene starts while the overlay is still halfway through its fade.
        yield return new WaitForSeconds(1f);

        //============ CUTSCENE START... ============//

        //Heath Socket Nodes
        cutscene.SetScene(0, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
        var background = cutscene.currentDisplay.getAsset<WavySprite>("Background");
        background.tint = new Color(1f, 1f, 1f, 0f);
        // WavySprite has no fade helper, so its tint is tweened through a getter and setter, from
        // alpha 0 to 1 over one second.
        DOTween.To(() => background.tint, (x) => background.tint = x, Color.white, 1f);

        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_1));
        // Each dialogue loop shows the arrow once input is awaited. The arrow stays up until the
        // loop ends and is hidden before each transition.
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }

            yield return null;
        }

        TomUtils.SetActive(nextArrow, false);
        DOTween.To(() => background.tint, (x) => background.tint = x, new Color(1f, 1f, 1f, 0f), 2f);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        //Mister Toffee
        cutscene.SetScene(1, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_2));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }

            yield return null;
        }


        TomUtils.SetActive(nextArrow, false);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        //Peppermint
        cutscene.SetScene(2, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_3));
        // Assets belong to the current display, so they must be fetched before the next SetScene
        // replaces it.
        Image peppermintBG = cutscene.currentDisplay.getAsset<Image>("Background");
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }

            yield return null;
        }
        TomUtils.SetActive(nextArrow, false);

        var peppermintClosedEyes = cutscene.currentDisplay.getAsset<CanvasGroup>("PeppermintClosedEyes");
        peppermintClosedEyes.DOFade(1f, 2f);

        var peppermintSparkles = cutscene.currentDisplay.getAsset<ParticleSystem>("PeppermintSparkles");
        TomUtils.SetActive(peppermintSparkles, true);

        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_4));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }
            yield return null;
        }
        var startColor = Color.white;
        var targetColor = new Color(1f, 1f, 1f, 0f);
        // A particle start colour can't be tweened directly, so a local Color is tweened and
        // copied into the main module every update. It starts after 1s and reaches transparent at
        // 3s.
        DOTween.To(() => startColor, (x) => startColor = x, targetColor, 2f).SetDelay<TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions>>(1f)
        .OnUpdate<TweenerCore<Color, Color, DG.Tweening.Plugins.Options.ColorOptions>>(() =>
        {
            ParticleSystem.MainModule psMain = peppermintSparkles.main;
            psMain.startColor = startColor;
        });

        var molliEmptyHands = cutscene.currentDisplay.getAsset<CanvasGroup>("MolliEmptyHands");
        // The handle is kept so the fade can be forced to finish if this dialogue ends before the
        // 1s delay plus 2s fade.
        var molliHandsFade = molliEmptyHands.DOFade(1f, 2f).SetDelay<Tweener>(1f).OnComplete(delegate ()
        {
            TomUtils.SetActive(peppermintBG, false);
            TomUtils.SetActive(peppermintClosedEyes, false);
        });

        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_5));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }
            yield return null;
        }

        //Kill tween if you're a slow reader
        if (molliHandsFade != null && molliHandsFade.IsActive())
        {
            // Kill(true) completes the tween rather than dropping it, so its OnComplete still
            // hides the Peppermint background and closed eyes before the scene fades.
            molliHandsFade.Kill(true);
        }

        TomUtils.SetActive(peppermintSparkles, false);
        TomUtils.SetActive(nextArrow, false);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        //Candy King
        cutscene.SetScene(3, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_6));
        var helpingCandyKing = cutscene.currentDisplay.getAsset<Image>("HelpingCandyKing");
        var talkCandyKing = cutscene.currentDisplay.getAsset<CanvasGroup>("TalkingToCandyKing");
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }
            yield return null;
        }
        TomUtils.SetActive(nextArrow, false);

        // The helping image is hidden only once the talking image is fully opaque, so no gap shows
        // between them.
        talkCandyKing.DOFade(1f, 1f).OnComplete(delegate ()
        {
            TomUtils.SetActive(helpingCandyKing, false);
        });
        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_7));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }
            yield return null;
        }
        TomUtils.SetActive(nextArrow, false);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        //Sammi at Hospital
        cutscene.SetScene(4, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_8));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }
            yield return null;
        }
        TomUtils.SetActive(nextArrow, false);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        //Molli Burned
        cutscene.SetScene(5, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
        cutscene.TypeDialogue(new GameDataEditor.GDEDialogueData(GameDataEditor.GDEItemKeys.Dialogue_finalEndingCutscene_9));
        while (!cutscene.DialogueComplete())
        {
            if (cutscene.IsWaitingForInput())
            {
                //Show next arrow
                if (!TomUtils.isActive(nextArrow))
                {
                    TomUtils.SetActive(nextArrow, true);
                }
            }
            yield return null;
        }
        TomUtils.SetActive(nextArrow, false);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        //Credits
        credits.normalizedPosition = Vector2.up;
        float y = 0;
        float duration = 40f; //how many seconds for the credits to roll                
        float delta = 0;
        float percentComplete = 0;
        while (percentComplete < 1)
        {
            // Progress is computed before delta grows, so the first frame sits at the top. At
            // delta 20, progress is 0.5 and y is 0.5. Mathf.Lerp clamps, so an overshoot on the
            // last frame stays at 0.
            percentComplete = delta / duration;
            delta += Time.deltaTime;
            y = Mathf.Lerp(1, 0, percentComplete);
            credits.normalizedPosition = new Vector2(0, y);
            yield return null;
        }
        yield return new WaitForSeconds(2f);

        var creditCanvas = credits.GetComponent<CanvasGroup>();
        creditCanvas.DOFade(0f, 2f);
        yield return new WaitForSeconds(2f);

        cutscene.SetScene(6, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);

        // The last scene is held for ten seconds before fading.
        yield return new WaitForSeconds(10f);
        cutscene.FadeScene();
        yield return new WaitForSeconds(2f);

        finished = true;
    }
}
