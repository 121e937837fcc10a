// Part of the stand-in for the Unity engine: LayerMask, a bit mask of layers, and the project's layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		// The engine's built-in layers and the layers the game's code names.
		private static readonly string[] _layerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Monster" };

		private int m_Mask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(_layerNames, layerName);
		}
	}
}
