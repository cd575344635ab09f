/*
 * Connects server messages to scene handlers and disconnects them again. RegisterNetMessageHandler
 * builds a single NetMessageReg that binds each message type to the OnNetMessage overload whose
 * parameter has that type, and then asks PanelLogicManager to register its UI messages.
 * CloseAllNetMessageHandlers undoes both registrations. The handlers shown find the target entity
 * by the code in the message, do nothing when no match is found, and write into that entity's
 * props, equipment or the duel countdown panel state. SetDefferRemoveCache does not remove
 * entities right away: it puts their codes into m_defferRemoveCache, which gets this scene as its
 * m_scene during registration.
 */
using System.Collections.Generic;
using Common;
using Network;
using Network.Messages;
using UniScene;

namespace PelnoTra
{
    public partial class Scene : BaseScene
    {
        #region net message reg
        /// <summary>
        /// Gathers the codes of the given entities into one deferred-removal item. A null list does
        /// nothing and null elements are skipped. An empty list still enqueues an item, but with no
        /// codes in it. Example: [local pet A, null, monster B] calls CancelLocal on A and enqueues
        /// one item holding the codes [A, B].
        /// </summary>
        public void SetDefferRemoveCache(List<Entity> toBeRemoveEntities)
        {
            if (toBeRemoveEntities != null)
            {
                List<ulong> disappearCodes = new List<ulong>();
                for (int i = 0; i < toBeRemoveEntities.Count; i++)
                {
                    Entity entity = toBeRemoveEntities[i];
                    if (entity != null)
                    {
                        // CancelLocal is called only when the entity is both local and a Pet.
                        // Local entities of other types, and pets that are not local, are only
                        // queued by code.
                        if (entity.IsLocal())
                        {
                            Pet petLocal = entity as Pet;
                            if (petLocal != null)
                            {
                                petLocal.CancelLocal();
                            }
                        }
                        // The code is added whether or not the entity is local, so every non-null
                        // entity in the list ends up in the item.
                        disappearCodes.Add(entity.code);
                    }                    
                }
                // A call produces exactly one cache entry, however many entities it was given, so
                // the removals from one call stay grouped together.
                EntityDisapearMsgCache.DisapearMsgCacheItem item = new EntityDisapearMsgCache.DisapearMsgCacheItem(disappearCodes);
                m_defferRemoveCache.EnCache(item);
            }
        }

        /// <summary>
        /// Setting m_msgReg to null after Dispose means a second call does not dispose the registry
        /// again. The UI message disposal still runs on every call.
        /// </summary>
        public void CloseAllNetMessageHandlers()
        {
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }
            Singleton<PanelLogicManager>.Instance.DisposeUINetMsg();
        }

