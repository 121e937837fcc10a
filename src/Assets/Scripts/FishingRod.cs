using System;
using System.Collections.Generic;
using PRIDALIN;
using PRIDALIN.DQ2;
using UnityEngine;

namespace CALNEVEL
{
	// The rod the player fishes with: it casts, bends with the line's tension, and draws the line from its tip to the
	// bobber, sagging as much as the line is slack.
	public class FishingRod : MonoBehaviour
	{
		public const string ANIM_IDLE = "idle";
		public const string ANIM_CAST = "cast";

		[Tooltip("How far the rod bends, in degrees, when the line is fully taut")]
		public float maxBendAngle = 30f;

		[NonSerialized]
		public Transform FishingRod_T;
		[NonSerialized]
		public Transform Sprite_T;
		[NonSerialized]
		public TinyAnimator Sprite_TinyAnimator;
		[NonSerialized]
		public Transform CastPoint_T;
		[NonSerialized]
		public LineRenderer Line_LineRenderer;

		Transform _bobber_T;
		Bezier2 _line = new Bezier2(Vector3.zero, Vector3.zero, Vector3.zero);

		void Awake()
		{
			Dictionary<string, Component> components;
			InstaFinderUtils.DicAll(gameObject, out components);
			FishingRod_T = InstaFinderUtils.SetField<Transform>("FishingRod", "FishingRod_T", components);
			Sprite_T = InstaFinderUtils.SetField<Transform>("FishingRod", "Sprite_T", components);
			Sprite_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>("FishingRod", "Sprite_TinyAnimator", components);
			CastPoint_T = InstaFinderUtils.SetField<Transform>("FishingRod", "CastPoint_T", components);
			Line_LineRenderer = InstaFinderUtils.SetField<LineRenderer>("FishingRod", "Line_LineRenderer", components);
			Line_LineRenderer.enabled = false;
		}

		public void SyncWithBobber(Transform bobber)
		{
			_bobber_T = bobber;
		}

		public Vector3 CastPoint()
		{
			return CastPoint_T.position;
		}

		// swings the rod; the line leaves it when the swing ends
		public void Cast(Action onRelease)
		{
			Sprite_TinyAnimator.onFinished = () =>
			{
				Sprite_TinyAnimator.onFinished = null;
				onRelease();
			};
			if (!Sprite_TinyAnimator.PlayAnimationName(ANIM_CAST, true))
			{
				Sprite_TinyAnimator.onFinished = null;
				onRelease();
			}
		}

		public void DoneCasting()
		{
			Sprite_TinyAnimator.PlayAnimationName(ANIM_IDLE);
		}

		public void SetLineVisibility(bool visible)
		{
			Line_LineRenderer.enabled = visible;
		}

		public void UpdateDynamicVisual(float tautness)
		{
			Sprite_T.localEulerAngles = new Vector3(0f, 0f, -maxBendAngle * Mathf.Clamp01(tautness));
		}

		// tautness 0: the line hangs slack; 1: it runs straight to the bobber
		public void DrawAndUpdateFishingLine(float tautness)
		{
			UpdateDynamicVisual(tautness);
			if (!Line_LineRenderer.enabled || _bobber_T == null)
			{
				return;
			}
			FishingBehaviorData data = Game.def.fishingBehavior;
			_line.A = CastPoint();
			_line.C = _bobber_T.position;
			float droop = Mathf.Max(data.noTensionLineDroopMinimum, Vector2.Distance(_line.A, _line.C) * data.droopToDistanceRatio);
			_line.B = (_line.A + _line.C) * 0.5f + Vector3.down * droop * (1f - Mathf.Clamp01(tautness));
			_line.DrawUsingLineRenderer(Line_LineRenderer, data.bobberArcIterations);
		}
	}
}
