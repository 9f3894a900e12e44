/*
 * Plays the game's ending as a scripted run of illustrated scenes with typed dialogue, then sets a
 * public flag for other code to poll. open starts the music, launches the playCutscene coroutine
 * by name and hooks up the skip and next buttons; close removes those listeners. The coroutine
 * moves the Cutscene object through scene indices 0 to 4 and then -1, typing seventeen dialogue
 * entries and tweening assets from currentDisplay by fixed index or key between them. Next only
 * advances a paragraph while the arrow is visible, and the coroutine shows the arrow whenever the
 * dialogue waits for input. Skip fades a full-screen overlay in and then stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using GameDataEditor;
using DG.Tweening;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EndingCutscene : CnCView {
	
	public Cutscene cutscene;
	public CanvasGroup m_overlay;
	public Button m_skipButton;
	public Button nextButton;
	public Animator nextArrow;
	/// <summary>
	/// Set false when the coroutine starts, and set true either at the coroutine's end or when the
	/// Skip fade completes; this class never reads it.
	/// </summary>
	[HideInInspector] public bool finished;

	// =================================================================================
	#region INIT METHODS

	public override void initialize(ApplicationController p_controller) {
		base.initialize(p_controller);
		// Keeps the skip button's x and moves only its anchored y to -14 when m_iPhoneX is set.
		if(m_iPhoneX) {
			TomUtils.getRect(m_skipButton).anchoredPosition = new Vector2(TomUtils.getRect(m_skipButton).anchoredPosition.x, -14);
		}
		cutscene.Initialize();
		cutscene.ResetText();
		// The arrow starts hidden, so Next ignores taps until the coroutine first sees the
		// dialogue waiting for input.
		nextArrow.SetActive(false);
	}

	public override void open() {
		AudioController.PlayMusic("Outro");
		// Started by name because Skip stops it with StopCoroutine("playCutscene"), and Unity's
		// string overload only stops coroutines that were started by string, so both names must
		// match.
		StartCoroutine("playCutscene");
		m_skipButton.onClick.AddListener(Skip);
		nextButton.onClick.AddListener(Next);
	}

	public override void close() {
		m_skipButton.onClick.RemoveListener(Skip);
		nextButton.onClick.RemoveListener(Next);
		base.close();
	}

	#endregion
	// =================================================================================
	#region BUTTON CALLBACKS
	public void Skip() {
		// Listeners are removed first, so taps during the one-second fade can neither advance text
		// nor start a second fade.
		m_skipButton.onClick.RemoveListener(Skip);
		nextButton.onClick.RemoveListener(Next);
		nextArrow.SetActive(false);

		// The overlay starts transparent but blocks raycasts at once, so the UI beneath stops
		// taking clicks while it fades to opaque.
		m_overlay.alpha = 0;
		m_overlay.blocksRaycasts = true;
		m_overlay.interactable = true;
		m_overlay.DOFade(1, 1).OnComplete(() => {
			// The coroutine keeps typing during the fade and is stopped only once the overlay is
			// fully opaque.
			StopCoroutine("playCutscene");
			finished = true;
		});
	}

	public void Next() {
		// The coroutine only turns the arrow on while the dialogue waits for input, so taps while
		// text is still typing are ignored.
		if (nextArrow.isActive()) {
			cutscene.NextParagraph();
		}
	}

	/// <summary>
	/// Each dialogue step calls TypeDialogue, then polls once per frame until DialogueComplete,
	/// showing the arrow whenever input is awaited. Assets are fetched by position in
	/// currentDisplay.m_assets, so each scene's asset order must match these indices.
	/// </summary>
	private IEnumerator playCutscene() {
		finished = false;

		yield return new WaitForSeconds(1);

		cutscene.SetScene(0, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_IN);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_1));

		// Get references
		GameObject backgroundObj = cutscene.currentDisplay.m_assets[0];
		RectTransform backgroundRect = backgroundObj.transform as RectTransform;
		GameObject kingObj = cutscene.currentDisplay.m_assets[1];
		RectTransform kingRect = kingObj.transform as RectTransform;

		// The authored positions are saved as tween targets before both assets are moved away.
		Vector2 targetBackgroundPos = backgroundRect.anchoredPosition;
		Vector2 targetKingPos = kingRect.anchoredPosition;

		// Start assets offscreen
		backgroundRect.anchoredPosition = new Vector2(-backgroundRect.sizeDelta.x * 0.25f, 0);
		// Example: with displaySize.x 1000 and a king 400 wide, the king starts at x = 1000 - 200
		// = 800; a background 2000 wide starts at x = -500, y = 0. Both tween back over 8 seconds
		// without being awaited, so the pan runs alongside the typing.
		kingRect.anchoredPosition = new Vector2(cutscene.displaySize.x - kingRect.sizeDelta.x * 0.5f, kingRect.anchoredPosition.y);

		// Parallax scrolling
		float panDuration = 8;
		backgroundRect.DOAnchorPos(targetBackgroundPos, panDuration);
		kingRect.DOAnchorPos(targetKingPos, panDuration);

		// These loops only ever turn the arrow on; it is hidden again at scene changes.
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_2));
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_3));
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}

		// New scene
		cutscene.SetScene(1, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
		// Old text is cleared before the 2-second wait that covers the scene transition.
		cutscene.ResetText();
		nextArrow.SetActive(false);
		yield return new WaitForSeconds(2);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_4));

		GameObject backgroundObject = cutscene.currentDisplay.assetMap["Background"];
		WavySprite bg = backgroundObject.GetComponent<WavySprite>();
		bg.tint = new Color(1, 1, 1, 0);
		// The tint is tweened through a getter and setter pair, going from transparent white to
		// opaque white over 2 seconds.
		Tweener fadeBG = DOTween.To(() => bg.tint, x => bg.tint = x, Color.white, 2);

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		// Kill(true) completes the tween at its end value; a new 2-second fade of alpha to 0 then
		// runs alongside the scene change, keeping red, green and blue at 1.
		fadeBG.Kill(true);
		bg.tint = new Color(1, 1, 1, 1);
		fadeBG = DOTween.To(() => bg.tint.a, x => bg.tint = new Color(1, 1, 1, x), 0, 2);

		// New scene
		cutscene.SetScene(2, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
		cutscene.ResetText();
		nextArrow.SetActive(false);
		yield return new WaitForSeconds(2);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_5));
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}


		// New scene
		GameObject sceneObj = cutscene.currentDisplay.m_assets[1];
		// In this scene, assets 1, 2 and 3 fade in one after another as layers over asset 0, and
		// each lower layer is hidden only after the layer above is fully opaque.
		Image sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		Tweener sceneColor = sceneImage.DOFade(1, 1);

		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_6));
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;
		// Asset 0 is hidden only after asset 1 fully covers it, so the change never shows through.
		cutscene.currentDisplay.m_assets[0].SetActive(false);
		GameObject lastSceneObj = sceneObj;

		sceneObj = cutscene.currentDisplay.m_assets[2];
		sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 2);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_7));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;
		// The previous layer is turned off now that the new layer covers it.
		lastSceneObj.SetActive(false);
		lastSceneObj = sceneObj;

		sceneObj = cutscene.currentDisplay.m_assets[3];
		sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 2);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_8));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		nextArrow.SetActive(false);
		sceneColor.Kill(true);
		sceneImage.color = Color.white;
		// The arrow is hidden and the text cleared before a one-second pause and the next scene
		// change.
		cutscene.ResetText();
		yield return new WaitForSeconds(1);



		// New scene
		cutscene.SetScene(3, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
		cutscene.ResetText();
		yield return new WaitForSeconds(2);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_9));
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		nextArrow.SetActive(false);
		yield return new WaitForSeconds(2);

		// The alpha of asset 7 is not set here, so it starts from the value in the scene asset. It
		// fades to 0 over 2 seconds, starting 0.06 seconds after dialogue 10 begins typing.
		GameObject whiteOverlay = cutscene.currentDisplay.m_assets[7];
		Image whiteOverlayImage = whiteOverlay.GetComponent<Image>();
		whiteOverlay.SetActive(true);

		sceneObj = cutscene.currentDisplay.m_assets[1];
		sceneImage = sceneObj.GetComponent<Image>();
		// Asset 1 is shown without resetting its color, so it appears at its authored color
		// beneath the overlay.
		sceneObj.SetActive(true);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_10));
		yield return new WaitForSeconds(0.06f);
		Tweener whiteFade = whiteOverlayImage.DOFade(0, 2);

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		whiteFade.Kill(true);
		whiteOverlayImage.color = new Color(1, 1, 1, 0);

		sceneObj = cutscene.currentDisplay.m_assets[2];
		sceneImage = sceneObj.GetComponent<Image>();
		// From here, assets 2 to 6 each fade in over one second, one per dialogue, stacking on
		// earlier layers without hiding them.
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 1);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_11));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;

		sceneObj = cutscene.currentDisplay.m_assets[3];
		sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 1);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_12));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;

		sceneObj = cutscene.currentDisplay.m_assets[4];
		sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 1);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_13));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;

		sceneObj = cutscene.currentDisplay.m_assets[5];
		sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 1);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_14));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;

		sceneObj = cutscene.currentDisplay.m_assets[6];
		sceneImage = sceneObj.GetComponent<Image>();
		sceneObj.SetActive(true);
		sceneImage.color = new Color(1, 1, 1, 0);
		sceneColor = sceneImage.DOFade(1, 1);
		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_15));

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		sceneColor.Kill(true);
		sceneImage.color = Color.white;

		// Hides every asset except the last two; with eight assets (indices 0 to 7), this turns
		// off 0 to 5 before the scene change.
		for (int i = 0; i < cutscene.currentDisplay.m_assets.Count - 2; i++) {
			cutscene.currentDisplay.m_assets[i].SetActive(false);
		}

		// Final scene
		cutscene.SetScene(4, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT_IN);
		cutscene.ResetText();
		nextArrow.SetActive(false);
		yield return new WaitForSeconds(2);

		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_16));
		GameObject peppermint = cutscene.currentDisplay.m_assets[1];
		// The authored position becomes the target; the start is x 0 and y equal to minus the
		// height, so a 300-high image starts at (0, -300) and rises over 5 seconds.
		RectTransform peppermintRect = peppermint.transform as RectTransform;
		Vector2 targetPos = peppermintRect.anchoredPosition;

		// Start peppermint offscreen
		peppermintRect.anchoredPosition = new Vector2(0, -peppermintRect.sizeDelta.y);

		// Slowly scroll up
		Tweener peppermintMove = peppermintRect.DOAnchorPos(targetPos, 5);

		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		// If the dialogue ends before the 5 seconds are up, the rise is snapped to its target.
		peppermintMove.Kill(true);
		peppermintRect.anchoredPosition = targetPos;

		// Shake screen
		m_effectsController.ScreenShake(1);

		cutscene.TypeDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_endingCutscene_17));
		while (!cutscene.DialogueComplete()) {
			if (cutscene.IsWaitingForInput() && !nextArrow.isActive()) {
				nextArrow.SetActive(true);
			}
			yield return null;
		}
		nextArrow.SetActive(false);

		// Blank scene
		cutscene.SetScene(-1, Cutscene.AnchorMode.MIDDLE_CENTER, Cutscene.Transition.FADE_OUT);
		// Scene index -1 with FADE_OUT leaves a blank display, and the 2-second wait lets that
		// fade finish before finished is set.
		cutscene.ResetText();
		yield return new WaitForSeconds(2);

		// This is the end of the normal path; on the Skip path, finished is set in the fade
		// callback instead.
		finished = true;
	}

	#endregion
}
