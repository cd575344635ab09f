/*
 * Throttles two cleanups driven by Tick: unloading unused assets and forcing a garbage collection.
 * Each has its own elapsed timer, reset when it fires, and both depend on the level held by
 * MemoryUtils, which stays High until MemoryUtils.Tick takes a sample.
 */
using System;
using UnityEngine;

public class GCUtils
{
	private static float m_fUnloadMininumInterval = 60f;

	private static float m_fUnloadCurrentInterval = 0f;

	private static float m_fGCMiniInterval = 60f;

	private static float m_fGCCurrInterval = 0f;

	private static bool m_bPrintCurrMemory = false;

	public static void SetUnloadMininumInterval(float f)
	{
		GCUtils.m_fUnloadMininumInterval = f;
	}

	public static void SetGCMiniInterval(float f)
	{
		GCUtils.m_fGCMiniInterval = f;
	}

	public static void SetIsPrintMemory(bool b)
	{
		GCUtils.m_bPrintCurrMemory = b;
	}

	public static void RunGC()
	{
		// Strict comparison: with the default of 60, a collection needs more than 60 accumulated
		// units since the last one.
		if (GCUtils.m_fGCMiniInterval < GCUtils.m_fGCCurrInterval)
		{
			GCUtils.m_fGCCurrInterval = 0f;
			if (GCUtils.m_bPrintCurrMemory)
			{
				Singleton<ChatManager>.Instance.SystemMsg("Curr free memory:" + MemoryUtils.lastMemoryValue.ToString());
			}
			GC.Collect();
		}
	}

	public static void RunUnloadAssets()
	{
		// Unloads only at Low or Middle level (enum order Low < Middle < High) and once at least
		// the interval has passed.
		if (GCUtils.m_fUnloadMininumInterval <= GCUtils.m_fUnloadCurrentInterval && MemoryUtils.memoryLevel <= MemoryUtils.MemoryLevel.Middle)
		{
			GCUtils.m_fUnloadCurrentInterval = 0f;
			Resources.UnloadUnusedAssets();
			Common.ULogFile.sharedInstance.LogErrorEx<float>("RunningLog", "GC-Curr free memory:{0}", MemoryUtils.lastMemoryValue);
		}
	}

	public static void Tick(float delta)
	{
		// Both timers grow on every tick even when nothing fires, so after a long wait a cleanup
		// runs on the first eligible tick.
		GCUtils.m_fGCCurrInterval += delta;
		GCUtils.m_fUnloadCurrentInterval += delta;
		GCUtils.RunUnloadAssets();
		if (MemoryUtils.memoryLevel == MemoryUtils.MemoryLevel.Low)
		{
			GCUtils.RunGC();
		}
	}
}
