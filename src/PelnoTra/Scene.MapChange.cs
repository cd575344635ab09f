/*
 * Reacts to map changes and to a wide set of server messages for the scene, turning each message
 * into entity, UI or manager updates. A map-change message resolves the current and next map
 * configs, takes either a plane transition or a full change, and the full change resets the local
 * player's combat state and switches the scene into one of two loading states. A client-side
 * change request sends the request and freezes the local player's input. Entity disappearance is
 * split in two: the handler notifies listeners and queues the message, and a static post-handler
 * later removes the entities. Many handlers look up an entity by the message's code and do nothing
 * when it is absent.
 */
using PelnoTra;
using System;
using System.Collections.Generic;
using Network.Messages;
using UnityEngine;
using UniScene.VFX;
using Common;
using Common.CommonHelper;
using Common.Timers;
using Guild;
using HUDSys;
using Database;
using MapElement;
using Locale;
using Game;
namespace PelnoTra
{
    public partial class Scene : UniScene.BaseScene
    {
        /// <summary>
        /// Resets the local player's combat and skill state, then enters a loading state for the
        /// target map. The loading args carry the spawn point x and z given by the caller. When the
        /// old map shares its first resource with the new one, a lighter same-resource loading
        /// state is chosen instead of the full scene loading. Either way, reserved actions are
        /// cleared.
        /// </summary>
        private void OnChangeMap(Database.Cfgmapsetting thisMapInfo ,Database.Cfgmapsetting mapInfo, float x, float z)
        {
			LocalPlayer localPlayer = GetLocalPlayer();
			if(localPlayer != null)
			{
				// The controller is only cleared when the action controller really is a
				// PlayerController. Any other controller type leaves combat state untouched.
				PlayerController controller = localPlayer.actionCmdController as PlayerController;
				if(controller != null)
				{
					if(controller.blackboard != null)
					{
						PlayerBT.Blackboard bd = controller.blackboard;
						// Combat entries are erased from the blackboard before the controller is
						// cleared, so no queued combat intent survives into the new map.
						bd.EraseCombat();
					}
					controller.Clear();
				}

				if(localPlayer.skillCache != null)
				{
					// The skill cache is only marked for clearing here, not cleared at once. The
					// pet skill cache is cleared in the same guarded block, so it is skipped when
					// the player has no skill cache.
					localPlayer.skillCache.MarkToClear();
                    localPlayer.ClearPetSkillCache();
				}
			}

            // Entering a map through this path always leaves offline mode.
            Common.Global.OffLineMode = false;

            var args = new LoadingArgs();

            args.mapSetting = mapInfo;
            args.x = x;
            args.z = z;
            // Only the panel that matches the destination map type is closed. For a copy
            // destination, CopyPanel is closed; for any other type, CopyProcessPanel is closed.
            if (mapInfo.GetMapType() == Database.TMapType.Copy)
            {
                CopyPanel.Close();
            }
            else
            {
                CopyProcessPanel.Close();
            }
            // Example: if the old map's res1 and the new map's res1 hold the same value, isResSame
            // is true and SameResSceneLoading is used. A null current map config always gives
            // false, so the full SceneLoading state is used.
            bool isResSame = thisMapInfo != null && thisMapInfo.res1 == mapInfo.res1;


            bool ok = false;

            if(isResSame)
            {
                ok = GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState<GameStateId>(GameStateId.SameResSceneLoading, args, Common.GameManager.ReservedAction.ClearAll);
            }
            else
            {
                ok = GameSceneManager.sharedInstance.GetCurrentTickScene().ChangeToState<GameStateId>(GameStateId.SceneLoading, args, Common.GameManager.ReservedAction.ClearAll);
            }

            // Runs after the state change has been requested, so an open NPC dialogue is closed
            // whether or not the change succeeded.
            NewNpcDialoguePanel panel = Singleton<SinglePanelMgr>.Instance.GetNewNpcDialoguePanel();
            if (panel != null)
            {
                panel.OnClosePanel();
            }

        }
        /// <summary>
        /// Stops all local player activity and blocks input for period. The default is 3;
        /// NetChangeMap passes float.MaxValue, which in effect sets no time limit. The steps run in
        /// this order: selection, blackboard, queued network messages, FSM state, controller,
        /// command, input freeze, and finally one zero-delta update.
        /// </summary>
        public void FreezeLocalPlayer(float period = 3f)
        {
            var lp = GetLocalPlayer();
            if(lp != null)
            {
                lp.ClearCurrentSelection();
            }

            // A controller that is not a PlayerController skips every step below, but the
            // selection above has already been cleared.
            PlayerController controller = GetLocalPlayerController() as PlayerController;
            if(controller != null)
            {
                PlayerBT.Blackboard bd = controller.blackboard as PlayerBT.Blackboard;

                bd.EraseAll();

                // Queued network messages for the host are dropped, so actions received before the
                // freeze are not replayed afterwards.
                controller.host.netMsgCache.ClearAll();

				// The host FSM is forced into state 1 with no argument before the controller and
				// its command are reset.
				controller.host.fsm.TransTo(1u, null);

                controller.Clear();

				controller.GetCmd().Reset();
				
				controller.FreezeInput(period);

                // A single update with zero elapsed time is run at once, so the reset state takes
                // effect in this frame rather than on the next tick.
                controller.host.Update(0f);

            }

        }
        /// <summary>
        /// Does the same reset as FreezeLocalPlayer, but for a pet, and without freezing input. It
        /// acts only on a pet that is local, has a blackboard, and whose blackboard has a
        /// controller; any other pet is ignored.
        /// </summary>
        public void FreezeLocalPet(Pet pet)
        {
            if(pet != null && pet.IsLocal() && pet.blackboard != null)
            {
                var controller = pet.blackboard.controller;
                if(controller != null)
                {
                    pet.blackboard.EraseAll();

                    pet.netMsgCache.ClearAll();

                    pet.fsm.TransTo(1u, null);

                    controller.Clear();

                    controller.GetCmd().Reset();

                    pet.Update(0f);

                }

            }

        }
        /// <summary>
        /// Asks the server to move the player to the given map at the named waypoint. The request
        /// goes out first, then the network is flushed and a change-map request signal is emitted
        /// with the map's name. Last, the local player is frozen with no practical time limit while
        /// the server answers.
        /// </summary>
        private void NetChangeMap(Database.Cfgmapsetting mapInfo, string wayPointName)
        {
			Network.Messages.C2S_ChangeMap msg = new Network.Messages.C2S_ChangeMap();
			msg.m_mapId = (uint)mapInfo.id;
            msg.m_waypointName = wayPointName;
			Network.Networker.Instance.SendMessage(msg);

			Network.Networker.Instance.Reflush();

			Game.Sig.scene.emit_RequestChangeMap(mapInfo.name);

            FreezeLocalPlayer(float.MaxValue);
        }

