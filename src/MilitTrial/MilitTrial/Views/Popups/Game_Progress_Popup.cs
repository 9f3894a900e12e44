/*
 * Animates a popup offering to load or reset saved progress. On open, the container slides up from
 * below the screen into its laid-out position while the background fades in. Close reverses both
 * motions before handing off to the base close. Each button raises one event and then asks the
 * view controller to close the popup.
 */
using System;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class GameProgressPopup : CnCView
{
	public const float ANIMATION_TIME = 1.0f;

	//------------------------------------------------------//
	//                        COMPONENTS                    //
	//------------------------------------------------------//

	public Button m_loadProgressButton;
	public Button m_resetProgressButton;
	public RectTransform m_container;
	public CanvasGroup m_background;

	private Tweener m_containerMove = null;
	private Tweener m_backgroundFade = null;

	//------------------------------------------------------//
	//                        EVENTS                        //
	//------------------------------------------------------//

	public event Action LoadProgress;
	public event Action ResetProgress;

    //------------------------------------------------------//
    //                  BASE VIEW FUNCTIONS                 //
    //------------------------------------------------------//

    public override void initialize(ApplicationController p_controller)
	{
        base.initialize(p_controller);

        m_loadProgressButton.onClick.AddListener(OnLoadProgressButton);
        m_resetProgressButton.onClick.AddListener(OnResetProgressButton);
    }

	public override void open()
	{
		// The current position is the resting one from the layout, so it is read before the
		// container is moved off-screen, to serve as the tween's target.
		float _finalYPos = m_container.anchoredPosition.y;
		m_container.anchoredPosition = new Vector2(m_container.anchoredPosition.x, this.getOutYPos());

		m_background.alpha = 0.0f;

		m_containerMove = m_container.DOAnchorPosY(_finalYPos, ANIMATION_TIME).SetEase(Ease.OutBack);
		m_backgroundFade = m_background.DOFade(1.0f, ANIMATION_TIME);
    }

	public override void close()
	{
		// Kill(true) completes the open tween first, snapping to the shown position and full
		// alpha, so the close tweens do not fight it over the same properties.
		if(m_containerMove != null && m_containerMove.IsActive())
		{
			m_containerMove.Kill(true);
		}

		if(m_backgroundFade != null && m_backgroundFade.IsActive())
		{
			m_backgroundFade.Kill(true);
		}

		m_container.DOAnchorPosY(this.getOutYPos(), ANIMATION_TIME).SetEase(Ease.InBack);
		// base.close runs only once the fade-out finishes, so the view stays alive through the
		// exit animation.
		m_background.DOFade(0.0f, ANIMATION_TIME).OnComplete(base.close);
    }

    //------------------------------------------------------//
    //                  FUNCTIONS IMPLEMENTATION            //
    //------------------------------------------------------//

	private float getOutYPos()
	{
		// Half the target screen height plus half the container height, negated: a 1920-high
		// screen and a 600-high container give -960 - 300 = -1260.
		return -(m_viewController.targetScreenSize.y * 0.5f) - m_container.sizeDelta.y * 0.5f;
	}

    //------------------------------------------------------//
    //                      CALLBACKS                       //
    //------------------------------------------------------//

	private void OnLoadProgressButton()
	{
        // Both listeners are removed before the event is raised, so a second click during the
        // closing animation cannot fire either event again.
        m_loadProgressButton.onClick.RemoveListener(OnLoadProgressButton);
        m_resetProgressButton.onClick.RemoveListener(OnResetProgressButton);

        LoadProgress();
		m_viewController.close(ViewDefinition.LOAD_PROGRESS_POPUP);
	}

    private void OnResetProgressButton()
    {
		m_loadProgressButton.onClick.RemoveListener(OnLoadProgressButton);
        m_resetProgressButton.onClick.RemoveListener(OnResetProgressButton);

        ResetProgress();
		m_viewController.close(ViewDefinition.LOAD_PROGRESS_POPUP);
	}
}
