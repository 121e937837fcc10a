/*
 * Defines the serializable components attached to map nodes and the link records used by
 * conditional nodes. Each NodeComponent subclass overrides Spawn. It either creates its scene
 * object through a Game factory or returns null when it acts only through Tick or side effects.
 * Several subclasses also override CanSpawn, Tick and Reset. CanSpawn decides and caches whether
 * the node appears, Tick watches the player's distance or position and marks the component Dead
 * once it has fired, and Reset clears the cached flags so the decision runs again. NodeLink and
 * ConditionalMapNode hold a path link plus its conditions and provide copy methods.
 */
using PRIDALIN;
namespace CALNEVEL
{
	[System.Serializable]
	public class SplitAreaChoiceNC : NodeComponent
	{
		public AreaSignType areaSignType;
		public MapPathType leftSignPath;
		public MapPathType rightSignPath;
		public System.Collections.Generic.List<int> nodeChoicesIds = new System.Collections.Generic.List<int>();
		
		public override UnityEngine.GameObject Spawn()
		{
			return Game.CreateAreaSign(GetWorldPosFromSection(), this).gameObject;
		}
	}
	
	[System.Serializable]
	public class PlayerControlNC : NodeComponent
	{
		/// <summary>
		/// Values are grouped into numeric blocks: basic control from 0, events from 5000,
		/// animation from 10000, toggles from 100000, endings from 200000, minigames from 300000,
		/// and so on. Unity serializes enum fields by integer value, so renumbering an entry
		/// changes which action existing node data selects.
		/// </summary>
		public enum PlayerControlType
		{
			//Basic Control
			ForceCenterLaneSwap = 0, ForceRightLaneSwap, ForceLeftLaneSwap, ForceSwingWeapon, 
			
			//Events 5000 - 9999
			QuestTaskComplete = 5000, CutSceneWarpNode, NPCStateChange,
			
			//Animation
			PlayCheerAnimation = 10000,
			
			//Booleans 100000
			LaneSwappingDisabled = 100000, LaneSwappingEnabled, InputDisabled, InputEnabled, 
			
			//Dungeons & Rush & Mini Games 200000
			DungeonEnding = 200000, RushEnding, 
			StartArchery = 300000, StartChooseChest, InitFishing, GoFishing, StartMinecartMadness,
			
			FadeOutMusic = 400000, 
			PlayFootstepSounds, StopFootstepSounds,
			PlayerSpawnPoint = 500000,
			TutorialEmberEncounter = 600000, TutorialMonaEncounter,
			
			//UI
			UIShowAreaName = 700000, ShowCurrentAreaStats

		}
		/// <summary>
		/// QuestTaskComplete passes it along with the quest progress, and NPCStateChange casts it
		/// to NPCStateType. The other types ignore it.
		/// </summary>
		public int additionalValue; //meant to be specific to  the PlayerControlType
		/// <summary>
		/// Only the NPCStateChange action reads this.
		/// </summary>
		public Character chara; //for impacting the state of an NPC in PlayerManager
		
		/// <summary>
		/// Actions run in list order within one Tick, so a list of InputDisabled then
		/// ForceLeftLaneSwap disables input before the swap.
		/// </summary>
		public System.Collections.Generic.List<PlayerControlType> controlTypes = new System.Collections.Generic.List<PlayerControlType>();
		
		/// <summary>
		/// Creates no scene object; this component acts only through Tick.
		/// </summary>
		public override UnityEngine.GameObject Spawn()
		{
			return null;
		}
		
