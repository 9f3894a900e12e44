/*
 * One segment of a worm boss. It moves along waypoint paths, turns its sprite to match its
 * direction of travel, and can fire either projectiles or, on a CC-boss worm, a growing beam.
 * initializePart must run first: it binds the part to its worm, copies the worm's health,
 * subscribes OnHit and prepares the beam damager and bomb timer. Each frame, Update works out the
 * movement flags from the position change since the previous frame; shooting logic and
 * PhantomWormHead both read these flags. The first hit marks the part dead, switches it to
 * "damaged-" animations and weaker shots, and cancels any shot in progress.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PhantomWormPart : EnemyEntity
{
	/// <summary>
	/// Only used by initializePart, which arms the bomb timer when this is set.
	/// </summary>
	public bool laysBombs;

	public bool m_shoots;

	/// <summary>
	/// Starts with an empty delegate so it can be invoked with no subscribers.
	/// </summary>
	public event Action<int> wayPointChangeAction = delegate
	{
	};

	public Transform m_shootPoint;

	public Projectile m_bullet;

	public Projectile m_damagedBullet;

	public SpriteAnimation m_auraEffect;

	public GameObject m_outline;

	public GameObject m_outlineInvincible;

	public SpriteRenderer overlay;

	public Color blinkColor;

	public SpriteAnimation m_damageSkiz;

	protected PhantomWorm m_worm;

	public float m_offset;

	protected PhantomWormPart m_lead;

	public bool shouldUpdateFacePlayer = true;

	/// <summary>
	/// Position at the end of the last FacePlayerDirection call that saw movement; direction is
	/// taken from the difference.
	/// </summary>
	public Vector2 lastPosition;

	protected bool m_shooting;

	protected bool m_dead;

	protected bool m_isMovingRight;

	protected bool m_isMovingLeft;

	protected bool m_isMovingUp;

	protected bool m_isMovingDown;

	[HideInInspector]
	public float m_layBombMinTime;

	[HideInInspector]
	public float m_layBombMaxTime;

	[HideInInspector]
	public float m_layBombTimer;

	protected Sequence m_punchSequence;

	protected int currentWaypoint;

	/// <summary>
	/// Empty until a shooting part is hit, then "damaged-", which is put in front of the shoot,
	/// idle and beam animation names.
	/// </summary>
	private string animPrefix;

	private Vector2 originalRenderPosition;

	private const float BEAM_SHOOT_TIME = 2f;

	private const float BEAM_START_HEIGHT = 0.1875f;

	private const float BEAM_GROW_SPEED = 10f;

	/// <summary>
	/// A value of zero or less is replaced with 2 seconds the first time the beam updates.
	/// </summary>
	public float beamShootTime;

	public SpriteAnimation beam;

	public Damager beamDamager;

	[HideInInspector]
	public bool shootingBeam;

	private float beamShootTimer;

	/// <summary>
	/// Current beam length in y, reset to 0.1875 by shootBeam and grown or clipped by updateBeam.
	/// </summary>
	private Vector2 beamSize;

	public override EntityType EntityType
	{
		get
		{
			return EntityType.DONT_DESTROY_ON_LOAD;
		}
	}

	public PhantomWormPathData Path
	{
		get
		{
			return path;
		}
	}

	protected PhantomWormPathData path;

	protected bool m_blink;

	public bool dead
	{
		get
		{
			return m_dead;
		}
	}

	public bool PathFinished
	{
		get
		{
			return pathFinished;
		}
	}

	protected bool pathFinished;

	public float PathSpeedMultiplier
	{
		get
		{
			return pathSpeedMultiplier;
		}
		set
		{
			pathSpeedMultiplier = value;
		}
	}

	protected float pathSpeedMultiplier;

	public bool isMovingRight
	{
		get
		{
			return m_isMovingRight;
		}
	}

	public bool isMovingLeft
	{
		get
		{
			return m_isMovingLeft;
		}
	}

	public bool isMovingUp
	{
		get
		{
			return m_isMovingUp;
		}
	}

	public bool isMovingDown
	{
		get
		{
			return m_isMovingDown;
		}
	}

	public bool shooting
	{
		get
		{
			return m_shooting;
		}
	}

	/// <summary>
	/// The beam damager starts inactive with 6 poison damage, and OnHit later lowers it to 4
	/// physical. The bomb timer is drawn between 2 and 3 seconds.
	/// </summary>
	public virtual void initializePart(PhantomWorm p_worm)
	{
		m_dead = false;
		m_blink = false;
		m_worm = p_worm;
		m_health = m_worm.health;
		animPrefix = string.Empty;
		initialize();
		m_deathSound = "GhostWorm-BodyDeath";
		m_hitBox.hitEvent += OnHit;
		m_animator.Play("idle");
		// Saved so killPunch can put the renderer back after a punch tween is cut short.
		originalRenderPosition = m_renderer.transform.localPosition;
		if ((bool)beamDamager)
		{
			beamDamager.initialize(m_worm);
			beamDamager.active = false;
			beamDamager.damageInfo.amount = 6;
			beamDamager.damageInfo.type = DamageType.POISON;
		}
		if (laysBombs)
		{
			m_layBombMinTime = 2f;
			m_layBombMaxTime = 3f;
			m_layBombTimer = UnityEngine.Random.Range(m_layBombMinTime, m_layBombMaxTime);
		}
		setBeastiaryData(new GameDataEditor.GDEBestiaryData(GameDataEditor.GDEItemKeys.Bestiary_PhantomWorm));
	}

	/// <summary>
	/// BlastWormBomb is always listed, and each bullet prefab is added only if it is assigned.
	/// </summary>
	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		List<EntityPrefabDependency> list = new List<EntityPrefabDependency> { new EntityPrefabDependency("BlastWormBomb", 3) };
		if ((bool)m_bullet)
		{
			list.Add(new EntityPrefabDependency(m_bullet.name, 5));
		}
		if ((bool)m_damagedBullet)
		{
			list.Add(new EntityPrefabDependency(m_damagedBullet.name, 5));
		}
		return list;
	}

	/// <summary>
	/// Has no effect on a dead part. The aura plays only when the part becomes invincible, and
	/// playAuraEffect skips it while the part is shooting.
	/// </summary>
	public virtual void setInvincible(bool p_invincible)
	{
		if (!m_dead)
		{
			m_hitBox.active = !p_invincible;
			m_outline.SetActive(!p_invincible);
			m_outlineInvincible.SetActive(p_invincible);
			if (p_invincible)
			{
				playAuraEffect();
			}
		}
	}

	/// <summary>
	/// Only sets the flag, and only for a CC-boss worm with an overlay; update does the flashing.
	/// </summary>
	public void blink()
	{
		if ((bool)m_worm && m_worm.isCCBoss && (bool)overlay)
		{
			m_blink = true;
		}
	}

	public void stopBlink()
	{
		if ((bool)overlay)
		{
			m_blink = false;
		}
	}

	/// <summary>
	/// The overlay shows blinkColor on frames 16 to 29 of every 30 and is clear on 0 to 15, so
	/// frame 47 (47 % 30 = 17) is coloured.
	/// </summary>
	public override void update(float p_deltaTime)
	{
		if (m_blink)
		{
			if ((bool)overlay)
			{
				if (!overlay.isActive())
				{
					overlay.SetActive(true);
				}
				if (Time.frameCount % 30 > 15)
				{
					overlay.color = blinkColor;
				}
				else
				{
					overlay.color = Color.clear;
				}
			}
		}
		else if ((bool)overlay && overlay.isActive())
		{
			overlay.SetActive(false);
		}
	}

	public virtual void playAuraEffect()
	{
		if (m_shooting)
		{
			return;
		}
		AudioController.Play("GhostWorm-AuraSpawn");
		m_auraEffect.SetActive(true);
		// The aura hides itself once its spawn animation ends.
		m_auraEffect.Play("aura-spawn", delegate
		{
			m_auraEffect.SetActive(false);
		});
	}

	/// <summary>
	/// Kill(true) completes the tween before killing it, and the explicit reset covers any offset
	/// left behind.
	/// </summary>
	public virtual void killPunch()
	{
		if (m_punchSequence != null && m_punchSequence.IsActive())
		{
			m_punchSequence.Kill(true);
		}
		m_renderer.transform.localPosition = originalRenderPosition;
	}

	/// <summary>
	/// Restarts at waypoint 0, so a new path is followed from its beginning.
	/// </summary>
	public virtual void setPath(PhantomWormPathData pathData)
	{
		pathFinished = false;
		currentWaypoint = 0;
		path = pathData;
	}

	protected virtual void OnWayPointChange(int p_index)
	{
		this.wayPointChangeAction(p_index);
	}

	/// <summary>
	/// Facing uses Time.deltaTime, while the beam uses GameTime.delta. The damage overlay is kept
	/// two sorting orders above the body.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		if (shouldUpdateFacePlayer)
		{
			FacePlayerDirection(Time.deltaTime);
		}
		updateBeam(GameTime.delta);
		if ((bool)m_damageSkiz && m_damageSkiz.isActive())
		{
			m_damageSkiz.renderer.sortingOrder = m_renderer.sortingOrder + 2;
		}
	}

	/// <summary>
	/// Hides the base punch. The body rises 0.0625 in 0.12 s, holds for 0.12 s, then returns over
	/// 0.24 s with an overshoot, 0.48 s in all. killPunch runs first so the bounce starts from the
	/// rest position.
	/// </summary>
	public new void punch()
	{
		killPunch();
		m_punchSequence = DOTween.Sequence();
		float y = m_renderer.transform.localPosition.y;
		float y2 = m_renderer.transform.localPosition.y + 0.0625f;
		m_punchSequence.Append(m_renderer.transform.DOLocalMoveY(y2, 0.12f).SetEase(Ease.Linear));
		m_punchSequence.AppendInterval(0.12f);
		m_punchSequence.Append(m_renderer.transform.DOLocalMoveY(y, 0.24f).SetEase(Ease.OutBack));
	}

	/// <summary>
	/// The step is path.speed * PathSpeedMultiplier * delta. Within one step of the target, the
	/// part snaps onto it, advances, and raises the event with the new index, which equals Count on
	/// the last point. Otherwise it moves a full step toward the next target. For example, with
	/// speed 2, multiplier 1 and delta 0.1 the step is 0.2: at distance 0.15 it snaps, then moves
	/// 0.2 toward the next waypoint in the same frame.
	/// </summary>
	public void UpdatePathMovement()
	{
		if (!pathFinished && path.wayPoints != null && path.wayPoints.Count > 0)
		{
			if (Vector2.Distance(position, path.wayPoints[currentWaypoint]) <= path.speed * PathSpeedMultiplier * GameTime.delta)
			{
				position = path.wayPoints[currentWaypoint];
				currentWaypoint++;
				OnWayPointChange(currentWaypoint);
				if (currentWaypoint >= path.wayPoints.Count)
				{
					pathFinished = true;
					return;
				}
			}
			position = Vector2.MoveTowards(position, path.wayPoints[currentWaypoint], path.speed * PathSpeedMultiplier * GameTime.delta);
		}
	}

	/// <summary>
	/// Returns early when the part has not moved, so the flags keep the last direction while it
	/// stands still. Horizontal movement wins over vertical, so diagonal travel counts as left or
	/// right. Below floor 1 the sprite stays upright and above floor 2 it is flipped; on floors 1
	/// and 2 it flips only when the player is more than 0.6 below it.
	/// </summary>
	public virtual void FacePlayerDirection(float p_delta)
	{
		if (lastPosition.Equals(position))
		{
			return;
		}
		m_isMovingRight = false;
		m_isMovingLeft = false;
		m_isMovingUp = false;
		m_isMovingDown = false;
		float num = position.x - lastPosition.x;
		float num2 = position.y - lastPosition.y;
		bool flag = m_player.position.y < position.y - 0.6f;
		if (num > 0f)
		{
			scaleX = -1f;
			if (getFloor() < 1)
			{
				scaleY = 1f;
			}
			else if (getFloor() > 2)
			{
				scaleY = -1f;
			}
			else
			{
				scaleY = ((!flag) ? 1 : (-1));
			}
			rotation = 0f;
			m_isMovingRight = true;
		}
		else if (num < 0f)
		{
			scaleX = 1f;
			if (getFloor() < 1)
			{
				scaleY = 1f;
			}
			else if (getFloor() > 2)
			{
				scaleY = -1f;
			}
			else
			{
				scaleY = ((!flag) ? 1 : (-1));
			}
			rotation = 0f;
			m_isMovingLeft = true;
		}
		else if (num2 > 0f)
		{
			if (position.x > 0f)
			{
				scaleX = -1f;
				rotation = 90f;
			}
			else
			{
				scaleX = 1f;
				rotation = 270f;
			}
			scaleY = 1f;
			m_isMovingUp = true;
		}
		else if (num2 < 0f)
		{
			if (position.x > 0f)
			{
				scaleX = 1f;
				rotation = 90f;
			}
			else
			{
				scaleX = -1f;
				rotation = 270f;
			}
			scaleY = 1f;
			m_isMovingDown = true;
		}
		lastPosition = position;
	}

	/// <summary>
	/// Only the first hit counts, because the handler unsubscribes itself. Damager and hit box are
	/// switched off on every call.
	/// </summary>
	public void OnHit(Entity p_attacker)
	{
		m_damager.active = false;
		m_hitBox.active = false;
		if (!m_dead)
		{
			m_hitBox.hitEvent -= OnHit;
			m_dead = true;
			m_animator.Play("damaged");
			AudioController.Play(m_deathSound);
			if (m_shoots)
			{
				animPrefix = "damaged-";
			}
			if ((bool)m_damageSkiz)
			{
				m_damageSkiz.SetActive(true);
				m_damageSkiz.Play("idle");
			}
			if ((bool)beamDamager)
			{
				beamDamager.damageInfo.amount = 4;
				beamDamager.damageInfo.type = DamageType.PHYSICAL;
			}
		}
		DisableShooting();
	}

	/// <summary>
	/// death is passed to DissolveBeam so the beam-end body animation is skipped when the part is
	/// dying.
	/// </summary>
	public void DisableShooting(bool death = false)
	{
		shootingBeam = false;
		m_shooting = false;
		stopBlink();
		if ((bool)beamDamager)
		{
			beamDamager.boxCollider.enabled = false;
		}
		if ((bool)beam)
		{
			DissolveBeam(death);
		}
		if ((bool)m_outline)
		{
			m_outline.SetActive(false);
			m_outlineInvincible.SetActive(false);
		}
	}

	/// <summary>
	/// The renderer is hidden only when the death animation finishes.
	/// </summary>
	public void PlayDeathExplosion()
	{
		AudioController.Play("DefeatEnemy");
		if ((bool)m_damageSkiz)
		{
			m_damageSkiz.SetActive(false);
		}
		killPunch();
		m_animator.Play("death", delegate
		{
			m_renderer.enabled = false;
		});
		DisableShooting(true);
	}

	/// <summary>
	/// Ignored while a shot is already running. On a part with m_shoots unset, m_shooting never
	/// becomes true.
	/// </summary>
	public virtual void shoot()
	{
		if (shooting)
		{
			return;
		}
		killPunch();
		stopBlink();
		if (m_shoots)
		{
			if (m_worm.isCCBoss)
			{
				m_shooting = true;
				shootBeam();
			}
			else
			{
				m_shooting = true;
				shootProjectile();
			}
		}
	}

	private void shootProjectile()
	{
		m_animator.Play(animPrefix + "shoot", shootingProjectileFrameEvents);
	}

	/// <summary>
	/// Frame 10 fires and frame 12 ends the shot. The early return drops the shot if
	/// DisableShooting cleared m_shooting during the animation.
	/// </summary>
	private void shootingProjectileFrameEvents(int frame)
	{
		if (!shooting)
		{
			return;
		}
		if (frame == 10)
		{
			AudioController.Play("GhostWorm-Shoot");
			Vector2 vector = Vector2.zero;
			// Moving vertically, the part fires horizontally toward the centre, with x > 0 going
			// left. Moving horizontally, it fires up below floor 1, down above floor 2, and
			// otherwise toward the player's height.
			if (m_isMovingUp || isMovingDown)
			{
				if (position.x > 0f)
				{
					vector = Vector2.left;
				}
				else if (position.x < 0f)
				{
					vector = Vector2.right;
				}
				else
				{
					vector = ((!(m_player.position.x > position.x)) ? Vector2.left : Vector2.right);
				}
			}
			else if (getFloor() < 1)
			{
				vector = Vector2.up;
			}
			else if (getFloor() > 2)
			{
				vector = Vector2.down;
			}
			else
			{
				vector = ((!(m_player.position.y > position.y)) ? Vector2.down : Vector2.up);
			}
			Room currentRoom = m_gameController.currentRoom;
			// A dead part fires the damaged bullet prefab.
			string prefabName = ((!dead) ? m_bullet.name : m_damagedBullet.name);
			Projectile projectile = currentRoom.Spawn<Projectile>(EntityType.PROJECTILE, prefabName, false, true);
			projectile.position = m_shootPoint.position;
			projectile.shootDefault(1.5f, vector, false, false);
		}
		else if (frame == 12)
		{
			m_shooting = false;
			m_animator.Play(animPrefix + "idle");
		}
	}

	/// <summary>
	/// The collider is 0.0625 narrower than the sprite and is offset by half its height, so it
	/// grows from the base along the part's local up.
	/// </summary>
	private void shootBeam()
	{
		beamSize = new Vector2(beam.renderer.size.x, 0.1875f);
		beam.renderer.size = beamSize;
		beamDamager.boxCollider.size = beamSize - Vector2.right * 0.0625f;
		beamDamager.boxCollider.offset = new Vector2(0f, beamSize.y * 0.5f);
		m_animator.Play(animPrefix + "shoot-beam-start", shootingBeamStartFrameEvents);
	}

	/// <summary>
	/// At frame 12 the beam becomes active and the loop animation starts; updateBeam only runs
	/// while that loop plays.
	/// </summary>
	private void shootingBeamStartFrameEvents(int frame)
	{
		if (frame == 12)
		{
			shootingBeam = true;
			beamShootTimer = 0f;
			beam.SetActive(true);
			beam.Play(animPrefix + "idle");
			beamDamager.boxCollider.enabled = true;
			m_animator.Play(animPrefix + "shoot-beam-loop");
			AudioController.Play("PhantomKing-RedBeamCharge");
		}
	}

	/// <summary>
	/// Each frame the beam casts along transform.up for its current length plus 0.25 against Block.
	/// A hit clips the length to the hit distance; otherwise the beam grows 10 units per second,
	/// about 0.167 per frame at 60 fps. It dissolves after beamShootTime.
	/// </summary>
	private void updateBeam(float p_deltaTime)
	{
		if (!shootingBeam || !m_animator.CurrentAnimationName.Equals(animPrefix + "shoot-beam-loop"))
		{
			return;
		}
		beamShootTimer += p_deltaTime;
		if (beamShootTime <= 0f)
		{
			beamShootTime = 2f;
		}
		if (beamShootTimer >= beamShootTime)
		{
			DissolveBeam();
			return;
		}
		RaycastHit2D raycastHit2D = Physics2D.Raycast(position, transform.up, beamSize.y + 0.25f, LayerMask.GetMask("Block"));
		if ((bool)raycastHit2D)
		{
			Debug.DrawRay(position, transform.up * (beamSize.y + 0.25f), Color.red);
			beamSize.y = raycastHit2D.distance;
			beam.renderer.size = beamSize;
			beamDamager.boxCollider.size = beamSize - Vector2.right * 0.0625f;
			beamDamager.boxCollider.offset = new Vector2(0f, beamSize.y * 0.5f);
			return;
		}
		beamSize.y += 10f * p_deltaTime;
		beam.renderer.size = beamSize;
		beamDamager.boxCollider.size = beamSize - Vector2.right * 0.0625f;
		beamDamager.boxCollider.offset = new Vector2(0f, beamSize.y * 0.5f);
	}

	/// <summary>
	/// The beam-end body animation is skipped when the part is damaged or dying. An inactive beam
	/// finishes at once through OnBeamDissolved.
	/// </summary>
	public void DissolveBeam(bool death = false)
	{
		shootingBeam = false;
		beamDamager.boxCollider.enabled = false;
		if (!m_animator.CurrentAnimationName.Equals("damaged") && !m_animator.CurrentAnimationName.Equals("death") && !death)
		{
			m_animator.Play(animPrefix + "shoot-beam-end");
		}
		if (beam.isActive())
		{
			beam.Play(animPrefix + "dissolve", OnBeamDissolved);
		}
		else
		{
			OnBeamDissolved();
		}
	}

	/// <summary>
	/// For beams, m_shooting is cleared here rather than in a frame event.
	/// </summary>
	private void OnBeamDissolved()
	{
		m_shooting = false;
		beam.SetActive(false);
		if (!m_animator.CurrentAnimationName.Equals("damaged") && !m_animator.CurrentAnimationName.Equals("death"))
		{
			m_animator.Play(animPrefix + "idle");
		}
	}

	/// <summary>
	/// Left empty, so worm parts get no shadow.
	/// </summary>
	protected override void createShadow()
	{
	}
}
