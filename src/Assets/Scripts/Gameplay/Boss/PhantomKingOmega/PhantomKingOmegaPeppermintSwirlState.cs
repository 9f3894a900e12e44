/*
 * Runs the peppermint swirl: the boss fades out, reappears low in the room and spins two rings of
 * four peppermint damagers around peppermintSwirlCenter. It then fades out again, returns to floor
 * row 1 and goes to the next state. update drives everything from the flags fadingOut, fadingIn,
 * waitToAttack and attacking. finishFade decides whether a completed fade leads to the attack or
 * to leaving, and the outer ring's schedule decides when the attack ends.
 */
using UnityEngine;

public class PhantomKingOmegaPeppermintSwirlState : PhantomKingOmegaState
{
	private const float FADE_SPEED = 1f;
	/// <summary>
	/// Each ring eases to its next target over 7 seconds; the outer ring's four targets end the
	/// attack after 28 seconds, plus the 1 second wait.
	/// </summary>
	private const float LERP_DURATION = 7f;
	private const float MAX_MOVE_ANGLE = 360f;
	private const float WAIT_TO_ATTACK_DURATION = 1f;

	private float innerRadius;
	private float outerRadius;

	private float innerAngleOffset;
	private float outerAngleOffset;

	private float innerFromSpeed;
	private float outerFromSpeed;

	private float innerLerpTime;
	private float outerLerpTime;

	private int innerCurrentTargetSpeedIndex;
	private int outerCurrentTargetSpeedIndex;
	private float[] innerTargetAngles;
	private float[] outerTargetAngles;
	private float innerTargetAngle;
	private float outerTargetAngle;

	private float innerTime;
	private float outerTime;

	private bool fadingIn;
	private bool fadingOut;
	private bool finishFade;
	/// <summary>
	/// waitToAttack holds the rings still for one second after they spawn, before attacking turns
	/// on.
	/// </summary>
	private bool waitToAttack;

	private bool attacking;

	private float alpha;
	private float waitToAttackTimer;

	private PeppermintDamager[] innerPeppermints;
	private PeppermintDamager[] outerPeppermints;

	public PhantomKingOmegaPeppermintSwirlState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		fadingIn = false;
		fadingOut = false;
		waitToAttack = false;

		attacking = false;
		finishFade = false;

		alpha = 1f;
		waitToAttackTimer = 0f;

		innerCurrentTargetSpeedIndex = 0;
		outerCurrentTargetSpeedIndex = 0;
		// Fractions of a full turn: 0.75 means 270 degrees and -0.5 means 180 degrees backwards.
		// The inner ring wraps around its list, while the outer ring's wrap ends the attack.
		innerTargetAngles = new float[] { 0.75f, -0.5f, -0.75f, -0.5f };
		outerTargetAngles = new float[] { 0.75f, -0.5f, 0.75f, 0.5f };
		innerTargetAngles.Shuffle();
		outerTargetAngles.Shuffle();

		m_king.setInvincible(true);

		m_king.animator.Play("spawn-dark-aura", fadeOut);

