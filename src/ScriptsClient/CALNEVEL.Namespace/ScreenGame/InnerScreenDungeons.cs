using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The dungeons side screen of ScreenGame: a row per dungeon (its name once discovered, else its hint; the level it
	/// needs or the player's best time). A tap on a discovered dungeon the player has the level for starts it (the
	/// server holds the wait between plays) and the run begins at the dungeon's area. startingDungeon is set meanwhile.
	/// A start refused on the wait offers to pay its gems and play now.
	/// While a rush is on, "Rush" opens its sub screen.
	/// Prefab Resources/UI/InnerScreens/InnerScreenDungeons: a UIWidget on the root; children "Back", "Rush"
	/// (TinyButton), "ReadyIn" (UILabel), "DungeonGrid" (UIGrid) holding "DungeonTemplate" (UISprite, TinyButton;
	/// children "Name", "Info" (UILabel)), copied per dungeon (named "Dungeon").
	/// </summary>
	public class InnerScreenDungeons : UIInnerScreen
	{
		public static bool startingDungeon;

		[NonSerialized] public Transform Rush_T;
		[NonSerialized] public UILabel ReadyIn_UILabel;
		[NonSerialized] public UIGrid DungeonGrid_UIGrid;
		[NonSerialized] public Transform DungeonTemplate_T;

		List<GameObject> _rows = new List<GameObject>();

		void Awake()
		{
			transform.Find("Back").GetComponent<TinyButton>().clickCallback = () => ScreenGame.RecenterBattle();
			Dictionary<string, Component> d;
			InstaFinderUtils.DicAll(gameObject, out d);
			Rush_T = InstaFinderUtils.SetField<Transform>("InnerScreenDungeons", "Rush_T", d);
			Rush_T.GetComponent<TinyButton>().clickCallback = () => UI.ShowSubScreen(UISubType.SubScreenRush);
			ReadyIn_UILabel = InstaFinderUtils.SetField<UILabel>("InnerScreenDungeons", "ReadyIn_UILabel", d);
			DungeonGrid_UIGrid = InstaFinderUtils.SetField<UIGrid>("InnerScreenDungeons", "DungeonGrid_UIGrid", d);
			DungeonTemplate_T = InstaFinderUtils.SetField<Transform>("InnerScreenDungeons", "DungeonTemplate_T", d);
			DungeonTemplate_T.gameObject.SetActive(false);
		}

		// the game screen brings the page back after a dungeon (centred on it): its rows show the records as they stand
		void OnEnable()
		{
			Init();
		}

		public override void Init()
		{
			base.Init();
			startingDungeon = false;
			Rush_T.SetActive(Rushes.ActiveRush() != null);
			for (int i = 0; i < _rows.Count; i++)
			{
				_rows[i].transform.SetParent(null);
				Destroy(_rows[i]);
			}
			_rows.Clear();
			List<DungeonDef> defs = new List<DungeonDef>(DefManager.dungeonsDefFile.dungeonDefs);
			defs.Sort((a, b) => b.SortScore() - a.SortScore());
			for (int i = 0; i < defs.Count; i++)
			{
				DungeonDef def = defs[i];
				DungeonInst inst = PlayerManager.dungeonData.GetInst((int)def.dungeonId);
				GameObject row = Instantiate(DungeonTemplate_T.gameObject, DungeonGrid_UIGrid.transform);
				row.name = "Dungeon";
				row.SetActive(true);
				row.GetComponent<UISprite>().spriteName = def.Icon;
				row.transform.Find("Name").GetComponent<UILabel>().text = inst != null ? def.Name : def.Hint;
				string info = string.Empty;
				if (PlayerManager.PlayerLevel < def.requiredPlayerLevel)
				{
					info = Game.TEXT("ui_common_requireslevel").Replace("{LEVEL}", def.requiredPlayerLevel.ToString());
				}
				else if (inst != null && inst.fastestTimeMiliseconds > 0)
				{
					info = TimeSpan.FromMilliseconds(inst.fastestTimeMiliseconds).ToHMSTimeLeftString();
				}
				row.transform.Find("Info").GetComponent<UILabel>().text = info;
				row.GetComponent<TinyButton>().clickCallback = () => TryStartDungeon(def);
				_rows.Add(row);
			}
			DungeonGrid_UIGrid.Reposition();
			int readyAt = PlayerManager.dungeonData.freePlayTimestampUnix;
			ReadyIn_UILabel.text = ServerManager.GetSecondsUntil(readyAt) > 0 ? Game.TEXT("ui_common_readyin").Replace("{TIME}", ServerManager.GetTimeLeftString(readyAt)) : string.Empty;
		}

		static void TryStartDungeon(DungeonDef def)
		{
			DungeonInst inst = PlayerManager.dungeonData.GetInst((int)def.dungeonId);
			if (startingDungeon || Game.inStartGameLaunchSequence || inst == null || def.disabled || PlayerManager.PlayerLevel < def.requiredPlayerLevel)
			{
				return;
			}
			startingDungeon = true;
			PlayerManager.StartDungeon(def.dungeonId, false, success =>
			{
				if (!success)
				{
					startingDungeon = false;
					OfferSpeedUp(def);
					return;
				}
				Game.currentDungeon = new Dungeon(def, inst);
				MapNodesDef map = Game.Def.AdventureMap;
				Game.InitiateGameLaunchSequence(new StartGameParams(StartGameType.Adventure, map.GetMapArea((int)def.dungeonId).startingNodeId, 0, StartGameEntryPoint.DungeonScreen));
			});
		}

		// A start refused on the wait between plays: the wait, and its gem cost to play now (DungeonDefsFile.GemCost).
		static void OfferSpeedUp(DungeonDef def)
		{
			int readyAt = PlayerManager.dungeonData.freePlayTimestampUnix;
			if (ServerManager.GetSecondsUntil(readyAt) <= 0)
			{
				return;
			}
			int gemCost = DefManager.dungeonsDefFile.GemCost;
			UI.ShowConfirmation(new ConfirmRequest
			{
				title = Game.TEXT("ui_common_readyin").Replace("{TIME}", ServerManager.GetTimeLeftString(readyAt)),
				body = Game.TEXT("ui_dungeon_speed_up_body").Replace("{AMOUNT}", gemCost.ToString()),
				yesText = Game.TEXT("ui_blacksmith_speed_up"),
				noText = Game.TEXT("ui_confirmation_no"),
				confirmCallBack = () =>
				{
					if (PlayerManager.Gems < gemCost)
					{
						UI.ShowNotEnoughGems();
						return;
					}
					PlayerManager.SpeedUpDungeonCooldown(paid =>
					{
						if (paid)
						{
							TryStartDungeon(def);
						}
					});
				}
			});
		}
	}
}
