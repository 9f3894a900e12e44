using UnityEngine;

/// <summary>
/// Sub componente utilizado para el sistema de vista del comando y control.
/// </summary>
public class ViewComponent : MonoBehaviour
{
    // Controlador de la aplicación
    protected ApplicationController m_controller;
    // Controlador de la vista
    protected ViewController m_viewController;
    // Controlador del juego
    protected GameController m_gameController;
    // Controlador de estados
    protected StateController m_stateController;
    // Controlador de efectos
    protected EffectsController m_effectsController;
    // Controlador de informacion
    protected DataController m_dataController;
    // Controlador de retos diarios
    protected DailyChallengeController m_dailyChallengeController;
    // Controlador de la economía
    protected EconomyController m_economyController;
    // Controlador de logros
    protected AchievementsController m_achievementsController;
    // Pantalla de juego
    protected GameScreen m_gameScreen;
    // Controlador de compras
    protected IAPController m_iapController;
    // Controlador de anuncios
    protected AdsController m_adsController;
    // Controlador del journal
    protected JournalController journalController;
    // Controlador de notificaciones
    protected NotificationController notificationController;

    /// <summary>
    ///   Obtiene el rectTransform.
    /// </summary>
    public RectTransform rect { get { return (RectTransform)transform; } }
    /// <summary>
    /// True when the width is under half the height. 1125x2436 (about 0.46) passes, and 750x1334
    /// (about 0.56) does not.
    /// </summary>
    public bool iPhoneX
    {
        get { return Camera.main.aspect < 0.5f; }
    }

    /// <summary>
    ///   Inicializa el controlador.
    /// </summary>
    public virtual void Initialize()
    {
        // Controllers come from the global singleton rather than from a parameter. Subclasses must
        // call this before using any of the fields below.
        m_controller = Singleton<ApplicationController>.Instance;
        m_viewController = m_controller.GetController<ViewController>();
        m_gameController = m_controller.GetController<GameController>();
        m_stateController = m_controller.GetController<StateController>();
        m_effectsController = m_controller.GetController<EffectsController>();
        m_dataController = m_controller.GetController<DataController>();
        // GameScreen is looked up through the same registry as the controllers.
        m_gameScreen = m_controller.GetController<GameScreen>();
        m_dailyChallengeController = m_controller.GetController<DailyChallengeController>();
        m_economyController = m_controller.GetController<EconomyController>();
        m_achievementsController = m_controller.GetController<AchievementsController>();
        m_iapController = m_controller.GetController<IAPController>();
        m_adsController = m_controller.GetController<AdsController>();
        journalController = m_controller.GetController<JournalController>();
        notificationController = m_controller.GetController<NotificationController>();
    }
}
