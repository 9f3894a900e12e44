/// <summary>
/// Holds the worm still while it reacts to a hit. enter saves part 0's path speed, zeroes the speed
/// of every part, and sets invincibility by whether all links are dead. Once the damaged animation
/// has ended and the worm is not shooting, update restores the speed on each frame and moves all
/// parts along their path. When part 0 finishes its path, the state switches to PATH_ATTACK, first
/// spawning bomber slimes for the isCCBoss variant.
/// </summary>
public class PhantomWormDamagedState : PhantomWormBossState
{
    private bool canAdvance;
    private float cacheSpeed;

    public PhantomWormDamagedState(BossEntity p_boss) : base(p_boss)
    {

    }

    public override void enter()
    {
        canAdvance = false;
        m_worm.animator.Play("damaged", OnDamaged);
        if (m_worm.allLinksDead == false)
        {
            m_worm.setInvincible(true);
        }
        else
        {
            m_worm.setInvincible(false);
            m_worm.head.setInvincible(false);
        }

        if (m_worm.m_parts != null && m_worm.m_parts.Count > 0)
        {
            // The speed is read from part 0 before the loop below zeroes it. With no parts,
            // cacheSpeed keeps its earlier value.
            cacheSpeed = m_worm.m_parts[0].PathSpeedMultiplier;
        }
        
        for (int i = 0; i < m_worm.m_parts.Count; i++)
        {
            if (m_worm.m_parts[i])
            {
                m_worm.m_parts[i].PathSpeedMultiplier = 0f;
            }
        }
    }

    private void OnDamaged()
    {
        canAdvance = true;

        if (m_worm.allLinksDead == false)
        {
            m_worm.animator.Play("idle-invincible");
            m_worm.head.playAuraEffect();
        }
        else
        {
            m_worm.animator.Play("idle");
        }
    }

    public override void update(float p_delta)
    {
        if (m_worm.shooting == false && canAdvance == true)
        {
            // Chooses the speed to restore. A saved speed above 0 wins and is copied to the worm.
            // Otherwise the worm's cachedPathSpeedMultiplier is used, and if both are 0 or less, 2
            // is used for both. Example: saved 0 and worm 1.5 gives 1.5.
            if (cacheSpeed <= 0f && m_worm.cachedPathSpeedMultiplier <= 0f)
            {
                cacheSpeed = 2f;
                m_worm.cachedPathSpeedMultiplier = cacheSpeed;
            }
            else if (cacheSpeed <= 0f)
            {
                cacheSpeed = m_worm.cachedPathSpeedMultiplier;
            }
            else
            {
                m_worm.cachedPathSpeedMultiplier = cacheSpeed;
            }
            for (int i = 0; i < m_worm.m_parts.Count; i++)
            {
                if (m_worm.m_parts[i] != null)
                {
                    m_worm.m_parts[i].PathSpeedMultiplier = cacheSpeed;
                }
            }
        }

        if (m_worm.allLinksDead)
        {
            // With all links dead, the head's hit box is enabled on every update for as long as
            // this state lasts.
            m_worm.head.hitBox.active = true;
        }
        
        for (int i = m_worm.m_parts.Count - 1; i > -1; i--)
        {
            if (m_worm.m_parts[i] != null)
            {
                m_worm.m_parts[i].UpdatePathMovement();
            }
        }

        if (m_worm.m_parts.Count > 0 && m_worm.m_parts[0] != null && m_worm.m_parts[0].PathFinished)
        {
            if(m_worm.isCCBoss){
                m_worm.SpawnBomberSlimes();
            }
            m_worm.changeState(PhantomWorm.State.PATH_ATTACK);
        }
    }
}
