// Stand-in for UnityEngine's Vector4 (Unity engine): 4D vector value type (the game data editor stores it).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;
	}
}
