/*
 * Drives a Unity panel that shows a per-second countdown and progress slider for the current trial
 * level, reacts to the server's success message and moves the player on to the next map. The
 * mission-info handler sets the end time, total and map id; CountDown and the success handler then
 * read them. The success handler zeroes the countdown and then either finishes the last level or
 * offers to continue. Continuing runs a timed chain: HideUI after 1 s, PlayUpTween 1 s later, then
 * SendNextCopyMap and SetOldPos 1 s and 2 s after that. Each frame CheckCollision tweens scene
 * objects when the player's x crosses configured thresholds.
 */
using UnityEngine;
using System.Collections;

namespace Daily
{
	/// <summary>
	/// 勇者试炼界面
	/// </summary>
	public class WarriorTrialCountdownPanel : UIScene
	{
		private UILabel 					m_time;
		private UILabel 					m_timeLabel;
		// 网络消息注册
		private Network.NetMessageReg 		m_msgReg;
		private UISlider					m_slider;
		private UILabel 					m_schedule;
		/// <summary>
		/// 胜利
		/// </summary>
		private Transform					m_sucessTips;
		/// <summary>
		/// 地图索引,用于自动前进用
		/// </summary>
		private int 						m_mapId;
		/// <summary>
		/// 当前倒计时时间
		/// </summary>
		private int							m_curCount;
		/// <summary>
		/// 总的倒计时时间
		/// </summary>
		private int							m_allCount;
		/// <summary>
		/// 结束时间
		/// </summary>
		private int							m_endTime;
		/// <summary>
		/// 剧情中提示字符
		/// </summary>
		private string						m_hero_way_0="Scene_Stair2/bianpao_warrior";
		/// <summary>
		/// These values, like m_hero_way_0 above, are replaced in OnUIResLoaded by TextManager
		/// strings, and CheckCollision passes whatever they hold to GameObject.Find as scene paths.
		/// </summary>
		private string						m_hero_way_1="Scene_Stair2/mubiao_warrior";
		private string						m_hero_way_2="Scene_Stair2/miaopao_warrior";
		/// <summary>
		/// Row count of Cfgwarriortrial; a success at a level number equal to or above it is
		/// handled as the final level.
		/// </summary>
		private int							m_warrCount;
		/// <summary>
		/// Each counter becomes 1 the first time its trigger fires, so each tween plays once; once
		/// both are positive CheckCollision returns at once.
		/// </summary>
		private int 						m_intoTriggerCount_0=0;
		private int 						m_intoTriggerCount_1=0;
		/// <summary>
		/// Thresholds on the player's local x, taken from the first entry of the hero_trigger1 and
		/// hero_trigger2 int arrays.
		/// </summary>
		private int							m_hero_trigger_0;
		private int							m_hero_trigger_1;
		/// <summary>
		/// Duration in seconds of the tweens started by PlayAnimationHandler, read from hero_time.
		/// </summary>
		private float 						m_speed;
		/// <summary>
		/// Cached lazily by CheckCollision once the local player exists.
		/// </summary>
		private Transform 					playerTran;
		/// <summary>
		/// Ids of the timeouts that call PlayUpTween and SendNextCopyMap, kept so OnPreDestroy can
		/// remove them; zero means never set.
		/// </summary>
		private int 						m_timerId1;
		private int 						m_timerId2;

		/// <summary>
		/// 上抬强体，上抬时间
		/// </summary>
		private Vector3 goQiangTiOldPos;
		/// <summary>
		/// Captured by PlayUpTween before the 20-unit lift and written back by SetOldPos.
		/// </summary>
		private Vector3 localPlayerRootOldPos;
		private Vector3 localPlayerPetRootOldPos;
		/// <summary>
		/// Stays null when the player has no system pet, so SetOldPos skips the pet.
		/// </summary>
		private Transform					localPlayerPetRoot;
		/// <summary>
		/// 当前关卡数 
		/// </summary>
		private int m_curPoint;
        /// <summary>
        /// Returns the existing instance and reactivates its root if one is found, otherwise loads
        /// the panel prefab, so repeat calls reuse one panel.
        /// </summary>
        public static WarriorTrialCountdownPanel Open()
        {
            WarriorTrialCountdownPanel scene = Common.UIManager.Instance.FindUISceneByType<WarriorTrialCountdownPanel>();
            if (scene == null)
            {
                scene = Common.UIManager.Instance.OpenScene<WarriorTrialCountdownPanel>("UI/Panel/BraveTrialsPanel/WarriorTrialCountdownPanel");
            }
			else
			{
				scene.rootGameObject.SetActive(true);
			}
			return scene;
        }

