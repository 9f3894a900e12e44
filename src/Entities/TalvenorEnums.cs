using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvenor.Enums
{
	// One step of the Phantom Worm's staggered shooting: the parts that shoot together and for how long.
	[Serializable]
	public struct WormPartActivationParams
	{
		public List<int> parts;
		public float beamShootTime;
	}

	// One round of bombs the Phantom Worm lays during a path: when (after the path starts), where, and their fuse.
	[Serializable]
	public struct BombLayingParams
	{
		public bool active;
		public float delay;
		public float explodeTime;
		public List<Vector2> spots;
	}

	// A spike the Phantom Worm raises at a shoot point: on the ceiling, on a wall (wallSide) or on a floor.
	[Serializable]
	public struct WormSpikeParams
	{
		public bool spawnOnCieling;
		public bool spawnOnWall;
		public int wallSide;
		public int floorNumber;
	}
}
