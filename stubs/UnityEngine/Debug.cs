// Stand-in for UnityEngine.Debug (Unity engine): logs to the standard error stream and to
// Application's log callbacks; drawing calls do nothing (no renderer).
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception inner) : base(message, inner) { }
	}

	public static class Debug
	{
		/// <summary>Lowest level written to stderr (the launcher may raise it to keep its console quiet).</summary>
		public static LogType ConsoleLevel = LogType.Log;

		internal static void Write(LogType type, string message, string stack)
		{
			if (Rank(type) <= Rank(ConsoleLevel))
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.Error.WriteLine(prefix + message);
				if (type == LogType.Exception && !string.IsNullOrEmpty(stack)) Console.Error.WriteLine(stack);
			}
			Application.RaiseLog(message, stack ?? "", type);
		}

		static int Rank(LogType t)
		{
			switch (t)
			{
				case LogType.Exception: return 0;
				case LogType.Error: case LogType.Assert: return 1;
				case LogType.Warning: return 2;
				default: return 3;
			}
		}

		static string Str(object message) { return message == null ? "Null" : message.ToString(); }


		public static void Log(object message) { Write(LogType.Log, Str(message), null); }
		/// <summary>
		/// The context object is ignored here, as in every overload taking one, while Unity uses it
		/// to pick out that object in the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, Str(message), null); }
		public static void LogWarning(object message) { Write(LogType.Warning, Str(message), null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, Str(message), null); }
		public static void LogError(object message) { Write(LogType.Error, Str(message), null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, Str(message), null); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, Str(message), null); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }

		/// <summary>
		/// Does nothing here, while in the Unity Editor it pauses play mode.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}
}
