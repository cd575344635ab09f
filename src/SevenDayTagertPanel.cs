/*
 * Shows a seven-day target panel: one tab per day, three category tabs, and a scrolling list of
 * reward rows, each with a not-met, claimable or claimed state. When the UI loads, it reads every
 * Cfgseven_day_aim row and works out the seven-day window from
 * ThirtyDaysLandingManager.m_timeBegin. It starts a per-second countdown, finds the current day,
 * caches the player's levels, and builds the day tabs through InitDailyList. Choosing a day or
 * category rebuilds the rows through DisplayList, which calls Conditional and DisplayGift for each
 * row, and then SortItem. Conditional and ReffushRedPoint judge progress with the same condition
 * tests. The claim button sends a reward request, and ReffushPanelState later marks that aim as
 * claimed. The handlers share m_curSelect, m_selecTab, listNode and m_sortList, so the order in
 * which they are called matters.
 */
using Common;
using Database;
using Locale;
using Network;
using Network.Messages;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel scene that lists the seven-day targets. It keeps the selected day and category, the row
/// transforms and each row's sort state between calls.
/// </summary>
public class SevenDayTagertPanel : UIScene
{
    /// <summary>
    /// Returns the panel, opening it only when no instance of this scene type is already registered
    /// with UIManager.
    /// </summary>
    public static SevenDayTagertPanel Open()
    {
        // If an instance already exists, it is reused and only reactivated in the else branch. No
        // second copy is opened.
        var panel = UIManager.Instance.FindUISceneByType<SevenDayTagertPanel>();
        if (null == panel)
        {
            // Opens a new scene from the prefab path when no instance exists yet.
            panel = UIManager.Instance.OpenScene<SevenDayTagertPanel>(@"UI/Panel/ThirtyDaysLandingPanel/SevenDayTagertPanel");
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public override UISceneType sceneType
    {
        get
        {
            return UISceneType.Normal;
        }
    }

    /// <summary>
    /// m_list is the scroll list parent for the reward rows. m_node is the hidden row template that
    /// DisplayList clones.
    /// </summary>
    private Transform m_list;
    private Transform m_node;
    /// <summary>
    /// The three category tab buttons, whose objects are named "1", "2" and "3". onClickTabHandler
    /// parses those names as aim type values.
    /// </summary>
    private Transform m_TitleBtn_0;
    private Transform m_TitleBtn_1;
    private Transform m_TitleBtn_2;
    /// <summary>
    /// m_Residualtime shows the running countdown or the end text. m_Residualtime_0 shows the fixed
    /// start and end dates of the window.
    /// </summary>
    private UILabel m_Residualtime;
    private UILabel m_Residualtime_0;
    /// <summary>
    /// Plain and highlighted caption labels of the three category tabs. OnClick_Tab fills them with
    /// the aim names of the chosen day.
    /// </summary>
    private UILabel m_label_0;
    private UILabel m_label_1;
    private UILabel m_label_2;
    private UILabel m_HighSpritelabel_0;
    private UILabel m_HighSpritelabel_1;
    private UILabel m_HighSpritelabel_2;

    /// <summary>
    /// Countdown parts of the remaining time. OnUIResLoaded fills them and CountDown decrements
    /// them once per second.
    /// </summary>
    ulong m_days = 0;
    ulong m_hour = 0;
    ulong m_minite = 0;
    ulong m_seconds = 0;
    /// <summary>
    /// Seconds left in the seven-day window. It is zero once the window has ended, and Update stops
    /// ticking at zero.
    /// </summary>
    ulong m_lastTime;
    /// <summary>
    /// One-based number of days elapsed since m_timeBegin. Day tabs above this number count as
    /// locked and only open a preview. It stays 0 if no time has elapsed.
    /// </summary>
    private int m_curDay = 0;
    /// <summary>
    /// Interval between countdown ticks, in seconds of Time.time.
    /// </summary>
    private float m_endWaitTime = 1.0f;
    /// <summary>
    /// Time.time at which Update runs the next countdown tick. It starts at 0, so the first Update
    /// ticks at once.
    /// </summary>
    private float m_endInitTime;
    /// <summary>
    /// Every aim row from config. Each filter in this panel scans this array by day and type.
    /// </summary>
    Cfgseven_day_aim[] m_sevenlist;
    /// <summary>
    /// Maps aim id to a sort state: 1 claimed, 2 not met, 3 claimable. CompareInfo reads it to
    /// order the rows, and it is cleared whenever the list is rebuilt.
    /// </summary>
    Dictionary<int, int> m_sortList = new Dictionary<int, int>();
    /// <summary>
    /// Number of day tabs that InitDailyList builds.
    /// </summary>
    private int m_sevenday = 7;
    /// <summary>
    /// Aims of the selected day and category that are passed to DisplayList.
    /// </summary>
    private List<Cfgseven_day_aim> m_curSelectDayList = new List<Cfgseven_day_aim>();
    /// <summary>
    /// Row transforms currently in m_list, in display order after SortItem.
    /// </summary>
    List<Transform> listNode = new List<Transform>();
    /// <summary>
    /// Day tab transforms, named "1" to "7". ReffushPanelState searches them by day.
    /// </summary>
    List<Transform> m_tabBtnList = new List<Transform>();


    /// <summary>
    /// Day tab whose rows are currently shown. Its UIEventListener.parameter holds the day number.
    /// It is null until the first OnClick_Tab succeeds.
    /// </summary>
    GameObject m_curSelect;
    /// <summary>
    /// Vertical spacing of the day tabs. The default of 75 is replaced by the template background
    /// height plus 3.
    /// </summary>
    private int m_itemHeight = 75;
    /// <summary>
    /// Closet level and player level, cached once at load. Condition types 205 and 101 compare
    /// against these values and not against live data.
    /// </summary>
    private int m_wingLevel = 0;
    private int m_lplevel = 0;
    /// <summary>
    /// Category tab currently shown. Clicking it again does nothing.
    /// </summary>
    private GameObject m_selecTab = null;

    /// <summary>
    /// UI资源加载完毕后，此回调将被调用，在此将获取各UI对象，并进行事件监听。
    /// </summary>
    protected override void OnUIResLoaded()
    {
        // The row template stays inactive so that only its clones appear in the list.
        m_list = rootTransform.Find("Anchor/Offset/Content/SevendayTarget/Rewards/List");
        m_node = rootTransform.Find("Anchor/Offset/Content/SevendayTarget/Rewards/Copy");
        m_node.gameObject.SetActive(false);

        // Each category tab's Vfx marker starts hidden, and ReffushRedPoint turns it on for
        // claimable aims.
        m_TitleBtn_0 = rootTransform.Find("Anchor/Offset/ChangeTabBtn/1");
        m_label_0 = m_TitleBtn_0.Find("Label").GetComponent<UILabel>();
        m_HighSpritelabel_0 = m_TitleBtn_0.Find("HighSprite/Label").GetComponent<UILabel>();
        m_TitleBtn_0.Find("Vfx").gameObject.SetActive(false);

        m_TitleBtn_1 = rootTransform.Find("Anchor/Offset/ChangeTabBtn/2");
        m_TitleBtn_1.Find("Vfx").gameObject.SetActive(false);
        m_label_1 = m_TitleBtn_1.Find("Label").GetComponent<UILabel>();
        m_HighSpritelabel_1 = m_TitleBtn_1.Find("HighSprite/Label").GetComponent<UILabel>();

        m_TitleBtn_2 = rootTransform.Find("Anchor/Offset/ChangeTabBtn/3");
        m_TitleBtn_2.Find("Vfx").gameObject.SetActive(false);
        m_label_2 = m_TitleBtn_2.Find("Label").GetComponent<UILabel>();
        m_HighSpritelabel_2 = m_TitleBtn_2.Find("HighSprite/Label").GetComponent<UILabel>();

        m_Residualtime = rootTransform.Find("Anchor/Offset/Content/SevendayTarget/Residualtime").GetComponent<UILabel>();
        m_Residualtime_0 = rootTransform.Find("Anchor/Offset/Content/SevendayTarget/Residualtime_0").GetComponent<UILabel>();
        // The close button closes this scene through UIManager.
        Transform _closeBtn = rootTransform.FindChild("Anchor/Offset/CloseButton");
        UIEventListener.Get(_closeBtn.gameObject).onClick = (delegate(GameObject _go)
        {
            UIManager.Instance.CloseScene(this);
        });

        // All three category tabs share one handler, which tells them apart by their object name.
        UIEventListener.Get(m_TitleBtn_0.gameObject).onClick = this.onClickTabHandler;
        UIEventListener.Get(m_TitleBtn_1.gameObject).onClick = this.onClickTabHandler;
        UIEventListener.Get(m_TitleBtn_2.gameObject).onClick = this.onClickTabHandler;

        // The config must be loaded before the early returns below, because InitDailyList and
        // every filter depend on m_sevenlist.
        m_sevenlist = Cfgseven_day_aim.GetAll();
        // m_timeBegin is in seconds, and the window ends 604800 seconds (7 × 24 × 60 × 60) after
        // it. For example, a start of 1000 gives an end of 605800.
        ulong timeEnd = Singleton<ThirtyDaysLandingManager>.Instance.m_timeBegin + 7 * 24 * 60 * 60;

        // Both times are offsets in seconds from GameTime.beginAt. They are turned into dates only
        // for the start and end text.
        DateTime beginPicicTime = GameTime.beginAt.AddSeconds(Singleton<ThirtyDaysLandingManager>.Instance.m_timeBegin);
        DateTime endPicicTime = GameTime.beginAt.AddSeconds(timeEnd);
        string beginPicicStr = GameTime.GetTimeMDHM(beginPicicTime);
        string endPicicStr = GameTime.GetTimeMDHM(endPicicTime);

        m_Residualtime_0.text = beginPicicStr + "--" + endPicicStr;

        // The check before subtracting keeps the ulong subtraction from running when the end time
        // has already passed. In that case the remaining time is set to 0.
        if (timeEnd > GameTime.GetCurTime)
        {
            m_lastTime = timeEnd - GameTime.GetCurTime;
        }
        else
        {
            m_lastTime = 0;
        }
        ulong time = 0;
        // Splits the remaining seconds into days, hours, minutes and seconds. With 514739 left,
        // this gives 5 days, remainder 82739, then 22 hours, remainder 3539, then 58 minutes and
        // 59 seconds.
        if (m_lastTime > 0)
        {
            time = m_lastTime;
            m_days = m_lastTime / 86400;
            time %= 86400;
            m_hour = time / 3600;
            time %= 3600;

            m_minite = time / 60;
            m_seconds = time % 60;
        }
        else
        {
            // Once the window has ended, the panel shows only the end text and returns. No day
            // tabs or rows are built.
            m_Residualtime.text = TextManager.GetText_S(TextDef.day_aim_end);
            return;
        }

        // The elapsed whole days plus one give the current day. For example, 90061 seconds after
        // the start gives day 1 + 1 = 2, so tabs 1 and 2 are open.
        ulong elapsed = GameTime.GetCurTime - Singleton<ThirtyDaysLandingManager>.Instance.m_timeBegin;
        if (elapsed > 0)
        {
            time = elapsed;
            ulong day = time / 86400;
            m_curDay = (int)day + 1;
        }


        // Without an active scene or local player, the method stops before loading the texture and
        // building the tabs. The levels would otherwise stay 0.
        PelnoTra.LocalPlayer localPlayer = WorldState.activeScene == null ? null : WorldState.activeScene.GetLocalPlayer();
        if (localPlayer == null)
        {
            return;
        }
        else
        {
            m_lplevel = localPlayer.GetProp_Level();
            // The closet level is read from persistent base props and kept as m_wingLevel for
            // condition type 205.
            m_wingLevel = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetLevel);
        }
        // The title background is loaded asynchronously. The list below is built without waiting
        // for it.
        LoadTexture("Textures/UI/Base_Bg_6", NGUITools.FindChildComponent<UITexture>(rootTransform, "Anchor/Offset/BG/TitleBG"));
        // The tabs are built last, because they depend on m_curDay, the cached levels and
        // m_sevenlist set above.
        InitDailyList();
    }

    /// <summary>
    /// Loads a texture asynchronously and assigns it to uiTexture when it arrives.
    /// </summary>
    void LoadTexture(string path, UITexture uiTexture)
    {
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
        {
            Texture2D texture = retObject as Texture2D;
            // Unity's overloaded equality makes a destroyed panel compare equal to null. A texture
            // that arrives after the panel is gone is unloaded instead of assigned.
            if (this != null)
            {
                if (uiTexture != null && texture != null)
                {
                    uiTexture.mainTexture = texture;
                    // Shifts the UV rect down by 0.01 of the texture height when the texture is
                    // shown.
                    uiTexture.uvRect = new Rect(0, -0.01f, 1, 1);
                }
                // Any loaded texture, even one with no target UITexture, is passed to
                // AddDynaUsedTextures.
                AddDynaUsedTextures(texture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture);
                return;
            }
        });
    }

