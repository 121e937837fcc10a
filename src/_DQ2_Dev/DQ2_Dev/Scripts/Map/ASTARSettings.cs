using System;
using UnityEngine;

namespace CALNEVEL
{
	// Path finding settings: the grid cell size, what blocks a cell, how often monsters re-path and on how many threads.
	[Serializable]
	public class ASTARSettings
	{
		public float nodeRadius = 0.25f;
		public float nodePadding;
		public LayerMask unwalkableMask;
		public float aiUpdateTime = 0.5f;
		public bool multiThreaded;
		public int coreCount = 2;

		public float nodeDiameter
		{
			get { return nodeRadius * 2f; }
		}
	}
}