        /// <summary>
        /// Must run before the scene can react to server messages. Without it, none of the
        /// OnNetMessage overloads below is called.
        /// </summary>
        void RegisterNetMessageHandler()
        {
            // Gives the deferred-removal cache a back-reference to this scene whenever handlers
            // are registered, before any bound message can arrive.
            m_defferRemoveCache.m_scene = this;

            // Every Bind<T> is given the method group OnNetMessage, and C# overload resolution
            // picks the overload that takes a T. A message type needs both a Bind entry here and a
            // matching overload, or this does not compile. Messages of a type with no Bind entry
            // are never delivered to the scene. The registry is kept in m_msgReg so that
            // CloseAllNetMessageHandlers can dispose it.
            m_msgReg = new NetMessageReg(
                NetMessageReg.Bind<GS2U_PlayerBaseInfo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_LookInfoPlayer>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MonsterList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PetList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PropSync>(OnNetMessage),
				NetMessageReg.Bind<GS2U_MissionObjectList>(OnNetMessage),
				NetMessageReg.Bind<GS2U_TaskUseItemList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NpcList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NpcTitleChange>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ChangeCamp>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PetSleep>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PetReName>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BattleLearnRequest>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BattleLearnResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_IsTriggerCountDown>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BroadcastVisibleEquipOn>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BroadcastVisibleEquipOff>(OnNetMessage),
                NetMessageReg.Bind<Any_PlayerLogout>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MoveInfo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_PlayerHp>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerSp>(OnNetMessage),
				NetMessageReg.Bind<GS2U_PlayerCour>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BroadcastPlayerHpPC>(OnNetMessage),
                NetMessageReg.Bind<GS2U_StopMove>(OnNetMessage),
                NetMessageReg.Bind<GS2U_KillPlayerResponse>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ClearFightObject>(OnNetMessage),
				NetMessageReg.Bind<GS2U_AttackResult>(OnNetMessage),
				NetMessageReg.Bind<GS2U_TriggerSkill>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AttackOffsetEffect>(OnNetMessage),
				NetMessageReg.Bind<GS2U_UseSkillToObject>(OnNetMessage),
				NetMessageReg.Bind<GS2U_CarrierUseSkillToObject>(OnNetMessage),
				NetMessageReg.Bind<GS2U_UseSkillToPos>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BreakSkill>(OnNetMessage),
                NetMessageReg.Bind<GS2U_AllBattleProp>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerAddExp>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerLevelUp>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerChangedWealth>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MoneyChanges>(OnNetMessage),
				NetMessageReg.Bind<GS2U_PlayerBlood>(OnNetMessage),
				NetMessageReg.Bind<GS2U_SkillInfo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_CallSkill>(OnNetMessage),
				NetMessageReg.Bind<GS2U_ReduceCD>(OnNetMessage),
                NetMessageReg.Bind<GS2U_UpgradeSkill_Result>(OnNetMessage),
				NetMessageReg.Bind<GS2U_OpenSkill>(OnNetMessage),
				NetMessageReg.Bind<GS2U_OpenSlot>(OnNetMessage),
				NetMessageReg.Bind<GS2U_OpenSlotList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PassiveSkillSlotInfoList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_InitiativeSkillSlotInfoList>(OnNetMessage),
				NetMessageReg.Bind<GS2U_TransformSkillSlotInfoList>(OnNetMessage),
				NetMessageReg.Bind<GS2U_ChangeSkillSlotResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BattlePropList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BuffInfo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BuffHurt>(OnNetMessage),
				NetMessageReg.Bind<GS2U_Dead>(OnNetMessage),
				NetMessageReg.Bind<GS2U_ForceDeadNow>(OnNetMessage),
				NetMessageReg.Bind<GS2U_AttackSpeed>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BroadcastPlayerRevive>(OnNetMessage),
				NetMessageReg.Bind<GS2U_PlayerRevive>(OnNetMessage),
				NetMessageReg.Bind<GS2U_ShiftTo>(OnNetMessage),
				NetMessageReg.Bind<Any_ChangeMap>(OnNetMessage),
				NetMessageReg.Bind<GS2U_InvateEnterCopyMap>(OnNetMessage),
				NetMessageReg.Bind<GS2U_AddArenaTeamMemberRequest>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ResetCopyMap>(OnNetMessage),
				NetMessageReg.Bind<GS2U_MonsterSpeed>(OnNetMessage),
				NetMessageReg.Bind<GS2U_HateInfo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_InitEquip>(OnNetMessage),
                NetMessageReg.Bind<GS2U_OnMountPetAck>(OnNetMessage),
				NetMessageReg.Bind<GS2U_PetRawLvlChange>(OnNetMessage),
				NetMessageReg.Bind<GS2U_OffMountPetAck>(OnNetMessage),
				NetMessageReg.Bind<GS2U_ResponseChangePKMode>(OnNetMessage),
				NetMessageReg.Bind<GS2U_TransferNewPos>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BroadcastDisapear>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BroadcastDisapearFast>(OnNetMessage),
                NetMessageReg.Bind<GS2U_CopyMapProcess>(OnNetMessage),
				NetMessageReg.Bind<GS2U_UseItemResult>(OnNetMessage),
				NetMessageReg.Bind<GS2U_LookMountInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MountShapeList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_NewMountShape>(OnNetMessage),
                NetMessageReg.Bind<MountShapeShift>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DashTo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_DeadToTeam>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BroadcastTeamRevive>(OnNetMessage),
				NetMessageReg.Bind<GS2U_TeamInfo>(OnNetMessage),
				NetMessageReg.Bind<GS2U_CopyMapResult>(OnNetMessage),
				NetMessageReg.Bind<GS2U_SpecificEvent_Sync>(OnNetMessage),
				NetMessageReg.Bind<GS2U_RequestAutoDealAck>(OnNetMessage),
				NetMessageReg.Bind<GS2U_CopyMapStatHurtList>(OnNetMessage),
				NetMessageReg.Bind<GS2U_BlockStatusChange>(OnNetMessage),
				NetMessageReg.Bind<GS2U_NpcMomentMove>(OnNetMessage),
				NetMessageReg.Bind<GS2U_RequestTargetCopyMapScore>(OnNetMessage),
				NetMessageReg.Bind<GS2U_SendRank>(OnNetMessage),
				NetMessageReg.Bind<GS2U_SendPropList>(OnNetMessage),
				NetMessageReg.Bind<GS2U_RefreshRank>(OnNetMessage),
				NetMessageReg.Bind<GS2U_PlayerPhys>(OnNetMessage),
				NetMessageReg.Bind<GS2U_RequestRechargeAck>(OnNetMessage),
				NetMessageReg.Bind<GS2U_OwnTitleList>(OnNetMessage),
				NetMessageReg.Bind<GS2U_AddTitle>(OnNetMessage),
				NetMessageReg.Bind<GS2U_DelTitle>(OnNetMessage),
                NetMessageReg.Bind<GS2U_UseItemExpInDanResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_returnFriendPos>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MonthCardEndTips>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TalentInitAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_RequestRechargeHasGiftIDListAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PrepareSec>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerInitEnd>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GetRewardUpdateResource>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GuildList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BattleStartSec>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TrunBattleInitList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TrunBattleResultList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ResponseBattleAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_Ladder1v1BattleEnd>(OnNetMessage),
                NetMessageReg.Bind<GS2U_TipsString>(OnNetMessage),
                NetMessageReg.Bind<GS2U_RequestChargeOrUseListAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GetChargeOrUseGiftAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_IconLight>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PlayerDead>(OnNetMessage),
                NetMessageReg.Bind<GS2U_PushInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_CrossStep>(OnNetMessage),
                NetMessageReg.Bind<GS2U_BuyLimitedResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_RequestForeverLimitIDAck>(OnNetMessage),
                NetMessageReg.Bind<GS2U_action_point_info>(OnNetMessage),
                NetMessageReg.Bind<GS2U_copy_map_destory_time>(OnNetMessage),
                NetMessageReg.Bind<GS2U_DoublePetMountInvite>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GridPlayerRotw>(OnNetMessage),
                NetMessageReg.Bind<GS2U_CopyMapSchedulePlayCharacter>(OnNetMessage),
                NetMessageReg.Bind<U2GS2U_CopyMapScheduleShow2>(OnNetMessage),
                NetMessageReg.Bind<GS2U_CopyMapProcessCurrentScheduleStatus>(OnNetMessage),
                NetMessageReg.Bind<GS2U_monsterChange>(OnNetMessage),
                NetMessageReg.Bind<GS2U_SendGiftNotice>(OnNetMessage),
                NetMessageReg.Bind<GS2U_CopymapFailed>(OnNetMessage),
                NetMessageReg.Bind<GS2U_MapLineList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_CollectObj_Failed>(OnNetMessage),
                NetMessageReg.Bind<GS2U_XmlNoticeResponse>(OnNetMessage),
                NetMessageReg.Bind<GS2U_ShowGainGoodsOrCoinsInfo>(OnNetMessage),
                NetMessageReg.Bind<GS2U_GiveGiftEfects>(OnNetMessage)
                );

            // UI panel messages are registered after the scene bindings.
            // CloseAllNetMessageHandlers releases both through m_msgReg and DisposeUINetMsg.
            Singleton<PanelLogicManager>.Instance.RegisterUINetMsg();
        }
        #endregion

