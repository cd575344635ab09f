/*
 * Builds a full-screen friend-suggestion panel with two lists: rows for the players in
 * FriendsManager's push list, and rows for nearby players returned by FriendsManager.GetLBSList.
 * Both lists clone the same template row and store the player id on each row's add button. They
 * share ClickAdd, which sends the friend request and swaps the button for an "Added" mark. The
 * near list is built only while GPS is reported open; ChangeGPS rechecks that at load and whenever
 * the app resumes. Each built row is also tracked with its id, so a head picture can be swapped in
 * now or when its download finishes later.
 */
using System.Collections.Generic;
using UnityEngine;
using Common;
using Friends;
using Network.Messages;

public class PushFriendPanel : UIScene
{
    UnityEngine.Transform m_closeBtn;
	
    UnityEngine.Transform m_oneKeyCommonBtn;
    /// <summary>
    /// Template row cloned for every entry in both lists; each clone is activated explicitly after
    /// it is added.
    /// </summary>
    UnityEngine.Transform m_clone;
    UIPanel m_CommongridPanel;
    UIGrid m_Commongrid;

    UnityEngine.Transform m_OpenLBSBtn;
    UnityEngine.Transform m_oneKeyNearBtn;
    /// <summary>
    /// Empty-state object for the near list, shown when no nearby row is visible.
    /// </summary>
    UnityEngine.Transform m_Nearesc;
    UIPanel m_NearGridPanel;
    /// <summary>
    /// Last GPS state read by ChangeGPS; UpdateNearPanel does nothing while it is false.
    /// </summary>
    bool m_GPSisOpen = false;
    /// <summary>
    /// Own server name, read in OnUIResLoaded; nearby players on any other server get no row in the
    /// near list.
    /// </summary>
    string m_mySvername = "";
    /// <summary>
    /// 距离有效限制
    /// </summary>
    public static int m_ShowDis = 9999;

    /// <summary>
    /// Pairs each built push row's player id with its transform, so head pictures can be applied by
    /// id; InitCommonePanel fills it once per load.
    /// </summary>
    public List<NewFriendChatPanel.ChatInfoTrans> m_ChatInfoList = new List<NewFriendChatPanel.ChatInfoTrans>();
    /// <summary>
    /// Same pairing for near rows; UpdateNearList clears and refills it on every refresh.
    /// </summary>
    public List<NewFriendChatPanel.ChatInfoTrans> m_ChatInfoNearList = new List<NewFriendChatPanel.ChatInfoTrans>();
    List<LBSRole> m_NearFriendsList = new List<LBSRole>();

    /// <summary>
    /// Reuses a loaded panel by reactivating its root instead of loading the prefab again, so
    /// repeated calls keep a single instance.
    /// </summary>
    public static PushFriendPanel Open()
    {
        var tPanel = UIManager.Instance.FindUISceneByType<PushFriendPanel>(false);
        if (tPanel == null)
        {
            tPanel = UIManager.Instance.OpenScene<PushFriendPanel>("UI/Panel/NewFriend/PushFriendPanel");
        }
        else
        {
            tPanel.rootGameObject.SetActive(true);
        }
        return tPanel;
    }

    public static void Close()
    {
        PushFriendPanel tPanel = UIManager.Instance.FindUISceneByType<PushFriendPanel>(false);
        if (tPanel != null)
        {
            UIManager.Instance.CloseScene(tPanel);
        }
    }

    public override UISceneType sceneType
    {
        get
        {
            return UISceneType.FullScene;
        }
    }

