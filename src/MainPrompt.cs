using System;
using System.Collections.Generic;

/// <summary>
/// The prompt marks of main-menu functions on the main screen (a new mail, ...): whether each
/// shows and its count. A change marks the function's badge type for the screens to redraw.
/// </summary>
public static class MainPrompt
{
    private static readonly Dictionary<TMenuType, int> s_prompts = new Dictionary<TMenuType, int>();

    public static void SetPrompt(TMenuType type, bool show, int count = 0)
    {
        if (show)
            s_prompts[type] = count;
        else
            s_prompts.Remove(type);
        if (type == TMenuType.Mail)
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Email);
    }

    public static bool HasPrompt(TMenuType type)
    {
        return s_prompts.ContainsKey(type);
    }

    public static int GetPromptCount(TMenuType type)
    {
        int count;
        return s_prompts.TryGetValue(type, out count) ? count : 0;
    }
}