		public override void Tick(float dt)
		{
			Player player = Game.player;
			// Fires only when the player is inside radius and has a current area; UIShowAreaName
			// later reads that area's Name.
			if(Game.PlayerWithinRadius(player,WorldPos,radius) && player.currentArea != null)
			{
				// Set Dead before running the actions, so the whole list runs once per trigger.
				state = State.Dead;
				for(int i = 0; i < controlTypes.Count; i++)
				{
					// CutSceneWarpNode and PlayerSpawnPoint have no case here, so listing them
					// does nothing in this method.
					switch(controlTypes[i])
					{
					case PlayerControlType.ForceCenterLaneSwap:
						player.SwapLane(LanePosition.CenterLane,true);
						break;
					case PlayerControlType.ForceLeftLaneSwap:
						player.SwapLane(LanePosition.LeftLane,true);
						break;
					case PlayerControlType.ForceRightLaneSwap:
						player.SwapLane(LanePosition.RightLane,true);
						break;
					case PlayerControlType.ForceSwingWeapon:
						player.UseWeapon(false,false,false);
						break;
					case PlayerControlType.PlayCheerAnimation:
						player.PlayAnimation("cheer");
						break;
					case PlayerControlType.LaneSwappingDisabled:
						player.laneSwappingDisabled = true;
						break;
					case PlayerControlType.LaneSwappingEnabled:
						player.laneSwappingDisabled = false;
						break;
					case PlayerControlType.InputDisabled:
						Game.playerCanUseInput = false;
						break;
					case PlayerControlType.InputEnabled:
						Game.playerCanUseInput = true;
						break;
					case PlayerControlType.InitFishing:
						// Resolves the nook through this node's map definition: the node id gives
						// an areaId, and that area id gives the fishing nook def.
						MapNodeDef initFishingNodeDef = Map.CurrentMap.GetMapNode(mapNodeId);
						FishNookDef fishingNookDef = DefManager.GetFishingNookDefByAreaId(initFishingNodeDef.areaId);
						Game.player.MadeFishingChoice(fishingNookDef);
						break;
					case PlayerControlType.GoFishing:
						// Actions passed to StopWalking are deferred to its callback instead of
						// running in this Tick; the minigame starts and tutorial encounters below
						// use the same pattern.
						player.StopWalking(radius,()=>{FishingManager.PlayerInPosition();});
						break;
					case PlayerControlType.DungeonEnding:
						// Acts only inside a dungeon, and turns off an active super ability before
						// ending the dungeon.
						if(Game.InDungeon)
						{
							if(Game.player.superAbility !=  null && !Game.player.superAbility.IsNotActive())
							{
								Game.player.superAbility.DeactivateSuper();
							}
							PlayerManager.EndDungeon(Game.currentDungeon.def.dungeonId, true);
						}
						break;
					case PlayerControlType.RushEnding:
						if(Game.InRush)
						{
							if(Game.player.superAbility !=  null && !Game.player.superAbility.IsNotActive())
							{
								Game.player.superAbility.DeactivateSuper();
							}
							// The completion metric reads the rush id from
							// Rushes.currentActiveRush before EndRush is called.
							MetricManager.Submit(MetricType.RushComplete,"RushId",(int)Rushes.currentActiveRush.rushId);
							Rushes.EndRush(true,false,false,this);
						}
						break;
					case PlayerControlType.StartArchery:
						player.StopWalking(radius,()=>{Game.StartMinigame(new Archery());});
						break;
					case PlayerControlType.StartChooseChest:
						player.StopWalking(radius,()=>{Game.StartMinigame(new ChooseChestMinigame());});
						break;
					case PlayerControlType.StartMinecartMadness:
						// The restart flag is passed to StartMinigame and then cleared inside the
						// same callback, so it affects only this one start.
						player.StopWalking(radius,()=>{Game.StartMinigame(new MinecartMadness(),
							MinecartMadness.playerWantedRestartDontShowPlayGamePrompt);
							MinecartMadness.playerWantedRestartDontShowPlayGamePrompt = false;}
							);
						break;
					case PlayerControlType.FadeOutMusic:
						Audio.FadeOutMusic();
						break;
					case PlayerControlType.PlayFootstepSounds:
						Game.player.playFootStepSFX = true;
						break;
					case PlayerControlType.StopFootstepSounds:
						Game.player.playFootStepSFX = false;
						break;
					case PlayerControlType.QuestTaskComplete:
						// Adds progress of 1 to TravelToNode tasks, passing additionalValue with
						// it.
						QuestManager.AddQuestProgress(TaskType.TravelToNode,additionalValue,1);
						break;
					case PlayerControlType.TutorialEmberEncounter:
						player.StopWalking(radius,()=>{Game.StartCR(Game.TutorialEmberCR());});
						break;
					case PlayerControlType.TutorialMonaEncounter:
						player.StopWalking(radius,()=>{Game.StartCR(Game.TutorialMonaEncounterCR());});
						break;
					case PlayerControlType.NPCStateChange:
						// additionalValue is cast straight to NPCStateType, so it should hold the
						// integer of the wanted state.
						PlayerManager.npcStateData.UpdateNPCState(chara,(NPCStateType)additionalValue);
						break;
					case PlayerControlType.UIShowAreaName:
						// Reuses the dungeon-enter banner to show the current area's name, with an
						// empty completion callback.
						CmpEnterDungeon.ShowDungeonEnter(
								Game.def.dungeonNameParams,
								Game.player.currentArea.Name,
								()=>{}
						);
						break;
					case PlayerControlType.ShowCurrentAreaStats:
						// Skipped when no area stats have been recorded.
						if(Game.currentStats.areaStats != null)
						{
							UI.ShowSubScreenGrades(Game.currentStats.areaStats);
						}
						break;
					}
				}
			}
		}
	}

