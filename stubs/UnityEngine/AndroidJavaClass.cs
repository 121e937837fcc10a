// Part of the stand-in for the Unity engine: AndroidJavaClass; there is no Java VM outside Android, so calls fail as in the engine.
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
			throw NoJavaVM(methodName);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			throw NoJavaVM(methodName);
		}

		// The engine releases the Java reference here; the stand-in never holds one.
		public void Dispose()
		{
		}

		private Exception NoJavaVM(string methodName)
		{
			return new PlatformNotSupportedException("AndroidJavaClass " + _className + "." + methodName + ": no Java VM on this platform.");
		}
	}
}
