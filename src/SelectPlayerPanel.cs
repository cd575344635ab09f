/*
 * Role-selection screen: it takes the login module's role list, sorts it by role ID in place,
 * builds one row per role plus a trailing create row, and shows a 3D model of the chosen role. A
 * click on a role row only records the new index and sets m_selectChanged, and OnUpdate rebuilds
 * the model and the rename button on the next frame. Buttons either set flags on the current
 * SelectPlayerState, open the delete and rename panels, or send the enter request through
 * LoginLogic. Server replies for deletion, renaming, map change and a fresh role list arrive
 * through handlers registered in RegisterMessage and disposed in OnPreDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Common;
using GameLogic;
using Locale;
using Network;
using Network.Messages;


class SelectPlayerPanel : UIScene
{
    /// <summary>
    /// Role cap for the create row: with this many roles or more, the trailing create row is hidden
    /// and gets no Add handler.
    /// </summary>
    private const int MaxPlayerCount = 4;

    /// <summary>
    /// PlayerPrefs key under which OnClick_EnterGame saves the entered row index, and
    /// InitPlayerInfoList reads it back as the first selection.
    /// </summary>
    public static string m_lastSelectPlayer = "lastEnterPlayerIndex";

    /// <summary>
    /// Index into m_playerInfoList of the selected role; -1 means none. UpdateButton sets it to -1
    /// when the list is empty, and OnClick_EnterGame refuses to proceed in that case.
    /// </summary>
    public int m_selectPlayerIndex = -1;
    /// <summary>
    /// Handler registration built in RegisterMessage; DestoryMsg disposes it and sets it back to
    /// null.
    /// </summary>
    NetMessageReg m_msgReg = null;

    /// <summary>
    /// Rotation and scale passed to SetModelParent each time LoadModel builds a model.
    /// </summary>
    Vector3 m_modelAngle = new Vector3(0, 180, 0);
    int m_modelScale = 350;
    /// <summary>
    /// Model of the selected role. LoadModel destroys the previous one before building another, and
    /// OnUpdate ticks it each frame.
    /// </summary>
    PlayerSkinUI m_playerModel = null;
    /// <summary>
    /// Mount point and drag area for the model, both found under Anchor/Model.
    /// </summary>
    GameObject m_point = null;
    GameObject m_dragModel = null;
    UILabel m_playerName = null;

    /// <summary>
    /// Container of the role rows, and the template cloned when the container has fewer children
    /// than rows are needed.
    /// </summary>
    Transform m_playerInfoListTrans = null;
    GameObject m_playerInfoClone = null;

    GameObject m_backLogin = null;
    GameObject m_enterGame = null;
    GameObject m_createPlayer = null;
    GameObject m_deletePlayer = null;
    GameObject m_reNameBtn = null;

    /// <summary>
    /// Source for picking one of the rest animations below at random each time LoadModel builds a
    /// model.
    /// </summary>
    System.Random m_rand = new System.Random();
    string[] m_normalAnim_rest = { "idle_rest1", "idle_rest2", "victory" };

    /// <summary>
    /// Set by OnClick_SelectPlayer and cleared by OnUpdate after it rebuilds the model, so the work
    /// of a click runs on the following frame.
    /// </summary>
    bool m_selectChanged = false;

    /// <summary>
    /// Role entries sorted by m_roleID. Row i of the list container shows entry i, and the row
    /// after the last entry is the create row.
    /// </summary>
    public List<UserPlayerData> m_playerInfoList;
    UILabel m_serverName;

    /// <summary>
    /// Reuses an existing instance by reactivating it, or loads the panel from its resource path,
    /// and returns it either way.
    /// </summary>
    public static SelectPlayerPanel Open()
    {
        var panel = UIManager.Instance.FindUISceneByType<SelectPlayerPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<SelectPlayerPanel>("UI/Panel/LoginProccessPanel/SelectPlayerPanel");	 
        }
        else
        {
            panel.gameObject.SetActive(true) ;
		}		
		return panel;
	}

    /// <summary>
    /// Does nothing when no instance is found.
    /// </summary>
    public static void Close()
    {
        var panel = UIManager.Instance.FindUISceneByType<SelectPlayerPanel>();
        if (panel != null)
            UIManager.Instance.CloseScene(panel);
    }


    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        // A missing list becomes an empty one, so the code below can use Count without null
        // checks. An empty list gives a screen with only the create row.
        m_playerInfoList = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList != null ? Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList.m_info : null;
        if (null == m_playerInfoList)
            m_playerInfoList = new List<UserPlayerData>();

        // Sorting by role ID fixes the row order, so the index saved in PlayerPrefs points at the
        // same role next time as long as the set of roles is unchanged.
        m_playerInfoList.Sort((a, b) =>
        {
            return a.m_roleID.CompareTo(b.m_roleID);
        });
        
        //角色模型信息
        m_point = _rootTransform.Find("Anchor/Model/Point").gameObject;
        m_dragModel = _rootTransform.Find("Anchor/Model").gameObject;
        m_playerName = _rootTransform.Find("Anchor/Name").GetComponent<UILabel>();

        m_playerInfoListTrans = _rootTransform.Find("Left/PlayerList");
        m_playerInfoClone = _rootTransform.Find("Left/Clone").gameObject;

        m_deletePlayer = rootTransform.FindChild("Left/Delete").gameObject;
        m_backLogin = rootTransform.FindChild("BottomLeft/LoginButton").gameObject;
        m_enterGame = rootTransform.FindChild("BottomRight/EnterButton").gameObject;
        m_createPlayer = rootTransform.FindChild("Bottom/CreateButton").gameObject;
        m_reNameBtn = rootTransform.FindChild("Bottom/RenameButton").gameObject;
		m_serverName = _rootTransform.Find("Top/ServerInfo/ServerName").GetComponent<UILabel>();
		var info = Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo;
		// With no login server selected, the server name is left empty.
		m_serverName.text = info == null ? "" : info.name;

        // InitPlayerInfoList comes after the node lookups above because it uses m_reNameBtn and
        // the list nodes, and it calls LoadModel, which needs m_point and m_playerName.
        InitEvent();
        RegisterMessage();

        InitPlayerInfoList();

        // This OpenCamera is matched by CloseCamera in OnPreDestroy.
        UIManager.Instance.OpenCamera(Common.CameraType.Full3D);
    }

    /// <summary>
    /// Undoes OnUIResLoaded: removes any waiting mask, unregisters the handlers, destroys the
    /// model, resets the selection and closes the Full3D camera. The camera is left alone when
    /// UIManager.Instance is null.
    /// </summary>
    protected override void OnPreDestroy()
    {
        PanelTool.UN_MaskPanel();
        DestoryMsg();
        if (null != m_playerModel)
        {
            m_playerModel.Destroy();
            m_playerModel = null;
        }

        m_playerInfoList = null;
        m_selectPlayerIndex = -1;
        if (UIManager.Instance != null)
            UIManager.Instance.CloseCamera(Common.CameraType.Full3D);
    }

    public override void OnUpdate()
    {
        // Nothing runs until the resources have loaded and the fields have been set.
        if (!hasLoaded)
            return;

        //当前选择的角色索引发生变化，所以需要重新切换人物模型
        if (m_selectChanged)
        {
            // The click is handled here one frame late. LoadModel rebuilds the model and the
            // buttons, then the rename button follows the newly selected role's m_canRename flag.
            LoadModel();

            if (m_playerInfoList[m_selectPlayerIndex].m_canRename)
                m_reNameBtn.gameObject.SetActive(true);
            else
                m_reNameBtn.gameObject.SetActive(false);

            m_selectChanged = false;
        }

        if (null != m_playerModel)
        {
            // The model is ticked from this panel each frame.
            m_playerModel.Update();
        }
    }

    //按钮点击回调
    void InitEvent()
    {
        // Each button gets its handler once, since InitEvent is called only from OnUIResLoaded.
        UIEventListener.Get(m_backLogin).onClick += OnClick_BackLogin;
        UIEventListener.Get(m_createPlayer).onClick += OnClick_CreateNewPlayer;
        UIEventListener.Get(m_enterGame).onClick += OnClick_EnterGame;
        UIEventListener.Get(m_deletePlayer).onClick += OnClick_DeletePlayer;
        UIEventListener.Get(m_reNameBtn).onClick += OnClick_ReName;
    }

    void InitPlayerInfoList()
    {
#region show player list

        // Every existing row is hidden first. The loop below reactivates only the rows it uses, so
        // rows left over from a longer list stay hidden.
        for (int i = 0; i < m_playerInfoListTrans.childCount; ++i)
        {
            m_playerInfoListTrans.GetChild(i).gameObject.SetActive(false);
        }

        Transform item = null;

        // The loop runs Count + 1 times: rows 0 to Count-1 show roles and row Count is the create
        // row. With 2 roles, rows 0 and 1 get icons and row 2 gets the Add button.
        for (int i = 0; i <= m_playerInfoList.Count; ++i)
        {
            // Existing children are reused in order, and a clone of the template is added only
            // when the container runs short.
            if (i < m_playerInfoListTrans.childCount)
            {
                item = m_playerInfoListTrans.GetChild(i);
                item.gameObject.SetActive(true);
            }
            else
            {
                item = UnityEngine.Object.Instantiate<GameObject>(m_playerInfoClone, m_playerInfoListTrans).transform;
                Common.UnityUtils.Reset(item);
            }

            Transform createRole = item.Find("Add");
            Transform roleIcon = item.Find("Icon") ;
            Transform levelIcon = item.Find("Level");

            // Only the last row is the create row. It shows Add and hides the icon and level.
            bool isCreateRole = i == m_playerInfoList.Count;
            createRole.gameObject.SetActive(isCreateRole);
            roleIcon.gameObject.SetActive(!isCreateRole);
            levelIcon.gameObject.SetActive(!isCreateRole);

            if (!isCreateRole)
            {
                UISprite sp = roleIcon.GetComponent<UISprite>() ;
                // The icon and its Check child get the two variants of the career icon, chosen by
                // the boolean argument.
                sp.spriteName = PlayerCareer.GetCareerIcon(m_playerInfoList[i].m_career, true);

                sp = roleIcon.Find("Check").GetComponent<UISprite>() ;
                sp.spriteName = PlayerCareer.GetCareerIcon(m_playerInfoList[i].m_career, false);

                UILabel level = levelIcon.GetComponent<UILabel>() ;
                level.text = m_playerInfoList[i].m_level.ToString();

                UIEventListener eventListener = UIEventListener.Get(roleIcon.gameObject);
                // The row index is stored on the listener, and OnClick_SelectPlayer reads it back
                // as the new selection.
                eventListener.parameter = i;
                // The handler is removed before it is added, so a reused icon keeps a single
                // subscription across rebuilds.
                eventListener.onClick -= this.OnClick_SelectPlayer;
                eventListener.onClick += this.OnClick_SelectPlayer;
            }
            else
            {
                // The create row appears only while there are fewer than MaxPlayerCount roles. At
                // that count or above, the whole row is hidden.
                if (m_playerInfoList.Count < SelectPlayerPanel.MaxPlayerCount)
                {
                    if (null != item.Find("Level"))
                        item.Find("Level").gameObject.SetActive(false);

                    UIEventListener.Get(createRole.gameObject).onClick += this.OnClick_CreateNewPlayer;
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        // The grid is repositioned and the scroll view reset after the rows' active states change,
        // so the layout matches the visible rows.
        UIGrid grid = m_playerInfoListTrans.GetComponent<UIGrid>();
        grid.Reposition();

        UIScrollView scroll = m_playerInfoListTrans.GetComponent<UIScrollView>();
        scroll.ResetPosition();

        //fristly reset up check status
        m_selectPlayerIndex = PlayerPrefs.GetInt(m_lastSelectPlayer, 0);
        if (m_selectPlayerIndex < 0 || m_selectPlayerIndex >= m_playerInfoList.Count)
            m_selectPlayerIndex = 0;

        // Setting the row's Icon toggle to true marks it as the checked row.
        item = m_playerInfoListTrans.GetChild(m_selectPlayerIndex);
        if (item != null)
        {
            Transform role = item.Find("Icon");
            if (role != null)
            {
	            //check & load model
	            UIToggle toggle = role.GetComponent<UIToggle>();
	            toggle.value = true;
			}
        }

        LoadModel();
        // LoadModel calls UpdateButton, which sets the index to -1 on an empty list. The index
        // check here therefore keeps the rename lookup from indexing an empty list.
        m_reNameBtn.gameObject.SetActive(m_selectPlayerIndex >= 0 && m_playerInfoList[m_selectPlayerIndex].m_canRename);
        #endregion
    }

    /// <summary>
    /// Rebuilds the model and name label for the current index, then refreshes the delete and enter
    /// buttons. With no valid index, only the old model is removed and the name stays hidden.
    /// </summary>
    void LoadModel()
    {
        if (null != m_playerModel)
        {
            m_playerModel.Destroy();
            m_playerModel = null;
        }

        m_playerName.gameObject.SetActive(false);
        if (m_playerInfoList != null && m_selectPlayerIndex >= 0 && m_selectPlayerIndex < m_playerInfoList.Count)
        {
            // Each build plays one of the three rest animations at random. For example, Next(0, 3)
            // returning 2 picks the third name.
            m_playerModel = new PlayerSkinUI(m_playerInfoList[m_selectPlayerIndex], UniScene.LayerUtils.UIRole,
                m_normalAnim_rest[m_rand.Next(0, m_normalAnim_rest.Length)]);

            m_playerModel.SetModelParent(m_point, m_dragModel, m_modelAngle, m_modelScale);

            m_playerName.gameObject.SetActive(true);
            m_playerName.text = m_playerInfoList[m_selectPlayerIndex].m_name;
        }

        //选择角色的时候会需要更新按钮状态,可能会有Delete和EnterGame按钮的激活与否
        UpdateButton();
    }

    /// <summary>
    /// Reads the index from the listener parameter set in InitPlayerInfoList. A click on the
    /// already selected row does nothing; otherwise the model change waits for OnUpdate.
    /// </summary>
    void OnClick_SelectPlayer(GameObject go)
    {
        int selectedIndex = (int)UIEventListener.Get(go).parameter;
        if (selectedIndex > m_playerInfoList.Count || selectedIndex == m_selectPlayerIndex)
            return;

        m_selectPlayerIndex = selectedIndex;
        m_selectChanged = true;
    }

    /// <summary>
    /// Does not leave the screen itself; it only sets login_state on the current SelectPlayerState.
    /// Nothing happens when no login server is selected or the current state is not a
    /// SelectPlayerState.
    /// </summary>
    void OnClick_BackLogin(GameObject go)
    {
		var info = Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo;

        if (info != null)
        {
            var curScene = GameSceneManager.curScene.GetCurrentState() as SelectPlayerState ;
            if (curScene != null)
                curScene.login_state = true;
        }
    }

    /// <summary>
    /// Sets create_state on the current SelectPlayerState when a login server is selected, then
    /// closes this panel whether or not the flag was set.
    /// </summary>
    void OnClick_CreateNewPlayer(GameObject go)
    {
		var info = Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo;
        if (info != null)
        {
            var curScene = GameSceneManager.curScene.GetCurrentState() as SelectPlayerState ;
            if (curScene != null)
                curScene.create_state = true;
        }

        Close();
    }

    /// <summary>
    /// Saves the index for the next visit and checks the target scene's assets. It then sends the
    /// enter request for the chosen role and masks the screen while the reply is awaited;
    /// On_ChangeMap removes the mask.
    /// </summary>
    public void OnClick_EnterGame(GameObject go)
    {
        // -1 occurs once UpdateButton finds the list empty; the prompt asks the player to pick a
        // role.
        if (-1 == m_selectPlayerIndex)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.select_a_role), null);
            return;
        }

        // The saved value is an index into the list sorted by role ID, which InitPlayerInfoList
        // reads back next time.
        PlayerPrefs.SetInt(m_lastSelectPlayer, m_selectPlayerIndex);

        UserPlayerData playerInfo = m_playerInfoList[m_selectPlayerIndex];
        Database.Cfgmapsetting cfgmap = Database.Cfgmapsetting.Get(playerInfo.m_mapID);
        Database.Cfgmapsetting cfgOldMap = Database.Cfgmapsetting.Get(playerInfo.m_oldMapID);
        Database.Cfgmapsetting cfginfo = cfgmap != null ? cfgmap : cfgOldMap;
        // The scene to check comes from the role's current and previous maps. With both configs,
        // the current map wins only when its type is Map; otherwise the previous map is used. With
        // only one config, that one is used. For example, a current map of another type plus an
        // existing old map config means the old map's scene is checked.
        if (null != cfgmap && null != cfgOldMap)
        {
            if (cfgmap.GetMapType() == Database.TMapType.Map)
                cfginfo = cfgmap;
            else
                cfginfo = cfgOldMap;
        }
        else
        {
            cfginfo = cfgmap != null ? cfgmap : cfgOldMap;
        }

        // Entry goes ahead when no map config exists or when CheckSceneAssetFile returns true for
        // the chosen scene. A false result sends nothing.
        if (null == cfginfo || ResourcePatch.CheckSceneAssetFile(cfginfo.id, cfginfo.GetLevelName()))
        {
            PreloadFlag.Clear();

            if (null != playerInfo)
            {
                // 初始化玩家默认技能的id
                PelnoTra.SkillComponent.autoDefaultSkillRoleId = playerInfo.m_roleID;

                Singleton<LoginLogic>.Instance.SendEnterGameMessage(playerInfo.m_roleID);
                PlatformInterface.LogMark(LOG_MARK.LM_CLICK_OK_ON_SELECT_PLAYER_PANEL);

                PanelTool.Mask_Panel(20.0f, true);// 20s后超时   
            }
        }
    }

    /// <summary>
    /// Opens the delete panel for the selected entry. The MSG_GS2U_DeletePlayerResult reply is
    /// handled by OnPS2U_DeletePlayerResult.
    /// </summary>
    void OnClick_DeletePlayer(GameObject go)
    {
        DeletePlayerPanel.Open(m_playerInfoList[m_selectPlayerIndex]);
    }

    /// <summary>
    /// Passes the selected role's ID. The MSG_GS2U_ChangeNameResult reply is handled by
    /// OnPS2U_ReceiveRenameMsg.
    /// </summary>
    void OnClick_ReName(GameObject go)
    {
        ReNamePanel.Open(m_playerInfoList[m_selectPlayerIndex].m_roleID);
    }

    /// <summary>
    /// 更新按钮状态
    /// </summary>
    void UpdateButton()
    {
        // With no roles, the delete and enter buttons hide and the selection becomes -1; with one
        // or more roles, both show. An index past the end resets to 0. For example, index 2 with 2
        // roles becomes 0.
        int count = m_playerInfoList.Count;
        if (count == 0)
        {
            m_deletePlayer.gameObject.SetActive(false);
            m_enterGame.gameObject.SetActive(false);

            m_selectPlayerIndex = -1;
        }
        else if (count >= MaxPlayerCount)
        {
            m_deletePlayer.gameObject.SetActive(true);
            m_enterGame.gameObject.SetActive(true);
        }
        else
        {
            m_deletePlayer.gameObject.SetActive(true);
            m_enterGame.gameObject.SetActive(true);
        }

        if (m_selectPlayerIndex >= count)
            m_selectPlayerIndex = 0;
    }


    /// <summary>
    /// Removes only the local entry; the caller rebuilds the rows afterwards. An index of -1 or one
    /// out of range leaves the list unchanged.
    /// </summary>
    void DeletePlayer(int index)
    {
        if (index != -1 && index < m_playerInfoList.Count)
        {
            m_playerInfoList.RemoveAt(index);
        }
    }

    /// <summary>
    /// Refreshes the row at index through its CareerIcon, Name and Level children and activates the
    /// row container. The level text is the number followed by the localized level text, such as 12
    /// plus TextDef.level. An out-of-range index does nothing.
    /// </summary>
    void InitViewByIndex(int index)
    {
        List<GameObject> effects = new List<GameObject>();

        if (index >= 0 && index < m_playerInfoList.Count)
        {
            Transform role = m_playerInfoListTrans.GetChild(index);
            
            if (null == role)
                return;
            role.transform.parent.gameObject.SetActive(true);

            UISprite sp = role.FindChild("CareerIcon").GetComponent<UISprite>();
            if (null != sp)
            {
                sp.spriteName = PlayerCareer.GetCareerIcon(m_playerInfoList[index].m_career, true);
                effects.Add(role.FindChild("CareerIcon").gameObject);
            }

            effects.Add(role.FindChild("Select").gameObject);

            UILabel label = role.FindChild("Name").GetComponent<UILabel>();
            if (null != label)
            {
                label.text = m_playerInfoList[index].m_name;
                effects.Add(role.FindChild("Name").gameObject);
            }

            label = role.FindChild("Level").GetComponent<UILabel>();
            if (null != label)
            {
                label.text = m_playerInfoList[index].m_level.ToString() + TextManager.GetText_S(TextDef.level);
                effects.Add(role.FindChild("Level").gameObject);
            }
        }
    }

#region msg
    /// <summary>
    /// 发送删除角色信息
    /// </summary>
    void SendDeleteRoleMessage()
    {
        // Sends the selected role's ID only when the index is in range, so an empty list or a -1
        // selection sends nothing.
        if(null != m_playerInfoList &&
            m_selectPlayerIndex >= 0 && m_selectPlayerIndex < m_playerInfoList.Count)
        {           
            U2GS_RequestDeletePlayer msgData = new U2GS_RequestDeletePlayer();
            msgData.m_roleID = m_playerInfoList[m_selectPlayerIndex].m_roleID;
            Networker.Instance.SendMessage(msgData);
        }
    }

    /// <summary>
    /// 注册消息
    /// </summary>
    void RegisterMessage()
    {
        // Each pair binds a message type to its handler while m_msgReg lives; DestoryMsg ends all
        // four bindings.
        m_msgReg = new NetMessageReg(
                NetMessageReg.MakePair(MessageType.MSG_GS2U_DeletePlayerResult, OnPS2U_DeletePlayerResult),
                NetMessageReg.MakePair(MessageType.MSG_GS2U_ChangeNameResult, OnPS2U_ReceiveRenameMsg),
                NetMessageReg.MakePair(MessageType.MSG_Any_ChangeMap, On_ChangeMap),
                NetMessageReg.MakePair(MessageType.MSG_GS2U_UserPlayerList, OnPS2U_UserPlayerList));
    }

    /// <summary>
    /// A role list sent while this screen is open replaces the login info's list (the login
    /// module's handler is gone in this state) and rebuilds the rows as OnUIResLoaded does.
    /// </summary>
    void OnPS2U_UserPlayerList(BaseMessage msg)
    {
        Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList = msg as GS2U_UserPlayerList;
        m_playerInfoList = Singleton<LoginLogic>.Instance.loginInfo.tempUserPlayerList.m_info ?? new List<UserPlayerData>();
        m_playerInfoList.Sort((a, b) => a.m_roleID.CompareTo(b.m_roleID));
        // InitPlayerInfoList picks the selection again from PlayerPrefs and rebuilds the model, so
        // the choice shown before the new list arrived is not kept.
        InitPlayerInfoList();
    }

    /// <summary>
    /// 注销消息
    /// </summary>
    void DestoryMsg()
    {
        // A second call finds m_msgReg null and does nothing.
        if (null != m_msgReg)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }
    /// <summary>
    /// 收到删除角色信息消息
    /// </summary>
    /// <param name="msg"></param>
    void OnPS2U_DeletePlayerResult(BaseMessage msg)
    {
        // A non-zero role ID marks success. Otherwise, a non-zero error code is shown in a message
        // box with a confirm button; when both are zero, nothing is shown. The mask is removed
        // whenever the cast succeeds.
        GS2U_DeletePlayerResult retData = msg as GS2U_DeletePlayerResult;
        if (null != retData)
        {
            if (retData.m_roleID != 0)
            {
                LoginModuleEx.OnDeleteRole(retData.m_roleID);

                // Removes the entry at the current selection. The rebuild then picks a new
                // selection from PlayerPrefs and reloads the model.
                DeletePlayer(m_selectPlayerIndex);
                InitPlayerInfoList();
            }
            else if (retData.m_errorCode != 0)
            {
                ButtonInformation Button = new ButtonInformation();
                Button.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
                Button.buttonFunc = null;

                string desc;
                int lv;
                ErrorCode.GetCodeDesc(retData.m_errorCode, out desc, out lv);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                                                                desc,
                                                                Button,
                                                                null);
            }
            PanelTool.UN_MaskPanel();
        }
    }

    /// <summary>
	/// 接收重命名返回消息
	/// </summary>
	/// <param name="baseMsg"></param>
	void OnPS2U_ReceiveRenameMsg(BaseMessage baseMsg)
	{
        // The mask is removed first, even when the cast fails.
        PanelTool.UN_MaskPanel();

		GS2U_ChangeNameResult retData = baseMsg as GS2U_ChangeNameResult;
	    if (null != retData)
	    {
	        // A non-zero role ID means the rename succeeded: the selected entry takes the new
	        // name, loses its rename right, and its row is refreshed. Otherwise, the error code's
	        // text is shown, or logged when ErrorCode has no description for it.
	        if (0 != retData.m_roleID)
	        {
		        var changedPlayerData = ResetPlayerDataOfRoleId(retData.m_roleID, retData.m_name);
		        if (changedPlayerData != null)
		        {   
		            SetReNameBtnState(changedPlayerData);
		        	InitViewByIndex(m_selectPlayerIndex);
		        }
	        }
	        else
	        {
				string messageStr = null;
				int lv;

				if(ErrorCode.GetCodeDesc(retData.m_errorCode, out messageStr, out lv))
                {
        			ButtonInformation Button = new ButtonInformation();
			        Button.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
			        Button.buttonFunc = null;
			        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
			                                                        messageStr,
			                                                        Button,
			                                                        null);
			    }
			    else
			    {
			        ULogFile.sharedInstance.LogError("{0} is not exist in ErrorCode!", retData.m_errorCode);
			    }
	        }
	    }
	}

    /// <summary>
    /// Writes the new name into the selected entry and clears m_canRename. Returns that entry, or
    /// null when the list is null or the slot holds null.
    /// </summary>
    UserPlayerData ResetPlayerDataOfRoleId(ulong roleId, string roleName)
    {
        UserPlayerData playerData = null;
        if (null != m_playerInfoList && null != m_playerInfoList[m_selectPlayerIndex])
        {
            UserPlayerData tmpData = m_playerInfoList[m_selectPlayerIndex];
            tmpData.m_name = roleName;
            tmpData.m_canRename = false;

            playerData = tmpData;
        }
        return playerData;
    }

    /// <summary>
    /// Shows the rename button only when the given entry is the selected one and can still be
    /// renamed. After a successful rename m_canRename is false, so the button hides.
    /// </summary>
    void SetReNameBtnState(UserPlayerData playerData)
    {
        if (null != playerData && null != m_playerInfoList && null != m_playerInfoList[m_selectPlayerIndex])
        {
            if (m_playerInfoList[m_selectPlayerIndex].m_roleID == playerData.m_roleID)
            {
                if (playerData.m_canRename)
                {
                    m_reNameBtn.gameObject.SetActive(true);
                }
                else
                {
                    m_reNameBtn.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Reply to the enter request. With a role selected, it records the target map on
    /// SelectPlayerState when the map has a config, loads the role's data, saves its career and
    /// marks the first-time map entry with the role's level. The mask is removed whether or not a
    /// role is selected.
    /// </summary>
    void On_ChangeMap(BaseMessage msg)
    {
        Any_ChangeMap retData = msg as Any_ChangeMap;
        if (null != retData)
        {
            if (-1 != m_selectPlayerIndex)
            {
                Database.Cfgmapsetting cfg = Database.Cfgmapsetting.Get(retData.m_mapId);

                if (null != cfg)
                {
                    var curScene = GameSceneManager.curScene.GetCurrentState() as SelectPlayerState;
                    if (curScene != null)
                        curScene.enterMapID = retData.m_mapId;
                }

                // The managers made now read the role's own settings (the chat colour under its id).
                PelnoTra.LPersistentData.lpRoleId = m_playerInfoList[m_selectPlayerIndex].m_roleID;
                Singleton<PanelLogicManager>.Instance.EnterToLoginInitData();
                // The career value is stored as a float under the Occupation setting.
                PlayerSetting.SavePlayerSettings(GamePlayerSettings.Occupation, (float)m_playerInfoList[m_selectPlayerIndex].m_career);

                PelnoTra.LPersistentData.lpRoleId = m_playerInfoList[m_selectPlayerIndex].m_roleID;

                SceneLoadingState.SetfirstTimeToMap(false, 0, retData.m_mapId, m_playerInfoList[m_selectPlayerIndex].m_level);
            }
        }
        PanelTool.UN_MaskPanel();
    }
#endregion
}
