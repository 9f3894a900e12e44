/*
 * Drives an entity that hops between random spots and hands out items: after spawning, it hops to
 * a random room point dropped onto that point's floor, plays a reveal that spawns a bomb and a
 * pickup, rests, and hops again. The bombs it made stay in its bombs list, which is pruned of gone
 * ones each time a new one is added.
 */
using UnityEngine;

public class BunberFamiliarState : EntityState
{
	protected BunberFamiliar m_bunber;

	public BunberFamiliarState(BunberFamiliar p_bunber) : base(p_bunber)
	{
		m_bunber = p_bunber;
	}
}

public class BunberFamiliarSpawnState : BunberFamiliarState
{
	public BunberFamiliarSpawnState(BunberFamiliar p_bunber) : base(p_bunber) { }

	public override void enter()
	{
		m_bunber.animator.Play("spawn", () => m_bunber.changeState(BunberFamiliar.State.MOVE_TO_TARGET_POINT));
	}
}

public class BunberFamiliarMoveToTargetPointState : BunberFamiliarState
{
	public const float SPEED = 2f;

	Vector2 m_target;

	public BunberFamiliarMoveToTargetPointState(BunberFamiliar p_bunber) : base(p_bunber) { }

	public override void enter()
	{
		Room room = m_gameController.currentRoom;
		Vector2 point = room.getRandomPoint();
		// Y snaps to the floor line of whichever floor the random point falls on.
		m_target = new Vector2(point.x, room.getFloorYPos(room.getCurrentFloor(point.y)));
		// Facing is set once, since the hop doesn't change direction.
		m_bunber.scaleX = m_target.x > m_bunber.position.x ? 1 : -1;
		m_bunber.animator.Play("hop");
	}

	public override void update(float p_delta)
	{
		m_bunber.position = Vector2.MoveTowards(m_bunber.position, m_target, SPEED * p_delta);
		if (Vector2.Distance(m_bunber.position, m_target) < 0.01f)
		{
			m_bunber.changeState(BunberFamiliar.State.REVEAL_ITEM);
		}
	}
}

public class BunberFamiliarRevealItemState : BunberFamiliarState
{
	public const float REST_TIME = 6f;
	public const string BOMB_PREFAB = "SugarBomb";

	float m_timer;

	public BunberFamiliarRevealItemState(BunberFamiliar p_bunber) : base(p_bunber) { }

	public override void enter()
	{
		// The rest counts from the start of the reveal, so the 6 s include the animation; the bomb
		// and pickup appear only when the animation ends.
		m_timer = REST_TIME;
		m_bunber.animator.Play("reveal", () =>
		{
			Bomb bomb = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, BOMB_PREFAB, true, true);
			bomb.position = m_bunber.bombSpawnPoint.position;
			m_bunber.bombs.RemoveAll(x => x == null || !x.active);
			m_bunber.bombs.Add(bomb);

			EntityController entities = Singleton<ApplicationController>.Instance.GetController<EntityController>();
			entities.spawnPickup(Vector2.up, m_bunber.itemSpawnPoint.position);
			AudioController.Play("GetItem");
			m_bunber.animator.Play("idle");
		});
	}

	public override void update(float p_delta)
	{
		m_timer -= p_delta;
		if (m_timer <= 0f)
		{
			m_bunber.changeState(BunberFamiliar.State.MOVE_TO_TARGET_POINT);
		}
	}
}

public class BunberFamiliarDespawnState : BunberFamiliarState
{
	public BunberFamiliarDespawnState(BunberFamiliar p_bunber) : base(p_bunber) { }

	public override void enter()
	{
		m_bunber.animator.Play("despawn", () => m_bunber.destroy());
	}
}
