using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The minigames side screen of ScreenGame: a row per minigame the player has discovered (its name and best score)
	/// and the free plays left or when the next one comes. A tap on a row starts a run at the minigame's sign on the
	/// map, where the player enters it and the server gives the play or refuses it. startingMinigame is set meanwhile.
	/// Prefab Resources/UI/InnerScreens/InnerScreenMiniGames: a UIWidget on the root; children "Back" (TinyButton),
	/// "Plays" (UILabel), "MiniGameGrid" (UIGrid) holding "MiniGameTemplate" (UISprite, TinyButton; children "Name",
	/// "Info" (UILabel)), copied per minigame (named "MiniGame").
	/// </summary>
	public class InnerScreenMiniGames : UIInnerScreen
	{
		public static bool startingMinigame;

		[NonSerialized] public UILabel Plays_UILabel;
		[NonSerialized] public UIGrid MiniGameGrid_UIGrid;
		[NonSerialized] public Transform MiniGameTemplate_T;

		List<GameObject> _rows = new List<GameObject>();

		void Awake()
		{
			transform.Find("Back").GetComponent<TinyButton>().clickCallback = () => ScreenGame.RecenterBattle();
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			Plays_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenMiniGames", "Plays_UILabel", d);
			MiniGameGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenMiniGames", "MiniGameGrid_UIGrid", d);
			MiniGameTemplate_T = InstaFinderUtils.SetField<Transform>("InnerScreenMiniGames", "MiniGameTemplate_T", d);
			MiniGameTemplate_T.gameObject.SetActive(false);
		}

		public override void Init()
		{
			base.Init();
			startingMinigame = false;
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].transform.SetParent(null);
				Destroy(_rows[i]);
			}
			_rows.Clear();
			List<MinigameDef> defs = new List<MinigameDef>(DefManager.miniGameDataFile.minigames);
			defs.Sort((a, b) => b.SortScore() - a.SortScore());
			for (int i = 0; i < defs.Count; i++)
			{
				MinigameDef def = defs[i];
				MinigameInst inst = PlayerManager.minigameData.GetInst(def.id);
				if (inst == null || def.disabled)
				{
					continue;
				}
				GameObject row = Instantiate(MiniGameTemplate_T.gameObject, MiniGameGrid_UIGrid.transform);
				row.name = "MiniGame";
				row.SetActive(true);
				row.GetComponent<UISprite>().spriteName = def.Icon;
				row.transform.Find("Name").GetComponent<UILabel>().text = def.Name;
				row.transform.Find("Info").GetComponent<UILabel>().text = Game.TEXT("ui_minigame_best_score").Replace("{SCORE}", inst.highestScore.ToCommaString());
				row.GetComponent<TinyButton>().clickCallback = () => TryStartMinigame(def);
				_rows.Add(row);
			}
			MiniGameGrid_UIGrid.Reposition();
			MinigameData data = PlayerManager.minigameData;
			int plays = data.freePlayCharges + data.bonusPlayCount;
			Plays_UILabel.text = plays > 0 ? Game.TEXT("ui_minigame_free_plays").Replace("{AMOUNT}", plays.ToString())
				: Game.TEXT("ui_common_readyin").Replace("{TIME}", ServerManager.GetTimeLeftString(data.freePlayTimestampUnix));
		}

		// the run begins at the node of the minigame's sign
		static void TryStartMinigame(MinigameDef def)
		{
			if (startingMinigame || Game.inStartGameLaunchSequence)
			{
				return;
			}
			List<MapNodeDef> nodes = Game.Def.AdventureMap.nodes;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (nodes[i].gameModeChoices.Exists(sign => sign.gameMode == GameModeChoice.MiniGame && sign.miniGameId == def.id))
				{
					startingMinigame = true;
					Game.InitiateGameLaunchSequence(new StartGameParams(StartGameType.Adventure, nodes[i].id, 0, StartGameEntryPoint.Main));
					return;
				}
			}
		}
	}
}
