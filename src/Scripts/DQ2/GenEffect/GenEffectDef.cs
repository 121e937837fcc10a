using System;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	// how a GenEffect of one GenEffectType looks, moves, sounds and dies
	[Serializable]
	public class GenEffectDef
	{
		public static readonly GenEffectType[] rockTypes = { GenEffectType.Rock1, GenEffectType.Rock2, GenEffectType.Rock3, GenEffectType.Rock4 };

		static readonly string[] CLIP_KEYS = { "startAnim", "idleAnim", "endAnim" };

		public GenEffectType type;

		[Header("Animation")]
		public TinyAnimationClip startClip;
		public TinyAnimationClip idleClip;
		public TinyAnimationClip endClip;
		public TinyAnimationClip[] directionalClips;
		public bool useRandomClips;
		public GenEffectRandomClips randomClips = new GenEffectRandomClips();
		public bool autoDisposeWhenFinished = true;
		public float deathTime;

		[Header("Visual")]
		public Sprite palette;
		public int paletteVariation;
		public Sprite randomClipPalette;
		public int randomClipVariant;
		public bool useAnimPaletteShow;
		public int startAnimVariation;
		public int endAnimVariation;
		public float animPaletteFrameTime;
		public DQ2SortingLayers sortingLayer;
		public float sortOrderOffset;
		public Vector2 positionOffset;
		public Vector2 scale = Vector2.one;
		public GenEffectShadowData shadowData = new GenEffectShadowData();

		[Header("Fading")]
		public bool fadesIn;
		public float fadeInTime;
		public AnimationCurve fadesInCurve;
		public bool fadesOut;
		public float fadeTime;
		public AnimationCurve fadesOutCurve;

		[Header("Movement")]
		public bool tweenPosition;
		public Vector2 tweenPosFrom;
		public Vector2 tweenPosTo;
		public float tweenPosSpeed;
		public bool randomizeSpeed;

		[Header("Trail")]
		public ParticleTrail trailData = new ParticleTrail();

		[Header("Status effect on touch")]
		public StatusEffectType statusEffect = StatusEffectType.None;
		public float colliderRadius;

		[Header("SoundFX")]
		public SoundFXType onStartSound;
		public SoundFXType onDeathSound;

		public string[] clipAnimationKeys { get { return CLIP_KEYS; } }
		public TinyAnimationClip[] clipAnimations { get { return new TinyAnimationClip[] { startClip, idleClip, endClip }; } }

		public bool HasDirectionalClips()
		{
			return directionalClips != null && directionalClips.Length > 0;
		}

		public TinyAnimationClip GetDirectionalClip(GenEffectDirection direction)
		{
			if (directionalClips != null && directionalClips.IndexInRange((int)direction))
			{
				return directionalClips[(int)direction];
			}
			return idleClip;
		}
	}
}
