/*
 * Runs the charm-shop tutorial as one coroutine. The coroutine alternates between dialogues and
 * tutorial buttons placed over real controls, and waits each frame until a flag is set. Event
 * handlers set those flags, hide their tutorial button and unsubscribe themselves. The canvas is
 * hidden and non-interactive from Initialize until the sequence starts, and it fades out while the
 * charm menu runs its own drag tutorial.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using GameDataEditor;

public class TutorialContainer : ViewComponent
{
	public CanvasGroup m_canvas;

	public TutorialButtonDopple m_equipButton;
	public TutorialButtonDopple m_purchaseButton;
	public TutorialButtonDopple m_playButtonDopple;
	
	public CharmMenu m_charmMenu;

	public RectTransform m_heartsFinger;

	/// <summary>
	/// These step flags are written only by the handlers below and polled by tutorialSequence. They
	/// are never reset, so each step completes once per instance.
	/// </summary>
	bool m_equipButtonIsOn = false;
	bool m_equipButtonIsOff = false;
	bool m_purchasedCharm = false;
	bool m_finishedDragTutorial = false;

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

	public override void Initialize()
	{
		base.Initialize();

		m_canvas.alpha = 0f;
		m_canvas.interactable = false;
		m_canvas.blocksRaycasts = false;

		m_equipButton.Initialize();
		m_purchaseButton.Initialize();
		m_playButtonDopple.Initialize();
	}

	public void startTutorial()
	{
		// The player-data flag is set before the sequence runs, so it is already true while the
		// tutorial is still in progress.
		m_dataController.playerData.tutorialData.tutorialCharmFinished = true;
		StartCoroutine(tutorialSequence());
	}

	public IEnumerator tutorialSequence()
	{
		m_canvas.alpha = 1f;
		m_canvas.interactable = true;
		m_canvas.blocksRaycasts = true;

		m_equipButton.gameObject.SetActive(false);
		m_purchaseButton.gameObject.SetActive(false);
		m_playButtonDopple.gameObject.SetActive(false);

		// Each dialogue step waits until DialogueMenu.instance reports that it is finished,
		// checking once per frame.
		DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_4a));

		// wait for dialogue to finish
		while (!DialogueMenu.instance.finished)         
			yield return null;

		DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_5));

		// wait for dialogue to finish
		while (!DialogueMenu.instance.finished)         
			yield return null;

		m_equipButton.gameObject.SetActive(true);
		m_equipButton.setupDopple();
		m_equipButton.m_toggleValue = true;
		m_equipButton.clickedAction += OnEquipButtonOn;

		while (!m_equipButtonIsOn)                      
			yield return null;

		DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_6));
		
		// wait for dialogue to finish
		while (!DialogueMenu.instance.finished)         
			yield return null;

		m_purchaseButton.gameObject.SetActive(true);
		m_purchaseButton.setupDopple();
		m_purchaseButton.clickedAction += OnPurchaseCharm;
		
		while (!m_purchasedCharm)          
			yield return null;

		DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_7));
		
		// wait for dialogue to finish
		while (!DialogueMenu.instance.finished)            
			yield return null;

		// The handler is subscribed before startTutorial is called, so an immediate finish is not
		// missed.
		m_charmMenu.finishedTutorial += OnFinishedDragTutorial;
		m_charmMenu.startTutorial();
		m_canvas.DOFade(0f, 0.5f);
		// With the canvas non-interactive and not blocking raycasts, input reaches the charm menu
		// during its drag tutorial.
		m_canvas.interactable = false;
		m_canvas.blocksRaycasts = false;

		// wait for charm tutorial to finish
		while (!m_finishedDragTutorial)                
			yield return null;

		DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_8));
		m_heartsFinger.gameObject.SetActive(true);
		// The finger moves 10 units right and 10 down over 0.5 s and back again. A loop count of
		// -1 repeats it until the tween is stopped.
		m_heartsFinger.DOAnchorPos(m_heartsFinger.anchoredPosition + new Vector2(10f, -10f), 0.5f).SetLoops(-1, LoopType.Yoyo);
		
		// wait for dialogue to finish
		while (!DialogueMenu.instance.finished)     
			yield return null;

		m_heartsFinger.gameObject.SetActive(false);
		m_equipButton.gameObject.SetActive(true);
		m_equipButton.setupDopple();
		m_equipButton.m_toggleValue = false;
		m_equipButton.clickedAction += OnEquipButtonOff;
		while (!m_equipButtonIsOff)                 
			yield return null;

		DialogueMenu.instance.openDialogue(new GDEDialogueData(GDEItemKeys.Dialogue_bunberTutorial_9));
		
		// wait for dialogue to finish
		while (!DialogueMenu.instance.finished)    
			yield return null;

		m_playButtonDopple.gameObject.SetActive(true);
		m_playButtonDopple.setupDopple();
		// The sequence ends here. OnPlayButton handles the final click.
		m_playButtonDopple.clickedAction += OnPlayButton;
	}

	/*============================================================================*/
	/* EVENTS                                                                     */
	/*============================================================================*/

	private void OnEquipButtonOn()
	{
		m_equipButtonIsOn = true;
		m_equipButton.gameObject.SetActive(false);
		// Unsubscribing lets m_equipButton be reused later without this step firing again.
		m_equipButton.clickedAction -= OnEquipButtonOn;
	}

	private void OnEquipButtonOff()
	{
		m_equipButtonIsOff = true;
		m_equipButton.gameObject.SetActive(false);
		m_equipButton.clickedAction -= OnEquipButtonOff;
	}

	private void OnPurchaseCharm()
	{
		m_purchasedCharm = true;
		m_purchaseButton.gameObject.SetActive(false);
		m_purchaseButton.clickedAction -= OnPurchaseCharm;
	}

	private void OnFinishedDragTutorial()
	{
		m_finishedDragTutorial = true;

		m_charmMenu.finishedTutorial -= OnFinishedDragTutorial;
		// This restores the canvas that was faded out and made click-through before the charm
		// menu's drag tutorial.
		m_canvas.DOFade(1f, 0.5f);
		m_canvas.interactable = true;
		m_canvas.blocksRaycasts = true;
	}

	private void OnPlayButton()
	{
		m_playButtonDopple.gameObject.SetActive(false);
		m_playButtonDopple.clickedAction -= OnPurchaseCharm;
	}
}