		/// <summary>
		/// Finds the labels, slider and success node under the loaded root, binds the success
		/// message, reads trigger and speed settings, and starts CountDown by name at once and then
		/// every second; CancelInvoke in OnPreDestroy uses the same name string.
		/// </summary>
		protected override void OnUIResLoaded()
		{
			m_timeLabel = rootTransform.Find("Anchor/Score/TimeLabel").GetComponent<UILabel>();
			m_time = rootTransform.Find("Anchor/Score/Time").GetComponent<UILabel>();
			m_slider = rootTransform.Find("Anchor/Score/Slider").GetComponent<UISlider>();
			m_schedule = rootTransform.Find("Anchor/Score/Schedule").GetComponent<UILabel>();
			m_sucessTips = rootTransform.Find("Success");
			// Disposing m_msgReg in OnPreDestroy releases this binding.
			m_msgReg = new Network.NetMessageReg
			(
				Network.NetMessageReg.Bind<Network.Messages.GS2U_WarriorTrialSuccess>(OnNetMessage)
			);
			// 剧情按钮位置
			m_hero_trigger_0 = Database.Cfgglobalsetup.GetIntArray("hero_trigger1")[0];
			m_hero_trigger_1 = Database.Cfgglobalsetup.GetIntArray("hero_trigger2")[0];
			m_speed = Database.Cfgglobalsetup.GetFloat("hero_time");

			m_hero_way_0 = Locale.TextManager.GetText_S(Locale.TextDef.hero_way1);
			m_hero_way_1 = Locale.TextManager.GetText_S(Locale.TextDef.hero_way2);
			m_hero_way_2 = Locale.TextManager.GetText_S(Locale.TextDef.hero_way3);
			// 倒计时每秒循环
			InvokeRepeating("CountDown",0,1);
			m_warrCount = Database.Cfgwarriortrial.rowCount;
		}

		protected override void OnStart()
		{
			// The coroutine is hosted by Common.Root.coro, not by this panel.
			Common.Root.coro.StartCoroutine(UpdatePosition());
		}

		/// <summary>
		/// 计算传送门跳过按钮
		/// </summary>
		/// <returns></returns>
		private IEnumerator UpdatePosition()
		{
			// Polls every 0.1 s until MainPanel can be found, then works from its leave-map
			// button's position.
			MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
			while (mp == null)
			{
				yield return new WaitForSeconds(0.1f);
				mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
			}
			// 离开副本
			GameObject go = mp.activityPanel.buttonLeaveCopyMap;
			if (go != null)
			{
				UIRoot.GetPixelSizeAdjustment(rootGameObject);
				UICamera.currentCamera.WorldToScreenPoint(go.transform.position);
			}
		}
		
		public override void OnUpdate()
		{
			// Runs every update; the checks stop doing work once both triggers have fired.
			CheckCollision();
		}

