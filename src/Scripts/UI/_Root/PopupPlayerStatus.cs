using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace CALNEVEL
{
	/// <summary>
	/// The player's status, in tabs (PlayerStatusTab): the class, level, XP and stats; the quests under way; the
	/// current area and the areas visited; the effects active now (blessings, guild powerups) with their time left.
	/// </summary>
	public class PopupPlayerStatus : UIBase
	{
		[NonSerialized] public UISprite BGDim_UISprite;
		[NonSerialized] public Transform Window_T;
		[NonSerialized] public TinyButton TabStatus_TinyButton;
		[NonSerialized] public TinyButton TabQuests_TinyButton;
		[NonSerialized] public TinyButton TabMap_TinyButton;
		[NonSerialized] public TinyButton TabEvents_TinyButton;
		[NonSerialized] public Transform StatusContent_T;
		[NonSerialized] public Transform QuestsContent_T;
		[NonSerialized] public Transform MapContent_T;
		[NonSerialized] public Transform EventsContent_T;
		[NonSerialized] public UILabel ClassName_UILabel;
		[NonSerialized] public UILabel Level_UILabel;
		[NonSerialized] public UILabel Xp_UILabel;
		[NonSerialized] public Transform StatsContainer_T;
		[NonSerialized] public UILabel QuestList_UILabel;
		[NonSerialized] public UILabel CurrentArea_UILabel;
		[NonSerialized] public UILabel AreaList_UILabel;
		[NonSerialized] public UILabel EffectList_UILabel;
		[NonSerialized] public TinyButton CloseButton_TinyButton;

		TinyButton[] _tabs;
		Transform[] _contents;
		CmpCharacterStats _stats;
		PlayerStatusTab _tab;

		void Awake()
		{
			InstaFindFields();
			CloseButton_TinyButton.clickCallback = Close;
			_tabs = new TinyButton[] { TabStatus_TinyButton, TabQuests_TinyButton, TabMap_TinyButton, TabEvents_TinyButton };
			_contents = new Transform[] { StatusContent_T, QuestsContent_T, MapContent_T, EventsContent_T };
			for (int i = 0; i < _tabs.Length; i++)
			{
				PlayerStatusTab tab = (PlayerStatusTab)i;
				_tabs[i].clickCallback = () => ShowTab(tab);
			}
		}

		public override void SetContent(UIRequest request)
		{
			base.SetContent(request);
			ShowTab((request as UIPlayerStatusPopupRequest).startingTab);
		}

		void ShowTab(PlayerStatusTab tab)
		{
			_tab = tab;
			for (int i = 0; i < _tabs.Length; i++)
			{
				_contents[i].gameObject.SetActive(i == (int)tab);
				UI.SetTabSelected(i == (int)tab, _tabs[i].GetComponent<UISprite>());
			}
			switch (tab)
			{
				case PlayerStatusTab.Status:
					FillStatus();
					break;
				case PlayerStatusTab.Quests:
					FillQuests();
					break;
				case PlayerStatusTab.Map:
					FillMap();
					break;
				case PlayerStatusTab.Events:
					FillEvents();
					break;
			}
		}

		void FillStatus()
		{
			ClassName_UILabel.text = PlayerManager.PlayerClassNameString;
			Level_UILabel.text = PlayerManager.PlayerLevelString;
			Xp_UILabel.text = PlayerManager.CurrentClassInst.XpToNextLevelString;
			if (_stats == null)
			{
				_stats = CmpCharacterStats.Spawn(StatsContainer_T, false, false);
			}
			_stats.Refresh();
			_stats.RefreshStats();
		}

		void FillQuests()
		{
			StringBuilder text = new StringBuilder();
			List<QuestInstance> quests = QuestManager.GetActiveQuests();
			for (int i = 0; i < quests.Count; i++)
			{
				text.Append(quests[i].Def.LocalizedName + "\n");
			}
			QuestList_UILabel.text = text.ToString();
		}

		void FillMap()
		{
			MapNodesDef map = Map.CurrentMap;
			MapAreaDef current = Map.currentMapNode != null ? map.GetMapArea(Map.currentMapNode.areaId) : null;
			CurrentArea_UILabel.text = current != null ? current.Name : string.Empty;
			StringBuilder text = new StringBuilder();
			List<int> visited = PlayerManager.areaData.visitedAreaIds;
			for (int i = 0; i < visited.Count; i++)
			{
				MapAreaDef area = map.GetMapArea(visited[i]);
				if (area != null)
				{
					text.Append(area.Name + "\n");
				}
			}
			AreaList_UILabel.text = text.ToString();
		}

		void FillEvents()
		{
			StringBuilder text = new StringBuilder();
			List<IActiveEffect> effects = PlayerManager.GetActiveEffects();
			for (int i = 0; i < effects.Count; i++)
			{
				text.Append(effects[i].GetActiveEffectName() + "  " + effects[i].GetActiveEffectTimeLeft() + "\n");
			}
			EffectList_UILabel.text = text.ToString();
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
			if (_tab == PlayerStatusTab.Events && state == State.Active)
			{
				FillEvents();
			}
		}

		public override IEnumerator TransInCR()
		{
			StartCoroutine(FadeInDimCR(BGDim_UISprite));
			Window_T.Pop(0.15f, 0.15f);
			yield return new WaitForSeconds(windowTransSpeed);
		}

		public override IEnumerator TransOutCR()
		{
			yield return FadeOutDimCR(BGDim_UISprite);
		}
	}
}
