/*
 * Lists nearby players from FriendsManager as rows, filtered by two sex toggles, and shows the
 * same players as markers on an AMapPlugin map. OnUIResLoaded finds the widgets, wires the toggle
 * and button clicks, runs Init to read the GPS state and build the first list, and subscribes to
 * head-picture downloads, friend-list updates and app resume. Each list rebuild destroys every
 * row, recreates them from m_LBSFriendsList and records each row's head in m_teamList, so
 * OnPicDownloadHandler can swap in a downloaded picture later. Opening the map needs GPS; the
 * map's open and close callbacks flip m_LBSMapisOpen, which gates all marker work, and zoom
 * changes pick a distance level that UpdateLBSShow turns into added, updated or removed markers.
 * OnPreDestroy undoes the subscriptions and frees the textures.
 */
using System.Collections.Generic;
using Locale;
using Network.Messages;
using UnityEngine;

public class LBSFriendsPanel : UIScene
{
    Transform m_openGPSBtn;
    Transform m_GPSSelect;
    Transform m_maleBtn;
    Transform m_maleSelect;
    Transform m_femaleBtn;
    Transform m_femaleSelect;
    Transform m_OpenLBSBtn;
    UIPanel m_panel;
    UIGrid m_grid;
    Transform m_clone;
    Transform m_None;
    UISprite mTemUsedSpriteByAMap;
    /// <summary>
    /// tex2d is reused to decode each role's face bytes, and mDefaulHead receives the rendered
    /// fallback head; both are destroyed in OnPreDestroy.
    /// </summary>
    Texture2D tex2d, mDefaulHead;
    /// <summary>
    /// Created only on the first fallback head, sized from the scratch sprite, and reused for every
    /// later fallback.
    /// </summary>
    RenderTexture mTemRT;
    /// <summary>
    /// Only ChangeGPS sets this; it gates UpdateList and decides whether OpenLBS opens the map or
    /// shows the GPS prompt.
    /// </summary>
    bool m_GPSisOpen = false;
    /// <summary>
    /// Set by OpenMapDelegate and cleared by CloseMapDelegate; while false, UpdateLBSPos and
    /// CreateOrUpdateLBSMapInfo return at once.
    /// </summary>
    public bool m_LBSMapisOpen = false;
    private SelectSexType m_selectSexType = SelectSexType.All;
    /// <summary>
    /// Replaced by reference with lists from FriendsManager; when GetLBSList finds no entry for
    /// m_ShowDis, TryGetValue sets it to null and the rebuild shows the empty marker.
    /// </summary>
    List<LBSRole> m_LBSFriendsList = new List<LBSRole>();
    /// <summary>
    /// The roles that currently have a marker on the map; UpdateLBSShow matches them against fresh
    /// data by m_name.
    /// </summary>
    List<LBSRole> ShowLBSMapFriendsList = new List<LBSRole>();
    /// <summary>
    /// Role id and row headBg pairs for the rows now on screen; cleared at the start of every
    /// rebuild.
    /// </summary>
    List<NewFriendChatPanel.ChatInfoTrans> m_teamList = new List<NewFriendChatPanel.ChatInfoTrans>();
    public static int m_ShowDis = 999;
    /// <summary>
    /// Thresholds must stay in ascending order, because GetLBSDisLevel takes the first one above
    /// the visible height.
    /// </summary>
    public static int[] m_LBSDisLevel = new int[5] { 500, 1000, 2000, 5000, 10000 };
    /// <summary>
    /// Static, so it is shared by every instance; CloseMapDelegate resets it to 0.
    /// </summary>
    public static int m_lbsdisIndex = 0;

