/// <summary>
/// The UI sounds the screens name instead of giving the UiSoundCfg type number: each value is a
/// CfgUiSoundCfg id (5 closing or going back, 13 a normal click, 14 a refused action, 31 a
/// success or reward), played like play(int).
/// </summary>
public static partial class EventSound
{
    /// <summary>UI sounds of the task screens.</summary>
    public enum Type
    {
        UI_Close = 5,
        Task_Award = 31,
        Task_Star = 31,
    }

    /// <summary>UI sounds of the pet screens.</summary>
    public enum eSound
    {
        Normal_UI_Button = 13,
        messagebox_button = 14,
    }

    /// <summary>UI sounds of the marriage screens.</summary>
    public enum SoundEvents
    {
        Click_Effect = 13,
        Btn_Can_Not_Click = 14,
    }

    /// <summary>Plays the UiSoundCfg sound of this type (see play(int)).</summary>
    public static void play(uint type)
    {
        play((int)type);
    }

    public static void play(eSound sound)
    {
        play((int)sound);
    }

    public static void play(SoundEvents sound)
    {
        play((int)sound);
    }
}
