using UnityEngine;

namespace CALNEVEL
{
	public static class TT_AnimatorExtension
	{
		// seconds of the state playing on that layer
		public static float Length(this Animator animator, int layer)
		{
			return animator.GetCurrentAnimatorStateInfo(layer).length;
		}
	}
}
