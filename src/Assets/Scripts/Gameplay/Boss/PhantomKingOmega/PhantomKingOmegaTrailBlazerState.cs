/*
 * Drops ten waves of fireballs down three columns, alternating a random pick with the columns left
 * free. The laugh and attack-red animations lead up to it, and attacking turns on at attack-red
 * frame 6. After the tenth wave the boss goes to VULNERABLE.
 */
using UnityEngine;

public class PhantomKingOmegaTrailBlazerState : PhantomKingOmegaState
{
	private const int FIREBALL_WAVE_MAX_COUNT = 10;
	private const float FIREBALL_SPEED = 3f;

	private const float SPACE_BETWEEN_SPAWNS = 4f;
	/// <summary>
	/// 4 units at 3 units per second gives a wave every 1.33 seconds, keeping waves 4 units apart;
	/// the timer starts at this value so the first wave falls at once.
	/// </summary>
	private const float TIME_BETWEEN_SPAWNS = SPACE_BETWEEN_SPAWNS / FIREBALL_SPEED;

	private int currentWave;
	private float timer;
	private bool attacking;

	private bool[] attackPositions;

	public PhantomKingOmegaTrailBlazerState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		timer = TIME_BETWEEN_SPAWNS;
		currentWave = 0;
		attacking = false;
		attackPositions = new bool[3];

		m_king.setInvincible(true);

		m_king.animator.Play("spawn-dark-aura", attackRed);
	}

	public override void update(float p_delta)
	{
		if (attacking)
		{
			timer += p_delta;

			if (timer >= TIME_BETWEEN_SPAWNS)
			{
				timer = 0f;

				spawnFireBalls();

				currentWave++;
				if (currentWave >= FIREBALL_WAVE_MAX_COUNT) // Finish
				{
					m_king.changeState(PhantomKingOmega.State.VULNERABLE);
				}
			}
		}
        else if (m_king.animator.CurrentAnimationName.Equals("attack-red") && !attacking && m_king.animator.CurrentFrame == 6)
		{
			attacking = true;
		}
	}

	private void attackRed()
	{
		AudioController.Play("PhantomKing-Laugh");
		m_king.animator.Play("laugh-red-invincible", OnLaughFinished);
	}

	private void OnLaughFinished()
	{
		m_king.animator.Play("attack-red");
	}

	private void spawnFireBalls()
	{
		// Even waves light one random column or, half the time, a second distinct one. Odd waves
		// invert the flags and clear each column they fire, so [F,F,T] fires columns 0 and 1 next
		// and leaves all three false.
		if (currentWave % 2 == 0) // Even
		{
			bool separatedAttack = Random.value > 0.5f;

			int position = Random.Range(0, attackPositions.Length);
			attackPositions[position] = true;

			if (separatedAttack)
			{
				while (attackPositions[position])
				{
					position = Random.Range(0, attackPositions.Length);
				}

				attackPositions[position] = true;
			}
		}
		else // Uneven
		{
			for (int i = 0; i < attackPositions.Length; i++)
			{
				attackPositions[i] = !attackPositions[i];
			}
		}

		for (int i = 0; i < attackPositions.Length; i++)
		{
			if (!attackPositions[i])
				continue;
			
			Bullet fireball = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, "PhantomFireball");
			// Column x is 1.5, 0 and -1.5 for i of 0, 1 and 2; passCollisionCount below is 1 to 4,
			// since the int max is exclusive.
			fireball.position = new Vector2(1.5f - 1.5f * i, m_viewController.screenHeight / 2f + 0.5f);
			fireball.sortingOrder = m_king.sortingOrder + 1;
			fireball.passCollisionCount = Random.Range(1, 5);
			fireball.shootDefault(FIREBALL_SPEED, Vector2.down, false, false);

			if (currentWave % 2 != 0) // Uneven
			{
				attackPositions[i] = false;
			}
		}
	}
}