		m_king.despawnFamiliars();
	}

	public override void update(float p_delta)
	{
		if (fadingOut)
		{
			// At FADE_SPEED 1 a fade lasts one second; alpha can overshoot past 0 or 1, so it is
			// snapped before use.
			alpha -= FADE_SPEED * p_delta;
			m_king.spriteRenderer.color = new Color(1, 1, 1, alpha);
			m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, alpha);

			if (alpha <= 0)
			{
				m_king.spriteRenderer.color = new Color(1, 1, 1, 0);
				m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, 0);

				// finishFade picks the spot: (0, -0.6) for the attack, or (0, floor row 1) when
				// leaving.
				if (finishFade)
				{
					m_king.position = new Vector2(0, m_gameController.currentRoom.getFloorYPos(1));
				}
				else
				{
					m_king.position = new Vector2(0, -0.6f);
				}

				fadingOut = false;
				// fadeIn sets fadingIn, so the block below runs in this same update and adds one
				// frame of alpha.
				fadeIn();
			}
		}

		if (fadingIn)
		{
			alpha += FADE_SPEED * p_delta;

			m_king.spriteRenderer.color = new Color(1, 1, 1, alpha);
			m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, alpha);

			if (alpha >= 1)
			{
				m_king.spriteRenderer.color = new Color(1, 1, 1, 1);
				m_king.shadow.color = new Color(m_king.shadow.color.r, m_king.shadow.color.g, m_king.shadow.color.b, 1);

				fadingIn = false;

				if (finishFade)
				{
					m_king.goToNextState();
				}
				else
				{
					attack();
				}
			}
		}

		if (waitToAttack)
		{
			waitToAttackTimer += p_delta;

			if (waitToAttackTimer >= WAIT_TO_ATTACK_DURATION)
			{
				waitToAttack = false;
				attacking = true;
			}
		}

		if (attacking)
		{
			// Inner
			innerTime += p_delta;
			innerLerpTime += p_delta;
			float lerpInnerValue = innerLerpTime / LERP_DURATION;

			// Rotate peppermints:
			innerAngleOffset = Mathf.SmoothStep(innerFromSpeed, innerTargetAngle, lerpInnerValue);
			TomUtils.orbitMovementXY(innerPeppermints, m_king.peppermintSwirlCenter.position, innerRadius, innerAngleOffset);

			if (lerpInnerValue >= 1)
			{
				innerTime = 0f;
				innerLerpTime = 0f;

				innerFromSpeed = innerAngleOffset;
				innerCurrentTargetSpeedIndex++;
				if (innerCurrentTargetSpeedIndex >= innerTargetAngles.Length)
					innerCurrentTargetSpeedIndex = 0;

				// Example: an offset of 270 and a fraction of -0.5 give a target of 90, a half
				// turn back.
				innerTargetAngle = innerAngleOffset + MAX_MOVE_ANGLE * innerTargetAngles[innerCurrentTargetSpeedIndex];
			}

			// Outer:
			outerTime += p_delta;
			outerLerpTime += p_delta;
			float lerpOuterValue = outerLerpTime / LERP_DURATION;

			// Rotate peppermints:
			outerAngleOffset = Mathf.SmoothStep(outerFromSpeed, outerTargetAngle, lerpOuterValue);
			TomUtils.orbitMovementXY(outerPeppermints, m_king.peppermintSwirlCenter.position, outerRadius, outerAngleOffset);

			if (lerpOuterValue >= 1)
			{
				outerTime = 0f;
				outerLerpTime = 0f;

				outerFromSpeed = outerAngleOffset;
				outerCurrentTargetSpeedIndex++;
				if (outerCurrentTargetSpeedIndex >= outerTargetAngles.Length)
				{
					outerCurrentTargetSpeedIndex = 0;
					// Called before the next target is set; the rings then stop moving because
					// attacking is now false.
					OnFinishedAttack();
				}

				outerTargetAngle = outerAngleOffset + MAX_MOVE_ANGLE * outerTargetAngles[outerCurrentTargetSpeedIndex];
			}
		}
	}

	private void fadeOut()
	{
		m_king.animator.Play("idle");
		fadingOut = true;
		alpha = 1f;
	}
	
	private void fadeIn()
	{
		fadingIn = true;
		alpha = 0f;
	}

	private void attack()
	{
		waitToAttack = true;
		waitToAttackTimer = 0f;

		innerRadius = 1.25f;
		outerRadius = 2.5f;

		innerTime = 0f;
		outerTime = 0f;
		innerAngleOffset = 0f;
		outerAngleOffset = 0f;

		innerFromSpeed = innerAngleOffset;
		outerFromSpeed = outerAngleOffset;

		innerLerpTime = 0f;
		outerLerpTime = 0f;

		innerCurrentTargetSpeedIndex = 0;
		outerCurrentTargetSpeedIndex = 0;

		innerTargetAngle = innerAngleOffset + MAX_MOVE_ANGLE * innerTargetAngles[innerCurrentTargetSpeedIndex];
		outerTargetAngle = outerAngleOffset + MAX_MOVE_ANGLE * outerTargetAngles[outerCurrentTargetSpeedIndex];

		innerPeppermints = new PeppermintDamager[4];
		outerPeppermints = new PeppermintDamager[4];

		for (int i = 0; i < innerPeppermints.Length; i++)
		{
			// 360 / 4 is the integer 90, so each ring starts with peppermints at 0, 90, 180 and
			// 270 degrees.
			float circlePosition = 360 / innerPeppermints.Length * i;

			innerPeppermints[i] = m_gameController.currentRoom.Spawn<PeppermintDamager>(EntityType.UNDEFINED, "PeppermintDamager");
			innerPeppermints[i].position = TomUtils.GetCirclePointXY(m_king.peppermintSwirlCenter.position, innerRadius, circlePosition);
		}

		for (int i = 0; i < outerPeppermints.Length; i++)
		{
			float circlePosition = 360 / outerPeppermints.Length * i;

			outerPeppermints[i] = m_gameController.currentRoom.Spawn<PeppermintDamager>(EntityType.UNDEFINED, "PeppermintDamager");
			outerPeppermints[i].position = TomUtils.GetCirclePointXY(m_king.peppermintSwirlCenter.position, outerRadius, circlePosition);
		}
	}

	private void OnFinishedAttack()
	{
		attacking = false;
		finishFade = true;
		despawnPeppermints();
		fadeOut();
	}

	/// <summary>
	/// Explodes all eight peppermints; attack creates the arrays, and this only runs after
	/// attacking was set, which needs attack first.
	/// </summary>
	private void despawnPeppermints()
	{
		for (int i = 0; i < innerPeppermints.Length; i++)
		{
			innerPeppermints[i].explode();
		}
		for (int i = 0; i < outerPeppermints.Length; i++)
		{
			outerPeppermints[i].explode();
		}
	}
}
