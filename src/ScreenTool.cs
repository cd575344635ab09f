using UnityEngine;

/// <summary>
/// Screen size in pixels and the game's virtual UI size. The active rectangle is the part of
/// the screen where world objects count as visible (the whole screen).
/// </summary>
public static class ScreenTool
{
    public static int width
    {
        get { return Screen.width; }
    }

    public static int height
    {
        get { return Screen.height; }
    }

    /// <summary>
    /// The screen in NGUI virtual pixels (the UI root's height, width at the screen's aspect).
    /// </summary>
    public static Vector2 GameSize
    {
        get { return new Vector2(GameUtil.GetUIScreenWidth(), GameUtil.GetUIScreenHeight()); }
    }

    public static float activeMinWidth
    {
        get { return 0f; }
    }

    public static float activeMaxWidth
    {
        get { return Screen.width; }
    }

    public static float activeMinHeight
    {
        get { return 0f; }
    }

    public static float activeMaxHeight
    {
        get { return Screen.height; }
    }
}
