using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The minecart minigame's data: one MinecartMadnessDef per minecart minigame (by the minigame def's typeDefId),
	// and the feel all of them share: jumping, lane swapping, taking damage, dying and falling.
	[CreateAssetMenu(fileName = "MinecartMadnessDefs", menuName = "DQ2/Defs/MinecartMadnessDefs")]
	public class MinecartMadnessDefs : TinyData
	{
		public List<MinecartMadnessDef> minecartMadnessData = new List<MinecartMadnessDef>();

		[Header("Input")]
		[Tooltip("A tap held this long starts charging a jump")]
		public float jumpHoldTimeStart = 0.1f;
		[Tooltip("A tap held this long charges the highest jump")]
		public float jumpHoldTimeTotal = 0.6f;
		[Tooltip("A drag this far sideways swaps lanes")]
		public float laneSwapXDist = 0.5f;
		[Tooltip("A drag must be this quick to count as a swipe")]
		public float clickDragHoldTime = 0.25f;
		[Tooltip("Past this share of a jump, holding again charges the next jump")]
		public float airbornePercentReJump = 0.7f;
		public float laneTransitionSpeed = 1f;

		[Header("Jumping")]
		public float jumpAirHeightMin = 0.5f;
		public float jumpAirHeightMax = 1.5f;
		public float jumpAirTimeMin = 0.4f;
		public float jumpAirTimeMax = 0.9f;
		public AnimationCurve jumpingAnimationCurve;
		public AnimationCurve jumpingAnimationCurvePlayer;
		public float tookDamageJumpCooldown = 0.5f;

		[Header("Damage and death")]
		public MinecartDamageData damageData = new MinecartDamageData();
		public float deathDeceleration = 0.05f;
		public float deadLaunchTime = 1f;
		public float deadLaunchHeight = 2f;
		public AnimationCurve deathLaunchPlayerCurve;
		public float deathCamShakeAmount = 0.03f;
		public float deathCamShakeDuration = 0.1f;

		[Header("Falling in a hole")]
		public float fallingDeceleration = 0.05f;
		public float fallLaunchTime = 1f;
		public float fallLaunchHeight = 1f;
		public float fallTwinkleYOffset;
		public AnimationCurve fallingCartCurve;
		public AnimationCurve fallingPlayerCurve;
		public AnimationCurve fallingFadeOutCart;
		public AnimationCurve fallingFadeOutPlayer;

		[Header("Effects")]
		public Vector2 comboTailOffset;
		public float dustEmitDist = 0.5f;
		public Vector2 dustTrailOffset;

		static Dictionary<int, MinecartMadnessDef> _defs;

		public static MinecartMadnessDef GetDef(int id)
		{
			if (_defs == null)
			{
				_defs = new Dictionary<int, MinecartMadnessDef>();
				List<MinecartMadnessDef> data = Game.Def.minecartMadnessDefs.minecartMadnessData;
				for (int i = 0; i < data.Count; i++)
				{
					_defs[data[i].id] = data[i];
				}
			}
			MinecartMadnessDef def;
			_defs.TryGetValue(id, out def);
			return def;
		}
	}
}
