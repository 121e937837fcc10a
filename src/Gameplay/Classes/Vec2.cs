using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class Vec2
	{
		public float x;
		public float y;

		public Vector2 ToVector2()
		{
			return new Vector2(x, y);
		}
	}
}
