using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The path finding grids of the sections in the world (the current and the next one) seen as one grid.
	public static class MasterGrid
	{
		static List<Node[,]> _grids = new List<Node[,]>();
		static float _diameter = 0.5f;

		public static float AStarNodeRadius
		{
			get { return Game.Def.astarSettings.nodeRadius; }
		}

		public static void MasterGridUpdate(MapSection currentSection, MapSection nextSection)
		{
			_diameter = Game.Def.astarSettings.nodeDiameter;
			List<Node[,]> grids = new List<Node[,]>();
			AddSectionGrid(currentSection, grids);
			AddSectionGrid(nextSection, grids);
			_grids = grids;
		}

		static void AddSectionGrid(MapSection section, List<Node[,]> grids)
		{
			if (section == null)
			{
				return;
			}
			if (section.grid == null)
			{
				section.BuildPathFindingGrid();
			}
			if (section.grid.Length > 0)
			{
				grids.Add(section.grid);
			}
		}

		// the cell holding the point; with clamp, the nearest cell of the nearest grid when no grid holds it
		public static Node NodeFromWorldPoint(Vector3 worldPos, bool clamp = true)
		{
			List<Node[,]> grids = _grids;
			Node best = null;
			float bestDist = float.MaxValue;
			for (int i = 0; i < grids.Count; i++)
			{
				Node[,] grid = grids[i];
				Vector3 origin = grid[0, 0].worldPosition - new Vector3(_diameter * 0.5f, _diameter * 0.5f);
				int x = Mathf.FloorToInt((worldPos.x - origin.x) / _diameter);
				int y = Mathf.FloorToInt((worldPos.y - origin.y) / _diameter);
				int sizeX = grid.GetLength(0);
				int sizeY = grid.GetLength(1);
				if (x >= 0 && x < sizeX && y >= 0 && y < sizeY)
				{
					return grid[x, y];
				}
				if (clamp)
				{
					Node n = grid[Mathf.Clamp(x, 0, sizeX - 1), Mathf.Clamp(y, 0, sizeY - 1)];
					float dist = Vector2.Distance(n.worldPosition, worldPos);
					if (dist < bestDist)
					{
						bestDist = dist;
						best = n;
					}
				}
			}
			return best;
		}

		public static void NodesFromWorldPoint(Vector3 worldPosCenter, Vector2 boxSize, List<Node> touchingNodes)
		{
			int countX = Mathf.Max(1, Mathf.CeilToInt(boxSize.x / _diameter));
			int countY = Mathf.Max(1, Mathf.CeilToInt(boxSize.y / _diameter));
			Vector3 corner = worldPosCenter - new Vector3(boxSize.x * 0.5f, boxSize.y * 0.5f);
			for (int i = 0; i < countX; i++)
			{
				for (int j = 0; j < countY; j++)
				{
					Node n = NodeFromWorldPoint(corner + new Vector3((i + 0.5f) * boxSize.x / countX, (j + 0.5f) * boxSize.y / countY), false);
					if (n != null && !touchingNodes.Contains(n))
					{
						touchingNodes.Add(n);
					}
				}
			}
		}

		// the positions of the cells of a blockSize x blockSize block around the point that pass the check
		public static List<Vector3> NodePositionsInBlock(Vector2 worldPos, int blockSize, Func<Node, bool> check)
		{
			List<Node> nodes = new List<Node>();
			NodesFromWorldPoint(worldPos, new Vector2(blockSize * _diameter, blockSize * _diameter), nodes);
			List<Vector3> positions = new List<Vector3>();
			for (int i = 0; i < nodes.Count; i++)
			{
				if (check(nodes[i]))
				{
					positions.Add(nodes[i].worldPosition);
				}
			}
			return positions;
		}

		public static List<Node> GetNeighbours(Node node)
		{
			List<Node> neighbours = new List<Node>(8);
			for (int x = -1; x <= 1; x++)
			{
				for (int y = -1; y <= 1; y++)
				{
					if (x == 0 && y == 0)
					{
						continue;
					}
					Node n = NodeFromWorldPoint(node.worldPosition + new Vector3(x * _diameter, y * _diameter), false);
					if (n != null && n != node)
					{
						neighbours.Add(n);
					}
				}
			}
			return neighbours;
		}
	}
}
