using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// One node of the adventure map: the section prefab walked through, the links to the next nodes, and the
	// components placed on it, kept in one list per component type.
	[Serializable]
	public class MapNodeDef
	{
		public int id;
		public int areaId;
		public MapNodeType nodeType;
		[ResPath]
		public string sectionPath;
		public CameraTransition inCamTransition;
		public MusicType music = MusicType.NONE;
		public float outpostYStopPos;
		public EnviroAtmosphere enviroAtmosphere;

		public List<NodeLink> nextLinks = new List<NodeLink>();
		public List<ConditionalMapNode> conditionalNodes = new List<ConditionalMapNode>();

		public List<BreakableNC> breakables = new List<BreakableNC>();
		public List<SwitchNC> switches = new List<SwitchNC>();
		public List<TrunkNC> trunks = new List<TrunkNC>();
		public List<PickupNC> pickups = new List<PickupNC>();
		public List<EmberprintNC> emberprints = new List<EmberprintNC>();
		public List<SplitAreaChoiceNC> pathTriggers = new List<SplitAreaChoiceNC>();
		public List<PlayerControlNC> playerControls = new List<PlayerControlNC>();
		public List<WarpPortalNC> warpPortals = new List<WarpPortalNC>();
		public List<GameModeChoiceNC> gameModeChoices = new List<GameModeChoiceNC>();
		public List<FishingNookNC> fishingSpots = new List<FishingNookNC>();
		public List<TriggerNC> triggers = new List<TriggerNC>();
		public List<EventNC> events = new List<EventNC>();
		public List<CutSceneNC> cutScenes = new List<CutSceneNC>();
		public List<ClickableNC> clickables = new List<ClickableNC>();
		public List<TutorialActionNC> tutorialActions = new List<TutorialActionNC>();
		public List<ClickWarpNC> clickWarps = new List<ClickWarpNC>();
		public List<Future1NC> future1 = new List<Future1NC>();
		public List<Future2NC> future2 = new List<Future2NC>();

		[NonSerialized]
		List<NodeComponent> _components;

		public string OutpostName
		{
			get { return LocalizationManager.GetText("outpost_name_" + id); }
		}

		public MapSection GetMapSection()
		{
			return Game.LoadRes<MapSection>(sectionPath);
		}

		public List<NodeComponent> Components
		{
			get
			{
				if (_components == null)
				{
					_components = new List<NodeComponent>();
					_components.AddRange(breakables);
					_components.AddRange(switches);
					_components.AddRange(trunks);
					_components.AddRange(pickups);
					_components.AddRange(emberprints);
					_components.AddRange(pathTriggers);
					_components.AddRange(playerControls);
					_components.AddRange(warpPortals);
					_components.AddRange(gameModeChoices);
					_components.AddRange(fishingSpots);
					_components.AddRange(triggers);
					_components.AddRange(events);
					_components.AddRange(cutScenes);
					_components.AddRange(clickables);
					_components.AddRange(tutorialActions);
					_components.AddRange(clickWarps);
					_components.AddRange(future1);
					_components.AddRange(future2);
					for (int i = 0; i < _components.Count; i++)
					{
						_components[i].mapNodeId = id;
					}
				}
				return _components;
			}
		}

		public void RunFuncOnLists<T>(Action<T> func) where T : NodeComponent
		{
			List<NodeComponent> all = Components;
			for (int i = 0; i < all.Count; i++)
			{
				T cmp = all[i] as T;
				if (cmp != null)
				{
					func(cmp);
				}
			}
		}

		// the node is entering the world in this section: every component starts over
		public void Reset(MapSection section)
		{
			RunFuncOnLists<NodeComponent>(cmp =>
			{
				cmp.visualMapSection = section;
				cmp.Reset();
			});
		}

		// active components tick; waiting ones count their spawn delay, then the section spawns the ready ones once it
		// comes on screen (a next section swapped out before then leaves nothing behind)
		public void Tick(float dt)
		{
			MapSection section = null;
			RunFuncOnLists<NodeComponent>(cmp =>
			{
				if (cmp.state == NodeComponent.State.Active)
				{
					cmp.Tick(dt);
				}
				else if (cmp.state == NodeComponent.State.Inactive)
				{
					cmp.inactiveTime += dt;
				}
				section = cmp.visualMapSection;
			});
			if (section != null && section.currentNode == this && Game.player.currentArea != null
				&& section.TilemapWorldBounds.min.y < CameraController.worldBounds.max.y)
			{
				section.SpawnAll();
			}
		}
	}
}
