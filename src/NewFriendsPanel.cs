/*
 * Drives the social panel: a friend view with four lists (friends, cross-server friends, temporary
 * contacts, blocked players), a header and chat for the selected player, an add-friend pane with
 * search and recommendations, and mail and LBS tabs built on first use. Open stores static flags.
 * OnUIResLoaded then binds widgets by path, requests every list and picks the starting tab.
 * Replies come back through the public Init* methods, which rebuild a grid, and the Update*
 * methods, which add a page above or below it. Paging state lives in the FriendsManager singleton
 * and is reset in OnPreDestroy.
 */
using ClientCommon.Utilities;
using Common;
using Database;
using GCommon;
using GCommon.Auto;
using Network.Messages;
using Locale;
using UnityEngine;
using System;

/// <summary>
/// Overrides the MaximizeBasePanel hooks OnUIResLoaded, CheckFunction, OnClick_MainToggle and
/// OnPreDestroy. Rows in every list are clones of friendPanelTmp, placed 95 units apart with y
/// falling from 0.
/// </summary>
public class NewFriendsPanel : MaximizeBasePanel
{
    /// <summary>
    /// Exposes the add-friend pane root so other code can show or hide it; IsAddPanelActive reads
    /// the same object.
    /// </summary>
    public UnityEngine.GameObject AddFriendPanel
    {
        get
        {
            return this.addFriendPanel;
        }
    }

    /// <summary>
    /// The statics are written before the scene is found or opened, so OnUIResLoaded can read them
    /// when it runs. A null _currentChat leaves currentChatID at whatever an earlier session set,
    /// so that player can be selected again. An existing instance only has its root reactivated;
    /// this method does not rerun the tab choice.
    /// </summary>
    public static NewFriendsPanel Open(Friend2InfoFormal _currentChat = null, bool _isStranger = false, bool _isNewChatFlag = true)
    {
        isNewChatFlag = _isNewChatFlag;
        isStranger = _isStranger;
        if (_currentChat != null)
        {
            currentChatID = _currentChat.m_base.m_simple.m_id;
        }
        NewFriendsPanel uiscript = UIManager.Instance.FindUISceneByType<NewFriendsPanel>(true);
        if (uiscript == null)
        {
            // The prefab at this path is opened only when no instance was found.
            uiscript = UIManager.Instance.OpenScene<NewFriendsPanel>("UI/Panel/NewFriend/NewFriendsPanel", true, false);
        }
        else
        {
            uiscript.rootGameObject.SetActive(true);
        }
        return uiscript;
    }

    public static void Close()
    {
        // Looks the scene up without creating one and does nothing when none is found.
        NewFriendsPanel uiscript = UIManager.Instance.FindUISceneByType<NewFriendsPanel>(false);
        if (uiscript != null)
        {
            UIManager.Instance.CloseScene(uiscript, true);
        }
    }

