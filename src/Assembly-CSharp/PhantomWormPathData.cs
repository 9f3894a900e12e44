/*
 * Holds the data for one pass of a worm along waypoints: its start, heading and speed, the
 * waypoint indexes where it stops to shoot, and the settings of its staggered shots. The
 * constructor stores the caller's waypoint list itself, so later changes to that list show here as
 * well. Each instance gets its own empty shoot list and properties object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhantomWormPathData
{
	public Vector2 startPosition;
	public Vector2 direction;
	public List<Vector3> wayPoints;
	public float speed;

	public List<int> shootPoints = new List<int>();		// waypoint indexes where the worm stops to shoot
	public int shootType;
	public ShootStaggeredProperties shootProperties = new ShootStaggeredProperties();

	public PhantomWormPathData(Vector2 p_startPosition, List<Vector3> p_wayPoints, Vector2 p_direction, float p_speed)
	{
		startPosition = p_startPosition;
		wayPoints = p_wayPoints;
		direction = p_direction;
		speed = p_speed;
	}
}

public class ShootStaggeredProperties
{
	public bool active;
	public Vector2 repositionDireciton;
	public float repositionOffset;
	/// <summary>
	/// These lists start as null, as do the lists inside the structs below; each one must be
	/// assigned before it is read.
	/// </summary>
	public List<WormPartActivationParams> order;
	public List<float> delays;
	public List<int> blinkSegments;
	public List<BombLayingParams> bombParams;
	public List<WormSpikeParams> spikes;
}

public struct WormPartActivationParams
{
	public List<int> parts;
	public float beamShootTime;
}

public struct BombLayingParams
{
	public bool active;
	public float delay;
	public float explodeTime;
	public List<Vector2> spots;
}

public struct WormSpikeParams
{
	public bool spawnOnCieling;
	public bool spawnOnWall;
	public int wallSide;
	public int floorNumber;
}