	[System.Serializable]
	public class WarpPortalNC : NodeComponent
	{
		public WarpPortalType warpPortalType;
		public int areaId;
		
		public override UnityEngine.GameObject Spawn()
		{
			return Game.CreateWarpPortal(GetWorldPosFromSection(), this).gameObject;
		}
	}

	[System.Serializable]
	public class GameModeChoiceNC : NodeComponent
	{
		public GameModeChoice gameMode;
		public GameModeChoiceSignType signType;
		public MapPathType choicePathType;
		public MapPathType continuePathType;
		public DialogueTree dialogDef;
		
		/// <summary>
		/// dungeonId, miniGameId and fishingNookId are each read only in the branch for the
		/// gameMode they are tagged with.
		/// </summary>
		[ConditionalDefField(variableToCheck="gameMode",watchValue="Dungeon",underCondition=ConditionComparison.Equalto)]
		public DungeonId dungeonId;
		
		[ConditionalDefField(variableToCheck="gameMode",watchValue="MiniGame",underCondition=ConditionComparison.Equalto)]
		public int miniGameId;
		
		[ConditionalDefField(variableToCheck="gameMode",watchValue="Fishing",underCondition=ConditionComparison.Equalto)]
		public int fishingNookId;
		
		/// <summary>
		/// Recomputed on every CanSpawn call and not saved with the node.
		/// </summary>
		[System.NonSerialized]
		public bool hasDiscovered;
		/// <summary>
		/// Keeps the path triggers from being killed more than once; Reset clears it.
		/// </summary>
		[System.NonSerialized]
		public bool disabledSplitPathChoice;
		
		public override bool CanSpawn()
		{
			bool canSpawn = base.CanSpawn();

			hasDiscovered = HaveDiscovered();
			// A discovered mode turns the node into ModeStart, and an undiscovered one makes it
			// Event. This runs even when base.CanSpawn returns false.
			visualMapSection.currentNode.nodeType = hasDiscovered ? MapNodeType.ModeStart : MapNodeType.Event;

			// On the first discovered check after a Reset, every path trigger on the current node
			// is set Dead.
			if(hasDiscovered && !disabledSplitPathChoice)
			{
				var choices = visualMapSection.currentNode.pathTriggers;
				for(int i = 0; i < choices.Count; i++)
				{
					choices[i].state = State.Dead;
				}
				disabledSplitPathChoice = true;
			}
			
			return canSpawn;
		}
		
		public override void Reset()
		{
			base.Reset();
			disabledSplitPathChoice = false;
		}
		
		public override UnityEngine.GameObject Spawn()
		{
			GameModeChoiceSign go = Game.CreateGameModeChoiceSign(GetWorldPosFromSection(),this);
			if(UnityEngine.Application.isPlaying)
			{
				// Any minigame def left from earlier is cleared here; MadeEnterGameModeChoice or a
				// successful discovery sets it again.
				Game.currentStats.currentMiniGameDef = null;
				// Undiscovered signs are still spawned but drawn fully transparent.
				go.Renderer_SpriteRenderer.color = hasDiscovered ? UnityEngine.Color.white : UnityEngine.Color.clear;
			}
			return go.gameObject;
		}
		
