/*
 * Runs a ten-second team ready check: it shows up to four member portraits, lets non-leaders
 * accept or decline, and then returns the player to the team panel. Open either loads the scene,
 * where OnUIResLoaded wires the buttons and fills the portraits, or reactivates an existing
 * instance and restarts the check through ResetReadyCheck. OnUpdate drives the countdown from
 * count, the start time. After mTime plus overTime seconds it closes the panel and reopens
 * NewTeamPanel. Portrait slots are matched to members by renaming each slot's Transform to the
 * player ID. The ready click, UpdateHeadIconState and OnPicDownloadHandler all rely on that
 * naming.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using Network;
using Network.ServerConfig;
using Network.Packets;
using Network.Messages;
using Database;
using Locale;
using Friends;
using PelnoTra;

/// <summary>
/// Plain value holder that pairs a map ID and copy type with a display name and two flags, all set
/// through the constructor.
/// </summary>
public class TeamCopyInfo
{
    public bool isTittle;
    public int mapID;
    public int copyType;
    public bool isShow;
    public string copyName = "";

    public TeamCopyInfo(bool _isTittle, int _mapID, int _copyType, bool _isShow, string _copyName)
    {
        isTittle = _isTittle;
        mapID = _mapID;
        copyType = _copyType;
        isShow = _isShow;
        copyName = _copyName;
    }
}

public class NewTeamQuickStartPanel : UIScene
{
    /// <summary>
    /// Length of the ready countdown in seconds; together with count it gives the progress value.
    /// Example: 3.4 seconds after the start, process.value is 0.34 and the label shows 6 seconds
    /// left.
    /// </summary>
    private float mTime = 10;
    /// <summary>
    /// Extra seconds after the countdown ends before the panel closes itself, so with the defaults
    /// it closes once 15 seconds have passed since count.
    /// </summary>
    private float overTime = 5;
    private UIProgressBar process;
    private UILabel btnLabel;
    private GameObject cancelBtn;
    private GameObject okBtn;
    /// <summary>
    /// Portrait slots taken from Players/0 to Players/3. InitPlayer indexes them by member
    /// position, so the team list must hold at most four members.
    /// </summary>
    private Transform[] trans = new Transform[4];
    private string cancelStr = "";
    private string timeStr = "";
    /// <summary>
    /// Time.time when the current check began; set on first load and again by ResetReadyCheck.
    /// </summary>
    private float count = 0f;
    /// <summary>
    /// Stays true until this player answers ready. While it is true, ClickCancel acts and OnUpdate
    /// reports a decline once time runs out.
    /// </summary>
    private bool updateFlag = true;
    /// <summary>
    /// Pairs each member's player ID with its slot Transform, so OnPicDownloadHandler can find
    /// where a downloaded picture belongs.
    /// </summary>
    private List<NewFriendChatPanel.ChatInfoTrans> m_teamList = new List<NewFriendChatPanel.ChatInfoTrans>();
    private NewTeamManager mgr;
    private GameObject enterTips;
    private UILabel copyName;

    public static NewTeamQuickStartPanel Open()
    {
        NewTeamQuickStartPanel s = UIManager.Instance.FindUISceneByType<NewTeamQuickStartPanel>(true);
        if (s == null)
        {
            s = UIManager.Instance.OpenScene<NewTeamQuickStartPanel>("UI/Panel/NewTeamPanel/NewTeamQuickStartPanel", true, true);
        }
        else
        {
            s.gameObject.SetActive(true);
            s.ResetReadyCheck();
        }
        return s;
    }

    /// <summary>
    /// Runs only when an existing instance is reactivated, because first-time setup happens in
    /// OnUIResLoaded. It restarts the timer, clears the overtime flag so OnUpdate does not close
    /// the panel at once, and restores the buttons, which only non-leaders can press.
    /// </summary>
    private void ResetReadyCheck()
    {
        count = Time.time;
        updateFlag = true;
        updateOverTimeFlag = false;
        enterTips.SetActive(false);
        cancelBtn.SetActive(true);
        okBtn.SetActive(true);
        process.gameObject.SetActive(true);
        bool canAnswer = !mgr.IsLeader();
        cancelBtn.GetComponent<UISprite>().color = canAnswer ? Color.white : Color.grey;
        cancelBtn.GetComponent<BoxCollider>().enabled = canAnswer;
        okBtn.GetComponent<UISprite>().color = canAnswer ? Color.white : Color.grey;
        okBtn.GetComponent<BoxCollider>().enabled = canAnswer;
    }


    public static void Close()
    {
        NewTeamQuickStartPanel s = UIManager.Instance.FindUISceneByType<NewTeamQuickStartPanel>(false);
        if (s != null)
        {
            s.OnClosed();
        }
    }

    public override UISceneType sceneType
    {
        get
        {
            return UISceneType.Normal_Scene_Type;
        }
    }

    /// <summary>
    /// One-time setup after the prefab loads: caches widgets, wires ok and cancel, fills the four
    /// slots and their portraits, and subscribes to head picture downloads. OnPreDestroy removes
    /// that subscription.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        mgr = Singleton<NewTeamManager>.Instance;
        enterTips = rootTransform.Find("enterTips").gameObject;
        cancelStr = TextManager.GetText_S(TextDef.D_4);
        timeStr = TextManager.GetText_S(TextDef.needforspeedtext5);
        count = Time.time;
        process = rootTransform.Find("process").GetComponent<UIProgressBar>();
        btnLabel = rootTransform.Find("close/Label").GetComponent<UILabel>();
        cancelBtn = rootTransform.Find("close").gameObject;
        okBtn = rootTransform.Find("ok").gameObject;
        // Greys both buttons so the answer is given once, and whitens this player's own portrait
        // by matching the role ID to a slot name. For non-leaders it also hides the buttons,
        // clears updateFlag so no timeout decline follows, and sends ready state 1.
        UIEventListener.Get(okBtn).onClick = delegate(GameObject o)
        {
            TaskManager.GetInstance().ClearTaskRunningData();
            cancelBtn.GetComponent<UISprite>().color = Color.grey;
            cancelBtn.GetComponent<BoxCollider>().enabled = false;
            okBtn.GetComponent<UISprite>().color = Color.grey;
            okBtn.GetComponent<BoxCollider>().enabled = false;
            for (int i = 0; i < trans.Length; ++i)
            {
                if (trans[i].name == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID).ToString())
                {
                    trans[i].Find("icon").GetComponent<UISprite>().color = Color.white;
                    trans[i].Find("Texture").GetComponent<UITexture>().color = Color.white;
                    break;
                }
            }
            if (!mgr.IsLeader())
            {
                ShowEnterTips();
                updateFlag = false;
                mgr.RequestTeamOp(TEAM_OP_C2S.PLAYER_STATE_READY_C2S, 1);
            }
        };
        // The leader does not answer the check, so for them both buttons start greyed and
        // unclickable.
        if (mgr.IsLeader())
        {
            cancelBtn.GetComponent<UISprite>().color = Color.grey;
            cancelBtn.GetComponent<BoxCollider>().enabled = false;
            okBtn.GetComponent<UISprite>().color = Color.grey;
            okBtn.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            cancelBtn.GetComponent<UISprite>().color = Color.white;
            // The collider follows this component's own enabled state rather than a fixed true.
            cancelBtn.GetComponent<BoxCollider>().enabled = base.enabled;
            okBtn.GetComponent<UISprite>().color = Color.white;
            okBtn.GetComponent<BoxCollider>().enabled = base.enabled;
        }
        UIEventListener.Get(cancelBtn).onClick = ClickCancel;
        // The slots must be filled before InitPlayer, which renames them.
        for (int i = 0; i < trans.Length; ++i)
        {
            trans[i] = rootTransform.Find("Players/" + i);
        }
        copyName = rootTransform.Find("process/label").GetComponent<UILabel>();
        InitPlayer();
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    private void ShowEnterTips()
    {
        enterTips.SetActive(true);
        cancelBtn.SetActive(false);
        okBtn.SetActive(false);
        process.gameObject.SetActive(false);
    }

    private void InitPlayer()
    {
        // Does nothing without team info. Each member's slot is renamed to the player ID and gets
        // a level label and head icon. It is greyed unless it belongs to the leader, who counts as
        // ready from the start.
        if (mgr.myTeamInfo != null && mgr.myTeamInfo.m_infos != null)
        {
            UISprite icon = null;
            UITexture texture = null;
            for (int i = 0; i < mgr.myTeamInfo.m_infos.Count; ++i)
            {
                TeamMemberInfo info = mgr.myTeamInfo.m_infos[i];
                trans[i].name = info.m_playerID.ToString();
                trans[i].Find("level").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.equip_refining_level), mgr.myTeamInfo.m_infos[i].m_level);
                icon = trans[i].Find("icon").GetComponent<UISprite>();
                texture = trans[i].Find("Texture").GetComponent<UITexture>();
                if (info.m_playerID != mgr.myTeamInfo.m_base.m_leaderID)
                {
                    icon.color = Color.grey;
                    texture.color = Color.grey;
                }
                PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, (int)info.m_career, info.m_head, icon);
                NewFriendChatPanel.ChatInfoTrans info1 = new NewFriendChatPanel.ChatInfoTrans(info.m_playerID, trans[i]);
                if (!m_teamList.Contains(info1))
                {
                    m_teamList.Add(info1);
                }
                // Called directly so a picture the manager already holds shows without waiting for
                // a download event.
                OnPicDownloadHandler(info.m_playerID); 
            }
            // The progress label names the copy map from the map settings, or shows a fallback
            // text when the map ID has no entry.
            Cfgmapsetting cfg = Cfgmapsetting.Get(mgr.myTeamInfo.m_base.m_copyMapID);
            if (cfg != null)
            {
                copyName.text = string.Format(TextManager.GetText_S(TextDef.team_string_21), cfg.show_name);
            }
            else
            {
                copyName.text = TextManager.GetText_S(TextDef.team_string_22);
            }
        }
    }

    /// <summary>
    /// Marks one member as ready by whitening the slot whose name equals the ID. An ID that is not
    /// in the team matches no slot and changes nothing.
    /// </summary>
    public void UpdateHeadIconState(ulong id)
    {
        for (int i = 0; i < trans.Length; ++i)
        {
            if (trans[i].name == id.ToString())
            {
                trans[i].Find("icon").GetComponent<UISprite>().color = Color.white;
                trans[i].Find("Texture").GetComponent<UITexture>().color = Color.white;
                break;
            }
        }
    }

    private void ClickCancel(GameObject obj)
    {
        // Ignored once this player has accepted. Otherwise it sends ready state 0 as a decline,
        // closes the panel, and returns to the team panel. Without team info it opens that panel
        // with false and asks the server to create a team; otherwise it opens it with true.
        if (!updateFlag)
        {
            return;
        }
        cancelBtn.GetComponent<UISprite>().color = Color.grey;
        cancelBtn.GetComponent<BoxCollider>().enabled = false;
        okBtn.GetComponent<UISprite>().color = Color.grey;
        okBtn.GetComponent<BoxCollider>().enabled = false;
        mgr.RequestTeamOp(TEAM_OP_C2S.PLAYER_STATE_READY_C2S, 0);
        OnClosed();
        if (mgr.myTeamInfo == null)
        {
            NewTeamPanel.Open(false);
            Singleton<NewTeamManager>.Instance.RequestTeamOp(TEAM_OP_C2S.CREATE_TEAM_C2S);
        }
        else
        {
            NewTeamPanel.Open(true);
        }
    }
    
    /// <summary>
    /// Set once the countdown ends; it arms the self-close in OnUpdate after overTime more seconds.
    /// </summary>
    private bool updateOverTimeFlag = false;

    /// <summary>
    /// With mTime 10 and overTime 5: for the first 10 seconds the bar fills and the cancel label
    /// counts down. From 10 seconds on, the buttons hide and updateOverTimeFlag is set on every
    /// call. At 15 seconds the first block closes the panel and returns to the team panel the same
    /// way ClickCancel does.
    /// </summary>
    public override void OnUpdate()
    {
        // This is checked before the countdown branch below, which sets the flag again on each
        // call after time is up.
        if (updateOverTimeFlag && Time.time - count - mTime >= overTime)
        {
            updateOverTimeFlag = false;
            OnClosed();
            if (mgr.myTeamInfo == null)
            {
                NewTeamPanel.Open(false);
                Singleton<NewTeamManager>.Instance.RequestTeamOp(TEAM_OP_C2S.CREATE_TEAM_C2S);
            }
            else
            {
                NewTeamPanel.Open(true);
            }
        }

        if (Time.time - count < mTime)
        {
            process.value = (Time.time - count) / mTime;
            // The cast truncates, so 6.6 seconds left shows as 6.
            btnLabel.text = cancelStr + string.Format(timeStr, (int)(mTime -(Time.time - count)));
        }
        else
        {
            updateOverTimeFlag = true;
            ShowEnterTips();
            process.value = 1;
            btnLabel.text = cancelStr;
            // A non-leader who has not answered is reported as declined. This request is sent on
            // each call past the countdown while updateFlag stays true.
            if (!mgr.IsLeader() && updateFlag)
            {
                mgr.RequestTeamOp(TEAM_OP_C2S.PLAYER_STATE_READY_C2S, 0);
            }
        }
    }

    //图片下完成后回调
    private void OnPicDownloadHandler(ulong id)
    {
        // Acts only on IDs listed in m_teamList. When a picture is available it replaces the
        // sprite icon; otherwise the sprite icon shows and the texture is hidden.
        if (m_teamList.Count > 0)
        {
            for (int i = 0; i < m_teamList.Count; ++i)
            {
                if (id == m_teamList[i].sendId)
                {
                    Texture2D texture = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(m_teamList[i].sendId, true, true);
                    UITexture t = m_teamList[i].trans.FindChild("Texture").GetComponent<UITexture>();
                    GameObject icon = m_teamList[i].trans.FindChild("icon").gameObject;
                    if (texture != null && t != null)
                    {
                        icon.SetActive(false);
                        t.gameObject.SetActive(true);
                        t.mainTexture = texture;
                    }
                    else
                    {
                        icon.SetActive(true);
                        t.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The static Close and the cancel and timeout paths all close the scene through here.
    /// </summary>
    protected void OnClosed()
    {
        UIManager.Instance.CloseScene(this,true);
    }

    protected override void OnPreDestroy()
    {
        // Removes the handler added in OnUIResLoaded so the manager stops calling into this panel;
        // skipped when the manager instance is null.
        if (Singleton<RoleHeadPicManager>.Instance!=null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
    }
}
