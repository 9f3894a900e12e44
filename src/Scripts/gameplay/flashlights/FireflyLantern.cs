/*
 * A flashlight entity that gathers every Firefly under it, inactive ones too, and circles them
 * around the orbit centre, or around its own position when no centre is set. Upgrade level,
 * activation and sorting are passed on to each firefly, and each loses its charge on entering a
 * room.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDataEditor;

public class FireflyLantern : FlashlightEntity
{
	public const float ORBIT_RADIUS = 0.75f;
	public const float ORBIT_SPEED = 90f;

	public Transform m_orbitCenter;

	protected List<Firefly> m_orbs;

	float m_orbitTime;

	public Vector2 center
	{
		get { return m_orbitCenter != null ? (Vector2)m_orbitCenter.position : position; }
	}

	public override void initialize()
	{
		base.initialize();
		// The list only exists after initialize, so initialize must run before the calls below
		// that loop over it.
		m_orbs = new List<Firefly>(GetComponentsInChildren<Firefly>(true));
		for (int i = 0; i < m_orbs.Count; i++)
		{
			m_orbs[i].initialize();
		}
		m_orbitTime = 0f;
	}

	public override void applyFlashlight(GDEFlashlightData p_flashlightData, int p_upgradeLevel)
	{
		base.applyFlashlight(p_flashlightData, p_upgradeLevel);
		for (int i = 0; i < m_orbs.Count; i++)
		{
			m_orbs[i].setUpgradeLevel(p_upgradeLevel);
		}
	}

	public override void OnEnterRoom()
	{
		base.OnEnterRoom();
		for (int i = 0; i < m_orbs.Count; i++)
		{
			m_orbs[i].RemoveCharge();
		}
	}

	protected override void Update()
	{
		base.Update();
		if (m_orbs == null || m_orbs.Count == 0)
		{
			return;
		}
		m_orbitTime += GameTime.delta;
		TomUtils.orbitMovementXY(m_orbs, center, ORBIT_RADIUS, ORBIT_SPEED, m_orbitTime);
	}

	public override void setActive(bool p_active)
	{
		base.setActive(p_active);
		for (int i = 0; i < m_orbs.Count; i++)
		{
			m_orbs[i].setActive(p_active);
		}
	}

	public override void setSortingOrder(int p_order)
	{
		base.setSortingOrder(p_order);
		for (int i = 0; i < m_orbs.Count; i++)
		{
			// Fireflies draw one step above the lantern.
			m_orbs[i].setSortingOrder(p_order + 1);
		}
	}

	public override void setSortingLayer(string p_name)
	{
		base.setSortingLayer(p_name);
		for (int i = 0; i < m_orbs.Count; i++)
		{
			m_orbs[i].setSortingLayer(p_name);
		}
	}
}
