/// <summary>
/// Samples free memory in megabytes from a native plugin at a set interval and classifies it as
/// Low, Middle or High. It also keeps the previous level and the last reading for code such as
/// GCUtils. Tick accumulates elapsed time and takes a sample once the interval is reached. Setters
/// change the interval and the thresholds.
/// </summary>
public class MemoryUtils
{
	/// <summary>
	/// Order matters: GCUtils compares levels with &lt;=, and the integer value is cast to a LOD
	/// level.
	/// </summary>
	public enum MemoryLevel
	{
		Low,
		Middle,
		High
	}

	private static float m_fLastGetRAMTime = 0f;

	private static float m_fGetRAMInterval = 30f;

	/// <summary>
	/// A reading at or below this counts as Low; at or below the mid standard counts as Middle.
	/// </summary>
	private static float m_fLowRAMStandard = 30f;

	private static float m_fMidRAMStandard = 80f;

	private static float m_fHighRAMStandard = 150f;

	private static MemoryUtils.MemoryLevel m_eRAMLevel = MemoryUtils.MemoryLevel.High;

	private static MemoryUtils.MemoryLevel m_ePrevRAMLevel = MemoryUtils.MemoryLevel.High;

	private static float m_fLastRAMValue = 0f;

	public static void SetRAMInterval(float v)
	{
		MemoryUtils.m_fGetRAMInterval = v;
	}

	public static void SetLowRAMStandard(float f)
	{
		MemoryUtils.m_fLowRAMStandard = f;
	}

	public static void SetMidRAMStandard(float f)
	{
		MemoryUtils.m_fMidRAMStandard = f;
	}

	public static void SetHighRAMStandard(float f)
	{
		MemoryUtils.m_fHighRAMStandard = f;
	}

	public static MemoryUtils.MemoryLevel memoryLevel
	{
		get
		{
			return MemoryUtils.m_eRAMLevel;
		}
	}

	public static MemoryUtils.MemoryLevel lastMemoryLevel
	{
		get
		{
			return MemoryUtils.m_ePrevRAMLevel;
		}
	}

	public static float lastMemoryValue
	{
		get
		{
			return MemoryUtils.m_fLastRAMValue;
		}
	}

	/// <summary>
	/// With the defaults, 25 gives Low and cleans Unity's cache, 60 gives Middle, and 100 or 200
	/// both give High, since every reading above the mid standard ends as High.
	/// </summary>
	private static void RunGetMemory()
	{
		if (MemoryUtils.m_fGetRAMInterval <= MemoryUtils.m_fLastGetRAMTime)
		{
			MemoryUtils.m_fLastRAMValue = (float)Common.MemoryInfoPlugin.GetFreeMemoryMByte();
			MemoryUtils.m_fLastGetRAMTime = 0f;
			// The previous level updates on each sample, so it differs from the current one only
			// when the latest sample changed the level.
			MemoryUtils.m_ePrevRAMLevel = MemoryUtils.m_eRAMLevel;
			if (MemoryUtils.m_fLastRAMValue <= MemoryUtils.m_fLowRAMStandard)
			{
				MemoryUtils.m_eRAMLevel = MemoryUtils.MemoryLevel.Low;
				UnityEngine.Caching.CleanCache();
			}
			else if (MemoryUtils.m_fLastRAMValue <= MemoryUtils.m_fMidRAMStandard)
			{
				MemoryUtils.m_eRAMLevel = MemoryUtils.MemoryLevel.Middle;
			}
			else if (MemoryUtils.m_fLastRAMValue > MemoryUtils.m_fHighRAMStandard)
			{
				MemoryUtils.m_eRAMLevel = MemoryUtils.MemoryLevel.High;
			}
			else
			{
				MemoryUtils.m_eRAMLevel = MemoryUtils.MemoryLevel.High;
			}
		}
	}

	/// <summary>
	/// Copies the level to the player effect LOD only when the last sample changed it.
	/// </summary>
	private static void OnReflushMemory()
	{
		if (MemoryUtils.m_eRAMLevel != MemoryUtils.m_ePrevRAMLevel)
		{
			PelnoTra.ModelPathMan.playerEffectLODLevel = (UniScene.ModelLODLevel)MemoryUtils.m_eRAMLevel;
		}
	}

	public static void Tick(float delta)
	{
		// The timer resets only when a sample is taken.
		MemoryUtils.m_fLastGetRAMTime += delta;
		MemoryUtils.RunGetMemory();
	}
}
