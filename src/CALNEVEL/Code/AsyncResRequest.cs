using System;
using UnityEngine;

namespace CALNEVEL
{
	// a resource being loaded in the background (Game.LoadResAsync)
	public class AsyncResRequest
	{
		public ResourceRequest value;
		public float startTime;
		public Action<UnityEngine.Object> onLoaded;
	}
}
