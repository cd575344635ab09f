/*
 * Drives a tabbed friends window with five pages: friends, temporary, blacklist, nearby and gift
 * list. OnStart wires the close button, tab buttons, search controls and one-key button once. Open
 * then calls OnOpen, which subscribes to online/offline and FriendsManager events and shows the
 * friends page. Page switches and the subscribed events go through Reload. Reload shows only the
 * current page's content and background nodes, hides the old rows in its grid and asks
 * FriendsManager to resync that list. m_type holds the shown page and is read by the event
 * handlers and by Reposition.
 */
using UnityEngine;
using Game;
using Common;
using System.Collections.Generic;
using Res;
using Table;
using JsonFx.Json;
using Game.UI.Tips;
using Db = Game;

public class FriendsPanel : UIScene
{
    //搜索
    private string m_searchText = "";
    /// <summary>
    /// Found in OnStart under the nearby page's node; stays null if that node has no UIInput, and
    /// OnSearch checks for that.
    /// </summary>
    private UIInput m_searchInput;

    //分页
    private TFriendType m_type;
    /// <summary>
    /// Maps each page type to the path of its content node under rootTransform; OnOpen and Reload
    /// activate only the entry matching the shown page.
    /// </summary>
    private Dictionary<TFriendType, string> m_dictTFT = new Dictionary<TFriendType, string>();
    /// <summary>
    /// Same keys as m_dictTFT but pointing at each page's background node, toggled in step with the
    /// content nodes.
    /// </summary>
    private Dictionary<TFriendType, string> m_dictTFT2 = new Dictionary<TFriendType, string>();

    // 友情值
    private string m_formatAP;


    // 防止点击过快
    float m_fLastTime;


    /// <summary>
    /// Set by the first OnStart; it keeps the wiring there from running twice and gates OnOpen,
    /// which does nothing until it is true.
    /// </summary>
    private bool m_isLoad = false;

    /// <summary>
    /// Reuses the existing scene if one is found, otherwise opens a new one. Every call runs
    /// OnOpen, which removes and re-adds its event handlers, so each is held once until
    /// OnPreDestroy.
    /// </summary>
    public static FriendsPanel Open()
    {
        // A scene that already exists is reactivated instead of loading the prefab a second time.
        FriendsPanel panel = UIManager.Instance.FindUISceneByType<FriendsPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<FriendsPanel>("UI/Panel/Friends/FriendsPanel");
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }

        // Called on both paths, so reopening an existing panel also returns it to the friends
        // page.
        panel.OnOpen();

