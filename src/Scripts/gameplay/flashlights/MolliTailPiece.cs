/*
 * A follower that joins the player's follower chain on initialize and counts as done once it
 * starts exploding; Explode runs once, plays a sound, may drop a pickup and destroys the piece
 * when the animation ends.
 */
using UnityEngine;

public class MolliTailPiece : Entity, IFollower
{
	bool m_exploding;

	public string id
	{
		get { return "MolliTailPiece"; }
	}

	public Object reference
	{
		get { return this; }
	}

	public Vector2 pos
	{
		get { return position; }
		set { position = value; }
	}

	public bool insertFront
	{
		get { return false; }
	}

	public override void initialize()
	{
		base.initialize();
		m_exploding = false;
		m_animator.Play("idle");
		m_player.addFollower(this);
	}

	public bool hasFollowObjectiveBeenReached()
	{
		return m_exploding;
	}

	public void followObjectiveReached()
	{
	}

	public void Explode(bool p_dropPickup)
	{
		if (m_exploding)
		{
			return;
		}
		m_exploding = true;
		AudioController.Play("PumpkinBomb");
		if (p_dropPickup)
		{
			m_entityController.spawnPickup(Vector2.up, position);
		}
		m_animator.Play("explode", destroy);
	}
}
