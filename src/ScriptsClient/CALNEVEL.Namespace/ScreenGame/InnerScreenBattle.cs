using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The inner screen of ScreenGame that starts a run: the adventure (from the player's emberprint, if any), or the
	/// dungeons and minigames side screens. Prefab Resources/UI/InnerScreens/InnerScreenBattle: a UIWidget on the root;
	/// children "Adventure", "Dungeons", "MiniGames" (TinyButton, UISprite, BoxCollider2D).
	/// </summary>
	public class InnerScreenBattle : UIInnerScreen
	{
		public static InnerScreenBattle instance;

		[NonSerialized] public Transform Adventure_T;
		[NonSerialized] public TinyButton Adventure_TinyButton;
		[NonSerialized] public TinyButton Dungeons_TinyButton;
		[NonSerialized] public TinyButton MiniGames_TinyButton;

		void Awake()
		{
			instance = this;
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			Adventure_T = InstaFinderUtils.SetField<Transform>("InnerScreenBattle", "Adventure_T", d);
			Adventure_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBattle", "Adventure_TinyButton", d);
			Dungeons_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBattle", "Dungeons_TinyButton", d);
			MiniGames_TinyButton = InstaFinderUtils.SetField<TinyButton>("InnerScreenBattle", "MiniGames_TinyButton", d);
			Adventure_TinyButton.clickCallback = TryStartAdventure;
			Dungeons_TinyButton.clickCallback = ScreenGame.ShowDungeons;
			MiniGames_TinyButton.clickCallback = ScreenGame.ShowMiniGames;
		}

		// starts the adventure where the player's emberprint was made, else at the start of the map
		public static void TryStartAdventure()
		{
			if (Game.inStartGameLaunchSequence)
			{
				return;
			}
			MapNodesDef map = Game.Def.AdventureMap;
			int startNodeId = PlayerManager.emberPrint != null ? PlayerManager.emberPrint.startingNodeId : map.GetMapArea(map.startingAreaId).startingNodeId;
			Game.InitiateGameLaunchSequence(new StartGameParams(StartGameType.Adventure, startNodeId, 0, StartGameEntryPoint.Main));
		}
	}
}
