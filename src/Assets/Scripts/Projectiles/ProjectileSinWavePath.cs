using System;
using UnityEngine;

namespace CALNEVEL
{
	// A projectile that weaves along axis around its straight line: magnitude is the width, frequency how fast it weaves.
	[Serializable]
	public class ProjectileSinWavePath
	{
		public Vector3 axis = Vector3.right;
		public float frequency = 1f;
		public float magnitude = 1f;
	}
}
