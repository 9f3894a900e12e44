/*
 * Drives a flying entity that trails the spot getPositionNextToMolli gives while facing the
 * player. Every ATTACK_DELAY seconds, if it has a target, it flies to the wall away from that
 * target's side, near the target's floor, and sweeps across until it passes the other wall, then
 * returns to trailing. Its target is the player once it is a phantom and a random enemy otherwise,
 * so transforming turns its attacks on the player.
 */
using UnityEngine;

public class BoobatState : EntityState
{
	public const float WALL_X = 2.5f;
	public const float FOLLOW_SPEED = 3f;
	public const float ATTACK_DELAY = 2f;

	protected Boobat m_boobat;

	public BoobatState(Boobat p_boobat) : base(p_boobat)
	{
		m_boobat = p_boobat;
	}

	protected Entity target
	{
		get { return m_boobat.isPhantom ? m_gameController.player : m_boobat.getRandomEnemy(); }
	}

	protected void face(float p_targetX)
	{
		if (Mathf.Abs(p_targetX - m_boobat.position.x) > 0.01f)
		{
			m_boobat.scaleX = p_targetX > m_boobat.position.x ? 1 : -1;
		}
	}
}

public class BoobatSpawnState : BoobatState
{
	public BoobatSpawnState(Boobat p_boobat) : base(p_boobat) { }

	public override void enter()
	{
		m_boobat.damager.active = false;
		string animation = m_boobat.transformInsteadOfSpawn ? "transform" : "spawn";
		m_boobat.animator.Play(animation, () => m_boobat.changeState(Boobat.State.FOLLOW_MOLLI));
	}
}

public class BoobatFollowMolliState : BoobatState
{
	float m_timer;

	public BoobatFollowMolliState(Boobat p_boobat) : base(p_boobat) { }

	public override void enter()
	{
		m_timer = ATTACK_DELAY;
		m_boobat.damager.active = false;
		m_boobat.animator.Play("idle");
	}

	public override void update(float p_delta)
	{
		Vector2 spot = m_boobat.getPositionNextToMolli();
		face(m_gameController.player.position.x);
		m_boobat.position = Vector2.MoveTowards(m_boobat.position, spot, FOLLOW_SPEED * p_delta);

		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			// Reset even when there is no target, so the next check comes a full delay later.
			m_timer = ATTACK_DELAY;
			if (target != null)
			{
				m_boobat.changeState(Boobat.State.MOVE_TO_FLOOR);
			}
		}
	}
}

public class BoobatMoveToFloorState : BoobatState
{
	Vector2 m_start;

	public BoobatMoveToFloorState(Boobat p_boobat) : base(p_boobat) { }

	public override void enter()
	{
		// The target is read again here and, when not a phantom, may be a different random enemy
		// than the one checked before, or none.
		Entity enemy = target;
		if (enemy == null)
		{
			m_boobat.changeState(Boobat.State.FOLLOW_MOLLI);
			return;
		}
		Room room = m_gameController.currentRoom;
		// An enemy at x < 0 gives side -1: the sweep starts at x = 2.5 and runs left until x <=
		// -2.5, crossing the enemy's side; an enemy at x >= 0 mirrors this.
		m_boobat.currAttackSide = enemy.position.x < 0 ? -1 : 1;
		float floorY = room.getFloorYPos(room.getCurrentFloor(enemy.position.y));
		m_start = new Vector2(-m_boobat.currAttackSide * WALL_X, floorY + Boobat.MOLLI_OFFSET_Y);
		m_boobat.animator.Play("fly");
	}

	public override void update(float p_delta)
	{
		face(m_start.x);
		// Closes a fixed fraction of the gap each frame (e.g. 0.1 covers a tenth), so it slows as
		// it nears; the 0.05 snap ends the approach.
		m_boobat.position = Vector2.Lerp(m_boobat.position, m_start, m_boobat.moveToAttackPositionSpeed);
		if (Vector2.Distance(m_boobat.position, m_start) < 0.05f)
		{
			m_boobat.position = m_start;
			m_boobat.changeState(Boobat.State.ATTACK);
		}
	}
}

public class BoobatAttackState : BoobatState
{
	public BoobatAttackState(Boobat p_boobat) : base(p_boobat) { }

	public override void enter()
	{
		m_boobat.attackStart();
		m_boobat.scaleX = m_boobat.currAttackSide;
		m_boobat.damager.active = true;
		m_boobat.animator.Play("attack");
		AudioController.Play("UI-Whoosh");
	}

	public override void update(float p_delta)
	{
		m_boobat.position += Vector2.right * m_boobat.currAttackSide * m_boobat.attackSpeed * p_delta;
		if (m_boobat.layFirePillars)
		{
			m_boobat.updateFirePillars(p_delta);
		}
		if (m_boobat.position.x * m_boobat.currAttackSide >= WALL_X)
		{
			m_boobat.changeState(Boobat.State.FOLLOW_MOLLI);
		}
	}

	/// <summary>
	/// Damage is live only during the sweep.
	/// </summary>
	public override void exit()
	{
		m_boobat.damager.active = false;
	}
}

public class BoobatDespawnState : BoobatState
{
	public BoobatDespawnState(Boobat p_boobat) : base(p_boobat) { }

	public override void enter()
	{
		m_boobat.damager.active = false;
		m_boobat.animator.Play("despawn", () => m_boobat.destroy());
	}
}

public class BoobatTransformState : BoobatState
{
	public BoobatTransformState(Boobat p_boobat) : base(p_boobat) { }

	public override void enter()
	{
		m_boobat.damager.active = false;
		m_boobat.animator.Play("transform", () =>
		{
			m_boobat.isPhantom = true;
			m_boobat.damager.team = Team.ENEMY;
			m_boobat.changeState(Boobat.State.FOLLOW_MOLLI);
		});
	}
}
