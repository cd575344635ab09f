/*
 * Handles server messages for the partial Scene class. Most handlers unpack a message and pass it
 * to a UI panel, a singleton manager or the local player. Movement, skill and attack messages are
 * instead queued on each character through CacheMessage_PreFrame, tagged with the character's
 * lifeIndex, and several handlers then hand pooled messages back to MessageFactory.RecycleMessage.
 * ProcessAttackResult writes new HP and HP-percent values onto attacker and target before queueing
 * a handled copy, so the stored values are the baseline the next attack is measured against. The
 * rest of the file holds scene services: VFX level of detail and density, music, camera culling
 * and shake, Lua scene scripts run in a set order, starting LOD for newly shown roles and pets,
 * and a sorted cooldown list keyed by entity code.
 */
using System.Text;

using UnityEngine;
using UnityEngine.Rendering;

using UniScene;
using UniLua;
using UniScene.VFX;
using UniLuax;

using Common;
using Network;
using Client = Common.Client;
using GS2U_AttackResult = Network.Messages.GS2U_AttackResult;
using Msg = Network.Messages;
using Network.Messages;
using System.Collections.Generic;
using System;

namespace PelnoTra
{
	public partial class Scene : BaseScene
	{
		private void OnNetMessage(Msg.GS2U_UseItemExpInDanResult iMsg)
		{
			// Copies the remaining buff time and the exp multiplier type into the main panel's
			// role attribute widget, then refreshes its icon. If the main panel or that widget is
			// not present, the message is dropped and nothing else records it.
			MainPanel mp = UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (mp != null && mp.m_roleAttribute != null)
            {
                mp.m_roleAttribute.expBuffEndTime = iMsg.m_remainTime;
                mp.m_roleAttribute.expFactor = iMsg.m_expInDanType;
                mp.m_roleAttribute.ChangeExpIcon();
            }
		}
		
		/// <summary>
		/// 月卡剩余时间，第一次登陆或者刷新月卡时重置，消耗道具、第二天首次登陆时也会消耗天数
		/// </summary>
		/// <param name="msg">I message.</param>
		private void OnNetMessage(Msg.GS2U_MonthCardEndTips msg)
		{
			RechargeMonthCard.TipsEndTime(msg.m_remainDays);
		}
		
		private void OnNetMessage(Msg.GS2U_TalentInitAck msg)
		{
			// Keeps the whole acknowledgement object in persistent data rather than copying its
			// fields out.
			LPersistentData.m_talentValue = msg;
		}
		
		/// <summary>
        /// 处理arena准备阶段倒计时
        /// </summary>
        /// <param name="msg"></param>
		private void OnNetMessage(Msg.GS2U_PrepareSec msg)
        {
            if (msg != null)
            {
                // Null messages are ignored; only m_second is forwarded, to a static method on the
                // panel class.
                ArenaChallengingPanel.SetArenaChallengingPanelCountDown(msg.m_second);
            }
        }

        /// <summary>
        /// 处理开始对战
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(Msg.GS2U_BattleStartSec msg)
        {
            if (msg != null)
            {
                ArenaChallengingPanel.ForceToStartBattle(msg.m_second);
            }
        }

        private void OnNetMessage(GS2U_PlayerInitEnd msg)
        {
			// Set before the local player lookup, so the flag is raised even when no local player
			// exists yet.
			ForceChangePanel.m_init = true;
			
            LocalPlayer p = GetLocalPlayer();
            // Reporting to the platform plugin and the login module needs the role's properties,
            // so it runs only when the local player and its props exist. Diamond is read as int,
            // and player force is read as ulong and cast down to int.
            if (p != null && p.props != null)
            {
                GameSettingData.SubmitExtendData(p);
				PlatformHelper.MacInfoPlugin.OnEnterGame(
				Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid, 
				Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name, 
				p.GetProp_RoleID(), p.GetProp_Name(), p.GetProp_Career().ToString(), p.GetProp_Level(),
				p.props.GetBaseProp<int>(RolebaseAttribute.Diamond),
				(int)p.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PlayerForce));
				LoginModuleEx.OnEnterGameWithRole(p.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID), 
				p.GetProp_Level(), (int)p.GetProp_Race(),(int)p.GetProp_Sex(), (int)p.GetProp_Career(),p.GetProp_BaseHead());
            }
			
