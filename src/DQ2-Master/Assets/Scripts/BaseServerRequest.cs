using System;

namespace CALNEVEL
{
	[Serializable]
	public class BaseServerRequest
	{
		public string function;
		public int requestId;
		public string version;

		[NonSerialized]
		public string url;
		[NonSerialized]
		public Action<string> completeCallback;
		[NonSerialized]
		public Action<string> errorCallback;

		public bool IsProcessed { get; set; }
	}
}
