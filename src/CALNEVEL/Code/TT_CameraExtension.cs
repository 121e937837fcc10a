using UnityEngine;

namespace CALNEVEL
{
	public static class TT_CameraExtension
	{
		// screen pixels covered by one world unit of an orthographic camera
		public static float GetScreenUnitsPerWorldUnit(this Camera camera)
		{
			return Screen.height / (camera.orthographicSize * 2f);
		}
	}
}
