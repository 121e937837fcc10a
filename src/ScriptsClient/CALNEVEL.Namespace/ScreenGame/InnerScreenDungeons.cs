using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The dungeons side screen of ScreenGame. startingDungeon is set while a dungeon is being started from it.
	/// Prefab Resources/UI/InnerScreens/InnerScreenDungeons: a UIWidget on the root; child "Back" (TinyButton).
	/// </summary>
	public class InnerScreenDungeons : UIInnerScreen
	{
		public static bool startingDungeon;

		void Awake()
		{
			transform.Find("Back").GetComponent<TinyButton>().clickCallback = () => ScreenGame.RecenterBattle();
		}

		public override void Init()
		{
			base.Init();
			startingDungeon = false;
		}
	}
}