    protected override void OnUIResLoaded()
    {           
        base.OnUIResLoaded();
            
        m_closeBtn = _rootTransform.FindChild("Anchor/Title/Close");

        m_oneKeyCommonBtn = _rootTransform.FindChild("Anchor/Common/oneKeyAgreeCommonBtn");
        m_clone = _rootTransform.FindChild("Anchor/tmp");
        m_CommongridPanel = _rootTransform.FindChild("Anchor/Common/Commonpanel").GetComponent<UIPanel>();
        m_Commongrid = _rootTransform.FindChild("Anchor/Common/Commonpanel").GetComponent<UIGrid>();
            
        m_OpenLBSBtn = _rootTransform.FindChild("Anchor/Near/OpenGPSBtn");
        m_Nearesc = _rootTransform.FindChild("Anchor/Near/Nearesc");
        m_oneKeyNearBtn = _rootTransform.FindChild("Anchor/Near/oneKeyAgreeNearBtn");
        m_NearGridPanel = _rootTransform.FindChild("Anchor/Near/Nearpanel").GetComponent<UIPanel>();
        UIEventListener.Get(m_oneKeyCommonBtn.gameObject).onClick = ClickOneKeym_oneKeyCommonBtn;
        UIEventListener.Get(m_oneKeyNearBtn.gameObject).onClick = ClickOneKeym_oneKeyNearBtn;

        UIEventListener.Get(m_closeBtn.gameObject).onClick = (go) =>
        {
            PushFriendPanel.Close();
        };
        UIEventListener.Get(m_OpenLBSBtn.gameObject).onClick += OpenLBS;

        // Must be read before InitNearPanel, because UpdateNearList filters nearby players by this
        // name.
        m_mySvername = PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.MyServerName);

        InitCommonePanel();
        InitNearPanel();