    //数据部分
    private enum SelectSexType
    {
        /// <summary>
        /// Male is 1, so Female is 2 and All is 3; these are only compared with each other, while
        /// LBSRole.m_sex uses 1 and 0.
        /// </summary>
        Male = 1,
        Female,
        All,
    }

#region open/close
    /// <summary>
    /// The widget lookups have to come before Init, because Init toggles m_GPSSelect, m_maleSelect
    /// and m_femaleSelect and rebuilds rows from m_clone.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        m_openGPSBtn = transform.FindChild("Offect/Toggles/OPenGPS");
        m_GPSSelect = transform.FindChild("Offect/Toggles/OPenGPS/Check");
        m_maleBtn = transform.FindChild("Offect/Toggles/Male");
        m_maleSelect = m_maleBtn.FindChild("Check");
        m_femaleBtn = transform.FindChild("Offect/Toggles/Female");
        m_femaleSelect = m_femaleBtn.FindChild("Check");
        m_OpenLBSBtn = transform.FindChild("Offect/OpenLBSBtn");
        m_panel = transform.FindChild("Offect/Panel").GetComponent<UIPanel>();
        m_grid = transform.FindChild("Offect/Panel").GetComponent<UIGrid>();
        m_clone = transform.FindChild("Offect/tmp");
        m_None = transform.FindChild("Offect/None");
        // The enum is stored boxed in the listener and unboxed again in
        // ChangeSelectSex(GameObject).
        UIEventListener.Get(m_maleBtn.gameObject).parameter = SelectSexType.Male;
        UIEventListener.Get(m_maleBtn.gameObject).onClick += ChangeSelectSex;
        UIEventListener.Get(m_femaleBtn.gameObject).parameter = SelectSexType.Female;
        UIEventListener.Get(m_femaleBtn.gameObject).onClick += ChangeSelectSex;
        UIEventListener.Get(m_openGPSBtn.gameObject).onClick += OnClickGPSBtn;
        UIEventListener.Get(m_OpenLBSBtn.gameObject).onClick += OpenLBS;
        Init();
        Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
        Singleton<FriendsManager>.Instance.onUpdateFriendList += UpdateListDelegate;
        PlatformInterface.callback_onResume += onResume;

