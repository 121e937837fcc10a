using System;
using PRIDALIN;
using UnityEngine;

namespace CALNEVEL
{
	// the weapon special's animations, an intro and a loop per charge phase, in front of (FG) and behind (BG) the player
	[Serializable]
	public class SpecialAttackAnimRefs
	{
		public Sprite paletteSprite;
		public SpecialAttackPhaseAnims phase1;
		public SpecialAttackPhaseAnims phase2;
		public SpecialAttackPhaseAnims phase3;
		public SpecialAttackPhaseAnims phase4;
		public TinyAnimationClip specialAttackEnd;

		public static string AnimIntroName(int phase)
		{
			return "special_phase" + phase.ToString() + "_intro";
		}

		public static string AnimLoopName(int phase)
		{
			return "special_phase" + phase.ToString() + "_loop";
		}
	}
}
