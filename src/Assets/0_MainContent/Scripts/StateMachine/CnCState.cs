/*
 * Gives the game's states one place for the controllers they use. initialize fetches each
 * controller once from the ApplicationController and keeps it in a protected field, so subclasses
 * reach them in enter, update and exit without further lookups. StateController calls initialize
 * once, when it first creates a state, and before that state's first enter.
 */
using Solvavan9.Scripting.States;

public class CnCState : State
{
    protected ApplicationController m_controller;
    protected ViewController m_viewController;
    protected StateController m_stateController;
    protected GameController m_gameController;
    protected DataController m_dataController;
    protected EffectsController m_effectsController;
    protected EconomyController m_economyController;
    protected DarkOverlayController m_transitionController;
    protected TimeController m_timeController;
    protected ShareController m_shareController;
    protected AdsController m_adsController;
    protected AchievementsController m_achievementsController;
    protected DailyChallengeController m_dailyChallengeController;
    protected NotificationController m_notificationController;
    protected GameScreen m_gameScreen;
    protected JournalController journalController;

    /// <summary>
    /// Stays false unless a subclass overrides it.
    /// </summary>
    public virtual bool updateEntities
    {
        get { return false; }
    }

    /// <summary>
    /// Subclass handlers dereference these fields, so a state used before initialize meets null
    /// controllers.
    /// </summary>
    public virtual void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_viewController = p_controller.GetController<ViewController>();
        m_stateController = p_controller.GetController<StateController>();
        m_gameController = p_controller.GetController<GameController>();
        m_dataController = p_controller.GetController<DataController>();
        m_effectsController = p_controller.GetController<EffectsController>();
        m_economyController = p_controller.GetController<EconomyController>();
        m_transitionController = p_controller.GetController<DarkOverlayController>();
        m_timeController = p_controller.GetController<TimeController>();
        m_shareController = p_controller.GetController<ShareController>();
        m_adsController = p_controller.GetController<AdsController>();
        m_achievementsController = p_controller.GetController<AchievementsController>();
        m_dailyChallengeController = p_controller.GetController<DailyChallengeController>();
        m_notificationController = p_controller.GetController<NotificationController>();
        m_gameScreen = p_controller.GetController<GameScreen>();
        journalController = p_controller.GetController<JournalController>();
    }
}
