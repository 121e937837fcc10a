using System;
using System.Collections.Generic;
using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	// A trigger on the map (a plate, a lever, a crystal ...): stepped on, clicked or slashed, it goes off once, which
	// marks its node component triggered (the conditions of other components read that) and counts toward its
	// session secret.
	public class MapTrigger : MonoBehaviour
	{
		public const string ANIM_IDLE = "ANIM_IDLE";
		public const string ANIM_TRIGGERED = "ANIM_TRIGGERED";
		public const string ANIM_ACTIVE = "ANIM_ACTIVE";
		public static readonly string[] animationKeys = { ANIM_IDLE, ANIM_TRIGGERED, ANIM_ACTIVE };

		[NonSerialized]
		public PaletteRenderer Renderer_PaletteRenderer;
		[NonSerialized]
		public SpriteRenderer Renderer_SpriteRenderer;
		[NonSerialized]
		public TinyAnimator Renderer_TinyAnimator;
		[NonSerialized]
		public Transform MapTrigger_T;

		[NonSerialized]
		public TriggerDef curDef;
		[NonSerialized]
		public TriggerNC currentNodeCmp;
		[NonSerialized]
		public bool dead;
		int _lastSlashId;

		void Awake()
		{
			Dictionary<string, Component> components;
			InstaFinderUtils.DicAll(gameObject, out components);
			Renderer_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>("MapTrigger", "Renderer_PaletteRenderer", components);
			Renderer_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>("MapTrigger", "Renderer_SpriteRenderer", components);
			Renderer_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("MapTrigger", "Renderer_TinyAnimator", components);
			MapTrigger_T = InstaFinderUtils.SetField<Transform>("MapTrigger", "MapTrigger_T", components);
		}

		public void Init(TriggerNC nodeComponent)
		{
			currentNodeCmp = nodeComponent;
			dead = false;
			curDef = TriggerDefs.GetDef(nodeComponent.triggerStyle);
			if (curDef == null)
			{
				dead = true;
				return;
			}
			if (MapTrigger_T == null)
			{
				Awake();
			}
			MapTrigger_T.position = MapTrigger_T.position + (Vector3)curDef.positionOffset;
			Renderer_SpriteRenderer.sprite = null;
			Renderer_PaletteRenderer.paletteSprite = null;
			Renderer_TinyAnimator.ClearClips();
			Renderer_TinyAnimator.AddClipsIfNotNull(animationKeys, curDef.idleClip, curDef.triggeredClip, curDef.activeClip);
			Renderer_PaletteRenderer.SetPalette(curDef.normalPalette, curDef.palleteVariation);
			Renderer_TinyAnimator.PlayAnimationName(nodeComponent.triggered ? ANIM_ACTIVE : ANIM_IDLE, out _);
		}

		public void Tick(float dt)
		{
			if (MapTrigger_T.position.y < CameraController.worldBounds.min.y - 1f)
			{
				dead = true;
			}
			if (!currentNodeCmp.triggered && SetOffThisFrame())
			{
				SetOff();
			}
			Game.SetSortOrderDepending(Renderer_SpriteRenderer, MapTrigger_T, curDef.sortOrderOffset);
		}

		bool SetOffThisFrame()
		{
			Vector2 pos = MapTrigger_T.position + (Vector3)curDef.collisionOffset;
			switch (curDef.enabler)
			{
				case TriggerEnabler.StepOn:
					return Game.PlayerWithinRadius(Game.player, pos, curDef.collisionRadius);
				case TriggerEnabler.Click:
					return Game.state != GameState.CreditsRoll && Game.ClickingWithinRadius(pos, curDef.collisionRadius);
				case TriggerEnabler.Slash:
					return Game.HitWithPlayerWeapon(pos, curDef.collisionRadius, _lastSlashId, out _lastSlashId);
			}
			return false;
		}

		public void SetOff()
		{
			currentNodeCmp.triggered = true;
			Audio.PlaySound(SoundFXType.PuzzleSwitchPositive2);
			Renderer_TinyAnimator.onFinished = () =>
			{
				Renderer_TinyAnimator.onFinished = null;
				Renderer_TinyAnimator.PlayAnimationName(ANIM_ACTIVE, out _);
			};
			if (!Renderer_TinyAnimator.PlayAnimationName(ANIM_TRIGGERED, out _, true))
			{
				Renderer_TinyAnimator.onFinished = null;
				Renderer_TinyAnimator.PlayAnimationName(ANIM_ACTIVE, out _);
			}
			if (currentNodeCmp.secretType != SessionSecretType.None)
			{
				SessionSecretDefs.IncrementType(currentNodeCmp.secretType, MapTrigger_T, curDef.sessUIOffset);
			}
		}

		public void DeathCleanup()
		{
			Renderer_TinyAnimator.onFinished = null;
		}
	}
}
