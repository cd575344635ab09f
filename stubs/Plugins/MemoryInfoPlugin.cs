// Stand-in for the device memory plugin (Common.MemoryInfoPlugin): free memory as .NET sees it.
using System;

namespace Common
{
	public static class MemoryInfoPlugin
	{
		/// <summary>Free memory in megabytes: memory available to the process less what is in use.</summary>
		public static double GetFreeMemoryMByte()
		{
			GCMemoryInfo info = GC.GetGCMemoryInfo();
			long free = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
			if (free < 0) free = 0;
			return free / (1024.0 * 1024.0);
		}
	}
}
