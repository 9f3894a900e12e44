/*
 * Hides the body and teleports the boss's eyes around a darkened room, firing one aimed projectile
 * per hop. Each hop is OnFadeOut, which picks a grid spot and starts the eye animation and a delay
 * timer. update fires the projectile when the timer runs out, and the end of the animation calls
 * OnAfterFireProjectile. That either hops again or, after the chosen count, lightens the room and
 * moves to the next state. At half health or below, hops use the fast timing and swap wall spikes
 * between the two sides.
 */
using UnityEngine;

public class PhantomKingOmegaEyeCandyAttackState : PhantomKingOmegaState
{
	public const int MIN_FIRE_PROJECTILE_TIMES = 4;
	public const int MAX_FIRE_PROJECTILE_TIMES = 8;
	public const float MIN_PLAYER_DISTANCE = 2f;
	public const float PROJECTILE_FIRE_DELAY_SLOW = 1.2f;
	public const float PROJECTILE_FIRE_DELAY_MEDIUM = PROJECTILE_FIRE_DELAY_SLOW - 0.3f;
	public const float PROJECTILE_FIRE_DELAY_FAST = PROJECTILE_FIRE_DELAY_SLOW - 0.6f;
	public const float RIGHT_SIDE = 1.5f;
	public const float LEFT_SIDE = -1.5f;

	/// <summary>
	/// Hops for this entry; Random.Range with int bounds excludes the max, so the count is 4 to 7.
	/// </summary>
	private int m_projectileFireTimes;
	private int m_projectileFireCount;
	/// <summary>
	/// Nine spots, at x 1.5, 0 and -1.5 on floor rows 1 to 3, rebuilt on each enter.
	/// </summary>
	private Vector2[] m_fadePositions;
    /// <summary>
    /// Kept across entries: two spike sets, made once on the first swap; currentSpikes marks the
    /// one on a wall.
    /// </summary>
    private TiledVine[] phantomSpikes;
    private int currentSpikes;
    private bool updateFireProjectile;
    private float fireProjectileTimer;

	public PhantomKingOmegaEyeCandyAttackState(BossEntity p_boss) : base(p_boss) { }

    public override void enter()
	{
		m_projectileFireTimes = Random.Range(MIN_FIRE_PROJECTILE_TIMES, MAX_FIRE_PROJECTILE_TIMES);
		m_projectileFireCount = 0;
        currentSpikes = 0;
        updateFireProjectile = false;
        fireProjectileTimer = 0f;
        
        float yPosRowOne = m_gameController.currentRoom.getFloorYPos(1);
        float yPosRowTwo = m_gameController.currentRoom.getFloorYPos(2);
        float yPosRowThree = m_gameController.currentRoom.getFloorYPos(3);

        m_fadePositions = new Vector2[]{ new Vector2(RIGHT_SIDE, yPosRowOne), new Vector2(0f, yPosRowOne), new Vector2(LEFT_SIDE, yPosRowOne),
	        new Vector2(RIGHT_SIDE, yPosRowTwo), new Vector2(0f, yPosRowTwo), new Vector2(LEFT_SIDE, yPosRowTwo),
	        new Vector2(RIGHT_SIDE, yPosRowThree), new Vector2(0f, yPosRowThree), new Vector2(LEFT_SIDE, yPosRowThree) };

		NormalRoom room = m_gameController.currentRoom as NormalRoom;
		room.darkenRoom();

		m_king.setInvincible(true);

		m_king.animator.Play("fade-out", OnFadeOut);
	}

	public override void update(float p_delta)
	{
		if (updateFireProjectile)
		{
			fireProjectileTimer -= p_delta;
			if (fireProjectileTimer <= 0f)
			{
				updateFireProjectile = false;
				FireProjectile();
			}
		}
	}

	public override void exit()
	{
        despawnPhantomSpikes();
	}
    
