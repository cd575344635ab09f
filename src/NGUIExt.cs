using System;
using System.Collections.Generic;

/// <summary>
/// NGUI extensions for the scripting layer.
/// </summary>
public static class NGUIExt
{
    /// <summary>
    /// The NGUI types Lua scripts may create and query, by name; Initialize fills the table once.
    /// </summary>
    public static class NGUIForLua
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        public static bool initialized
        {
            get { return s_types.Count > 0; }
        }

        public static void Initialize()
        {
            if (s_types.Count > 0)
            {
                return;
            }
            Type[] types =
            {
                typeof(UILabel), typeof(UISprite), typeof(UITexture), typeof(UIButton), typeof(UIPanel),
                typeof(UIGrid), typeof(UIScrollView), typeof(UIInput), typeof(UIToggle), typeof(UIProgressBar),
                typeof(UISlider), typeof(UIEventListener), typeof(UIWidget), typeof(UIScene),
            };
            for (int i = 0; i < types.Length; i++)
            {
                s_types[types[i].Name] = types[i];
            }
        }

        /// <summary>
        /// The registered type of that name, or null.
        /// </summary>
        public static Type GetType(string name)
        {
            Type t;
            return name != null && s_types.TryGetValue(name, out t) ? t : null;
        }
    }
}