    /// <summary>
    /// Resolves every widget by its path under m_panelOffset, wires click and drag handlers, sends
    /// the list requests, chooses the starting tab, subscribes to FriendsManager,
    /// RoleHeadPicManager and RedPointManager events, and applies openType last. If a node in the
    /// prefab is renamed, Find returns null and the following GetComponent or .gameObject throws.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        // mTran is the root from which every path below is resolved.
        this.mTran = this.m_panelOffset;
        this.friendToggle = this.m_mainToggleList.Find("A_FriendList").GetComponent<UIToggle>();
        this.emailToggle = this.m_mainToggleList.Find("D_Eamil").GetComponent<UIToggle>();
        // The email and LBS toggles get their own click handlers; each calls OnClick_MainToggle
        // and then builds its content on first use.
        UIEventListener.Get(this.emailToggle.gameObject).onClick = this.OpenEmail;
        this.LBSToggle = this.m_mainToggleList.Find("F_LBS").GetComponent<UIToggle>();
        UIEventListener.Get(this.LBSToggle.gameObject).onClick = this.OpenLBS;
        this.friendPanel = this.mTran.Find("Anchor/friendPanel").gameObject;
        this.lbsFriendsPanelTrans = this.mTran.Find("Anchor/LBS");
        this.temporaryFriendList = this.mTran.Find("Anchor/friendPanel/LeftList/TimeFriend");
        this.blackList = this.mTran.Find("Anchor/friendPanel/LeftList/BlackList");
        // The friend, temporary and blocked lists each resolve one panel node twice, once as a
        // GameObject and once for its UIGrid, and again later for its UIScrollView.
        this.friendListPanel = this.mTran.Find("Anchor/friendPanel/LeftList/Friend/panel").gameObject;
        this.noFriendHint = this.mTran.Find("Anchor/friendPanel/LeftList/Background/Hint").gameObject;
        this.friendGrid = this.mTran.Find("Anchor/friendPanel/LeftList/Friend/panel").GetComponent<UIGrid>();
        this.temporaryFriendListPanel = this.mTran.Find("Anchor/friendPanel/LeftList/TimeFriend/panel").gameObject;
        this.temporaryFriendGrid = this.mTran.Find("Anchor/friendPanel/LeftList/TimeFriend/panel").GetComponent<UIGrid>();
        this.crossFriendListPanel = this.mTran.Find("Anchor/friendPanel/LeftList/ServerFriend/panel").gameObject;
        this.crossFriendListGrid = this.mTran.Find("Anchor/friendPanel/LeftList/ServerFriend/panel").GetComponent<UIGrid>();
        this.blackListPanel = this.mTran.Find("Anchor/friendPanel/LeftList/BlackList/panel").gameObject;
        this.blackGrid = this.mTran.Find("Anchor/friendPanel/LeftList/BlackList/panel").GetComponent<UIGrid>();
        // friendPanelTmp is the row template cloned by every list builder and by CreatTmpFriend.
        this.friendPanelTmp = this.mTran.Find("Anchor/friendPanel/tmp").gameObject;
        this.currentChatLv = this.mTran.Find("Anchor/friendPanel/chat/currentChat/headBg/lv").GetComponent<UILabel>();
        this.currentChatName = this.mTran.Find("Anchor/friendPanel/chat/currentChat/name").GetComponent<UILabel>();
        this.currentChatHeadIcon = this.mTran.Find("Anchor/friendPanel/chat/currentChat/headBg/headIcon").GetComponent<UISprite>();
        this.currentChatHeadTexture = this.mTran.Find("Anchor/friendPanel/chat/currentChat/headBg/HeadTexture").GetComponent<UITexture>();
        this.currentChatFriendshipValue = this.mTran.Find("Anchor/friendPanel/chat/currentChat/friendshipValue").GetComponent<UILabel>();
        this.currentChatFriendCharmValue = this.mTran.Find("Anchor/friendPanel/chat/currentChat/gift/friendcharmValue").GetComponent<UILabel>();
        this.currentChatServerLabel = this.mTran.Find("Anchor/friendPanel/chat/currentChat/ServerLabel").GetComponent<UILabel>();
        this.currentChatLikeCount = this.mTran.Find("Anchor/friendPanel/chat/currentChat/like/count").GetComponent<UILabel>();
        this.currentChatLikeBtn = this.mTran.Find("Anchor/friendPanel/chat/currentChat/like/sprite").gameObject;
        this.currentChatGift = this.mTran.Find("Anchor/friendPanel/chat/currentChat/gift").gameObject;
        this.currentChatLike = this.mTran.Find("Anchor/friendPanel/chat/currentChat/like").gameObject;
        this.currentChatCareer = this.mTran.Find("Anchor/friendPanel/chat/currentChat/career").GetComponent<UISprite>();
        this.currentChatSex = this.mTran.Find("Anchor/friendPanel/chat/currentChat/sex").GetComponent<UISprite>();
        this.currentChatHint = this.mTran.Find("Anchor/friendPanel/chat/Hint").gameObject;
        this.currentChatObj = this.mTran.Find("Anchor/friendPanel/chat/currentChat").gameObject;
        this.sendMsgBtn = this.mTran.Find("Anchor/friendPanel/chat/Input/Button-Send").gameObject;
        this.insertBtn = this.mTran.Find("Anchor/friendPanel/chat/Input/Button-Insert").gameObject;
        this.voiceBtn = this.mTran.Find("Anchor/friendPanel/chat/Input/Voice").gameObject;
        this.chatInput = this.mTran.Find("Anchor/friendPanel/chat/Input/Input").GetComponent<UIInput>();
        // All four list tabs share ClickFriendList, which tells them apart by comparing the
        // clicked object with these four fields.
        this.clickFriendList = this.mTran.Find("Anchor/friendPanel/Tittle/Friend").gameObject;
        if (this.clickFriendList != null)
        {
            UIEventListener.Get(this.clickFriendList).onClick = this.ClickFriendList;
        }
        this.clickCrossFriendList = this.mTran.Find("Anchor/friendPanel/Tittle/ServerFriend").gameObject;
        if (this.clickCrossFriendList != null)
        {
            UIEventListener.Get(this.clickCrossFriendList).onClick = this.ClickFriendList;
        }
        this.clickTemporaryFriendList = this.mTran.Find("Anchor/friendPanel/Tittle/TimeFriend").gameObject;
        if (this.clickTemporaryFriendList != null)
        {
            UIEventListener.Get(this.clickTemporaryFriendList).onClick = this.ClickFriendList;
        }
        this.clickBlackList = this.mTran.Find("Anchor/friendPanel/Tittle/BlackList").gameObject;
        if (this.clickBlackList != null)
        {
            UIEventListener.Get(this.clickBlackList).onClick = this.ClickFriendList;
        }
        this.applyBtn = this.mTran.Find("Anchor/friendPanel/applyBtn").gameObject;
        if (this.applyBtn)
        {
            UIEventListener.Get(this.applyBtn).onClick = delegate
            {
                ApplyFriendPanel.Open();
            };
        }
        // applyRedPoint is switched by UpdateApplyRedPoint from the cached apply list.
        this.applyRedPoint = this.mTran.Find("Anchor/friendPanel/applyBtn/point").gameObject;
        this.friendScroll = this.mTran.Find("Anchor/friendPanel/LeftList/Friend/panel").GetComponent<UIScrollView>();
        this.tmpFriendScroll = this.mTran.Find("Anchor/friendPanel/LeftList/TimeFriend/panel").GetComponent<UIScrollView>();
        this.blackFriendScroll = this.mTran.Find("Anchor/friendPanel/LeftList/BlackList/panel").GetComponent<UIScrollView>();
        // These drag-finished hooks drive paging: each measures how far the content lies past the
        // panel edge and asks for the next or previous page. The cross-server list gets no such
        // hook here.
        this.friendScroll.onDragFinished = new UIScrollView.OnDragNotification(this.OnFriendDragFinished);
        this.tmpFriendScroll.onDragFinished = new UIScrollView.OnDragNotification(this.OnTmpFriendDragFinished);
        this.blackFriendScroll.onDragFinished = new UIScrollView.OnDragNotification(this.OnBlackFriendDragFinished);
        this.chatPanel = this.mTran.Find("Anchor/friendPanel/chat").gameObject;
        // RequireComponent attaches the chat script when it is missing. InitObjs runs here, before
        // any list callback can reach InitChatGrid2 or ClearCurrentChat on it.
        this.chat = UnityUtils.RequireComponent<NewFriendChatPanel>(this.chatPanel);
        this.chat.InitObjs();
        this.addFriendPanel = this.mTran.Find("Anchor/addPanel").gameObject;
        this.addFriendGrid = this.mTran.Find("Anchor/addPanel/down/panel/grid").GetComponent<UIGrid>();
        this.addFriendTmp = this.mTran.Find("Anchor/addPanel/tmp").gameObject;
        this.addFriendBtn = this.mTran.Find("Anchor/friendPanel/addBtn").gameObject;
        if (this.addFriendBtn != null)
        {
            UIEventListener.Get(this.addFriendBtn).onClick = this.ClickAddFriendBtn;
        }
        this.closeAddFriendBtn = this.mTran.Find("Anchor/addPanel/closeBtn").gameObject;
        // Closing the add pane only hides it; its rows stay until InitAddFriend clears them.
        UIEventListener.Get(this.closeAddFriendBtn).onClick = delegate(GameObject o)
        {
            this.addFriendPanel.SetActive(false);
        };
        // Both sex buttons share ClickSelectSex, which compares the clicked object with
        // selectMaleBtn and selectFemaleBtn.
        this.selectMaleBtn = this.mTran.Find("Anchor/addPanel/up/male").gameObject;
        if (this.selectMaleBtn)
        {
            UIEventListener.Get(this.selectMaleBtn).onClick = this.ClickSelectSex;
        }
        this.selectMaleFlag = this.mTran.Find("Anchor/addPanel/up/male/select").gameObject;
        this.selectFemaleBtn = this.mTran.Find("Anchor/addPanel/up/female").gameObject;
        if (this.selectFemaleBtn)
        {
            UIEventListener.Get(this.selectFemaleBtn).onClick = this.ClickSelectSex;
        }
        this.selectFemaleFlag = this.mTran.Find("Anchor/addPanel/up/female/select").gameObject;
        // changeBtn asks for a new recommendation batch, and ClickChangeAddList and ChangeCD lock
        // it for a countdown.
        this.changeBtn = this.mTran.Find("Anchor/addPanel/down/changeBtn").gameObject;
        if (this.changeBtn)
        {
            UIEventListener.Get(this.changeBtn).onClick = this.ClickChangeAddList;
        }
        this.changeLabel = this.mTran.Find("Anchor/addPanel/down/changeBtn/Label").GetComponent<UILabel>();
        this.serchBtn = this.mTran.Find("Anchor/addPanel/up/Button").gameObject;
        if (this.serchBtn)
        {
            UIEventListener.Get(this.serchBtn).onClick = this.ClickSerchBtn;
        }
        this.serchName = this.mTran.Find("Anchor/addPanel/up/Input").GetComponent<UIInput>();
        // Every edit of the search field goes through OnApplySerchChange, so the text is trimmed
        // and filtered as it is typed.
        EventDelegate.Add(this.serchName.onChange, new EventDelegate.Callback(this.OnApplySerchChange));
        this.m_BlackNode = this.mTran.Find("Anchor/friendPanel/chat/Black").gameObject;
        this.m_BlackName = this.m_BlackNode.transform.Find("name").GetComponent<UILabel>();
        this.m_BlackExplain = this.m_BlackNode.transform.Find("Explain");
        this.m_BlackForGiveBtn = this.m_BlackNode.transform.Find("ButtonForgive").gameObject;
        // The four explanation labels in the blocked-player view are filled once here from
        // localized text.
        this.m_BlackExplain.FindChild("1").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_5);
        this.m_BlackExplain.FindChild("2").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_6);
        this.m_BlackExplain.FindChild("3").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_7);
        this.m_BlackExplain.FindChild("4").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_8);
        // The background pictures load asynchronously; AddTextrue assigns them only if the panel
        // still exists when loading ends.
        this.AddTextrue(this.Frame_elfPicture, this.mTran.Find("Anchor/friendPanel/LeftList/Background/Hint/Texture"));
        this.AddTextrue(this.Frame_heartPicture, this.mTran.Find("Anchor/friendPanel/chat/Hint/Texture"));
        this.mailPanel = this.mTran.Find("Anchor/eamilPanel");
        this.emailRedPoint = this.emailToggle.transform.Find("Prompt");
        // All four lists are requested before a tab is chosen, so each grid is filled whichever
        // tab is shown first.
        this.RequestAllList();
        // chatRelationShip picks the starting tab when the panel opens for a new chat: 1 or 4
        // shows temporary contacts, 0 the friend list, and 5 the cross-server list, which is also
        // built at once from cached data. It is set to -1 after use so the next open ignores it.
        // Without a new-chat request, or with any other code, the tab stored in lastTFriendType is
        // restored. If that matches none of the four, ShowFriendList is not called.
        if (isNewChatFlag && (Singleton<FriendsManager>.Instance.chatRelationShip == 1 || Singleton<FriendsManager>.Instance.chatRelationShip == 4))
        {
            Singleton<FriendsManager>.Instance.chatRelationShip = -1;
            this.ShowFriendList(this.clickTemporaryFriendList);
        }
        else if (isNewChatFlag && Singleton<FriendsManager>.Instance.chatRelationShip == 0)
        {
            Singleton<FriendsManager>.Instance.chatRelationShip = -1;
            this.ShowFriendList(this.clickFriendList);
        }
        else if (isNewChatFlag && Singleton<FriendsManager>.Instance.chatRelationShip == 5)
        {
            Singleton<FriendsManager>.Instance.chatRelationShip = -1;
            this.ShowFriendList(this.clickCrossFriendList);
            this.InitCrossFriendList(Singleton<FriendsManager>.Instance.crossFriendListInfo);
        }
        else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
        {
            this.ShowFriendList(this.clickFriendList);
        }
        else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
        {
            this.ShowFriendList(this.clickCrossFriendList);
            this.InitCrossFriendList(Singleton<FriendsManager>.Instance.crossFriendListInfo);
        }
        else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
        {
            this.ShowFriendList(this.clickTemporaryFriendList);
        }
        else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black)
        {
            this.ShowFriendList(this.clickBlackList);
        }
        // Like the friend lists, the apply list is re-requested at its cached page, or from page 0
        // when nothing is cached.
        if (Singleton<FriendsManager>.Instance.applyListInfo != null)
        {
            Singleton<FriendsManager>.Instance.RequestApplyList(Singleton<FriendsManager>.Instance.applyListInfo.m_page);
        }
        else
        {
            Singleton<FriendsManager>.Instance.RequestApplyList(0);
        }
        // OnPreDestroy removes these subscriptions. They keep the header's like, charm and
        // closeness figures in step with events from FriendsManager.
        Singleton<FriendsManager>.Instance.onUpdateCurrentChatLike += new FriendsManager.UpdateCurrentChatLike(this.OnUpdateCurrentChatLike);
        Singleton<FriendsManager>.Instance.onUpdateCurrentChatCharm += new FriendsManager.UpdateCurrentChatCharm(this.OnUpdateCurrentChatCharm);
        Singleton<FriendsManager>.Instance.onUpdateCurrentChatCloseness += new FriendsManager.UpdateCloseness(this.OnUpdateCurrentChatCloseness);
        Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload += new Friends.RoleHeadPicManager.OnPicDownload(this.OnPicDownloadHandler);
        // The email dot is registered for red-point changes and then set once directly, so it is
        // correct before the first change event arrives.
        Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(new RedPointManager.UpdateRedPointUI(this.UpdateRedPoint), new RedPointType[]
        {
            RedPointType.Email
        });
        this.UpdateRedPoint(RedPointType.Email);
        // RequestAllList asks for the cross-server list only when its cache is empty, but this
        // request is sent on every load.
        Singleton<FriendsManager>.Instance.RequestCrossFriendList();
        // Called last, so the toggles and handlers it uses are already bound.
        this.ApplyOpenType();
    }

    /// <summary>
    /// Non-main toggles always pass. Among main toggles only the one named F_LBS is gated, by a
    /// boolean server setting looked up with a fixed numeric key; every other main toggle passes.
    /// </summary>
    protected override bool CheckFunction(bool isMain, UnityEngine.GameObject go)
    {
        return !isMain || (!(go.name == "F_LBS") || Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673663u));
    }

    /// <summary>
    /// Lets outside code switch the main view. The type is stored first, so ApplyOpenType can still
    /// use it if it has to wait for loading.
    /// </summary>
    public void OpenPanel(PanelType type)
    {
        this.openType = type;
        this.ApplyOpenType();
    }

    /// <summary>
    /// Returns without effect before resources load or after close, and keeps openType for a later
    /// call; OnUIResLoaded calls it again at its end. Friends, the zero value and so the default,
    /// marks only the friend toggle as starting active, forces it on and runs the main-toggle
    /// handler. Email marks the email toggle and goes through OpenEmail, which also builds the mail
    /// view.
    /// </summary>
    void ApplyOpenType()
    {
        if (!this.hasLoaded || this.hasClosed)
        {
            return;
        }

        switch (this.openType)
        {
            case PanelType.Friends:
                this.friendToggle.startsActive = true;
                this.emailToggle.startsActive = false;
                this.LBSToggle.startsActive = false;
                this.friendToggle.SetValue(true);
                this.OnClick_MainToggle(this.friendToggle.gameObject);
                break;
            case PanelType.Email:
                this.friendToggle.startsActive = false;
                this.emailToggle.startsActive = true;
                this.LBSToggle.startsActive = false;
                this.OpenEmail(this.emailToggle.gameObject);
                break;
        }
    }

    /// <summary>
    /// Forwards to the base handler unchanged; OpenEmail and OpenLBS call it before building their
    /// content.
    /// </summary>
    protected override void OnClick_MainToggle(UnityEngine.GameObject go)
    {
        base.OnClick_MainToggle(go);
    }

    /// <summary>
    /// Hides the dot by scaling it to zero rather than deactivating it. When GetRedPointState
    /// reports the email point as set, the scale becomes one. Other red-point types are ignored.
    /// </summary>
    private void UpdateRedPoint(RedPointType type)
    {
        if (type == RedPointType.Email)
        {
            this.emailRedPoint.localScale = ((!Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[]
                {
                    RedPointType.Email
                })) ? Vector3.zero : Vector3.one);
        }
    }

    /// <summary>
    /// Empty text is left alone. Otherwise leading and trailing spaces are removed and the keyword
    /// filter is applied, so ClickSerchBtn sends the filtered text.
    /// </summary>
    private void OnApplySerchChange()
    {
        if (!string.IsNullOrEmpty(this.serchName.value))
        {
            this.serchName.value = Cfgoffstringingame.ReplaceKeyWords(this.serchName.value.Trim());
        }
    }

    /// <summary>
    /// The dot shows only when the cached apply list exists and holds at least one entry. A null
    /// cache, a null list or zero entries all hide it.
    /// </summary>
    public void UpdateApplyRedPoint()
    {
        this.applyRedPoint.SetActive(Singleton<FriendsManager>.Instance.applyListInfo != null && Singleton<FriendsManager>.Instance.applyListInfo.m_listInfo != null && Singleton<FriendsManager>.Instance.applyListInfo.m_listInfo.Count > 0);
    }

    /// <summary>
    /// A currentChatID of 0 means no player is in the header, so the event is ignored. When the
    /// liked player is the one shown, the count is replaced and the like button is dimmed to half
    /// alpha with its collider off. This is the same state InitCurrentChatFriendInfo gives when
    /// m_isGiveLike is set.
    /// </summary>
    private void OnUpdateCurrentChatLike(ulong id, uint like)
    {
        if (NewFriendsPanel.currentChatID == 0uL)
        {
            return;
        }
        if (NewFriendsPanel.currentChatID == id)
        {
            this.currentChatLikeCount.text = like.ToString();
            UISprite likeSprite = this.currentChatLikeBtn.GetComponent<UISprite>();
            BoxCollider likeCollider = this.currentChatLikeBtn.GetComponent<BoxCollider>();
            likeSprite.alpha = 0.5f;
            likeCollider.enabled = false;
        }
    }

    /// <summary>
    /// Only the receiving side matters. The label updates when takeid is the player shown; giveid
    /// and changeValue are not used.
    /// </summary>
    private void OnUpdateCurrentChatCharm(ulong giveid, ulong takeid, uint changeValue, uint Valuenew)
    {
        if (NewFriendsPanel.currentChatID == 0uL)
        {
            return;
        }
        if (NewFriendsPanel.currentChatID == takeid)
        {
            this.currentChatFriendCharmValue.text = Valuenew.ToString();
        }
    }

    /// <summary>
    /// A null info or an empty header is ignored; otherwise the closeness figure is replaced only
    /// when the IDs match.
    /// </summary>
    private void OnUpdateCurrentChatCloseness(Friend2InfoFormal info)
    {
        if (NewFriendsPanel.currentChatID == 0uL || info == null)
        {
            return;
        }
        if (NewFriendsPanel.currentChatID == info.m_base.m_simple.m_id)
        {
            this.currentChatFriendshipValue.text = info.m_closeness.ToString();
        }
    }

    /// <summary>
    /// The friend, temporary and blocked lists are each re-requested at the page number of the last
    /// cached reply, or at page 0 when nothing is cached. The cross-server list has no page and is
    /// requested only when its cache is null or empty.
    /// </summary>
    void RequestAllList()
    {
        if (Singleton<FriendsManager>.Instance.friendListInfo != null)
        {
            Singleton<FriendsManager>.Instance.RequestFriendList(Singleton<FriendsManager>.Instance.friendListInfo.m_page);
        }
        else
        {
            Singleton<FriendsManager>.Instance.RequestFriendList(0);
        }
        if (Singleton<FriendsManager>.Instance.tempFriendListInfo != null)
        {
            Singleton<FriendsManager>.Instance.RequestTmpFriendList(Singleton<FriendsManager>.Instance.tempFriendListInfo.m_page, null);
        }
        else
        {
            Singleton<FriendsManager>.Instance.RequestTmpFriendList(0, null);
        }
        if (Singleton<FriendsManager>.Instance.blackFriendListInfo != null)
        {
            Singleton<FriendsManager>.Instance.RequestBlackList(Singleton<FriendsManager>.Instance.blackFriendListInfo.m_page);
        }
        else
        {
            Singleton<FriendsManager>.Instance.RequestBlackList(0);
        }
        if (Singleton<FriendsManager>.Instance.crossFriendListInfo == null || Singleton<FriendsManager>.Instance.crossFriendListInfo.Count == 0)
        {
            Singleton<FriendsManager>.Instance.RequestCrossFriendList();
        }
    }

    /// <summary>
    /// Called when the user switches tabs. The chosen tab's list is re-requested, and the empty
    /// hint is then set from the rows already in that tab's grid, not from the reply. Each tab has
    /// its own hint text. creatChat is forwarded only with the temporary-list request. Any object
    /// other than the four tabs does nothing.
    /// </summary>
    private void RequestList(UnityEngine.GameObject tab, FriendsManager.CreatChat creatChat = null)
    {
        if (tab == this.clickFriendList)
        {
            if (Singleton<FriendsManager>.Instance.friendListInfo != null)
            {
                Singleton<FriendsManager>.Instance.RequestFriendList(Singleton<FriendsManager>.Instance.friendListInfo.m_page);
            }
            else
            {
                Singleton<FriendsManager>.Instance.RequestFriendList(0);
            }
            if (this.friendGrid.transform.childCount == 0)
            {
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_1);
                return;
            }
            this.noFriendHint.SetActive(false);
            return;
        }
        else if (tab == this.clickCrossFriendList)
        {
            Singleton<FriendsManager>.Instance.RequestCrossFriendList();
            if (this.crossFriendListGrid.transform.childCount == 0)
            {
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_12);
                return;
            }
            this.noFriendHint.SetActive(false);
            return;
        }
        else if (tab == this.clickTemporaryFriendList)
        {
            if (Singleton<FriendsManager>.Instance.tempFriendListInfo != null)
            {
                Singleton<FriendsManager>.Instance.RequestTmpFriendList(Singleton<FriendsManager>.Instance.tempFriendListInfo.m_page, creatChat);
            }
            else
            {
                Singleton<FriendsManager>.Instance.RequestTmpFriendList(0, creatChat);
            }
            if (this.temporaryFriendGrid.transform.childCount == 0)
            {
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_11);
                return;
            }
            this.noFriendHint.SetActive(false);
            return;
        }
        else
        {
            if (tab != this.clickBlackList)
            {
                return;
            }
            if (Singleton<FriendsManager>.Instance.blackFriendListInfo != null)
            {
                Singleton<FriendsManager>.Instance.RequestBlackList(Singleton<FriendsManager>.Instance.blackFriendListInfo.m_page);
            }
            else
            {
                Singleton<FriendsManager>.Instance.RequestBlackList(0);
            }
            if (this.blackGrid.transform.childCount == 0)
            {
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_13);
                return;
            }
            this.noFriendHint.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Fills the header from formal friend data. The previous row's select mark is turned off
    /// unless it is the same object, and the new mark is turned on. Blocked players get only their
    /// name and a forgive button, and the method returns before the chat grid or header figures are
    /// touched. For other types, the gift and like controls show only for non-server, non-blocked
    /// types, and the friendship value shows only for friends.
    /// </summary>
    public void InitCurrentChatFriendInfo(Friend2InfoFormal info, UnityEngine.GameObject selectObj, TFriendType type)
    {
        this.currentChatObj.SetActive(true);
        this.currentChatHint.SetActive(false);
        this.m_BlackNode.SetActive(false);
        if (this.currentSelectFriend != null && this.currentSelectFriend != selectObj)
        {
            this.currentSelectFriend.SetActive(false);
        }
        this.currentSelectFriend = selectObj;
        if (this.currentSelectFriend != null)
        {
            this.currentSelectFriend.SetActive(true);
        }
        NewFriendsPanel.currentChatID = info.m_base.m_simple.m_id;
        if (type == TFriendType.EFriendType_Black)
        {
            this.m_BlackNode.SetActive(true);
            this.m_BlackName.text = info.m_base.m_simple.m_name;
            // The forgive handler reads the static currentChatID when clicked; it was set just
            // above to this player's ID.
            UIEventListener.Get(this.m_BlackForGiveBtn).onClick = delegate(UnityEngine.GameObject go)
            {
                Singleton<FriendsManager>.Instance.RequestRemoveBlack(currentChatID);
            };
            return;
        }
        this.chat.InitChatGrid2((info == null) ? 0uL : info.m_base.m_simple.m_id);
        PlayerCareer.SetHeadIcon(info.m_base.m_simple.m_race, info.m_base.m_simple.m_sex, info.m_base.m_simple.m_career, info.m_base.m_simple.m_head, this.currentChatHeadIcon);
        this.currentChatName.text = info.m_base.m_simple.m_name;
        this.currentChatCareer.spriteName = PlayerCareer.GetCareerIcon(info.m_base.m_simple.m_career, true);
        this.currentChatServerLabel.gameObject.SetActive(false);
        this.currentChatSex.spriteName = PlayerCareer.GetSexIcon(info.m_base.m_simple.m_sex);
        this.currentChatLv.text = info.m_base.m_simple.m_level.ToString();
        this.currentChatFriendshipValue.gameObject.SetActive(type == TFriendType.EFriendType_Friend);
        this.currentChatFriendshipValue.text = info.m_closeness.ToString();
        this.currentChatGift.SetActive(type != TFriendType.EFriendType_Server && type != TFriendType.EFriendType_Black);
        this.currentChatFriendCharmValue.gameObject.SetActive(true);
        this.currentChatFriendCharmValue.text = info.m_base.m_charm.ToString();
        this.currentChatLikeCount.gameObject.SetActive(true);
        this.currentChatLikeCount.text = info.m_base.m_like.ToString();
        this.currentChatLike.gameObject.SetActive(type != TFriendType.EFriendType_Server && type != TFriendType.EFriendType_Black);
        // The handlers are replaced on every call, so the like and gift buttons always act on the
        // player shown last. The like request sends operation 0 along with the count label and the
        // sprite.
        UIEventListener.Get(this.currentChatLikeBtn).onClick = delegate(UnityEngine.GameObject o)
        {
            Singleton<FriendsManager>.Instance.RequestFriendOpration(info.m_base.m_simple.m_id, 0, this.currentChatLikeCount, this.currentChatLikeBtn.GetComponent<UISprite>());
        };
        // Gifting needs the player's level to reach the configured giveGiftLevel. For example,
        // with needLevel 20, a level 19 player gets the prompt with 20 filled in and a level 20
        // player opens the gift view.
        UIEventListener.Get(this.currentChatGift).onClick = delegate(UnityEngine.GameObject o)
        {
            int needLevel = Cfgglobalsetup.GetInt("giveGiftLevel");
            if (PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) >= needLevel)
            {
                Singleton<FriendsManager>.Instance.OpenGift(info.m_base.m_simple.m_id);
            }
            else
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, String.Format(TextManager.GetText_S(TextDef.giveGift_strings_5), needLevel.ToString()), null, null, 0, MsgPriority.Low, true, true);
            }
        };
        // The like button follows m_isGiveLike: if a like was already given, it is drawn at half
        // alpha with no collider so it can't be clicked; otherwise it is drawn at full alpha and
        // is clickable.
        UISprite likeSprite = this.currentChatLikeBtn.GetComponent<UISprite>();
        BoxCollider likeCollider = this.currentChatLikeBtn.GetComponent<BoxCollider>();
        if (info.m_base.m_isGiveLike)
        {
            likeSprite.alpha = 0.5f;
            likeCollider.enabled = false;
        }
        else
        {
            likeSprite.alpha = 1f;
            likeCollider.enabled = true;
        }
        // When RoleHeadPicManager returns a picture, it replaces the career icon. Otherwise the
        // icon set by SetHeadIcon above stays visible.
        UnityEngine.Texture2D roleHeadPic = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(info.m_base.m_simple.m_id, true, true);
        if (roleHeadPic != null)
        {
            this.currentChatHeadTexture.mainTexture = roleHeadPic;
            this.currentChatHeadTexture.gameObject.SetActive(true);
            this.currentChatHeadIcon.gameObject.SetActive(false);
            return;
        }
        this.currentChatHeadTexture.gameObject.SetActive(false);
        this.currentChatHeadIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Version for cross-server data: it shows the server label and hides the friendship, charm and
    /// like figures, as well as the like control. Selection, the blocked branch and the
    /// head-picture choice work as in the formal overload.
    /// </summary>
    public void InitCurrentChatFriendInfo(Friend2InfoCross info, UnityEngine.GameObject selectObj, TFriendType type)
    {
        this.currentChatObj.SetActive(true);
        this.currentChatHint.SetActive(false);
        this.m_BlackNode.SetActive(false);
        if (this.currentSelectFriend != null && this.currentSelectFriend != selectObj)
        {
            this.currentSelectFriend.SetActive(false);
        }
        this.currentSelectFriend = selectObj;
        if (this.currentSelectFriend != null)
        {
            this.currentSelectFriend.SetActive(true);
        }
        if (type == TFriendType.EFriendType_Black)
        {
            this.m_BlackNode.SetActive(true);
            this.m_BlackName.text = info.m_name;
            UIEventListener.Get(this.m_BlackForGiveBtn).onClick = delegate(UnityEngine.GameObject go)
            {
                Singleton<FriendsManager>.Instance.RequestRemoveBlack(currentChatID);
            };
            return;
        }
        NewFriendsPanel.currentChatID = info.m_id;
        this.chat.InitChatGrid2((info == null) ? 0uL : info.m_id);
        PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, this.currentChatHeadIcon);
        this.currentChatGift.SetActive(type != TFriendType.EFriendType_Server && type != TFriendType.EFriendType_Black);
        this.currentChatName.text = info.m_name;
        this.currentChatCareer.spriteName = PlayerCareer.GetCareerIcon(info.m_career, true);
        this.currentChatServerLabel.gameObject.SetActive(true);
        this.currentChatServerLabel.text = info.m_server.ToString();
        this.currentChatSex.spriteName = PlayerCareer.GetSexIcon(info.m_sex);
        this.currentChatLv.text = info.m_level.ToString();
        this.currentChatFriendshipValue.gameObject.SetActive(false);
        this.currentChatFriendCharmValue.gameObject.SetActive(false);
        this.currentChatLikeCount.gameObject.SetActive(false);
        this.currentChatLike.gameObject.SetActive(false);
        UnityEngine.Texture2D roleHeadPic = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(info.m_id, true, true);
        if (roleHeadPic != null)
        {
            this.currentChatHeadTexture.mainTexture = roleHeadPic;
            this.currentChatHeadTexture.gameObject.SetActive(true);
            this.currentChatHeadIcon.gameObject.SetActive(false);
            return;
        }
        this.currentChatHeadTexture.gameObject.SetActive(false);
        this.currentChatHeadIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the header, shows the placeholder hint and empties the chat view; currentChatID and
    /// the row's select mark are left unchanged.
    /// </summary>
    private void DestoryCurrentChat()
    {
        this.currentChatObj.SetActive(false);
        this.currentChatHint.SetActive(true);
        this.chat.ClearCurrentChat();
    }

    /// <summary>
    /// Both overloads turn on the row's child named select and pass it to
    /// InitCurrentChatFriendInfo, which unmarks the previous row; currentSelectFriend ends up
    /// pointing at this mark.
    /// </summary>
    private void SetCurrentChatObj(Friend2InfoFormal info, UnityEngine.GameObject row, TFriendType type)
    {
        UnityEngine.GameObject selectMark = row.transform.Find("select").gameObject;
        selectMark.SetActive(true);
        this.InitCurrentChatFriendInfo(info, selectMark, type);
        this.currentSelectFriend = selectMark;
    }

    private void SetCurrentChatObj(Friend2InfoCross info, UnityEngine.GameObject row, TFriendType type)
    {
        UnityEngine.GameObject selectMark = row.transform.Find("select").gameObject;
        selectMark.SetActive(true);
        this.InitCurrentChatFriendInfo(info, selectMark, type);
        this.currentSelectFriend = selectMark;
    }

    /// <summary>
    /// Adds one page to the friend grid without clearing it, based on the updateType set by
    /// RequestListUp or RequestListDown. Up walks the page backwards and stacks each row 95 units
    /// above the stored top. Down places rows 95 units apart below the stored bottom. updateType
    /// returns to None afterwards, so a call while it is None adds no rows.
    /// </summary>
    public void UpdateFriendList(GS2U_Friend2FormalReset_Sync msg)
    {
        UIScrollView scrollView = this.friendListPanel.GetComponent<UIScrollView>();
        System.Collections.Generic.List<Friend2InfoFormal> m_listInfo = msg.m_listInfo;
        if (Singleton<FriendsManager>.Instance.updateType == FriendUpdateType.Up)
        {
            int offset = 1;
            for (int i = m_listInfo.Count - 1; i >= 0; i--)
            {
                Friend2InfoFormal friend2InfoFormal = m_listInfo[i];
                if (friend2InfoFormal.m_base.m_code != 0uL)
                {
                    this.friendOnLineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.friendGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                // friendTopPosY stays fixed during the loop and is updated only at index 0. With a
                // top of 0 and three rows, indices 2, 1 and 0 land at 95, 190 and 285, the top
                // becomes 285, and the page keeps its order above the old first row.
                itemTrans.localPosition = new Vector3(0f, Singleton<FriendsManager>.Instance.friendTopPosY + (float)(95 * offset), 0f);
                if (i == 0)
                {
                    Singleton<FriendsManager>.Instance.friendTopPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                newFriendsListComponent.SetData(friend2InfoFormal, TFriendType.EFriendType_Friend, scrollView);
                offset++;
            }
        }
        else if (Singleton<FriendsManager>.Instance.updateType == FriendUpdateType.Down)
        {
            for (int j = 0; j < m_listInfo.Count; j++)
            {
                Friend2InfoFormal friendInfo = m_listInfo[j];
                if (friendInfo.m_base.m_code != 0uL)
                {
                    this.friendOnLineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.friendGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                // Example: with the bottom at -285 and two new rows, they land at -380 and -475,
                // and -475 becomes the new bottom.
                itemTrans.localPosition = new Vector3(0f, Singleton<FriendsManager>.Instance.friendBottomPosY - (float)(95 * (j + 1)), 0f);
                if (j == m_listInfo.Count - 1)
                {
                    Singleton<FriendsManager>.Instance.friendBottomPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent listComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                listComponent.SetData(friendInfo, TFriendType.EFriendType_Friend, scrollView);
            }
        }
        // Dragging is disabled only on page 0 with fewer than 4 rows, the same value as
        // panelMaxItemCount. With more rows, or on a later page, the list can be dragged to fetch
        // more pages.
        scrollView.disableDragIfFits = (msg.m_page == 0 && this.friendGrid.transform.childCount < 4);
        Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.None;
        if (this.friendGrid.transform.childCount == 0)
        {
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_1);
            return;
        }
        this.noFriendHint.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the friend grid from a full reply. Old rows are destroyed, new rows are laid out
    /// downward from y 0, and the online count is recounted. When the friend tab is showing, a row
    /// is selected and its chat loaded. A null reply or a null list leaves the grid empty; on the
    /// friend tab it also clears the header and shows the empty hint.
    /// </summary>
    public void InitFriendList(GS2U_Friend2FormalReset_Sync msg)
    {
        UIScrollView scrollView = this.friendListPanel.GetComponent<UIScrollView>();
        int i;
        // Object.Destroy takes effect at the end of the frame, so childCount and the GetChild
        // indices stay stable while this loop runs.
        for (i = 0; i < this.friendGrid.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.friendGrid.transform.GetChild(i).gameObject);
        }
        if (msg == null)
        {
            if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
            {
                this.DestoryCurrentChat();
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_1);
            }
            return;
        }
        if (msg.m_listInfo == null)
        {
            if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
            {
                this.DestoryCurrentChat();
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_1);
            }
            return;
        }
        System.Collections.Generic.List<Friend2InfoFormal> m_listInfo = msg.m_listInfo;
        // savedIndex is found first so the loop below knows whether the remembered player is on
        // this page; -1 means the player is absent and row 0 is selected instead.
        int savedIndex = -1;
        if (NewFriendsPanel.currentChatID != 0uL && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
        {
            for (int j = 0; j < m_listInfo.Count; j++)
            {
                Friend2InfoFormal friend2InfoFormal = m_listInfo[j];
                if (friend2InfoFormal.m_base.m_simple.m_id == NewFriendsPanel.currentChatID)
                {
                    savedIndex = j;
                    break;
                }
            }
        }
        this.friendOnLineCount = 0;
        for (int k = 0; k < m_listInfo.Count; k++)
        {
            Friend2InfoFormal friendInfo = m_listInfo[k];
            // Rows with a nonzero m_code add to friendOnLineCount.
            if (friendInfo.m_base.m_code != 0uL)
            {
                this.friendOnLineCount++;
            }
            UnityEngine.GameObject itemObj = NGUITools.AddChild(this.friendGrid.gameObject, this.friendPanelTmp);
            itemObj.SetActive(true);
            UnityEngine.Transform itemTrans = itemObj.transform;
            // Odd rows turn on their BgSpr background, which gives alternating stripes.
            itemTrans.FindChild("BgSpr").gameObject.SetActive(k % 2 != 0);
            // Row k sits at -95*k. Five rows fill 0, -95, -190, -285 and -380, so 0 is recorded as
            // friendTopPosY and -380 as friendBottomPosY for later paging.
            itemTrans.localPosition = new Vector3(0f, (float)(-95 * k), 0f);
            if (k == 0)
            {
                Singleton<FriendsManager>.Instance.friendTopPosY = itemTrans.localPosition.y;
            }
            else if (k == m_listInfo.Count - 1)
            {
                Singleton<FriendsManager>.Instance.friendBottomPosY = itemTrans.localPosition.y;
            }
            NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
            newFriendsListComponent.SetData(friendInfo, TFriendType.EFriendType_Friend, scrollView);
            // With no player chosen yet, row 0 becomes the selection on the friend tab. Otherwise
            // the row whose ID matches currentChatID is selected, or row 0 when no row matches.
            if (NewFriendsPanel.currentChatID == 0uL)
            {
                if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend && k == 0)
                {
                    this.SetCurrentChatObj(friendInfo, itemObj, TFriendType.EFriendType_Friend);
                    this.chat.InitChatGrid2((friendInfo == null) ? 0uL : friendInfo.m_base.m_simple.m_id);
                }
            }
            else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
            {
                if (friendInfo.m_base.m_simple.m_id == NewFriendsPanel.currentChatID)
                {
                    this.SetCurrentChatObj(friendInfo, itemObj, TFriendType.EFriendType_Friend);
                    this.chat.InitChatGrid2((friendInfo == null) ? 0uL : friendInfo.m_base.m_simple.m_id);
                }
                else if (k == 0 && savedIndex < 0)
                {
                    this.SetCurrentChatObj(friendInfo, itemObj, TFriendType.EFriendType_Friend);
                    this.chat.InitChatGrid2((friendInfo == null) ? 0uL : friendInfo.m_base.m_simple.m_id);
                }
            }
        }
        scrollView.disableDragIfFits = (msg.m_page == 0 && m_listInfo.Count < 4);
        // An empty page on the friend tab clears the header and shows the hint; on other tabs the
        // hint is left to their own builders.
        if (m_listInfo.Count == 0 && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
        {
            this.DestoryCurrentChat();
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_1);
            return;
        }
        if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Friend)
        {
            this.noFriendHint.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Pages the temporary grid the same way UpdateFriendList pages friends, using tmpFriendTopPosY
    /// and tmpFriendBottomPosY as anchors. Each base record is wrapped in a new Friend2InfoFormal
    /// whose m_base is that record, because SetData on a row takes the formal type.
    /// </summary>
    public void UpdateTmpFriendList(GS2U_Friend2TempReset_Sync msg)
    {
        UIScrollView scrollView = this.temporaryFriendListPanel.GetComponent<UIScrollView>();
        System.Collections.Generic.List<Friend2InfoBase> m_listInfo = msg.m_listInfo;
        if (Singleton<FriendsManager>.Instance.updateType == FriendUpdateType.Up)
        {
            int offset = 1;
            Friend2InfoBase tmpFriend2InfoBase = null;
            for (int i = m_listInfo.Count - 1; i >= 0; i--)
            {
                tmpFriend2InfoBase = m_listInfo[i];
                if (tmpFriend2InfoBase.m_code != 0uL)
                {
                    this.tmpFriendOnLineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.temporaryFriendGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                // The stripes follow the index within the reply, so they restart on each page.
                itemTrans.FindChild("BgSpr").gameObject.SetActive(i % 2 != 0);
                itemTrans.localPosition = new Vector3(0f, Singleton<FriendsManager>.Instance.tmpFriendTopPosY + (float)(95 * offset), 0f);
                if (i == 0)
                {
                    Singleton<FriendsManager>.Instance.tmpFriendTopPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                Friend2InfoFormal friend = new Friend2InfoFormal();
                friend.m_base = tmpFriend2InfoBase;
                newFriendsListComponent.SetData(friend, TFriendType.EFriendType_Temp, scrollView);
                offset++;
            }
        }
        else if (Singleton<FriendsManager>.Instance.updateType == FriendUpdateType.Down)
        {
            Friend2InfoBase tmpFriend2InfoBase = null;
            for (int j = 0; j < m_listInfo.Count; j++)
            {
                tmpFriend2InfoBase = m_listInfo[j];
                if (tmpFriend2InfoBase.m_code != 0uL)
                {
                    this.friendOnLineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.temporaryFriendGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                itemTrans.FindChild("BgSpr").gameObject.SetActive(j % 2 != 0);
                itemTrans.localPosition = new Vector3(0f, Singleton<FriendsManager>.Instance.tmpFriendBottomPosY - (float)(95 * (j + 1)), 0f);
                if (j == m_listInfo.Count - 1)
                {
                    Singleton<FriendsManager>.Instance.tmpFriendBottomPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent listComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                Friend2InfoFormal friendInfo = new Friend2InfoFormal();
                friendInfo.m_base = tmpFriend2InfoBase;
                listComponent.SetData(friendInfo, TFriendType.EFriendType_Temp, scrollView);
            }
        }
        scrollView.disableDragIfFits = (msg.m_page == 0 && this.temporaryFriendGrid.transform.childCount < 4);
        Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.None;
        if (this.temporaryFriendGrid.transform.childCount == 0)
        {
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_11);
            return;
        }
        this.noFriendHint.SetActive(false);
    }

    /// <summary>
    /// Rebuild counterpart of UpdateTmpFriendList. The null checks run one after another instead of
    /// returning, so after a missing or empty reply the stranger and onCreatChat handling at the
    /// end still runs. On the temporary tab the empty hint is first cleared and then set again only
    /// when there is nothing to show.
    /// </summary>
    public void InitTmpFriendList(GS2U_Friend2TempReset_Sync msg)
    {
        UIScrollView scrollView = this.temporaryFriendListPanel.GetComponent<UIScrollView>();
        for (int i = 0; i < this.temporaryFriendGrid.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.temporaryFriendGrid.transform.GetChild(i).gameObject);
        }
        if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
        {
            this.noFriendHint.SetActive(false);
        }
        if (msg == null && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
        {
            this.DestoryCurrentChat();
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_11);
        }
        if (msg != null && msg.m_listInfo == null && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
        {
            this.DestoryCurrentChat();
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_11);
        }
        if (msg != null && msg.m_listInfo != null)
        {
            System.Collections.Generic.List<Friend2InfoBase> m_listInfo = msg.m_listInfo;
            int savedIndex = -1;
            if (NewFriendsPanel.currentChatID != 0uL && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
            {
                for (int j = 0; j < m_listInfo.Count; j++)
                {
                    Friend2InfoBase friend2InfoBase = m_listInfo[j];
                    if (friend2InfoBase.m_simple.m_id == NewFriendsPanel.currentChatID)
                    {
                        savedIndex = j;
                        break;
                    }
                }
            }
            this.tmpFriendOnLineCount = 0;
            for (int k = 0; k < m_listInfo.Count; k++)
            {
                Friend2InfoBase friend2InfoBase = m_listInfo[k];
                if (friend2InfoBase.m_code != 0uL)
                {
                    this.tmpFriendOnLineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.temporaryFriendGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                itemTrans.FindChild("BgSpr").gameObject.SetActive(k % 2 != 0);
                itemTrans.localPosition = new Vector3(0f, (float)(-95 * k), 0f);
                if (k == 0)
                {
                    Singleton<FriendsManager>.Instance.tmpFriendTopPosY = itemTrans.localPosition.y;
                }
                else if (k == m_listInfo.Count - 1)
                {
                    Singleton<FriendsManager>.Instance.tmpFriendBottomPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                Friend2InfoFormal friend = new Friend2InfoFormal();
                friend.m_base = friend2InfoBase;
                newFriendsListComponent.SetData(friend, TFriendType.EFriendType_Temp, scrollView);
                // The selection rules match InitFriendList, applied to the temporary tab.
                if (NewFriendsPanel.currentChatID == 0uL)
                {
                    if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp && k == 0)
                    {
                        this.SetCurrentChatObj(friend, itemObj, TFriendType.EFriendType_Temp);
                    }
                    this.chat.InitChatGrid2((friend == null) ? 0uL : friend.m_base.m_simple.m_id);
                }
                else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
                {
                    if (friend.m_base.m_simple.m_id == NewFriendsPanel.currentChatID)
                    {
                        this.SetCurrentChatObj(friend, itemObj, TFriendType.EFriendType_Temp);
                        this.chat.InitChatGrid2((friend == null) ? 0uL : friend.m_base.m_simple.m_id);
                    }
                    else if (k == 0 && savedIndex < 0)
                    {
                        this.SetCurrentChatObj(friend, itemObj, TFriendType.EFriendType_Temp);
                        this.chat.InitChatGrid2((friend == null) ? 0uL : friend.m_base.m_simple.m_id);
                    }
                }
            }
            scrollView.disableDragIfFits = (msg.m_page == 0 && m_listInfo.Count < 4);
            if (m_listInfo.Count == 0 && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
            {
                this.DestoryCurrentChat();
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_11);
            }
            else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Temp)
            {
                this.noFriendHint.SetActive(false);
            }
        }
        // A stranger chat requested through Open is created once, after the list exists, so that
        // an existing row can be found; isStranger is reset first. Otherwise a pending
        // FriendsManager.onCreatChat callback is invoked and then cleared, so it fires only once.
        if (isStranger)
        {
            isStranger = false;
            if (Singleton<FriendsManager>.Instance.strangerInfo != null)
            {
                this.CreatStrangerChat(Singleton<FriendsManager>.Instance.strangerInfo);
                this.noFriendHint.SetActive(false);
            }
        }
        else if (Singleton<FriendsManager>.Instance.onCreatChat != null)
        {
            Singleton<FriendsManager>.Instance.onCreatChat();
            Singleton<FriendsManager>.Instance.onCreatChat = null;
        }
    }

    /// <summary>
    /// Rebuilds the cross-server grid from a plain list with no paging: no page number is read and
    /// no top or bottom positions are stored. A nonzero m_whereis adds to friendOnLineCount, which
    /// the friend builders also use. A null or empty list clears the grid, and on the cross-server
    /// tab it also clears the header.
    /// </summary>
    public void InitCrossFriendList(System.Collections.Generic.List<Friend2InfoCross> list)
    {
        UIScrollView scrollView = this.crossFriendListPanel.GetComponent<UIScrollView>();
        for (int i = 0; i < this.crossFriendListGrid.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.crossFriendListGrid.transform.GetChild(i).gameObject);
        }
        if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
        {
            this.noFriendHint.SetActive(false);
        }
        if (list == null || list.Count == 0)
        {
            if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
            {
                this.DestoryCurrentChat();
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_12);
            }
            return;
        }
        int savedIndex = -1;
        if (NewFriendsPanel.currentChatID != 0uL && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
        {
            for (int j = 0; j < list.Count; j++)
            {
                Friend2InfoCross friend2InfoCross = list[j];
                if (friend2InfoCross.m_id == NewFriendsPanel.currentChatID)
                {
                    savedIndex = j;
                    break;
                }
            }
        }
        this.friendOnLineCount = 0;
        for (int k = 0; k < list.Count; k++)
        {
            Friend2InfoCross crossInfo = list[k];
            if (crossInfo.m_whereis != 0)
            {
                this.friendOnLineCount++;
            }
            UnityEngine.GameObject itemObj = NGUITools.AddChild(this.crossFriendListGrid.gameObject, this.friendPanelTmp);
            itemObj.SetActive(true);
            UnityEngine.Transform itemTrans = itemObj.transform;
            itemTrans.localPosition = new Vector3(0f, (float)(-95 * k), 0f);
            NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
            // Cross-server entries go to SetData directly, without wrapping.
            newFriendsListComponent.SetData(crossInfo, TFriendType.EFriendType_Server, scrollView);
            if (NewFriendsPanel.currentChatID == 0uL)
            {
                if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server && k == 0)
                {
                    this.SetCurrentChatObj(crossInfo, itemObj, TFriendType.EFriendType_Server);
                }
                this.chat.InitChatGrid2((crossInfo == null) ? 0uL : crossInfo.m_id);
            }
            else if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
            {
                if (crossInfo.m_id == NewFriendsPanel.currentChatID)
                {
                    this.SetCurrentChatObj(crossInfo, itemObj, TFriendType.EFriendType_Server);
                    this.chat.InitChatGrid2((crossInfo == null) ? 0uL : crossInfo.m_id);
                }
                else if (k == 0 && savedIndex < 0)
                {
                    this.SetCurrentChatObj(crossInfo, itemObj, TFriendType.EFriendType_Server);
                    this.chat.InitChatGrid2((crossInfo == null) ? 0uL : crossInfo.m_id);
                }
            }
        }
        if (list.Count == 0 && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
        {
            this.DestoryCurrentChat();
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_12);
            return;
        }
        if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Server)
        {
            this.noFriendHint.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Opens a chat with a player who may not be in any list. The panel instance is looked up again
    /// through UIManager and used for every step. Nothing happens if the stranger info or the panel
    /// is missing. The temporary grid is searched for a child named with the stranger's ID, and a
    /// row is appended when none exists. That row's select mark, if found, is passed on.
    /// </summary>
    void CreatStrangerChat(Friend2InfoBase strangerInfo)
    {
        if (strangerInfo == null)
        {
            return;
        }
        NewFriendsPanel uiscript = UIManager.Instance.FindUISceneByType<NewFriendsPanel>(false);
        if (uiscript == null)
        {
            return;
        }
        Friend2InfoFormal friend = new Friend2InfoFormal();
        friend.m_base = strangerInfo;
        UnityEngine.Transform strangerTrans = uiscript.temporaryFriendGrid.transform.Find(strangerInfo.m_simple.m_id.ToString());
        if (strangerTrans == null)
        {
            strangerTrans = uiscript.CreatTmpFriend(friend);
        }
        UnityEngine.Transform selectTrans = (strangerTrans == null) ? null : strangerTrans.Find("select");
        UnityEngine.GameObject selectObj = (selectTrans == null) ? null : selectTrans.gameObject;
        uiscript.InitCurrentChatFriendInfo(friend, selectObj, TFriendType.EFriendType_Temp);
        // Turns on the friend main toggle so the view that holds the header is selected.
        // strangerInfo is then cleared so the request is handled only once.
        uiscript.friendToggle.SetValue(true);
        Singleton<FriendsManager>.Instance.strangerInfo = null;
    }

    /// <summary>
    /// Appends one temporary row below the cached list. With three cached entries it lands at -285,
    /// just under rows at 0, -95 and -190, and tmpFriendBottomPosY moves there so a later Down page
    /// continues beneath it. With no cache the row goes at 0. The row's transform is returned so
    /// the caller can find its select mark.
    /// </summary>
    public UnityEngine.Transform CreatTmpFriend(Friend2InfoFormal finfo)
    {
        GS2U_Friend2TempReset_Sync tempFriendListInfo = Singleton<FriendsManager>.Instance.tempFriendListInfo;
        UIScrollView scrollView = this.temporaryFriendListPanel.GetComponent<UIScrollView>();
        UnityEngine.GameObject itemObj = NGUITools.AddChild(this.temporaryFriendGrid.gameObject, this.friendPanelTmp);
        itemObj.SetActive(true);
        UnityEngine.Transform itemTrans = itemObj.transform;
        int count = (tempFriendListInfo != null && tempFriendListInfo.m_listInfo != null) ? tempFriendListInfo.m_listInfo.Count : 0;
        itemTrans.localPosition = new Vector3(0f, (float)(-95 * count), 0f);
        Singleton<FriendsManager>.Instance.tmpFriendBottomPosY = itemTrans.localPosition.y;
        NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
        newFriendsListComponent.SetData(finfo, TFriendType.EFriendType_Temp, scrollView);
        return itemTrans;
    }

    /// <summary>
    /// Pages the blocked grid the same way UpdateFriendList pages friends, using blackFriendTopPosY
    /// and blackFriendBottomPosY as anchors and the blocked-list hint text.
    /// </summary>
    public void UpdateBlackFriendList(GS2U_Friend2BlackReset_Sync msg)
    {
        UIScrollView scrollView = this.blackListPanel.GetComponent<UIScrollView>();
        System.Collections.Generic.List<Friend2InfoBase> m_listInfo = msg.m_listInfo;
        if (Singleton<FriendsManager>.Instance.updateType == FriendUpdateType.Up)
        {
            int offset = 1;
            Friend2InfoBase tmpFriend2InfoBase = null;
            for (int i = m_listInfo.Count - 1; i >= 0; i--)
            {
                tmpFriend2InfoBase = m_listInfo[i];
                if (tmpFriend2InfoBase.m_code != 0uL)
                {
                    this.blackOnlineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.blackGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                itemTrans.localPosition = new Vector3(0f, Singleton<FriendsManager>.Instance.blackFriendTopPosY + (float)(95 * offset), 0f);
                if (i == 0)
                {
                    Singleton<FriendsManager>.Instance.blackFriendTopPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                Friend2InfoFormal friend = new Friend2InfoFormal();
                friend.m_base = tmpFriend2InfoBase;
                newFriendsListComponent.SetData(friend, TFriendType.EFriendType_Black, scrollView);
                offset++;
            }
        }
        else if (Singleton<FriendsManager>.Instance.updateType == FriendUpdateType.Down)
        {
            Friend2InfoBase tmpFriend2InfoBase = null;
            for (int j = 0; j < m_listInfo.Count; j++)
            {
                tmpFriend2InfoBase = m_listInfo[j];
                if (tmpFriend2InfoBase.m_code != 0uL)
                {
                    this.blackOnlineCount++;
                }
                UnityEngine.GameObject itemObj = NGUITools.AddChild(this.blackGrid.gameObject, this.friendPanelTmp);
                itemObj.SetActive(true);
                UnityEngine.Transform itemTrans = itemObj.transform;
                itemTrans.localPosition = new Vector3(0f, Singleton<FriendsManager>.Instance.blackFriendBottomPosY - (float)(95 * (j + 1)), 0f);
                if (j == m_listInfo.Count - 1)
                {
                    Singleton<FriendsManager>.Instance.blackFriendBottomPosY = itemTrans.localPosition.y;
                }
                NewFriendsListComponent listComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
                Friend2InfoFormal friendInfo = new Friend2InfoFormal();
                friendInfo.m_base = tmpFriend2InfoBase;
                listComponent.SetData(friendInfo, TFriendType.EFriendType_Black, scrollView);
            }
        }
        scrollView.disableDragIfFits = (msg.m_page == 0 && this.blackGrid.transform.childCount < 4);
        Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.None;
        if (this.blackGrid.transform.childCount == 0)
        {
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_13);
            return;
        }
        this.noFriendHint.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the blocked grid. Unlike the other builders it ignores currentChatID: on the
    /// blocked tab, row 0 is selected, which shows the forgive view instead of a chat.
    /// </summary>
    public void InitBlackFriendList(GS2U_Friend2BlackReset_Sync msg)
    {
        UIScrollView scrollView = this.blackListPanel.GetComponent<UIScrollView>();
        int i;
        for (i = 0; i < this.blackGrid.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.blackGrid.transform.GetChild(i).gameObject);
        }
        if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black)
        {
            this.noFriendHint.SetActive(false);
        }
        if (msg == null)
        {
            if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black)
            {
                this.DestoryCurrentChat();
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_13);
            }
            return;
        }
        if (msg.m_listInfo == null)
        {
            if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black)
            {
                this.DestoryCurrentChat();
                this.noFriendHint.SetActive(true);
                this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_13);
            }
            return;
        }
        System.Collections.Generic.List<Friend2InfoBase> m_listInfo = msg.m_listInfo;
        this.blackOnlineCount = 0;
        for (int j = 0; j < m_listInfo.Count; j++)
        {
            Friend2InfoBase friend2InfoBase = m_listInfo[j];
            if (friend2InfoBase.m_code != 0uL)
            {
                this.blackOnlineCount++;
            }
            UnityEngine.GameObject itemObj = NGUITools.AddChild(this.blackGrid.gameObject, this.friendPanelTmp);
            itemObj.SetActive(true);
            UnityEngine.Transform itemTrans = itemObj.transform;
            itemTrans.localPosition = new Vector3(0f, (float)(-95 * j), 0f);
            if (j == 0)
            {
                Singleton<FriendsManager>.Instance.blackFriendTopPosY = itemTrans.localPosition.y;
            }
            else if (j == m_listInfo.Count - 1)
            {
                Singleton<FriendsManager>.Instance.blackFriendBottomPosY = itemTrans.localPosition.y;
            }
            NewFriendsListComponent newFriendsListComponent = NGUITools.AddMissingComponent<NewFriendsListComponent>(itemObj);
            Friend2InfoFormal friend = new Friend2InfoFormal();
            friend.m_base = friend2InfoBase;
            newFriendsListComponent.SetData(friend, TFriendType.EFriendType_Black, scrollView);
            if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black && j == 0)
            {
                this.SetCurrentChatObj(friend, itemObj, TFriendType.EFriendType_Black);
            }
        }
        scrollView.disableDragIfFits = (msg.m_page == 0 && m_listInfo.Count < 4);
        if (m_listInfo.Count == 0 && Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black)
        {
            this.DestoryCurrentChat();
            this.noFriendHint.SetActive(true);
            this.noFriendHint.GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.friendssystem_13);
            return;
        }
        if (Singleton<FriendsManager>.Instance.lastTFriendType == TFriendType.EFriendType_Black)
        {
            this.noFriendHint.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Lets callers check whether the add pane is open before acting on its rows.
    /// </summary>
    public bool IsAddPanelActive()
    {
        return this.addFriendPanel.activeSelf;
    }

    /// <summary>
    /// Removes the add-pane row named with this ID and asks the grid to lay out the remaining rows
    /// again. An ID with no matching row does nothing.
    /// </summary>
    public void UpdateAddPanel(ulong id)
    {
        UnityEngine.Transform rowTrans = this.addFriendGrid.transform.Find(id.ToString());
        if (rowTrans)
        {
            UnityEngine.Object.Destroy(rowTrans.gameObject);
            this.addFriendGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Forwards unchanged to InitAddFriend.
    /// </summary>
    public void InitAddFriendList(System.Collections.Generic.List<Friend2InfoBase> list)
    {
        this.InitAddFriend(list);
    }

    /// <summary>
    /// Clears the add grid and m_addFriendsList, then builds one row per player in the list; a null
    /// list leaves the pane empty. For each row, a positive GetApplyedFriendState shows the applied
    /// marker instead of the add button. The rows are not positioned here; the grid reposition at
    /// the end lays them out.
    /// </summary>
    public void InitAddFriend(System.Collections.Generic.List<Friend2InfoBase> list)
    {
        for (int i = 0; i < this.addFriendGrid.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(this.addFriendGrid.transform.GetChild(i).gameObject);
        }
        this.m_addFriendsList.Clear();
        if (list == null)
        {
            return;
        }
        for (int j = 0; j < list.Count; j++)
        {
            Friend2InfoBase friend2InfoBase = list[j];
            int applyedFriendState = Singleton<FriendsManager>.Instance.GetApplyedFriendState(friend2InfoBase.m_simple.m_id);
            UnityEngine.GameObject itemObj = NGUITools.AddChild(this.addFriendGrid.gameObject, this.addFriendTmp);
            UnityEngine.Transform addBtnTrans = itemObj.transform.FindChild("addBtn");
            UnityEngine.Transform applyedTrans = itemObj.transform.FindChild("applyed");
            if (applyedFriendState > 0)
            {
                addBtnTrans.gameObject.SetActive(false);
                applyedTrans.gameObject.SetActive(true);
            }
            else
            {
                applyedTrans.gameObject.SetActive(false);
                addBtnTrans.gameObject.SetActive(true);
            }
            itemObj.SetActive(true);
            UnityEngine.Transform itemTrans = itemObj.transform;
            NewCommendFriend newCommendFriend = NGUITools.AddMissingComponent<NewCommendFriend>(itemObj);
            Friend2InfoFormal friend = new Friend2InfoFormal();
            friend.m_base = friend2InfoBase;
            newCommendFriend.SetData(friend, TFriendType.EFriendType_None);
            // The ID and row transform are recorded so OnPicDownloadHandler can swap in the head
            // picture when it finishes downloading. Calling the handler right away also shows any
            // picture GetRoleHeadPic can already return.
            NewFriendChatPanel.ChatInfoTrans chatInfoTrans = new NewFriendChatPanel.ChatInfoTrans(friend2InfoBase.m_simple.m_id, itemTrans);
            if (!this.m_addFriendsList.Contains(chatInfoTrans))
            {
                this.m_addFriendsList.Add(chatInfoTrans);
                this.OnPicDownloadHandler(friend2InfoBase.m_simple.m_id);
            }
        }
        this.addFriendGrid.repositionNow = true;
    }

    /// <summary>
    /// Checks the input before searching: empty text, or the player's own name, brings up a prompt
    /// and stops. A search clears both sex marks and sets currentSelectSex to 2, the value used
    /// when neither is marked.
    /// </summary>
    private void ClickSerchBtn(UnityEngine.GameObject obj)
    {
        if (string.IsNullOrEmpty(this.serchName.value))
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.friend_4), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        if (this.serchName.value == PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name))
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.chat_can_not_opt_lp_self), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        this.selectFemaleFlag.SetActive(false);
        this.selectMaleFlag.SetActive(false);
        this.currentSelectSex = 2;
        Singleton<FriendsManager>.Instance.SerchFriend(this.serchName.value);
    }

    /// <summary>
    /// Toggles the sex filter: currentSelectSex is 0 with female marked, 1 with male marked and 2
    /// with neither. Clicking female from 2 marks it and gives 0; clicking female again unmarks it
    /// and gives 2; clicking male while female is marked clears female and gives 1. Each click
    /// requests a new recommendation list with the resulting value.
    /// </summary>
    private void ClickSelectSex(UnityEngine.GameObject sexBtn)
    {
        this.selectFemaleFlag.SetActive(!this.selectFemaleFlag.activeSelf && sexBtn == this.selectFemaleBtn && this.currentSelectSex != 0);
        this.selectMaleFlag.SetActive(!this.selectMaleFlag.activeSelf && sexBtn == this.selectMaleBtn && this.currentSelectSex != 1);
        if (this.selectFemaleFlag.activeSelf)
        {
            this.currentSelectSex = 0;
        }
        else if (this.selectMaleFlag.activeSelf)
        {
            this.currentSelectSex = 1;
        }
        else
        {
            this.currentSelectSex = 2;
        }
        Singleton<FriendsManager>.Instance.RequestRecommendFriendList((byte)this.currentSelectSex, false, false);
    }

    /// <summary>
    /// Ignored while the countdown runs. Otherwise the button's collider is turned off, the
    /// countdown starts at 5 and shows on the label, the repeating timer starts if it isn't already
    /// running, and a new list is requested with the current sex filter.
    /// </summary>
    private void ClickChangeAddList(UnityEngine.GameObject obj)
    {
        if (this.changeAddCD > 0)
        {
            return;
        }
        this.changeBtn.GetComponent<BoxCollider>().enabled = false;
        this.changeAddCD = 5;
        this.changeLabel.text = string.Concat(new object[]
            {
                TextManager.GetText_S(TextDef.friend_19),
                "(",
                this.changeAddCD,
                TextManager.GetText_S(TextDef.B_4),
                ")"
            });
        if (!base.IsInvoking("ChangeCD"))
        {
            base.InvokeRepeating("ChangeCD", 0f, 1f);
        }
        Singleton<FriendsManager>.Instance.RequestRecommendFriendList((byte)this.currentSelectSex, false, false);
    }

    /// <summary>
    /// Invoked by name through InvokeRepeating, so renaming it stops the countdown. Starting from
    /// 5, the ticks show 5, 4, 3, 2 and 1 and count down to 0. The sixth tick stops the timer,
    /// restores the plain label and turns the collider back on, so the button is locked for about
    /// five seconds.
    /// </summary>
    private void ChangeCD()
    {
        if (this.changeAddCD > 0)
        {
            this.changeLabel.text = string.Concat(new object[]
                {
                    TextManager.GetText_S(TextDef.friend_19),
                    "(",
                    this.changeAddCD,
                    TextManager.GetText_S(TextDef.B_4),
                    ")"
                });
            this.changeAddCD--;
        }
        else
        {
            this.changeAddCD = 0;
            base.CancelInvoke("ChangeCD");
            this.changeLabel.text = TextManager.GetText_S(TextDef.friend_19);
            this.changeBtn.GetComponent<BoxCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Fills the add pane from the cached recommendations, or requests a list with filter 2 when
    /// the cache is null or empty. The pane is shown either way and is filled once
    /// InitAddFriendList runs.
    /// </summary>
    private void ClickAddFriendBtn(UnityEngine.GameObject obj)
    {
        if (Singleton<FriendsManager>.Instance.recommendListInfo == null)
        {
            Singleton<FriendsManager>.Instance.RequestRecommendFriendList(2, false, false);
        }
        else if (Singleton<FriendsManager>.Instance.recommendListInfo.Count == 0)
        {
            Singleton<FriendsManager>.Instance.RequestRecommendFriendList(2, false, false);
        }
        else
        {
            this.InitAddFriendList(Singleton<FriendsManager>.Instance.recommendListInfo);
        }
        this.addFriendPanel.SetActive(true);
    }

    /// <summary>
    /// Used during loading: it shows and records the tab without requesting data, because
    /// RequestAllList has already asked for every list.
    /// </summary>
    private void ShowFriendList(UnityEngine.GameObject tab)
    {
        this.ActiveListPanel(tab);
        //记录当前显示List
        this.SaveLastShowType(tab);
        this.currentList = tab;
    }

    /// <summary>
    /// A click on the tab already shown does nothing. Otherwise the tab is recorded before its list
    /// is requested, so the Init* builders see the new lastTFriendType when they decide whether to
    /// select a row or clear the header. The header is cleared right away until a row is chosen.
    /// </summary>
    private void ClickFriendList(UnityEngine.GameObject tab)
    {
        if (tab == this.currentList)
        {
            return;
        }
        //记录当前显示List
        this.SaveLastShowType(tab);
        this.ActiveListPanel(tab);
        this.DestoryCurrentChat();
        this.RequestList(tab, null);
        this.currentList = tab;
    }

    /// <summary>
    /// Shows temporary contacts when called from outside; creatChat is passed along with the list
    /// request.
    /// </summary>
    public void ShowTmpFriendList(FriendsManager.CreatChat creatChat = null)
    {
        //记录当前显示List
        this.SaveLastShowType(this.clickTemporaryFriendList);
        this.RequestList(this.clickTemporaryFriendList, creatChat);
        this.ActiveListPanel(this.clickTemporaryFriendList);
        this.currentList = this.clickTemporaryFriendList;
    }

    /// <summary>
    /// Records and requests the cross-server tab and makes it current; it does not call
    /// ActiveListPanel.
    /// </summary>
    public void ShowCrossFriendList()
    {
        this.SaveLastShowType(this.clickCrossFriendList);
        this.RequestList(this.clickCrossFriendList, null);
        this.currentList = this.clickCrossFriendList;
    }

    /// <summary>
    /// lastTFriendType lives in FriendsManager, so it outlasts the panel. The Init* builders, drag
    /// paging and OnUIResLoaded all read it. Objects that are none of the four tabs leave it
    /// unchanged.
    /// </summary>
    private void SaveLastShowType(UnityEngine.GameObject tab)
    {
        if (tab == this.clickFriendList)
        {
            Singleton<FriendsManager>.Instance.lastTFriendType = TFriendType.EFriendType_Friend;
            return;
        }
        else if (tab == this.clickCrossFriendList)
        {
            Singleton<FriendsManager>.Instance.lastTFriendType = TFriendType.EFriendType_Server;
            return;
        }
        else if (tab == this.clickTemporaryFriendList)
        {
            Singleton<FriendsManager>.Instance.lastTFriendType = TFriendType.EFriendType_Temp;
            return;
        }
        else if (tab == this.clickBlackList)
        {
            Singleton<FriendsManager>.Instance.lastTFriendType = TFriendType.EFriendType_Black;
            return;
        }
    }

    /// <summary>
    /// Only the panel whose tab matches stays active; the other three are turned off. The tab's
    /// toggle is switched on, first through value and then through SetValue.
    /// </summary>
    private void ActiveListPanel(UnityEngine.GameObject tab)
    {
        tab.GetComponent<UIToggle>().value = true;
        this.friendListPanel.SetActive(tab == this.clickFriendList);
        this.crossFriendListPanel.SetActive(tab == this.clickCrossFriendList);
        this.temporaryFriendListPanel.SetActive(tab == this.clickTemporaryFriendList);
        this.blackListPanel.SetActive(tab == this.clickBlackList);
        tab.GetComponent<UIToggle>().SetValue(true);
    }

    /// <summary>
    /// Called by RoleHeadPicManager when a picture finishes downloading, and directly by
    /// InitAddFriend. Each add-pane row with a matching ID gets the texture and hides its icon. If
    /// the picture or the HeadTexture component is missing, the icon shows instead.
    /// </summary>
    void OnPicDownloadHandler(ulong id)
    {
        if (this.m_addFriendsList.Count > 0)
        {
            for (int i = 0; i < this.m_addFriendsList.Count; i++)
            {
                if (id == this.m_addFriendsList[i].sendId)
                {
                    UnityEngine.Texture2D roleHeadPic = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(this.m_addFriendsList[i].sendId, true, true);
                    UITexture headTexture = this.m_addFriendsList[i].trans.FindChild("HeadTexture").GetComponent<UITexture>();
                    UnityEngine.GameObject headIcon = this.m_addFriendsList[i].trans.FindChild("headIcon").gameObject;
                    if (roleHeadPic != null && headTexture != null)
                    {
                        headIcon.SetActive(false);
                        headTexture.gameObject.SetActive(true);
                        headTexture.mainTexture = roleHeadPic;
                    }
                    else
                    {
                        headIcon.SetActive(true);
                        headTexture.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// When a drag ends, the panel computes how far the content must move to sit back inside its
    /// clip area. A negative y calls RequestListDown and a positive y calls RequestListUp; 0 means
    /// the content already fits and nothing is requested.
    /// </summary>
    private void OnFriendDragFinished()
    {
        UnityEngine.Vector3 constrainOffset = this.friendScroll.panel.CalculateConstrainOffset(this.friendScroll.bounds.min, this.friendScroll.bounds.max);
        if (constrainOffset.y < 0f)
        {
            this.RequestListDown();
            return;
        }
        if (constrainOffset.y > 0f)
        {
            this.RequestListUp();
        }
    }

    /// <summary>
    /// Same check for the temporary list. RequestListDown and RequestListUp decide which list to
    /// page from lastTFriendType, not from the scroll view that fired.
    /// </summary>
    private void OnTmpFriendDragFinished()
    {
        UnityEngine.Vector3 constrainOffset = this.tmpFriendScroll.panel.CalculateConstrainOffset(this.tmpFriendScroll.bounds.min, this.tmpFriendScroll.bounds.max);
        if (constrainOffset.y < 0f)
        {
            this.RequestListDown();
            return;
        }
        if (constrainOffset.y > 0f)
        {
            this.RequestListUp();
        }
    }

    /// <summary>
    /// Same check for the blocked list, with the list chosen again from lastTFriendType.
    /// </summary>
    private void OnBlackFriendDragFinished()
    {
        UnityEngine.Vector3 constrainOffset = this.blackFriendScroll.panel.CalculateConstrainOffset(this.blackFriendScroll.bounds.min, this.blackFriendScroll.bounds.max);
        if (constrainOffset.y < 0f)
        {
            this.RequestListDown();
            return;
        }
        if (constrainOffset.y > 0f)
        {
            this.RequestListUp();
        }
    }

    /// <summary>
    /// Fetches the page after the lowest one loaded for the current tab. The page size is the first
    /// entry of a config array, cached on first use. The page count is rounded up: 23 entries at 10
    /// per page gives 3 pages, so once the bottom page is 2 nothing more is sent, while 20 entries
    /// gives exactly 2. updateType becomes Down so the Update* method appends the reply below. The
    /// cross-server tab has no case.
    /// </summary>
    private void RequestListDown()
    {
        switch(Singleton<FriendsManager>.Instance.lastTFriendType)
        {
            case TFriendType.EFriendType_Friend:
            {
                GS2U_Friend2FormalReset_Sync friendListInfo = Singleton<FriendsManager>.Instance.friendListInfo;
                if (friendListInfo == null)
                {
                    return;
                }
                if (Singleton<FriendsManager>.Instance.ShowPlayesPerPage == 0)
                {
                    Singleton<FriendsManager>.Instance.ShowPlayesPerPage = Cfgglobalsetup.GetIntArray("friend2_formal_page_count")[0];
                }
                int pageCount = (friendListInfo.m_count % Singleton<FriendsManager>.Instance.ShowPlayesPerPage == 0) ? (friendListInfo.m_count / Singleton<FriendsManager>.Instance.ShowPlayesPerPage) : (friendListInfo.m_count / Singleton<FriendsManager>.Instance.ShowPlayesPerPage + 1);
                if (Singleton<FriendsManager>.Instance.friendBottomPage >= pageCount - 1)
                {
                    return;
                }
                FriendsManager requester = Singleton<FriendsManager>.Instance;
                FriendsManager pageHolder = Singleton<FriendsManager>.Instance;
                // The assignment inside the cast stores the incremented bottom page and sends that
                // new value as the page number.
                requester.RequestFriendList((byte)(pageHolder.friendBottomPage = pageHolder.friendBottomPage + 1));
                Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.Down;
                break;
            }
            case TFriendType.EFriendType_Temp:
            {
                GS2U_Friend2TempReset_Sync tempFriendListInfo = Singleton<FriendsManager>.Instance.tempFriendListInfo;
                if (tempFriendListInfo == null)
                {
                    return;
                }
                if (Singleton<FriendsManager>.Instance.tmpShowPlayesPerPage == 0)
                {
                    Singleton<FriendsManager>.Instance.tmpShowPlayesPerPage = Cfgglobalsetup.GetIntArray("friend2_temp_page_count")[0];
                }
                int pageCount = (tempFriendListInfo.m_count % Singleton<FriendsManager>.Instance.tmpShowPlayesPerPage == 0) ? (tempFriendListInfo.m_count / Singleton<FriendsManager>.Instance.tmpShowPlayesPerPage) : (tempFriendListInfo.m_count / Singleton<FriendsManager>.Instance.tmpShowPlayesPerPage + 1);
                if (Singleton<FriendsManager>.Instance.tmpFriendBottomPage >= pageCount - 1)
                {
                    return;
                }
                FriendsManager requester = Singleton<FriendsManager>.Instance;
                FriendsManager pageHolder = Singleton<FriendsManager>.Instance;
                requester.RequestTmpFriendList((byte)(pageHolder.tmpFriendBottomPage = pageHolder.tmpFriendBottomPage + 1), null);
                Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.Down;
                break;
            }
            case TFriendType.EFriendType_Black:
            {
                GS2U_Friend2BlackReset_Sync blackFriendListInfo = Singleton<FriendsManager>.Instance.blackFriendListInfo;
                if (blackFriendListInfo == null)
                {
                    return;
                }
                if (Singleton<FriendsManager>.Instance.blackShowPlayesPerPage == 0)
                {
                    Singleton<FriendsManager>.Instance.blackShowPlayesPerPage = Cfgglobalsetup.GetIntArray("friend2_black_page_count")[0];
                }
                int pageCount = (blackFriendListInfo.m_count % Singleton<FriendsManager>.Instance.blackShowPlayesPerPage == 0) ? (blackFriendListInfo.m_count / Singleton<FriendsManager>.Instance.blackShowPlayesPerPage) : (blackFriendListInfo.m_count / Singleton<FriendsManager>.Instance.blackShowPlayesPerPage + 1);
                if (Singleton<FriendsManager>.Instance.blackFriendBottomPage >= pageCount - 1)
                {
                    return;
                }
                FriendsManager requester = Singleton<FriendsManager>.Instance;
                FriendsManager pageHolder = Singleton<FriendsManager>.Instance;
                requester.RequestBlackList((byte)(pageHolder.blackFriendBottomPage = pageHolder.blackFriendBottomPage + 1));
                Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.Down;
                break;
            }
        }
    }

    /// <summary>
    /// Fetches the page above the highest one loaded. Nothing is sent when the top page is already
    /// 0. Otherwise the top page is decremented and requested, and updateType becomes Up so the
    /// Update* method stacks the reply above the first row. For example, from a top page of 2, page
    /// 1 is requested and 1 is stored.
    /// </summary>
    private void RequestListUp()
    {
        switch (Singleton<FriendsManager>.Instance.lastTFriendType)
        {
            case TFriendType.EFriendType_Friend:
                {
                    GS2U_Friend2FormalReset_Sync friendListInfo = Singleton<FriendsManager>.Instance.friendListInfo;
                    if (friendListInfo == null)
                    {
                        return;
                    }
                    if (Singleton<FriendsManager>.Instance.friendTopPage <= 0)
                    {
                        return;
                    }
                    FriendsManager requester = Singleton<FriendsManager>.Instance;
                    FriendsManager pageHolder = Singleton<FriendsManager>.Instance;
                    requester.RequestFriendList((byte)(pageHolder.friendTopPage = pageHolder.friendTopPage - 1));
                    Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.Up;
                    break;
                }
            case TFriendType.EFriendType_Temp:
                {
                    GS2U_Friend2TempReset_Sync tempFriendListInfo = Singleton<FriendsManager>.Instance.tempFriendListInfo;
                    if (tempFriendListInfo == null)
                    {
                        return;
                    }
                    if (Singleton<FriendsManager>.Instance.tmpFriendTopPage <= 0)
                    {
                        return;
                    }
                    FriendsManager requester = Singleton<FriendsManager>.Instance;
                    FriendsManager pageHolder = Singleton<FriendsManager>.Instance;
                    requester.RequestTmpFriendList((byte)(pageHolder.tmpFriendTopPage = pageHolder.tmpFriendTopPage - 1), null);
                    Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.Up;
                    break;
                }
            case TFriendType.EFriendType_Black:
                {
                    GS2U_Friend2BlackReset_Sync blackFriendListInfo = Singleton<FriendsManager>.Instance.blackFriendListInfo;
                    if (blackFriendListInfo == null)
                    {
                        return;
                    }
                    if (Singleton<FriendsManager>.Instance.blackFriendTopPage <= 0)
                    {
                        return;
                    }
                    FriendsManager requester = Singleton<FriendsManager>.Instance;
                    FriendsManager pageHolder = Singleton<FriendsManager>.Instance;
                    requester.RequestBlackList((byte)(pageHolder.blackFriendTopPage = pageHolder.blackFriendTopPage - 1));
                    Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.Up;
                    break;
                }
        }
    }

    /// <summary>
    /// Selecting the email tab marks the email red point as changed, then builds the mail view on
    /// first use. The prefab is loaded once and cached in mailObj, instantiated under mailPanel at
    /// zero local position and unit scale, and its MailPanel is kept in mail. Later calls reuse it.
    /// </summary>
    private void OpenEmail(UnityEngine.GameObject obj)
    {
        this.OnClick_MainToggle(obj);
        Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[]
        {
            RedPointType.Email
        });
        if (this.mail == null)
        {
            if (this.mailObj == null)
            {
                this.mailObj = Res.ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/NewFriend/mail", null);
            }
            UnityEngine.GameObject mailRoot = UnityEngine.Object.Instantiate(this.mailObj) as UnityEngine.GameObject;
            mailRoot.transform.parent = this.mailPanel;
            mailRoot.transform.localPosition = UnityEngine.Vector3.zero;
            mailRoot.transform.localScale = UnityEngine.Vector3.one;
            this.mail = UnityUtils.RequireComponent<MailPanel>(mailRoot);
        }
    }

    /// <summary>
    /// The LBS script is attached to its existing node on first selection and reused after that.
    /// </summary>
    private void OpenLBS(UnityEngine.GameObject obj)
    {
        this.OnClick_MainToggle(obj);
        if (this.lbsFriendsPanel == null)
        {
            this.lbsFriendsPanel = UnityUtils.RequireComponent<LBSFriendsPanel>(this.lbsFriendsPanelTrans.gameObject);
        }
    }

    /// <summary>
    /// Loads a texture from path and, when loading ends, checks that the panel still exists; this
    /// != null uses Unity's destroyed-object comparison. If the panel exists, the texture is added
    /// to m_dynaUsedTextures and set on trans's UITexture when both are present. Otherwise it is
    /// unloaded at once, so the loaded texture isn't left without an owner.
    /// </summary>
    void AddTextrue(string path, UnityEngine.Transform trans)
    {
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
            {
                UnityEngine.Texture2D tex2D = retObject as UnityEngine.Texture2D;
                if (tex2D != null)
                {
                    if (this.m_dynaUsedTextures != null && this != null && rootTransform != null)
                    {
                        this.m_dynaUsedTextures.Add(tex2D);
                        if (trans != null)
                        {
                            UITexture uiTexture = trans.GetComponent<UITexture>();
                            if (uiTexture != null)
                            {
                                uiTexture.mainTexture = tex2D;
                            }
                        }
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref tex2D);
                    }
                }
            }, 0);

    }

    /// <summary>
    /// Undoes what this panel put into shared singletons. It clears the pending chat callback, the
    /// card flag and the recommendation cache, and removes each event handler with a delegate equal
    /// to the one added. It resets the pages and anchor positions of the three paged lists to 0 and
    /// updateType to None, so the next open starts fresh. It also removes the email listener and
    /// marks the friend red point as changed.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (Singleton<FriendsManager>.Instance != null)
        {
            Singleton<FriendsManager>.Instance.onCreatChat = null;
            Singleton<FriendsManager>.Instance.isInitPlayerCardInfo = false;
            Singleton<FriendsManager>.Instance.recommendListInfo = null;
            Singleton<FriendsManager>.Instance.onUpdateCurrentChatLike -= new FriendsManager.UpdateCurrentChatLike(this.OnUpdateCurrentChatLike);
            Singleton<FriendsManager>.Instance.onUpdateCurrentChatCharm -= new FriendsManager.UpdateCurrentChatCharm(this.OnUpdateCurrentChatCharm);
            Singleton<FriendsManager>.Instance.onUpdateCurrentChatCloseness -= new FriendsManager.UpdateCloseness(this.OnUpdateCurrentChatCloseness);
            if (Singleton<Friends.RoleHeadPicManager>.Instance != null)
            {
                Singleton<Friends.RoleHeadPicManager>.Instance.onPicDownload -= new Friends.RoleHeadPicManager.OnPicDownload(this.OnPicDownloadHandler);
            }
            Singleton<FriendsManager>.Instance.updateType = FriendUpdateType.None;
            Singleton<FriendsManager>.Instance.friendTopPage = 0;
            Singleton<FriendsManager>.Instance.friendBottomPage = 0;
            Singleton<FriendsManager>.Instance.friendTopPosY = 0f;
            Singleton<FriendsManager>.Instance.friendBottomPosY = 0f;
            Singleton<FriendsManager>.Instance.tmpFriendTopPage = 0;
            Singleton<FriendsManager>.Instance.tmpFriendBottomPage = 0;
            Singleton<FriendsManager>.Instance.tmpFriendTopPosY = 0f;
            Singleton<FriendsManager>.Instance.tmpFriendBottomPosY = 0f;
            Singleton<FriendsManager>.Instance.blackFriendTopPage = 0;
            Singleton<FriendsManager>.Instance.blackFriendBottomPage = 0;
            Singleton<FriendsManager>.Instance.blackFriendTopPosY = 0f;
            Singleton<FriendsManager>.Instance.blackFriendBottomPosY = 0f;
        }
        if (Singleton<RedPointManager>.Instance != null)
        {
            Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(new RedPointManager.UpdateRedPointUI(this.UpdateRedPoint), new RedPointType[]
                {
                    RedPointType.Email
                });
            Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[]
                {
                    RedPointType.Friend
                });
        }
        
    }

    /// <summary>
    /// Closes this instance through UIManager, as the static Close does for the instance it finds.
    /// </summary>
    private void OnClose(UnityEngine.GameObject go)
    {
        UIManager.Instance.CloseScene(this, true);
    }

    /// <summary>
    /// Set by Open and read while loading; InitTmpFriendList clears it after creating the stranger
    /// chat.
    /// </summary>
    private static bool isStranger;

    /// <summary>
    /// Set by Open. When it is false, OnUIResLoaded skips chatRelationShip and restores the last
    /// tab.
    /// </summary>
    private static bool isNewChatFlag;
    /// <summary>
    /// Add-pane rows keyed by player ID, used to apply head pictures as they download; cleared on
    /// every rebuild.
    /// </summary>
    private System.Collections.Generic.List<NewFriendChatPanel.ChatInfoTrans> m_addFriendsList = new System.Collections.Generic.List<NewFriendChatPanel.ChatInfoTrans>();
    private string Frame_elfPicture = "Textures/UI/Base_Bg_3";
    private string Frame_heartPicture = "Textures/UI/Base_Bg_2";
    private string m_bg1Spr = "Base_Bg4_1";
    private string m_bg2Spr = "Base_Bg4_4";
    /// <summary>
    /// Row count below which page 0 disables dragging; the builders compare against the literal 4.
    /// </summary>
    private const int panelMaxItemCount = 4;
    /// <summary>
    /// The select mark of the highlighted row; it is turned off when another row is chosen.
    /// </summary>
    private UnityEngine.GameObject currentSelectFriend;
    /// <summary>
    /// ID of the player in the header, 0 when there is none. It is static, so it persists between
    /// openings and can be preset by Open. Event handlers compare against it, and the builders use
    /// it to reselect that player.
    /// </summary>
    public static ulong currentChatID;
    private UnityEngine.Transform mTran;
    private UnityEngine.GameObject friendPanel;
    private UIGrid friendGrid;
    private UnityEngine.Transform temporaryFriendList;
    public UIGrid temporaryFriendGrid;
    private UnityEngine.Transform blackList;
    private UIGrid blackGrid;
    private UnityEngine.GameObject friendListPanel;
    private UnityEngine.GameObject noFriendHint;
    private UnityEngine.GameObject temporaryFriendListPanel;
    private UnityEngine.GameObject crossFriendListPanel;
    public UIGrid crossFriendListGrid;
    private UnityEngine.GameObject blackListPanel;
    private UnityEngine.GameObject friendPanelTmp;
    private UILabel currentChatLv;
    private UILabel currentChatName;
    private UITexture currentChatHeadTexture;
    private UISprite currentChatHeadIcon;
    private UILabel currentChatFriendshipValue;
    private UILabel currentChatFriendCharmValue;
    private UnityEngine.GameObject currentChatLike;
    private UnityEngine.GameObject currentChatGift;
    private UILabel currentChatLikeCount;
    private UnityEngine.GameObject currentChatLikeBtn;
    private UISprite currentChatCareer;
    private UILabel currentChatServerLabel;
    private UISprite currentChatSex;
    private UnityEngine.GameObject currentChatHint;
    private UnityEngine.GameObject currentChatObj;
    private UnityEngine.GameObject sendMsgBtn;
    private UnityEngine.GameObject insertBtn;
    private UnityEngine.GameObject voiceBtn;
    private UIInput chatInput;
    private UnityEngine.GameObject clickFriendList;
    private UnityEngine.GameObject clickCrossFriendList;
    private UnityEngine.GameObject clickTemporaryFriendList;
    private UnityEngine.GameObject clickBlackList;
    private UnityEngine.GameObject applyBtn;
    private UnityEngine.GameObject applyRedPoint;
    public UIToggle friendToggle;
    private UIToggle emailToggle;
    private UIToggle LBSToggle;
    private UIScrollView friendScroll;
    private UIScrollView tmpFriendScroll;
    private UIScrollView blackFriendScroll;
    private UnityEngine.GameObject m_BlackNode;
    private UILabel m_BlackName;
    private UnityEngine.Transform m_BlackExplain;
    private UnityEngine.GameObject m_BlackForGiveBtn;
    private UnityEngine.GameObject addFriendPanel;
    private UIGrid addFriendGrid;
    private UnityEngine.GameObject addFriendTmp;
    private UnityEngine.GameObject addFriendBtn;
    private UnityEngine.GameObject selectMaleBtn;
    private UnityEngine.GameObject selectFemaleBtn;
    private UnityEngine.GameObject selectMaleFlag;
    private UnityEngine.GameObject selectFemaleFlag;
    private UnityEngine.GameObject changeBtn;
    private UILabel changeLabel;
    private UnityEngine.GameObject serchBtn;
    private UIInput serchName;
    private UnityEngine.GameObject closeAddFriendBtn;
    private UnityEngine.GameObject chatPanel;
    public NewFriendChatPanel chat;
    /// <summary>
    /// Sex filter sent with recommendation requests: 0 with female marked, 1 with male, 2 with
    /// neither.
    /// </summary>
    private int currentSelectSex = 2;
    private UnityEngine.Object mailObj;
    private UnityEngine.Transform mailPanel;
    public MailPanel mail;
    public LBSFriendsPanel lbsFriendsPanel;
    private UnityEngine.Transform lbsFriendsPanelTrans;
    private UnityEngine.Transform emailRedPoint;

    private PanelType opentype;
    /// <summary>
    /// View requested through OpenPanel; defaults to Friends, the zero value.
    /// </summary>
    private PanelType openType;

    /// <summary>
    /// Online counts gathered by the builders from a nonzero m_code or m_whereis; the friend and
    /// cross-server builders both write friendOnLineCount.
    /// </summary>
    private int friendOnLineCount;
    private int tmpFriendOnLineCount;
    private int blackOnlineCount;
    /// <summary>
    /// Seconds left before changeBtn can be used again; 0 means it is ready.
    /// </summary>
    private int changeAddCD;
    /// <summary>
    /// The tab shown now; ClickFriendList compares against it to ignore repeat clicks.
    /// </summary>
    private UnityEngine.GameObject currentList;

    /// <summary>
    /// Main views that OpenPanel can select; ApplyOpenType handles both.
    /// </summary>
    public enum PanelType
    {
        Friends,
        Email,
    }
}