        #region net message handler
        void OnNetMessage(GS2U_InitEquip msg)
        {

        }

        /// <summary>
        /// Checks entities for null before the lookup. The message is ignored if m_code does not
        /// resolve to a Pet.
        /// </summary>
        void OnNetMessage(GS2U_PetSleep msg)
        {
            if (entities != null)
            {
                Pet pet = Find<Pet>(msg.m_code);
                if (pet != null)
                {
                    // The full message goes to the pet, which reads the sleep state from it.
                    pet.OnHandleSleepMessage(msg);
                }
            }
        }

        /// <summary>
        /// Unlike the sleep handler, this does not check entities first. Only the pet's name
        /// changes, and the message is ignored when no Pet has m_code.
        /// </summary>
        void OnNetMessage(GS2U_PetReName msg)
        {
            Pet pet = Find<Pet>(msg.m_code);

            if (pet != null)
            {
                pet.ReName(msg.m_name);
            }
        }

        /// <summary>
        /// Works for any Character, whether local or remote, as long as it has props.
        /// </summary>
        void OnNetMessage(GS2U_ChangeCamp msg)
        {
            Character chara = Find<Character>(msg.m_code);
            if (chara != null && chara.props != null)
            {
                // The camp is stored as an int base property, so anything reading
                // RolebaseAttribute.Camp gets the value cast from msg.m_camp.
                chara.props.SetBaseProp(RolebaseAttribute.Camp, (int)msg.m_camp);
            }
        }

