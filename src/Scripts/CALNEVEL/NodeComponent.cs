using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// A thing placed on a map node (a breakable, a switch, a sign, an event ...): it waits Inactive until its conditions
	// hold and its spawn delay has passed, is then spawned into the node's section and ticked while Active.
	[Serializable]
	public abstract class NodeComponent : INodeComponent
	{
		public enum State
		{
			Inactive = 0, Active, Dead
		}

		public int globalId;
		public Vector2 localPosition;
		public float radius = 1f;
		public float spawnDelay;
		public bool canSpawnDuringCredits;
		public List<Condition> activationConditions = new List<Condition>();
		public Spawnables onActivateSpawnables;

		[NonSerialized]
		public int mapNodeId;
		[NonSerialized]
		public State state;
		[NonSerialized]
		public MapSection visualMapSection;
		[NonSerialized]
		public bool spawnedIntoWorldAtSomePoint;
		[NonSerialized]
		public float inactiveTime;
		[NonSerialized]
		Vector3 _worldPos;

		public Vector3 WorldPos
		{
			get
			{
				if (visualMapSection != null)
				{
					_worldPos = GetWorldPosFromSection();
				}
				return _worldPos;
			}
		}

		public int AreaId
		{
			get { return Map.CurrentMap.GetMapNode(mapNodeId).areaId; }
		}

		public Vector3 GetWorldPosFromSection()
		{
			return visualMapSection.transform.TransformPoint(localPosition);
		}

		public bool NoSpawnDelay(float extraTime)
		{
			return inactiveTime + extraTime >= spawnDelay;
		}

		public bool GenericCanSpawn()
		{
			if (Game.state == GameState.CreditsRoll && !CanSpawnDuringCredits())
			{
				return false;
			}
			return ConditionManager.MeetsAllConditions(Game.player, activationConditions);
		}

		public virtual void Reset()
		{
			state = State.Inactive;
			inactiveTime = 0f;
		}

		public virtual bool CanSpawn()
		{
			return GenericCanSpawn();
		}

		public virtual bool CanSpawnDuringCredits()
		{
			return canSpawnDuringCredits;
		}

		public abstract GameObject Spawn();

		// once the camera has moved past it, an active component is done
		public virtual void Tick(float dt)
		{
			if (WorldPos.y + radius < CameraController.worldBounds.min.y)
			{
				state = State.Dead;
			}
		}
	}
}
