using CALNEVEL;
using UnityEngine;
using Xunit;

namespace Tests
{
	// What the minigame tests share: the way to a minigame's map node from the game screen, and touches on the world.
	public static class Minigames
	{
		// From the game screen: the adventure started as the player starts it, the news read, then a jump to the node.
		public static void ToNode(int nodeId)
		{
			Assert.True(GameRun.Until(() => UI.activeScreen is ScreenGame && GameRun.Tap("Adventure")));
			Assert.True(GameRun.Until(() => Game.state == GameState.Playing && UI.activePopup == null || GameRun.Tap("CloseButton") && false));
			Game.WarpToNode(Map.CurrentMap.GetMapNode(nodeId));
		}

		// Where a point of the world is on the screen (pixels).
		public static Vector3 ScreenPoint(Vector3 world)
		{
			Vector3 viewport = CameraController.mainCam.WorldToViewportPoint(world);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
		}

		// A finger held on the screen point for the seconds given, then lifted.
		public static void Touch(Vector3 screenPoint, float seconds)
		{
			Input.SetMouse(true, screenPoint);
			GameRun.Frames(seconds);
			Input.SetMouse(false, screenPoint);
			GameRun.Frames(1f / 60f);
		}
	}
}