		/// <summary>
		/// 隐藏UI界面
		/// </summary>
		private void HideUI()
		{
			// First step of the continue chain, run 1 s after the player confirms: freezes the
			// camera at a fixed position aimed at its target.
			CameraControl cameraControl = PelnoTra.Scene.GetCameraControl();
			
			if (cameraControl != null) {
				cameraControl.isFreez = true;
				cameraControl.transMainCamera.position = new Vector3(100.0f, 55.0f, -20.0f);
				
				if (cameraControl.targetTransform != null) {
					cameraControl.transMainCamera.LookAt(cameraControl.targetTransform);
				}
			}
			
			// Everything but the loading panel is hidden before it is reopened, so it stays
			// visible while the lift plays.
			Common.UIManager.Instance.HideAllExclude(typeof(SameResLoadingPanel).Name);
			SameResLoadingPanel.OpenWith(1, 0, 1);
			m_timerId1 = TimerUtil.SetTimeOut(1, PlayUpTween);
		}
		/// <summary>
		/// 播放动画
		/// </summary>
		private void PlayUpTween()
		{
			// 强体台上抬
			GameObject qiangTiGO = GameObject.Find("SceneRoot/pingtai");
			// Old positions are stored before each 2 s tween so SetOldPos, scheduled 2 s later,
			// can put the platform, player and pet back.
			goQiangTiOldPos = qiangTiGO.transform.position;
			TweenPosition.Begin(qiangTiGO, 2, goQiangTiOldPos + Vector3.up * 20);
			// 玩家升起来
			localPlayerRootOldPos = PelnoTra.LocalPlayerRoot.root.position;
			TweenPosition.Begin(PelnoTra.LocalPlayerRoot.root.gameObject, 2, localPlayerRootOldPos + Vector3.up * 20);
			PelnoTra.LocalPlayer lp = WorldState.activeScene.GetLocalPlayer();
			PelnoTra.Pet pet = lp.FindSystemPet();
			// 玩家如果有宠物，宠物也会升起来
			if (pet!=null)
			{
				localPlayerPetRoot = pet.transform.parent;
				localPlayerPetRootOldPos = localPlayerPetRoot.position;
				TweenPosition.Begin(localPlayerPetRoot.gameObject, 2, localPlayerPetRootOldPos + Vector3.up * 20);
			}
			// SendNextCopyMap fires 1 s into the lift, before SetOldPos.
			m_timerId2 = TimerUtil.SetTimeOut(1, SendNextCopyMap);

			TimerUtil.SetTimeOut(2, SetOldPos);
		}

		/// <summary>
		/// 设置回原来位置
		/// </summary>
		private void SetOldPos()
		{
			CameraControl cameraControl = PelnoTra.Scene.GetCameraControl();
			
			// Unfreezes the camera frozen by HideUI and snaps the lifted objects back without a
			// tween.
			cameraControl.isFreez = false;

			GameObject qiangTiGO = GameObject.Find("SceneRoot/pingtai");
			qiangTiGO.transform.position = goQiangTiOldPos;
			PelnoTra.LocalPlayerRoot.root.position = localPlayerRootOldPos;
			if (localPlayerPetRoot!=null)
			{
				localPlayerPetRoot.position = localPlayerPetRootOldPos;
			}
		}

		void CheckCollision()
		{
			if (m_intoTriggerCount_0>0&&m_intoTriggerCount_1>0)
			{
				return;
			}
			// The local player may not exist on early frames; the check waits until it does and
			// then caches the transform.
			if (playerTran==null && Common.CommonHelper.EntityHelps.GetLP()!=null)
			{
				playerTran = Common.CommonHelper.EntityHelps.GetLP().transform;
			}
			if (playerTran == null)
			{
				return;
			}
			// Example: with m_hero_trigger_0 at 50, a player at x 49 plays the first path once;
			// later frames skip it because the counter is 1.
			if (playerTran.localPosition.x<m_hero_trigger_0 && m_intoTriggerCount_0<=0)
			{
				PlayAnimationHandler(m_hero_way_0);
				m_intoTriggerCount_0++;
			}
			// Crossing the second threshold starts two tweens in the same frame.
			if (playerTran.localPosition.x<m_hero_trigger_1 && m_intoTriggerCount_1<=0)
			{
				PlayAnimationHandler(m_hero_way_1);
				PlayAnimationHandler(m_hero_way_2);
				m_intoTriggerCount_1++;
			}
		}