        /// <summary>
        /// Applies a buff change to the character named by m_code. Flag 0 adds a buff, flag 1
        /// removes it, and flag 2 updates it; any other flag changes nothing in the cache. The
        /// message is always recycled at the end, even when the character is not found.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_BuffInfo msg)
        {
            var ch = this.Find<Character>(msg.m_code);
            if(ch != null)
            {
                if (msg.m_flag == 0)
                {
                    // BuffInfo.commonInstance is a single shared object whose fields are
                    // overwritten on every add message. Its values are only those of this message
                    // at the moment EnCache is called.
                    var buff = BuffInfo.commonInstance;
                    buff.m_uid = msg.m_buffUID;
                    buff.m_id = (int)msg.m_buffID;
                    buff.m_skillID = msg.m_skillID;
                    buff.m_level = msg.m_level;
                    buff.m_serial = msg.m_serial;
                    buff.m_remainTime = msg.m_endTime;

                    ch.buffCache.EnCache(buff);

                    //battleroyale
                    Singleton<BattleRoyaleManager>.Instance.CheckDeBuff(msg);
                }
                else if (msg.m_flag == 1)
                {
                    ch.buffCache.DeCache(msg);
                }
                else if (msg.m_flag == 2)
                {
                    ch.buffCache.UpdateBuff(msg);
                }

                //echo
                BuffCache.delegate_BuffInfo(msg);
            }

            // After recycling, msg must not be used again, so every use of it has to come before
            // this line.
            Network.Messages.MessageFactory.RecycleMessage(msg);
        }

        /// <summary>
        /// Turns a buff damage tick into a BuffHurtData result and updates the character's stored
        /// HP and HP percent. The message is recycled whether or not the character was found.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_BuffHurt msg)
        {
            var ch = this.Find<Character>(msg.m_code);
            if(ch != null)
            {
                var result = new BuffHurtData();
                result.m_buffUID = msg.m_buffUID;
                result.m_buffID = msg.m_buffID; 
                result.m_value = msg.m_damageHp;
                result.m_hpPerent = msg.m_hp_per;
                
				int hpValue = 0;
				int hpValuePerformance = 0;
				// ReCorrectHpChange maps the raw damage to two outputs: an HP value that is stored
				// as the base HP property, and a separate value kept for display.
				ch.props.ReCorrectHpChange(msg.m_damageHp , out hpValuePerformance, out hpValue);
				result.m_hpPerformance = hpValuePerformance;
				ch.props.SetBaseProp(RolebaseAttribute.Hp, hpValue);
				int oldHpPer = ch.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);
				result.m_disHpPer = msg.m_hp_per - oldHpPer;
                ch.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)msg.m_hp_per);

