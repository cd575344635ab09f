// Plain stand-in for the voice chat plugin: there is no voice service here. Joining and leaving
// channels answer "not done", a recording answers failure; every call logs.
using System;
using UnityEngine;

public class VoicePlugin
{
	static readonly VoicePlugin s_interface = new VoicePlugin();

	/// <summary>The plugin.</summary>
	public static VoicePlugin Interface { get { return s_interface; } }

	static void Log(string what) { Debug.Log("VoicePlugin (stand-in): " + what); }

	public void JoinChatChannel(string roomId, Action<string, bool> callback)
	{
		Log("JoinChatChannel " + roomId);
		if (callback != null) callback(roomId, false);
	}

	public void LeaveChatChannel(string roomId, Action<string, bool> callback)
	{
		Log("LeaveChatChannel " + roomId);
		if (callback != null) callback(roomId, false);
	}

	public void StartSpeak_ChatChannel(string roomId) { Log("StartSpeak_ChatChannel " + roomId); }

	/// <summary>Ends a recording: callback(audio, text, seconds, success) answers failure.</summary>
	public void EndSpeak_ChatChannel(Action<string, string, int, bool> callback)
	{
		Log("EndSpeak_ChatChannel (nothing recorded)");
		if (callback != null) callback("", "", 0, false);
	}

	public void CancelSpeak() { Log("CancelSpeak"); }
}
