using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	// The adventure map: its areas and all their nodes, looked up by id.
	[CreateAssetMenu(fileName = "MapNodesDef", menuName = "DQ2/Defs/MapNodesDef")]
	public class MapNodesDef : TinyData
	{
		public int startingAreaId;
		public List<MapAreaDef> areas = new List<MapAreaDef>();
		public List<MapNodeDef> nodes = new List<MapNodeDef>();

		Dictionary<int, MapNodeDef> _nodes;
		Dictionary<int, MapAreaDef> _areas;
		Dictionary<int, NodeComponent> _components;

		void FillLookups()
		{
			_nodes = new Dictionary<int, MapNodeDef>();
			_areas = new Dictionary<int, MapAreaDef>();
			_components = new Dictionary<int, NodeComponent>();
			for (int i = 0; i < areas.Count; i++)
			{
				if (areas[i] != null && !_areas.ContainsKey(areas[i].id))
				{
					_areas.Add(areas[i].id, areas[i]);
				}
			}
			for (int i = 0; i < nodes.Count; i++)
			{
				MapNodeDef node = nodes[i];
				if (_nodes.ContainsKey(node.id))
				{
					continue;
				}
				_nodes.Add(node.id, node);
				List<NodeComponent> cmps = node.Components;
				for (int c = 0; c < cmps.Count; c++)
				{
					if (!_components.ContainsKey(cmps[c].globalId))
					{
						_components.Add(cmps[c].globalId, cmps[c]);
					}
				}
			}
		}

		public MapNodeDef GetMapNode(int nodeId)
		{
			if (_nodes == null)
			{
				FillLookups();
			}
			MapNodeDef node;
			_nodes.TryGetValue(nodeId, out node);
			return node;
		}

		public MapAreaDef GetMapArea(int areaId)
		{
			if (_areas == null)
			{
				FillLookups();
			}
			MapAreaDef area;
			_areas.TryGetValue(areaId, out area);
			return area;
		}

		public NodeComponent GetNodeComponent(int globalId)
		{
			if (_components == null)
			{
				FillLookups();
			}
			NodeComponent cmp;
			_components.TryGetValue(globalId, out cmp);
			return cmp;
		}

		public MapNodeDef GetFirstNodeOfArea(MapAreaDef area)
		{
			return area != null ? GetMapNode(area.startingNodeId) : null;
		}

		// the node the link leaving by the given path leads to (the first link when none leaves by that path)
		public MapNodeDef GetNextNode(MapNodeDef node, MapPathType fromPath, out NodeLink link)
		{
			link = null;
			for (int i = 0; i < node.nextLinks.Count; i++)
			{
				if (node.nextLinks[i].pathType == fromPath)
				{
					link = node.nextLinks[i];
					break;
				}
			}
			if (link == null && node.nextLinks.Count > 0)
			{
				link = node.nextLinks[0];
			}
			return link != null ? GetMapNode(link.toNodeId) : null;
		}
	}
}
