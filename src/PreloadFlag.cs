/*
 * Keeps process-wide static preload state that any code can read or set directly; Clear resets all
 * three flags to false and empties the preload file list.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreloadFlag
{
    public static void Clear()
    {
        m_loadTrimmedAnims = false;
        m_isInLuaPreLoading = false;
        m_isLoaded = false;
        m_preloadFileList.Clear();
    }
    public static bool m_loadTrimmedAnims = false;
    public static bool m_isInLuaPreLoading = false;
    public static bool m_isLoaded = false;
    public static List<string> m_preloadFileList = new List<string>();
}
