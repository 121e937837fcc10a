using System;
using System.Collections.Generic;
using PRIDALIN;

namespace CALNEVEL
{
	[Serializable]
	public class SpecialAttackPhaseAnims
	{
		public TinyAnimationClip introFG;
		public TinyAnimationClip loopFG;
		public TinyAnimationClip introBG;
		public TinyAnimationClip loopBG;

		// in the order of SpecialAttackAnimRefs.AnimIntroName, AnimLoopName
		public void AddClipsToList(List<TinyAnimationClip> fgClips, List<TinyAnimationClip> bgClips)
		{
			fgClips.Add(introFG);
			fgClips.Add(loopFG);
			bgClips.Add(introBG);
			bgClips.Add(loopBG);
		}
	}
}
