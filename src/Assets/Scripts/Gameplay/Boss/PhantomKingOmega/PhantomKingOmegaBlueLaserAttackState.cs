/*
 * Runs the blue laser attack as a chain of animation callbacks: the dark aura leads to attackBlue,
 * whose laugh ends in OnLaughFinished, which starts attack-blue and the 8 second timer. update
 * watches animation frames to spawn ceiling spikes and play the voice at laugh frame 15, and to
 * switch the blue laser on at attack frame 8. When the timer runs out, finishAttack turns the
 * laser off and the finish animation sends the boss to VULNERABLE. The boss stays invincible
 * throughout, and exit removes the spikes.
 */
using System;
using UnityEngine;

public class PhantomKingOmegaBlueLaserAttackState : PhantomKingOmegaState
{
	/// <summary>
	/// Seconds counted from the start of attack-blue, not from laser activation at frame 8, so the
	/// beam stays on for 8 seconds minus the frames before it.
	/// </summary>
	public const float ATTACK_TIME = 8f;

	public float m_attackTimer = 0f;
	public bool m_attacking = false;

    private bool activatedLaser;
    private bool playedAttackVoice;
    /// <summary>
    /// Holds a single spike set, filled when the laugh reaches frame 15.
    /// </summary>
    private TiledVine[] phantomSpikes;

	public PhantomKingOmegaBlueLaserAttackState(BossEntity p_boss) : base(p_boss) { }

    private void spawnPhantomSpikes()
    {
        phantomSpikes = new TiledVine[1];
        phantomSpikes[0] = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "PhantomSpikes");
        phantomSpikes[0].despawnAfterTime = false;
        phantomSpikes[0].spawnOnCeiling();

        m_king.despawnFamiliars();
    }

    private void despawnPhantomSpikes()
    {
        for (int i = 0; i < phantomSpikes.Length; i++)
        {
            phantomSpikes[i].despawn();
        }
    }
    
	public override void enter()
	{
		m_attacking = false;
		m_attackTimer = 0f;
        activatedLaser = false;
        playedAttackVoice = false;

		m_king.setInvincible(true);

		m_king.animator.Play("spawn-dark-aura", attack);
	}

	public override void update(float p_delta)
	{
		if (m_attacking)
		{
			m_attackTimer += p_delta;

			if (m_attackTimer >= ATTACK_TIME)
			{
				m_attacking = false;
				m_attackTimer = 0f;

				finishAttack();
			}
		}

        // Frame 15 can last over several updates, so the flag limits the spikes and the voice to
        // once per entry.
        if (m_king.animator.CurrentAnimationName.Equals("laugh-blue-invincible") && !playedAttackVoice && m_king.animator.CurrentFrame == 15)
        {
            playedAttackVoice = true;
            spawnPhantomSpikes();
            AudioController.Play("PhantomKing-AttackVoice-Blue");
        }
        
        if (m_king.animator.CurrentAnimationName.Equals("attack-blue") && !activatedLaser && m_king.animator.CurrentFrame == 8)
        {
            activatedLaser = true;
            LaserColumn laser = m_king.getBlueLaser();
            laser.activate();
        }
	}

    public override void exit()
	{
        despawnPhantomSpikes();
	}

	private void attack()
	{
		attackBlue();
	}

	private void attackBlue()
	{
		AudioController.Play("PhantomKing-BlueBeamCharge");
		AudioController.Play("PhantomKing-Laugh");
		m_king.animator.Play("laugh-blue-invincible", OnLaughFinished);
	}

	private void OnLaughFinished()
	{
		m_attacking = true;
		m_attackTimer = 0f;

		m_king.animator.Play("attack-blue");
	}

	private void finishAttack()
	{
		m_king.animator.Play("attack-blue-finish", OnAttackFinished);
        
        LaserColumn laser = m_king.getBlueLaser();
        laser.deactivate();
	}

	private void OnAttackFinished()
	{
		m_king.changeState(PhantomKingOmega.State.VULNERABLE);
	}
}
