/*
 * Serializable value struct holding a transform, a curve, speed values, and the start, control and
 * end points of a Bézier path; assigning it copies every field.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public struct BezierPathData
	{
		public Transform transform;
		public AnimationCurve curve;
		public float speed;
		public Vector2 startPosition;
		public Vector2 controlPoint;
		public Vector2 endPosition;
		public float apexSpeedMod;
	}
}
