/*
 * Slides a banner up to show a completed daily challenge. When the slide lands, it has the game
 * HUD turn on its star notification, and it slides away after m_timeUntilRemove seconds. The timer
 * runs in Update, which Unity calls only while the object is active, so open resets it and close's
 * completion callback deactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

public class DailyChallengeNotification : ViewComponent
{
    public RectTransform    m_container;
    public TextMeshProUGUI  m_challengeLabel;
    public RectTransform    m_starIcon;

    private Vector2         m_originPos;

    private DailyChallengeState m_state;

    private GameHud m_gameHud;
    private float m_timer;
    private float m_timeUntilRemove;

    public override void Initialize()
    {
        base.Initialize();
        m_originPos = m_container.anchoredPosition;
        m_gameHud = m_viewController.getView<GameHud>( ViewDefinition.GAME_HUD );

        // Three seconds on screen. The object starts inactive, so no timer runs before the first
        // open.
        m_timeUntilRemove = 3f;
        m_timer = 0f;
        m_challengeLabel.text = "???";

        gameObject.SetActive( false );
    }

    public void onChallengeComplete( DailyChallengeState p_state )
    {
        m_state = p_state;
        m_challengeLabel.text = m_state.getDescription();
        open();
    }

    public void open()
    {
        gameObject.SetActive( true );
        m_timer = 0f;
        m_gameHud = m_viewController.getView<GameHud>( ViewDefinition.GAME_HUD );
        // Placed one container height down at x 0, then slides over 0.25 s with OutBack easing to
        // the position recorded in Initialize.
        m_container.anchoredPosition = new Vector2( 0, -m_container.sizeDelta.y );
        m_container.DOAnchorPos( m_originPos, 0.25f ).SetEase( Ease.OutBack ).OnComplete( () =>
                                                                                          {
                                                                                              m_gameHud.turnOnStarNotification();
                                                                                          });
    }

    public void close()
    {
        m_container.DOAnchorPos( new Vector2( 0, -m_container.sizeDelta.y ), 0.25f ).SetEase( Ease.InBack ).OnComplete( () =>
                                                                                                                    {
                                                                                                                       gameObject.SetActive( false );
                                                                                                                    } );
    }

    private void Update()
    {

        m_timer += Time.deltaTime;

        if(m_timer >= m_timeUntilRemove )
        {
            // Resetting here means close is requested once per interval while the object is
            // active; the 0.25 s slide then deactivates it.
            m_timer = 0;
            close();
        }

    }
}
