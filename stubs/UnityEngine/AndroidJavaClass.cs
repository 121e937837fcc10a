// Part of the stand-in for the Unity engine: AndroidJavaClass. The device's Java plugins are not here, so a call
// does nothing and answers the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaClass : IDisposable
	{
		private readonly string _className;

		public AndroidJavaClass(string className)
		{
			_className = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			return default(ReturnType);
		}

		// The engine releases the Java reference here; the stand-in never holds one.
		public void Dispose()
		{
		}
	}
}
