/*
 * Keeps a set of Firefly ghosts around a crown: entering a room shows up to maxGhostCount of them
 * circling the crown, each hit the player takes hides the most recently added one, and a boss
 * defeat or the player's death hides them all. The glow sprite shows only while the run's game
 * state has reviveOnDeath set, as read when applyModifications runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class Crown : MonoBehaviour
{
	public const float ORBIT_RADIUS = 0.6f;
	public const float ORBIT_SPEED = 120f;

	public SpriteRenderer m_renderer;
	public SpriteRenderer m_glow;
	public List<Firefly> m_ghosts = new List<Firefly>();

	[HideInInspector]
	public int maxGhostCount;

	List<Firefly> m_risen = new List<Firefly>();
	float m_orbitTime;

	public void initialize()
	{
		m_risen.Clear();
		m_orbitTime = 0f;
		for (int i = 0; i < m_ghosts.Count; i++)
		{
			m_ghosts[i].initialize();
			m_ghosts[i].gameObject.SetActive(false);
		}
	}

	public List<EntityPrefabDependency> GetPrefabDependencies()
	{
		List<EntityPrefabDependency> l_dependencies = new List<EntityPrefabDependency>();
		for (int i = 0; i < m_ghosts.Count; i++)
		{
			l_dependencies.AddRange(m_ghosts[i].GetPrefabDependencies());
		}
		return l_dependencies;
	}

	public void OnEnterRoom()
	{
		// Clears the last room's ghosts first, so none is listed twice.
		releaseGhosts();
		// E.g. maxGhostCount 5 with 3 ghosts shows 3, and a maxGhostCount of 0 shows none.
		int l_count = Mathf.Min(maxGhostCount, m_ghosts.Count);
		for (int i = 0; i < l_count; i++)
		{
			m_ghosts[i].gameObject.SetActive(true);
			m_ghosts[i].initialize();
			m_risen.Add(m_ghosts[i]);
		}
	}

	public void applyModifications()
	{
		GameController l_gameController = Player.Instance != null ? Player.Instance.gameController : null;
		bool l_glow = l_gameController != null && l_gameController.gameState.reviveOnDeath;
		m_glow.gameObject.SetActive(l_glow);
	}

	public void OnPlayerDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (m_risen.Count == 0)
		{
			return;
		}
		// Taken from the end, so with ghosts 0 to 2 up, the first hit hides ghost 2.
		Firefly l_ghost = m_risen[m_risen.Count - 1];
		m_risen.RemoveAt(m_risen.Count - 1);
		l_ghost.gameObject.SetActive(false);
	}

	public void OnBossDefeated()
	{
		releaseGhosts();
	}

	public void OnPlayerDeath()
	{
		releaseGhosts();
	}

	public void SetSortingOrder(int p_order)
	{
		// Crown and ghosts draw one step above the glow.
		m_renderer.sortingOrder = p_order + 1;
		m_glow.sortingOrder = p_order;
		for (int i = 0; i < m_ghosts.Count; i++)
		{
			m_ghosts[i].setSortingOrder(p_order + 1);
		}
	}

	public void SetSortingLayer(string p_name)
	{
		m_renderer.sortingLayerName = p_name;
		m_glow.sortingLayerName = p_name;
		for (int i = 0; i < m_ghosts.Count; i++)
		{
			m_ghosts[i].setSortingLayer(p_name);
		}
	}

	void Update()
	{
		if (m_risen == null || m_risen.Count == 0)
		{
			return;
		}
		m_orbitTime += GameTime.delta;
		TomUtils.orbitMovementXY(m_risen, transform.position, ORBIT_RADIUS, ORBIT_SPEED, m_orbitTime);
	}

	void releaseGhosts()
	{
		for (int i = 0; i < m_risen.Count; i++)
		{
			m_risen[i].gameObject.SetActive(false);
		}
		m_risen.Clear();
	}
}
