// Part of the stand-in for the Unity engine: Gizmos, the editor's debug drawing; the stand-in draws nothing.
namespace UnityEngine
{
	public class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}
	}
}
