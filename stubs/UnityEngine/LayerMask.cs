// Stand-in for UnityEngine (engine core): LayerMask. Only the engine's built-in layer names are known; other names resolve to nothing.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		static readonly string[] builtInLayers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			return Array.IndexOf(builtInLayers, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
