// Part of the stand-in for the Unity engine: Debug, logging to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public class Debug
	{
		public static void Log(object message)
		{
			Write(LogType.Log, message, null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message, null);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message, null);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message, null);
		}

		internal static void LogException(Exception exception)
		{
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		private static void Write(LogType type, object message, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
			{
				Console.WriteLine(text);
			}
			else
			{
				Console.Error.WriteLine(type + ": " + text + (stackTrace != null ? Environment.NewLine + stackTrace : ""));
			}
			Application.OnLog(text, stackTrace ?? "", type);
		}
	}
}
