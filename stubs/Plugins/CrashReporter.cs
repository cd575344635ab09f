// Plain stand-in for the crash reporting bridges (CrashReporter, TestinCrashHelper): reports are
// logged only.
using UnityEngine;

public static class CrashReporter
{
	public static void Report(LogType type, string message) { Debug.Log("CrashReporter (stand-in): " + type + ": " + message); }

	/// <summary>Starts the reporter (reading its environment in the background on a device).</summary>
	public static void AsyncCrash() { Debug.Log("CrashReporter (stand-in): started"); }
}

public static class TestinCrashHelper
{
	public static void SetUserInfo(string userInfo) { Debug.Log("TestinCrashHelper (stand-in): user " + userInfo); }
}
