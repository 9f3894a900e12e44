/*
 * Places orbs copies of a prefab evenly around this object's position in the chosen plane, then
 * turns them around it each frame at speed degrees per unit of GameTime.time. Each orb's sorting
 * order follows its rounded z. The P key toggles GameTime.paused, and the up and down arrows
 * change GameTime.timeScale by 0.1 per press.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestMovement : MonoBehaviour {

	public enum MovementType
	{
		XY,
		YZ,
		XZ
	}
	public MovementType movementType;

	/// <summary>
	/// orbs is both the number spawned in Start and the number moved each frame.
	/// </summary>
	public int orbs;
	public Transform orbPrefab;
	public int characterSortingOrder;
	public float speed;
	public float radius;

	private List<Transform> m_orbs;

	/// <summary>
	/// Orbs are created once here; changing movementType later moves them on a different circle but
	/// doesn't rebuild them.
	/// </summary>
	void Start () {
		switch (movementType)
		{
			case MovementType.XY:
				Setup3DMovementXY();
				break;
			case MovementType.YZ:
				Setup3DMovementYZ();
				break;
			case MovementType.XZ:
				Setup3DMovementXZ();
				break;
		}

	}

	// Update is called once per frame
	void Update () {
		switch (movementType)
		{
			case MovementType.XY:
				Orb3DMovementXY();
				break;
			case MovementType.YZ:
				Orb3DMovementYZ();
				break;
			case MovementType.XZ:
				Orb3DMovementXZ();
				break;
		}

		if (Input.GetKeyDown(KeyCode.P))
		{
			GameTime.paused = !GameTime.paused;
		}

		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			GameTime.timeScale += 0.1f;
		}

		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			GameTime.timeScale -= 0.1f;
		}
	}

	void Setup3DMovementXZ()
	{
		m_orbs = new List<Transform>();
		for (int i = 0; i < orbs; i++)
		{
			// This is integer division: with 7 orbs the step is 51 degrees, so the last gap is 54.
			int angle = 360 / orbs * i;
			var point = GetCirclePointXZ(transform.position, radius, angle);

			Transform orb = Instantiate(orbPrefab);
			orb.position = point;
			m_orbs.Add(orb);
		}
	}

	void Orb3DMovementXZ()
	{
		Vector3 p = transform.position;

		for (int i = 0; i < orbs; i++)
		{
			float angle = 360 / orbs * i;
			var orb = m_orbs[i];
			// The angle is rounded to whole degrees, so orbs move in one-degree steps.
			var point = GetCirclePointXZ(p, radius, Mathf.RoundToInt(angle + GameTime.time * speed));
			// Adds a sine bob of 0.1 units on y.
			point.y += Mathf.Sin(angle + GameTime.time * 4) * 0.1f;
			// The Vector2 cast drops z, so depth only shows through the sorting order.
			orb.position = (Vector2)point;

			SpriteRenderer sr = orb.GetComponent<SpriteRenderer>();
			// Adds the rounded world z, so with center.z 0 and radius 2 the orders range from
			// characterSortingOrder - 2 to characterSortingOrder + 2.
			sr.sortingOrder = characterSortingOrder + Mathf.RoundToInt(point.z);
		}
	}

	/// <summary>
	/// Angle 0 lands at center.z + radius on z and angle 90 at center.x + radius on x; y stays at
	/// the center.
	/// </summary>
	Vector3 GetCirclePointXZ(Vector3 center, float radius, int a)
	{
		float ang = a;

		Vector3 pos;
		pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
		pos.y = center.y;
		pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);

		return pos;
	}


	void Setup3DMovementYZ()
	{
		m_orbs = new List<Transform>();
		for (int i = 0; i < orbs; i++)
		{
			int angle = 360 / orbs * i;
			var point = GetCirclePointYZ(transform.position, radius, angle);

			Transform orb = Instantiate(orbPrefab);
			orb.position = point;
			m_orbs.Add(orb);
		}
	}

	void Orb3DMovementYZ()
	{
		Vector3 p = transform.position;

		for (int i = 0; i < orbs; i++)
		{
			float angle = 360 / orbs * i;
			var orb = m_orbs[i];
			var point = GetCirclePointYZ(p, radius, Mathf.RoundToInt(angle + GameTime.time * speed));
			// The bob goes on x for this vertical circle.
			point.x += Mathf.Sin(angle + GameTime.time * 4) * 0.1f;
			orb.position = (Vector2)point;

			SpriteRenderer sr = orb.GetComponent<SpriteRenderer>();
			sr.sortingOrder = characterSortingOrder + Mathf.RoundToInt(point.z);
		}
	}

	/// <summary>
	/// Angle 0 lands at center.z + radius and angle 90 at center.y + radius; x stays at the center.
	/// </summary>
	Vector3 GetCirclePointYZ(Vector3 center, float radius, int a)
	{
		float ang = a;

		Vector3 pos;
		pos.x = center.x;
		pos.y = center.y + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
		pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);

		return pos;
	}


	void Setup3DMovementXY()
	{
		m_orbs = new List<Transform>();
		for (int i = 0; i < orbs; i++)
		{
			int angle = 360 / orbs * i;
			var point = GetCirclePointXY(transform.position, radius, angle);

			Transform orb = Instantiate(orbPrefab);
			orb.position = point;
			m_orbs.Add(orb);
		}
	}

	void Orb3DMovementXY()
	{
		Vector3 p = transform.position;

		for (int i = 0; i < orbs; i++)
		{
			float angle = 360 / orbs * i;
			var orb = m_orbs[i];
			var point = GetCirclePointXY(p, radius, Mathf.RoundToInt(angle + GameTime.time * speed));
			// There is no cast here, so orbs keep the center's z.
			orb.position = point;

			SpriteRenderer sr = orb.GetComponent<SpriteRenderer>();
			// z equals center.z for every orb, so all of them share one sorting order.
			sr.sortingOrder = characterSortingOrder + Mathf.RoundToInt(point.z);
		}
	}

	/// <summary>
	/// Angle 0 is straight above the center and angle 90 is to its right.
	/// </summary>
	Vector3 GetCirclePointXY(Vector3 center, float radius, int a)
	{
		float ang = a;

		Vector3 pos;
		pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
		pos.y = center.y + radius * Mathf.Cos(ang * Mathf.Deg2Rad);
		pos.z = center.z;

		return pos;
	}

}
