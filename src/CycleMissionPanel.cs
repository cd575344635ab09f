/*
 * Shows a cycle mission window, with a progress bar, the reward icons for the player's level, the
 * current daily task with its reward text, and a bottom row of action buttons. Four nested
 * sub-modules each look up their own widgets once in OnUIResLoaded and redraw themselves in
 * OnReset. The panel runs OnReset on them in a fixed order whenever it is enabled, after loading,
 * and whenever the server sends an accept-task or update-task message. The four buttons share one
 * timestamp, so a click on any of them blocks clicks on all of them for half a second.
 */
using Common;
using Database;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lives as a UIScene under UIManager; the static helpers below find the one live instance by type
/// rather than holding a reference.
/// </summary>
public class CycleMissionPanel : UIScene
{
    /// <summary>
    /// Used both as the progress denominator and as the mission count offered by the complete-all
    /// dialog; it is a public static field, so any code can change it.
    /// </summary>
    static public int c_iCycleMissionLen = 10;

    /// <summary>
    /// Reuses an existing instance if one is found. Reactivating it runs OnEnable, which redraws
    /// it. Otherwise the panel is opened from its prefab path.
    /// </summary>
    public static CycleMissionPanel Open()
    {
        CycleMissionPanel panel = UIManager.Instance.FindUISceneByType<CycleMissionPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<CycleMissionPanel>("UI/Panel/Task/CycleMission", true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public static CycleMissionPanel GetPanel()
    {
        return UIManager.Instance.FindUISceneByType<CycleMissionPanel>(false);
    }

    /// <summary>
    /// Does nothing when no instance exists, so calling it twice is harmless.
    /// </summary>
    public static void Close()
    {
        CycleMissionPanel panel = UIManager.Instance.FindUISceneByType<CycleMissionPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    /// <summary>
    /// Runs once after the prefab is loaded and wires everything up; sub-modules must find their
    /// widgets before any OnReset touches them.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        m_fWaitTime = 0.5f;
        m_fLastTime = 0.0f;
        m_bIsLoaded = false;
        m_IsActive = false;

        m_cl_ProgressBar = new CProgressBar();
        m_cl_RewardTen = new CRewardTen();
        m_cl_SingleTask = new CSingleTask();
        m_cl_Bottom = new CBottom();
        List<ISubModule> l_isubmodlue = new List<ISubModule>();
        l_isubmodlue.Add(m_cl_ProgressBar);
        l_isubmodlue.Add(m_cl_RewardTen);
        l_isubmodlue.Add(m_cl_SingleTask);
        l_isubmodlue.Add(m_cl_Bottom);
        for (int i = 0; i < l_isubmodlue.Count; i++)
        {
            l_isubmodlue[i].OnUIResLoaded(this.transform);
        }
        // The button handlers read widgets from m_cl_Bottom, so these bindings must come after the
        // sub-module load loop.
        UIEventListener.Get(m_cl_Bottom.btn_Accept.gameObject).onClick = onBtnAccept;
        UIEventListener.Get(m_cl_Bottom.btn_CompleteAll.gameObject).onClick = onBtnCompleteAll;
        UIEventListener.Get(m_cl_Bottom.btn_CompleteOne.gameObject).onClick = onBtnCompleteOne;
        UIEventListener.Get(m_cl_Bottom.btn_Goto.gameObject).onClick = onBtnGoto;

        // OnReset does nothing until this flag is set, so it protects an OnEnable that fires
        // before loading from null widgets; the flag has to be set before the call below.
        m_bIsLoaded = true;
        OnReset();
        // Stamping the time here makes the shared half-second guard also ignore clicks made right
        // after loading.
        m_fLastTime = Time.time;

        m_Close = UIEventListener.Get(rootTransform.FindChild("spClose").gameObject);
        m_Close.onClick = (GameObject go) =>
        {
            CycleMissionPanel.Close();
        };

        UISprite sp_Background = rootTransform.FindChild("spBackground").GetComponent<UISprite>();
        sp_Background.gameObject.SetActive(true);
        // Doubling the screen size lets the backdrop cover the whole view whatever the anchor
        // offset.
        sp_Background.width = ScreenTool.width * 2;
        sp_Background.height = ScreenTool.height * 2;

        // Both handlers only redraw the panel; the registration is held in mMsgReger until
        // OnPreDestroy disposes it.
        mMsgReger = new NetMessageReg(
                 NetMessageReg.Bind<GS2U_AcceptTask>(OnNetMessage),
                 NetMessageReg.Bind<GS2U_UpdateTask>(OnNetMessage));
    }

    /// <summary>
    /// Puts back the load-time defaults and releases the network bindings, so no message can reach
    /// a destroyed panel.
    /// </summary>
    protected override void OnPreDestroy()
    {
        m_fWaitTime = 0.5f;
        m_fLastTime = 0.0f;
        m_bIsLoaded = false;
        m_IsActive = false;
        if (null != mMsgReger)
        {
            mMsgReger.Dispose();
        }
        mMsgReger = null;
    }

    /// <summary>
    /// Redraws before marking the panel active, so IsActive never reports a panel still showing
    /// stale data.
    /// </summary>
    protected void OnEnable()
    {
        OnReset();
        m_IsActive = true;
    }

    protected void OnDisable()
    {
        m_IsActive = false;
    }

    /// <summary>
    /// Base for the four widget groups. Both hooks are empty by default, so a subclass overrides
    /// only what it needs.
    /// </summary>
    private class ISubModule
    {
        public virtual void OnUIResLoaded(Transform tf_Offset) { }
        public virtual void OnReset(){ }
    }

    private class CProgressBar : ISubModule
    {
        public UISprite sp_ProgressBar;
        public UILabel txt_Progress;

        /// <summary>
        /// The bar's full width from the prefab, captured once; the bar width later scales from it.
        /// </summary>
        public float f_Length;

        public CProgressBar()
        {
            sp_ProgressBar = null; 
            txt_Progress = null;
        }

        public override void OnUIResLoaded(Transform tf_Offset)
        {
            sp_ProgressBar = tf_Offset.FindChild("tfProgress/ProgressBar").GetComponent<UISprite>();
            txt_Progress = tf_Offset.FindChild("tfProgress/txtProgress").GetComponent<UILabel>();

            f_Length = sp_ProgressBar.width;
        }

        public override void OnReset()
        {
            Scene currScene = WorldState.activeScene;
            if (currScene != null)
            {
                LocalPlayer player = currScene.GetLocalPlayer();
                int cycleMissionCount = 0;
                // Fraction of the cycle done; for example, 3 of 10 gives 0.3, and a full width of
                // 200 becomes 60.
                float ratio = cycleMissionCount * 1f / c_iCycleMissionLen;
                txt_Progress.text = cycleMissionCount + "/" + c_iCycleMissionLen;
                
                txt_Progress.gameObject.SetActive(true);

                // The bar is hidden at zero instead of being drawn with zero width.
                if (cycleMissionCount > 0)
                {
                    sp_ProgressBar.width = (int)(f_Length * ratio);
                    sp_ProgressBar.gameObject.SetActive(true);
                }
                else
                {
                    sp_ProgressBar.gameObject.SetActive(false);
                }
            }
            else
            {
                sp_ProgressBar.gameObject.SetActive(false);
                txt_Progress.gameObject.SetActive(false);
            }
        }
    }

    private class CRewardTen : ISubModule
    {
        public Transform tf_Rewards;

        public CRewardTen()
        {
            tf_Rewards = null;
        }

        public override void OnUIResLoaded(Transform tf_Offset)
        {
            tf_Rewards = tf_Offset.FindChild("tfRewardTen/tfRewards");
        }

        /// <summary>
        /// Fills reward slots from the level's daily task config, in list order, and hides the
        /// whole group when there is no scene or no config for the level.
        /// </summary>
        public override void OnReset()
        {
            Scene currScene = WorldState.activeScene;
            bool IsFind = false;
            if (currScene != null)
            {
                LocalPlayer player = currScene.GetLocalPlayer();
                int level = player.props.GetBaseProp<int>(RolebaseAttribute.Level);
                CfgDailytask dailytask = CfgDailytask.Get(level);
                if (dailytask != null)
                {
                    int index = 0;
                    // i walks the config list while index counts only the slots filled, so skipped
                    // items leave no gaps. The loop ends when the slots run out or the list does.
                    for (int i = 0; index < tf_Rewards.childCount && i < dailytask.ShowItemList.Count; i++)
                    {
                        Cfgitem item = null;
                        GoodGrid grid = null;
                        int itemId = dailytask.ShowItemList[i];
                        //小于30000为固定物品奖励；如果是公会物品，玩家要判断自己是否有公会
                        if (itemId < 30000)
                        {
                            // The item 11 entry appears only for a player whose guild id is
                            // nonzero; with no guild, item stays null and no grid is made.
                            if (11 == itemId)
                            {
                                ulong guildId = player.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID);
                                if (0ul != guildId)
                                {
                                    item = Cfgitem.GetFromDict(itemId);
                                }
                            }
                            else
                            {
                                item = Cfgitem.GetFromDict(itemId);
                            }
                            if (item != null)
                            {
                                grid = GoodGrid.Create(item);
                            }
                        }

                        if (grid != null)
                        {
                            Transform tf_slot = tf_Rewards.GetChild(index);
                            // Unity's Destroy is deferred to the end of the frame, so childCount
                            // does not shrink during this loop and every old child is removed.
                            for (int ie = 0; ie < tf_slot.childCount; ie++)
                            {
                                Destroy(tf_slot.transform.GetChild(ie).gameObject);
                            }
                            grid.gameObject.name = itemId.ToString();
                            UISprite sp_Icon = grid.transform.Find("Icon").GetComponent<UISprite>();
                            // Icon depth above background depth keeps the icon drawn on top.
                            sp_Icon.depth = 10;

                            UISprite sp_BG = grid.transform.Find("BG").GetComponent<UISprite>();
                            sp_BG.depth = 9;

                            // After reparenting, local transform and layer are reset so the grid
                            // sits at the slot origin and is drawn by the slot's camera.
                            grid.transform.parent = tf_slot;
                            grid.transform.localPosition = Vector3.zero;
                            grid.transform.localRotation = Quaternion.identity;
                            grid.transform.localScale = Vector3.one;
                            grid.gameObject.layer = tf_slot.gameObject.layer;
                            index++;
                        }
                   }
                    // Empties the slots left unused; for example, 5 slots and 3 shown items clear
                    // slots 3 and 4.
                    for (int i = index; i < tf_Rewards.childCount; i++)
                    {
                        Transform tf_slot = tf_Rewards.GetChild(i);
                        for (int ie = 0; ie < tf_slot.childCount; ie++)
                        {
                            Destroy(tf_slot.transform.GetChild(ie).gameObject);
                        }
                    }
                    IsFind = true;
                }
            }
            tf_Rewards.gameObject.SetActive(IsFind);
        }
    }

    private class CSingleTask : ISubModule
    {
        public UILabel txt_Task;
        public UILabel txt_Reward;

        public CSingleTask()
        {
            txt_Task = null;
            txt_Reward = null;
        }

        public override void OnUIResLoaded(Transform tf_Offset)
        {
            txt_Task = tf_Offset.FindChild("tfTaskContent/txtTaskContent").GetComponent<UILabel>();
            txt_Reward = tf_Offset.FindChild("tfTaskContent/txtRewardContent").GetComponent<UILabel>();
        }

        /// <summary>
        /// Describes only the first daily task. Both labels are hidden when there is none or it has
        /// no config entry.
        /// </summary>
        public override void OnReset()
        {
            bool isFind = false;
            List<TaskSys.Task> l_daily = TaskManager.GetInstance().GetDailyTasks();
            if (l_daily.Count > 0)
            {
                TaskSys.Task task = l_daily[0];
                if (null != task)
                {
                    Cfgtask cfgtask = Cfgtask.Get(task.ID);
                    if (null != cfgtask)
                    {
                        // For example, a description followed by a progress string gives
                        // "desc(progress)".
                        txt_Task.text = string.Format("{0}({1})", cfgtask.desc, task.RateOfProcessStr);
                        string sz_reward = string.Empty;
                        {
                            string[] reward_names = new string[]
                            {
                                TextManager.GetText_S(TextDef.role_gold),
                                TextManager.GetText_S(TextDef.role_exp),
                                Locale.TextManager.GetText_S(Locale.TextDef.guild_contribute),
                                Locale.TextManager.GetText_S(Locale.TextDef.guild_guildmoney)
                            };

                            // Experience comes first with no leading comma; every later part is
                            // added with ", ", so a reward with no experience starts with ", ".
                            if (cfgtask.reward_exp != 0)
                            {
                                sz_reward += reward_names[1] + " " + cfgtask.reward_exp;
                            }

                            string sz_extra = "";
                            // Entries are pairs of kind and amount. Kind -1 is shown under the
                            // gold label and kind -12 under the contribution label; other kinds
                            // are skipped.
                            if (cfgtask.reward_coins != null && cfgtask.reward_coins.Length > 0)
                            {
                                for (int i = 0; i < cfgtask.reward_coins.Length; i++)
                                {
                                    if (cfgtask.reward_coins[i][0] == -1)
                                    {
                                        sz_extra += ", " + reward_names[0] + " " + cfgtask.reward_coins[i][1];
                                    }
                                    if (cfgtask.reward_coins[i][0] == -12)
                                    {
                                        sz_extra += ", " + reward_names[2] + " " + cfgtask.reward_coins[i][1];
                                    }
                                }
                            }
                            // Only entries whose first value is 4 are shown, using the third value
                            // as the amount under the guild money label.
                            if (cfgtask.reward_spcials != null && cfgtask.reward_spcials.Length > 0)
                            {
                                for (int i = 0; i < cfgtask.reward_spcials.Length; i++)
                                {
                                    if (cfgtask.reward_spcials[i][0] == 4)
                                    {
                                        sz_extra += ", " + reward_names[3] + " " + cfgtask.reward_spcials[i][2];
                                    }
                                }
                            }
                            sz_reward += sz_extra;

                            // Each reward_item slot uses the label at the same position in
                            // reward_names, with "+" before the amount.
                            for (int i = 0; i < cfgtask.reward_item.Length; i++)
                            {
                                if (cfgtask.reward_item[i].Length > 0 && cfgtask.reward_item[i][0] != 0)
                                {
                                    sz_reward += ", " + reward_names[i] + "+" + cfgtask.reward_item[i][0];
                                }
                            }
                            {
                                Scene currScene = WorldState.activeScene;
                                if (currScene != null)
                                {
                                    LocalPlayer player = currScene.GetLocalPlayer();
                                    ulong GuildId = player.props.GetBaseProp<ulong>(RolebaseAttribute.GuildID);
                                    //公会任务奖励
                                    if (GuildId != 0)
                                    {
                                        // Looks up supply ids 1 through the number of entries and
                                        // appends only the first one whose sourcematerial is 2 and
                                        // whose param equals the task id.
                                        int supplies_count = Cfgguildsupplies.GetAll().Length;
                                        Cfgguildsupplies guild_supplies = null;
                                        for (int i = 1; i <= supplies_count; i++)
                                        {
                                            guild_supplies = Cfgguildsupplies.Get(i);
                                            if (guild_supplies != null && guild_supplies.sourcematerial == 2 && guild_supplies.param == task.ID)
                                            {
                                                sz_reward += ", " + Locale.TextManager.GetText_S(Locale.TextDef.guildResidentStr1) + "+" + guild_supplies.quantity;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        txt_Reward.text = sz_reward;
                        isFind = true;
                    }
                }
            }
            txt_Task.gameObject.SetActive(isFind);
            txt_Reward.gameObject.SetActive(isFind);
        }
    }

    /// <summary>
    /// Shows how many daily tasks are left and picks which action buttons fit the current state.
    /// </summary>
    private class CBottom : ISubModule
    {
        public UILabel txt_Count;
        public Transform btn_Accept;
        public Transform btn_CompleteAll;
        public Transform btn_CompleteOne;
        public Transform btn_Goto;

        /// <summary>
        /// Holds the label's text as authored in the prefab and is used as the format template; it
        /// must be read before OnReset overwrites the label.
        /// </summary>
        public string str_Format;

        public CBottom()
        {
            txt_Count = null;
            btn_Accept = null;
            btn_CompleteAll = null;
            btn_CompleteOne = null;
            btn_Goto = null;

            str_Format = string.Empty;
        }

        public override void OnUIResLoaded(Transform tf_Offset)
        {
            txt_Count = tf_Offset.FindChild("tfBottom/txtCount").GetComponent<UILabel>();

            btn_Accept = tf_Offset.FindChild("tfBottom/btnAccept");
            btn_CompleteAll = tf_Offset.FindChild("tfBottom/btnCompleteAll");
            btn_CompleteOne = tf_Offset.FindChild("tfBottom/btnCompleteOne");
            btn_Goto = tf_Offset.FindChild("tfBottom/btnGoto");

            str_Format = txt_Count.text;
        }

        public override void OnReset()
        {
            Scene scene = WorldState.activeScene;
            if (scene != null)
            {
                LocalPlayer player = scene.GetLocalPlayer();
                int finishNum = Singleton<TaskManager>.Instance.CycleMissisonCount;
                int totalNum = Cfgglobalsetup.GetInt("dailytask_number");
                List<TaskSys.Task> l_daily = TaskManager.GetInstance().GetDailyTasks();
                // For example, with totalNum 10 and finishNum 3 the template gets 7.
                txt_Count.text = string.Format(str_Format, totalNum - finishNum);
                txt_Count.gameObject.SetActive(true);
               

                // Accept shows only when no daily task is held and some are left. Complete-one
                // needs a held task and some left, complete-all needs only some left, and goto
                // needs only a held task.
                btn_Accept.gameObject.SetActive(l_daily.Count == 0 && totalNum - finishNum > 0);
                btn_CompleteOne.gameObject.SetActive(l_daily.Count > 0 && totalNum - finishNum > 0);
                btn_CompleteAll.gameObject.SetActive(totalNum - finishNum > 0);

                btn_Goto.gameObject.SetActive(l_daily.Count > 0);
            }
            else
            {
                txt_Count.gameObject.SetActive(false);

                btn_Accept.gameObject.SetActive(false);
                btn_CompleteAll.gameObject.SetActive(false);
                btn_CompleteOne.gameObject.SetActive(false);
                btn_Goto.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Debounce length in seconds, shared by all four buttons together with m_fLastTime.
    /// </summary>
    private float m_fWaitTime;
    private CProgressBar m_cl_ProgressBar;
    private CRewardTen m_cl_RewardTen;
    private CSingleTask m_cl_SingleTask;
    private CBottom m_cl_Bottom;

    float m_fLastTime;
    /// <summary>
    /// m_bIsLoaded gates OnReset, and m_IsActive follows OnEnable and OnDisable for IsActive.
    /// </summary>
    bool m_bIsLoaded;
    bool m_IsActive;

    private UIEventListener m_Close;
    /// <summary>
    /// Redraws in the order progress bar, rewards, task text, bottom row; each sub-module reads the
    /// game state again instead of sharing results.
    /// </summary>
    public void OnReset()
    {
        if (m_bIsLoaded)
        {
            List<ISubModule> l_isubmodlue = new List<ISubModule>();
            l_isubmodlue.Add(m_cl_ProgressBar);
            l_isubmodlue.Add(m_cl_RewardTen);
            l_isubmodlue.Add(m_cl_SingleTask);
            l_isubmodlue.Add(m_cl_Bottom);
            for (int i = 0; i < l_isubmodlue.Count; i++)
            {
                l_isubmodlue[i].OnReset();
            }
        }
    }

    public bool IsActive()
    {
        return m_IsActive;
    }

    void onBtnAccept(GameObject gameObj)
    {
        // Every button handler checks the same timestamp; for example, after a click at 10.0 a
        // click at 10.3 on any button is ignored and one at 10.6 goes through.
        if ((Time.time - m_fLastTime) < m_fWaitTime)
        {
            return;
        }
        m_fLastTime = Time.time;
        // Only sends the request; the panel redraws when the server answers with an accept or
        // update message.
        U2GS_RequestAcceptLoopTask request = new U2GS_RequestAcceptLoopTask();
        Networker.Instance.SendMessage(request);
    }

    /// <summary>
    /// Shows a confirmation with the total cost, then clears the task manager's running data right
    /// after showing the dialog, without waiting for either button.
    /// </summary>
    void onBtnCompleteAll(GameObject gameObj)
    {
        if ((Time.time - m_fLastTime) < m_fWaitTime)
        {
            return;
        }
        m_fLastTime = Time.time;
        Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            scene.GetLocalPlayer();
            int count = 0;
            
            string message = Locale.TextManager.GetText_S(Locale.TextDef.datask_confirm_roundquick);
            ButtonInformation btnConfirm = new ButtonInformation();
            ButtonInformation btnCancel = new ButtonInformation();
            btnConfirm.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            btnConfirm.buttonFunc = () =>
            {
            };
            btnCancel.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            int missionCount = c_iCycleMissionLen - count;
            int costNum = Cfgglobalsetup.GetInt("datask_dianumber");
            // {0} gets the cost per mission times the mission count and {1} the count; for
            // example, a cost of 5 and 10 missions gives 50 and 10.
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, string.Format(message, costNum * missionCount, missionCount),
                btnConfirm, btnCancel);
            TaskManager.GetInstance().ClearTaskRunningData();
        }
    }

    void onBtnCompleteOne(GameObject gameObj)
    {
        if ((Time.time - m_fLastTime) < m_fWaitTime)
        {
            return;
        }
        m_fLastTime = Time.time;
        Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            string message = Locale.TextManager.GetText_S(Locale.TextDef.datask_confirm_oncequick);
            ButtonInformation btnConfirm = new ButtonInformation();
            ButtonInformation btnCancel = new ButtonInformation();
            btnConfirm.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            btnConfirm.buttonFunc = () =>
            {
            };
            btnCancel.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            
            // The single-completion message gets only the per-mission cost from the global setup.
            int costNum = Cfgglobalsetup.GetInt("datask_dianumber");
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, string.Format(message, costNum),
                btnConfirm, btnCancel);
            TaskManager.GetInstance().ClearTaskRunningData();
        }
    }

    /// <summary>
    /// Starts the first daily task after several checks; a missing task, scene, controller or
    /// blackboard quietly stops it.
    /// </summary>
    void onBtnGoto(GameObject gameObj)
    {
        if ((Time.time - m_fLastTime) < m_fWaitTime)
        {
            return;
        }
        m_fLastTime = Time.time;
        List<TaskSys.Task> l_daily = TaskManager.GetInstance().GetDailyTasks();
        if (l_daily.Count == 0)
        {
            return;
        }
        TaskSys.Task task = l_daily[0];
        if (task == null)
        {
            return;
        }
        Scene scene = WorldState.activeScene;
        if (scene == null)
        {
            return;
        }
        UniScene.ActionCmdController _a_controller = scene.GetLocalPlayerController();
        if (_a_controller == null)
        {
            return;
        }
        // The cast assumes the local controller is a PelnoTra.PlayerController. If it is another
        // type, the as-cast yields null and reading blackboard throws.
        PelnoTra.PlayerBT.Blackboard playerCtrlBlackboard = (_a_controller as PelnoTra.PlayerController).blackboard;
        if (playerCtrlBlackboard == null)
        {
            return;
        }

        bool bIsLocalMap = (Cfgmapsetting.Get(WorldState.activeScene.mapId).type != (int)MapType.EctypeMap);
    
        bool bIsRealTimeFight = (task.TaskSubType == TaskSys.eTaskSubType.RealTimeFight ||
            task.TaskSubType == TaskSys.eTaskSubType.GameLevel);
        // The task runs on a map of the EctypeMap type, or for a real-time fight or game level
        // task anywhere; other tasks on other maps are ignored.
        if (bIsLocalMap && !bIsRealTimeFight)
        {
            return;
        }

        // Clears auto-attack, the current action and combat state first, so task.Execute starts
        // from an idle player instead of competing with a running skill.
        if (playerCtrlBlackboard.autoAttack)
        {
            playerCtrlBlackboard.Erase_AutoAttack();
        }
        playerCtrlBlackboard.controller.StopAction();
        playerCtrlBlackboard.Write_BreakSkillFlag(true);
        playerCtrlBlackboard.EraseCombat();
        task.Execute();
    }

    /// <summary>
    /// Messages without task info are dropped; any other accept refreshes every sub-module.
    /// </summary>
    void OnNetMessage(GS2U_AcceptTask msg)
    {
        taskInfo taskinfo = msg.m_info;
        if (taskinfo == null)
        {
            return;
        }
        OnReset();
    }

    /// <summary>
    /// Handled the same way as an accept, redrawing the whole panel on any task progress update.
    /// </summary>
    void OnNetMessage(GS2U_UpdateTask msg)
    {
        taskInfo taskinfo = msg.m_info;
        if (taskinfo == null)
        {
            return;
        }
        OnReset();
    }

    /// <summary>
    /// Created in OnUIResLoaded and disposed and cleared in OnPreDestroy.
    /// </summary>
    private NetMessageReg mMsgReger;
}
