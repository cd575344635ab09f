/*
 * Holds one static delegate per hook, each with its own delegate type for its signature.
 * InitMethod assigns all of them in one call. Callers read the fields directly and have to check
 * them for null, because a field stays null until InitMethod runs and again afterwards if null was
 * passed for it.
 */
using System;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Hooks through which the UI framework (UIManager, UIScene, UIMask, message boxes) calls back
/// into the game: sounds, help panel, prefab loading, open and close notifications, the mask,
/// log upload, texture unloading and the panel exclusion table. ExMethodForUI.Initialize fills
/// them at start; until then the framework falls back to plain behaviour.
/// </summary>
public static class ExMethodRegForUI
{
    public delegate void dlgtEventSoundPlay(int type);
    public delegate void dlgtEventSoundPlay2(string soundName);
    public delegate void dlgtOpenHelpPanel(string panel);
    /// <summary>
    /// sync defaults to true and callback to null, so a caller may pass only the path and the pool.
    /// </summary>
    public delegate void dlgtLoadUIPrefab(string path, SpawnPool pool, bool sync = true, Action<Transform, string, object[]> callback = null, params object[] arr);
    public delegate void dlgtOnOpenScene(UIScene scene, bool isMonopolize);
    public delegate void dlgtEmitClosePanel(string panel);
    public delegate void dlgtUIMaskShow(bool show, UIScene scene);
    /// <summary>
    /// The same shape as a Unity log callback: message, stack trace and log type.
    /// </summary>
    public delegate void dlgtLogUploaderLogHandler(string condition, string stackTrace, LogType type);
    public delegate void dlgtUnloadTexture(Texture tex);
    public delegate void dlgtCloseMessageBox();
    /// <summary>
    /// Turns a panel type name into a number; IsPanelExclusionary takes two such numbers, the panel
    /// being opened and one already open, and answers whether they exclude each other.
    /// </summary>
    public delegate int dlgtGetPanelTypeID(string type);
    public delegate bool dlgtIsPanelExclusionary(int open, int exist);
    public delegate string dlgtGetBlockedGuidePanelName();
    public delegate void dlgEventShowHelpBtn(string panelName, GameObject obj);

    public static dlgtEventSoundPlay EventSoundPlay;
    public static dlgtEventSoundPlay2 EventSoundPlay2;
    public static dlgtOpenHelpPanel OpenHelpPanel;
    public static dlgtLoadUIPrefab LoadUIPrefab;
    public static dlgtOnOpenScene OnOpenScene;
    public static dlgtEmitClosePanel EmitClosePanel;
    public static dlgtUIMaskShow UIMaskShow;
    public static dlgtLogUploaderLogHandler LogUploaderLogHandler;
    public static dlgtUnloadTexture UnloadTexture;
    public static dlgtCloseMessageBox CloseMessageBox;
    public static dlgtGetPanelTypeID GetPanelTypeID;
    public static dlgtIsPanelExclusionary IsPanelExclusionary;
    public static dlgtGetBlockedGuidePanelName GetBlockedGuidePanelName;
    public static dlgEventShowHelpBtn EventShowHelpBtn;

    /// <summary>
    /// Each argument overwrites its field without a check, so a later call replaces all fourteen
    /// hooks at once.
    /// </summary>
    public static void InitMethod(dlgtEventSoundPlay eventSoundPlay, dlgtEventSoundPlay2 eventSoundPlay2, dlgtOpenHelpPanel openHelpPanel, dlgtLoadUIPrefab loadUIPrefab, dlgtOnOpenScene onOpenScene, dlgtEmitClosePanel emitClosePanel, dlgtUIMaskShow uiMaskShow, dlgtLogUploaderLogHandler logHandler, dlgtUnloadTexture unloadTexture, dlgtCloseMessageBox closeMessageBox, dlgtGetPanelTypeID getPanelTypeID, dlgtIsPanelExclusionary isPanelExclusionary, dlgtGetBlockedGuidePanelName getBlockedGuidePanelName, dlgEventShowHelpBtn eventShowHelpBtn)
    {
        EventSoundPlay = eventSoundPlay;
        EventSoundPlay2 = eventSoundPlay2;
        OpenHelpPanel = openHelpPanel;
        LoadUIPrefab = loadUIPrefab;
        OnOpenScene = onOpenScene;
        EmitClosePanel = emitClosePanel;
        UIMaskShow = uiMaskShow;
        LogUploaderLogHandler = logHandler;
        UnloadTexture = unloadTexture;
        CloseMessageBox = closeMessageBox;
        GetPanelTypeID = getPanelTypeID;
        IsPanelExclusionary = isPanelExclusionary;
        GetBlockedGuidePanelName = getBlockedGuidePanelName;
        EventShowHelpBtn = eventShowHelpBtn;
    }
}
