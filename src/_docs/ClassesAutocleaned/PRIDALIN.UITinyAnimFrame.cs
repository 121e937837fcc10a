/*
 * Serializable per-frame data: sprite name, frame index, time, flip flags, offset, enter and exit
 * data, and a sound effect. spriteRep is excluded from serialization, so it is not saved with the
 * other fields.
 */
using System;
using UnityEngine;

namespace PRIDALIN
{
	[Serializable]
	public struct UITinyAnimFrame
	{
		[NonSerialized]
		public Sprite spriteRep;
		public string spriteName;
		public int frame;
		public float time;
		public bool flipX;
		public bool flipY;
		public Vector2 offset;
		public UITinyAnimationFrameData enterData;
		public UITinyAnimationFrameData exitData;
		public CALNEVEL.SoundFXType soundEffect;
	}
}
