using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// the shadow a GenEffect casts: sprites[i] is shown while the sprite is lower than distances[i]
	[Serializable]
	public class GenEffectShadowData
	{
		public List<Sprite> sprites = new List<Sprite>();
		public List<float> distances = new List<float>();
		public Vector2 offset;
		public float sortOrderOffset;
	}
}
