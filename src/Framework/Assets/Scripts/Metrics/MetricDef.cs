/*
 * Describes one analytics event: its type, the name it is sent under, and a reusable,
 * non-serialized parameter dictionary.
 */
using System.Collections.Generic;

namespace CALNEVEL
{
	public class MetricDef
	{
		public MetricType type;
		public string name;

		[System.NonSerialized]
		public Dictionary<string, object> parameters;

		public MetricDef()
		{
			parameters = new Dictionary<string, object>();
		}

		public override string ToString()
		{
			return name;
		}
	}
}