		public override void Tick(float dt)
		{
			Player player = Game.player;
			if(hasDiscovered)
			{
				// Discovered case: within gameModeChoiceStoppingDist, the component goes Dead so
				// this fires once, and the choice UI is shown from the StopWalking callback.
				if(UnityEngine.Vector2.Distance(WorldPos, Game.player.CenterPos) < Game.Def.gameModeChoiceStoppingDist)
				{
					state = State.Dead;
					player.StopWalking(1.0f,  () => {ScreenHUD.instance.ShowGameModeChoiceSignUI(this);});
				}
			}
			else
			{
				// Undiscovered case: fires once the player's y passes the node's. The mode is
				// discovered only if the player is then on a path of choicePathType; otherwise the
				// component dies without discovering.
				if(Game.player.transform.position.y > WorldPos.y)
				{
					state = State.Dead;
					if(Game.player.onSection.currentPath.type == choicePathType)
					{
						DiscoverTheGameMode();
					}
				}
			}
		}
		
		/// <summary>
		/// Records this node as the warp-back point. For MiniGame it also stores the def in current
		/// stats, while Dungeon and Fishing add nothing more.
		/// </summary>
		public void MadeEnterGameModeChoice()
		{
			Game.nodeToWarpBackTo = Map.CurrentMap.GetMapNode(mapNodeId);
			switch(gameMode)
			{
			case GameModeChoice.Dungeon:
				break;
			case GameModeChoice.Fishing:
				break;
			case GameModeChoice.MiniGame:
				MinigameDef def = DefManager.GetMiniGameDef(miniGameId);
				Game.currentStats.currentMiniGameDef = def;
				Game.nodeToWarpBackTo = Map.CurrentMap.GetMapNode(mapNodeId);
				break;
			}
		}
		
		private void DiscoverTheGameMode()
		{
			Game.nodeToWarpBackTo = Map.CurrentMap.GetMapNode(mapNodeId);
			switch(gameMode)
			{
			case GameModeChoice.Dungeon:
				break;
			case GameModeChoice.MiniGame:
				var def = DefManager.GetMiniGameDef(miniGameId);
				// A missing minigame def makes the game skip the current dungeon instead of
				// discovering anything.
				if(def == null)
				{
					Game.SkipCurrentDungeon(this);
				}
				else
				{
					// The def is stored only if the discovery callback reports success.
					PlayerManager.DiscoverMinigame(miniGameId,(bool success) => 
					{
						if(success)
							Game.currentStats.currentMiniGameDef = def;
					});
				}
				break;
			case GameModeChoice.Fishing:
				break;
			}
		}
		
		private bool HaveDiscovered()
		{
			// Any mode other than Dungeon, Fishing and MiniGame counts as undiscovered.
			bool discovered = false;
			switch(gameMode)
			{
			case GameModeChoice.Dungeon:
				discovered = PlayerManager.dungeonData.HasDiscoveredDungeon(dungeonId);
				break;
			case GameModeChoice.Fishing:
				discovered = FishingManager.anglerData.GetNookInstance(fishingNookId) != null;
				break;
			case GameModeChoice.MiniGame:
				discovered = PlayerManager.minigameData.HasDiscoveredMinigame(miniGameId);
				break;
			}
			return discovered;
		}
	}

	[System.Serializable]
	public class FishingNookNC : NodeComponent
	{
		public UnityEngine.Vector2 bounds;
		public UnityEngine.Vector2 effectBounds;
		public UnityEngine.Vector2 offset;
		
		public override UnityEngine.GameObject Spawn()
		{
			return null;
		}
	}

	[System.Serializable]
	public class TriggerNC : NodeComponent
	{
		public TriggerStyle triggerStyle;
		public bool triggered;
		public SessionSecretType secretType;
		
		public override UnityEngine.GameObject Spawn()
		{
			// Each spawn clears triggered, so a respawned trigger starts untriggered.
			triggered = false;
			return Game.CreateMapTrigger(GetWorldPosFromSection(),this).gameObject;
		}
	}
	[System.Serializable]
	public class EventNC : NodeComponent
	{
		public Spawnables spawnables;
		public UIOverlayParams uiOverlayParams;
		public bool oneShot;
		public bool ignoreRadius;

		[System.NonSerialized]
		bool hasEvaluated = false;
		