                ch.OnHandleBuffResult(result);
            }

            Network.Messages.MessageFactory.RecycleMessage(msg);
        }

        /// <summary>
        /// Moves the pet to the shifted position, then pushes HP and HP-percent updates, using the
        /// constants int.MaxValue and 200 as given.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_ShiftTo msg)
        {
            var pet = this.Find<Pet>(msg.m_code);
            if(pet != null)
            {
                pet.SetShiftPos(msg.m_posX, msg.m_posY);
                //同步hp
                pet.props.EmitHpMesg(int.MaxValue);
                pet.props.EmitHpPerMesg(200);
            }
        }

        /// <summary>
        /// A monster with this code gets both its move status and its speed. Only when no monster
        /// matches is a pet looked up, and a pet gets the speed alone.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_MonsterSpeed msg)
        {
            var monster = this.Find<Monster>(msg.m_code);
            if (monster != null)
            {
                monster.SyncMoveSpeedStatus(msg.m_moveStatus, msg.m_speed);
            }
            else
            {
                Pet pet = this.Find<Pet>(msg.m_code);
                if (pet != null)
                {
                    pet.ChangeMoveSpeed(msg.m_speed);
                }
            }
        }

        /// <summary>
        /// Handles the server's map change. It drops any guild ride, stores the line id, and
        /// resolves the current map (mapId) and the destination configs. If either config is
        /// missing, it returns after the ride and line updates, without changing the map.
        /// </summary>
        private void OnNetMessage(Network.Messages.Any_ChangeMap msg)
        {
            Singleton<GuildManager>.Instance.RideSetDown();
            Singleton<GuildManager>.Instance.rideSetInfo.Clear();
            WorldMap.m_worldLine = msg.m_lineID; 
            Database.Cfgmapsetting thisMapInfo = Database.Cfgmapsetting.Get(mapId);
            Database.Cfgmapsetting next = Database.Cfgmapsetting.Get((int)msg.m_mapId);
            if (thisMapInfo == null || next == null)
            {
                return;
            }
            Singleton<Daily.DailyManager>.Instance.OpenOrCloseTemporaryPanel(thisMapInfo, next);
            if (next != null)
			{
                // The full change runs only when neither map is a plane map. If either one is,
                // OnEnterOrExitPlanes is tried first, and the full change is a fallback for when
                // it returns false.
                if (next.GetMapType() != Database.TMapType.Planes && thisMapInfo.GetMapType() != Database.TMapType.Planes)
                {
                    OnChangeMap(thisMapInfo, next, msg.m_x, msg.m_y);
                }
                else
                {
                    if (!OnEnterOrExitPlanes(next, thisMapInfo, msg.m_x, msg.m_y))
                    {
                        OnChangeMap(thisMapInfo, next, msg.m_x, msg.m_y);
                    }
                }
                #region dot cross server
                Game.Sig.scene.emit_ChangeMap(next);
                #endregion

                if (msg != null)
                {
                    // The state current after the change above decides which loading state class
                    // records the first-time-to-map flag for this map id.
                    if (GameSceneManager.curScene.GetCurrentState() is SameResSceneLoadingState)
                    {
                        SameResSceneLoadingState.SetfirstTimeToMap(this, (int)msg.m_mapId);
                    }
                    else
                    {
                        SceneLoadingState.SetfirstTimeToMap(this, (int)msg.m_mapId);
                    }
                }


                // The first-enter flag is cleared on every map change that reaches this point,
                // before the hint panel is handled.
                Singleton<CinemaManager>.Instance.IsFirstEnterMap = false;
                if (next.GetMapType() == Database.TMapType.Copy || next.GetMapType() == Database.TMapType.PlayMap)
                {

                    // For copy and play-map destinations with guidmonsterAndgroundPosition == 1,
                    // the hint panel is opened and the method returns, which skips the close
                    // below. All other destinations close any open CopyHintPanel.
                    if (next.guidmonsterAndgroundPosition == 1)
                    {
                        CopyHintPanel.Open();
                        return;
                    }
                }
                CopyHintPanel copyHintPanel = Common.UIManager.Instance.FindUISceneByType<CopyHintPanel>(false);
                if (copyHintPanel)
                {
                    Common.UIManager.Instance.CloseScene(copyHintPanel, true);
                }
            }
        }

        /// <summary>
        /// Forwards the copy map invitation to EnterCopyMapPrompt with the invited copy map id.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_InvateEnterCopyMap msg)
        {
            EnterCopyMapPrompt(msg.m_copyMapID);
        }

        /// <summary>
        /// Shows an arena team invitation with confirm and cancel buttons. Each button sends an
        /// acknowledgement with the inviter's role id, marked Agree or Reject.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_AddArenaTeamMemberRequest msg)
        {
            if (msg == null)
                return;

            ButtonInformation sure = new ButtonInformation();
            ButtonInformation cancle = new ButtonInformation();
            sure.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            // The lambda captures msg and reads m_roleID only when the button is clicked.
            sure.buttonDelegate = (UnityEngine.GameObject go) =>
                {
                    var net = new Network.Messages.U2GS_AddArenaTeamMemberAck();
                    net.m_roleID = msg.m_roleID;
                    net.m_result = (int)ArenaTeamAddConstants.ResultType.Agree;
                    Network.Networker.Instance.SendMessage(net);
                };
            cancle.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            cancle.buttonDelegate = (UnityEngine.GameObject go) =>
                {
                    Network.Messages.U2GS_AddArenaTeamMemberAck net = new Network.Messages.U2GS_AddArenaTeamMemberAck();
                    net.m_roleID = msg.m_roleID;
                    net.m_result = (int)ArenaTeamAddConstants.ResultType.Reject;
                    Network.Networker.Instance.SendMessage(net);
                };
            // The localized invitation text is formatted with the inviter's name as its first
            // argument.
            string prompt = string.Format(TextManager.GetText_S(TextDef.crossServer_Arena_invited),msg.m_name);

            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.TeamInvite, prompt, sure, cancle);

        }

        /// <summary>
        /// Shows a map reset prompt only when the copy map id resolves to a config. A null
        /// show_name is formatted as an empty string.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_ResetCopyMap msg)
        {
            Database.Cfgmapsetting mapInfo = Database.Cfgmapsetting.Get((int)msg.m_copyMapID);
            if (mapInfo != null)
            {
                var prompt_text = Singleton<Locale.TextManager>.Instance.GetText(TextDef.map_reset);

                prompt_text = string.Format(prompt_text, mapInfo.show_name ?? string.Empty);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt_text);
            }
        }

        /// <summary>
        /// Passes the hate target code and operation to the character's hatred list. Nothing
        /// happens if the message, the entity set, the character or its props are missing.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_HateInfo msg)
        {
            if (msg == null || entities == null)
                return;
            Character ch = this.Find<Character>(msg.m_code);
            if (ch != null && ch.props != null)
            {
                ch.props.OperatorHatredList(msg.m_hateCode, msg.m_opreate);
            }
        }

        /// <summary>
        /// Applies a shared mount: a guest player rides the owner's pet. The guest is handled
        /// before the owner, and each side stores the other's code as OtherMountCode. The pet gets
        /// its own mount-up handling, and any side that cannot be found is skipped.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_OnMountPetAck msg)
        {
            if (entities != null)
            {
                var owner = this.Find<Player>(msg.m_ownerCode);
                var guest = this.Find<Player>(msg.m_guestCode);
                var pet = this.Find<Pet>(msg.m_petCode);

                if (guest != null)
                {
                    var ctrl = guest.actionCmdController as PlayerController;
                    // A guest that is auto-attacking stops auto-attack and also drops its selected
                    // object before riding.
                    if (ctrl != null && ctrl.blackboard != null && ctrl.blackboard.autoAttack)
                    {
                        ctrl.blackboard.Erase_AutoAttack();
                        ctrl.blackboard.Erase_ObjectSelected();
                    }
                    if (guest.mountedAsDriver) //me forced down first, so others can up my petMount
                    {
                        guest.MountDown(guest.position2d.x, guest.position2d.y);
                    }
                    // owner may be null here, since the guest is handled even when no owner was
                    // found.
                    guest.HandleForMount(owner, null);
                    guest.props.SetBaseProp(RolebaseAttribute.OtherMountCode, msg.m_ownerCode);
                }

                if (owner != null)
                {
                    var ctrl = owner.actionCmdController as PlayerController;
                    if (ctrl != null && ctrl.blackboard != null && ctrl.blackboard.autoAttack)
                    {
						// An owner that is auto-attacking gets a system prompt made of two joined
						// texts before auto-attack is stopped. Its selection is not erased.
						Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.D_4) + TextManager.GetText_S(TextDef.skill_hang));
						ctrl.blackboard.Erase_AutoAttack();
                    }

                    owner.MountUp(msg.m_petId, guest);
                    owner.props.SetBaseProp(RolebaseAttribute.OtherMountCode, msg.m_guestCode);
                }

                if (pet != null)
                {
                    pet.HandleForMountUp();
                }
            }
        }

        private void OnNetMessage(Network.Messages.GS2U_PetRawLvlChange msg)
        {
            var pet= this.Find<Pet>(msg.m_code);
            if(pet != null)
            {
                pet.props.SetBaseProp(RolebaseAttribute.PetReborn, (int)msg.m_rawLvl);
            }
        }

        /// <summary>
        /// Dismounts the player at the message's x and y and resets OtherMountCode to 0. Entities
        /// that are not players are ignored.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_OffMountPetAck msg)
        {
            if (entities != null)
            {
                Player player = entities.Find(msg.m_code) as Player;
                if (player != null && player.props != null)
                {
                    player.MountDown(msg.m_x, msg.m_y);
                    player.props.SetBaseProp(RolebaseAttribute.OtherMountCode, 0);
                }
            }
        }
        /// <summary>
        /// 处理外观信息
        /// </summary>
        /// <param name="msg"></param>
        private void OnNetMessage(Network.Messages.GS2U_LookMountInfo msg)
        {
            // Each mount appearance message below is forwarded unchanged to the matching
            // OnRecvMessage overload on MountDatas.datas.
            MountDatas.datas.OnRecvMessage(msg);
        }

        private void OnNetMessage(Network.Messages.GS2U_MountShapeList msg)
        {
            MountDatas.datas.OnRecvMessage(msg);
        }
        private void OnNetMessage(Network.Messages.GS2U_NewMountShape msg)
        {
            MountDatas.datas.OnRecvMessage(msg);
        }
        private void OnNetMessage(Network.Messages.MountShapeShift msg)
        {
            MountDatas.datas.OnRecvMessage(msg);
        }
        /// <summary>
        /// First phase of entity disappearance. For each code it updates the wild boss owner check,
        /// ends a pending miss-object handling when the vanished entity is the current target, and
        /// tells the local player's skills. The entities themselves are not removed here: the
        /// message is queued in m_defferRemoveCache.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_BroadcastDisapear msg)
        {
            if (msg.m_code == null || entities == null)
                return;
            var lp = GetLocalPlayer();
            if(lp == null)
            {
                return;
            }
            var localctrl = lp.actionCmdController as PlayerController;
            // The current target is read once, before the loop, so every code in the message is
            // compared with the same target.
            UniScene.Entity curtarget =  localctrl.blackboard.owner.GetCurSelectedTarget();
            for (int i = 0; i < msg.m_code.Count; ++i)
            {
                #region Discovery
                UniScene.Entity e = entities.Find(msg.m_code[i]);
                if (e != null)
                {
                    Singleton<Daily.DailyManager>.Instance.IsWildBossBelongto(e.entityId,0,false);
                }//Monster 11003

                // The miss-object flag is cleared and the prompt shown only when the flag is set
                // and the vanished entity's id is both 11003 and equal to the current target's id.
                if (localctrl.blackboard.IsHandlingMissObj && e != null && curtarget != null && e.entityId == 11003 && e.entityId == curtarget.entityId)
                {
                    localctrl.blackboard.IsHandlingMissObj = false;
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.guild_battle_yicaiji1));
                }
                #endregion      
                
                // The local entity is never reported to the skills as a vanished target.
                if (e != null && !e.IsLocal() && lp != null && lp.skills != null)
                {
                    lp.skills.TargetDisapper(msg.m_code[i]);
                }
            }

            // The same message object is queued for deferred removal after the notifications
            // above.
            m_defferRemoveCache.EnCache(msg);
        }

        /// <summary>
        /// Removes every listed entity at once, with no skill notification, no signal and no
        /// deferred step.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_BroadcastDisapearFast msg)
        {
            if (msg.m_code == null || entities == null)
                return;
            foreach (ulong id in msg.m_code)
            {
                this.entities.Remove(id);
            }
        }

        /// <summary>
        /// Second phase of disappearance. Being static, it receives the scene as a parameter. For
        /// each code that resolves to a non-local entity, it notifies the skills, may flag
        /// invisibility removal, removes the entity, and emits a disappear signal. Local entities
        /// and unknown codes are left alone.
        /// </summary>
        private static void PostHandle_GS2U_BroadcastDisapear(Scene scene, Network.Messages.GS2U_BroadcastDisapear msg)
        {
            if (scene == null || msg == null || msg.m_code == null || scene.entities == null)
                return;


            LocalPlayer lp = scene.GetLocalPlayer();
            var entities = scene.entities;
            for (int i = 0; i < msg.m_code.Count; ++i)
            {
                UniScene.Entity e = entities.Find(msg.m_code[i]);
                if (e != null && !e.IsLocal())
                {
                    if (lp != null && lp.skills != null)
                    {
                        lp.skills.TargetDisapper(msg.m_code[i]);
                    }
					if(e is RemotePlayer)
					{
						// A remote player that has FSM state 26 sets the static
						// BuffInvisible.isRemove flag.
						if(e.pfsm.IsExistState(26u))
						{
							
							BuffInvisible.isRemove = true;
						}
					}

                    // Removal happens before the signal is emitted, so listeners see the entity
                    // already gone from the set.
                    scene.entities.Remove(msg.m_code[i]);
                    #region dot
                    Game.Sig.scene.emit_Disapear(msg.m_code[i]);
                    #endregion
                }
            }
        }

        /// <summary>
        /// Places an entity on the ground at the new x and y, where m_pos.m_y is used as the Z of
        /// the XOZ plane. Messages are ignored while a transfer jump is running.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_TransferNewPos msg)
        {
            if (MapElement.TransferTrigger.isInJump)
            {
                return;
            }
            var e = entities == null ? null : entities.Find(msg.m_code);
            if (e != null)
                //带进入传送的方向
            {
                e.RayCastToGroundXOZ(new UnityEngine.Vector2(msg.m_pos.m_x, msg.m_pos.m_y));
                if (e == GetLocalPlayer())
                {
                    var lp = e as LocalPlayer;
                    if (lp != null)
                    {
                        var vec = lp.position;
                        // vec is passed by ref, so GetNearestWayPoint may adjust the position used
                        // below.
                        MapElement.WayPointNode wpn = GetNearestWayPoint(ref vec);
                        if (wpn != null)
                        {
                            // The local player faces along the nearest waypoint's forward vector.
                            // If that vector is zero, the player faces the camera's position
                            // instead.
                            if (wpn.forward != Vector3.zero)
                            {
                                Vector3 pos = vec + wpn.forward;
                                lp.LookAtPosition(pos, false);
                            }
                            else
                            {
                                lp.LookAtPosition(camera.transform.position, false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a PK mode change. For the local player, a Failed result leaves the stored mode
        /// as it was, shows a prompt, and re-syncs the main panel to the local player's current
        /// mode. Any other result is stored.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_ResponseChangePKMode msg)
        {
            if (msg != null)
            {
                Character p = this.Find<Character>(msg.m_code);
                if (p != null && p.props != null)
                {
                    if (p.IsLocalPlayer())
                    {
                        if (msg.m_pkMode == (int)TPkMode.Failed)
                        {
                            string strDes = TextManager.GetText_S(TextDef.A_13);
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, strDes);
                            var mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
                            if (mainPanel != null && mainPanel.m_roleAttribute != null)
                            {
                                mainPanel.m_roleAttribute.AdjustPKModeUIByFlag(Common.CommonHelper.EntityHelps.GetLocalPlayerPKMode());
                            }
                        }
                        else
                        {
                            p.props.SetBaseProp(RolebaseAttribute.PKMode, msg.m_pkMode);
                        }
                    }
                    else
                    {
                        // Pets store any mode, including Failed. Remote players ignore Failed, and
                        // other non-local character types are ignored.
                        if (p is Pet)
                        {
                            p.props.SetBaseProp(RolebaseAttribute.PKMode, msg.m_pkMode);
                        }
                        else if (p is RemotePlayer)
                        {
                            //根据要求，失败的时候不需要通知别的玩家
                            if (msg.m_pkMode == (int)TPkMode.Failed)
                            {
                                return;
                            }
                            p.props.SetBaseProp(RolebaseAttribute.PKMode, msg.m_pkMode);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Updates copy progress. When m_curSchedule exceeds m_allSchedule on an elite copy, a
        /// completion effect plays on the UI camera. The progress panels are then updated, at once
        /// if a scene is active or later otherwise.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_CopyMapProcess msg)
        {
            #region 通关提示
            if (msg.m_curSchedule > msg.m_allSchedule)
            {
                var currentMapInfo = Cfgmapsetting.Get(mapId);
                if (currentMapInfo.subtype == (int)TSubMapType.SUB_ELITECOPY)
                {
                    var bcontainer = new BindVFXContainer();
                    
                    bcontainer.Bind(Common.UIManager.Instance.camera.transform);
                    // The effect is offset upward by 15% of the screen height. Example: a height
                    // of 1080 gives a Y offset of 162, with Z at -20.
                    bcontainer.Play("ui/g_15",true,null,null,LayerMask.NameToLayer("AresUI"),1f,1f,new Vector3(0f, ScreenTool.height * 0.15f, -20f));
                }
            }
            #endregion
            #region 副本进度显示

            CopyHintPanel.SetCurSchedule(msg.m_curSchedule);

            if (WorldState.activeScene != null)
            {
                var mapInfo = Cfgmapsetting.Get(WorldState.activeScene.mapId);
                // The process panel is only fed when the active map's checkpoint_information is 1.
                if (mapInfo != null && mapInfo.checkpoint_information == 1)
                {
                    CopyProcessPanel.ProcessChanged(msg);
                }

                #region 大世界BOSS等功能，不同副本演示处理
                CopyShowOnePanel.Instance.Open(msg.m_curSchedule);
                CopyShowTwoPanel.Instance.Open(msg);
#endregion
            }
            else
            {
                // This copy of the update runs later, so it reads WorldState.activeScene at the
                // moment it runs, not now.
                System.Action func = ()=>{

                    var mapInfo = Cfgmapsetting.Get(WorldState.activeScene.mapId);
                    if (mapInfo != null && mapInfo.checkpoint_information == 1)
                    {
                        CopyProcessPanel.ProcessChanged(msg);
                    }

                    #region 大世界BOSS等功能，不同副本演示处理
                    CopyShowOnePanel.Instance.Open(msg.m_curSchedule);
                    CopyShowTwoPanel.Instance.Open(msg);
                    #endregion
                };
                // The action is registered with a condition that checks for an active scene, which
                // is the case missing at the time of the message.
                Common.Timers.TimerUtil.AddSpecialAction(func, ()=>{return WorldState.activeScene != null;});
            }



            #endregion

        }

        private void OnNetMessage(Network.Messages.GS2U_CopyMapSchedulePlayCharacter msg)
        {
            CopyProcessPanel.Character(msg);
        }

		private void OnNetMessage(Network.Messages.GS2U_CopymapFailed msg)
		{
			GoddessCopyResultPanel.Open();
		}

        /// <summary>
        /// Shows the map's line list on an open world map. Each line with m_inStates == 1 is passed
        /// to the main panel's activity panel, one call per matching line in list order.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_MapLineList msg)
        {
            if (msg != null)
            {
                var map = Common.UIManager.Instance.FindUISceneByType<WorldMap>(false);
                if (map != null)
                {
                    map.ShowCurrentMapLine(msg);
                }
                if (msg.m_lineList != null && msg.m_lineList.Count > 0)
                {
                    for (int i = 0; i < msg.m_lineList.Count; i++)
                    {
                        //switch map flag
                        if (msg.m_lineList[i].m_inStates == 1)
                        {
                            MainPanel mainPanle = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
                            if (mainPanle != null && mainPanle.activityPanel != null)
                            {
                                mainPanle.activityPanel.ChangeMapLine((uint)msg.m_lineList[i].m_lineID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When collecting fails, the collect collider under the collection object is reset. A
        /// missing collection or collider is ignored.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_CollectObj_Failed msg)
        {
            if (msg == null)
                return;

            var collection = this.Find<Collection>(msg.m_code);
            if (collection != null)
            {
                var collider = collection.gameObject.GetComponentInChildren<ColliderCollect>();
                if (collider != null)
                    collider.Reset();
            }
        }

        /// <summary>
        /// Reacts to an item being used. HP/MP items also show a combat billboard with m_result.
        /// The item text is then shown as a system prompt when it is not empty.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_UseItemResult msg)
        {
            // Any exception while handling an item result is logged, and no prompt is shown for
            // it.
            try
            {
                if (msg != null)
                {
                    Cfgitem itemcfg = Cfgitem.GetFromDict(msg.m_itemID);
                    if (itemcfg != null)
                    {
                        string str = itemcfg.txt;
                        switch ((ItemUseType)itemcfg.useType)
                        {
                            case ItemUseType.ItemUse_HPMP:
                                {
                                    List<int> values = new List<int>() { msg.m_result };
                                    HUDSys.HUDManager.GetInstance.CombatMsg(null, GetLocalPlayer(), new List<uint> { (uint)CombatBillboard.MSGTYPE.MSGTYPE_BASEATTRIBUTE }, values);
                                    break;
                                }
                            case ItemUseType.ItemUse_ReduceKillValue:
                                {
                                    // Example: useParam1 = 5 and m_itemNum = 3 format the text
                                    // with 15.
                                    str = string.Format(str, itemcfg.useParam1 * msg.m_itemNum);
                                    break;
                                }
                            case ItemUseType.ItemUse_ModifyRoleName:
                                {
                                    // A name change logs out to the start screen and returns, so
                                    // no item prompt is shown.
                                    MainMenuPanel.QuitToStartGame(TextManager.GetText_S(TextDef.login_gameLogoutModifyName));

                                    return;
                                }
                        }

                        if (!string.IsNullOrEmpty(str))
                        {
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, str);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
            }
        }

        private void OnNetMessage(Network.Messages.GS2U_DashTo msg)
        {
            if (msg != null)
            {
                var ch = this.Find<Character>(msg.m_code);
                if (ch != null && !ch.IsLocal())
                {
                    ch.Action_Dash(new Vector2(msg.m_posX, msg.m_posY)); //remote only
                }
            }
        }

        /// <summary>
        /// Rewrites the killer name in the message and then emits it. The server string is
        /// localized first. A non-zero monster id with a config replaces it with the monster's
        /// display name. Otherwise, a non-zero server string id with a config replaces it with the
        /// anonymous text.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_DeadToTeam msg)
        {
            msg.m_killerName = Database.Cfgserverstrings.Localize(msg.m_killerName);
            if (msg.m_monsterID != 0)
            {
                Cfgmonster monster = Cfgmonster.Get((int)msg.m_monsterID);
                if (monster != null)
                {
                    msg.m_killerName = monster.ShowName;
                }
            }
            else if (msg.m_serverstringsID != 0)
            {
                Cfgserverstrings ss = Cfgserverstrings.Get((int)msg.m_serverstringsID);
                if (ss != null)
                {
                    // Enum.Parse looks up the TextDef member named A_4 by name and throws if no
                    // such member exists.
                    msg.m_killerName = Singleton<TextManager>.Instance.GetText((TextDef)Enum.Parse(typeof(TextDef), "A_4")); //应策划需要改为匿名击杀
                }
            }
            #region dot
            Game.Sig.player.emit_PlayerDead_NoEntity(msg);
            #endregion
        }


        private void OnNetMessage(Network.Messages.GS2U_BroadcastTeamRevive msg)
        {
            #region dot
            Game.Sig.player.emit_PlayerRevived_NoEntity(msg);
            #endregion
        }

        private void OnNetMessage(Network.Messages.GS2U_TeamInfo msg)
        {
            Singleton<TeamManager>.Instance.OnRecv_TeamMemberInfo(msg);

        }

        /// <summary>
        /// Closes the hint panel, passes the result to the copy result panel, and closes the
        /// special event panel. The copy-in-map record is cleared to zeros only when the result
        /// panel is available.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_CopyMapResult msg)
        {
            HintFunctionPanel.Close();

            var panel = GlobalUI.sharedInstance.Get<CopyResultPanel>(GlobalUI.GroupId.Default);

            if (panel != null)
            {
                panel.SetCopyResult(msg);
                Copy.SetInMap(0, 0, 0);
            }
            SpecificEventPanel.Close();
        }

        /// <summary>A copy's special event starts (its skill button shows) or is settled (the button goes).</summary>
        private void OnNetMessage(Network.Messages.GS2U_SpecificEvent_Sync msg)
        {
            if (msg.m_initOrSettle)
                SpecificEventPanel.Open(msg);
            else
                SpecificEventPanel.Close();
        }

        /// <summary>
        /// The sweep result is only applied when TryGet returns a CopyClearPanel.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_RequestAutoDealAck msg)
        {
            var panel = GlobalUI.sharedInstance.TryGet<CopyClearPanel>(GlobalUI.GroupId.Default);

            if (panel != null)
            {
                panel.SetSweepResult(msg);
            }
        }

        private void OnNetMessage(Network.Messages.GS2U_CopyMapStatHurtList msg)
        {
            var panel = GlobalUI.sharedInstance.TryGet<CopyResultPanel>(GlobalUI.GroupId.Default);

            if (panel != null)
            {
                panel.SetPlayerHurt(msg);
            }
        }

        /// <summary>
        /// Applies each block change in order. A null message or change list does nothing.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_BlockStatusChange msg)
        {
            if (msg != null && msg.m_changes != null)
            {
                for (int i = 0; i < msg.m_changes.Count; i++)
                {
                    GS2UBlockStatusChange(msg.m_changes[i]);
                }
            }
        }
        /// <summary>
        /// A status of 0 closes the named blocker and 1 opens it. Other values, and names with no
        /// blocker, are ignored.
        /// </summary>
        private void GS2UBlockStatusChange(Network.Messages.BlockStatusChange msg)
        {
            MapElement.DynamicBlocker blocker = FindDynamicBlockerByName(msg.m_blockName);
            if (blocker != null)
            {
                if (msg.m_blockStatus == 0)
                {
                    blocker.Close();
                }
                else if (msg.m_blockStatus == 1)
                {
                    blocker.Open();
                }
            }
        }

        private void OnNetMessage(Network.Messages.GS2U_RequestTargetCopyMapScore msg)
        {
            // The high score is stored with the current Time.time and then broadcast with the copy
            // id.
            Copy.SetCopyHightScore((int)msg.m_targetCopyMapID, (int)msg.m_highestScore, UnityEngine.Time.time);
            Sig.Copy.emit_HightestScoreChanged((int)msg.m_targetCopyMapID, (int)msg.m_highestScore);
        }

        private void OnNetMessage(GS2U_copy_map_destory_time msg)
        {
            // Records the copy map the player is in, with its wait and destroy times.
            Copy.SetInMap((int)msg.m_copyMapID, msg.m_waitTime, msg.m_destoryTime);
        }

        /// <summary>
        /// Spreads the new action point value to the copy data, the persistent role props, the open
        /// copy and team panels, the local member's entry in the team info, and the countdown
        /// panel.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_action_point_info msg)
        {
            Copy.actionPoint = (int)msg.m_value;
            LPersistentData.props.SetBaseProp(RolebaseAttribute.ActivePoint, (int)msg.m_value);
            CopyPanel cp = Common.UIManager.Instance.FindUISceneByType<CopyPanel>(false);
            if (cp != null)
            {
                cp.UpdateActionPoint();
            }
            NewTeamPanel np = Common.UIManager.Instance.FindUISceneByType<NewTeamPanel>(false);
            if (np)
            {
                np.UpdateActionPoint();
            }
            if (Singleton<NewTeamManager>.Instance.myTeamInfo != null)
            {
                var myTeamInfo = Singleton<NewTeamManager>.Instance.myTeamInfo;
                ulong cteamMemberID = LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
                // Only the team entry whose player id equals the local role id is updated.
                for (int i = 0; i < myTeamInfo.m_infos.Count; i++)
                {
                    if (cteamMemberID == myTeamInfo.m_infos[i].m_playerID)
                    {
                        myTeamInfo.m_infos[i].m_actionPoint = (uint)msg.m_value;
                    }
                }
            }
            AddPointCountDownPanel at = Common.UIManager.Instance.FindUISceneByType<AddPointCountDownPanel>(false);
            if (at != null)
            {
                // The countdown restarts from this value and the server's last update UTC time.
                at.m_cutpoint = (int)msg.m_value;
                at.m_lastaddutc = msg.m_lastUpdateUtcTime;
                at.BegainCountDown();
            }


        }

        private void OnNetMessage(Network.Messages.GS2U_SendRank msg)
        {
            RankPanel.SetRankInfo(msg);
        }

        /// <summary>
        /// The same property list goes to the rank panel and to the partner equipment logic.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_SendPropList msg)
        {

            RankPanel.SetRankProp(msg);
            Singleton<PartnerPanelLogic>.Instance.OnRecv_PartnerEquip(msg);
        }

        private void OnNetMessage(Network.Messages.GS2U_RefreshRank msg)
        {
            RankPanel.Refresh(msg.m_type);
        }

        private void OnNetMessage(Network.Messages.GS2U_PlayerPhys msg)
        {
            var lp = GetLocalPlayer();
            if (lp != null && lp.props != null)
            {
                // The physical value is stored as the local player's CurEnergy property.
                lp.props.SetBaseProp(RolebaseAttribute.CurEnergy, (int) msg.m_phys);
            }
        }

        private void OnNetMessage(GS2U_returnFriendPos msg)
        {
            // Moves to the friend's map id and position through Transfer2Pos.
            Transfer2Pos(msg.m_mapID, msg.m_x, msg.m_y);
        }

        #region Recharge

        /// <summary>
        /// Both recharge replies are handed straight to RechargeData.
        /// </summary>
        private void OnNetMessage(GS2U_RequestRechargeAck msg)
        {
            RechargeData.OnResponseRechargeAck(msg);
        }

        private void OnNetMessage(GS2U_RequestRechargeHasGiftIDListAck msg)
        {
            RechargeData.OnRespRechargeHasGiftIDList(msg);
        }
        #endregion


        #region TitleSystem
        /// <summary>
        /// Title list, add and delete messages are forwarded to TitleSystemPanel's matching static
        /// handlers.
        /// </summary>
        private void OnNetMessage(GS2U_OwnTitleList msg)
        {
            TitleSystemPanel.OnRecvTitleInfoList(msg);
        }

        private void OnNetMessage(GS2U_AddTitle msg)
        {
            TitleSystemPanel.OnRecvAddTitleInfo(msg);
        }

        private void OnNetMessage(GS2U_DelTitle msg)
        {
            TitleSystemPanel.OnRecvDelTitleInfo(msg);
        }

        #endregion
    }
}
