using System.Collections.Generic;
using Common;
using Network.Messages;
using UnityEngine;

/// <summary>
/// Helpers shared by the screens: the waiting mask (WaitingPanel), the update mask
/// (UpdatingPanel), hiding list rows, the role select background, the role remembered per
/// account, and whether the player is in a cross-server map.
/// </summary>
public static class PanelTool
{
    public const string CreatAndSelectBgName = "CreatAndSelectBg";
    public const string CreatAndSelectBgPath = "UI/Panel/LoginProccessPanel/CreatAndSelectBg";
    private const string RecordRoleKey = "RecordRoleID_";

    /// <summary>
    /// True while the local player is on a cross-server map.
    /// </summary>
    public static bool IsInCross()
    {
        PelnoTra.Scene scene = WorldState.activeScene;
        return scene != null && Database.MapUtil.MapIsInCross(scene.mapId);
    }

    /// <summary>
    /// IsInCross; with showTips the player is told the function is not available there.
    /// </summary>
    public static bool IsInCross(bool showTips)
    {
        bool inCross = IsInCross();
        if (inCross && showTips)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.common_notyet_developed));
        }
        return inCross;
    }

    /// <summary>
    /// Blocks input with the waiting screen for up to time seconds (it closes itself then);
    /// needMask also darkens the screen.
    /// </summary>
    public static void Mask_Panel(float time, bool needMask = false)
    {
        WaitingPanel panel = WaitingPanel.Open();
        if (panel != null)
        {
            panel.SetParameters(time);
            if (panel.hasLoaded)
            {
                panel.SetMask(needMask);
            }
        }
    }

    /// <summary>
    /// Removes the waiting screen.
    /// </summary>
    public static void UN_MaskPanel()
    {
        WaitingPanel.Close();
    }

    /// <summary>
    /// Shows or removes the update screen, which covers everything while resources update.
    /// </summary>
    public static void MaskUpdatingPanel(bool show)
    {
        if (show)
        {
            Game.GlobalUI.sharedInstance.Get<UpdatingPanel>(Game.GlobalUI.GroupId.Default);
        }
        else
        {
            UpdatingPanel panel = UIManager.Instance.FindUISceneByType<UpdatingPanel>(true);
            if (panel != null)
            {
                UIManager.Instance.CloseScene(panel);
            }
        }
    }

    /// <summary>
    /// Hides every child of parent (list rows to be reused).
    /// </summary>
    public static void HideAllChild(Transform parent)
    {
        if (parent == null)
        {
            return;
        }
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The 3D background of role creation and selection (its camera, role stands and model
    /// spot), loaded once and kept; with onlyFind a missing background is not created.
    /// </summary>
    public static GameObject FindCreatAndSelectBg(bool onlyFind)
    {
        GameObject bg = GameObject.Find(CreatAndSelectBgName);
        if (bg != null || onlyFind)
        {
            return bg;
        }
        Object prefab = Resources.Load(CreatAndSelectBgPath);
        bg = prefab != null ? Object.Instantiate(prefab) as GameObject : null;
        if (bg == null)
        {
            bg = new GameObject();
        }
        bg.name = CreatAndSelectBgName;
        return bg;
    }

    private static string AccountKey()
    {
        string account = string.Empty;
        LoginLogic logic = Singleton<LoginLogic>.Instance;
        if (logic != null && logic.platformUserInfo != null && logic.platformUserInfo.m_userID != null)
        {
            account = logic.platformUserInfo.m_userID;
        }
        return RecordRoleKey + account;
    }

    /// <summary>
    /// Remembers roleId as the account's last role.
    /// </summary>
    public static void WriteRecordRoleID(ulong roleId)
    {
        PlayerPrefs.SetString(AccountKey(), roleId.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The account's remembered role, 0 when none.
    /// </summary>
    public static ulong SeekRoleIDOfTheAccount()
    {
        ulong roleId;
        return ulong.TryParse(PlayerPrefs.GetString(AccountKey(), "0"), out roleId) ? roleId : 0;
    }

    /// <summary>
    /// Makes sure the remembered role is one of the account's roles: when it is not, the first
    /// role of the list is remembered.
    /// </summary>
    public static void DefaultSelectRoleData(List<UserPlayerData> roles)
    {
        if (roles == null || roles.Count == 0)
        {
            return;
        }
        ulong remembered = SeekRoleIDOfTheAccount();
        for (int i = 0; i < roles.Count; i++)
        {
            if (roles[i] != null && roles[i].m_roleID == remembered)
            {
                return;
            }
        }
        if (roles[0] != null)
        {
            WriteRecordRoleID(roles[0].m_roleID);
        }
    }
}
