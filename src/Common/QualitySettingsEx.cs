/*
 * Only writes the requested quality name to the running log.
 */
using UnityEngine;

namespace Common
{
	public static class QualitySettingsEx
	{
		public static void SetQualitySettings(string qualityname)
		{
			ULogFile.sharedInstance.LogEx("RunningLog", string.Format("OLD SetQualitySettings Set.[{0}]", qualityname));
		}
	}
}