			// The pay-push query is skipped while gameLogicEnum is CrossToLogin, the state set by
			// step 2 of GS2U_CrossStep.
			if(Client.gameLogicEnum != Client.GameLogicEnum.CrossToLogin)
				PreferentialPushPanel.QueryPushPayData();
        }
		
		/// <summary>
        /// 更新热更列表
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_GetRewardUpdateResource msg)
        {
            ResUpdateReward.OnRecvInfo(msg);
        }

        /// <summary>
        /// 处理公会列表
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_GuildList msg)
        {
        }

        /// <summary>
        /// 处理充值活动
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_RequestChargeOrUseListAck msg)
        {
            // Three different recharge activity messages go to RechargeActivityPanel.OnRecv, with
            // the overload chosen by message type.
            RechargeActivityPanel.OnRecv(msg);
        }

        /// <summary>
        /// 处理活动奖励
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_GetChargeOrUseGiftAck msg)
        {
            RechargeActivityPanel.OnRecv(msg);
        }

        /// <summary>
        /// 处理活动图标
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_IconLight msg)
        {
            RechargeActivityPanel.OnRecv(msg);
        }
		
		public void OnNetMessage(Msg.GS2U_TrunBattleInitList msg)
        {
            // A pet battle is set up only for a non-empty init list and an existing controller.
            // The controller is uninitialised and then initialised in Petbattle mode, so each init
            // list starts on a freshly set up controller.
            if (msg.m_il != null && msg.m_il.Count > 0 && m_turnbasedmultiplayerController != null)
            {
                if (m_turnbasedmultiplayerController != null)
                {
                    m_turnbasedmultiplayerController.Uninitialize();
                }
                m_turnbasedmultiplayerController.Initialize(this, TurnBasedMultiplayerController.SceneType.Petbattle);

                // Holds one entry per actor actually created, pairing its character code with the
                // raw init data.
                List<RoundBattleSequence> rbsList = new List<RoundBattleSequence>();
                for (int i = 0; i < msg.m_il.Count; i++)
                {
                    TurnBattleInit init = msg.m_il[i];
                    Character character = null;
                    // m_type selects the actor: 1 creates a PetActor and 2 a MonsterActor. Type 0
                    // and any other value create nothing, so that entry is left out of the
                    // sequence list.
                    if (init.m_type == 0)
                    {

                    }
                    else if (init.m_type == 1)
                    {
                        // The camp is narrowed to ushort and the id to uint, and the id's text
                        // form is passed as the actor's name.
                        character = m_turnbasedmultiplayerController.CreateActor<TurnBasedActor.PetActor>((ushort)init.m_camp, init.m_pos,
                            (uint)init.m_id, init.m_id.ToString());
                    }
                    else if (init.m_type == 2)
                    {
                        character = m_turnbasedmultiplayerController.CreateActor<TurnBasedActor.MonsterActor>((ushort)init.m_camp, init.m_pos,
                            (uint)init.m_id, init.m_id.ToString());
                    }

                    if (character != null)
                    {
                        RolePropertyComponent pc = character.props;
                        if (pc != null)
                        {
                            // HP is written twice, as a float battle property and as an int base
                            // property, before EmitHpMesg is called with int.MaxValue.
                            pc.SetBattleProp(AllBattleProp.PriProp_HP, (float)init.m_hp);
                            pc.SetBaseProp(RolebaseAttribute.Hp, (int)init.m_hp);
                            pc.EmitHpMesg(int.MaxValue);
                        }

                        RoundBattleSequence rbs = new RoundBattleSequence();
                        rbs.code = character.code;
                        rbs.initData = init;
                        rbsList.Add(rbs);
                    }
                }
                // Emitted once, after every actor exists, with entries in init-list order.
                Game.Sig.PetRoundBattle.emit_PetBattleSequence(rbsList);
            }
        }

        public void OnNetMessage(GS2U_TrunBattleResultList msg)
        {
			// Results are accepted only while the controller is initialised; results that arrive
			// before the init list has set it up are dropped.
			if (m_turnbasedmultiplayerController != null && m_turnbasedmultiplayerController.initialized)
            {
                m_turnbasedmultiplayerController.AddBattleMsg(msg.m_rl);
            }
        }

        public void OnNetMessage(GS2U_ResponseBattleAck msg)
        {
            if (m_turnbasedmultiplayerController.initialized)
            {
                // The ack's fields are not read; it only marks the current turn as over.
                m_turnbasedmultiplayerController.thisTurnOver = true;
            }
        }

        public void OnNetMessage(GS2U_Ladder1v1BattleEnd msg)
        {
            if (msg != null)
            {
                // If the arena panel is open, it shows the battle-end sub panel with this message.
                // Otherwise the panel's delegates are reset and a leave-copy-map request is sent
                // straight away.
                ArenaChallengingPanel p = UIManager.Instance.FindUISceneByType<ArenaChallengingPanel>(false);
                if (p != null)
                {
                    p.SetSubPanelBattleEndPanelShow(true, msg);
                }
                else
                {
                    ArenaChallengingPanel.InitDelegate();
                    U2GS_LeaveCopyMap m = new U2GS_LeaveCopyMap();
                    Networker.Instance.SendMessage(m);
                }
            }
        }

        private void OnNetMessage(GS2U_TipsString msg)
        {
            if (msg != null)
            {
                // m_type picks how the tip is shown: 0 and 4 open a message panel with different
                // MsgType values, 1 posts to the system chat, 2 runs a marquee and 3 goes to the
                // LABA channel. Any other value shows nothing.
                switch (msg.m_type)
                {
                    case 0://弹出提示语
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, msg.m_tips);
                    break;
                //系统频道+弹窗提示语
                case 1:
                        Singleton<ChatManager>.Instance.SystemMsg(msg.m_tips);
                    break;
                //系统频道+漂浮冒字
                case 2:
                        Singleton<SinglePanelMgr>.Instance.MarqueeShow(msg.m_tips, 1, false, 100f);
                    break;
                //大喇叭
                case 3:
                        Singleton<ChatManager>.Instance.Message(ChatChannel.LABA, msg.m_tips);
                    break;
                //弹出提示语
                case 4:
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msg.m_tips);
                    break;
                }
            }
        }
		
		private void OnNetMessage(GS2U_PlayerDead msg)
		{
            LocalPlayer mainplayer = (LocalPlayer)GetLocalPlayer();
            // Only the local player's own death is handled; notices for other codes are ignored.
            // Revive data is built from the message, and the goddess shape is removed.
            if (mainplayer != null && mainplayer.code == msg.m_code)
            {
                Singleton<GameSettingData>.Instance.playerReviveData = new GameSettingData.PlayerDeadAndReviveData(msg);
                mainplayer.UninstallGoddessShape();
            }
		}
		
		private void OnNetMessage(GS2U_PushInfo msg)
		{
		}
		
		private void OnNetMessage(GS2U_CrossStep msg)
		{
			// Cleared before the null check, so a null message still resets it.
			Singleton<NewTeamManager>.Instance.needOpenTeamPanel = false;
			
			if(msg == null)
				return;
			// Step 1 marks the move from local to cross server. Step 2 marks the return to login
			// and uninitialises the active scene's entities. Other indices change nothing.
			switch(msg.m_index)
			{
			case 1:
				Common.Client.gameLogicEnum = Client.GameLogicEnum.LocalToCross;
				break;
			case 2:
				Common.Client.gameLogicEnum = Client.GameLogicEnum.CrossToLogin;
				if(WorldState.activeScene != null && WorldState.activeScene.entities != null)
					WorldState.activeScene.entities.Uninitialize();
				break;
			default:
				break;
			}
		}
		
		private void OnNetMessage(GS2U_BuyLimitedResult msg)
		{
		}
		
		private void OnNetMessage(GS2U_RequestForeverLimitIDAck msg)
		{
			PreferentialPushPanel.OnRecvPushPayData(msg);
		}
		
		private void OnNetMessage(GS2U_DoublePetMountInvite msg)
		{
			CombatUtil.ReceiveMount(msg);
		}
		
		private void OnNetMessage(GS2U_GridPlayerRotw msg)
        {
			// Each listed character gets the same yaw. The root's euler angles are replaced with
			// (0, m_rotw, 0), which also drops any pitch or roll; codes not found in the scene are
			// skipped.
			if(msg != null && msg.m_codes != null && msg.m_codes.Count > 0)
			{
				for(int i = 0; i < msg.m_codes.Count; i++)
				{
					Character tc = Find<Character>(msg.m_codes[i]);
					if(tc != null)
					{
						tc.skin.root.eulerAngles = new Vector3(0, msg.m_rotw, 0);
					}
				}
			}
        }
		
		private void OnNetMessage(Msg.U2GS2U_CopyMapScheduleShow2 msg)
		{
			// Only forces the NPC dialogue panel closed; the schedule data is not read.
			NpcDialoguePanel.ForceClose();
		}
		
		private void OnNetMessage(GS2U_CopyMapProcessCurrentScheduleStatus msg)
		{
		}
		
		private void OnNetMessage(GS2U_monsterChange msg)
        {
        }
		
		private void OnNetMessage(GS2U_SendGiftNotice msg)
		{
		}
		
		private void OnNetMessage(GS2U_XmlNoticeResponse msg)
		{
			// Notice responses reach the notice panel only while it is open; otherwise they are
			// dropped.
			NoticePanel np = UIManager.Instance.FindUISceneByType<NoticePanel>(false);
			if(np != null)
			{
				np.OnXmlNoticeResponse(msg);
			}
		}
		
		private void OnNetMessage(GS2U_ShowGainGoodsOrCoinsInfo msg)
		{
			if(msg == null)
				return;
			// Builds one display list with coins first and goods after, each in message order. A
			// coin's item id comes from its wealth type through ItemSet.GetWealthyItemId.
			List<Goods.ShowItemInfo> infolist = new List<Goods.ShowItemInfo>();
			Goods.ShowItemInfo info = null;
			if(msg.m_listcoins != null)
			{
				for(int i = 0; i < msg.m_listcoins.Count; i++)
				{
					info = new Goods.ShowItemInfo();
					info.id = (uint)ItemSet.GetWealthyItemId((WealthType)msg.m_listcoins[i].m_coinType);
					info.num = msg.m_listcoins[i].m_value;
					infolist.Add(info);
				}
			}
			if(msg.m_listGoods != null)
			{
				for(int i = 0; i < msg.m_listGoods.Count; i++)
				{
					info = new Goods.ShowItemInfo();
					info.id = (uint)msg.m_listGoods[i].m_itemID;
					info.num = msg.m_listGoods[i].m_itemNum;
					infolist.Add(info);
				}
			}
			// The item list panel opens only when the special show panel's close callback runs.
			// The lambda captures infolist and reads it at that later time.
			SpicalShowPanel.ItemShowOrdinary(new SpicalShowPanel.CloseEvent(() =>{ItemShowPanel.OpenWithList(infolist, false, 0, true); }));
		}
		
		private void OnNetMessage(GS2U_GiveGiftEfects msg)
		{
			MainPanel mp = UIManager.Instance.FindUISceneByType<MainPanel>(false);
			if(mp != null)
			{
				mp.ShowGiftVFX(msg);
			}
		}
		
		private bool SkipLocalPlayerMsg(ulong code, BaseMessage msg)
		{
			// Returns true for the local player's code while markToHackLocalPlayerMove is set,
			// which lets move handlers drop server moves for the local player. The msg argument is
			// not used.
			if(markToHackLocalPlayerMove && code == GetLocalPlayerCode())
			{
				return true;
			}
			return false;
		}

        void CacheMessage_PreFrame<T>(ulong code, BaseMessage msg) where T : Character
        {
            // Finds the character by code and type T and queues the message with its current
            // lifeIndex. An unknown code drops the message without recycling it.
            T user = Find<T>(code);
            if (user != null)
            {
                user.netMsgCache.PreFrameCache(msg, user.lifeIndex);
            }
        }

        void CacheMessage_PreFrame(Character user, BaseMessage msg)
        {
            // Overload for callers that already hold the character; a null user drops the message.
            if (user != null)
            {
				user.netMsgCache.PreFrameCache(msg, user.lifeIndex);
            }
        }
		
		private void OnNetMessage(GS2U_KillPlayerResponse msg)
		{
			// Counter-attack bookkeeping lives on the local player's props: a kill response adds a
			// code here, and GS2U_ClearFightObject removes a list of codes.
			LocalPlayer player = entities.localPlayer as LocalPlayer;
			if(player != null)
			{
				player.props.HandleAddCounterAttack(msg.m_code);
			}
		}

        private void OnNetMessage(GS2U_ClearFightObject msg)
        {
			if (entities != null && msg.m_objs != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if(player != null)
                    player.props.RemoveCounterAttackList(msg.m_objs);
			}
        }

        /// <summary>
        /// 处理 攻击结果 消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_AttackResult msg)
        {
            // ProcessAttackResult does nothing for a null user, but the pet battle check and
            // recycling below still run.
            Character user = Find<Character>(msg.m_userCode);
            ProcessAttackResult(user, msg);

            //宠物
            //单人战斗机制，攻击目标
            Singleton<MountAndPet.MAndPManager>.Instance.PetBattleCheck(msg.m_targetCode, false);

            Network.Messages.MessageFactory.RecycleMessage(msg);
        }

        /// <summary>
        /// 攻击血量扣除处理
        /// </summary>
        /// <param name="user">发起攻击者</param>
        /// <param name="msg">攻击数据</param>
        private void ProcessAttackResult(Character user, GS2U_AttackResult msg)
        {
            if (user != null)
            {
                // The target is looked up through the user's scene and may be missing. In that
                // case the target life index stays -1 and no target HP values change.
                Character targetTmp = user.scene.Find<Character>(msg.m_targetCode);

                GS2U_AttackResultHandled allMsg = new GS2U_AttackResultHandled(user.lifeIndex, -1, msg);

                int tmp;
                if (targetTmp != null)
                {
                    allMsg.m_targetLifeIndex = targetTmp.lifeIndex;
                    // The percent difference is new minus stored. For example, a stored 80 and a
                    // message value of 65 give m_bhp_disPer -15, and 65 is stored for the next
                    // attack.
                    tmp = targetTmp.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);
                    targetTmp.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)msg.m_bhp_per);
                    allMsg.m_bhp_disPer = msg.m_bhp_per - tmp;
                    // For a self-targeted attack the attacker is the target, so the attacker's
                    // difference reuses the value read before it was overwritten.
                    if (msg.m_targetCode == msg.m_userCode)
                    {
                        allMsg.m_ahp_disPer = msg.m_ahp_per - tmp;
                    }
                }
                if (msg.m_targetCode != msg.m_userCode)
                {
					// For any other target, the attacker's own percent is diffed and stored the
					// same way.
					tmp = user.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);
                    user.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)msg.m_ahp_per);
                    allMsg.m_ahp_disPer = msg.m_ahp_per - tmp;
                }
                AttackResultList arl;
                List<AttackResultList> l = msg.m_arList;
                int addHp = 0, subHp = 0;
                if (l != null)
                {
                    // Type 2 entries are HP lost and type 1 entries HP gained. If several entries
                    // share a type, only the last counts, because each assignment replaces the
                    // previous one.
                    for (int i = 0; i < l.Count; i++)
                    {
                        arl = l[i];
                        if (arl != null)
                        {
                            if (arl.m_type == 2)
                            {
                                subHp = (int)arl.m_value;
                            }
                            else if (arl.m_type == 1)
                            {
                                addHp = (int)arl.m_value;
                            }
                        }
                    }
                    if (user.props != null)
                    {
                        int modifiedHp;
                        int modifiedAddOrSubHp;
                        // The net change addHp - subHp goes to ReCorrectHpChange. Its out values
                        // become the attack's HP change and the attacker's new Hp.
                        user.props.ReCorrectHpChange(addHp - subHp, out modifiedAddOrSubHp, out modifiedHp);
                        allMsg.m_attackHpChange = modifiedAddOrSubHp;
                        user.props.SetBaseProp(RolebaseAttribute.Hp, modifiedHp);
                    }
                }

                SkillProtoClient skill = Singleton<SkillManager>.Instance.GetSkillProto(msg.m_skillId);
                if (skill != null)
                {
                    // Self-heal damage types and missing targets leave target HP unchanged.
                    // Otherwise each damage entry is added to the target's stored Hp, so damage
                    // entries are negative numbers.
                    if (skill.m_damageType != DamageType.AddSelfHp && skill.m_damageType != DamageType.AddSelfHpRate && 
                        targetTmp != null)
                    {
                        int hp = targetTmp.props.GetBaseProp<int>(RolebaseAttribute.Hp);
                        if (msg.m_damageHp != null)
                        {
                            for (int i = 0; i < msg.m_damageHp.Count; i++)
                            {
                                hp += msg.m_damageHp[i];
                            }
                        }
                        if (hp >= 0)
                        {
                            // If the target stays at or above zero, the displayed hits are the
                            // server's values as given.
                            allMsg.m_realDamageHp = msg.m_damageHp;
                        }
                        else if (msg.m_damageHp != null && msg.m_damageHp.Count > 0)
                        {
                            // If the sum would drop below zero, the hits are rescaled so they
                            // total exactly the remaining Hp. For example, Hp 100 with three hits
                            // gives -33, -33, then 33*2-100 = -34, which sums to -100.
                            int targetPreHp = targetTmp.props.GetBaseProp<int>(RolebaseAttribute.Hp);
                            int hpAverage = targetPreHp / msg.m_damageHp.Count;
                            for (int i = 0; i < msg.m_damageHp.Count - 1; i++)
                            {
                                allMsg.m_realDamageHp.Add(-hpAverage);
                            }
                            allMsg.m_realDamageHp.Add(hpAverage * (msg.m_damageHp.Count - 1) - targetPreHp);
                        }
                        // Stores the raw sum, which can be below zero; only the displayed hits
                        // were rescaled.
                        targetTmp.props.SetBaseProp(RolebaseAttribute.Hp, hp);
                    }
                }
                // Queued on the attacker, not the target, with the attacker's lifeIndex.
                CacheMessage_PreFrame(user, allMsg);
            }
        }

        private void OnNetMessage(GS2U_TriggerSkill msg)
        {
            if (msg != null)
            {
                Character user = Find<Character>(msg.m_userCode);
                if (user != null)
                {
                    // Passes the skill back through CombatUtil for the found user; unknown users
                    // are ignored.
                    CombatUtil.SendTriggerSkill(user, msg.m_skillId, msg.m_targetCode);
                }
            }
        }

        private void OnNetMessage(GS2U_AttackOffsetEffect msg)
        {
            CacheMessage_PreFrame<Character>(msg.m_code, msg);
        }

        private void OnNetMessage(GS2U_CarrierUseSkillToObject msg)
        {
            Carrier carrier = Find<Carrier>(msg.m_userCode);

            if (carrier != null)
            {
                // Dead carriers skip the skill, but the message is recycled either way.
                if(carrier.IsDead() == false) carrier.UseSkillToObject(msg);
            }
            Network.Messages.MessageFactory.RecycleMessage(msg);
        }

        /// <summary>
        /// 使用技能发送到服务器，此时已得到释放技能；
        /// 收到城镇AOI中其他玩家 释放技能消息
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(GS2U_UseSkillToObject msg)
        {
            // There are three outcomes. A remote user's trigger or pet skill is played at once and
            // recycled. Any other known skill updates the user's skill status and is queued. An
            // unknown user causes a query to the server.
            Character user = Find<Character>(msg.m_userCode);
            if (user != null)
            {
                int skillID = msg.m_skillId;
                if (user != null)
                {
                    SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(msg.m_skillId);
                    if (skillProto != null)
                    {
                        if (user.IsLocal() == false)
                        {
                            if (Singleton<SkillManager>.Instance.IsTriggerSkill(skillProto) || skillProto.m_skillType == SkillType.PetSkill)
                            {
                                //触发技能不回服务器获取确认，而是本地直接播放，结果来源于服务器属性同步
                                CombatUtil.HandleTriggerAndCallSkillNotLocal(msg, user);
                                Network.Messages.MessageFactory.RecycleMessage(msg);
                                return;
                            }
                        }

                        user.UpdateSkillStatus((uint)skillID);
                        CacheMessage_PreFrame<Character>(msg.m_userCode, msg);
                        return;
                    }
                }
            }
            else
            {
                // The unknown user's code becomes the target of a U2GS_QueryTargetObject request,
                // and the skill message is recycled without being played.
                U2GS_QueryTargetObject QuerySkillTarget = new U2GS_QueryTargetObject();
                QuerySkillTarget.m_targetCode = msg.m_userCode;
                Networker.Instance.SendMessage(QuerySkillTarget);
                Network.Messages.MessageFactory.RecycleMessage(msg);
            }
        }

        private void OnNetMessage(GS2U_UseSkillToPos msg)
        {
            CacheMessage_PreFrame<Character>(msg.m_userCode, msg);
        }

        private void OnNetMessage(GS2U_MoveInfo msg)
        {
            // While the local-move hack is on, local-player moves are recycled and dropped; all
            // other moves are queued.
            if (SkipLocalPlayerMsg(msg.m_code, msg))
            {
                Network.Messages.MessageFactory.RecycleMessage(msg);
                return;
            }
            CacheMessage_PreFrame<Character>(msg.m_code, msg);
        }

        private void OnNetMessage(GS2U_StopMove msg)
        {
            // Checked first: during a transfer jump every stop-move message is ignored, whoever it
            // belongs to.
            if (MapElement.TransferTrigger.isInJump)
            {
                return;
            }
            if (SkipLocalPlayerMsg(msg.m_code, msg))
            {
                return;
            }
            Character user = Find<Character>(msg.m_code);
            if (user != null)
            {
                // The server stand position is recorded at once, separately from the queued
                // message, so it is already current before the queued stop plays.
                user.UpdateLatestServerStandPosition(new Vector2(msg.m_posX, msg.m_posY));
                CacheMessage_PreFrame(user, msg);
            }
        }

        private void OnNetMessage(GS2U_BreakSkill msg)
        {
            CacheMessage_PreFrame<Character>(msg.m_userCode, msg);
        }
		
		private void OnNetMessage(GS2U_NpcMomentMove msg)
		{
            Npc npc = Find<Npc>(msg.m_npcCode);
            if (npc != null)
            {
                // Puts the NPC onto the ground at the target x/y in one step, with no queued move.
                npc.RayCastToGroundXOZ(new Vector2(msg.m_tX, msg.m_tY));
            }
		}

        /// <summary>
        /// The setter clamps to 0..100, so 150 becomes 100 and -5 becomes 0. GetNRPRoleInitLOD
        /// compares against the backing field.
        /// </summary>
        public static int maxNoneRemotePlayerNum
        {
            get { return _maxNoneRemotePlayerNum; }
            set { _maxNoneRemotePlayerNum = Mathf.Clamp(value, 0, 100); }
        }
		
		/// <summary>
		/// With an active scene, the level goes through SetSceneVFXLOD and its result is returned.
		/// With none, only the static value is stored and false is returned.
		/// </summary>
		public static bool SetCurrentSceneVFXLOD(int lod)
		{
			Scene curScene = WorldState.activeScene;
			if (curScene != null)
			{
				return curScene.SetSceneVFXLOD(lod);
			}
			else
			{
				sceneVFXLOD = lod;
			}
			return false;
		}

        /// <summary>
        /// Clamped to 1..3, so a request for 5 stores 3 and a request for 0 stores 1.
        /// </summary>
        static int sceneVFXLOD 
        {
            get { return _sceneVFXLOD; }
            set { _sceneVFXLOD = Mathf.Clamp(value, 1, 3); }
        }
		
		public void LoadMusicAndAmbient(bool force = true)
		{
            // When music is switched off in settings, nothing plays, not even the ambient track.
            if (Singleton<GameSettingData>.Instance.GetMusicSwitchData() == false)
            {
                return;
        }

			Database.Cfgmapsetting cfg = Database.Cfgmapsetting.Get(mapId);
			if (cfg != null)
			{
				SoundSystem ss = SoundSystem.Instance;
				// With force, the configured names are played even when they are empty; without
				// it, empty names are skipped.
				if (force || string.IsNullOrEmpty(cfg.music) == false)
					ss.PlayBGMusic(cfg.music);
				if (force || string.IsNullOrEmpty(cfg.ambient) == false)
					ss.PlayAmbient(cfg.ambient);
			}
		}
		
		public static CameraControl GetCameraControl()
		{
			return CameraControl.Instance;
		}

		private bool LoadCutscene()
		{
			// Creates the cutscene root once, under m_root; later calls keep the existing one.
			if (m_curSceneRoot == null)
			{
				GameObject go = new GameObject(CutsceneRootName);
				m_curSceneRoot = go.transform;
				m_curSceneRoot.parent = m_root;
			}
			return false;
		}

		private bool LoadTurnBasedMultiplayer()
		{
			// Creates the turn-based root once and attaches the TurnBasedMultiplayerController
			// that the pet battle handlers use.
			if (m_turnbasedmultiSceneRoot == null)
			{
				GameObject go = new GameObject(TurnbasedMultisRootName);
				m_turnbasedmultiSceneRoot = go.transform;
				m_turnbasedmultiplayerController = Common.UnityUtils.RequireComponent<TurnBasedMultiplayerController>(go);
				m_turnbasedmultiSceneRoot.parent = m_root;
			}
			return false;
		}

		public bool SetSceneVFXLOD(int lod)
		{
			// The VFX root is updated only when the clamped value changes. At level 3, a request
			// for 5 clamps back to 3, so nothing is applied and false is returned.
			int oldLod = sceneVFXLOD;
			sceneVFXLOD = lod;
			if (oldLod != sceneVFXLOD && m_sceneVFXRoot != null)
			{
				m_sceneVFXRoot.SetLOD(lod);
				return true;
			}
			return false;
		}

		public bool SetSceneVFXDensity(float density)
		{
			// The density goes into ModelInfoCache even without a VFX root; true means the scene's
			// VFX root was updated as well.
			ModelInfoCache.particleDensity = density;
			if (m_sceneVFXRoot != null)
			{
				m_sceneVFXRoot.particleDensity = density;
				return true;
			}
			return false;
		}

		public float GetSceneVFXDensity()
		{
			if (m_sceneVFXRoot != null)
			{
				return m_sceneVFXRoot.particleDensity;
			}
			// 0 here means there is no VFX root, not a real density of zero.
			return 0f;
		}

		public void EnableCamera(bool enable)
		{
			if (camera != null)
			{
				// Enabled, the camera renders every layer except UI and UIRole; disabled, the mask
				// is 0 and it renders nothing.
				if (enable)
					camera.cullingMask = ~(LayerUtils.LayerToMask(LayerUtils.UI) | LayerUtils.LayerToMask(LayerUtils.UIRole));
				else
					camera.cullingMask = 0;
			}
		}

		public void ShowLocalPlayer(bool show)
		{
			// Toggles the whole local player root object, together with its children.
			LocalPlayerRoot.root.gameObject.SetActive(show);
		}
		
		public void ShowEntities(bool show)
		{
			entities.root.gameObject.SetActive(show);
		}
		
		public void CreatePuppet()
		{
			uint code;
			// Random codes are drawn until one is found that no entity uses.
			do
			{
				code = (uint)UnityEngine.Random.Range(1, System.Int32.MaxValue);
			} while(entities.Contains(code));
			
			Vector3 pos;
			do
			{
				// The offset is a random vector scaled by 1, 2 or 3, since int Random.Range
				// excludes its upper bound. Sampling repeats until the navigator reports the spot
				// as not blocked.
				pos = entities.localPlayer.position + MathLib.RandomVector3() * UnityEngine.Random.Range(1, 4);
			} while(navigator.IsBlocked(ref pos));
			
			var pinfo = new RoleLoader.PlayerInitInfo();
            pinfo.m_code = code;
            pinfo.m_roleID = 0;
            pinfo.m_name = string.Format("[Puppet_{0}]", code);
            pinfo.m_x = pos.x;
            pinfo.m_z = pos.z;
			// The same exclusive upper bound gives a career of 1, 2 or 3.
			pinfo.m_career = (uint)UnityEngine.Random.Range(1, 4);
			pinfo.m_speed = 5;
			
			LoadRemotePlayer(pinfo);
		}
		
		public void PlayObjectAnimation(string objectPath, string name)
		{
			Trigger_PlayAnimation(objectPath, name);
		}
		
		protected bool Trigger_PlayAnimation(string objectPath, string name)
		{
			// A legacy Animation on the object or its children takes priority, and an Animator is
			// used only when there is none. Animator.Play returns nothing, so that branch reports
			// true.
			GameObject obj = GameObject.Find(objectPath);
			if(obj == null)
				return false;
			Animation anim = obj.GetComponentInChildren<Animation>();
			if(anim == null)
			{
				Animator aor = obj.GetComponentInChildren<Animator>();
				if(aor != null)
				{
					aor.Play(name);
					return true;
				}
				return false;
			}
			// For the legacy path, a missing clip returns false before Play is tried.
			AnimationClip clip = anim.GetClip(name);
			if(clip == null)
				return false;
			return anim.Play(name);
		}

        #region Excute Script
        /// <summary>
        /// 异步执行剧情脚本整个文件
        /// 注意：异步执行在下一帧之后执行
        /// </summary>
        /// <param name="fileName"></param>
        public void PostRunScript(string fileName)
        {
            // The file name is written into a posted LaunchScript message, so the script runs when
            // that message is handled, not during this call.
            UniScene.Message msg = msger.PostMessage(UniScene.MessageId.LaunchScript, 0);
            if (msg != null && msg != null)
            {
				msg.Write(fileName);
            }
        }

        /// <summary>
        /// Excute scripts per scene.
        /// 场景切換之后自动执行，底层调用
        /// </summary>
        protected void TryRunPerSceneScript()
        {
            PostRunPerSceneScript();
        }

        /// <summary>
        /// 加载每张地图打开时，需要执行的脚本
        /// 注意：异步执行在下一帧之后执行
        /// </summary>
        protected void PostRunPerSceneScript()
        {
            // Builds two paths in the shared builder: mapName/SceneScriptFileName, then
            // Scene/SceneScriptFileName. With no config for mapId, the first path is '/' followed
            // by the file name.
            StringBuilder sb = Common.StringUtils.newStringBuilder;
			Database.Cfgmapsetting mapCfg = Database.Cfgmapsetting.Get(((BaseScene)this).mapId);
            sb.Append(mapCfg == null ? "" : mapCfg.name);
            sb.Append('/');
            sb.Append(SceneScriptFileName);
			//执行场景数据文件主入口，一般为特效绑定等资源加载
			//注意：在对_G中对应变量使用前提前加载数据，否则会导致加载顺序错误
            RunScript(sb.ToString());

            // Length = 0 empties the builder so the second path can be built in it.
            sb.Length = 0;
            sb.Append("Scene/");
            sb.Append(SceneScriptFileName);
			//执行场景初次加载逻辑文件主入口
			//如：寻径障碍绑定，传送，摄像机移动限制等逻辑设定
            RunScript(sb.ToString());
        }

        protected bool RunPerSceneScript()
        {
            StringBuilder sb = Common.StringUtils.newStringBuilder;
			Database.Cfgmapsetting mapCfg = Database.Cfgmapsetting.Get(((BaseScene)this).mapId);
            sb.Append(mapCfg == null ? "" : mapCfg.name);
            sb.Append('/');
            sb.Append(SceneScriptFileName);
            int code1 = RunScript(sb.ToString());
            sb.Length = 0;
            sb.Append("Scene/");
            sb.Append(SceneScriptFileName);
			int code2 = RunScript(sb.ToString());
            // True if either script returned a non-zero value; failed runs and empty paths count
            // as 0.
            return (code1 != 0) || (code2 != 0);
        }

        public int RunScript(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return 0;

            int ret = 0;

            bool isFixed = false;
            // FixSourceFileName may rewrite the path, and an empty result skips the run. Only a
            // Completed run returns the script's value from ret; every other result code returns
            // 0, as does a script that returns 0.
            string fixedFilePath = LuaTinker.FixSourceFileName(filePath, ref isFixed);
            if (!string.IsNullOrEmpty(fixedFilePath))
            {
                LuaTasker.ResultCode code = LuaTasker.RunFile(fixedFilePath, ref ret, null, null, m_scriptBank);
                if (code == LuaTasker.ResultCode.Completed)
                {
                    return ret;
                }
            }

            return 0;
        }
        #endregion

        #region Camera shake
        public int DoCameraShake(int id)
        {
            // When a shaker exists, the overload reads this row's fields, so the id needs a row in
            // Cfgcamera_shake.
            Database.Cfgcamera_shake dbTable = Database.Cfgcamera_shake.Get(id);
            return DoCameraShake(dbTable);
        }

        public bool FinishShake(int instId)
        {
            if (m_cameraShaker != null)
			{
                return m_cameraShaker.Finish(instId);
			}
			return false;
        }

        public int DoCameraShake(Database.Cfgcamera_shake shakeParam)
        {
            // With no shaker, or no curve for use_wave, 0 is returned and nothing starts.
            // Otherwise the task starts at time 0, and its power is the configured power times
            // cameraShakeGlobalPowerScale; for example, 2 × 0.5 = 1.
            if (m_cameraShaker != null)
            {
                AnimationCurve c = UGameConfig.Instance.GetCurve(shakeParam.use_wave);
                if (c != null)
                {
                    VFXCameraShaker.ShakeTask task = new VFXCameraShaker.ShakeTask(m_cameraShaker);
                    task.curve = c;
					task.curveTime = UGameConfig.Instance.GetCurveTime(shakeParam.use_wave);
                    task.totalTime = shakeParam.shake_time;
                    task.type = (VFXCameraShaker.Type)shakeParam.shake_type;
                    task.time = 0;
                    task.power = shakeParam.shake_power * cameraShakeGlobalPowerScale;
                    // Returns AddTask's int result; FinishShake passes an int instance id back to
                    // the shaker's Finish.
                    return m_cameraShaker.AddTask(task);
                }
            }
			return 0;
        }
        #endregion

		public bool IsRelateToPlayer(ulong code)
		{
			LocalPlayer user = GetLocalPlayer();
			// A code counts as related if it is the local player, a teammate, on the hate list or
			// the player's pet, checked in that order. With no local player, props, hate list or
			// transform, the answer is false.
			if (user != null && user.props != null && user.props.hatelistProp != null && user.transform != null)
			{
				if (code == user.code)
				{
					return true;
				}
				TeamManager teamManager = Singleton<TeamManager>.Instance;
				if (teamManager.IsTeamMate(code))
				{
					return true;
				}
				List<ulong> hatelist = user.props.hatelistProp;

				if (hatelist.Contains(code))
				{
					return true;
				}
				if (user.IsMyPet(code))
				{
					return true;
				}
			}
			return false;
		}
		
		public UniScene.ModelLODLevel GetNRPRoleInitLOD(ulong code, Vector2 pos)
		{
			// Non-remote roles past the cap start hidden. For example, with a cap of 20 and 20
			// already counted, the next one is hidden. code and pos are not used.
			if (m_curNRPRoleCount >= _maxNoneRemotePlayerNum)
			{
				return ModelLODLevel.Hide;
			}
            return ModelLODLevel.Default;
		}
		
        public UniScene.ModelLODLevel GetRPRoleInitLOD(ulong code, Vector2 pos)
		{
			LocalPlayer user = GetLocalPlayer();
			if (user != null)
			{
				TeamManager teamManager = Singleton<TeamManager>.Instance;
				// Teammates are shown regardless of the remote-player cap, provided a local player
				// exists.
				if (teamManager.IsTeamMate(code))
				{
                    return ModelLODLevel.Default;
				}
			}
			if (m_curRPRoleCount >= _maxRemotePlayerNum)
            {
				return ModelLODLevel.Hide; 
			}
            return ModelLODLevel.Default;
		}
		
		public UniScene.ModelLODLevel GetPetInitLOD(ulong code, ulong ownerCode, Vector2 pos)
		{
			LocalPlayer user = GetLocalPlayer();
			bool isMyPet = false;
			if (user != null)
			{
				TeamManager teamManager = Singleton<TeamManager>.Instance;
				// Pets of the local player or of a teammate bypass the cap. All other pets are
				// checked against the remote-player count and cap.
				isMyPet = user.code == ownerCode;
				if (isMyPet || teamManager.IsTeamMate(ownerCode))
				{
                    return ModelLODLevel.Default;
				}
			}
			if (m_curRPRoleCount >= _maxRemotePlayerNum)
			{
                return ModelLODLevel.Hide;
			}
            return ModelLODLevel.Default;
		}
		
		public void SetEntityLODColddown(ulong code)
		{
			// The list is kept sorted so BinarySearch works. A new code is inserted at ~i, its
			// sorted position, and an existing one is replaced by a freshly built info, so each
			// code appears once.
			_EnsureEntityLODColddownSorted();
			var newInfo = new LODUpdateColddownInfo(code);
			int i = m_roleLODUpdateColddownInfo.BinarySearch(newInfo);
			if (i < 0)
			{
				m_roleLODUpdateColddownInfo.Insert(~i, newInfo);
			}
			else
			{
				m_roleLODUpdateColddownInfo[i] = newInfo;
			}
		}
    }
}
