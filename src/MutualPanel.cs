/*
 * Shows a pop-up menu of actions on another player, built from a bit mask of standard options plus
 * optional caller-supplied text entries. Open reuses or creates the single scene instance, and
 * OnOpen stores the target and runs Init. Init wires the close button and a full-screen
 * background, builds one item per enabled option through InitOptions, sizes the background with
 * Resize and places the panel with Reposition. A click on an item goes first to the onOption
 * callback, and Default sends the built-in request only when that callback is null or returns
 * false. A selection closes the panel unless the target is the local player, in which case only a
 * prompt is shown.
 */
using Common;
using GwConfig;
using Locale;
using System;
using System.Collections.Generic;
using UnityEngine;


class MutualPanel : UIScene
{
    string m_selectName = string.Empty;
    
    /// <summary>
    /// Depth base for the generated items. Init overwrites it with the background sprite's depth,
    /// or 110 when there is no background; items draw at this value plus 10 and their labels at
    /// plus 20, so both sit above the background.
    /// </summary>
    int m_depth = 5;

    /// <summary>
    /// Values are single bits so they can be tested against the mask passed to Open. All sets the
    /// low 31 bits and so enables every listed option. Ex is never a mask bit; it only tags clicks
    /// on the extra text entries.
    /// </summary>
    public enum TOption
    {
        Ex = -1,
        None = 0,
        AddFriend = 1,
        Chat = 2,
        CheckInfo = 4,
        SendMail = 8,
        AddTeam = 16,
        ApplyInTeam = 32,
        Fly = 64,
        DelFriend = 128,
        BlackList = 256,
        SendFlower = 512,
        ApplyInGuild = 1024,
        All = 0x7FFFFFFF,
    }

    class OptConfig
    {
        public TOption opt;
        public int txtID;
        public OptConfig(TOption op, int txtid)
        {
            opt = op;
            txtID = txtid;
        }
    }

    /// <summary>
    /// Built lazily by InitOptionConfig and shared by all instances. Maps each standard option to
    /// the text ID of its label; an option missing here can never appear in the menu.
    /// </summary>
    static Dictionary<TOption, OptConfig> s_opts;

    /// <summary>
    /// Return true when the option was handled, which suppresses Default. ex carries the index of
    /// the clicked extra entry and is 0 for standard options.
    /// </summary>
    public delegate bool OnOption(TOption opt, ulong id, ulong code, string name, int ex);
    public OnOption onOption;

    /// <summary>
    /// A second call while the panel is already open reuses the same instance. It reactivates the
    /// instance and rebuilds its contents for the new target instead of stacking another panel.
    /// </summary>
    public static MutualPanel Open(string name, ulong id, ulong code, uint mask, GameObject refObj = null, List<string> exOpt = null)
    {
        InitOptionConfig();
        MutualPanel ui = UIManager.Instance.FindUISceneByType<MutualPanel>();
        if (ui == null)
        {
            ui = UIManager.Instance.OpenScene<MutualPanel>("UI/Panel/ChatSystem/MutualPanel");
            ui.rootTransform.localPosition = new Vector3(0, 0, -5);
        }
        else
        {
            ui.rootGameObject.SetActive(true);
        }

        ui.OnOpen(name, id, code, mask, refObj, exOpt);
        return ui;
    }

    public static void Close()
    {
        MutualPanel ui = UIManager.Instance.FindUISceneByType<MutualPanel>();
        if (ui != null)
        {
            ui.OnClose();
        }
    }

    /// <summary>
    /// The null check makes this run once. Without it, a second Add with the same key would throw.
    /// </summary>
    private static void InitOptionConfig()
    {
        if (s_opts == null)
        {
            s_opts = new Dictionary<TOption, OptConfig>();
            s_opts.Add(TOption.AddFriend, new OptConfig(TOption.AddFriend, 14116));
            s_opts.Add(TOption.Chat, new OptConfig(TOption.Chat, 14485));
            s_opts.Add(TOption.CheckInfo, new OptConfig(TOption.CheckInfo, 14486));
            s_opts.Add(TOption.SendMail, new OptConfig(TOption.SendMail, 14490));
            s_opts.Add(TOption.AddTeam, new OptConfig(TOption.AddTeam, 14480));
            s_opts.Add(TOption.ApplyInTeam, new OptConfig(TOption.ApplyInTeam, 14484));
            s_opts.Add(TOption.Fly, new OptConfig(TOption.Fly, 14257));
            s_opts.Add(TOption.DelFriend, new OptConfig(TOption.DelFriend, 14487));
            s_opts.Add(TOption.BlackList, new OptConfig(TOption.BlackList, 14481));
            s_opts.Add(TOption.SendFlower, new OptConfig(TOption.SendFlower, 19098));
            s_opts.Add(TOption.ApplyInGuild, new OptConfig(TOption.ApplyInGuild, 14483));
        }
    }

