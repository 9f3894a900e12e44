/*
 * The Ghost Baron's state classes, all sharing m_baron. The intro spawns him at the centre of
 * floor 2, and when his laugh ends he enters CHARGE_ATTACK, which summons charging images and goes
 * VULNERABLE once none is active. VULNERABLE returns to CHARGE_ATTACK after three seconds. Any
 * damage goes through DAMAGED, which bursts the live images and also returns to CHARGE_ATTACK. His
 * own img hovers except during the intro spawn and while he is vulnerable.
 */
using UnityEngine;

public class GhostBaronState : BossState
{
	protected GhostBaron m_baron;
	public GhostBaronState(BossEntity p_boss):base(p_boss)
	{
		// This is a direct cast, so a boss of another type throws here.
		m_baron = (GhostBaron)m_boss;
	}
}

public class GhostBaronIntroState : GhostBaronState
{
	public GhostBaronIntroState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_baron.damager.active = false;
		m_baron.hitBox.active = false;
		m_baron.setInvincible(true);
		m_baron.position = new Vector2(0f, m_gameController.currentRoom.getFloorYPos(2));
		m_baron.img.currentState = GhostBaronImage.State.NONE;

		AudioController.Play("GhostKing-Reappear");
		m_baron.animator.Play("spawn", OnSpawned);
	}

	private void OnSpawned()
	{
		AudioController.Play("GhostKing-Laugh_Long");
		m_baron.animator.Play("laugh", OnLaughed);
		m_baron.gameHud.m_bossHealthView.gameObject.SetActive(true);
		m_baron.gameHud.m_bossHealthView.animateFill();
		m_gameController.currentRoom.PlayBossMusic();
	}

	private void OnLaughed()
	{
		m_baron.animator.Play("idle");
		m_baron.img.currentState = GhostBaronImage.State.HOVER;
		m_baron.finishedIntro = true;
		m_baron.changeState(GhostBaron.State.CHARGE_ATTACK);
	}
}

public class GhostBaronChargeAttackState : GhostBaronState
{
	public const float CHARGE_SPEED = 3f;
	public const float IMAGE_DELAY = 0.6f;
	public const float START_X = 3f;

	private int m_imagesToSpawn;
	private int m_spawned;
	private float m_timer;

	public GhostBaronChargeAttackState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_baron.setInvincible(true);
		m_baron.hitBox.active = false;
		m_baron.m_baronImages.Clear();

		// Spawns five images at half health or less, otherwise three; with a max of 100, health of
		// 50 gives five.
		m_imagesToSpawn = m_baron.health.currentHealth <= m_baron.health.maxHealth * 0.5f ? 5 : 3;
		m_spawned = 0;
		// Starting at zero spawns the first image on the first update; later ones follow every 0.6
		// seconds.
		m_timer = 0f;

		AudioController.Play("GhostKing-Laugh");
		m_baron.animator.Play("summon");
	}

	public override void update(float p_delta)
	{
		if (m_spawned < m_imagesToSpawn)
		{
			m_timer -= p_delta;
			if (m_timer <= 0f)
			{
				m_timer = IMAGE_DELAY;
				spawnImage();
			}
			return;
		}

		for (int i = 0; i < m_baron.m_baronImages.Count; i++)
		{
			// Stays in this state while any spawned image is still active.
			if (m_baron.m_baronImages[i].isActive())
				return;
		}

		m_baron.changeState(GhostBaron.State.VULNERABLE);
	}

	private void spawnImage()
	{
		// Random.Range with ints picks floors 0 to 3.
		int floor = Random.Range(0, 4);
		float side = Random.value > 0.5f ? 1f : -1f;

		GhostBaronImage image = m_gameController.currentRoom.Spawn<GhostBaronImage>(EntityType.UNDEFINED, "GhostBaronImage");
		image.position = new Vector2(START_X * side, m_baron.getFloorHeight(floor));
		// An image on the right (side 1) starts at x 3 and charges left; at speed 3 it passes x
		// -3.5 after about 2.2 seconds.
		image.charge(side > 0 ? Vector2.left : Vector2.right, CHARGE_SPEED);
		m_baron.m_baronImages.Add(image);
		m_spawned++;
	}
}

public class GhostBaronVulnerableState : GhostBaronState
{
	public const float VULNERABLE_TIME = 3f;

	private float m_timer;

	public GhostBaronVulnerableState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_timer = VULNERABLE_TIME;
		m_baron.damager.active = false;
		m_baron.setInvincible(false);
		m_baron.hitBox.active = true;
		m_baron.img.currentState = GhostBaronImage.State.NONE;

		AudioController.Play("PhantomKing-Tired");
		m_baron.animator.Play("tired-loop");
	}

	public override void update(float p_delta)
	{
		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			m_baron.changeState(GhostBaron.State.CHARGE_ATTACK);
		}
	}

	public override void exit()
	{
		m_baron.hitBox.active = false;
		// Runs whatever ends the state, timeout or damage, and restores invincibility, contact
		// damage and the hover.
		m_baron.setInvincible(true);
		m_baron.damager.active = true;
		m_baron.img.currentState = GhostBaronImage.State.HOVER;
	}
}

public class GhostBaronDamagedState : GhostBaronState
{
	public GhostBaronDamagedState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		AudioController.Play("GhostKing-Damage");
		m_baron.hitBox.active = false;
		m_baron.damager.active = false;
		m_baron.setInvincible(true);
		for (int i = 0; i < m_baron.m_baronImages.Count; i++)
		{
			if (m_baron.m_baronImages[i].isActive())
				m_baron.m_baronImages[i].damage(true);
		}

		// The baron stays harmless until the damaged animation ends.
		m_baron.animator.Play("damaged", () => { m_baron.damager.active = true; m_baron.changeState(GhostBaron.State.CHARGE_ATTACK); });
	}
}
