using UnityEngine;

/// <summary>
/// A charm attachment that charges for 10 seconds and then shocks every active enemy. update adds
/// time only while it is neither shocking nor full, and switches to the charged clip on the frame
/// the charge fills. Shock flashes the screen, deals 2 physical damage to each enemy found, and
/// when the shock clip ends it stops the flash, resets time scale and sorting and starts charging
/// again from 0.
/// </summary>
public class ZappyTaffy : PlayerAttachment
{
    public const float CHARGE_TIME = 10f;
    public const int SHOCK_DAMAGE = 2;

    float m_charge;
    bool m_shocking;

    public bool fullyCharged
    {
        // Reads false during a shock, even though the charge is still full then.
        get { return m_charge >= CHARGE_TIME && !m_shocking; }
    }

    public override void initialize()
    {
        base.initialize();
        m_charge = 0f;
        m_shocking = false;
        // Time-scale independent, so charging and shock clips play even when game time is slowed.
        m_animator.mode = SpriteAnimationTimeMode.TIMESCALEINDEPENDENT;
        m_animator.Play("charging");
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);
        if (m_shocking || m_charge >= CHARGE_TIME)
        {
            return;
        }
        m_charge += p_deltaTime;
        if (m_charge >= CHARGE_TIME)
        {
            m_animator.Play("charged");
        }
    }

    public void Shock()
    {
        m_shocking = true;
        AudioController.Play("PhantomKing-BlueBeamCharge");
        m_effectsController.ScreenFlashInstant(Color.white);

        EnemyEntity[] l_enemies = FindObjectsOfType<EnemyEntity>();
        for (int i = 0; i < l_enemies.Length; i++)
        {
            EnemyEntity l_enemy = l_enemies[i];
            // Skips inactive enemies and those without a health component.
            if (l_enemy.active && l_enemy.health)
            {
                l_enemy.health.damage(new DamageInfo()
                {
                    id = "zappyTaffy",
                    amount = SHOCK_DAMAGE,
                    type = DamageType.PHYSICAL,
                    floorHazard = false
                }, m_player);
            }
        }

        m_animator.Play("shock", () =>
        {
            m_effectsController.StopScreenFlash();
            GameTime.timeScale = 1f;
            m_player.setSortingOrder(Player.ORIGINAL_SORTING_ORDER, false);
            // Charge and shock flag are reset only here, so update stays frozen until the clip
            // ends.
            m_charge = 0f;
            m_shocking = false;
            m_animator.Play("charging");
        });
    }
}
