/*
 * Runs a scripted intro attack for a boss entity. initialize spawns three laser columns at fixed
 * horizontal offsets. The playSequence coroutine then fires four diagonal projectiles and waits
 * until all of them have exploded; each explosion calls OnBulletExploded, which decrements a
 * shared counter. After that it activates the lasers one at a time. Each attack plays an animation
 * whose completion callback returns the entity to its idle loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Stem;

public class PhantomKingIntroEntity : Entity {

	private List<LaserColumn> m_redLasers;
	/// <summary>
	/// Projectiles still waiting to explode. It is set to 4 just before FireProjectile and lowered
	/// by each explosion, and playSequence does not continue until it reaches zero.
	/// </summary>
	private int m_bulletCount;

	public LaserColumn m_redLaserPrefab;

	public Bullet m_candyBullet;

	public const float PROJECTILE_FIRE_DELAY_SLOW = 1.2f;
	public const float LASER_SPAWN_DELAY = 0.18f;
	public const float DELAY_BEFORE_NEXT_LASER = 2f;

	private SoundInstance laughLoop;

	private void OnDisable() {
		ReleaseLaugh();
	}

	/// <summary>
	/// Looping is switched off before stopping, and the instance is handed back to SoundManager.
	/// The field is then cleared, so a second call does nothing.
	/// </summary>
	private void ReleaseLaugh() {
		if(laughLoop != null) {
			laughLoop.Looped = false;
			laughLoop.Stop();
			SoundManager.ReleaseSound(laughLoop);
			laughLoop = null;
		}
	}

	/// <summary>
	/// Does nothing when sound is disabled. Any existing loop is released first, so at most one
	/// laugh instance is held.
	/// </summary>
	private void PlayLaugh() {
		if(AudioController.IsSoundEnabled) {
			ReleaseLaugh();

			laughLoop = SoundManager.GrabSound("PhantomKing-Laugh");
			if (laughLoop != null) {
				laughLoop.Looped = true;
				laughLoop.Play();
			}
		}
	}

	public override void initialize() {
		base.initialize();

		setupLasers();

		// Keeps this entity animating in the GAME_CONTINUE state, matching the laser columns set
		// up above.
		animator.shouldUpdateInStates[StateDefinition.GAME_CONTINUE] = true;
	}

	public IEnumerator playSequence() {
		AudioController.Play("PhantomKing-AttackVoice");
		m_animator.Play("fire-no-close", OnAfterAnimation);

		// first shoot diagonal bullets after delay
		yield return new WaitForSeconds(PROJECTILE_FIRE_DELAY_SLOW);
		m_bulletCount = 4;
		FireProjectile();

		// wait until all bullets have exploded
		while(m_bulletCount > 0) {
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		// shoot first red laser
		AudioController.Play("PhantomKing-AttackVoice");
		m_animator.Play("fire-no-blink", OnAfterAnimation);
		yield return new WaitForSeconds(LASER_SPAWN_DELAY);
		// Index 2 sits at x -1.5, so the lasers fire left, then right (index 0, x 1.5), then
		// center (index 1, x 0).
		m_redLasers[2].activate();
		// wait again
		yield return new WaitForSeconds(DELAY_BEFORE_NEXT_LASER);
		// shoot second red laser
		AudioController.Play("PhantomKing-AttackVoice");
		m_animator.Play("fire-no-blink", OnAfterAnimation);
		yield return new WaitForSeconds(LASER_SPAWN_DELAY);
		m_redLasers[0].activate();
		// wait again
		yield return new WaitForSeconds(3f);
		ReleaseLaugh();
		// shoot third red laser
		AudioController.Play("PhantomKing-AttackVoice");
		m_animator.Play("fire-no-blink", OnAfterAnimation);
		yield return new WaitForSeconds(LASER_SPAWN_DELAY);
		m_redLasers[1].activate();

	}

	/// <summary>
	/// Spawns four bullets at this entity's position, one along each diagonal: (1,1), (-1,1),
	/// (-1,-1), (1,-1). Each bullet subscribes OnBulletExploded, so every explosion lowers
	/// m_bulletCount.
	/// </summary>
	private void FireProjectile() {

		AudioController.Play("PhantomKing-ShootProjectile");

		Room room = m_gameController.currentRoom;

		Bullet bullet = room.Spawn<Bullet>(EntityType.PROJECTILE, m_candyBullet.name, true, true);
		bullet.position = position;
		bullet.overrideUpdate = true;
		bullet.explodeAction += OnBulletExploded;
		bullet.shootDefault(1, new Vector2(1, 1), false, false);

		bullet = room.Spawn<Bullet>(EntityType.PROJECTILE, m_candyBullet.name, true, true);
		bullet.position = position;
		bullet.overrideUpdate = true;
		bullet.explodeAction += OnBulletExploded;
		bullet.shootDefault(1, new Vector2(-1, 1), false, false);

		bullet = room.Spawn<Bullet>(EntityType.PROJECTILE, m_candyBullet.name, true, true);
		bullet.position = position;
		bullet.overrideUpdate = true;
		bullet.explodeAction += OnBulletExploded;
		bullet.shootDefault(1, new Vector2(-1, -1), false, false);

		bullet = room.Spawn<Bullet>(EntityType.PROJECTILE, m_candyBullet.name, true, true);
		bullet.position = position;
		bullet.overrideUpdate = true;
		bullet.explodeAction += OnBulletExploded;
		bullet.shootDefault(1, new Vector2(1, -1), false, false);
	}

	private void OnAfterAnimation() {
		m_animator.Play("idle-loop");
	}

	/// <summary>
	/// Shakes the screen once per bullet, so the four diagonal shots give four shakes.
	/// </summary>
	private void OnBulletExploded() {
		m_effectsController.ScreenShake(1);
		m_bulletCount--;
	}

	/// <summary>
	/// Spawns three columns at x 1.5, 0 and -1.5. Their list indices follow spawn order, and
	/// playSequence addresses the lasers by those indices.
	/// </summary>
	private void setupLasers() {
		m_redLasers = new List<LaserColumn>();
		Room room = m_gameController.currentRoom;

		LaserColumn redLaser = room.Spawn<LaserColumn>(EntityType.UNDEFINED, m_redLaserPrefab.name, false, true);
		redLaser.position = new Vector2(1.5f,0f);
		redLaser.animator.shouldUpdateInStates[StateDefinition.GAME_CONTINUE] = true;
		m_redLasers.Add(redLaser);

		redLaser = room.Spawn<LaserColumn>(EntityType.UNDEFINED, m_redLaserPrefab.name, false, true);
		redLaser.position = new Vector2(0,0f);
		redLaser.animator.shouldUpdateInStates[StateDefinition.GAME_CONTINUE] = true;
		m_redLasers.Add(redLaser);

		redLaser = room.Spawn<LaserColumn>(EntityType.UNDEFINED, m_redLaserPrefab.name, false, true);
		redLaser.position = new Vector2(-1.5f,0f);
		redLaser.animator.shouldUpdateInStates[StateDefinition.GAME_CONTINUE] = true;
		m_redLasers.Add(redLaser);

	}

}