		public override bool CanSpawn()
		{
			if(hasEvaluated)
			{
				return false;
			}
			bool canSpawn = false;
			
			bool cond = GenericCanSpawn();
			// With ignoreRadius set, the distance check passes wherever the player is.
			bool spawnByRadius = ignoreRadius || Game.PlayerWithinRadius(WorldPos,radius);
			bool seenThisEventNodeAlready = false;
			
			// Non-oneShot events record globalId in seenNodeEventIds at once, while oneShot events
			// record it only when the conditions and radius hold. The flag becomes true only when
			// this call added the id.
			if((!oneShot || (cond && spawnByRadius)) && !Game.localDataInstance.seenNodeEventIds.Contains(globalId))
			{
				Game.localDataInstance.seenNodeEventIds.Add(globalId);
				seenThisEventNodeAlready = true;
			}
			
			if(cond && spawnByRadius)
			{
				// A oneShot event spawns only on the call that first records its id. If
				// seenNodeEventIds already held globalId, the flag stays false and nothing spawns,
				// but hasEvaluated is still set.
				if(oneShot)
				{
					if(seenThisEventNodeAlready)
					{
						canSpawn = true;
					}
				}
				else
				{
					// Non-oneShot events spawn whenever the conditions and radius hold, once per
					// Reset.
					canSpawn = true;
				}
				hasEvaluated = true;
			}
			
			return canSpawn;
		}

		public override UnityEngine.GameObject Spawn()
		{
			// Spawnables and overlays run only while the game is in the Playing state; the method
			// itself returns no object.
			if(spawnables != null && Game.state == GameState.Playing)
			{
				spawnables.Spawn(GetWorldPosFromSection(),AreaId);
			}
			if(uiOverlayParams != null && Game.state == GameState.Playing && UI.blackOverlay != null)
			{
				UI.blackOverlay.RunOverlayParams(uiOverlayParams);
			}
			
			return null;
		}

		public override void Tick(float dt)
		{
			base.Tick(dt);
		}
		
		public override void Reset()
		{
			base.Reset();
			hasEvaluated = false;
		}
	}

	[System.Serializable]
	public class CutSceneNC : NodeComponent
	{
		public CutScene toView;
		public float playerStopTime = 1.0f;
		public UnityEngine.Vector3 worldOffSet;
		/// <summary>
		/// Guards Tick so the player is stopped and the cutscene queued only once per spawn.
		/// </summary>
		bool stoppedPlayer = false;
		
		public override UnityEngine.GameObject Spawn()
		{
			stoppedPlayer = false;
			return null;
		}

		public override void Tick(float dt)
		{
			Player player = Game.player;
			if(!stoppedPlayer && Game.PlayerWithinRadius(player,WorldPos,radius))
			{
				stoppedPlayer = true;
				player.StopWalking(radius, 
					() =>
					{
						// Started from the StopWalking callback, at the node position plus
						// worldOffSet.
						CutSceneManager.BeginNewCutscene(toView, WorldPos + worldOffSet);
					}
				);
			}
		}
	}
	
	[System.Serializable]
	public class ClickableNC : NodeComponent
	{
		public enum ClickableType
		{ 
			None = 0, Rydian,Dialog,Mixy,Moxie,Halmon,Blacksmith
		}
		public ClickableType clickType;
		public TinyAnimationClip idleClip;
		public TinyAnimationClip onCickClip;
		public TinyAnimationClip afterClickClip;
		public UnityEngine.Sprite paletteSprite;
		public int paletteVariation;
		public DQ2SortingLayers sortingLayer;
		public float sortingLayerOffset;
		public DialogueTree onClickDialog;

		public QuestNotifier notifier;
		public UnityEngine.Vector2 notificationPosition;

		[System.NonSerialized]
		bool _evaluatedRydian = false;
		[System.NonSerialized]
		bool _spawnedRydian = false;

		public override void Reset()
		{
			base.Reset();
			_evaluatedRydian = false;
			_spawnedRydian = false;
		}
		