    /// <summary>
    /// Filters the current day's aims by the category tab's type and rebuilds the list. The tab
    /// object name "1", "2" or "3" is parsed as the type.
    /// </summary>
    private void onClickTabHandler(GameObject go)
    {
        // Does nothing for the category that is already shown, or before any day tab has been
        // selected. The day number is read from m_curSelect below.
        if (go == m_selecTab || null == m_curSelect)
        {
            return;
        }
        int i = 0;
        Transform tf = null;
        // Clears all three highlights first. The loop below turns on only the clicked tab's
        // highlight, and only when at least one aim matches.
        for (i = 0; i < 3; i++)
        {
            tf = rootTransform.Find("Anchor/Offset/ChangeTabBtn/" + (i + 1));
            UISprite hightSp = tf.FindChild("HighSprite").GetComponent<UISprite>();
            hightSp.gameObject.SetActive(false);

        }
        // The day comes from the selected day tab, not from the category tab that was clicked.
        UIEventListener _btnClickLister = m_curSelect.GetComponent<UIEventListener>();
        int day = (int)_btnClickLister.parameter;
        m_curSelectDayList.Clear();
        this.listNode.Clear();
        this.m_sortList.Clear();

        // Object.Destroy is deferred until the end of the frame. The children stay in place while
        // indexed, so this loop visits every old row.
        for (i = 0; i < m_list.childCount; i++)
        {
            UnityEngine.Object.Destroy(m_list.GetChild(i).gameObject);
        }

        // An aim is kept when both its day and its type match. For example, on day 2 with tab "3",
        // only rows with day 2 and type 3 are listed.
        for (i = 0; i < m_sevenlist.Length; i++)
        {
            if (m_sevenlist[i].day == day && m_sevenlist[i].type == int.Parse(go.name))
            {
                tf = rootTransform.Find("Anchor/Offset/ChangeTabBtn/" + go.name);
                var tabSelectSp = tf.FindChild("HighSprite").GetComponent<UISprite>();
                tabSelectSp.gameObject.SetActive(true);
                m_curSelectDayList.Add(m_sevenlist[i]);
                continue;
            }
        }
        // Rows are laid out in config order first, then SortItem moves them by state.
        DisplayList(m_curSelectDayList);
        SortItem();
        // The clicked tab is recorded last, so a later click on the same tab is ignored by the
        // guard above.
        m_selecTab = go;
    }
    /// <summary>
    /// Runs a countdown tick at most once per m_endWaitTime seconds while time remains.
    /// </summary>
    private void Update()
    {
        if (m_lastTime > 0 && m_endInitTime < Time.time)
        {
            CountDown(ref m_lastTime, ref m_days, ref m_hour, ref m_minite, ref m_seconds, m_Residualtime);
            // Schedules the next tick from now, so a slow frame delays later ticks rather than
            // bunching them together.
            m_endInitTime = Time.time + m_endWaitTime;
        }
    }
    /// <summary>
    /// Builds or reuses the seven day tabs and selects day 1. This fills the list and sets
    /// m_curSelect.
    /// </summary>
    void InitDailyList()
    {
        if (m_sevenlist == null)
        {
            return;
        }

        // The first child of the ChangeButton grid serves as the template. Without the grid or the
        // template, no tabs are built.
        Transform grid = rootTransform.FindChild("Anchor/Offset/ChangeButton");
        Transform template = grid == null ? null : grid.GetChild(0);
        if (grid == null || template == null)
        {
            return;
        }
        UISprite background = template.FindChild("Background").GetComponent<UISprite>();
        // Tab spacing is the background height plus a 3-pixel gap. For example, a height of 72
        // gives 75, which puts day 3 at y = -150.
        m_itemHeight = background.height + 3;
        int i = 0;
        for (i = 0; i < m_sevenday; i++)
        {
            GameObject go = null;
            // Existing grid children are reused in order, and only missing tabs are cloned from
            // the template.
            if (i < grid.childCount)
            {
                go = grid.GetChild(i).gameObject;
            }
            else
            {
                go = NGUITools.AddChild(grid.gameObject, template.gameObject);
            }
            // Tabs are named "1" to "7". ReffushPanelState parses these names back into day
            // numbers.
            go.name = (i + 1) + "";
            this.m_tabBtnList.Add(go.transform);
            UILabel btnTitle = go.transform.FindChild("Label").GetComponent<UILabel>();
            UILabel hBtnTitle = go.transform.FindChild("HighSprite/Label").GetComponent<UILabel>();
            UISprite hightSp = go.transform.FindChild("HighSprite").GetComponent<UISprite>();
            Transform Vfx = go.transform.FindChild("Vfx");
            Vfx.gameObject.SetActive(false);
            if ((bool)btnTitle && (bool)hBtnTitle)
            {
                btnTitle.text = string.Format(TextManager.GetText_S(TextDef.checkIn_sevenDay), i + 1);
                hBtnTitle.text = string.Format(TextManager.GetText_S(TextDef.checkIn_sevenDay), i + 1);
            }

            go.transform.localPosition = new Vector3(0f, (float)(-i * m_itemHeight), 0f);
            go.SetActive(true);
            UIEventListener _btnClickLister = UIEventListener.Get(go);
            _btnClickLister.onClick = OnClick_Tab;
            // The listener parameter stores the day number, which OnClick_Tab, onClickTabHandler
            // and ReffushRedPoint read back.
            _btnClickLister.parameter = i + 1;

            // Day 1 starts selected with the first category tab. Its highlight is forced visible
            // and OnClick_Tab fills the list.
            if (i == 0)
            {
                m_selecTab = m_TitleBtn_0.gameObject;
                go.GetComponent<UIToggle>().value = true;
                hightSp.alpha = 1;
                // This must run before the ReffushRedPoint call below, because that call reads
                // m_curSelect. m_curSelect is still null until OnClick_Tab sets it.
                OnClick_Tab(go);
            }
            else
            {
                // Other tabs show their highlight only if their toggle is already on.
                hightSp.alpha = go.GetComponent<UIToggle>().value == true ? 1 : 0;
            }

            // Red points are computed only for unlocked days. Locked days keep the Vfx hidden as
            // set above.
            if (i + 1 <= m_curDay)
            {
                ReffushRedPoint(go.transform, i + 1);
            }
        }
    }

