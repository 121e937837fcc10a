/*
 * Runs a clickable scene object that sends the player to a minigame area, a dungeon area or a
 * fishing nook, as described by the ClickWarpDef on its node component. Init copies that def,
 * marks the object dead when there is none, and sets the sprite layer, palette and clips. Tick
 * runs each frame: it marks the object dead once it drops below the camera's world bounds and,
 * when the player may click, calls HandleClick. HandleClick plays the click animations, looks up
 * the target for the warp type, hides the HUD and starts a circle wipe whose completion performs
 * the warp. The clicked flag limits each Init to a single click.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using PRIDALIN.DQ2;
// ReSharper disable once CheckNamespace - namespace intentionally doesn't match folder structure
namespace CALNEVEL {
	public class ClickWarp : MonoBehaviour {

		#region generated refs - do not modify or delete this region - InstaFinderUtils - put in Awake method instead of the start method!!
		[NonSerialized] public ClickWarp ClickWarp_ClickWarp;
		[NonSerialized] public PaletteRenderer Renderer_PaletteRenderer;
		[NonSerialized] public SpriteRenderer Renderer_SpriteRenderer;
		[NonSerialized] public TinyAnimator Renderer_TinyAnimator;
		[NonSerialized] public Transform ClickWarp_T,Renderer_T;
		#endregion
		
		[NonSerialized] public ClickWarpNC currentNodeCmp;
		public ClickWarpDef curDef;
		[NonSerialized] public bool dead, clicked;

		[NonSerialized]
		public static ClickWarp prefab = null;
		
		/// <summary>
		/// Loads the prefab from Resources on first use and keeps it in the static field for later
		/// calls.
		/// </summary>
		public static ClickWarp GetPrefab() {
			if(prefab == null) { 
				prefab = Resources.Load<ClickWarp>("Prefabs/ClickWarp/ClickWarp");
			}
			return prefab;
		}

		private void Awake() {
			InstaFinderUtils.DicAll(gameObject, out var all);
			ClickWarp_ClickWarp = InstaFinderUtils.SetField<ClickWarp>("ClickWarp", "ClickWarp_ClickWarp", all);
			Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("ClickWarp", "Renderer_PaletteRenderer", all);
			Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("ClickWarp", "Renderer_SpriteRenderer", all);
			Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("ClickWarp", "Renderer_TinyAnimator", all);
			ClickWarp_T = InstaFinderUtils.SetField<Transform>("ClickWarp", "ClickWarp_T", all);
			Renderer_T = InstaFinderUtils.SetField<Transform>("ClickWarp", "Renderer_T", all);
		}

		/// <summary>
		/// Calls Awake itself if the cached references are still empty, so Init works before Unity
		/// runs Awake.
		/// </summary>
		public void Init(ClickWarpNC nodeComponent) {
			currentNodeCmp = nodeComponent;
			dead = false;
			clicked = false;
			if(nodeComponent.clickWarpDef == null) {
				dead = true;
				return;
			}
			curDef = nodeComponent.clickWarpDef;
			if(ClickWarp_T == null) Awake();

			Renderer_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(curDef.sortingLayer);
			Renderer_SpriteRenderer.sprite = null;

			Renderer_PaletteRenderer.SetPalette(curDef.paletteSprite, curDef.paletteVariation);

			Renderer_TinyAnimator.ClearClips();
			Renderer_TinyAnimator.AddClipsIfNotNull(ClickWarpDef.animationKeys, curDef.clips);
			
			if(curDef.idleClip != null) Renderer_TinyAnimator.PlayAnimationName(ClickWarpDef.ANIM_IDLE, out _);
		}

		public void Tick(float dt) {
			if(ClickWarp_T.position.y < CameraController.worldBounds.min.y - 1f) {
				dead = true;
			}
			// Clicks only count once the player has reached the outpost center and is not leaving
			// it, and only before the first click.
			if(!clicked && UI.sceneStuffCanBeClicked && Game.player.reachedOutpostCenter && !Game.player.leavingOutpost && Game.ClickingWithinBounds(Renderer_SpriteRenderer.bounds)) {
				HandleClick();
			}
			Game.SetSortOrderDepending(Renderer_SpriteRenderer, ClickWarp_T, curDef.sortingLayerOffset);
		}

		void HandleClick() {
			clicked = true;
			if(curDef.onClickClip != null) {
				Renderer_TinyAnimator.PlayAnimationName(ClickWarpDef.ANIM_ON_CLICK, out var clip);
				if(curDef.afterClickClip != null) {
					// The after-click clip is chained by clearing the callback first, so it plays
					// once rather than restarting each time it ends.
					Renderer_TinyAnimator.onFinished = () => {
						Renderer_TinyAnimator.onFinished = null;
						Renderer_TinyAnimator.PlayAnimationName(ClickWarpDef.ANIM_AFTER_CLICK, out clip);
					};
				}
			}
			switch(curDef.warpType) {
				case ClickWarpType.Minigame:
					MinigameDef def = DefManager.GetMiniGameDef(curDef.defId);
					if(def != null) {
						MapAreaDef area = Map.CurrentMap.GetMapArea(def.areaId);
						if(area != null) {
							// Discovery is asynchronous. The minigame def and the node to return
							// to are recorded only when the callback reports success, and the warp
							// itself runs when the circle wipe completes.
							PlayerManager.DiscoverMinigame(def.id, success => {
								if(success) {
									ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
									Game.currentStats.currentMiniGameDef = def;
									Game.nodeToWarpBackTo = Game.player.onSection.currentNode;
									Game.StartCR(ScreenHUD.instance.CircleWipeFullCR(() => {
										Game.WarpToArea(area);
									}));
								}
							});
						}
					}
					break;
				case ClickWarpType.Dungeon:
					// The same defId is used both as a DungeonId and as the map area id.
					DungeonDef dungeonDef = DefManager.GetDungeonDef((DungeonId)curDef.defId);
					if(dungeonDef != null) {
						MapAreaDef area = Map.CurrentMap.GetMapArea(curDef.defId);
						if(area != null) {
							PlayerManager.DiscoverDungeon(dungeonDef.dungeonId, success => {
								if(success) {
									ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
									Game.StartCR(ScreenHUD.instance.CircleWipeFullCR(() => {
										Game.WarpToArea(area);
									}));
								}
							});
						}
					}
					break;
				case ClickWarpType.Fishing:
					FishNookDef fishingNookDef = DefManager.GetFishingNookDefById(curDef.defId);
					if(fishingNookDef != null) {
						MapNodeDef gotoNode = Map.CurrentMap.GetMapNode(fishingNookDef.nookNodeId);
						MapNodeDef entryNode = Map.CurrentMap.GetMapNode(fishingNookDef.exitNodeId);
						// Only the nook node is checked for null. The exit node is stored as the
						// return point exactly as the lookup gave it.
						if(gotoNode != null) {
							ScreenHUD.instance.ShowElementBits(ScreenHUD.HUDElementType.None);
							Game.nodeToWarpBackTo = entryNode;
							Game.StartCR(ScreenHUD.instance.CircleWipeFullCR(() => {
								Game.WarpToNode(gotoNode);
							}));
						}
					}
					break;
			}
			
		}

		/// <summary>
		/// Empty: ClickWarp subscribes to no events, so it has nothing to undo.
		/// </summary>
		public void DeathCleanup() {
		}
	}
}
