using UnityEngine;

namespace CALNEVEL
{
	public static class TT_CameraExtension
	{
		// what an orthographic camera sees, in world units
		public static Bounds ToWorldBounds(this Camera camera)
		{
			float height = camera.orthographicSize * 2f;
			Vector3 center = camera.transform.position;
			return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(height * camera.aspect, height, 0f));
		}

		public static Vector3 TopMiddle(this Camera camera)
		{
			Bounds b = camera.ToWorldBounds();
			return new Vector3(b.center.x, b.max.y, 0f);
		}

		public static float GetScreenUnitsPerWorldUnit(Camera camera)
		{
			return Screen.height / (camera.orthographicSize * 2f);
		}
	}
}
