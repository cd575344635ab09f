/*
 * Static helpers for the resource update flow: a patch log channel, a scene bundle presence check,
 * and a prompt that lets the player quit to the start screen to take newer resources. The prompt's
 * confirm button sets the three static flags and hooks ExitSceneFunc onto the game exit signal.
 */
using System;
using UnityEngine;
using Common;
using Selrifen.Update.Manager;
using Locale;

public class ResourcePatch
{
    public static bool bSkip = false;
    public static bool bUpdateToNewLevel = false;
    public static bool g_updateToNewResLeve = false;

    public static void DoLog(string text)
    {
        ULogFile.sharedInstance.LogEx("PatchsLog", text);
    }

    /// <summary>
    /// Non-bundle mode never needs scene files. Otherwise the scene bundle path follows the same
    /// "&lt;root&gt;/ab/scenes/output/&lt;name&gt;.upg" layout that ResManager downloads to, and
    /// the update system decides whether it is present for this map.
    /// </summary>
    public static bool CheckSceneAssetFile(int mapId, string levelName)
    {
        if (Global.LoadMode == AresResources.GAMELOADMODE.GAMELOADMODE_NOT_BUNDLE)     //平台无需资源更新
        {
            return true;
        }

        string scenePath = FileUtils.GetAssetRoot() + "/ab/scenes/output/" + levelName + ".upg";
        return Selrifen.Code.Logic.UpdateSystem.Instance.CheckSceneResExist(mapId, scenePath);
    }
    
    /// <summary>
    /// Unsubscribes itself, so it runs once per subscription made by the confirm button.
    /// </summary>
    static void ExitSceneFunc()
    {
        UpdatingPanel up = Singleton<SinglePanelMgr>.Instance.updatingPanel;
        up.ShowVersionInfo(false);
        Game.Sig.scene.slot_ExitGame -= ExitSceneFunc;
    }

    public static bool canUpdateToNextRes()
    {
        return false;
    }

    /// <summary>
    /// The first button sets the update flags, subscribes ExitSceneFunc before quitting, and quits
    /// to the start game screen. The second button has an empty delegate and only closes the
    /// message. The go argument is not used.
    /// </summary>
    public static void checkWhetherCanUpdateToNextRes(GameObject go)
    {
        ButtonInformation btn_one = new ButtonInformation();
        btn_one.buttonName = Locale.TextManager.GetText_S(TextDef.C_4);
        btn_one.buttonFunc = null;
        btn_one.buttonDelegate = delegate(GameObject _go)
        {
            bUpdateToNewLevel = true;
            bSkip = false;
            g_updateToNewResLeve = true;
            Game.Sig.scene.slot_ExitGame += ExitSceneFunc;
            LoginLogic.QuitToStartGame(true,true,true);
        };
        ButtonInformation btn_two = new ButtonInformation();
        btn_two.buttonName = Locale.TextManager.GetText_S(TextDef.D_4);
        btn_two.buttonFunc = null;
        btn_two.buttonDelegate = delegate(GameObject _go)
        {
        };
        // The text starts with a colour markup prefix; developer builds append an extra marker to
        // the message.
        string msg = "[ff0000]" + Locale.TextManager.GetText_S(TextDef.login_updateAssets);
        
        if (LocalVersion.Instance.developer)
        {
            msg += "lost scene: ";
        }
        
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg, btn_one, btn_two, 0, MsgPriority.Low);
    }

    /// <summary>
    /// Has the shape of a Unity log-message handler. Only errors and exceptions are written, as
    /// warnings to the patch log with time and frame count. If building that entry throws, the
    /// exception's message is logged in place of the stack.
    /// </summary>
    public static void _OnDebugLogCallbackHandler(string name, string stack, LogType type)
    {
        switch (type)
        {
            case LogType.Exception:
            case LogType.Error:
                {
                    try
                    {
                        ULogFile.sharedInstance.LogWarningEx("PatchsLog", name + " Time Info : " + Time.time + "/" + Time.frameCount + "\n" + stack);
                    }
                    catch (System.Exception ex)
                    {
                        ULogFile.sharedInstance.LogWarningEx("PatchsLog", name + " Time Info : " + Time.time + "/" + Time.frameCount + "\n" + ex.Message);
                    }
                }
                break;
            default:
                break;
        }
    }
}
