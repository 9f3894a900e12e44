/*
 * A damaging vine laid as a row of tile clones along a floor, a wall or the ceiling. A spawnOn
 * method lays the tiles and sizes one damager box over the whole line. Update then shows one tile
 * every GROW_DELAY and counts down m_lifeTime. despawn plays each shown tile's despawn animation,
 * and once the last one reports back, OnDespawn hides the tiles and either destroys or deactivates
 * the vine.
 */
using System.Collections.Generic;
using UnityEngine;

public class TiledVine : Entity
{
	public const float WALL_X = 2.15625f;
	public const float GROW_DELAY = 0.03f;

	public SpriteAnimation m_tile;
	public float m_tileSize = 0.5f;
	public float m_thickness = 0.25f;
	public float m_lifeTime = 5f;

	[HideInInspector]
	public bool despawnAfterTime = true;

	/// <summary>
	/// Tile clones are reused across spawns; the list only grows.
	/// </summary>
	private List<SpriteAnimation> m_tiles = new List<SpriteAnimation>();
	private float m_lifeTimer;
	private float m_growTimer;
	private int m_grownCount;
	private int m_activeTileCount;
	private int m_despawnedCount;
	private bool m_growing;
	private bool m_spawned;
	private bool m_despawning;
	private bool m_destroyOnDespawn = true;

	public override void initialize()
	{
		base.initialize();
		despawnAfterTime = true;
		m_destroyOnDespawn = true;
		m_spawned = false;
		m_growing = false;
		m_despawning = false;
		if (m_tile)
			m_tile.gameObject.SetActive(false);
		hideTiles();
	}

	public void spawnOnFloor(int p_floor)
	{
		float y = m_gameController.currentRoom.getFloorYPos(p_floor);
		layTiles(new Vector2(-WALL_X, y), new Vector2(WALL_X, y));
	}

	public void spawnOnWall(int p_side)
	{
		Room room = m_gameController.currentRoom;
		// Mathf.Sign treats 0 as positive, so side 0 uses the right wall.
		float x = WALL_X * Mathf.Sign(p_side);
		layTiles(new Vector2(x, room.getFloorYPos(0)), new Vector2(x, ceilingY()));
	}

	public void spawnOnCeiling()
	{
		float y = ceilingY();
		layTiles(new Vector2(-WALL_X, y), new Vector2(WALL_X, y));
	}

	private float ceilingY()
	{
		Room room = m_gameController.currentRoom;
		// One floor spacing above floor 3; floors 3 and 2 at y 2 and 1 give 3.
		return room.getFloorYPos(3) + (room.getFloorYPos(3) - room.getFloorYPos(2));
	}

	private void layTiles(Vector2 p_from, Vector2 p_to)
	{
		hideTiles();

		Vector2 line = p_to - p_from;
		float length = line.magnitude;
		Vector2 step = line.normalized * m_tileSize;
		// A floor vine is 4.3125 long, so 0.5 tiles give ceil(8.625) = 9 tiles.
		int count = Mathf.Max(1, Mathf.CeilToInt(length / m_tileSize));
		bool vertical = Mathf.Abs(line.y) > Mathf.Abs(line.x);

		// Centered on the line so that the zero-offset collider covers all of it.
		position = p_from + line * 0.5f;

		while (m_tiles.Count < count)
		{
			SpriteAnimation tile = Instantiate(m_tile, transform);
			m_tiles.Add(tile);
		}

		for (int i = 0; i < count; i++)
		{
			m_tiles[i].transform.position = p_from + step * (i + 0.5f);
			m_tiles[i].transform.rotation = Quaternion.Euler(0f, 0f, vertical ? 90f : 0f);
		}

		m_damager.boxCollider.size = vertical ? new Vector2(m_thickness, length) : new Vector2(length, m_thickness);
		m_damager.boxCollider.offset = Vector2.zero;
		m_damager.active = true;

		m_grownCount = 0;
		m_growTimer = 0f;
		m_lifeTimer = m_lifeTime;
		m_growing = true;
		m_spawned = true;
		m_despawning = false;
		m_activeTileCount = count;
		AudioController.Play("Vine-Spawn");
	}

	public override void update(float p_deltaTime)
	{
		if (m_growing)
		{
			m_growTimer -= p_deltaTime;
			// The timer starts at 0, so the first tile shows on the first update; a large delta
			// can show several tiles at once.
			while (m_growing && m_growTimer <= 0f)
			{
				m_growTimer += GROW_DELAY;
				SpriteAnimation tile = m_tiles[m_grownCount];
				tile.gameObject.SetActive(true);
				tile.Play("spawn", () => { tile.Play("idle"); });
				m_grownCount++;
				m_growing = m_grownCount < m_activeTileCount;
			}
		}

		if (m_spawned && !m_despawning && despawnAfterTime)
		{
			m_lifeTimer -= p_deltaTime;
			if (m_lifeTimer <= 0f)
				despawn();
		}
	}

	public void despawn(bool p_destroy = true)
	{
		if (m_despawning)
			return;

		m_destroyOnDespawn = p_destroy;
		m_despawning = true;
		m_growing = false;
		m_damager.active = false;
		m_despawnedCount = 0;

		int shown = 0;
		for (int i = 0; i < m_tiles.Count; i++)
		{
			SpriteAnimation tile = m_tiles[i];
			// Only shown tiles animate out, and their count is what OnTileDespawned waits for.
			if (!tile.gameObject.activeSelf)
				continue;
			shown++;
			tile.Play("despawn", OnTileDespawned);
		}

		m_activeTileCount = shown;
		// No tile would call back, so the despawn finishes now.
		if (shown == 0)
			OnDespawn();
	}

	private void OnTileDespawned()
	{
		m_despawnedCount++;
		if (m_despawnedCount >= m_activeTileCount)
			OnDespawn();
	}

	public void OnDespawn()
	{
		// Reset to destroy, so the next despawn defaults to it.
		bool destroyIt = m_destroyOnDespawn;
		m_destroyOnDespawn = true;
		m_despawning = false;
		m_spawned = false;
		m_growing = false;
		m_damager.active = false;
		hideTiles();

		if (destroyIt)
			destroy();
		else
			gameObject.SetActive(false);
	}

	private void hideTiles()
	{
		for (int i = 0; i < m_tiles.Count; i++)
			m_tiles[i].gameObject.SetActive(false);
	}
}
