using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The minigames side screen of ScreenGame. startingMinigame is set while a minigame is being started from it.
	/// Prefab Resources/UI/InnerScreens/InnerScreenMiniGames: a UIWidget on the root; child "Back" (TinyButton).
	/// </summary>
	public class InnerScreenMiniGames : UIInnerScreen
	{
		public static bool startingMinigame;

		void Awake()
		{
			transform.Find("Back").GetComponent<TinyButton>().clickCallback = () => ScreenGame.RecenterBattle();
		}

		public override void Init()
		{
			base.Init();
			startingMinigame = false;
		}
	}
}
