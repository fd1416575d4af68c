// Stand-in for UnityEngine (engine core): Debug, writing to the console. Stand-in only: the Logged event.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		// Raised for every message (type, text); tests can count errors and exceptions with it.
		public static event Action<LogType, string> Logged;

		private static void Write(LogType type, string text)
		{
			string prefix = type == LogType.Log ? "" : "[" + type + "] ";
			Console.Out.WriteLine(prefix + text);
			Action<LogType, string> h = Logged;
			if (h != null) h(type, text);
		}

		private static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message) { Write(LogType.Log, Text(message)); }

		public static void LogError(object message) { Write(LogType.Error, Text(message)); }

		public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }

		public static void LogException(Exception exception, Object context)
		{
			string where = context is null ? "" : " (on " + SafeName(context) + ")";
			Write(LogType.Exception, exception + where);
		}

		private static string SafeName(Object o)
		{
			try
			{
				return o.name + " " + o.GetType().Name;
			}
			catch (Exception)
			{
				return o.GetType().Name;
			}
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
	}
}
