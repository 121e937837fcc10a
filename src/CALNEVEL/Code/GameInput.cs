using UnityEngine;

namespace CALNEVEL
{
	// The touches of this frame; without a touch screen the mouse's left button stands in for one finger (fingerId -1).
	public static class GameInput
	{
		public static bool minigameSwipeThresholds;

		// minigames read swipes sooner than the map does
		public static void SetSwipeThresholds(bool minigame)
		{
			minigameSwipeThresholds = minigame;
		}

		public static Touch[] GetTouches()
		{
			if (Input.touchCount > 0)
			{
				return Input.touches;
			}

			Touch mouse = new Touch();
			mouse.fingerId = -1;
			mouse.position = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				mouse.phase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				mouse.phase = TouchPhase.Ended;
			}
			else if (Input.GetMouseButton(0))
			{
				mouse.phase = TouchPhase.Moved;
			}
			else
			{
				return new Touch[0];
			}
			return new Touch[] { mouse };
		}
	}
}
