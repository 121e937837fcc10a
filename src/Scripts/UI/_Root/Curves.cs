using UnityEngine;

namespace CALNEVEL
{
	// the animation curves shared by the tweens of the UI and the game (Game.Def.curves)
	[CreateAssetMenu(fileName = "Curves", menuName = "DQ2/Curves")]
	public class Curves : ScriptableObject
	{
		public AnimationCurve transIn;
		public AnimationCurve sideScreenSlide;
		public AnimationCurve hugeOverShoot;
		public AnimationCurve fastToSlow;
		public AnimationCurve flashCurve;
		public AnimationCurve smoothParabola;
		public AnimationCurve alphaFlickerCurve;
		public AnimationCurve playerStatArrow;
		public AnimationCurve buttonBulge;
		public AnimationCurve bulgeOut;
		public AnimationCurve bezierThrow;
		public AnimationCurve dropletBounce;
		public AnimationCurve gameOverZoomIn;
		public AnimationCurve playerHop;
	}
}