        // Subscribed only after the rows exist; OnPreDestroy removes both handlers so a destroyed
        // panel is no longer called back.
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
        PlatformInterface.callback_onResume += onResume;
    }
    void InitCommonePanel()
    {
        // With no push list the common section stays empty and InitRoleHead is not run from here.
        if (Singleton<FriendsManager>.Instance.pushListInfo == null)
        {
            return;
        }
        var pushList = Singleton<FriendsManager>.Instance.pushListInfo;
        // Counts only built rows, so skipped null entries leave no gap in the layout: the third
        // built row sits at y = -192.
        int rowCount = 0;       
        for (int i = 0; i < pushList.Count; i++)
        {
            Friend2InfoBase friendInfo = pushList[i];
            if (friendInfo != null)
            {
                //设置按钮事件
                GameObject row = NGUITools.AddChild(m_CommongridPanel.gameObject, m_clone.gameObject);
                row.SetActive(true);
                row.name = friendInfo.m_simple.m_id.ToString();
                UnityEngine.Transform trans = row.transform;
                PlayerCareer.SetHeadIcon(friendInfo.m_simple.m_race, friendInfo.m_simple.m_sex, friendInfo.m_simple.m_career, friendInfo.m_simple.m_head, trans.Find("headIcon").GetComponent<UISprite>());
                trans.localPosition = new UnityEngine.Vector3(0, -96 * rowCount);
                // Stripes follow the index in the push list, so entries 0, 2 and 4 show the
                // background.
                trans.Find("Background").gameObject.SetActive((i % 2) == 0);
                trans.Find("lv").GetComponent<UILabel>().text = friendInfo.m_simple.m_level.ToString();
                trans.Find("detail/name").GetComponent<UILabel>().text = friendInfo.m_simple.m_name;
                trans.Find("detail/career").GetComponent<UISprite>().spriteName = PlayerCareer.GetCareerIcon(friendInfo.m_simple.m_career, true);
                trans.Find("detail/fightValue").GetComponent<UILabel>().text = friendInfo.m_force.ToString();
                trans.Find("detail/sex").GetComponent<UISprite>().spriteName = PlayerCareer.GetSexIcon(friendInfo.m_simple.m_sex);
                GameObject btn = trans.Find("agreeBtn").gameObject;
                // The id travels with the button, so ClickAdd and the one-key handlers need no
                // lookup.
                UICustomDataHolder.Get(btn).data = friendInfo.m_simple.m_id;
                UIEventListener.Get(btn).onClick = ClickAdd;
                NewFriendChatPanel.ChatInfoTrans tChatInfoTrans = new NewFriendChatPanel.ChatInfoTrans(friendInfo.m_simple.m_id, trans);
                // Only entries not already in the list are added.
                if (!m_ChatInfoList.Contains(tChatInfoTrans))
                {
                    m_ChatInfoList.Add(tChatInfoTrans);
                }
                rowCount++;
            }
        }
        // Applies head pictures already available to the rows just built.
        InitRoleHead();
    }

    void InitNearPanel()
    {
        // Near rows are built only if GPS is open; otherwise ChangeGPS just shows the open-GPS
        // button.
        ChangeGPS();
    }
    /// <summary>
    /// Refresh entry point for the near list; ignored until ChangeGPS has found GPS open.
    /// </summary>
    public void UpdateNearPanel()
    {
        if (m_GPSisOpen)
        {
            UpdateNearList();
        }
    }
    /// <summary>
    /// 更新附近好友panel
    /// </summary>
    void UpdateNearList()
    {
        // Fetches a fresh list on every refresh, limited by m_ShowDis.
        m_NearFriendsList = Singleton<FriendsManager>.Instance.GetLBSList(m_ShowDis);
        m_Nearesc.gameObject.SetActive(false);
        m_ChatInfoNearList.Clear();
        int j;
        //隐藏gridpanel下的Item
        for (j = m_NearGridPanel.transform.childCount - 1; j >= 0; j--)
        {
            GameObject oldRow = m_NearGridPanel.transform.GetChild(j).gameObject;
            oldRow.SetActive(false);
            UnityEngine.Object.Destroy(oldRow);
        }
        // A null or empty result shows the empty-state object and builds no rows.
        if (m_NearFriendsList == null || m_NearFriendsList.Count == 0)
        {
            m_Nearesc.gameObject.SetActive(true);
            return;
        }
        int rowCount = 0;       
        LBSRole lbsFriend;
        for (int i = 0; i < m_NearFriendsList.Count; i++)
        {           
            lbsFriend = m_NearFriendsList[i];
            // A player gets a row only if on the same server and not already a friend; anyone else
            // is skipped.
            if (lbsFriend != null && lbsFriend.m_server.Equals(m_mySvername) && !Singleton<FriendsManager>.Instance.IsInFriend(lbsFriend.m_id))
            {
                GameObject row = NGUITools.AddChild(m_NearGridPanel.gameObject, m_clone.gameObject);
                row.SetActive(true);
                row.name = lbsFriend.m_id.ToString();
                UnityEngine.Transform trans = row.transform;
                trans.localPosition = new UnityEngine.Vector3(0, -96 * rowCount);
                PlayerCareer.SetHeadIcon(lbsFriend.m_race, lbsFriend.m_sex, lbsFriend.m_career, lbsFriend.m_head, trans.Find("headIcon").GetComponent<UISprite>());
                // Unlike the push list, stripes follow the built row count, so skipped players
                // keep the alternation: built rows 0, 2 and 4 show the background.
                trans.Find("Background").gameObject.SetActive((rowCount % 2) == 0);
                trans.Find("lv").GetComponent<UILabel>().text = lbsFriend.m_level.ToString();
                trans.Find("detail/name").GetComponent<UILabel>().text = lbsFriend.m_name;
                trans.Find("detail/career").GetComponent<UISprite>().spriteName = PlayerCareer.GetCareerIcon(lbsFriend.m_career, true);
                trans.Find("detail/fightValue").GetComponent<UILabel>().text = lbsFriend.m_maxForceAll.ToString();
                trans.Find("detail/Distance").gameObject.SetActive(true);
                // The distance is cast to int, dropping any fraction, before UIData.FormatNum and
                // the localized text format it.
                trans.Find("detail/Distance").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.skill_length), UIData.FormatNum((int)lbsFriend.m_dist, 1));
                trans.Find("detail/sex").GetComponent<UISprite>().spriteName = PlayerCareer.GetSexIcon(lbsFriend.m_sex);
                GameObject btn = trans.Find("agreeBtn").gameObject;
                UICustomDataHolder.Get(btn).data = lbsFriend.m_id;
                UIEventListener.Get(btn).onClick = ClickAdd;
                NewFriendChatPanel.ChatInfoTrans tChatInfoTrans = new NewFriendChatPanel.ChatInfoTrans(lbsFriend.m_id, trans);
                if (!m_ChatInfoNearList.Contains(tChatInfoTrans))
                {
                    m_ChatInfoNearList.Add(tChatInfoTrans);
                }
                rowCount++;
            }
        }
        // Layout and scroll position are reset only after every row exists, so the grid lays them
        // out together and the view starts at its beginning.
        m_NearGridPanel.GetComponent<UIGrid>().Reposition();
        m_NearGridPanel.GetComponent<UIScrollView>().ResetPosition();
        InitRoleHead();
        // The empty-state object shows if no child is active, for example when every nearby player
        // was on another server or already a friend; the old rows hidden above do not count.
        bool show = true;
        for (j = 0; j < m_NearGridPanel.transform.childCount; j++)
        {
            if (m_NearGridPanel.transform.GetChild(j).gameObject.activeSelf)
            {
                show = false;
            }
        }
        m_Nearesc.gameObject.SetActive(show);
    }

    /// <summary>
    /// Reads the id stored on the button, sends the add request, then hides the button and shows
    /// the sibling Added mark. The hidden button is what makes the common one-key handler skip this
    /// row later.
    /// </summary>
    void ClickAdd(GameObject agreeBtn)
    {
        ulong id = (ulong)UICustomDataHolder.Get(agreeBtn).data;
        Singleton<FriendsManager>.Instance.RequestAddFriend(id);
        agreeBtn.SetActive(false);
        agreeBtn.transform.parent.FindChild("Added").gameObject.SetActive(true); //加关注图片
    }
    /// <summary>
    /// Sends a request for every child row under the common panel. A row already sent, whose add
    /// button is hidden, is skipped.
    /// </summary>
    void ClickOneKeym_oneKeyCommonBtn(GameObject obj)
    {
        //一键同意
        Transform child = null;
        for (var i = 0; i < m_CommongridPanel.transform.childCount; ++i)
        {
            child = m_CommongridPanel.transform.GetChild(i);
            if (child != null && child.FindChild("agreeBtn").gameObject.activeSelf)
            {
                ClickAdd(child.FindChild("agreeBtn").gameObject);
            }
        }
    }

    /// <summary>
    /// Walks every active child of the near panel, so rows hidden by earlier refreshes are not
    /// requested.
    /// </summary>
    void ClickOneKeym_oneKeyNearBtn(GameObject obj)
    {
        //一键同意
        Transform child = null;
        for (var i = 0; i < m_NearGridPanel.transform.childCount; ++i)
        {
            child = m_NearGridPanel.transform.GetChild(i);
            if (child != null && child.gameObject.activeSelf)
            {
                ClickAdd(child.FindChild("agreeBtn").gameObject);
            }
        }
    }

    /// <summary>
    /// Only opens the system GPS settings; the panel picks up the new state through onResume.
    /// </summary>
    void OpenLBS(GameObject go)
    {
        AMapPlugin.Interface.OpenGPSSetting();
    }

    /// <summary>
    /// For each tracked row, a head picture already held by RoleHeadPicManager replaces the sprite
    /// icon; without one the sprite is shown and the texture hidden. Push rows are handled before
    /// near rows.
    /// </summary>
    void InitRoleHead()
    {
        if (m_ChatInfoList.Count > 0)
        {
            for (int i = 0; i < m_ChatInfoList.Count; i++)
            {
                // Rows whose transform is gone are skipped.
                if (m_ChatInfoList[i].trans == null)
                {
                    continue;
                }
                Texture2D headTex2D = RoleHeadPicManager.Instance.GetRoleHeadPic(m_ChatInfoList[i].sendId, true, true);
                if (m_ChatInfoList[i].trans.FindChild("HeadTexture") == null)
                {
                    return;
                }
                UITexture headTexture = m_ChatInfoList[i].trans.FindChild("HeadTexture").GetComponent<UITexture>();
                GameObject headObj = m_ChatInfoList[i].trans.FindChild("headIcon").gameObject;
                if (headTex2D != null && headTexture != null)
                {
                    headObj.SetActive(false);
                    headTexture.gameObject.SetActive(true);
                    headTexture.mainTexture = headTex2D;
                }
                else
                {
                    headObj.SetActive(true);
                    headTexture.gameObject.SetActive(false);
                }
            }
        }

        if (m_ChatInfoNearList.Count > 0)
        {
            for (int i = 0; i < m_ChatInfoNearList.Count; i++)
            {
                if (m_ChatInfoNearList[i].trans == null)
                {
                    continue;
                }
                Texture2D headTex2D = RoleHeadPicManager.Instance.GetRoleHeadPic(m_ChatInfoNearList[i].sendId, true, true);
                if (m_ChatInfoNearList[i].trans.FindChild("HeadTexture") == null)
                {
                    return;
                }
                UITexture headTexture = m_ChatInfoNearList[i].trans.FindChild("HeadTexture").GetComponent<UITexture>();
                GameObject headObj = m_ChatInfoNearList[i].trans.FindChild("headIcon").gameObject;
                if (headTex2D != null && headTexture != null)
                {
                    headObj.SetActive(false);
                    headTexture.gameObject.SetActive(true);
                    headTexture.mainTexture = headTex2D;
                }
                else
                {
                    headObj.SetActive(true);
                    headTexture.gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Called with the id whose picture finished downloading. Only rows with that id are updated,
    /// using the same texture-or-sprite rule as InitRoleHead; an id present in both lists updates
    /// both rows.
    /// </summary>
    void OnPicDownloadHandler(ulong id)
    {
        if (m_ChatInfoList.Count > 0)
        {
            for (int i = 0; i < m_ChatInfoList.Count; i++)
            {
                if (id == m_ChatInfoList[i].sendId)
                {
                    Texture2D headTex2D = RoleHeadPicManager.Instance.GetRoleHeadPic(m_ChatInfoList[i].sendId, true, true);
                    if (m_ChatInfoList[i].trans == null)
                    {
                        return;
                    }
                    UITexture headTexture = m_ChatInfoList[i].trans.FindChild("HeadTexture").GetComponent<UITexture>();
                    GameObject headObj = m_ChatInfoList[i].trans.FindChild("headIcon").gameObject;
                    if (headTex2D != null && headTexture != null)
                    {
                        headObj.SetActive(false);
                        headTexture.gameObject.SetActive(true);
                        headTexture.mainTexture = headTex2D;
                    }
                    else
                    {
                        headObj.SetActive(true);
                        headTexture.gameObject.SetActive(false);
                    }
                }
            }
        }

        if (m_ChatInfoNearList.Count > 0)
        {
            for (int i = 0; i < m_ChatInfoNearList.Count; i++)
            {
                if (id == m_ChatInfoNearList[i].sendId)
                {
                    Texture2D headTex2D = RoleHeadPicManager.Instance.GetRoleHeadPic(m_ChatInfoNearList[i].sendId, true, true);
                    if (m_ChatInfoNearList[i].trans == null)
                    {
                        return;
                    }
                    UITexture headTexture = m_ChatInfoNearList[i].trans.FindChild("HeadTexture").GetComponent<UITexture>();
                    GameObject headObj = m_ChatInfoNearList[i].trans.FindChild("headIcon").gameObject;
                    if (headTex2D != null && headTexture != null)
                    {
                        headObj.SetActive(false);
                        headTexture.gameObject.SetActive(true);
                        headTexture.mainTexture = headTex2D;
                    }
                    else
                    {
                        headObj.SetActive(true);
                        headTexture.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs when the app returns to the foreground, for example after the GPS settings opened by
    /// OpenLBS, so the near section follows the new GPS state.
    /// </summary>
    void onResume(string msg)
    {
        if (this.transform != null)
        {
            ChangeGPS();
        }
    }
    /// <summary>
    /// With GPS on, swaps the open-GPS button for the near one-key button and rebuilds the near
    /// list. With GPS off only the buttons change; near rows already built stay as they are.
    /// </summary>
    void ChangeGPS()
    {
        m_GPSisOpen = AMapPlugin.Interface.GPSIsOpen();
        if (m_GPSisOpen)
        {
            m_OpenLBSBtn.gameObject.SetActive(false);
            m_oneKeyNearBtn.gameObject.SetActive(true);
            m_NearFriendsList = Singleton<FriendsManager>.Instance.GetLBSList(m_ShowDis);
            UpdateNearPanel();
        }
        else
        {
            m_OpenLBSBtn.gameObject.SetActive(true);
            m_oneKeyNearBtn.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Clearing the push list keeps the same suggestions from being rebuilt the next time the panel
    /// opens, and the PushFirend red point is then marked as changed to match.
    /// </summary>
    protected override void OnPreDestroy()
    {
        RoleHeadPicManager.Instance.onPicDownload -= OnPicDownloadHandler;
        PlatformInterface.callback_onResume -= onResume;
        if (Singleton<FriendsManager>.Instance.pushListInfo != null)
        {
            Singleton<FriendsManager>.Instance.pushListInfo.Clear();
        }
        RedPointManager.Instance.MarkRedPointChange(RedPointType.PushFirend);
    }
}