        return panel;
    }

    /// <summary>
    /// Does nothing when no FriendsPanel scene exists; otherwise closes it through OnClose, which
    /// ignores its argument.
    /// </summary>
    public static void Close()
    {
        FriendsPanel panel = UIManager.Instance.FindUISceneByType<FriendsPanel>();
        if (panel != null)
        {
            panel.OnClose(null);
        }
    }

    protected override void OnStart()
    {
        // The flag keeps the += handlers below from being attached a second time if OnStart is
        // entered again.
        if (!m_isLoad)
        {
            m_isLoad = true;
            base.OnStart();

            GameObject go = rootTransform.FindChild("Anchor/ButtonClose").gameObject;
            UIEventListener listen = UIEventListener.Get(go);
            if (listen)
            {
                listen.onClick += OnClose;
            }

            Transform transf = rootTransform.FindChild("Anchor/Option/A_FriendList");
            if (transf != null)
            {
                // Marks the friends tab as selected to match the page OnOpen shows first.
                transf.GetComponent<UIToggle>().value = true;
            }

            go = rootTransform.FindChild("Anchor/Content4/Anchor/Input").gameObject;
            m_searchInput = go != null ? go.GetComponent<UIInput>() : null;
            if (m_searchInput != null)
            {
                EventDelegate.Add(m_searchInput.onChange, OnInputChange);
            }

            // Filled only when empty, so Add never throws on a duplicate key.
            if (m_dictTFT.Count == 0)
            {
                m_dictTFT.Add(TFriendType.EFriendType_Friend, "Anchor/Content1");
                m_dictTFT.Add(TFriendType.EFriendType_Temp, "Anchor/Content2");
                m_dictTFT.Add(TFriendType.EFriendType_Black, "Anchor/Content3");
                m_dictTFT.Add(TFriendType.EFriendType_Nearby, "Anchor/Content4");
                m_dictTFT.Add(TFriendType.EFriendType_Friend_Gift, "Anchor/Content5");
            }

            if (m_dictTFT2.Count == 0)
            {
                m_dictTFT2.Add(TFriendType.EFriendType_Friend, "Anchor/BGFor1");
                m_dictTFT2.Add(TFriendType.EFriendType_Temp, "Anchor/BGFor2");
                m_dictTFT2.Add(TFriendType.EFriendType_Black, "Anchor/BGFor3");
                m_dictTFT2.Add(TFriendType.EFriendType_Nearby, "Anchor/BGFor4");
                m_dictTFT2.Add(TFriendType.EFriendType_Friend_Gift, "Anchor/BGFor5");
            }


            // Each tab stores its page as an int in parameter, and OnSelectPage casts it straight
            // to TFriendType. These numbers must therefore equal the enum values of the pages; the
            // gift tab uses 5, not 4.
            Transform t = rootTransform.FindChild("Anchor/Option/A_FriendList");
            if (t)
            {
                UIEventListener lis = UIEventListener.Get(t.gameObject);
                lis.parameter = 0;
                lis.onClick += OnSelectPage;
            }
            t = rootTransform.FindChild("Anchor/Option/B_TempFriend");
            if (t)
            {
                UIEventListener lis = UIEventListener.Get(t.gameObject);
                lis.parameter = 1;
                lis.onClick += OnSelectPage;
            }
            t = rootTransform.FindChild("Anchor/Option/C_BlackList");
            if (t)
            {
                UIEventListener lis = UIEventListener.Get(t.gameObject);
                lis.parameter = 2;
                lis.onClick += OnSelectPage;
            }
            t = rootTransform.FindChild("Anchor/Option/D_AddFriend");
            if (t)
            {
                UIEventListener listene = UIEventListener.Get(t.gameObject);
                listene.parameter = 3;
                listene.onClick += OnSelectPage;
            }

            t = rootTransform.FindChild("Anchor/Option/E_GiftList");
            if (t)
            {
                UIEventListener listene = UIEventListener.Get(t.gameObject);
                listene.parameter = 5;
                listene.onClick += OnSelectPage;
            }

            // The one-key button lives under the gift page's background node, so it is visible
            // only while that page is shown.
            t = rootTransform.FindChild("Anchor/BGFor5/OneKeyGain");
            if (t != null)
            {
                UIEventListener lis = UIEventListener.Get(t.gameObject);
                lis.onClick += OnOneKeyGain;
            }

            InitSearchComponent();
        }
    }

    private void OnOpen()
    {
        // Before OnStart has set m_isLoad this does nothing, so no events are subscribed and no
        // page is shown.
        if (m_isLoad)
        {
            Game.Sig.Friend.slot_OnFriendOffline -= OnFriendOnOffLine;
            Game.Sig.Friend.slot_OnFriendOnline -= OnFriendOnOffLine;
            Game.Sig.Friend.slot_OnFriendOffline += OnFriendOnOffLine;
            Game.Sig.Friend.slot_OnFriendOnline += OnFriendOnOffLine;

            Singleton<FriendsManager>.Instance.m_onAddSomeone -= OnAdd;
            Singleton<FriendsManager>.Instance.m_onDelSomeone -= OnRemove;
            Singleton<FriendsManager>.Instance.m_onNearbyChanged -= OnNearbyChanged;
            Singleton<FriendsManager>.Instance.m_onAddSomeone += OnAdd;
            Singleton<FriendsManager>.Instance.m_onDelSomeone += OnRemove;
            Singleton<FriendsManager>.Instance.m_onNearbyChanged += OnNearbyChanged;

            Singleton<FriendsManager>.Instance.m_onAPChanged -= OnAPChange;
            Singleton<FriendsManager>.Instance.m_onLvChanged -= OnLvChange;
            Singleton<FriendsManager>.Instance.m_onAPChanged += OnAPChange;
            Singleton<FriendsManager>.Instance.m_onLvChanged += OnLvChange;

            // Shows the friends content and background nodes and hides the others; Reload below
            // applies the same rule for its page.
            foreach (KeyValuePair<TFriendType, string> item in m_dictTFT)
            {
                rootTransform
                   .FindChild(item.Value)
                   .gameObject
                   .SetActive(TFriendType.EFriendType_Friend == item.Key);
            }

            foreach (KeyValuePair<TFriendType, string> item in m_dictTFT2)
            {
                rootTransform
                   .FindChild(item.Value)
                    .gameObject
                   .SetActive(TFriendType.EFriendType_Friend == item.Key);
            }

            Reload(TFriendType.EFriendType_Friend);
        }
    }

    private void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }
    /// <summary>
    /// Undoes every subscription made in OnOpen; the manager's events are skipped when its
    /// singleton instance is null.
    /// </summary>
    protected override void OnPreDestroy()
    {
        Sig.Friend.slot_OnFriendOnline -= OnFriendOnOffLine;
        Sig.Friend.slot_OnFriendOffline -= OnFriendOnOffLine;

        if (Singleton<FriendsManager>.Instance != null)
        {
            Singleton<FriendsManager>.Instance.m_onAddSomeone -= OnAdd;
            Singleton<FriendsManager>.Instance.m_onDelSomeone -= OnRemove;
            Singleton<FriendsManager>.Instance.m_onNearbyChanged -= OnNearbyChanged;
            Singleton<FriendsManager>.Instance.m_onAPChanged -= OnAPChange;
            Singleton<FriendsManager>.Instance.m_onLvChanged -= OnLvChange;
        }
    }

    private void SortFriends()
    {
    }

    private void LoadTempFriend()
    {

    }

    /// <summary>
    /// Lays out the blacklist grid's active rows with Reposition, then snaps its scroll view back
    /// to the start position.
    /// </summary>
    private void LoadBlacklist()
    {
        // 查找黑名单列表窗口
        UIScrollView list_gui = GetScrollView(TFriendType.EFriendType_Black);
        // 查找列表栅格
        UIGrid grid_gui = GetGrid(TFriendType.EFriendType_Black);
        // 获取列表预设
        GetPrefab(TFriendType.EFriendType_Black);

        Vector3 view_size = GetScrollViewClipSize(list_gui);
        Vector3 cell_size = new Vector3(grid_gui.cellWidth, grid_gui.cellHeight, 0);

        Reposition(grid_gui, list_gui);

        if (list_gui != null)
        {
            list_gui.ResetPosition();
        }
    }

    private void LoadNearbyPlayers()
    {

    }
    private void LoadFriend_Gift()
    {

    }

    /// <summary>
    /// Hooks the nearby page's search button to OnSearch and its second button to OnRefreshNearby;
    /// called once from OnStart.
    /// </summary>
    private void InitSearchComponent()
    {
        GameObject button_go = rootTransform.FindChild("Anchor/Content4/Anchor/Button").gameObject;
        if (button_go != null)
        {
            UIEventListener ev = UIEventListener.Get(button_go);
            ev.onClick += OnSearch;
        }

        GameObject button_go2 = rootTransform.FindChild("Anchor/Content4/Anchor/Button2").gameObject;
        if (button_go2 != null)
        {
            UIEventListener ev = UIEventListener.Get(button_go2);
            ev.onClick += OnRefreshNearby;
        }
    }

    /// <summary>
    /// Returns the UIGrid under the page's content node; the nearby page's grid sits one level
    /// deeper under Panel. Any other type yields null.
    /// </summary>
    private UIGrid GetGrid(TFriendType pageType)
    {
        UIGrid grid = null;
        switch (pageType)
        {
            case TFriendType.EFriendType_Friend:
                grid = rootTransform
                    .FindChild("Anchor/Content1/UIGrid")
                    .GetComponent<UIGrid>();
                break;
            case TFriendType.EFriendType_Temp:
                grid = rootTransform
                    .FindChild("Anchor/Content2/UIGrid")
                    .GetComponent<UIGrid>();
                break;
            case TFriendType.EFriendType_Black:
                grid = rootTransform
                    .FindChild("Anchor/Content3/UIGrid")
                    .GetComponent<UIGrid>();
                break;
            case TFriendType.EFriendType_Nearby:
                grid = rootTransform
                    .FindChild("Anchor/Content4/Panel/UIGrid")
                    .GetComponent<UIGrid>();
                break;
            case TFriendType.EFriendType_Friend_Gift:
                grid = rootTransform
                    .FindChild("Anchor/Content5/UIGrid")
                    .GetComponent<UIGrid>();
                break;
            default:
                break;
        }

        return grid;
    }

    /// <summary>
    /// Same path scheme as GetGrid, one level up: the scroll view is on the content node, or on its
    /// Panel child for the nearby page. Other types yield null.
    /// </summary>
    private UIScrollView GetScrollView(TFriendType pageType)
    {
        UIScrollView scroll = null;
        switch (pageType)
        {
            case TFriendType.EFriendType_Friend:
                scroll = rootTransform.FindChild("Anchor/Content1").GetComponent<UIScrollView>();
                break;
            case TFriendType.EFriendType_Temp:
                scroll = rootTransform.FindChild("Anchor/Content2").GetComponent<UIScrollView>();
                break;
            case TFriendType.EFriendType_Black:
                scroll = rootTransform.FindChild("Anchor/Content3").GetComponent<UIScrollView>();
                break;
            case TFriendType.EFriendType_Nearby:
                scroll = rootTransform.FindChild("Anchor/Content4/Panel").GetComponent<UIScrollView>();
                break;
            case TFriendType.EFriendType_Friend_Gift:
                scroll = rootTransform.FindChild("Anchor/Content5").GetComponent<UIScrollView>();
                break;
            default:
                break;
        }

        return scroll;
    }

    /// <summary>
    /// View size of the UIPanel on the scroll view's object, or Vector3.zero if scroll is null or
    /// has no UIPanel.
    /// </summary>
    private Vector3 GetScrollViewClipSize(UIScrollView scroll)
    {
        UIPanel panel = scroll == null ? null : scroll.transform.GetComponent<UIPanel>();
        if (panel)
        {
            return panel.GetViewSize();
        }
        return Vector3.zero;
    }

    private Vector3 GetScrollViewClipSize(TFriendType pageType)
    {
        UIScrollView scroll = GetScrollView(pageType);
        return GetScrollViewClipSize(scroll);
    }

    /// <summary>
    /// Loads the list row prefab synchronously from one fixed path; the type argument does not
    /// change which asset is returned.
    /// </summary>
    private GameObject GetPrefab(TFriendType type)
    {
        GameObject prv_go = null;
        prv_go = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Friends/friensList");
        return prv_go;
    }

    /// <summary>
    /// Places active rows in two columns: even child indexes go left and odd ones right. Row i/2
    /// moves each pair down one cell height, starting half a cell below the top of the view. The
    /// index also counts inactive children, so a hidden child leaves its slot empty. Zero sizes are
    /// used when grid or scroll is missing, and nothing moves when the grid has no children.
    /// </summary>
    private void Reposition(UIGrid grid, UIScrollView scroll)
    {
        Vector3 viewSize = GetScrollViewClipSize(scroll);
        Vector3 cellSize = grid == null ? Vector3.zero : new Vector3(grid.cellWidth, grid.cellHeight, 0);

        Transform childs = grid == null ? null : grid.transform;
        if (childs && childs.childCount > 0)
        {
            int activeCount = 0;

            // 附近的人
            if (m_type == TFriendType.EFriendType_Nearby)
            {
                for (int i = 0; i < childs.childCount; i++)
                {
                    Transform ctrans = childs.GetChild(i);
                    if (ctrans.gameObject.activeSelf)
                    {
                        // Example with a 200x100 cell and a view height of 400. For i=0,
                        // x=-100-10-50=-160 and y=200-50=150. For i=3, x=-50-10+191-30=101 and
                        // y=200-150=50.
                        ctrans.localPosition = new Vector3(
                                i % 2 == 0 ? cellSize.x * -0.5f - 10.0f - 50 : cellSize.x * -0.25f - 10.0f + 191.0f - 30f,
                                viewSize.y / 2f - cellSize.y * ((float)(i / 2) + 0.5f),
                                0);

                        activeCount++;
                    }
                }
            }
            // 好友，私聊，黑名单
            else
            {
                for (int i = 0; i < childs.childCount; i++ )
                {
                    Transform ctrans = childs.GetChild(i);
                    if (ctrans.gameObject.activeSelf)
                    {
                        // Same layout without the nearby page's extra offsets. With a 200-wide
                        // cell, even rows sit at x=-110 and odd rows at x=-50-10+191=131; y
                        // follows the same formula.
                        ctrans.localPosition = new Vector3(
                                           i % 2 == 0 ? cellSize.x * -0.5f - 10.0f : cellSize.x * -0.25f - 10.0f + 191.0f,
                                           viewSize.y / 2f - cellSize.y * ((float)(i / 2) + 0.5f),
                                           0);

                        activeCount++;
                    } 
                }
            }
        }
    }


    /// <summary>
    /// Registered only when m_searchInput was found, so it is non-null here. Comparing against the
    /// last seen text makes only real edits act, and clearing the box requests the nearby list
    /// again.
    /// </summary>
    private void OnInputChange()
    {
        if (m_searchText != m_searchInput.value)
        {
            m_searchText = m_searchInput.value;

            if (m_searchInput.value.Length == 0)
            {
                Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Nearby);
            }
        }
    }

    /// <summary>
    /// Sends the typed text to FriendSearch only when it is non-empty, then takes focus off the
    /// input.
    /// </summary>
    private void OnSearch(GameObject go)
    {
        if (m_searchInput != null && m_searchInput.value.Length > 0)
        {
            Singleton<FriendsManager>.Instance.FriendSearch(m_searchInput.value);
            m_searchInput.isSelected = false;
        }
    }

    private void OnRefreshNearby(GameObject go)
    {
        Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Nearby);
    }

    /// <summary>
    /// Reloads only when the changed list is the one on screen; changes to other lists are ignored.
    /// </summary>
    private void OnRemove(ulong friendID, TFriendType type)
    {
        if (m_type == type)
        {
            Reload(m_type);
        }
    }

    /// <summary>
    /// Same rule as OnRemove: only an addition to the shown list triggers a reload.
    /// </summary>
    private void OnAdd(ulong friendID, TFriendType type)
    {
        if (m_type == type)
        {
            Reload(m_type);
        }
    }

    /// <summary>
    /// Switches to the given page and refreshes it. It shows only that page's nodes, resets its
    /// scroll position and deactivates every row already in its grid, so stale rows stay hidden. It
    /// then runs the page's load step and requests a sync from FriendsManager. GetGrid must return
    /// non-null, so type must be one of the five pages.
    /// </summary>
    private void Reload(TFriendType type)
    {
        m_type = type;

        foreach (KeyValuePair<TFriendType, string> item in m_dictTFT)
        {
            rootTransform
               .FindChild(item.Value)
               .gameObject
               .SetActive(m_type == item.Key);
        }

        foreach (KeyValuePair<TFriendType, string> item in m_dictTFT2)
        {
            rootTransform
               .FindChild(item.Value)
               .gameObject
               .SetActive(m_type == item.Key);
        }

        UIScrollView scroll = GetScrollView(m_type);
        if (scroll)
        {
            scroll.ResetPosition();
        }

        UIGrid grid = GetGrid(type);
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).gameObject.SetActive(false);
        }

        switch (type)
        {
            case TFriendType.EFriendType_Friend:
                {
                    Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Friend);
                }
                break;
            case TFriendType.EFriendType_Temp:
                {
                    LoadTempFriend();
                    Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Temp);
                }
                break;
            case TFriendType.EFriendType_Black:
                {
                    LoadBlacklist();
                    Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Black);
                }
                break;
            case TFriendType.EFriendType_Nearby:
                {
                    LoadNearbyPlayers();
                    Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Nearby);
                }
                break;
            case TFriendType.EFriendType_Friend_Gift:
                {
                    LoadFriend_Gift();

                    // The label's first text is cached in m_formatAP as a composite format and
                    // filled with today's gained count and the configured daily maximum. The
                    // caching is needed because this line overwrites the label text. Example: a
                    // template of "{0}/{1}" with 3 gained and a max of 20 shows "3/20".
                    UILabel lab = rootTransform.FindChild("Anchor/BGFor5/Label").GetComponent<UILabel>();
                    if (lab != null)
                    {
                        if (m_formatAP == null)
                        {
                            m_formatAP = lab.text;
                        }

                        int todayGainAP = Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.Friend_Action_Point_Gain);
                        int maxGainAP = 0;

                        maxGainAP = Database.Cfgglobalsetup.GetInt("friend_count_gain_ap_max");

                        lab.text = string.Format(m_formatAP, todayGainAP, maxGainAP);
                    }

                    // The gift page requests the friend list; no separate list type is requested
                    // for it.
                    Singleton<FriendsManager>.Instance.RequestSyncList(TFriendType.EFriendType_Friend);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// AP, level and nearby changes each reload whatever page is shown, whichever list they
    /// concern.
    /// </summary>
    private void OnAPChange()
    {
        // 更新数据显示
        Reload(m_type);
    }

    private void OnLvChange()
    {
        // 更新数据显示
        Reload(m_type);
    }

    private void OnNearbyChanged()
    {
        //  更新数据显示
        Reload(m_type);
    }

    /// <summary>
    /// Turns the int stored on the clicked tab into a page type and reloads; clicks on objects
    /// without a UIEventListener do nothing.
    /// </summary>
    void OnSelectPage(GameObject go)
    {
        UIEventListener li = UIEventListener.Get(go);
        if (li)
        {
            TFriendType param = (TFriendType)(int)li.parameter;
            Reload(param);
        }
    }

    /// <summary>
    /// Ignores clicks less than 3 seconds of Time.time after the last accepted one. Because
    /// m_fLastTime starts at 0, clicks in the first 3 seconds after startup are ignored too.
    /// ActionPointChange is called only when the list has entries.
    /// </summary>
    private void OnOneKeyGain(GameObject go)
    {
        // 防止点击过快
        if (Time.time - m_fLastTime < 3)
        {
            return;
        }
        m_fLastTime = Time.time;

        int todayGainAP = Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.Friend_Action_Point_Gain);
        int maxGainAP = 0;

        maxGainAP = Database.Cfgglobalsetup.GetInt("friend_count_gain_ap_max");

        SortFriends();

        List<ulong> friendsList = new List<ulong>();

        if (friendsList.Count > 0)
        {
            Singleton<FriendsManager>.Instance.ActionPointChange(friendsList, FriendAPOT.EFAPOT_Gain);
        }
    }

    /// <summary>
    /// Any friend going online or offline reloads the current page; the id itself is not used.
    /// </summary>
    void OnFriendOnOffLine(ulong id)
    {
        Reload(m_type);
    }
}
