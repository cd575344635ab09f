/// <summary>
/// Layer class of a screen, returned by UIScene.sceneType. UIManager keeps Maximize screens in
/// its full-screen list (only the top one shown) and places Popup and Top screens above the others.
/// The screens name the same classes in several spellings; those are aliases of one value.
/// </summary>
public enum UISceneType
{
    Normal = 0,
    Normal_Scene_Type = Normal,
    NORMAL_RES_UI_SCENE = Normal,
    CommonScene = Normal,
    Panel = Normal,
    USC_Window = Normal,
    Fixed = Normal,
    Sigleton = Normal,
    LowLevelWindowPanel = Normal,

    Secondary = 1,
    SecondaryUI = Secondary,

    Popup = 2,
    PopUp = Popup,
    POPUP = Popup,
    POP_PANEL = Popup,
    Type_PopupWindow = Popup,
    ModalDialog = Popup,
    UI_SCENE_MESSAGE = Popup,
    MAP_TIPS = Popup,

    Top = 3,
    TOP = Top,
    Cover_Scene = Top,

    Maximize = 4,
    maximize = Maximize,
    ET_MAXIMIZE = Maximize,
    TYPE_MAXIMIZE = Maximize,
    FullScene = Maximize,
    ExclusiveScene = Maximize,
}