        void OnNetMessage(GS2U_BattleLearnRequest msg)
        {
            // All handling of an incoming duel request happens in CombatUtil. The scene only
            // forwards the message.
            CombatUtil.ReceiveDuelRequest(msg);
        }

        /// <summary>
        /// Updates two things on the local player's side of a duel: the opponent code in its props,
        /// and the result shown by CountDownPanelLogic. Nothing changes unless the local player is
        /// m_code or m_targetCode.
        /// </summary>
        void OnNetMessage(GS2U_BattleLearnResult msg)
        {
            if (msg != null && entities != null)
            {
                LocalPlayer localPlayer = entities.localPlayer as LocalPlayer;
                if (localPlayer != null && localPlayer.props != null)
                {
                    // Stores whichever code belongs to the other side. Example: local code 7,
                    // m_code 7, m_targetCode 9 stores 9. If the codes were swapped it would still
                    // store 9.
                    if (localPlayer.code == msg.m_code)
                    {
                        localPlayer.props.SetDuelCode(msg.m_targetCode);
                    }
                    else if (localPlayer.code == msg.m_targetCode)
                    {
                        localPlayer.props.SetDuelCode(msg.m_code);
                    }
					// In these branches RemoteWin counts as a win for the m_code party and a loss
					// for the m_targetCode party. Example: local is m_code 7, opponent 9, result
					// RemoteWin gives localWin. Any m_result value not handled here leaves
					// DuelResultShow unchanged.
					if(msg.m_result == (int)eDuelResult.eDuelResult_RemoteWin)
					{
						if(msg.m_targetCode == localPlayer.code)
						{
							//Defeat
							Singleton<CountDownPanelLogic>.Instance.DuelResultShow = (int)eDuelResultShow.eDuelResult_localLost;
						}
						else if(msg.m_code == localPlayer.code)
						{
							//Winning
							Singleton<CountDownPanelLogic>.Instance.DuelResultShow = (int)eDuelResultShow.eDuelResult_localWin;
						}
					}
					else if(msg.m_result == (int)eDuelResult.eDuelResult_LocalWin)
					{
						// LocalWin is the mirror case: a win for the m_targetCode party and a loss
						// for the m_code party.
						if(msg.m_targetCode == localPlayer.code)
						{
							//Winning
							Singleton<CountDownPanelLogic>.Instance.DuelResultShow = (int)eDuelResultShow.eDuelResult_localWin;
						}
						else if(msg.m_code == localPlayer.code)
						{
							//Defeat
							Singleton<CountDownPanelLogic>.Instance.DuelResultShow = (int)eDuelResultShow.eDuelResult_localLost;
						}
					}
					else if(msg.m_result == (int)eDuelResult.eDuelResult_Null)
					{
						// A Null result is shown only when the local player is one of the two
						// parties, so duels between other players do not change the panel.
						if(msg.m_targetCode == localPlayer.code || msg.m_code == localPlayer.code)
						{
							Singleton<CountDownPanelLogic>.Instance.DuelResultShow = (int)eDuelResultShow.eDuelResult_Null;
						}
					}
                }
            }
        }

