// Part of the stand-in for the Unity engine: ScriptableObject, the base of data assets.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T so = (T)Activator.CreateInstance(typeof(T), true);
			so.OnCreated();
			return so;
		}

		// Awake and OnEnable run when the asset is created or loaded, as in the engine.
		internal void OnCreated()
		{
			foreach (string message in new string[] { "Awake", "OnEnable" })
			{
				System.Reflection.MethodInfo m = EngineLoop.FindMethod(GetType(), message);
				if (m != null && m.GetParameters().Length == 0)
				{
					EngineLoop.Invoke(m, this, null);
				}
			}
		}
	}
}
