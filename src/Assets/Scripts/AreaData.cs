using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// The areas the player has visited; sent by the server with the player data, and synced back with the battle state.
	[Serializable]
	public class AreaData
	{
		public List<int> visitedAreaIds = new List<int>();

		[NonSerialized]
		HashSet<int> _visited;

		public void Init()
		{
			_visited = new HashSet<int>(visitedAreaIds);
		}

		public bool HasVisitedArea(int areaId)
		{
			return _visited.Contains(areaId);
		}

		// returns true on the first visit
		public bool VisitArea(int areaId)
		{
			if (!_visited.Add(areaId))
			{
				return false;
			}
			visitedAreaIds.Add(areaId);
			return true;
		}
	}
}
