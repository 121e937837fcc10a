/*
 * Runs a clickable scene object (a dialogue prop, a merchant or a blacksmith) whose clips,
 * palette, layer and click behaviour all come from its ClickableNC node component. Init sets the
 * renderer and three animation clips. When a quest notifier is configured, Init also shows or
 * hides the notification sprite and subscribes UpdateNotifier to QuestManager.QuestsUpdated, a
 * subscription that DeathCleanup removes. Tick runs each frame: it marks the object dead once it
 * falls below the camera's world bounds, and calls HandleClick on every frame that a click lands
 * within the sprite bounds. There is no one-shot guard. HandleClick plays the click animations,
 * opens the dialogue or screen for the click type, then refreshes the sort order.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using PRIDALIN;
using PRIDALIN.DQ2;
// ReSharper disable once CheckNamespace - namespace intentionally doesn't match folder structure
namespace CALNEVEL {
	public class Clickable : MonoBehaviour {

		#region generated refs - do not modify or delete this region - InstaFinderUtils - put in Awake method instead of the start method!!
		[NonSerialized] public Clickable Clickable_Clickable;
		[NonSerialized] public PaletteRenderer Renderer_PaletteRenderer;
		[NonSerialized] public SpriteRenderer Renderer_SpriteRenderer, Notif_SpriteRenderer;
		[NonSerialized] public TinyAnimator Renderer_TinyAnimator, Notif_TinyAnimator;
		[NonSerialized] public Transform Clickable_T, Renderer_T, Notif_T;
		#endregion
		
		public const string ANIM_IDLE = "ANIM_IDLE";
		public const string ANIM_ON_CLICK = "ANIM_ON_CLICK";
		public const string ANIM_AFTER_CLICK = "ANIM_AFTER_CLICK";
		/// <summary>
		/// Keys are paired by index with the clip array built in Init: idle, on click, after click.
		/// </summary>
		public static readonly string[] animationKeys = { ANIM_IDLE, ANIM_ON_CLICK, ANIM_AFTER_CLICK };
		
		public ClickableNC.ClickableType type;
		[NonSerialized] public ClickableNC currentNodeCmp;
		[NonSerialized] public bool dead;
		[NonSerialized] public QuestNotifier notifier;

		[NonSerialized]
		public static Clickable prefab = null;
		/// <summary>
		/// Loads the prefab through Game.LoadRes on first use and caches it in the static field.
		/// </summary>
		public static Clickable GetPrefab() {
			if(prefab == null) { 
				prefab = Game.LoadRes<Clickable>("Prefabs/Clickable/Clickable");
			}
			return prefab;
		}

		private void Awake() {
			InstaFinderUtils.DicAll(gameObject, out var all);
			Clickable_Clickable = InstaFinderUtils.SetField<Clickable>("Clickable", "Clickable_Clickable", all);
			Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("Clickable", "Renderer_PaletteRenderer", all);
			Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Clickable", "Renderer_SpriteRenderer", all);
			Notif_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("Clickable", "Notif_SpriteRenderer", all);
			Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Clickable", "Renderer_TinyAnimator", all);
			Notif_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("Clickable", "Notif_TinyAnimator", all);
			Clickable_T = InstaFinderUtils.SetField<Transform>("Clickable", "Clickable_T", all);
			Renderer_T = InstaFinderUtils.SetField<Transform>("Clickable", "Renderer_T", all);
			Notif_T = InstaFinderUtils.SetField<Transform>("Clickable", "Notif_T", all);
		}

		public void Init(ClickableNC nodeComponent) {
			currentNodeCmp = nodeComponent;
			dead = false;
			// Calls Awake itself if the cached references are still empty, so Init works before
			// Unity runs Awake.
			if(Clickable_T == null) Awake();

			Renderer_SpriteRenderer.sprite = null;
			Renderer_SpriteRenderer.sortingLayerName = Game.GetSortingLayerName(nodeComponent.sortingLayer);
			
			Renderer_PaletteRenderer.SetPalette(nodeComponent.paletteSprite, nodeComponent.paletteVariation);

			Renderer_TinyAnimator.ClearClips();
			Renderer_TinyAnimator.AddClipsIfNotNull(animationKeys, new TinyAnimationClip[] { nodeComponent.idleClip, nodeComponent.onCickClip, nodeComponent.afterClickClip });
			
			if(nodeComponent.idleClip != null) Renderer_TinyAnimator.PlayAnimationName(ANIM_IDLE, out _);

			notifier = nodeComponent.notifier;
			
			// With no notifier, the notification object is left in whatever state it already had.
			if(notifier != QuestNotifier.None) {
				UpdateNotifier();
				Notif_T.localPosition = nodeComponent.notificationPosition;
				// Removing the handler before adding it keeps exactly one subscription, even when
				// Init runs again on a reused object.
				QuestManager.QuestsUpdated -= UpdateNotifier;
				QuestManager.QuestsUpdated += UpdateNotifier;
			}
		}
		
		/// <summary>
		/// Shows the notification only while a quest using this notifier is active. Quest updates
		/// call this again to refresh it.
		/// </summary>
		public void UpdateNotifier() {
			Notif_T.SetActive(QuestManager.ActiveQuestWithNotifier(notifier));
		}

		public void Tick(float dt) {
			if(Clickable_T.position.y < CameraController.worldBounds.min.y - 1f) {
				dead = true;
			}
			if(UI.sceneStuffCanBeClicked && Game.ClickingWithinBounds(Renderer_SpriteRenderer.bounds)) {
				HandleClick();
			}
		}

		void HandleClick() {
			if(currentNodeCmp.onCickClip != null) {
				Renderer_TinyAnimator.PlayAnimationName(ANIM_ON_CLICK, out var clip);
				if(currentNodeCmp.afterClickClip != null) {
					// The after-click clip is chained by clearing the callback first, so it plays
					// once rather than restarting each time it ends.
					Renderer_TinyAnimator.onFinished = () => {
						Renderer_TinyAnimator.onFinished = null;
						Renderer_TinyAnimator.PlayAnimationName(ANIM_AFTER_CLICK, out clip);
					};
				}
			}

			switch(currentNodeCmp.clickType) {
				case ClickableNC.ClickableType.Rydian:
					// The Rydian screen is not opened while the player is leaving the outpost.
					if(!Game.player.leavingOutpost) {
						SubScreenRydian.currentDialogTree = currentNodeCmp.onClickDialog;
						UI.ShowSubScreen(UISubType.SubScreenRydian);
					}
					break;
				case ClickableNC.ClickableType.Dialog:
					if(currentNodeCmp.onClickDialog != null) DialogueTreeManager.BeginNewDialogueTree(currentNodeCmp.onClickDialog);
					break;

				case ClickableNC.ClickableType.Mixy:
					// Each merchant type runs its dialogue first; the merchant screen opens from
					// the dialogue's completion callback.
					DialogueTreeManager.BeginNewDialogueTree(currentNodeCmp.onClickDialog, () => { UI.ShowMerchant(1); });
					break;

				case ClickableNC.ClickableType.Moxie:
					DialogueTreeManager.BeginNewDialogueTree(currentNodeCmp.onClickDialog, () => { UI.ShowMerchant(2); });
					break;

				case ClickableNC.ClickableType.Halmon:
					DialogueTreeManager.BeginNewDialogueTree(currentNodeCmp.onClickDialog, () => { UI.ShowMerchant(3); });
					break;

				case ClickableNC.ClickableType.Blacksmith:
					UI.ShowBlacksmith(1);
					break;
			}

			// Sort order is refreshed only here, after a click, and not in Tick.
			Game.SetSortOrderDepending(Renderer_SpriteRenderer, Clickable_T, currentNodeCmp.sortingLayerOffset);
		}

		/// <summary>
		/// Removes the quest subscription added in Init, so updates stop reaching a dead object.
		/// </summary>
		public void DeathCleanup() {
			QuestManager.QuestsUpdated -= UpdateNotifier;
		}
	}
}