    GameObject m_refObj;
    List<string> m_exOpt;
    ulong m_selectID = 0;
    ulong m_code = 0;
    /// <summary>
    /// True when the target is the player using this client, so that option clicks only show a
    /// prompt. It is set only when OnOpen finds an active scene and local player.
    /// </summary>
    bool m_isLocalPlayer = false;
    TOption m_opt;
    /// <summary>
    /// Init runs only when an active scene and a local player with props exist. Otherwise the panel
    /// is shown without being rebuilt.
    /// </summary>
    void OnOpen(string name, ulong id, ulong code, uint mask, GameObject refObj, List<string> exOpt = null)
    {
        m_refObj = refObj;
        m_selectName = name;
        m_selectID = id;
        m_code = code;
        m_mask = mask;
        m_exOpt = exOpt;
        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            PelnoTra.LocalPlayer localPlayer = scene.GetLocalPlayer();
            if (localPlayer != null && localPlayer.props != null)
            {
                ulong localPlayerID = localPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
                m_isLocalPlayer = localPlayerID == m_selectID;
                Init();
            }
        }
    }

    Transform m_close;
    Transform m_name;
    Transform m_option;
    UISprite m_bg;
    GameObject m_ItemTem;
    private void Init()
    {
        m_close = rootTransform.FindChild("Anchor/Close");
        EventDelegate.Add(m_close.GetComponent<UIButton>().onClick, OnClose);

        UILabel lbl = rootTransform.FindChild("Anchor/Name").GetComponent<UILabel>();
        if (lbl != null)
        {
            lbl.text = m_selectName;
            m_name = lbl.transform;
        }

        GameObject go = rootTransform.FindChild("Anchor/BackSprite").gameObject;
        m_bg = go == null ? null : go.GetComponent<UISprite>();
        m_depth = m_bg == null ? 110 : m_bg.depth;
        // The collider is twice the screen size in UI units, so a click anywhere outside the
        // option items lands on the background and closes the panel through OnClickBg.
        BoxCollider col = go.RequireComponent<BoxCollider>();
        float scale = UIRoot.GetPixelSizeAdjustment(rootGameObject);
        col.size = new Vector3(ScreenTool.width * scale * 2, ScreenTool.height * scale * 2);
        UIEventListener ui_lis = UIEventListener.Get(go);
        ui_lis.onClick = OnClickBg;

        m_ItemTem = rootTransform.FindChild("Anchor/ItemTem").gameObject;
        InitOptions();

        Reposition();
    }


    int m_exOptIndex = -1;
    void InitOptions()
    {
        if (s_opts == null)
            InitOptionConfig();
        m_option = rootTransform.FindChild("Anchor/Option");

        UIGrid grid = m_option.GetComponent<UIGrid>();

        while (m_option.childCount > 0)
        {
            //DestroyImediate 防止下面添加子节点时计数出错
            UnityEngine.Object.DestroyImmediate(m_option.GetChild(0).gameObject);
        }

        int count = 0;
        // An option is shown when its bit is set in m_mask. For example, mask 3 enables AddFriend
        // (1) and Chat (2). SendMail is never shown, and CheckInfo also needs the server setting
        // checked below to be true.
        foreach (var pair in s_opts)
        {
            uint flag = (uint)pair.Key;
            if ((flag & m_mask) > 0)
            {
                if (pair.Key == TOption.SendMail)
                    continue;
                if (pair.Key == TOption.CheckInfo)
                {
                    if (!Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673650u))
                    {
                        continue;
                    }
                }
                GameObject item = NGUITools.AddChild(m_option.gameObject, m_ItemTem);
                item.SetActive(true);
                item.name = pair.Key.ToString();
                UISprite sp = item.GetComponent<UISprite>();
                sp.depth = m_depth + 10;
                UIEventListener lis = item.AddComponent<UIEventListener>();
                // The flag is boxed as uint, and OnSelectOption unboxes it as UInt32. Storing any
                // other numeric type here would make that unboxing throw.
                lis.parameter = flag;
                lis.onClick = OnSelectOption;
                UILabel lbl = item.GetComponentInChildren<UILabel>();
                lbl.depth = m_depth + 20;
                lbl.text = TextManager.GetText_S(pair.Value.txtID);

                ++count;
            }
        }

        // Extra entries follow the standard ones. Each stores its list index, which
        // OnSelectOptionEx passes to the callback as ex.
        if (m_exOpt != null)
        {
            for (int i = 0; i < m_exOpt.Count; ++i)
            {
                GameObject item = NGUITools.AddChild(m_option.gameObject, m_ItemTem);
                item.SetActive(true);
                item.name = "ex_" + i;
                UISprite sp = item.GetComponent<UISprite>();
                sp.depth = m_depth + 10;
                UIEventListener lis = item.AddComponent<UIEventListener>();
                // Boxed as int to match the unboxing in OnSelectOptionEx.
                lis.parameter = i;
                lis.onClick = OnSelectOptionEx;
                UILabel lbl = item.GetComponentInChildren<UILabel>();
                lbl.depth = m_depth + 20;
                lbl.text = m_exOpt[i];
            }
        }

        grid.Reposition();
        // With maxPerLine 0 the grid is one row of all children. Example: 7 items with maxPerLine
        // 2 give 2 columns and ceil(7 / 2) = 4 rows, so height is 4 × cellHeight and width is 2 ×
        // cellWidth + 20.
        int lineCount = grid.maxPerLine == 0 ? m_option.childCount : grid.maxPerLine;
        float line = Mathf.Ceil(m_option.childCount / (float)lineCount);
        float height = grid.cellHeight * line;
        float width = grid.cellWidth * lineCount + 20;

        Resize(height, width);
        grid.repositionNow = true;
    }

    /// <summary>
    /// -1 means the base height has not been captured yet. Capturing it once keeps a reused panel
    /// from growing by the row height on every open.
    /// </summary>
    int m_bgBaseHeight = -1;
    void Resize(float height, float width)
    {
        if (m_bg)
        {
            // Height is added to the background's base height, not assigned, so the background
            // keeps its base size plus the rows.
            if (m_bgBaseHeight < 0)
                m_bgBaseHeight = m_bg.height;
            m_bg.height = m_bgBaseHeight + (int)height;
            m_bg.width = (int)width;
        }
    }

    uint m_mask;
    /// <summary>
    /// UI sizes are divided by the pixel-size adjustment to get screen pixels. Example: a
    /// background width of 400 with scale 2 is 200 pixels.
    /// </summary>
    void Reposition()
    {
        if (m_refObj != null && m_bg)
        {
            float scale = UIRoot.GetPixelSizeAdjustment(rootGameObject);

            Vector3 referenceTransform = UICamera.currentCamera.WorldToScreenPoint(m_refObj.transform.position);

            float width = m_bg.width / scale;
            float height = m_bg.height / scale;

            // The panel shifts half its width toward the screen centre. Example: on a 1280-wide
            // screen, a reference point at x 900 is right of 640 and becomes 900 − 100 = 800 for a
            // 200-pixel panel.
            if (referenceTransform.x > ScreenTool.width / 2)
            {
                referenceTransform.x = referenceTransform.x - width * 0.5f;
            }
            else
            {
                referenceTransform.x = referenceTransform.x + width * 0.5f;
            }

            // These clamps pull the point back when it falls off the left, right, bottom or top
            // edge of the screen. Each check replaces the coordinate outright rather than shifting
            // it.
            if(referenceTransform.x < 0)
            {
                referenceTransform.x = width / 2;
            }

            if(referenceTransform.x + width > ScreenTool.width)
            {
                referenceTransform.x = ScreenTool.width - 20;
            }

            if (referenceTransform.y - height < 0)
            {
                referenceTransform.y = height;
            }
            if(referenceTransform.y > ScreenTool.height)
            {
                referenceTransform.y = ScreenTool.height - 20;
            }
            rootTransform.position = UICamera.currentCamera.ScreenToWorldPoint(referenceTransform);
        }
        else
        {
            // Without a reference object or background, the fixed screen point (0.5, 0.5) at zero
            // depth is used.
            Vector3 referenceTransform = new Vector3(0.5f, 0.5f, 0f);
            rootTransform.position = UICamera.currentCamera.ScreenToWorldPoint(referenceTransform);
        }
    }

    void OnClose()
    {
        Common.UIManager.Instance.CloseScene(this);
    }

    void OnClickBg(GameObject go)
    {
        OnClose();
    }

    void OnSelectOption(GameObject go)
    {
        if (m_isLocalPlayer)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.chat_can_not_opt_lp_self));
            return;
        }
        UIEventListener ui_lis = go.GetComponent<UIEventListener>();
        // The selected option is stored in m_opt because Default reads it from there rather than
        // taking a parameter.
        UInt32 flagMask = (UInt32)ui_lis.parameter;
        m_opt = (TOption)flagMask;
        // The callback is tried first. Default runs only when there is no callback or it returns
        // false, and the panel closes in both cases.
        if (onOption == null || !onOption(m_opt, m_selectID, m_code, m_selectName, 0))
        {
            Default();
        }
        OnClose();
    }

    /// <summary>
    /// Handles the extra text entries. The callback receives TOption.Ex and the entry's index;
    /// Default has no case for Ex and so does nothing for these.
    /// </summary>
    void OnSelectOptionEx(GameObject go)
    {
        if (m_isLocalPlayer)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.chat_can_not_opt_lp_self));
            return;
        }
        UIEventListener ui_lis = go.GetComponent<UIEventListener>();
        int index = (int)ui_lis.parameter;
        m_opt = TOption.Ex;
        if (onOption == null || !onOption(m_opt, m_selectID, m_code, m_selectName, index))
        {
            Default();
        }
        OnClose();
    }

    /// <summary>
    /// Options with no case here, such as Fly, SendMail and ApplyInGuild, do nothing unless
    /// onOption handles them.
    /// </summary>
    void Default()
    {
        switch (m_opt)
        {
            case TOption.AddFriend:
                {
                    // AddFriend and Chat do nothing when the target has no name.
                    if (string.IsNullOrEmpty(m_selectName))
                        return;
                    {
                        Singleton<FriendsManager>.Instance.RequestAddFriend(m_selectID);
                        break;
                    }
                }
            case TOption.AddTeam:
                // Sends a member invite when the local player already has a team. Otherwise it
                // sends the invite type used when no team exists.
                if (Singleton<NewTeamManager>.Instance.myTeamInfo != null)
                {
                    Singleton<NewTeamManager>.Instance.RequestTeamOp((uint)ETeamOpType.InviteMember, m_selectID);
                }
                else
                {
                    Singleton<NewTeamManager>.Instance.RequestTeamOp((uint)ETeamOpType.NotExist_InviteStrangers, m_selectID);
                }
                break;
            case TOption.ApplyInTeam:
                Singleton<TeamManager>.Instance.Send_TeamOperate(TeamManager.TTeamOpType.ETeamOpType_ApplyIn, m_selectID);
                break;
            case TOption.CheckInfo:
                {
                    Singleton<CheckOtherManager>.Instance.RequestOther(m_selectID, CheckOtherType.Role);
                    break;
                }
            case TOption.Chat:
                {
                    if (string.IsNullOrEmpty(m_selectName))
                        return;
                    Singleton<FriendsManager>.Instance.RequestChatWithOther(m_selectID);
                }
                break;
            case TOption.DelFriend:
                Singleton<FriendsManager>.Instance.DelFriendComfirm(m_selectID, m_selectName);
                break;
            case TOption.BlackList:
                Singleton<FriendsManager>.Instance.AddToBlackListComfirm(m_selectID, m_selectName);
                break;
            case TOption.SendFlower:
                Singleton<FriendsManager>.Instance.OpenGift(m_selectID);
                // The static Close finds this panel and closes it. Afterwards, the OnClose in the
                // selection handler still runs.
                Close();
                break;
        }
    }
}
