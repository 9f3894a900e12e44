/*
 * Shows a titled two-button choice popup that slides up and fades in on open, reverses on close,
 * and reaches the base close only after the fade-out ends. A caller fills the text with
 * setPopupInfo and subscribes to closeAction or continueAction. Either button, or the back button
 * polled each frame, raises its action and then asks the view controller to close the popup.
 */
using System;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using UnityEngine.SceneManagement;

public class GenericPopupChoice : View
{
	public const float ANIMATION_TIME = 1.0f;

	//------------------------------------------------------//
	//                        COMPONENTS                    //
	//------------------------------------------------------//
	public TextMeshProUGUI m_title;
	public TextMeshProUGUI m_body;

	public Button m_closeButton;
	public Button m_continueButton;
	public RectTransform m_container;
	public CanvasGroup m_background;

	private Tweener m_containerMove = null;
	private Tweener m_backgroundFade = null;

	//------------------------------------------------------//
	//                        EVENTS                        //
	//------------------------------------------------------//

	public event Action closeAction = () => {};
	public event Action continueAction = () => {};

    //------------------------------------------------------//
    //                  BASE VIEW FUNCTIONS                 //
    //------------------------------------------------------//

    public override void initialize(ApplicationController p_controller)
	{
        base.initialize(p_controller);

		m_continueButton.onClick.AddListener(OnContinueButton);
        m_closeButton.onClick.AddListener(OnCloseButton);
    }

	public void setPopupInfo(string p_title, string p_body, bool p_fitText = false)
	{
		m_title.text = p_title;
		// The 2 to 10 size bounds are set on every call but only take effect when p_fitText turns
		// auto-sizing on.
		m_title.enableAutoSizing = p_fitText;
		m_title.fontSizeMin = 2.0f;
		m_title.fontSizeMax = 10.0f;

		m_body.text = p_body;
		m_body.enableAutoSizing = p_fitText;
		m_body.fontSizeMin = 2.0f;
		m_body.fontSizeMax = 10.0f;
	}

	public override void open()
	{
		// Read the laid-out resting position first; the container is then moved to the off-screen
		// start and tweened back to it.
		float _finalYPos = m_container.anchoredPosition.y;
		m_container.anchoredPosition = new Vector2(m_container.anchoredPosition.x, this.getOutYPos());

		m_background.alpha = 0.0f;

		m_containerMove = m_container.DOAnchorPosY(_finalYPos, ANIMATION_TIME).SetEase(Ease.OutBack);
		m_backgroundFade = m_background.DOFade(1.0f, ANIMATION_TIME);
    }

	public void Update()
	{
		// While backButtonPressed is true, this runs the close path on each frame, raising
		// closeAction and requesting a close each time.
		if(backButtonPressed)
		{
			this.OnCloseButton();
		}
	}

	public override void close()
	{
		// Completing any unfinished open tween first keeps it from competing with the close tweens
		// for position and alpha.
		if(m_containerMove != null && m_containerMove.IsActive())
		{
			m_containerMove.Kill(true);
		}

		if(m_backgroundFade != null && m_backgroundFade.IsActive())
		{
			m_backgroundFade.Kill(true);
		}

		m_container.DOAnchorPosY(this.getOutYPos(), ANIMATION_TIME).SetEase(Ease.InBack);
		m_background.DOFade(0.0f, ANIMATION_TIME).OnComplete(base.close);
    }

    //------------------------------------------------------//
    //                  FUNCTIONS IMPLEMENTATION            //
    //------------------------------------------------------//

	private float getOutYPos()
	{
		// Same off-screen offset as the open start: a 1080-high screen and a 400-high container
		// give -540 - 200 = -740.
		return -(m_viewController.targetScreenSize.y * 0.5f) - m_container.sizeDelta.y * 0.5f;
	}

    //------------------------------------------------------//
    //                      CALLBACKS                       //
    //------------------------------------------------------//

	private void OnCloseButton()
	{
		// Listeners stay attached here, so a click during the closing animation raises the action
		// and requests a close again.
		this.closeAction();
		m_viewController.close(ViewDefinition.GENERIC_POPUP_CHOICE);
	}

	private void OnContinueButton()
	{
		this.continueAction();
		m_viewController.close(ViewDefinition.GENERIC_POPUP_CHOICE);
	}
}
