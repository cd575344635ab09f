// Plain stand-in for the AMap (map and location) plugin: there is no map here. The map "opens"
// at once; the GPS is on unless the setting `gps` is off, the location is (0, 0); marker calls
// log only.
using System;
using UnityEngine;

public class AMapPlugin
{
	static readonly AMapPlugin s_interface = new AMapPlugin();

	/// <summary>The plugin.</summary>
	public static AMapPlugin Interface { get { return s_interface; } }

	public event Action<string> MarkerClickEvent;
	public event Action<float> ScaleChangeEvent;

	Action mCloseMap;
	float mScale = 1f;
	int mMarkers = 0;

	static void Log(string what) { Debug.Log("AMapPlugin (stand-in): " + what); }

	public void Init() { Log("Init"); }

	/// <summary>Whether the GPS is on: the setting `gps` (on unless "off").</summary>
	public bool GPSIsOpen() { return EngineLoop.Setting("gps", "on") != "off"; }

	public void OpenGPSSetting() { Log("OpenGPSSetting"); }

	/// <summary>The location (latitude, longitude): unknown, so (0, 0).</summary>
	public Vector2 GetSelfLocation() { return Vector2.zero; }

	public float GetScale() { return mScale; }

	/// <summary>Opens the map; onOpen is called once it is open.</summary>
	public void OpenMap(Action onOpen)
	{
		Log("OpenMap");
		if (onOpen != null) onOpen();
	}

	public void SetCloseMapCB(Action onClose) { mCloseMap = onClose; }

	public void CloseMap()
	{
		Log("CloseMap");
		Action cb = mCloseMap;
		if (cb != null) cb();
	}

	public void CreateMarker(object id, string name, bool isSelf, bool isFriend, bool isMale, object level, object distance, Vector2 location, Texture head = null)
	{
		++mMarkers;
		Log("CreateMarker " + id + " " + name + " at " + location);
	}

	public void UpdateMarker(object id, string name, bool isFriend, object level, object distance, Vector2 location)
	{
		Log("UpdateMarker " + id + " " + name + " at " + location);
	}

	public void RemoveMarker(object id)
	{
		if (mMarkers > 0) --mMarkers;
		Log("RemoveMarker " + id);
	}

	public void ClearAll()
	{
		mMarkers = 0;
		Log("ClearAll");
	}

	/// <summary>What a tap on a marker would report.</summary>
	public void ClickMarker(string name)
	{
		Action<string> cb = MarkerClickEvent;
		if (cb != null) cb(name);
	}

	/// <summary>What a zoom of the map would report.</summary>
	public void SetScale(float scale)
	{
		mScale = scale;
		Action<float> cb = ScaleChangeEvent;
		if (cb != null) cb(scale);
	}
}
