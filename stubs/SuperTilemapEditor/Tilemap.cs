// Stand-in for Super Tilemap Editor (CreativeSpore.SuperTilemapEditor): a tilemap is a grid of the tiles it
// holds, each tile with its grid cell, its uv and its parameters.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
	public enum eParameterType
	{
		Bool,
		Int
	}

	[Serializable]
	public class Parameter
	{
		public string name;
		public eParameterType paramType;
		public int value;

		public eParameterType GetParamType()
		{
			return paramType;
		}

		public bool GetAsBool()
		{
			return value != 0;
		}

		public int GetAsInt()
		{
			return value;
		}
	}

	[Serializable]
	public class ParameterContainer
	{
		public List<Parameter> ParameterList = new List<Parameter>();
	}

	[Serializable]
	public class Tile
	{
		public int gridX;
		public int gridY;
		public Rect uv;
		public ParameterContainer paramContainer = new ParameterContainer();
	}

	public static class BrushUtil
	{
		// The bottom-left corner of the cell that holds the position.
		public static Vector2 GetSnappedPosition(Vector2 position, Vector2 cellSize)
		{
			return new Vector2(Mathf.Floor(position.x / cellSize.x) * cellSize.x, Mathf.Floor(position.y / cellSize.y) * cellSize.y);
		}
	}

	public class Tilemap : MonoBehaviour
	{
		public Vector2 CellSize = Vector2.one;
		public Color TintColor = Color.white;
		public List<Tile> tiles = new List<Tile>();

		private Dictionary<long, Tile> _cells;

		private static long CellKey(int gridX, int gridY)
		{
			return ((long)gridX << 32) | (uint)gridY;
		}

		public Tile GetTile(Vector2 localPosition)
		{
			if (_cells == null)
			{
				_cells = new Dictionary<long, Tile>();
				foreach (Tile tile in tiles)
				{
					_cells[CellKey(tile.gridX, tile.gridY)] = tile;
				}
			}
			Tile found;
			_cells.TryGetValue(CellKey(Mathf.FloorToInt(localPosition.x / CellSize.x), Mathf.FloorToInt(localPosition.y / CellSize.y)), out found);
			return found;
		}

		// Local bounds of the cells that hold a tile.
		public Bounds MapBounds
		{
			get
			{
				if (tiles.Count == 0)
				{
					return new Bounds();
				}
				int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
				foreach (Tile tile in tiles)
				{
					minX = Math.Min(minX, tile.gridX);
					minY = Math.Min(minY, tile.gridY);
					maxX = Math.Max(maxX, tile.gridX);
					maxY = Math.Max(maxY, tile.gridY);
				}
				Bounds bounds = new Bounds();
				bounds.SetMinMax(new Vector3(minX * CellSize.x, minY * CellSize.y), new Vector3((maxX + 1) * CellSize.x, (maxY + 1) * CellSize.y));
				return bounds;
			}
		}

		// Frees the cell lookup built from the tiles; the next query builds it again.
		public void CleanupChunks()
		{
			_cells = null;
		}
	}

	public class TilemapGroup : MonoBehaviour
	{
		private List<Tilemap> _tilemaps;

		public List<Tilemap> Tilemaps
		{
			get
			{
				if (_tilemaps == null)
				{
					_tilemaps = new List<Tilemap>(GetComponentsInChildren<Tilemap>());
				}
				return _tilemaps;
			}
		}
	}
}