    /// <summary>
    /// Handles a day tab click. An unlocked day resets to category 1 and rebuilds the list. A
    /// locked day keeps the current selection and opens a preview of its aims.
    /// </summary>
    void OnClick_Tab(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Clicking the already selected day does nothing.
        if (m_curSelect == go)
        {
            return;
        }
        UIEventListener _btnClickLister = go.GetComponent<UIEventListener>();
        int day = (int)_btnClickLister.parameter;

        // Unlocked means day ≤ m_curDay. For example, with m_curDay 2, day 3 goes to the preview
        // branch.
        if (day <= m_curDay)
        {
            m_curSelectDayList.Clear();
            this.listNode.Clear();
            this.m_sortList.Clear();
            int i = 0;
            // Every day switch shows category 1 highlighted and the other two plain.
            for (i = 0; i < 3; i++)
            {
                var tf = rootTransform.Find("Anchor/Offset/ChangeTabBtn/" + (i+1));
                UISprite hightSp = tf.FindChild("HighSprite").GetComponent<UISprite>();
                if (i == 0)
                {
                    hightSp.gameObject.SetActive(true);
                }
                else
                {
                    hightSp.gameObject.SetActive(false);
                }
            }
            // Old rows are queued for destruction. They remain until the end of the frame, so
            // index access stays valid here.
            for (i = 0; i < m_list.childCount; i++)
            {
                UnityEngine.Object.Destroy(m_list.GetChild(i).gameObject);
            }

            // One pass over the aims of this day does two things. It names the three category tabs
            // from the aims of types 1, 2 and 3, and it collects only the type 1 aims for the
            // initial list.
            for (i = 0; i < m_sevenlist.Length; i++)
            {
                if (m_sevenlist[i].day == day)
                {
                    // If several aims of the day share a type, the tab caption ends up with the
                    // name of the last one.
                    if (m_sevenlist[i].type == 1)
                    {                        
                        m_label_0.text = m_sevenlist[i].name;
                        m_HighSpritelabel_0.text = m_sevenlist[i].name;
                        m_curSelectDayList.Add(m_sevenlist[i]);
                        m_selecTab = m_TitleBtn_0.gameObject;
                    }
                    else if (m_sevenlist[i].type == 2)
                    {
                        m_label_1.text = m_sevenlist[i].name;
                        m_HighSpritelabel_1.text = m_sevenlist[i].name;
                    }
                    else if (m_sevenlist[i].type == 3)
                    {
                        m_label_2.text = m_sevenlist[i].name;
                        m_HighSpritelabel_2.text = m_sevenlist[i].name;
                    }
                    continue;
                }
            }
            // The row list must be filled before m_curSelect changes, because the red point
            // refresh below reads the new selection.
            DisplayList(m_curSelectDayList);
            SortItem();

            // m_curSelect is set before ReffushRedPoint, which reads the day from it to decide
            // whether the category Vfx markers belong to this day.
            m_curSelect = go;
            ReffushRedPoint(m_curSelect.transform, day);
        }
        else
        {
            // For a locked day, only aims with preview > 0 are shown in AwardsShowPanel.
            List<Cfgseven_day_aim> curDayList = new List<Cfgseven_day_aim>();
            int i = 0;
            for (i = 0; i < m_sevenlist.Length; i++)
            {
                if (m_sevenlist[i].day == day &&m_sevenlist[i].preview>0)
                {
                    curDayList.Add(m_sevenlist[i]);
                }
            }
            // Undoes the toggle that the click switched on, and restores the toggle and highlight
            // of the current day tab, so the selection stays on the unlocked day.
            go.GetComponent<UIToggle>().value = false;
            var tabSp = go.transform.FindChild("HighSprite").GetComponent<UISprite>();
            tabSp.alpha = 0;
            m_curSelect.GetComponent<UIToggle>().value = true;
            var highsp = m_curSelect.transform.FindChild("HighSprite").GetComponent<UISprite>();
            highsp.alpha = 1;

            AwardsShowPanel.Open(curDayList);
        }
    }