		public override bool CanSpawn()
		{
			bool canSpawn = base.CanSpawn();
			if(clickType == ClickableType.Rydian)
			{
				// The roll happens only when base.CanSpawn allows it; until then _spawnedRydian
				// stays false.
				if(!_evaluatedRydian && canSpawn)
				{
					_evaluatedRydian = true;
					_spawnedRydian = false;
					if(PlayerManager.availableRydianNodeDefIds != null)
					{
						for(int i = 0; i < PlayerManager.availableRydianNodeDefIds.Length; i++)
						{
							var nodeId = PlayerManager.availableRydianNodeDefIds[i];
							RydianNodeDef def = DefManager.rydianDefFile.GetNodeDef(nodeId);
							if(def != null)
							{
								if(def.mapNodeId == mapNodeId)
								{
									// Integer Random.Range excludes its upper bound, giving 0 to
									// 99. A spawnChance of 30 passes on 0 to 29, a 30 percent
									// chance. Each def matching this node gets its own roll until
									// one passes.
									if(UnityEngine.Random.Range(0,100) < def.spawnChance)
									{
										_spawnedRydian = true;
										break;
									}
								}
							}
						}
					}
				}
				
				// Rydian clickables return the cached roll and ignore later base.CanSpawn results.
				return _spawnedRydian;
			}
			return canSpawn;
		}

		public override UnityEngine.GameObject Spawn()
		{
			return Game.CreateClickable(GetWorldPosFromSection(),this).gameObject;
		}
	}
	
	[System.Serializable]
	public class TutorialActionNC : NodeComponent
	{
		public enum TutorialActionType
		{ 
			None = 0, TapLeft,TapRight,Charge,Swap,SwapLeft,GoblinQueenFeetLeftLane,GoblinQueenFeetRightLane,
			
		}
		public TutorialActionType tutorialAction;
		public int tapAmount;
		public float actionLength = 0.5f;
		public UITinyAnimClip animation;
		public UnityEngine.Vector3 offset;
		/// <summary>
		/// A value of 0 means no level cap.
		/// </summary>
		public int levelLimit;
		
		TutorialAction _theAction;

		
		public override UnityEngine.GameObject Spawn()
		{
			// Outside play mode the action is always created. In play it needs levelLimit 0 or a
			// player level at or below the limit, so levelLimit 5 shows at level 5 but not at
			// level 6.
			if(!UnityEngine.Application.isPlaying || levelLimit == 0 || Game.player.GetLevel() <= levelLimit)
			{
				Game.CreateTutorialAction(GetWorldPosFromSection(),this);
			}
			return null;
		}
		
		public override void Tick(float dt)
		{
			
		}
	}
	
	[System.Serializable]
	public class ClickWarpNC : NodeComponent
	{
		public ClickWarpDef clickWarpDef;
		
		public override UnityEngine.GameObject Spawn()
		{
			return Game.CreateClickWarp(GetWorldPosFromSection(),this).gameObject;
		}
	}

	[System.Serializable]
	public class Future1NC : NodeComponent
	{
		public override UnityEngine.GameObject Spawn()
		{
			return null;
		}
	}
	
	[System.Serializable]
	public class Future2NC : NodeComponent
	{
		public override UnityEngine.GameObject Spawn()
		{
			return null;
		}
	}
	
	#region Conditional Node
	
	[System.Serializable]
	public class NodeLink : System.ICloneable
	{
	    public MapPathType pathType;
	    public int toNodeId;
	    public MapPathType toNodePathType;
		
	    public NodeLink(MapPathType pathType, int toNodeId, MapPathType toNodeMapPathType)
	    {
	        this.pathType = pathType;
	        this.toNodeId = toNodeId;
	        this.toNodePathType = toNodeMapPathType;
	    }
		
	    public NodeLink CloneLink() { return this.Clone() as NodeLink; }
		
	    /// <summary>
	    /// MemberwiseClone copies each field's value into a new NodeLink.
	    /// </summary>
	    public System.Object Clone() { return base.MemberwiseClone(); }
	}
	
	[System.Serializable]
	public class ConditionalMapNode : System.ICloneable
	{
		public NodeLink nodeLink;
		public System.Collections.Generic.List<Condition> conditions = new System.Collections.Generic.List<Condition>();

		/// <summary>
		/// Copies nodeLink into a new object but shares the conditions list with the original, so
		/// adding or removing conditions on the clone affects both. A null nodeLink makes this
		/// throw.
		/// </summary>
		public ConditionalMapNode DeepClone()
		{
			ConditionalMapNode clone = this.Clone() as ConditionalMapNode;
			clone.nodeLink = nodeLink.CloneLink();
			return clone;
		}

		public System.Object Clone()
		{
			return base.MemberwiseClone();
		}
	}
	 
	#endregion
}