		/// <summary>
		/// 播放剧情动画
		/// </summary>
		/// <param name="path"></param>
		private void PlayAnimationHandler(string path)
		{
			GameObject wayGo = GameObject.Find(path);
			if (wayGo!=null)
			{
				// Keeps the object's local x and z and moves it to local y -30 over m_speed
				// seconds; a path that finds nothing is ignored.
				Vector3 targetPos = new Vector3(wayGo.transform.localPosition.x,-30, wayGo.transform.localPosition.z);
				TweenPosition.Begin(wayGo,m_speed,targetPos);
			}
		}
		/// <summary>
		/// 注册完成任务数量回调
		/// </summary>
		/// <param name="msg"></param>
		public void OnNetMessage(Network.Messages.GS2U_InitWarriorTrialMissionInfo msg)
		{
			// Sets the level label, current level and a fresh countdown from the message; m_mapId
			// keeps its old value if the level has no Cfgwarriortrial row.
			string textSchedule = Locale.TextManager.GetText_S(Locale.TextDef.brig_plies);
			m_schedule.text = string.Format(textSchedule, msg.m_missionID);
			m_curPoint = msg.m_missionID;
			Database.Cfgwarriortrial cfgWarr = Database.Cfgwarriortrial.Get(msg.m_missionID);
			if (cfgWarr != null)
			{
				m_mapId = cfgWarr.mapid;
			}
			m_curCount = msg.m_time;
			// 总的倒计时时间还是一样
			m_allCount = m_curCount;
			// 倒计时计算时间
			m_endTime = (int)Time.unscaledTime + m_allCount;
			m_timeLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.common_fight_countDown) + ":";
			// Also shows the countdown on MainPanel, if it is found, formatted by
			// WeaponMaterialManager.
			MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
			if (mp)
			{			
				mp.SetMainPanelCountDown(
					isShow:			true,
					time:			Singleton<WeaponMaterialManager>.Instance.TransTimeFormat((uint)m_curCount),
					uintTime:				(uint)m_curCount, 
					isShowFloatCountdown:false
				);
			}
		}

