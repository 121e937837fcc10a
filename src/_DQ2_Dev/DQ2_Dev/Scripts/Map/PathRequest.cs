using System;
using UnityEngine;

namespace CALNEVEL
{
	// A path asked for on a worker thread; the result is handed to the callback on the main thread.
	public class PathRequest
	{
		public Vector3 start;
		public Vector3 end;
		public GameObject requester;
		public Action<Vector3[], bool> callback;

		public volatile bool done;
		public Vector3[] path;
		public bool success;

		public PathRequest(Vector3 start, Vector3 end, GameObject requester, Action<Vector3[], bool> callback)
		{
			this.start = start;
			this.end = end;
			this.requester = requester;
			this.callback = callback;
		}
	}
}
