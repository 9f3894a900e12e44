/*
 * Base for controllers that need the shared game controllers: Initialize looks each one up once
 * through m_controller and keeps it in a protected field for subclasses.
 */
using UnityEngine;

public partial class CnCController : Controller {
    #region controllers
    protected DataController m_dataController;
    protected EconomyController m_economyController;
    protected DarkOverlayController m_transitionController;
    protected GameController m_gameController;
    protected TimeController m_timeController;
    protected JournalController journal;
    #endregion

    /// <summary>
    /// Subclasses read these fields, so they stay null until this method has run.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        m_dataController = m_controller.GetController<DataController>();
        m_economyController = m_controller.GetController<EconomyController>();
        m_transitionController = m_controller.GetController<DarkOverlayController>();
        m_gameController = m_controller.GetController<GameController>();
        m_timeController = m_controller.GetController<TimeController>();
        journal = m_controller.GetController<JournalController>();
    }
}
