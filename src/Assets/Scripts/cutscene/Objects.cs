using UnityEngine;

namespace CALNEVEL
{
	public static class Objects
	{
		// a copy through JsonUtility, of the object's own (possibly derived) type
		public static T DeepCopyViaJson<T>(T source) where T : class
		{
			return (T)JsonUtility.FromJson(JsonUtility.ToJson(source), source.GetType());
		}
	}
}
