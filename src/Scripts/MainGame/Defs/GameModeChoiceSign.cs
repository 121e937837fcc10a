using System;
using System.Collections.Generic;
using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	// The sign standing where a path leads off to a dungeon, a minigame or a fishing nook.
	public class GameModeChoiceSign : MonoBehaviour
	{
		public const string ANIM_ACTIVE = "ANIM_ACTIVE";
		public static readonly string[] animationKeys = { ANIM_ACTIVE };

		[NonSerialized]
		public PaletteRenderer Renderer_PaletteRenderer;
		[NonSerialized]
		public SpriteRenderer Renderer_SpriteRenderer;
		[NonSerialized]
		public TinyAnimator Renderer_TinyAnimator;
		[NonSerialized]
		public Transform GameModeChoiceSign_T;

		[NonSerialized]
		public GameModeChoiceSignDef curDef;
		[NonSerialized]
		public GameModeChoiceNC currentNodeCmp;
		[NonSerialized]
		public bool dead;

		void Awake()
		{
			Dictionary<string, Component> components;
			InstaFinderUtils.DicAll(gameObject, out components);
			Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("GameModeChoiceSign", "Renderer_PaletteRenderer", components);
			Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("GameModeChoiceSign", "Renderer_SpriteRenderer", components);
			Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("GameModeChoiceSign", "Renderer_TinyAnimator", components);
			GameModeChoiceSign_T = InstaFinderUtils.SetField<Transform>("GameModeChoiceSign", "GameModeChoiceSign_T", components);
		}

		public void Init(GameModeChoiceNC nodeComponent)
		{
			currentNodeCmp = nodeComponent;
			dead = false;
			curDef = GameModeChoiceSignDefs.GetDef(nodeComponent.signType);
			if (curDef == null)
			{
				dead = true;
				return;
			}
			if (GameModeChoiceSign_T == null)
			{
				Awake();
			}
			GameModeChoiceSign_T.position = GameModeChoiceSign_T.position + (Vector3)curDef.positionOffset;
			Renderer_SpriteRenderer.sprite = null;
			Renderer_PaletteRenderer.paletteSprite = null;
			Renderer_TinyAnimator.ClearClips();
			Renderer_TinyAnimator.AddClipsIfNotNull(animationKeys, curDef.activeClip);
			Renderer_PaletteRenderer.SetPalette(curDef.normalPalette, curDef.palleteVariation);
			if (curDef.activeClip != null)
			{
				Renderer_TinyAnimator.PlayAnimationName(ANIM_ACTIVE, out _);
			}
		}

		public void Tick(float dt)
		{
			if (GameModeChoiceSign_T.position.y < CameraController.worldBounds.min.y - 1f)
			{
				dead = true;
			}
			Game.SetSortOrderDepending(Renderer_SpriteRenderer, GameModeChoiceSign_T, curDef.sortOrderOffset);
		}

		// the sign goes back to the pool: undo the hiding of an undiscovered mode
		public void DeathCleanup()
		{
			Renderer_SpriteRenderer.color = Color.white;
		}
	}
}