        //显示的图片要有一个锚点在原始图片
        GameObject scratchGo = new GameObject("temUsedSpriteByAMap");
        scratchGo.transform.parent = transform.FindChild("Offect");
        scratchGo.transform.position = new Vector3(100000, 10000, 0);
        mTemUsedSpriteByAMap = scratchGo.AddComponent<UISprite>();//临时图片只用一次，保证最好不是中心锚点
        // LoadImage on tex2d resizes it to the decoded image, so 200x200 is only its starting
        // size; mDefaulHead is overwritten by copies of mTemRT.
        mDefaulHead = new Texture2D(100, 100);
        tex2d = new Texture2D(200, 200);
    }

    void Init()
    {
        ChangeGPS();
        ChangeSelectSex();
    }

    /// <summary>
    /// With GPS off nothing is re-read and the current rows stay as they are.
    /// </summary>
    public void UpdateList()
    {
        if (m_GPSisOpen)
        {
            GetLBSList();
            UpdateLBSFriendsList();
        }
    }
    /// <summary>
    /// The friend list passed in is ignored; the event only triggers a refresh of the nearby list.
    /// </summary>
    void UpdateListDelegate(List<Network.Messages.Friend2InfoSimple> list)
    {
        UpdateList();
    }

    /// <summary>
    /// This relies on the child count being current, which the DestroyImmediate loop in the rebuild
    /// guarantees.
    /// </summary>
    public void UpdateNone()
    {
        if (m_panel.transform.childCount > 0)
            m_None.gameObject.SetActive(false);
        else
            m_None.gameObject.SetActive(true);
    }

    void GetLBSList()
    {
        // With an empty dictionary the old list is kept; otherwise it is replaced, even by null
        // when no entry exists for m_ShowDis.
        if (Singleton<FriendsManager>.Instance.m_LBSFriendsDic.Count > 0)
        {
            Singleton<FriendsManager>.Instance.m_LBSFriendsDic.TryGetValue(m_ShowDis, out m_LBSFriendsList);
        }
    }
    void UpdateLBSFriendsList()
    {
        m_teamList.Clear();
        // DestroyImmediate lowers childCount at once; with a deferred Destroy the count would stay
        // above zero for the rest of the frame and this loop would never end.
        while (m_panel.transform.childCount > 0)
            DestroyImmediate(m_panel.transform.GetChild(0).gameObject);

        if (m_LBSFriendsList == null || m_LBSFriendsList.Count <= 0)
        {
            UpdateNone();
            return;
        }

        List<LBSRole> showList = new List<LBSRole>();//用于显示的list
        for (int i = 0; i < m_LBSFriendsList.Count; i++)
        {
            LBSRole tmp = m_LBSFriendsList[i];
            // A role with m_sex 1 is hidden only by the Female filter, and one with 0 only by the
            // Male filter; any other m_sex value is never shown. For example, with Female
            // selected, a role with m_sex 0 is shown and one with m_sex 1 is not.
            if ((tmp.m_sex == 1 && m_selectSexType != SelectSexType.Female) || (tmp.m_sex == 0 && m_selectSexType != SelectSexType.Male))
            {
                showList.Add(tmp);
            }
        }

        for (int i = 0; i < showList.Count; i++)
        {
            LBSRole data = showList[i];
            GameObject rowGo = NGUITools.AddChild(m_panel.gameObject, m_clone.gameObject);
            // The background shows on even rows only (0, 2, 4, ...), giving alternating stripes.
            rowGo.transform.FindChild("BgSpr").gameObject.SetActive(i % 2 == 0);
            UISprite headIcon = rowGo.transform.FindChild("headBg/headIcon").GetComponent<UISprite>();
            PlayerCareer.SetHeadIcon(data.m_race, data.m_sex, data.m_career, data.m_head, headIcon);
            rowGo.transform.FindChild("headBg/lv").GetComponent<UILabel>().text = data.m_level.ToString();
            UISprite careerSpr = rowGo.transform.Find("detail/career").GetComponent<UISprite>();
            if (careerSpr != null)
            {
                careerSpr.spriteName = PlayerCareer.GetCareerIcon(data.m_career, true);
            }
            UISprite sexSpr = rowGo.transform.Find("detail/sex").GetComponent<UISprite>();
            if (sexSpr)
            {
                sexSpr.spriteName = PlayerCareer.GetSexIcon(data.m_sex);
            }
            UILabel nameLabel = rowGo.transform.FindChild("detail/name").GetComponent<UILabel>();
            if (nameLabel != null)
            {
                nameLabel.text = data.m_name;
            }
            UILabel ServerLabel = rowGo.transform.Find("detail/ServerLabel").GetComponent<UILabel>();
            if (ServerLabel != null)
            {
                ServerLabel.text = data.m_server;
            }
            UILabel DistanceLabel = rowGo.transform.Find("detail/DistanceLabel").GetComponent<UILabel>();
            if (DistanceLabel != null)
            {
                DistanceLabel.text = data.m_dist.ToString();
            }
            UILabel PowerLabel = rowGo.transform.Find("detail/PowerLabel").GetComponent<UILabel>();
            if (PowerLabel != null)
            {
                PowerLabel.text = data.m_maxForceAll.ToString();
            }
            GameObject gvbtngo = rowGo.transform.Find("VisitBtn").gameObject;
            // The id is stored boxed as ulong, and both click handlers unbox it with the same
            // type.
            UIEventListener.Get(gvbtngo).parameter = data.m_id;
            UIEventListener.Get(gvbtngo).onClick += OnClickVisitBtn;

            //显示应该出现在预制中
            GameObject btngo = rowGo.transform.Find("AddBtn").gameObject;
            UIEventListener.Get(btngo).parameter = data.m_id;
            UIEventListener.Get(btngo).onClick += OnClickAddFriendBtn;
            // The add button is hidden for existing friends, and the visit button is then placed
            // at x 484 instead of 323 to take its place.
            btngo.SetActive(!Singleton<FriendsManager>.Instance.IsMyFriendByRoleId(data.m_id));
            gvbtngo.transform.localPosition = Singleton<FriendsManager>.Instance.IsMyFriendByRoleId(data.m_id) ? new Vector3(484, 0, 0) : new Vector3(323, 0, 0);
            gvbtngo.gameObject.SetActive(false);
            //创建完对象就要把头像下载出来

            NewFriendChatPanel.ChatInfoTrans createTrans = new NewFriendChatPanel.ChatInfoTrans(data.m_id, rowGo.transform.FindChild("headBg"));
            if (!m_teamList.Contains(createTrans))
            {
                m_teamList.Add(createTrans);
            }
            // Called at once so a picture that is already cached shows without waiting for a
            // download event.
            OnPicDownloadHandler(data.m_id);
        }
        // Runs once after all rows are added, so the grid lays them out in a single pass.
        m_grid.Reposition();
        UpdateNone();
    }

    void OnClickVisitBtn(GameObject go)
    {
        ulong roleId = (ulong)UIEventListener.Get(go).parameter;
        Network.Messages.U2GS_EnterHome req = new Network.Messages.U2GS_EnterHome();
        req.m_roleID = roleId;
        req.m_flag = 1;
        Network.Networker.Instance.SendMessage(req);
    }
    void OnClickAddFriendBtn(GameObject go)
    {
        ulong roleId = (ulong)UIEventListener.Get(go).parameter;
        Singleton<FriendsManager>.Instance.RequestAddFriend(roleId);
    }
    //打开GPS设置
    void OnClickGPSBtn(GameObject go)
    {
        AMapPlugin.Interface.OpenGPSSetting();
    }

    /// <summary>
    /// Without GPS this shows a message box whose confirm button opens the GPS settings, and
    /// returns. With GPS it opens the map, starts a one-second position poll, registers the close
    /// callback and asks FriendsManager to start LBS.
    /// </summary>
    void OpenLBS(GameObject go)
    {
        if (!m_GPSisOpen)
        {
            ButtonInformation ok = new ButtonInformation();
            ok.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.orphans_strings_15);
            ok.buttonFunc = delegate()
            {
                AMapPlugin.Interface.OpenGPSSetting();
            };
            ButtonInformation cancel = new ButtonInformation();
            cancel.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            string tipText = TextManager.GetText_S(TextDef.lbs_strings_1);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, tipText, ok, cancel, 0, MsgPriority.Low, true, true);
            return;
        }
        AMapPlugin.Interface.OpenMap(OpenMapDelegate);

        // The check keeps a second open from stacking another repeating invoke; the poll keeps
        // running after the map closes, but does nothing while m_LBSMapisOpen is false, and is
        // only cancelled in OnPreDestroy.
        if (!IsInvoking("UpdateLBSPos"))
        {
            InvokeRepeating("UpdateLBSPos", 0, 1.0f);
        }
        AMapPlugin.Interface.SetCloseMapCB(CloseMapDelegate);
        Singleton<FriendsManager>.Instance.InitLBS();
    }

    /// <summary>
    /// Each button click unchecks or re-checks its own sex. From All, clicking Male leaves Female
    /// only. From Female only, clicking Male goes back to All, while clicking Female again keeps
    /// Female.
    /// </summary>
    void ChangeSelectSex(GameObject go)
    {
        SelectSexType type = (SelectSexType)UIEventListener.Get(go).parameter;

        if (m_selectSexType == SelectSexType.All)
        {
            if (type == SelectSexType.Male)
            {
                m_selectSexType = SelectSexType.Female;
            }
            else
            {
                m_selectSexType = SelectSexType.Male;
            }
        }
        else
        {
            if (type != m_selectSexType)
            {
                m_selectSexType = SelectSexType.All;
            }
        }

        ChangeSelectSex();
    }
    /// <summary>
    /// Called every second; moves the local player's own marker to the plugin's current self
    /// location.
    /// </summary>
    void UpdateLBSPos()
    {
        if (!m_LBSMapisOpen)
            return;
        PelnoTra.LocalPlayer localplayer = PelnoTra.LPersistentData.localPlayer;
        AMapPlugin.Interface.UpdateMarker(localplayer.code, localplayer.GetProp_Name(), true, localplayer.GetProp_Level(), 0, AMapPlugin.Interface.GetSelfLocation());
    }

    /// <summary>
    /// Only updates the two checkmarks; the filtering itself happens in the rebuild called at the
    /// end.
    /// </summary>
    void ChangeSelectSex()
    {
        switch (m_selectSexType)
        {
            case SelectSexType.All:
                m_maleSelect.gameObject.SetActive(true);
                m_femaleSelect.gameObject.SetActive(true);
                break;
            case SelectSexType.Male:
                m_maleSelect.gameObject.SetActive(true);
                m_femaleSelect.gameObject.SetActive(false);
                break;
            case SelectSexType.Female:
                m_maleSelect.gameObject.SetActive(false);
                m_femaleSelect.gameObject.SetActive(true);
                break;
            default:
                break;
        }
        UpdateLBSFriendsList();
    }

    /// <summary>
    /// With GPS off the checkbox is cleared but the rows already built stay.
    /// </summary>
    void ChangeGPS()
    {
        m_GPSisOpen = AMapPlugin.Interface.GPSIsOpen();
        if (m_GPSisOpen)
        {
            m_GPSSelect.gameObject.SetActive(true);
            m_LBSFriendsList = Singleton<FriendsManager>.Instance.GetLBSList(m_ShowDis);
            UpdateLBSFriendsList();
        }
        else
        {
            m_GPSSelect.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Re-reading GPS state on resume lets the checkbox and list follow a change made outside the
    /// app.
    /// </summary>
    void onResume(string msg)
    {
        Debug.LogError("onResume:" + msg);
        if (transform != null)
        {
            ChangeGPS();
        }
    }

    /// <summary>
    /// The handlers added here are removed in CloseMapDelegate and again in OnPreDestroy.
    /// </summary>
    void OpenMapDelegate()
    {
        AMapPlugin.Interface.MarkerClickEvent += OnLBSMarkerClick;
        AMapPlugin.Interface.ScaleChangeEvent += OnScaleChangeDeletgate;
        m_LBSMapisOpen = true;
    }

    /// <summary>
    /// Clearing the shown list and resetting the level index means the next map session starts with
    /// no markers known.
    /// </summary>
    void CloseMapDelegate()
    {
        AMapPlugin.Interface.ClearAll();
        ShowLBSMapFriendsList.Clear();
        m_lbsdisIndex = 0;
        AMapPlugin.Interface.MarkerClickEvent -= OnLBSMarkerClick;
        AMapPlugin.Interface.ScaleChangeEvent -= OnScaleChangeDeletgate;
        m_LBSMapisOpen = false;
    }
    void OnLBSMarkerClick(string name)
    {
        Log("哈哈哈 我被点击了!" + name);
    }

    /// <summary>
    /// For example, at scale 0.5 with ScreenTool.height 1920 the height is 960, which gives level 1
    /// (1000); if the level was 0, GetLBSDisLevel returns false and markers are refreshed for 1000.
    /// </summary>
    void OnScaleChangeDeletgate(float scale)
    {
        if (!GetLBSDisLevel(GetLBSScreenHeight(scale)))
        {
            UpdateLBSShow(m_LBSDisLevel[m_lbsdisIndex]);
        }
    }
    /// <summary>
    /// First pass walks the shown markers: a fresh entry with the same name replaces it, is taken
    /// out of the fetched list and updates its marker; a shown marker with no match is removed from
    /// the map. Second pass creates markers for the fetched entries that are left.
    /// </summary>
    public void UpdateLBSShow(int dis)
    {
        var list = Singleton<FriendsManager>.Instance.GetLBSList(dis);
        var createlist = new List<LBSRole>();//新创建的列表元素
        Log(dis + "距离的数据！" + list.Count);
        if (list.Count > 0)
        {
            // Walks backwards so that RemoveAt does not skip the entry after the removed one.
            for (int i = ShowLBSMapFriendsList.Count - 1; i >= 0; i--)
            {
                var isFind = false;
                for (int y = list.Count - 1; y >= 0; y--)
                {
                    if (ShowLBSMapFriendsList[i].m_name.Equals(list[y].m_name))
                    {
                        isFind = true;
                        ShowLBSMapFriendsList[i] = list[y];
                        list.RemoveAt(y);
                    }
                }
                if (!isFind)
                {
                    Log("移除目标：" + ShowLBSMapFriendsList[i].m_name);
                    AMapPlugin.Interface.RemoveMarker(ShowLBSMapFriendsList[i].m_id);
                    ShowLBSMapFriendsList.RemoveAt(i);
                }
                else
                {
                    CreateOrUpdateLBSMapInfo(ShowLBSMapFriendsList[i], false);
                }
            }
            // Matched entries were already removed from the list, so the name check here only
            // stops two fetched entries with the same name from both getting markers.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var isFind = false;
                for (int y = ShowLBSMapFriendsList.Count - 1; y >= 0; y--)
                {
                    if (list[i].m_name.Equals(ShowLBSMapFriendsList[y].m_name))
                    {
                        isFind = true;
                    }
                }
                if (!isFind)
                {
                    Log("新增目标：" + list[i].m_name);
                    ShowLBSMapFriendsList.Add(list[i]);
                    createlist.Add(list[i]);
                    CreateOrUpdateLBSMapInfo(list[i]);
                }
            }
        }
        // When both the shown markers and the fetched data are empty, markers are created from the
        // panel's list instead. Nothing is created if m_LBSFriendsList is null.
        if ((ShowLBSMapFriendsList == null || ShowLBSMapFriendsList.Count == 0) && m_LBSFriendsList != null)
        {
            Log("ShowLBSMapFriendsList数据为空！");
            for (int i = m_LBSFriendsList.Count - 1; i >= 0; i--)
            {
                var create = new LBSRole();
                create = m_LBSFriendsList[i];
                ShowLBSMapFriendsList.Add(create);
                createlist.Add(create);
                CreateOrUpdateLBSMapInfo(create);
            }
        }
    }

    /// <summary>
    /// The head texture is chosen in this order: the cached picture, the role's decoded face bytes,
    /// then a career head rendered from the scratch sprite. Updates pass no texture, so a marker
    /// keeps the head it was created with.
    /// </summary>
    void CreateOrUpdateLBSMapInfo(LBSRole createlist, bool isCreate = true)
    {

        if (!m_LBSMapisOpen)
            return;

        var data = createlist;
        Log("创建界面内数据！" + data.m_id);
        Texture2D roleHead = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(data.m_id, true, true);
        if (roleHead == null)
        {
            // Without a cached picture, the role's own face bytes are decoded into the shared
            // tex2d. If m_face is empty, the default head is used instead.
            if (data.m_face != null && data.m_face.Count > 0)
            {
                // tex2d is shared, so each decode overwrites the head decoded by the previous
                // call.
                tex2d.LoadImage(data.m_face.ToArray());
                roleHead = tex2d;
            }
            // This branch is reached when the role has neither a cached picture nor face bytes.
            if (roleHead == null)
            {
                Log("对象" + data.m_name + "头像为空啦！此处在回调中使用！");
                PlayerCareer.SetHeadIcon(data.m_race, data.m_sex, data.m_career, data.m_head, mTemUsedSpriteByAMap);
                if (mTemRT == null)
                {
                    mTemRT = UISpriteEx.CreateRTfromSpriteSize(mTemUsedSpriteByAMap);
                }
                //把mTemUsedSpriteByAMap中精灵的信息渲染到mTemRT中去
                UISpriteEx.Convert2Texture(mTemUsedSpriteByAMap, mTemRT);
                //技术要点
                //把mTemUsedSpriteByAMap中的RT复制到tex2d上面去，然后把tex2d上去
                UITextureEx.CopyRT2Tex2D(mTemRT, mDefaulHead);
                roleHead = mDefaulHead;

            }
        }
        if (isCreate)
        {
            // The local-player flag compares the role id with the local player's code, and the
            // friend flag is queried at the moment the marker is created.
            AMapPlugin.Interface.CreateMarker(data.m_id, data.m_name, (data.m_id == GameUtil.GetLocalPlayer().code), Singleton<FriendsManager>.Instance.IsInFriend(data.m_id), (data.m_sex == 1), data.m_level,
                                             data.m_dist, new Vector2(data.m_lat, data.m_lng), roleHead);//isfriend实时获取

            Log("创建完成目标：" + data.m_name + new Vector2(data.m_lat, data.m_lng));
        }
        else
        {
            AMapPlugin.Interface.UpdateMarker(data.m_id, data.m_name, Singleton<FriendsManager>.Instance.IsInFriend(data.m_id), data.m_level,
                                             data.m_dist, new Vector2(data.m_lat, data.m_lng));
            Log("更新完成目标：" + data.m_name + new Vector2(data.m_lat, data.m_lng));
        }
    }
    /// <summary>
    /// Ids with no row in m_teamList are ignored. For a matching row, a loaded picture shows the
    /// HeadTexture and hides the sprite icon; with no picture, the sprite icon is shown instead.
    /// </summary>
    void OnPicDownloadHandler(ulong id)
    {
        if (m_teamList.Count > 0)
        {
            for (int i = 0; i < m_teamList.Count; i++)
            {
                //头像
                if (id == m_teamList[i].sendId)
                {
                    Texture2D roleHeadTexture = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(m_teamList[i].sendId, true, true);
                    UITexture iconTexture = m_teamList[i].trans.FindChild("HeadTexture").GetComponent<UITexture>();
                    GameObject icon = m_teamList[i].trans.FindChild("headIcon").gameObject;
                    if (roleHeadTexture != null && iconTexture != null)
                    {
                        icon.SetActive(false);
                        iconTexture.gameObject.SetActive(true);
                        iconTexture.mainTexture = roleHeadTexture;
                    }
                    else
                    {
                        icon.SetActive(true);
                        iconTexture.gameObject.SetActive(false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// For example, scale 0.5 with ScreenTool.height 1920 gives 960.
    /// </summary>
    float GetLBSScreenHeight(float scale)
    {
        return scale * ScreenTool.height;
    }

    /// <summary>
    /// Same product as GetLBSScreenHeight, but it reads the scale from the plugin and uses
    /// ScreenTool.width.
    /// </summary>
    float GetLBSScreenWidth()
    {
        float scale = AMapPlugin.Interface.GetScale();
        return scale * ScreenTool.width;
    }

    /// <summary>
    /// Sets m_lbsdisIndex to the first level above height and returns true when that level is
    /// unchanged. For example, height 3000 gives index 3 (5000), and any height of 10000 or more
    /// falls through to the last index, 4.
    /// </summary>
    bool GetLBSDisLevel(float height)
    {
        int tmpIndex = m_lbsdisIndex;
        for (int i = 0; i < m_LBSDisLevel.Length; i++)
        {
            if (height < m_LBSDisLevel[i])
            {
                m_lbsdisIndex = i;
                Log("范围" + m_LBSDisLevel[m_lbsdisIndex] + " 刷新" + (tmpIndex == m_lbsdisIndex));
                return tmpIndex == m_lbsdisIndex;
            }
        }
        m_lbsdisIndex = 4;
        Log("范围" + m_LBSDisLevel[m_lbsdisIndex] + " 刷新" + (tmpIndex == m_lbsdisIndex));
        return tmpIndex == m_lbsdisIndex;
    }

    /// <summary>
    /// CancelInvoke stops the position poll that OpenLBS started, and the map events are removed in
    /// case the map was still open.
    /// </summary>
    protected override void OnPreDestroy()
    {
        CancelInvoke("UpdateLBSPos");
        if (AMapPlugin.Interface != null)
        {
            AMapPlugin.Interface.ClearAll();
            AMapPlugin.Interface.MarkerClickEvent -= OnLBSMarkerClick;
            AMapPlugin.Interface.ScaleChangeEvent -= OnScaleChangeDeletgate;
        }
        if (Singleton<Friends.RoleHeadPicManager>.Instance != null)
        {
            Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
        Singleton<FriendsManager>.Instance.onUpdateFriendList -= UpdateListDelegate;
        PlatformInterface.callback_onResume -= onResume;
        if (tex2d != null)
        {
            Destroy(tex2d);
        }
        if (mDefaulHead != null)
        {
            Destroy(mDefaulHead);
        }
        if (mTemRT != null)
        {
            Destroy(mTemRT);
        }
    }
    #endregion

    /// <summary>
    /// Log wrapper used throughout the panel's map code.
    /// </summary>
    public static void Log(string str)
    {
        Debug.Log(str);
    }

}
