/*
 * Moves a transform along a Bézier path sampled into waypoints. SetFollowBezier builds the curve
 * from the data's start, control and end points, samples waypoints and per-waypoint speed factors,
 * and turns following on. FollowBezierPath is then called each frame to step the data's transform
 * toward the current waypoint, advancing when it arrives. Once the waypoints run out, it resets
 * and invokes onBezierPathFinished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class BezierPathFollow
	{
		[NonSerialized]
		public bool followingBezierPath = false;
		[NonSerialized]
		public bool followsBezierPath = false;
		[NonSerialized]
		public BezierPathData bezierPathData;
		[NonSerialized]
		public float curPathSpeedModifier;
		[NonSerialized]
		public int curWaypointIndex = 0;
		[NonSerialized]
		public Vector2 curWayPoint;
		[NonSerialized]
		public Vector2 currentDirection;

		[NonSerialized]
		public List<Vector2> pathWayPoints = new List<Vector2>();
		[NonSerialized]
		public List<float> pathSpeedModifiers = new List<float>();
		[NonSerialized]
		public Bezier2 pathBezier;

		[NonSerialized]
		public Action onBezierPathFinished;

		public void Reset()
		{
			curWaypointIndex = 0;
			followingBezierPath = false;
			followsBezierPath = false;
		}

		public void SetFollowBezier(BezierPathData data)
		{
			//make bezier and grab waypoints
			bezierPathData = data;

			Vector3 p0 = (Vector3)data.startPosition;
			Vector3 p1 = (Vector3)data.endPosition;
			Vector3 p2 = (Vector3)data.controlPoint;

			// The control point is passed as the middle argument, between start and end.
			pathBezier = new Bezier2(p0,p2,p1);

			Bezier2.GetPointsFromCurve(pathBezier, ref pathWayPoints);
			
			// Speed factors come from the data's curve when one is set, otherwise from 1 and
			// apexSpeedMod; both calls pass 10.
			if (data.curve != null)
			{
				Bezier2.GetPathSpeedModifiers(pathSpeedModifiers, 10, data.curve);
			}
			else
			{
				Bezier2.GetPathSpeedModifiers(pathSpeedModifiers, 10, 1f, data.apexSpeedMod);
			}
			curWaypointIndex = 0;
			// Requires at least one sampled waypoint.
			curWayPoint = pathWayPoints[0];
			followingBezierPath = true;
			followsBezierPath = true;
			
		}

		public void FollowBezierPath(float dt)
		{
			if (!followingBezierPath)
				return;

			if (curWaypointIndex < pathWayPoints.Count)
			{
				// Arrival means within 0.001 units. Only then does the index advance, picking the
				// next waypoint (clamped to the last), a new direction, and that waypoint's speed
				// factor, or 1 when the factor and waypoint counts differ.
				if (Vector2.Distance((Vector2)bezierPathData.transform.position, curWayPoint) < 0.001f)
				{
					curWaypointIndex++;
					curWayPoint = pathWayPoints[Mathf.Clamp(curWaypointIndex, 0, pathWayPoints.Count - 1)];
					currentDirection = (curWayPoint - (Vector2)bezierPathData.transform.position).normalized;

					if (pathSpeedModifiers.Count == pathWayPoints.Count)
						curPathSpeedModifier = pathSpeedModifiers[Mathf.Clamp(curWaypointIndex, 0, pathSpeedModifiers.Count - 1)];
					else
					{
						curPathSpeedModifier = 1f;
					}
						
				}

				// MoveTowards never overshoots, so a step longer than the remaining distance lands
				// exactly on the waypoint and registers as arrival on the next call.
				bezierPathData.transform.position = Vector3.MoveTowards(bezierPathData.transform.position, curWayPoint, dt * bezierPathData.speed * curPathSpeedModifier);

			}
			else
			{
				// Finishing happens on the call after the index moves past the last waypoint.
				Reset();
				followingBezierPath = false;

				if (onBezierPathFinished != null)
					onBezierPathFinished();
			}
		}

	}
}