		/// <summary>
		/// 挑战勇者试炼成功的任务
		/// </summary>
		/// <param name="msg"></param>
		private void OnNetMessage(Network.Messages.GS2U_WarriorTrialSuccess msg)
		{
			// Zeroing the three counters sends CountDown to its early return every tick, so the
			// slider stays at 1 and the zeroed total is never divided by.
			if (msg.m_result == true)
			{
				m_endTime = 0;
				m_allCount = 0;			
				m_curCount = 0;
				m_time.text = "";
				m_slider.value = 1;

				// Example: with 10 rows in Cfgwarriortrial, a success at level 10 is final, and
				// closing the confirm panel sends U2GS_CompleteWarriorTrail with the map id
				// whichever button is pressed.
				if (m_curPoint >= m_warrCount)
				{
					m_timeLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.common_fight_completed);
					MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
					if (mp)
					{
						mp.SetMainPanelCountDown(
							isShow:			false,
							time:			"",
							uintTime:				0,
		                   	isShowFloatCountdown: true
		               	);
					}
					string completedText = Locale.TextManager.GetText_S(Locale.TextDef.common_fight_completed);
					ConfirmPanel.OpenWith(completedText, (bool isOk) =>
					{
                        Network.Messages.U2GS_CompleteWarriorTrail msgCom = new Network.Messages.U2GS_CompleteWarriorTrail();
                        msgCom.m_mapID = (ushort)m_mapId;
                        Network.Networker.Instance.SendMessage(msgCom);
                    });
				}
				else
				{
					// Default of 10, replaced by the map's finish_time when a scene and its map
					// setting are found; it is passed to ConfirmPanel.OpenWith.
					int delayTime = 10;
					PelnoTra.Scene mapScene = WorldState.activeScene;
					Database.Cfgmapsetting cfg = null;
					
					if(mapScene != null)
					{
						cfg = Database.Cfgmapsetting.Get(mapScene.mapId);
					}
					
					if(cfg != null)
					{
						delayTime = cfg.finish_time;
					}

					m_timeLabel.text = "";
					string message = Locale.TextManager.GetText_S(Locale.TextDef.warriortrial_gotonext);
					string okText = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
					string cancelText = Locale.TextManager.GetText_S(Locale.TextDef.D_4);
					ConfirmPanel.OpenWith(message, okText, cancelText, (bool isOk) =>
					{
						// Confirm opens the loading panel and starts the continue chain through
						// HideUI after 1 s; cancel asks the server to leave the copy map.
						if (isOk)
						{		
							SameResLoadingPanel.OpenWith(0, 1, 1);
							
							TimerUtil.SetTimeOut(1, HideUI);
						}
						else
						{
							Network.Messages.U2GS_LeaveCopyMap msgLeave = new Network.Messages.U2GS_LeaveCopyMap();
							Network.Networker.Instance.SendMessage(msgLeave);
						}
					},delayTime);

					MainPanel mp = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
					if (mp)
					{			
						mp.SetMainPanelCountDown(
							isShow:			false,
							time:			"",
							uintTime:				0,
							isShowFloatCountdown: true
						);
					}
				}
				// Runs on every success, final or not; a failed result only plays a different
				// effect.
				ClearGodnessSkillCD();

				Singleton<UniScene.VFXManager>.Instance.PlayAt("ui/g_15", new Vector3(0, 0, 0), UniScene.LayerUtils.UITop, null, 1, 1, true, true);
			}
			else
			{
				Singleton<UniScene.VFXManager>.Instance.PlayAt("ui/g_16", new Vector3(0, 0, 0), UniScene.LayerUtils.UITop, null, 1, 1, true, true);
			}
		}

		/// <summary>
		/// 清除武神技能cd时间
		/// </summary>
		private void ClearGodnessSkillCD()
		{
			// With no local player nothing is reset.
			PelnoTra.LocalPlayer lp = WorldState.activeScene.GetLocalPlayer();
			if (lp==null)
			{
				return;
			}
			lp.skills.ReInitSkillCD(true);
		}

		private void HandleResult()
		{
		}
		/// <summary>
		/// 发送到下一个副本
		/// </summary>
		private void SendNextCopyMap()
		{
			Network.Messages.U2GS_GoonCopyMap msg = new Network.Messages.U2GS_GoonCopyMap();
			// Map of the level from the last mission-info message, cast to ushort.
			msg.m_mapID = (ushort)m_mapId;
			Network.Networker.Instance.SendMessage(msg);
		}
		/// <summary>
		/// 倒计时计算
		/// </summary>
		private void CountDown()
		{
			// Remaining time is recomputed from the end time rather than decremented, so late
			// ticks do not drift. Example: m_endTime 420 at time 405 shows 15 and a slider of
			// 15/120 = 0.125.
			m_curCount = m_endTime - (int)Time.unscaledTime;
			// At or past the end, and before any mission info sets m_endTime, the label and slider
			// keep their last values.
			if (m_curCount <= 0)
			{
				m_curCount = 0;
				return;
			}
			m_time.text = m_curCount.ToString();
			m_slider.value = (float)m_curCount/m_allCount;
		}
		/// <summary>
		/// 关闭界面
		/// </summary>
		public static void Close()
		{
			// Does nothing if no panel is open.
			WarriorTrialCountdownPanel mp = Common.UIManager.Instance.FindUISceneByType<WarriorTrialCountdownPanel>();
			if (mp != null)
			{
				Common.UIManager.Instance.CloseScene(mp);    
			}			
		}
		
		/// <summary>
		/// Disposes the message binding, removes the stored PlayUpTween and SendNextCopyMap
		/// timeouts, then stops the repeating CountDown.
		/// </summary>
		protected override void OnPreDestroy()
		{
			if(m_msgReg != null)
			{
				m_msgReg.Dispose();
				m_msgReg = null;
			}
			if (m_timerId1 != 0)
			{
				TimerUtil.RemoveTimeOut(m_timerId1);
			}
			if (m_timerId2 != 0)
			{
				TimerUtil.RemoveTimeOut(m_timerId2);
			}
			CancelInvoke("CountDown");
		}
	}
}
