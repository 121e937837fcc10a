using System;
using UnityEngine;
using CALNEVEL;

namespace PRIDALIN
{
	// one frame of a TinyAnimationClip
	[Serializable]
	public struct TinyAnimationFrame
	{
		public Sprite sprite;
		public int frame;
		public float time;
		public bool flipX;
		public bool flipY;
		public Vector2 offset;
		public float alpha;
		public float colliderRadius;
		public Vector2 colliderOffset;
		public SoundFXType soundEffect;
		public CameraShakeType camShakeType;
		public TinyAnimationFrameData enterData;
		public TinyAnimationFrameData exitData;

		[NonSerialized]
		public Action onShowCallback;
	}
}