        /// <summary>
        /// m_isTrigger 0 starts the countdown with false and 1 starts it with true. Any other value
        /// is ignored. m_flag is cast straight to DuelCountDownState, and both branches pass the
        /// same value 5.
        /// </summary>
        void OnNetMessage(GS2U_IsTriggerCountDown msg)
        {
            if (msg != null)
            {
                if (msg.m_isTrigger == 0)
                {
                    // no one pk
                    Singleton<CountDownPanelLogic>.Instance.SetCountDown(false, (DuelCountDownState)msg.m_flag, 5);
                }
                else if (msg.m_isTrigger == 1)
                {
                    // trigger pk
                    Singleton<CountDownPanelLogic>.Instance.SetCountDown(true, (DuelCountDownState)msg.m_flag, 5);
                }
            }
        }

        void OnNetMessage(GS2U_BroadcastVisibleEquipOn msg)
        {
            // The equip change is applied only when Find<RemotePlayer> returns an entity for
            // m_code. Otherwise the broadcast has no effect here.
            RemotePlayer remote = Find<RemotePlayer>(msg.m_code);
            if (remote != null)
            {
                // Only the equipment ID from m_equip is used, cast to int.
                remote.Equip((int)msg.m_equip.m_equipID);
            }
        }

        void OnNetMessage(GS2U_BroadcastVisibleEquipOff msg)
        {
            RemotePlayer remote = Find<RemotePlayer>(msg.m_code);
            if (remote != null)
            {
                // m_type is cast straight to EquipmentDefine.EquipmentType, so the numbering the
                // server sends has to match that enum.
                remote.UnEquip((EquipmentDefine.EquipmentType)msg.m_type);
            }
        }

        /// <summary>
        /// Copies the synced properties into the character's props when the character and its props
        /// exist.
        /// </summary>
        void OnNetMessage(GS2U_PropSync msg)
        {
            Character chara = Find<Character>(msg.m_code);
            if (chara != null && chara.props != null)
            {
                chara.props.PropSync(msg);
            }

			// The message is handed back to MessageFactory at the end, even when no character was
			// found. Nothing should read msg after this line.
			MessageFactory.RecycleMessage(msg);
        }

        /// <summary>
        /// Removes a logged-out entity and signals that it has disappeared. The logout of the
        /// scene's own player code is ignored, so the local player is never removed by this
        /// handler.
        /// </summary>
        void OnNetMessage(Any_PlayerLogout msg)
        {
            if (entities != null)
            {
                if (entities.playerCode == msg.m_code)
                {
                    return;
                }

                Entity entity = entities.Find(msg.m_code);
                // A Pet gets CancelLocal before removal, the same step SetDefferRemoveCache takes
                // for local pets. Other entity types are simply removed.
                if (entity != null && entity is Pet)
                {
                    Pet pet = entity as Pet;
                    pet.CancelLocal();
                }
                // Removal and the emit_Disapear signal happen even when Find returned null, so
                // listeners still get the code.
                entities.Remove(msg.m_code);

                Game.Sig.scene.emit_Disapear(msg.m_code);
            }
        }

        /// <summary>
        /// Updates the local player's Sp base property. Messages for other entities are not handled
        /// here.
        /// </summary>
        void OnNetMessage(GS2U_PlayerSp msg)
        {
            if (msg != null)
            {
                LocalPlayer local = GetLocalPlayer();
                if (local != null && local.props != null)
                {
                    // The value is cast to int and then clamped at zero. Example: -3 logs an error
                    // and stores 0, while 40 is stored as 40.
                    int sp = (int)msg.m_sp;
                    if (sp < 0)
                    {
						Common.ULogFile.sharedInstance.LogError("error : lp sp < 0 !!!!");
                        sp = 0;
                    }
                    local.props.SetBaseProp(RolebaseAttribute.Sp, sp);
                }
            }
        }

        /// <summary>
        /// Courage is written to CurCourage with no clamping, unlike Sp, so a negative value after
        /// the int cast is stored as it is.
        /// </summary>
        void OnNetMessage(GS2U_PlayerCour msg)
        {
            if (msg != null)
            {
                LocalPlayer local = GetLocalPlayer();
                if (local != null && local.props != null)
                {
                    local.props.SetBaseProp(RolebaseAttribute.CurCourage, (int)msg.m_cour);
                }
            }
        }

        #endregion
    }
}
