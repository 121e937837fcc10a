/*
 * Describes a super ability as serializable data: its animation set, its footstep type and its
 * charge cost per use. SuperAnimationRefs pairs string keys with animation clips. ALL_ANIMS and
 * GetAnimationClips list the same nine animations in the same order, so index i of one matches
 * index i of the other.
 */
using PRIDALIN;
namespace CALNEVEL
{
	[System.Serializable]
	public class SuperAnimationEffect
	{
		public GenEffectType type;
		public float delay;
		public bool followsPlayer;
		public float startPositionOffsetX;
		public float startPositionOffsetY;
	}

	[System.Serializable]
	public class SuperAnimationRefs
	{
		public static readonly string[] ALL_ANIMS = new string[]
		{"ANIM_INTRO","ANIM_IDLE","ANIM_RUN","ANIM_LANE_SWAP_LEFT","ANIM_LANE_SWAP_RIGHT","ANIM_ATTACK","ANIM_ATTACK_2","ANIM_OUTRO","ANIM_DODGE"};
		public const string ANIM_INTRO = "ANIM_INTRO";
		public const string ANIM_IDLE = "ANIM_IDLE";
		public const string ANIM_RUN = "ANIM_RUN";
		public const string ANIM_LANE_SWAP_LEFT = "ANIM_LANE_SWAP_LEFT";
		public const string ANIM_LANE_SWAP_RIGHT = "ANIM_LANE_SWAP_RIGHT";
		public const string ANIM_ATTACK = "ANIM_ATTACK";
		public const string ANIM_ATTACK_2 = "ANIM_ATTACK_2";
		public const string ANIM_OUTRO = "ANIM_OUTRO";
		public const string ANIM_DODGE = "ANIM_DODGE";
		
		public SuperAnimationEffect[] introEffects;
		public SuperAnimationEffect[] loopingEffects;
		public SuperAnimationEffect[] outroEffects;		
		/// <summary>
		/// superActivated is in neither ALL_ANIMS nor GetAnimationClips.
		/// </summary>
		public TinyAnimationClip superActivated;
		public TinyAnimationClip intro;
		public TinyAnimationClip idle;
		public TinyAnimationClip run;
		public TinyAnimationClip laneSwapLeft;
		public TinyAnimationClip laneSwapRight;
		public TinyAnimationClip attack;
		public TinyAnimationClip attack2;
		public TinyAnimationClip outro;
		public TinyAnimationClip dodge;
		
		public TinyAnimationClip[] GetAnimationClips()
		{
			// Builds a new array on each call, in ALL_ANIMS order, so callers can pair entries by
			// index.
			return new TinyAnimationClip[]
				{intro,idle,run,laneSwapLeft,laneSwapRight,attack,attack2,outro,dodge};
		}
		
	}

	[System.Serializable]
	public class SuperAbilityData
	{
		public SuperAnimationRefs animations;
		public FootStepType footStepType;
		public float chargePerUse;

	}
}
