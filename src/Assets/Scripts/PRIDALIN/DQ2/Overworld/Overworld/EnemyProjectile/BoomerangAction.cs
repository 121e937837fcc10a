using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// Moves an enemy projectile like a boomerang: out along a curve away from its thrower, then back to the thrower.
	public class BoomerangAction
	{
		const int PATH_POINT_COUNT = 10;

		Transform _source;
		Transform _projectile;
		float _speed;
		ProjectileBoomerangPath _data;
		Action _onFinished;

		List<Vector2> _wayPoints = new List<Vector2>();
		List<float> _speedModifiers = new List<float>();
		int _wayPointIndex;
		bool _comingBack;

		public void Init(Transform source, Transform projectile, float speed, ProjectileBoomerangPath data, Action onFinished)
		{
			_source = source;
			_projectile = projectile;
			_speed = speed;
			_data = data;
			_onFinished = onFinished;
			_comingBack = false;

			// Monsters throw down the screen, towards the player.
			Vector3 start = projectile.position;
			Vector3 end = new Vector3(start.x, start.y - data.baseDistance);
			Vector3 control = new Vector3(end.x + data.controlPointOffset.x, end.y);
			SetPath(new Bezier2(start, control, end), 1f, data.apexSpeedMod);
		}

		void SetPath(Bezier2 curve, float startSpeed, float endSpeed)
		{
			Bezier2.GetPointsFromCurve(curve, ref _wayPoints, PATH_POINT_COUNT);
			Bezier2.GetPathSpeedModifiers(_speedModifiers, PATH_POINT_COUNT, startSpeed, endSpeed);
			_wayPointIndex = 0;
		}

		public void SetPositionFromWaypoints(float dt)
		{
			if (_wayPointIndex >= _wayPoints.Count)
			{
				return;
			}

			Vector2 wayPoint = _wayPoints[_wayPointIndex];
			float speedModifier = _wayPointIndex < _speedModifiers.Count ? _speedModifiers[_wayPointIndex] : 1f;
			_projectile.position = Vector2.MoveTowards(_projectile.position, wayPoint, dt * _speed * speedModifier);

			if (Vector2.Distance(_projectile.position, wayPoint) > 0.001f)
			{
				return;
			}

			_wayPointIndex++;
			if (_wayPointIndex < _wayPoints.Count)
			{
				return;
			}

			if (!_comingBack && _source != null)
			{
				_comingBack = true;
				Vector3 start = _projectile.position;
				Vector3 control = new Vector3(start.x - _data.controlPointOffset.x, start.y);
				SetPath(new Bezier2(start, control, _source.position), _data.apexSpeedMod, 1f);
			}
			else if (_onFinished != null)
			{
				_onFinished();
			}
		}
	}
}