    /// <summary>
    /// Creates one row per aim under m_list and fills its title, progress label, claim button and
    /// rewards. m_sortList must already be cleared, and aim ids must be unique, because
    /// Dictionary.Add throws on a repeated key.
    /// </summary>
    void DisplayList(List<Cfgseven_day_aim> ary)
    {
        if (ary == null)
        {
            return;
        }
        int i = 0;
        // Y is the row height, taken from the template's BoxCollider. firstY places the first row
        // at the top of the clip region.
        Y = m_node.GetComponent<BoxCollider>().size.y;
        // For example, a clip height of 400 and a row height of 100 give firstY = 149.9. The
        // second row then sits at 49.9.
        firstY = (m_list.GetComponent<UIPanel>().baseClipRegion.w - Y) / 2 - 0.1f;
        for (int j = 0; ary != null && j < ary.Count; j++)
        {
            int nodeId = ary[j].id;
            Transform node = null;
            // Each row is a fresh clone of the template. Rows from the previous day were queued
            // for destruction by the caller.
            GameObject newNode = UnityEngine.Object.Instantiate<GameObject>(m_node.gameObject);
            node = newNode.transform;
            // The row is named by aim id so that ReffushPanelState can find it and CompareInfo can
            // parse it back.
            node.name = nodeId.ToString();
            node.parent = m_list;
            node.localScale = Vector3.one;
            listNode.Add(node);
            node.localPosition = new Vector3(0f, firstY - (Y * i), 0f);
            node.gameObject.SetActive(true);
            // All three state markers start hidden. Conditional then shows the right one, unless
            // it returns early because m_conditions is null.
            Transform notGeted = node.Find("LeftInfo/NotGet");
            Transform active = node.Find("LeftInfo/CanGet");
            Transform geted = node.Find("LeftInfo/Geted");
            geted.gameObject.SetActive(false);
            active.gameObject.SetActive(false);
            notGeted.gameObject.SetActive(false);

            Transform titleLbl = node.Find("tagert/tagetTitle");
            titleLbl.GetComponent<UILabel>().text = ary[j].show;

            Transform curTargetNode = node.Find("tagert/curtaget");
            UILabel textlabel = curTargetNode.GetComponent<UILabel>();
            // Every row starts with sort state 2, and Conditional may raise it to 3 or lower it to
            // 1.
            m_sortList.Add(ary[j].id, 2);
            textlabel.text = "";

            // Conditional sets the marker, the progress text and the sort state from the current
            // conditions.
            Conditional(node, ary[j], textlabel);
            // The CanGet marker doubles as the claim button, and its parameter carries the aim for
            // OnButton.
            UIEventListener _btnClickLister = UIEventListener.Get(active.gameObject);
            _btnClickLister.parameter = ary[j];
            _btnClickLister.onClick = OnButton;

            // The reward icons are laid out inside the row's own List child.
            DisplayGift(node, ary[j]);
            i++;
        }
        // Scrolls back to the top after the rows change.
        m_list.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Turns on the given day tab's Vfx when any unclaimed aim of that day is met. If that day is
    /// the one shown, it also marks the matching category tabs. It only turns markers on, so
    /// callers must hide the day tab's Vfx first when refreshing.
    /// </summary>
    void ReffushRedPoint(Transform node, int day)
    {
        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions == null)
        {
            return;
        }
        int i = 0;

        // The day shown is read from m_curSelect, which must be set before this is called.
        UIEventListener _btnClickLister = m_curSelect.GetComponent<UIEventListener>();
        int Clickday = (int)_btnClickLister.parameter;
        // Category markers describe only the shown day. They are cleared only when refreshing that
        // day, so another day's refresh cannot touch them.
        if(Clickday == day)
        {
            for (i = 0; i < 3; i++)
            {
                var tf = rootTransform.Find("Anchor/Offset/ChangeTabBtn/" + (i + 1));
                var vfx = tf.FindChild("Vfx");
                vfx.gameObject.SetActive(false);
            }
        }
        // Shared with the branches below and reset for each condition. Any one condition that
        // passes for an aim is enough to light the markers.
        bool can = false;
        Transform Vfx = node.FindChild("Vfx");
        // Every aim of the day is checked against every condition that has args. The tests mirror
        // those in Conditional but set no text.
        for (int j = 0; j < m_sevenlist.Length; j++)
        {
            if (m_sevenlist[j].day == day)
            {
                Cfgseven_day_aim aim = m_sevenlist[j];
                for (i = 0; i < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions.Count; i++)
                {
                    can = false;
                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args != null)
                    {
                        // The branches are tried in order subType1, subType2, subType3. A
                        // condition whose type matches an earlier subtype never reaches the later
                        // branches.
                        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == aim.subType1)
                        {
                            // Types 1, 3 and 4 need every value in args1 to appear in the
                            // condition's args. For example, args1 {5,8} with args {5,8,9} gives
                            // matched 2, which counts as done.
                            if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 1 || Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 4 || Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 3)
                            {
                                int k = 0;
                                int matched = 0;
                                for (k = 0; k < aim.args1.Length; k++)
                                {
                                    for (int o = 0; o < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; o++)
                                    {
                                        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[o] == aim.args1[k])
                                        {
                                            matched++;
                                        }
                                    }
                                }
                                if (matched >= aim.args1.Length)
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] >= aim.args1[0])
                            {
                                can = true;
                            }
                            else
                            {
                                can = false;
                            }
                        }
                        else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == aim.subType2)
                        {
                            // Type 101 compares the cached player level with args2[0]. It ignores
                            // the condition's own args.
                            if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 101)
                            {
                                if (m_lplevel >= aim.args2[0])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 102)
                            {
                                // args2 is read as [quality, count] here, and a quality of -1
                                // counts every pet with IsLight. For example, [-1, 3] passes with
                                // three lit pets.
                                int colour = aim.args2[0];
                                int count = aim.args2[1];
                                int _count = 0;
                                for (int j1 = 0; j1 < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; j1++)
                                {
                                    if (colour == -1)
                                    {
                                        if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j1].IsLight)
                                        {
                                            _count++;
                                        }
                                    }
                                    else
                                    {
                                        if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j1].IsLight && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j1].Quality == colour) 
                                        {
                                            _count++;
                                        }
                                    }
                                }
                                if (_count >= count)
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 106)
                            {
                                // args2 is read as [index, count]. An index of -1 sums every entry
                                // of the args, and any other value reads args[index] (zero-based).
                                // For example, [1, 5] with args {2, 6} reads 6 and passes.
                                int item = aim.args2[0];
                                int count = aim.args2[1];
                                int _count = 0;
                                if (item == -1)
                                {
                                    for (int k = 0; k < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; k++)
                                    {
                                        _count += Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[k];
                                    }
                                }
                                else
                                {
                                    _count = Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[item];
                                }
                                if (_count >= count)
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 105)
                            {
                                // Passes when args[0] is non-zero and at most args2[0]. For
                                // example, 5 against 10 passes, while 0 never passes.
                                if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] <= aim.args2[0] && Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] != 0)
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else
                            {
                                // Any other subType2 passes when args[0] reaches args2[0].
                                if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] >= aim.args2[0])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                        }
                        else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == aim.subType3)
                        {
                            // The subType3 tests mostly count entries that reach args3[0] and pass
                            // when there are at least args3[1] of them.
                            if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 201)
                            {
                                int count = 0;
                                // Null entries in equipStarInfos are skipped when counting.
                                for (int k = 0; k < Singleton<EquipUpStarManager>.Instance.equipStarInfos.Length; k++)
                                {
                                    if (Singleton<EquipUpStarManager>.Instance.equipStarInfos[k] != null && Singleton<EquipUpStarManager>.Instance.equipStarInfos[k].m_level >= aim.args3[0])
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 202)
                            {
                                int count = 0;
                                for (int k = 0; k < Singleton<EquipRefiningManager>.Instance.equipRefines.Count; k++)
                                {
                                    if (Singleton<EquipRefiningManager>.Instance.equipRefines[k] != null && Singleton<EquipRefiningManager>.Instance.equipRefines[k].m_level >= aim.args3[0])
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 203)
                            {
                                // Index -1 sums all args. Any other index sums from position item
                                // - 1 to the end. For example, item 2 with args {2, 3, 4} gives 3
                                // + 4 = 7.
                                int item = aim.args3[0];
                                int count = aim.args3[1];
                                int _count = 0;
                                if (item == -1)
                                {
                                    for (int k = 0; k < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; k++)
                                    {
                                        _count += Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[k];
                                    }
                                }
                                else
                                {
                                    for (int k = item - 1; k < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; k++)
                                    {
                                        _count += Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[k];
                                    }
                                   
                                }
                                if (_count >= count)
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 205)
                            {
                                // Type 205 uses the closet level cached at load.
                                if (m_wingLevel >= aim.args3[0])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 206)
                            {
                                int count = 0;
                                for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                                {
                                    // Only pets with IsLight count toward types 206, 207 and 208,
                                    // compared by level, Star and reBorn respectively.
                                    if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight && (long)(ulong)Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].level >= aim.args3[0] )
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 207)
                            {
                                int count = 0;
                                for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                                {
                                    if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].Star >= aim.args3[0])
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 208)
                            {
                                int count = 0;
                                for (int k = 0; k < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; k++)
                                {
                                    if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].IsLight && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[k].reBorn >= aim.args3[0])
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 209)
                            {
                                int count = 0;
                                // Types 209 and 210 count the condition's own args entries that
                                // reach args3[0].
                                for (int k = 0; k < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; k++)
                                {
                                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[k] >= aim.args3[0])
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                            else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 210)
                            {
                                int count = 0;
                                for (int k = 0; k < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; k++)
                                {
                                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[k] >= aim.args3[0])
                                    {
                                        count++;
                                    }
                                }
                                if (count >= aim.args3[1])
                                {
                                    can = true;
                                }
                                else
                                {
                                    can = false;
                                }
                            }
                        }
                        // An aim with no subtypes at all counts as met for every condition that
                        // has args.
                        if (aim.subType1 == 0 && aim.subType2 == 0 && aim.subType3 == 0)
                        {
                            can = true;
                        }
                        if (can)
                        {
                            // Already claimed aims never light a marker. A null m_alreadyReward
                            // means nothing has been claimed.
                            if (Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward == null || (Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward != null &&
                                 !Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward.Contains((ushort)aim.id)))
                            {
                                Vfx.gameObject.SetActive(true);

                                // The category marker is chosen by aim.type, 1 to 3, but only when
                                // the aim belongs to the day currently shown.
                                if (Clickday == aim.day)
                                {
                                    if (aim.type == 1)
                                    {
                                        var tf = m_TitleBtn_0.FindChild("Vfx");
                                        tf.gameObject.SetActive(true);
                                    }
                                    else if (aim.type == 2)
                                    {
                                        var tf = m_TitleBtn_1.FindChild("Vfx");
                                        tf.gameObject.SetActive(true);
                                    }
                                    else if (aim.type == 3)
                                    {
                                        var tf = m_TitleBtn_2.FindChild("Vfx");
                                        tf.gameObject.SetActive(true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides one row's state and writes its progress text, if any. The result goes to both the
    /// markers and m_sortList. It returns without changes when m_conditions is null.
    /// </summary>
    void Conditional(Transform node, Cfgseven_day_aim aim, UILabel textlabel)
    {
        int i = 0;
        bool can = false;
        bool geted = false;
        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions == null)
        {
            return;
        }

        Transform notGeted = node.Find("LeftInfo/NotGet");
        Transform active = node.Find("LeftInfo/CanGet");
        Transform get = node.Find("LeftInfo/Geted");
        // A claimed aim shows Geted, gets sort state 1 and returns at once, so no condition is
        // evaluated for it.
        if (Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward != null)
        {
            for (i = 0; i < Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward.Count; i++)
            {
                if (Singleton<ThirtyDaysLandingManager>.Instance.m_alreadyReward[i] == aim.id)
                {
                    geted = true;
                    get.gameObject.SetActive(geted);
                    notGeted.gameObject.SetActive(!geted);
                    active.gameObject.SetActive(!geted);
                    m_sortList[aim.id] = 1;
                    return;
                }
            }
        }
        // can is not reset between conditions. The last condition whose type matches one of the
        // aim's subtypes decides the row, and non-matching conditions leave it unchanged.
        for (i = 0; i < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions.Count; i++)
        {
            if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args != null)
            {
                // The branch order matches ReffushRedPoint: subType1, then subType2, then
                // subType3.
                if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == aim.subType1)
                {
                    // Types 1, 3 and 4 test membership with the same counting as ReffushRedPoint.
                    // Other subType1 values compare args[0] with args1[0].
                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 1 || Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 4 || Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 3)
                    {
                        int k = 0;
                        int matched = 0;
                        for (k = 0; k < aim.args1.Length; k++)
                        {
                            for (int o = 0; o < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; o++)
                            {
                                if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[o] == aim.args1[k])
                                {
                                    matched++;
                                }
                            }
                        }
                        if (matched >= aim.args1.Length)
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] >= aim.args1[0])
                    {
                        can = true;
                    }
                    else
                    {
                        can = false;
                    }
                }
                else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == aim.subType2)
                {
                    // The NGUI colour tags make the goal green when it is reached and red
                    // otherwise. For example, level 30 against a goal of 40 shows "(30/40)" with
                    // 40 in red.
                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 101)
                    {
                        string goalText = "";
                        if (m_lplevel >= aim.args2[0])
                        {
                            goalText = "[00ff00]" + aim.args2[0] + "[-]";
                            can = true;
                        }
                        else
                        {
                            goalText = "[ff0000]" + aim.args2[0] + "[-]";
                            can = false;
                        }
                        textlabel.text = "(" + m_lplevel + "/" + goalText + ")";
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 102)
                    {
                        // Counts lit pets, of quality args2[0] unless that value is -1, against
                        // args2[1]. It shows "(count/goal)".
                        int colour = aim.args2[0];
                        int count = aim.args2[1];
                        int _count = 0;
                        for (int j = 0; j < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; j++)
                        {
                            if (colour == -1)
                            {
                                if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].IsLight)
                                {
                                    _count++;
                                }
                            }
                            else
                            {
                                if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].IsLight && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].Quality == colour)
                                {
                                    _count++;
                                }
                            }
                        }
                        string goalText = "";
                        if (_count >= aim.args2[1])
                        {
                            goalText = "[00ff00]" + aim.args2[1] + "[-]";
                            can = true;
                        }
                        else
                        {
                            goalText = "[ff0000]" + aim.args2[1] + "[-]";
                            can = false;
                        }
                        textlabel.text = "(" + _count + "/" + goalText + ")";
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 106)
                    {
                        // Same [index, count] reading as in ReffushRedPoint. The summed or indexed
                        // value is shown against args2[1].
                        int item = aim.args2[0];
                        int count = aim.args2[1];
                        int _count = 0;
                        if (item == -1)
                        {
                            for (int j = 0; j < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; j++)
                            {
                                _count += Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[j];
                            }
                        }
                        else
                        {
                            // A non-negative index reads that single zero-based entry of the args.
                            _count = Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[item];
                        }
                        string goalText = "";
                        if (_count >= aim.args2[1])
                        {
                            goalText = "[00ff00]" + aim.args2[1] + "[-]";
                            can = true;
                        }
                        else
                        {
                            goalText = "[ff0000]" + aim.args2[1] + "[-]";
                            can = false;
                        }
                        textlabel.text = "(" + _count + "/" + goalText + ")";
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 105)
                    {
                        // The text for type 105 is set only when args[0] is non-zero. Otherwise
                        // the label stays empty, as DisplayList left it.
                        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] != 0)
                        {
                            textlabel.text = string.Format(TextManager.GetText_S(TextDef.day_aim_pvp), Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0]);
                        }
                        // Reached when args[0] is non-zero and not above args2[0].
                        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] <= aim.args2[0] && Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] != 0)
                        {
                            can = true;
                        }
                        else
                        {
                           
                            can = false;
                        }                      
                    }
                    else
                    {
                        // For any other subType2, the progress text shows args[0] against the goal
                        // args2[0].
                        string goalText = "";
                        if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] >= aim.args2[0])
                        {
                            goalText = "[00ff00]" + aim.args2[0] + "[-]";
                            can = true;
                        }
                        else
                        {
                            goalText = "[ff0000]" + aim.args2[0] + "[-]";
                            can = false;
                        }
                        textlabel.text = "(" + Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[0] + "/" + goalText + ")";
                    }
                }
                else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == aim.subType3)
                {
                    // The subType3 branches set can but never write progress text, so those rows
                    // keep an empty label.
                    if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 201)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<EquipUpStarManager>.Instance.equipStarInfos.Length; j++)
                        {
                            if (Singleton<EquipUpStarManager>.Instance.equipStarInfos[j] != null && Singleton<EquipUpStarManager>.Instance.equipStarInfos[j].m_level >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 202)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<EquipRefiningManager>.Instance.equipRefines.Count; j++)
                        {
                            if (Singleton<EquipRefiningManager>.Instance.equipRefines[j] != null && Singleton<EquipRefiningManager>.Instance.equipRefines[j].m_level >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 203)
                    {
                        int item = aim.args3[0];
                        int count = aim.args3[1];
                        int _count = 0;
                        if (item == -1)
                        {
                            for (int j = 0; j < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; j++)
                            {
                                _count += Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[j];
                            }
                        }
                        else
                        {
                            // Sums from the one-based position item to the end of the args. For
                            // example, item 1 sums every entry.
                            for (int j = item - 1; j < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; j++)
                            {
                                _count += Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[j];
                            }

                        }
                        if (_count >= count)
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 205)
                    {
                        if (m_wingLevel >= aim.args3[0])
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 206)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; j++)
                        {
                            if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].IsLight && (long)(ulong)Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].level >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 207)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; j++)
                        {
                            if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].IsLight && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].Star >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 208)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<MountAndPet.MAndPManager>.Instance.MAPetList.Count; j++)
                        {
                            if (Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].IsLight && Singleton<MountAndPet.MAndPManager>.Instance.MAPetList[j].reBorn >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {                           
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 209)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; j++)
                        {
                            if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[j] >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {

                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                    else if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_type == 210)
                    {
                        int count = 0;
                        for (int j = 0; j < Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args.Count; j++)
                        {
                            if (Singleton<ThirtyDaysLandingManager>.Instance.m_conditions[i].m_args[j] >= aim.args3[0])
                            {
                                count++;
                            }
                        }
                        if (count >= aim.args3[1])
                        {
                            can = true;
                        }
                        else
                        {
                            can = false;
                        }
                    }
                }
            }
        }

        // An aim without subtypes is always claimable once m_conditions exists.
        if (aim.subType1 == 0 && aim.subType2 == 0 && aim.subType3 == 0)
        {
            can = true;
        }
        // Exactly one of NotGet and CanGet is shown. Geted is hidden because claimed aims returned
        // earlier.
        get.gameObject.SetActive(false);
        notGeted.gameObject.SetActive(!can);
        active.gameObject.SetActive(can);
        // A met aim gets state 3 so it sorts first, and an unmet aim gets 2.
        m_sortList[aim.id] = (can == true ? 3 : 2);
    }



    /// <summary>
    /// Lays out coin rewards first, then item rewards, as icons in the row's List. Each entry is a
    /// pair of [id, count].
    /// </summary>
    private void DisplayGift(Transform node, Cfgseven_day_aim aim)
    {
        Transform rewardList = node.Find("List");
        int index = 0;
        // Coin ids go through getCoinItemId to become item ids. For example, two coins and one
        // item are placed at x 0, -90 and -180.
        for (int i = 0; i < aim.rewardCoin.Length; i++)
        {
            // index advances even when showRewardItemList shows no icon, so such a reward leaves
            // an empty slot.
            showRewardItemList(rewardList,Singleton<ThirtyDaysLandingManager>.Instance.getCoinItemId(aim.rewardCoin[i][0]), (uint)aim.rewardCoin[i][1], index);
            index++;
        }
        for (int i = 0; i < aim.rewardItem.Length; i++)
        {
            showRewardItemList(rewardList, aim.rewardItem[i][0], (uint)aim.rewardItem[i][1], index);
            index++;
        }
    }

    /// <summary>
    /// Switches a row to the claimed look by showing only Geted.
    /// </summary>
    private void UpdateOne(Transform node)
    {
        Transform NotGet = node.Find("LeftInfo/NotGet");
        Transform CanGet = node.Find("LeftInfo/CanGet");
        Transform Geted = node.Find("LeftInfo/Geted");
        CanGet.gameObject.SetActive(false);
        NotGet.gameObject.SetActive(false);
        Geted.gameObject.SetActive(true);             
    }

    /// <summary>
    /// Sends the reward request for the aim stored on the clicked CanGet marker. The row does not
    /// change here. ReffushPanelState updates it later.
    /// </summary>
    void OnButton(GameObject go)
    {
        Cfgseven_day_aim aim = (Cfgseven_day_aim)go.GetComponent<UIEventListener>().parameter;
        U2GS_SevenDayAimReward_Request request = new U2GS_SevenDayAimReward_Request();
        // The aim id is narrowed to ushort for the request.
        request.m_id = (ushort)aim.id;
        Networker.Instance.SendMessage(request);
    }

    /// <summary>
    /// Advances the countdown by one second and redraws the label. The parts borrow from the next
    /// larger unit. For example, 1 day 00:00:00 becomes 0 days 23:59:59.
    /// </summary>
    private void CountDown(ref ulong time, ref ulong days, ref ulong hours, ref ulong minutes, ref ulong seconds, UILabel textCountdown, string titleName = "")
    {
        // time and the parts are decremented separately. The label shows the parts, while time
        // decides when the end text appears.
        time -= 1;
        // The parts are ulong, so "<= 0" means equal to zero. When every part is zero, the method
        // returns before redrawing.
        if (seconds <= 0)
        {
            if (minutes <= 0)
            {
                if (hours <= 0)
                {
                    if (days <= 0)
                    { return; }
                    else
                    { days--; hours = 23; minutes = 59; seconds = 59; }
                }
                else
                { hours--; minutes = 59; seconds = 59; }
            }
            else
            { minutes--; seconds = 59; }
        }
        else
        { seconds--; }
        string newDays = days.ToString();
        // Hours and minutes are padded to two digits, for example 7 becomes "07", while days are
        // not. Seconds are counted but not shown.
        string newHourse = hours < 10 ? "0" + hours : hours.ToString();
        string newMinutes = minutes < 10 ? "0" + minutes : minutes.ToString();
        string timerandor = TextManager.GetText_S(TextDef.day_aim_last);
        textCountdown.text = titleName + string.Format(timerandor, newDays, newHourse, newMinutes);
        // When time reaches zero, the end text replaces the countdown. Update then stops calling
        // this method because m_lastTime is 0.
        if (time <= 0)
        {
            textCountdown.text = TextManager.GetText_S(TextDef.day_aim_end);
        }
    }

    /// <summary>
    /// Marks aim id as claimed in the panel. If its row is shown, the row switches to Geted and the
    /// list is resorted. Then the Vfx of that aim's day tab is recomputed.
    /// </summary>
    public void ReffushPanelState(ushort id)
    {       
        // Only aims in the list currently shown have an entry here. Other ids skip the row update
        // and go straight to the red point refresh.
        if (m_sortList.ContainsKey(id))
        {
            m_sortList[id] = 1;
            // Finds the row by the id name that DisplayList gave it.
            var node = m_list.Find(id.ToString());
            UpdateOne(node);
            SortItem();
        }

        // The day tab is located through the config's day value for this id.
        var Aim = Cfgseven_day_aim.Get(id);
        if (Aim != null)
        {
            for (int i = 0; i < this.m_tabBtnList.Count; i++)
            {
                // Tab names "1" to "7" are parsed back into day numbers for matching.
                if (int.Parse(m_tabBtnList[i].name) == Aim.day)
                {
                    Transform Vfx = m_tabBtnList[i].FindChild("Vfx");
                    Vfx.gameObject.SetActive(false);
                    // The Vfx is hidden first, because ReffushRedPoint only turns it on. It lights
                    // again if another unclaimed aim of that day is still met.
                    ReffushRedPoint(m_tabBtnList[i], Aim.day);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Creates one reward icon under parent at slot index. It is clickable and opens item tips.
    /// </summary>
    void showRewardItemList(Transform parent, int itemID, uint num, int index)
    {
        Goods.ItemInfo itemInfo = new Goods.ItemInfo();
        itemInfo.m_id = (uint)itemID;
        itemInfo.isBind = true;
        itemInfo.m_count = num;
        Goods.GoodsInfoBase itemInfoBase = itemInfo;
        Cfgitem itemTable = null;
        GameObject iconGo = null;
        // Only ids below 30000 with an entry in Cfgitem get an icon. Any other id returns without
        // creating anything.
        bool showNormalItem = itemID < 30000;
        if (showNormalItem)
        {
            itemTable = Cfgitem.GetFromDict(itemID);
        }
        if ((showNormalItem && itemTable != null))
        {
            iconGo = ItemSet.SetItem(parent.gameObject, itemTable, num, true, false, false, false);
        }
        if (itemTable == null)
        {
            return;
        }
        iconGo.gameObject.name = itemID.ToString();
        iconGo.transform.localScale = Vector3.one;
        // Icons step 90 units to the left per slot. For example, slot 2 sits at x = -180.
        iconGo.transform.localPosition = new Vector3(-index * 90, 0f, 0f);
        // The 100 by 100 BoxCollider lets NGUI deliver clicks to the icon.
        BoxCollider boxCollider = iconGo.AddComponent<BoxCollider>();
        boxCollider.size = new Vector3(100f, 100f, 0f);
        // The item id is stored on the icon for OnSelected to read back.
        UICustomDataHolder.Get(iconGo.gameObject).data = (int)itemInfoBase.m_id;
        UIEventListener.Get(iconGo.gameObject).onClick = OnSelected;
    
        // If the icon carries GoodsNodeInfo, UpdateData is called on it with two null arguments.
        GoodsNodeInfo goodsNodeInfo = iconGo.GetComponent<GoodsNodeInfo>();
        if (goodsNodeInfo != null)
        {
            goodsNodeInfo.UpdateData(null, null);              
        }
    }

    /// <summary>
    /// Shows item tips for a clicked reward icon.
    /// </summary>
    private void OnSelected(GameObject go)
    {
        if (go != null)
        {
            int id = (int)UICustomDataHolder.Get(go).data;
            // Only positive ids open tips.
            if (id > 0)
            {
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(id, go);
            }
        }
    }

    /// <summary>
    /// firstY is the top row's y position and Y is the row height. DisplayList sets both and
    /// SortItem reuses them.
    /// </summary>
    float firstY = 0;
    float Y = 0;
    /// <summary>
    /// Orders the rows by state with CompareInfo, then moves them into consecutive slots starting
    /// from firstY.
    /// </summary>
    private void SortItem()
    {
        listNode.Sort(CompareInfo);
        for (int i = 0; i < listNode.Count; i++)
        {
            // Only the y position changes. For example, with firstY 149.9 and Y 100, the third row
            // goes to -50.1.
            listNode[i].localPosition = new Vector3(listNode[i].localPosition.x, firstY - (Y * i), 0f);
        }   
    }
    /// <summary>
    /// Sorts rows with higher state first: claimable (3), then not met (2), then claimed (1).
    /// Within one state, smaller ids come first. If either id lacks an entry, the rows compare as
    /// equal.
    /// </summary>
    private int CompareInfo(Transform a, Transform b)
    {
        // Row names are aim ids. byte.Parse accepts only values from 0 to 255.
        byte idA = byte.Parse(a.name);
        byte idB = byte.Parse(b.name);
        int aType = 0;
        int bType = 0;
        if (m_sortList.TryGetValue(idA,out aType)&& m_sortList.TryGetValue(idB,out bType))
        {
            // Returning 1 puts a after b. For example, state 2 against 3 moves the claimable row
            // up.
            if (bType > aType)
            {
                return 1;
            }
            else if (bType < aType)
            {
                return -1;
            }
            else
            {
                // For equal states, a smaller a comes first, and any other order returns 0.
                if (idB > idA)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }                
            }
        }
        return 0;
    }


    /// <summary>
    /// 调用父类的Close()函数后，会执行OnPreDestroy()函数，子类可重写此函数进行关闭处理
    /// </summary>
    protected override void OnPreDestroy()
    {
    }
}
