using UnityEngine;

namespace PRIDALIN
{
	[CreateAssetMenu(fileName = "TinyAnimationClipHolder", menuName = "DQ2/Tiny Animation Clip Holder")]
	public class TinyAnimationClipHolder : ScriptableObject
	{
		public TinyAnimationClip[] clips;
	}
}
