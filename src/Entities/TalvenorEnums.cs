/*
 * Serializable parameter bundles for worm parts, bomb laying and worm spikes, grouped so they can
 * be edited as fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talvenor.Enums
{
	[Serializable]
	public struct WormPartActivationParams
	{
		public List<int> parts;
		public float beamShootTime;
	}

	[Serializable]
	public struct BombLayingParams
	{
		public bool active;
		public float delay;
		public float explodeTime;
		public List<Vector2> spots;
	}

	[Serializable]
	public struct WormSpikeParams
	{
		public bool spawnOnCieling;
		public bool spawnOnWall;
		public int wallSide;
		public int floorNumber;
	}
}
