/*
 * Caches references to ten application controllers so that subclasses of this view can reach the
 * game, data, economy, effects, achievements, notification, daily challenge, purchase, journal and
 * overlay services directly. Each one is looked up by type when initialize runs, and every field
 * stays null until then.
 */
using UnityEngine;
using UnityEngine.UI;
using GameDataEditor;

public class CnCView : View
{
    protected DataController m_dataController;
    protected EffectsController m_effectsController;
    protected GameController m_gameController;
    protected EconomyController m_economyController;
    protected DarkOverlayController m_transitionController;
    protected AchievementsController m_achievementsController;
    protected NotificationController m_notificationController;
    protected DailyChallengeController m_dailyChallengeController;
    protected IAPController m_iapController;
    protected JournalController journalController;

    public override void initialize(ApplicationController p_controller)
    {
        // The base initialization runs before the lookups below, and each of those lookups reads
        // m_controller.
        base.initialize(p_controller);
        m_gameController = m_controller.GetController<GameController>();
        m_dataController = m_controller.GetController<DataController>();
        m_effectsController = m_controller.GetController<EffectsController>();
        m_economyController = m_controller.GetController<EconomyController>();
        // The DarkOverlayController is stored under the transition field name.
        m_transitionController = m_controller.GetController<DarkOverlayController>();
        m_achievementsController = m_controller.GetController<AchievementsController>();
        m_notificationController = m_controller.GetController<NotificationController>();
        m_dailyChallengeController = m_controller.GetController<DailyChallengeController>();
        m_iapController = m_controller.GetController<IAPController>();
        journalController = m_controller.GetController<JournalController>();
    }
}