    private void swapPhantomSpikes()
    {
        // Both sets start inactive, so only the one chosen below appears.
        if (phantomSpikes == null || phantomSpikes.Length < 2)
        {
			phantomSpikes = new TiledVine[2];
			phantomSpikes[0] = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "PhantomSpikes");
			phantomSpikes[0].despawnAfterTime = false;
			phantomSpikes[0].SetActive(false);

			phantomSpikes[1] = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "PhantomSpikes");
			phantomSpikes[1].despawnAfterTime = false;
			phantomSpikes[1].SetActive(false);
        }

        if (phantomSpikes[currentSpikes].isActive())
            phantomSpikes[currentSpikes].despawn(false);

        // Index 0 goes on side 1 and index 1 on side -1; since enter resets currentSpikes to 0,
        // the first swap of each entry uses index 1 on side -1.
        currentSpikes = currentSpikes == 1 ? 0 : 1;
        phantomSpikes[currentSpikes].SetActive(true);
        phantomSpikes[currentSpikes].spawnOnWall(currentSpikes == 1 ? -1 : 1);
    }
    
    private void despawnPhantomSpikes()
    {
        // Null when health never reached half, since only swapPhantomSpikes creates the sets.
        if (phantomSpikes == null)
        {
            return;
        }

        for (int i = 0; i < phantomSpikes.Length; i++)
        {
            if (phantomSpikes[i].isActive())
                phantomSpikes[i].despawn(true);
            else
            {
                phantomSpikes[i].SetActive(true);
                phantomSpikes[i].OnDespawn(); // Forcefully disable all leftovers (children)
            }
        }
    }

	private void OnFadeOut()
	{
        // Uses the same half-health line as the timing choice below: at 50 of 100 health the
        // spikes swap and the fast timing is used.
        if (m_king.health.currentHealth <= m_king.health.maxHealth * 0.5f)
        {
            swapPhantomSpikes();
        }
        
		m_king.animator.SetActive(false);
		m_king.eyes.SetActive(true);
        
		Player player = m_gameController.player;

		Vector2 position = player.position;
		// Rerolls until the spot is more than 2 units from the player and more than 1 unit from
		// where the boss stands, so it never reappears in place.
		while (Vector2.Distance(position, player.position) <= MIN_PLAYER_DISTANCE || Vector2.Distance(position, m_king.position) <= 1f)
		{
			position = m_fadePositions[Random.Range(0, m_fadePositions.Length)];
		}
		m_king.position = position;

        updateFireProjectile = true;
		// Fire delays are 0.9 s for medium and 0.6 s for fast (1.2 minus 0.3 or 0.6); the timer
		// fires the shot, while the end of the eye animation drives the next hop.
		if (m_king.health.currentHealth > m_king.health.maxHealth * 0.5f)
		{
			m_king.eyes.Play("fire-projectile-medium", OnAfterFireProjectile);
            fireProjectileTimer = PROJECTILE_FIRE_DELAY_MEDIUM;
		}
		else
		{
			m_king.eyes.Play("fire-projectile-fast", OnAfterFireProjectile);
            fireProjectileTimer = PROJECTILE_FIRE_DELAY_FAST;
		}
	}

	private void FireProjectile()
	{
		AudioController.Play("PhantomKing-ShootProjectile");

		Player player = m_gameController.player;
		Room room = m_gameController.currentRoom;

		Bullet projectile = room.Spawn<Bullet>(EntityType.PROJECTILE, "PhantomKingProjectileOmega");
		projectile.position = m_king.position;
		// The direction is taken at firing time, so the shot aims where the player is then.
		projectile.shootDefault(1f, (player.position - m_king.position).normalized);
	}

	private void OnAfterFireProjectile()
	{
		m_projectileFireCount++;
		if (m_projectileFireCount >= m_projectileFireTimes)
		{
			m_king.eyes.gameObject.SetActive(false);

			NormalRoom room = m_gameController.currentRoom as NormalRoom;
			room.lightenRoom();

			m_king.goToNextState();
		}
		else
		{
			OnFadeOut();
		}
	}
}
