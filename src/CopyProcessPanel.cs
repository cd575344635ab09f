/*
 * Drives the in-dungeon progress panel: server messages for stage progress and scripted lines are
 * kept in static fields, so they survive while the panel is closed or still loading. Static entry
 * points find or open the single panel and push each message through the process and character
 * setters. The process setter emits an overall completion fraction, enables or disables mission
 * objects for the stage, and rebuilds the target rows through UpdateProcess. The setter does
 * nothing to the UI while hasClosed is set or hasLoaded is not, so OnUIResLoaded replays the
 * stored message at its end. OnUpdate plays scripted lines one by one, and other handlers fill the
 * team slots and a tracked monster's health bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using Res;
using Locale;
using PelnoTra;

public class CopyProcessPanel : UIScene
{
	private const string KItemPrefab = "UI/Panel/Copy/ProcessItem";
	private const int MaxMemberNum = 4;
	/// <summary>
	/// Static so that a message that arrives before the panel has loaded is kept and then applied
	/// by OnUIResLoaded. OnPreDestroy clears it.
	/// </summary>
	private static Network.Messages.GS2U_CopyMapProcess m_process = null;
	/// <summary>
	/// Held statically for the same reason as m_process and also cleared in OnPreDestroy.
	/// </summary>
	private static Network.Messages.GS2U_CopyMapSchedulePlayCharacter m_Character = null;

	/// <summary>
	/// Time.time at which the next scripted line may appear. It is set two seconds ahead when a
	/// message arrives, then moved by each line's nextsec.
	/// </summary>
	private float m_initTime = 0;
	private float m_waitTime = 0;
	/// <summary>
	/// Index into m_Character.m_characterIDs of the next line to show.
	/// </summary>
	private int m_showIndex = 0;
	/// <summary>
	/// True while scripted lines are still playing. OnUpdate clears it after the last line and
	/// reports to the server.
	/// </summary>
	private bool m_countdown = false;
	
	private GameObject m_itemPrefab = null;
	private UISprite mBackSprite;
	private BoxCollider mBackBoxCollider;
	private UILabel mHeadLabel;
	private UILabel mProcess;
	private int m_width;
	private int m_cellHeight;
	private int m_row;
	/// <summary>
	/// Set while an UpdatePosition coroutine is waiting, so UpdateProcess never starts a second
	/// one.
	/// </summary>
	private bool m_isInReposition = false;
	/// <summary>
	/// Decides whether UpdateProcess is called from the setter and whether the reposition coroutine
	/// starts.
	/// </summary>
	private bool m_displayProcess = true;
	private GameObject toggleGroup;

	/// <summary>
	/// Deferred refresh that OnUpdate calls every frame until a scene is active. It then runs once
	/// and clears itself.
	/// </summary>
	System.Action m_refrashAction;
	
	/// <summary>
	/// Amount by which the background sprite and collider grow for each newly created row.
	/// </summary>
	private int CellHeight = 32;
	
	//怪物血条相关
	private ulong m_targetCode;
	/// <summary>
	/// Keeps the two network handler bindings alive until OnPreDestroy disposes them.
	/// </summary>
	Network.NetMessageReg m_msgReg;
	
	//任务面板调整用
	private int m_needRemoveOne = 0; 
	/// <summary>
	/// Subtracted from the total stage count shown in the progress label.
	/// </summary>
	private int rvAniAndChar = 0;
	
	//右侧队伍队友
	private string levelStr = "";
	private GameObject teamObj;
	private Transform[] m_members;
	private GameObject memberCountFlag;
	private UILabel memberCountLabel;
	private UIProgressBar[] m_memberHpBar;
	private GameObject noTeamObj;
	private GameObject creatTeam;
	private GameObject teamHall;
	
	/// <summary>
	/// Pairs each shown member's player id with its slot transform, so OnPicDownloadHandler can
	/// find where to put the head picture.
	/// </summary>
	private List<NewFriendChatPanel.ChatInfoTrans> TeamList = new List<NewFriendChatPanel.ChatInfoTrans>();
	
	//目标怪血条相关
	private GameObject targetLife;
	private UILabel targetName;
	private UIProgressBar targetHp;
	
	public enum EntityType
	{
		Monster = 1,
		MissionObj = 2,
	}	
	
	/// <summary>
	/// A non-null argument replaces the stored message and a null one keeps the previous message.
	/// An existing panel is shown only if no NpcShowOnePanel is open. The task tips panel is opened
	/// with its root hidden, and the team quick panel is hidden.
	/// </summary>
	public static CopyProcessPanel Open(Network.Messages.GS2U_CopyMapProcess process, Network.Messages.GS2U_CopyMapSchedulePlayCharacter character)
	{
		if (process != null) {
			m_process = process;
		}
		if (character != null) {
			m_Character = character;
		}
		
		CopyProcessPanel panel = UIManager.Instance.FindUISceneByType<CopyProcessPanel>();
		if (panel == null) {
			panel = UIManager.Instance.OpenScene<CopyProcessPanel>("UI/Panel/Copy/CopyProcessPanel", false, true);
		} else {
			panel.rootGameObject.SetActive(UIManager.Instance.FindUISceneByType<NpcShowOnePanel>() == null);
		}
		
		TaskSys.TaskTipsPanel taskTips = TaskSys.TaskTipsPanel.Open();
		taskTips.mRootTP.gameObject.SetActive(false);
		
		{
			var teamFasterPanel = TeamFasterPanel.Open();
			if(teamFasterPanel != null){
				teamFasterPanel.IsShow(false);
			}
		}
		
		return panel;
	}
	
	public static void Close()
	{
		CopyProcessPanel panel = UIManager.Instance.FindUISceneByType<CopyProcessPanel>();
		if (panel != null) {
			UIManager.Instance.CloseScene(panel);
		}
	}
	
	public static bool Show(bool isShow)
	{
		CopyProcessPanel panel = UIManager.Instance.FindUISceneByType<CopyProcessPanel>();
		if (panel != null) {
			panel.rootGameObject.SetActive(isShow);
		}
		
		return panel != null;
	}
	
	/// <summary>
	/// Open stores the message, and the property assignment then triggers the full refresh. On a
	/// panel that is still loading, the setter returns early and OnUIResLoaded applies the message
	/// later.
	/// </summary>
	public static void ProcessChanged(Network.Messages.GS2U_CopyMapProcess msg)
	{
		CopyProcessPanel panel = Open(msg, null);
		panel.process = msg;
	}
	
	/// <summary>
	/// Returns null when no panel exists, even if a static message is still stored.
	/// </summary>
	public static Network.Messages.GS2U_CopyMapProcess GetProcess()
	{
		var panel = UIManager.Instance.FindUISceneByType<CopyProcessPanel>();
		if (panel != null) {
			return panel.process;
		}
		
		return null;
	}
	
	public static void Character(Network.Messages.GS2U_CopyMapSchedulePlayCharacter msg)
	{
		CopyProcessPanel panel = Open(null, msg);
		panel.character = msg;
	}
	
	/// <summary>
	/// The setter order matters: it emits the completion signal, then updates mission objects, then
	/// refreshes the label and rows.
	/// </summary>
	public Network.Messages.GS2U_CopyMapProcess process
	{
		get
		{
			return m_process;
		}
		set
		{
			m_process = value;

			if (hasClosed || !hasLoaded) return;

			if (m_process!= null && m_process.m_scheduleList != null) 
			{
				// Fraction of stages finished before the current one, with m_curSchedule counted
				// from 1. Example: stage 3 of 5 gives 2/5 = 0.4.
				float rate = (float)(m_process.m_curSchedule - 1) / m_process.m_allSchedule;

				int curNum = 0;
				int allNum = 0;
				for (int i = 0; i < m_process.m_scheduleList.Count; ++i) {
					curNum += m_process.m_scheduleList[i].m_curNumber;
					allNum += m_process.m_scheduleList[i].m_allNumber;
				}

				// Guards the division below when every target has a total of zero.
				allNum = allNum == 0 ? 1 : allNum;

				// Share of the current stage that is done. Example: targets at 2 of 4 in a 5-stage
				// map give 1/5 × 0.5 = 0.1, so the emitted value is 0.4 + 0.1 = 0.5.
				float rate2 = 1.0f / m_process.m_allSchedule * ((float)curNum / allNum);

				//exe event
				var val = rate + rate2;
				Game.Sig.Copy.emit_ProcessChanged(val);
			}
			else if(m_process != null && m_process.m_scheduleList == null){
				if (m_process.m_curSchedule > m_process.m_allSchedule) {
					Game.Sig.Copy.emit_ProcessChanged(1);
				}
			}
			else {
				//exe event
				Game.Sig.Copy.emit_ProcessChanged(0);
			}
			
			if(m_process != null){
				// Runs at a stage boundary, when every target count is still zero or all have
				// reached their totals. An empty list satisfies both checks.
				if(IsSubScheduleIni(m_process.m_scheduleList) || IsSubScheduleComplete(m_process.m_scheduleList)){
					//先显示
					Game.SigDef.EnterScene enterSceneCB = null;
					// Reads the current stage's collection entries from the map config and marks
					// each matching mission object usable or not. The handler removes itself, so
					// it runs at most once.
					enterSceneCB = (mapId) =>{
						int scheDuleId = WorldState.activeScene.mapId;
						List<KeyValuePair<int,int>> lstCopySubCondition = Database.Cfgmapsetting.Get(scheDuleId).m_lstCopySubCondition;
						// The stage number counts from 1, so index 0 is the first condition. The
						// bounds check skips out-of-range stages.
						int subScheduleIdx = m_process.m_curSchedule - 1;
						if(subScheduleIdx >= 0 && subScheduleIdx < lstCopySubCondition.Count){						
							KeyValuePair<int,int> sachedule = lstCopySubCondition[m_process.m_curSchedule-1];
							int key = sachedule.Key;						
							Database.CfgcopymapScheduleSettle cachedule = Database.CfgcopymapScheduleSettle.Get(key);
							if(cachedule != null){
								for(int i = 0;i < cachedule.m_lstCopyScheduleCollection.Count;++i){
									var collectEntry = cachedule.m_lstCopyScheduleCollection[i];
									SetExistingMissObj(collectEntry.Key);
								}
							}
						}
						Game.Sig.scene.slot_EnterScene -= enterSceneCB;							
					};
					// With no scene loaded yet, the work waits for EnterScene. Otherwise it runs
					// now; the argument is ignored because the map id comes from the active scene.
					if(WorldState.activeScene == null){
						Game.Sig.scene.slot_EnterScene += enterSceneCB;	
					}
					else{
						enterSceneCB(0);
					}
				}
			}

				if (WorldState.activeScene != null) {
				Database.Copy.CopyData copyData = Database.Copy.GetCopy(WorldState.activeScene.mapId);
				// Progress is shown only on maps with copy data, or on plane maps, which also
				// switch both labels to the planar texts.
				m_displayProcess = (copyData != null);
				Database.Cfgmapsetting mapsetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
				if (mapsetting != null && mapsetting.GetMapType() == Database.TMapType.Planes)
				{
					m_displayProcess = true;
					UILabel label = rootTransform.FindChild("Anchor/Offset/Label").GetComponent<UILabel>();
					label.text = Locale.TextManager.GetText_S(TextDef.planar_progress);
					label = rootTransform.FindChild("Anchor/ToggleGroup/process/Check/Label").GetComponent<UILabel>();
					label.text = Locale.TextManager.GetText_S (TextDef.planar);
				}
				
				if (m_displayProcess) {
					UpdateProcess();
				}
			}
		}
	}
	
	public Network.Messages.GS2U_CopyMapSchedulePlayCharacter character
	{
		set
		{
			// Each new message restarts playback from the first line, two seconds from now.
			m_initTime = Time.time + 2.0f;
			m_waitTime = 0;
			m_showIndex = 0;
			m_Character = value;

			// Playback starts only when an ID list is present. Otherwise m_countdown keeps its
			// earlier value.
			if (m_Character != null && m_Character.m_characterIDs != null)
			{
				m_countdown = true;
			}
		}
	}
	
	/// <summary>
	/// Caches child widgets by fixed hierarchy paths, so renamed prefab children would fail here.
	/// </summary>
	protected override void OnUIResLoaded()
	{
		{
			InitRvAniAndChar();
		}
		
		mBackSprite = rootTransform.FindChild("Anchor/Offset/Back").GetComponent<UISprite>();
		
		// Clicking the background asks the local player's behaviour blackboard to auto-move
		// through the copy map.
		UIEventListener.Get(mBackSprite.gameObject).onClick = delegate(GameObject go)
		{
			if (PelnoTra.LPersistentData.localPlayer != null && PelnoTra.LPersistentData.localPlayer.actionCmdController != null) {
				PelnoTra.PlayerBT.Blackboard bb = (PelnoTra.LPersistentData.localPlayer.actionCmdController as PelnoTra.PlayerController).blackboard as PelnoTra.PlayerBT.Blackboard;
				bb.Write_CopyMapAutoMove();
			}
		};
		
		mBackBoxCollider = rootTransform.FindChild("Anchor/Offset/Back").GetComponent<BoxCollider>();
		mHeadLabel = rootTransform.FindChild("Anchor/Offset/Head").GetComponent<UILabel>();
		mProcess = rootTransform.FindChild("Anchor/Offset/process").GetComponent<UILabel>();
		
		teamObj = rootTransform.Find("Anchor/team").gameObject;
		levelStr = TextManager.GetText_S(TextDef.level);
		
		m_members = new Transform[MaxMemberNum];
		
		//从名片里获取hp相关信息
		m_memberHpBar = new UIProgressBar[MaxMemberNum];
		// Expects exactly MaxMemberNum slots named Member0 to Member3, each with an HpBar child.
		for(int i = 0 ;i < MaxMemberNum ; i++){
			m_members[i] = rootTransform.Find("Anchor/team/Grid/Member" + i);
			
			m_memberHpBar[i] = m_members[i].FindChild("HpBar").GetComponent<UIProgressBar>();
		}
		
		memberCountFlag = rootTransform.Find("Anchor/ToggleGroup/Team/countFlag").gameObject;
		memberCountLabel = rootTransform.Find("Anchor/ToggleGroup/Team/countFlag/value").GetComponent<UILabel>();
		
		noTeamObj = rootTransform.Find("Anchor/team/noteam").gameObject;
		creatTeam = rootTransform.Find("Anchor/team/noteam/creatTeam").gameObject;
		teamHall = rootTransform.Find("Anchor/team/noteam/teamHall").gameObject;
		
		targetLife = rootTransform.Find("Anchor/Offset/TargetLife").gameObject;
		targetName = rootTransform.Find("Anchor/Offset/TargetLife/Name").GetComponent<UILabel>();
		targetHp = rootTransform.Find("Anchor/Offset/TargetLife/Bar").GetComponent<UIProgressBar>();
		
		// The create-team and team-hall buttons share one handler that only shows a system prompt.
		UIEventListener.Get(creatTeam).onClick = 
		UIEventListener.Get(teamHall).onClick = o=>{
			
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.team_string_30), null, null, 0, MsgPriority.Low, true, true);
		};
		
		toggleGroup = rootTransform.Find("Anchor/ToggleGroup").gameObject;
		
		m_needRemoveOne = 0;
		// Refreshes now when a scene already exists, otherwise hands the refresh to OnUpdate
		// through m_refrashAction.
		if (WorldState.activeScene != null) 
		{//开始场景已加载
			RefrashInfo();
		}
		else
		{//场景还未加载
			m_refrashAction = ()=>{
				if(WorldState.activeScene != null){
					InitRvAniAndChar();
					RefrashInfo();
					m_refrashAction = null;
				}
			};
		}
		
		SetTeamMember(Singleton<NewTeamManager>.Instance.myTeamInfo,true);
		
		//怪血相关网络消息绑定
		m_msgReg= new Network.NetMessageReg(
			Network.NetMessageReg.Bind<Network.Messages.GS2U_RequestGoddessCodeAck>(OnNetMessage),
			Network.NetMessageReg.Bind<Network.Messages.GS2U_AttackResult>(OnNetMessage)
		);	
		
		// The goddess code is requested one second later. Its answer picks the monster whose
		// health bar is tracked.
		TimerUtil.SetTimeOut(1f, ()=>{	
			var msgToSend = new Network.Messages.U2GS_RequestGoddessCode();
			Network.Networker.Instance.SendMessage(msgToSend);
		});
		
		// Replays the stored message through the setter now that the widget references exist.
		process = m_process;
	}
	
	/// <summary>
	/// Shows the tracked monster's configured name when the code matches a Monster in the active
	/// scene and is non-zero. Otherwise it hides the bar.
	/// </summary>
	private void OnNetMessage(Network.Messages.GS2U_RequestGoddessCodeAck iMsg){
		m_targetCode = iMsg.m_goddessCode;
		PelnoTra.Monster goddess = WorldState.activeScene.entities.Find(m_targetCode) as PelnoTra.Monster;
		if(goddess == null){
			targetLife.SetActive(false);
			return ;
		} 
		Database.Cfgmonster cfg = Database.Cfgmonster.GetFromDict(goddess.id);
		if(m_targetCode  == 0 || goddess == null){
			targetLife.SetActive(false);
			return ;
		}
		targetLife.SetActive(true);
		targetName.text = cfg.ShowName;
	}
	
	private void OnNetMessage(Network.Messages.GS2U_AttackResult iMsg){
		if (iMsg.m_targetCode == m_targetCode) {
			// The server sends a percentage, so 75 becomes a bar value of 0.75. Attacks on other
			// targets are ignored.
			targetHp.value = iMsg.m_bhp_per/100.0f;
		}

	}
	
	public override void OnUpdate()
	{
		if(m_refrashAction != null){
			m_refrashAction();
		}
		// Playback waits until m_initTime has passed.
		if (m_countdown && m_Character != null && m_initTime < Time.time) {
			
			if (m_showIndex < m_Character.m_characterIDs.Count) {
				// Each line's configured string goes to the floating countdown. An unknown ID
				// still advances the index without moving the timer, so the next line comes on the
				// next frame.
				uint characterId = m_Character.m_characterIDs[m_showIndex];

				Database.CfgcopymapScheduleCharacters character = Database.CfgcopymapScheduleCharacters.Get((int)characterId);
				if (character != null) {
					Database.Cfgserverstrings cfgserverstrings = Database.Cfgserverstrings.Get(character.stringid);
					FloatCountdown.FloatCountdown.Instance.SetValue(cfgserverstrings.chs);
					m_initTime = Time.time + character.nextsec;
				}
				
				++m_showIndex;
			}
			else {
				// After the last line, the server is told which stage finished its lines and the
				// countdown display is reset.
				m_countdown = false;

				Network.Messages.U2GS_CopyMapSchedulePlayCharacterOver msg = new Network.Messages.U2GS_CopyMapSchedulePlayCharacterOver();
				msg.m_schedule = m_Character.m_schedule;
				Network.Networker.Instance.SendMessage(msg);

				FloatCountdown.FloatCountdown.Instance.SetTime(0);
			}
		}
	}

	private void RefrashInfo()
	{
		// Hides the toggle group on maps whose config type is 2, sets the heading, recounts stages
		// with animation or lines, and rebuilds the rows.
		int mapID = WorldState.activeScene.mapId;
		Database.Cfgmapsetting mapConfig = Database.Cfgmapsetting.Get(mapID);
		
		if(mapConfig != null){
			toggleGroup.SetActive(mapConfig.type != 2);
		}

		mHeadLabel.text = WorldMap.GetMapNameByID(WorldState.activeScene.mapId);
		
		m_needRemoveOne = 0;
		if (mapConfig != null && mapConfig.scheduleConf != null && mapConfig.scheduleConf.Length>0) {
			int scheduleinitid = 0;
			Database.CfgcopymapScheduleInit scheduleInit = null;
			for (int i = 0; i < mapConfig.scheduleConf.Length; i++) {
				scheduleinitid = mapConfig.scheduleConf[i][0];
				scheduleInit = Database.CfgcopymapScheduleInit.Get (scheduleinitid);
				if (scheduleInit!= null) {
					if (scheduleInit.animation > 0 || (scheduleInit.characters != null && scheduleInit.characters.Length>0) ){
						m_needRemoveOne ++;
					}
				}
			}
		}
		
		
		UpdateProcess();
	}
	
	/// <summary>
	/// Counts every configured stage that has an animation or scripted lines. It runs before any
	/// other setup when a scene already exists; otherwise the deferred refresh runs it once a
	/// scene is active.
	/// </summary>
	private void InitRvAniAndChar(){
		if (WorldState.activeScene == null) return;
		Database.Cfgmapsetting mapConfig = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
		if (mapConfig != null) {
			for (int i = 0; i < mapConfig.scheduleConf.Length; i++) {
				int scheduleinitid = mapConfig.scheduleConf[i][0];
				Database.CfgcopymapScheduleInit scheduleInit = Database.CfgcopymapScheduleInit.Get (scheduleinitid);
				if (scheduleInit!= null) {
					if (scheduleInit.animation > 0 || (scheduleInit.characters != null && scheduleInit.characters.Length>0) ){
						rvAniAndChar ++;
					}
				}
			}
		}
	
	}
	
	private void UpdateProcess()
	{
		// The label shows stages without animations or lines. Example: 5 stages with an animation
		// on stage 1 and current stage 3 give rvAniAndCharTmp 1 and rvAniAndChar 1, so the label
		// reads "2/4".
		if (m_process != null && mHeadLabel != null && mProcess != null) 
		{
			mHeadLabel.text = WorldMap.GetMapNameByID(WorldState.activeScene.mapId);
			int rvAniAndCharTmp = 0;
			Database.Cfgmapsetting mapConfig = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
			if (mapConfig != null) {
				for (int i = 0; i < m_process.m_curSchedule && i < mapConfig.scheduleConf.Length; i++) {
					int scheduleinitid = mapConfig.scheduleConf[i][0];
					Database.CfgcopymapScheduleInit scheduleInit = Database.CfgcopymapScheduleInit.Get (scheduleinitid);
					if (scheduleInit!= null) {
						if (scheduleInit.animation > 0 || (scheduleInit.characters != null && scheduleInit.characters.Length>0) ){
							rvAniAndCharTmp ++;
						}
					}
				}
			}
			
			// Clamps the stage number inside the stored message itself, so later readers also see
			// the clamped value.
			m_process.m_curSchedule = m_process.m_curSchedule > m_process.m_allSchedule ? m_process.m_allSchedule : m_process.m_curSchedule;
			mProcess.text = string.Format("{0}/{1}", m_process.m_curSchedule - rvAniAndCharTmp, m_process.m_allSchedule - rvAniAndChar);
		}
		
		GameObject offset = rootTransform.FindChild("Anchor/Offset").gameObject;
		Transform grid = rootTransform.FindChild("Anchor/Offset/Grid");
		if (grid != null) 
		{
			m_row = 0;

			//hide all items
			for (int i = 0; i < grid.childCount; ++i) {
				grid.GetChild(i).localScale = Vector3.zero;
			}
			
			if (m_process != null && m_process.m_scheduleList != null)
			{
				if (m_itemPrefab == null)
					m_itemPrefab = ResManager.Instance.SyncLoadUIAsset<GameObject>(KItemPrefab);
				
				for (int i = 0; i < m_process.m_scheduleList.Count; ++i)
				{
					GameObject go = null;
					
					if (i < grid.childCount) {
						go = grid.GetChild(i).gameObject;
						go.transform.localScale = Vector3.one;//enable
					}
					else {
						go = NGUITools.AddChild(grid.gameObject, m_itemPrefab);
						go.transform.localScale = Vector3.one;

						//reset position
						go.transform.localPosition = Vector3.zero;

						//resize background
						mBackSprite.height += CellHeight;
						mBackBoxCollider.size += new Vector3(0, CellHeight, 0);
					}
		
					// Rows sit 30 units apart, counted downward from the grid origin.
					go.transform.localPosition = Vector3.down * (i * 30);
					go.name = i.ToString();
					SetupProcessItem(go.transform, m_process.m_scheduleList[i]);
					
					++m_row;	
				}
			}
			
			UIGrid uiGrid = grid.GetComponent<UIGrid>();
			if(uiGrid){
				m_width = (int)(uiGrid.cellWidth);
				m_cellHeight = (int)(uiGrid.cellHeight);
				uiGrid.repositionNow = true;
			}
		}
		
		// Places the target health bar below the rows. childCount includes hidden rows; for
		// example, 3 children give y = 0.
		targetLife.transform.localPosition = new Vector3(-310,90-grid.childCount * 30,0);
		
		// Starts at most one reposition coroutine at a time. It runs on a shared runner rather
		// than on this panel.
		if (m_displayProcess && !m_isInReposition) 
		{//设置后会刷新布局
			m_isInReposition = true;
			Common.Root.coro.StartCoroutine(UpdatePosition());
		}
	}
	
	/// <summary>
	/// Shows the count capped at the total. The target text depends on the type: 1 is kill a
	/// monster, 2 is collect an object, 3 is a fixed kill-all text, and any other type is logged.
	/// </summary>
	void SetupProcessItem(Transform item, Network.Messages.CopyObj proc)
	{
		if (item != null && proc != null)
		{
			UILabel label = item.FindChild("Process").GetComponent<UILabel>();
			label.text = string.Format("{0}/{1}", proc.m_curNumber > proc.m_allNumber ? proc.m_allNumber : proc.m_curNumber, proc.m_allNumber);
			
			label = item.FindChild("Target").GetComponent<UILabel>();
			
			if (label != null) 
			{
				if (proc.m_targetType == (int)EntityType.Monster) 
				{
					Database.Cfgmonster cfg = Database.Cfgmonster.GetFromDict(proc.m_targetID);
					label.text = TextManager.GetText_S(TextDef.task_kill) + (cfg == null ? "Error" : cfg.ShowName);
				}
				else if (proc.m_targetType == (int)EntityType.MissionObj) 
				{
					Database.Cfgobject cfg = Database.Cfgobject.Get(proc.m_targetID);
					label.text = TextManager.GetText_S(TextDef.task_collection) + (cfg == null ? "Error" : cfg.name);
				}
				else if (proc.m_targetType == 3)
				{
					Database.Cfgobject cfg = Database.Cfgobject.Get(proc.m_targetID);
					
					label.text = TextManager.GetText_S(TextDef.fb_killall);
				}
				else
				{
					Common.ULogFile.sharedInstance.LogError("Invalid process, target type undefined." + proc.m_targetType);
				}
			}
		}
	}
	
	/// <summary>
	/// Polls every 0.1 s until the main panel and its activity panel exist. It then finds the
	/// nearest UIAnchor above the activity panel and waits until that anchor is disabled. With no
	/// anchor found, it finishes at once.
	/// </summary>
	IEnumerator UpdatePosition()
	{
		MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
		while (mainPanel == null) 
		{
			yield return new WaitForSeconds(.1f);
			mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
		}
		
		ActivityPanel activityPanel = mainPanel.activityPanel;
		while (activityPanel == null) 
		{
			yield return new WaitForSeconds(.1f);
			activityPanel = mainPanel.activityPanel;
		}
		
		UIAnchor activityAnchor = null;
		Transform tran = activityPanel.transform.parent;
		while (tran != null) 
		{
			activityAnchor = tran.GetComponent<UIAnchor>();
			if (activityAnchor != null) break;
			tran = tran.parent;
		}
		
		while (activityAnchor != null && activityAnchor.enabled) 
		{
			yield return new WaitForSeconds(.1f);
		}
		
		if (!hasClosed)	// 一有可能适当时间段内多次发送副本状态，导致CoroutineManager里的协程被清空。参考Bug 2863
			m_isInReposition = false;
	}
	
	/// <summary>
	/// False for a null list. True for an empty list or when every current count is zero.
	/// </summary>
	public static bool IsSubScheduleIni(List<Network.Messages.CopyObj> copyObj){
		if(copyObj == null)
			return false;
		
		for(int i = 0;i < copyObj.Count;++i){
			if(copyObj[i].m_curNumber != 0){
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// False for a null list. True for an empty list or when every current count has reached its
	/// total.
	/// </summary>
	public static bool IsSubScheduleComplete(List<Network.Messages.CopyObj> copyObj){
		if(copyObj == null)
			return false;
		
		for(int i = 0;i < copyObj.Count;++i){
			if(copyObj[i].m_allNumber > copyObj[i].m_curNumber){
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns null when no scene is active, otherwise the scene's mission objects with this id,
	/// which may be an empty list.
	/// </summary>
	public static List<MissionObject> GetMissionObjectInActiveScene(int missionObjId) {
		PelnoTra.Scene scene = WorldState.activeScene;
		if (scene != null) {
			List<MissionObject> lst = scene.entities.FindAll<MissionObject>();
			if (lst != null) {
				return lst.FindAll(delegate(MissionObject t){
						return t.id == missionObjId;
					});
			}
		}
		return null;
	}
	
	/// <summary>
	/// Every matching object becomes usable only if the current stage lists it as a mission-object
	/// target, and unusable otherwise.
	/// </summary>
	public void SetExistingMissObj(int missObjId) {
		List<MissionObject> lst = GetMissionObjectInActiveScene(missObjId);
		if (lst != null) {
			for (int i=0;i<lst.Count;i++) {
				if (IsCopyUseObject(missObjId))
					lst[i].SetCanUse();
				else
					lst[i].SetCanNotUse();
			}
		}
	}
	
	public bool IsCopyUseObject(int objId) {
		if (m_process != null && m_process.m_scheduleList != null) {
			for (int i = 0; i < m_process.m_scheduleList.Count; ++i) {
				if (m_process.m_scheduleList[i].m_targetType == (int)EntityType.MissionObj){
					if( m_process.m_scheduleList[i].m_targetID == objId )
						return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Fills up to four slots. Offline members get grey text and icons, members on another map get
	/// grey text only, and the leader is taken from the manager's current team info.
	/// </summary>
	public void SetTeamMember(Network.Messages.GS2U_MyTeamInfo myTeamInfo,bool updateHead)
	{
		TeamList.Clear();
		
		if (myTeamInfo == null) {
			//clear
			for (int i = 0; i < m_members.Length; ++i) {
				m_members[i].gameObject.SetActive(false);
				m_members[i].localScale = Vector3.zero;
			}
			
			memberCountFlag.SetActive(false);
			noTeamObj.SetActive(true);
			noTeamObj.transform.localScale = Vector3.one;
		}
		else {
			noTeamObj.SetActive(false);
			noTeamObj.transform.localScale = Vector3.zero;
			
			// The count label shows the full team size, but only the first MaxMemberNum members
			// get slots.
			int memberCount = myTeamInfo.m_infos.Count;
			memberCountFlag.SetActive(true);
			memberCountLabel.text = memberCount.ToString();

			for (int i = 0; i < m_members.Length; ++i) {
				if (memberCount > i) {
					Network.Messages.TeamMemberInfo info = myTeamInfo.m_infos[i];
					m_members[i].gameObject.SetActive(true);
					m_members[i].localScale = Vector3.one;
					
					UILabel member_lv = m_members[i].Find("lv").GetComponent<UILabel>();
					UILabel member_name = m_members[i].Find("Name").GetComponent<UILabel>();
					UISprite memberLeaderIcon = m_members[i].Find("Leader").GetComponent<UISprite>();
					
					if(Singleton<NewTeamManager>.Instance.myTeamInfo != null && Singleton<NewTeamManager>.Instance.myTeamInfo.m_base.m_leaderID == info.m_playerID){
						memberLeaderIcon.gameObject.SetActive(true);
					}else{
						memberLeaderIcon.gameObject.SetActive(false);
					}
					
					if(info.m_code == 0){//下线
						member_lv.text  = "[929292FF]" + info.m_level + levelStr + "[-]";
						m_members[i].Find("HpBar/Fore").GetComponent<UISprite>().color = Color.grey;
						member_name.text = "[929292FF]" +info.m_playerName + "[-]";
						m_members[i].Find("Icon").GetComponent<UISprite>().color = Color.grey;
						m_members[i].Find("Sprite").GetComponent<UISprite>().color = Color.grey;
						memberLeaderIcon.color = Color.grey;
					}else if(!Singleton<NewTeamManager>.Instance.IsInSameMap(info.m_playerID)){//不在同一地图里
						member_lv.text = "[929292FF]" + info.m_level + levelStr + "[-]";
						m_members[i].Find("HpBar/Fore").GetComponent<UISprite>().color = Color.grey;
						member_name.text = "[929292FF]" + info.m_playerName + "[-]";
						m_members[i].Find("Icon").GetComponent<UISprite>().color = Color.white;
						m_members[i].Find("Sprite").GetComponent<UISprite>().color = Color.white;
						memberLeaderIcon.color = Color.white;
					}else{
						member_lv.text = "[FFFFFFFF]" + info.m_level + levelStr + "[-]";
						m_members[i].Find("HpBar/Fore").GetComponent<UISprite>().color = Color.white;
						member_name.text = "[FFFFFFFF]" + info.m_playerName + "[-]";
						m_members[i].Find("Icon").GetComponent<UISprite>().color = Color.white;
						m_members[i].Find("Sprite").GetComponent<UISprite>().color = Color.white;
						memberLeaderIcon.color = Color.white;
					}
					
					
				
					
					PlayerCareer.SetHeadIcon(info.m_race,info.m_sex,(int)info.m_career,info.m_head,m_members[i].FindChild("Icon").GetComponent<UISprite>());
					
					m_memberHpBar[i].value = info.m_hpPercent / 100.0f;
					
					
					NewFriendChatPanel.ChatInfoTrans cit = new NewFriendChatPanel.ChatInfoTrans(info.m_playerID, m_members[i]);
					if (!TeamList.Equals(cit)) {
						TeamList.Add(cit);
					}
					
					if(updateHead){
						OnPicDownloadHandler(info.m_playerID);
					}
				}
				else {
					m_members[i].localScale = Vector3.zero;
					m_members[i].gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the player's head picture from the head-picture manager when one is returned.
	/// Otherwise it keeps the default career icon.
	/// </summary>
	private void OnPicDownloadHandler(ulong id){
		if (TeamList.Count>0) {
			for (int i = 0; i < TeamList.Count; i++) {
				if (id == TeamList[i].sendId) {
					Texture2D curTexture = Singleton<Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(
						TeamList[i].sendId,
						true,true);
					UITexture headTexture = TeamList[i].trans.FindChild("Texture").GetComponent<UITexture>();
					GameObject iconDefault = TeamList[i].trans.FindChild("Icon").gameObject;
					if(curTexture != null && headTexture != null)
					{
						iconDefault.SetActive(false);
						headTexture.gameObject.SetActive(true);
						headTexture.mainTexture = curTexture;
					}
					else
					{
						iconDefault.SetActive(true);
						headTexture.gameObject.SetActive(false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Clears the static messages so the next open does not reuse progress from an earlier copy.
	/// </summary>
	protected override void OnPreDestroy(){
		m_process = null;
		m_Character = null;
		
		if(m_msgReg != null){
			m_msgReg.Dispose();
			m_msgReg = null;
		}
		
		m_targetCode = 0;
	}
}
