using System;
using UnityEngine;

namespace CALNEVEL
{
	// Up to three lane switches on a map node; the player steps on one, which is either the correct lane or not.
	[Serializable]
	public class SwitchNC : NodeComponent
	{
		public SwitchType switchType;
		public bool leftLane;
		public bool centerLane = true;
		public bool rightLane;
		public Vector2 leftLaneLocalPos;
		public Vector2 rightLaneLocalPos;
		public bool leftLaneCorrect;
		public bool centerLaneCorrect;
		public bool rightLaneCorrect;
		public bool isSilent;
		public SoundFXType positiveSoundOverride = SoundFXType.None;
		public SessionSecretType secretType;

		[NonSerialized]
		public bool correctChoice;
		[NonSerialized]
		public bool wrongChoice;

		public override void Reset()
		{
			base.Reset();
			correctChoice = false;
			wrongChoice = false;
		}

		public override GameObject Spawn()
		{
			return Game.CreateSwitch(GetWorldPosFromSection(), this).gameObject;
		}
	}
}
