using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	// A clickable thing at an outpost that takes the player to a minigame, a dungeon or a fishing nook (defId is the
	// minigame, dungeon or fishing nook id).
	[CreateAssetMenu(fileName = "ClickWarpDef", menuName = "DQ2/Defs/ClickWarpDef")]
	public class ClickWarpDef : TinyData
	{
		public const string ANIM_IDLE = "ANIM_IDLE";
		public const string ANIM_ON_CLICK = "ANIM_ON_CLICK";
		public const string ANIM_AFTER_CLICK = "ANIM_AFTER_CLICK";
		public static readonly string[] animationKeys = new string[] { ANIM_IDLE, ANIM_ON_CLICK, ANIM_AFTER_CLICK };

		public ClickWarpType warpType;
		public int defId;

		[Header("Visual")]
		public TinyAnimationClip idleClip;
		public TinyAnimationClip onClickClip;
		public TinyAnimationClip afterClickClip;
		public Sprite paletteSprite;
		public int paletteVariation;
		public DQ2SortingLayers sortingLayer;
		public float sortingLayerOffset;

		// the clips in the order of animationKeys
		public TinyAnimationClip[] clips
		{
			get { return new TinyAnimationClip[] { idleClip, onClickClip, afterClickClip }; }
		}
	}
}
