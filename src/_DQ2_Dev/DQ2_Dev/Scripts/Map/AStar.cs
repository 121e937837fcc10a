using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace CALNEVEL
{
	// A* over the master grid. A request is solved at once, or on a worker thread with the answer given back on the
	// main thread.
	public static class AStar
	{
		public static int currentThreadCount;

		public static void RequestPath(PathRequest request)
		{
			Interlocked.Increment(ref currentThreadCount);
			ThreadPool.QueueUserWorkItem(state =>
			{
				try
				{
					request.success = FindPath(request.start, request.end, out request.path);
				}
				finally
				{
					Interlocked.Decrement(ref currentThreadCount);
					request.done = true;
				}
			});
			Game.StartCR(AnswerWhenDoneCR(request));
		}

		public static void RequestPath(Vector3 start, Vector3 end, GameObject requester, Action<Vector3[], bool> callback)
		{
			Vector3[] path;
			bool success = FindPath(start, end, out path);
			callback(path, success);
		}

		static IEnumerator AnswerWhenDoneCR(PathRequest request)
		{
			while (!request.done)
			{
				yield return null;
			}
			if (request.requester != null && request.requester.activeInHierarchy)
			{
				request.callback(request.path, request.success);
			}
		}

		static bool FindPath(Vector3 start, Vector3 end, out Vector3[] path)
		{
			path = new Vector3[0];
			Node startNode = MasterGrid.NodeFromWorldPoint(start);
			Node targetNode = MasterGrid.NodeFromWorldPoint(end);
			if (startNode == null || targetNode == null || !targetNode.walkable)
			{
				return false;
			}

			List<Node> open = new List<Node> { startNode };
			HashSet<Node> closed = new HashSet<Node>();
			Dictionary<Node, float> gCost = new Dictionary<Node, float> { { startNode, 0f } };
			Dictionary<Node, Node> cameFrom = new Dictionary<Node, Node>();
			while (open.Count > 0)
			{
				int bestIndex = 0;
				float bestF = float.MaxValue;
				for (int i = 0; i < open.Count; i++)
				{
					float f = gCost[open[i]] + Vector2.Distance(open[i].worldPosition, targetNode.worldPosition);
					if (f < bestF)
					{
						bestF = f;
						bestIndex = i;
					}
				}
				Node current = open[bestIndex];
				open.RemoveAt(bestIndex);
				if (current == targetNode)
				{
					path = Retrace(startNode, targetNode, cameFrom);
					return true;
				}
				closed.Add(current);

				List<Node> neighbours = MasterGrid.GetNeighbours(current);
				for (int i = 0; i < neighbours.Count; i++)
				{
					Node n = neighbours[i];
					if (!n.walkable || closed.Contains(n))
					{
						continue;
					}
					float cost = gCost[current] + Vector2.Distance(current.worldPosition, n.worldPosition);
					float known;
					bool seen = gCost.TryGetValue(n, out known);
					if (!seen || cost < known)
					{
						gCost[n] = cost;
						cameFrom[n] = current;
						if (!seen)
						{
							open.Add(n);
						}
					}
				}
			}
			return false;
		}

		// the path's nodes from start to target, keeping only the points where the direction changes
		static Vector3[] Retrace(Node startNode, Node targetNode, Dictionary<Node, Node> cameFrom)
		{
			List<Node> nodes = new List<Node>();
			Node n = targetNode;
			while (n != startNode)
			{
				nodes.Add(n);
				n = cameFrom[n];
			}
			nodes.Reverse();

			List<Vector3> waypoints = new List<Vector3>();
			Vector2 oldDirection = Vector2.zero;
			Vector3 previous = startNode.worldPosition;
			for (int i = 0; i < nodes.Count; i++)
			{
				Vector2 direction = (Vector2)(nodes[i].worldPosition - previous);
				if (direction != oldDirection && i > 0)
				{
					waypoints.Add(previous);
				}
				oldDirection = direction;
				previous = nodes[i].worldPosition;
			}
			if (nodes.Count > 0)
			{
				waypoints.Add(nodes[nodes.Count - 1].worldPosition);
			}
			return waypoints.ToArray();
		}
	}
}
