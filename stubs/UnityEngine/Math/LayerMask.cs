// Stand-in for UnityEngine's LayerMask (Unity engine): a bit mask of layers; layer names map to numbers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		// Unity's built-in layers; a project layer gets the next free number from 8 when first named.
		static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		static int NameToLayer(string layerName)
		{
			int layer;
			if (!s_layers.TryGetValue(layerName, out layer))
			{
				layer = 8;
				while (s_layers.ContainsValue(layer)) layer++;
				if (layer > 31) return -1;
				s_layers[layerName] = layer;
			}
			return layer;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
	}
}
