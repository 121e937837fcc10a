using UnityEngine;

namespace CALNEVEL
{
	// One cell of a map section's path finding grid.
	public class Node
	{
		public bool walkable;
		public Vector3 worldPosition;
		public int gridX;
		public int gridY;

		public Node(bool walkable, Vector3 worldPosition, int gridX, int gridY)
		{
			this.walkable = walkable;
			this.worldPosition = worldPosition;
			this.gridX = gridX;
			this.gridY = gridY;
		}
	}
}
