/*
 * Local-player subclass of Player that owns the skill component, the input controller, the mount
 * request flow and the state kept across scene reloads. A first creation runs InitializeCustom,
 * which fills props from the server init info. A later rebuild runs ReInitializeCustom, which
 * restores the buff cache, skill cache, awaken flag and mount from LPersistentData, where
 * Uninitialize left them. Mounting moves through mountState: requests set Upping or Downing,
 * OnMountUp and OnMountDown set the final state, and Update forces a final state after
 * KMountingStateKeepTime. Handlers for attribute changes and role deaths are attached in InitSigs
 * and detached first in Uninitialize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common;
using Database;
using PelnoTra.PFSM;
using PelnoTra.PlayerBT;
using PelnoTra.VFX;
using Locale;
using MapElement;
using Network;
using Network.Messages;
using UniScene;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PelnoTra
{
    public class LocalPlayer : Player
    {
        /// <summary>
        /// Seconds mountState may stay Upping or Downing before Update forces it to Mounted or
        /// None.
        /// </summary>
        public const float KMountingStateKeepTime = 2.0f;
        /// <summary>
        /// Static, so the 15-second cooldown on leave-planes requests in QueryEscapeFromDeadZone
        /// holds across every LocalPlayer instance, including after a rebuild. It starts at 0, so
        /// the first query only passes once real time since startup exceeds 15 seconds.
        /// </summary>
        static float _LastLeavePlanesQueryTime;

		/// <summary>
		/// Direction arrow created in InitGadgets and unloaded in Uninitialize.
		/// </summary>
		DirectionMarkVFX m_mark = null;
		/// <summary>
		/// Set in InitializeComponent and nulled in Uninitialize, so skill calls check it for null.
		/// </summary>
		SkillComponent m_skills = null;	

		/// <summary>
		/// Seconds spent in the current Upping or Downing state; the mountState setter resets it to
		/// 0 on every assignment.
		/// </summary>
		float m_mountingTimer = 0.0f;

        /// <summary>
        /// 初始化外观回调
        /// </summary>
        /// <param name="model"></param>
        static void PostLoadModelInit( Transform model )
        {
            // Null models are skipped; otherwise the transform is reset and initialized on the
            // LocalPlayer layer.
            if (model != null)
            {
                model.Reset();
                GameAssetsLoader.InitCommonWithLayer( model, LayerUtils.LocalPlayer );
            }
        }

		/// <summary>
		/// Only PlayerInitInfo, or a subclass of it, gets a skin; any other init info returns null.
		/// The skin is created on the LocalPlayer layer and routes its change events to
		/// OnSkinChange.
		/// </summary>
		protected override EntitySkin LoadSkin (EntityInitInfo baseInfo ) 
		{
			PlayerSkin _skin = null;
            if ( (baseInfo as RoleLoader.PlayerInitInfo) != null )
            {
				_skin = EntitySkinManager.Instance.NewEntitySkin<PlayerSkin>( -9527, LayerUtils.LocalPlayer );
				_skin.SetChangeCallback( OnSkinChange );
            }
			return _skin;
		}

        /// <summary>
        /// Only component, add and remove events are handled here; other event types go to the base
        /// handler alone.
        /// </summary>
        protected override void OnSkinChange(int type, object parm)
        {
            base.OnSkinChange(type, parm);

            if (type == (int)SkinEventFlag.Component || type == (int)SkinEventFlag.GAdd || type == (int)SkinEventFlag.GRemove)
            {
                // For these events parm carries the changed part, which gets the material matching
                // isXRayMaterial so it matches the parts already loaded.
                SkinComponentsType skinType = (SkinComponentsType)parm;
                Transform skin_trans = skin.GetSkin(skinType);

                if (skin_trans != null)
                {
                    if (isXRayMaterial)
                    {
                        RoleLoader.LoadXRayMaterial(skin_trans);
                    }
                    else
                    {
                        RoleLoader.LoadNormalMaterial(skin_trans);
                    }
                }


                // When the state machine is in Idle or TransBuff, the looping idle animation is
                // played again after the skin change; other states keep their current animation.
                if (fsm != null)
                {
                    var current_state = fsm.GetCurrentState();
                    if (current_state != null)
                    {
                        uint id = current_state.GetId();

                        if (id == (uint)EntityState.Idle || id == (uint)EntityState.TransBuff)
                        {
                            Play("idle", WrapMode.Loop, true, 0.2f);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Starts true, so parts loaded before any SetXRayMaterial call get the x-ray material.
        /// </summary>
        bool isXRayMaterial = true;

        /// <summary>
        /// Does nothing when the flag is unchanged. Otherwise it reapplies the material to the
        /// mount part if one is loaded, else to the body part; other parts keep their material
        /// until their next skin change event.
        /// </summary>
        public void SetXRayMaterial(bool _isXRayMaterial)
        {
            if (isXRayMaterial == _isXRayMaterial)
            {
                return;
            }
            isXRayMaterial = _isXRayMaterial;

			Transform skin_trans = skin.GetSkin (SkinComponentsType.Mount);
            if (skin_trans == null)
            {
				skin_trans = skin.GetSkin(SkinComponentsType.Body);
            }

            if (skin_trans != null)
            {
                if (isXRayMaterial)
                {
                    RoleLoader.LoadXRayMaterial(skin_trans);
                }
                else
                {
                    RoleLoader.LoadNormalMaterial(skin_trans);
                }
            }
        }
		
		/// <summary>
		/// Adds or fetches the SkillComponent, publishes it through LPersistentData.skillStatus,
		/// and reads the awakened force multiplier from the global config key trans_add, replacing
		/// the default of 1.0 used by GetForce.
		/// </summary>
		protected override bool InitializeComponent ()
		{
            base.InitializeComponent();

			m_skills = m_gameObject.RequireComponent<SkillComponent> ();
            m_skills.SetOwner(this);
            LPersistentData.skillStatus = m_skills;

            m_awakenFactor = Cfgglobalsetup.GetFloat("trans_add");

			return true;
		}

        /// <summary>
        /// Rebuild path used instead of InitializeCustom; InitCommon runs before the base call, in
        /// the same order as the fresh path.
        /// </summary>
        protected override bool ReInitializeCustom()
        {
            InitCommon();
            base.ReInitializeCustom();
            InitPose();
            InitSigs();
            InitGadgets();
            ReLoadCachedObject();
            // Makes the next Update reinitialize skill cooldowns once for the current map.
            m_reInit = true;
            return true;
        }

        /// <summary>
        /// Restores what Uninitialize saved into LPersistentData: the buff cache is re-owned and
        /// shown again, the skill cache is re-owned, skills are reinitialized, the mount is ridden
        /// again and the awaken flag is restored.
        /// </summary>
        void ReLoadCachedObject()
        {
            //custom data
            m_buffCache = LPersistentData.buffCache;
            if (m_buffCache != null)
            {
                m_buffCache.Owner = this;
                m_buffCache.HandleDisplay(true);
            }

            this.m_skillCache = LPersistentData.skillCache;
            if (this.m_skillCache != null)
            {
                this.m_skillCache.SetOwner(this);
            }

            if (m_skills != null)
            {
                m_skills.Initialize();
            }

            // A MountID of zero means no mount was recorded, so MountUp is not called.
            int mountId = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.MountID);
            if (mountId != 0)
            {
                MountUp(mountId);
            }
            inAwaken = LPersistentData.inAwaken;

            if (props != null)
            {
                props.EmitHpMesg(int.MaxValue);
                props.EmitHpPerMesg(200);
            }
        }

		/// <summary>
		/// Fresh creation path. When init info is given, the player code is saved, props are filled
		/// from it as LocalPlayerInitInfo, and skills initialize only after the props are in place.
		/// </summary>
		protected override bool InitializeCustom( EntityInitInfo baseInfo )
		{
            InitCommon();
            base.InitializeCustom(baseInfo);

			if (baseInfo != null)
			{
				LPersistentData.playerCode = baseInfo.m_code;
								
                RoleLoader.LocalPlayerInitInfo loaclInitInfo = baseInfo as RoleLoader.LocalPlayerInitInfo;
                InitProps(loaclInitInfo);

				InitSkillComponent ();
			}
			
            InitPose();
            InitSigs();
            InitGadgets();
            LPersistentData.InitPetPosList();
            
            // Raised only after props, pose, signals and gadgets are set up, so listeners see a
            // complete player.
            Game.Sig.player.emit_PlayerEntityInited.Invoke(this);//主角初始化完毕信号

            // With a config entry for MountModelID the skin checks that entry's ownerMountAnim;
            // without one it falls back to run.
            CfgMountSkin item = CfgMountSkin.Get(props.GetBaseProp<int>(RolebaseAttribute.MountModelID));
            if (item != null)
            {
                skin.CheckAnimation(item.ownerMountAnim, SkinComponentsType.Count);
            }
            else
            {
                skin.CheckAnimation("run", SkinComponentsType.Count);//坐骑未创建时播放跑步动作
            }
			return true;
		}

        void InitSkillComponent()
        {
            m_skills.Initialize();
        }

        /// <summary>
        /// Shared by both init paths: pins LOD, sets the default VFX LOD level and builds a fresh
        /// PlayerController each time.
        /// </summary>
        void InitCommon()
        {
            lodImmutable = true;
            m_vfxLODLevel = VFXLODLevel.Default;

			m_controller = new PlayerController (this );
            m_controller.Initialize();
        }

        /// <summary>
        /// Reapplies later init info to an existing player. Buffs are rebuilt from the message, and
        /// an HP percent of 0 or below drives the state machine into Dead with a command whose
        /// payload is a single true.
        /// </summary>
        public void SyncInfo(RoleLoader.LocalPlayerInitInfo initInfo)
        {
            InitProps(initInfo);
            buffCache.InitCharacteBuffs(initInfo.m_buffs);

            if (initInfo.m_hpPer <= 0)
            {
                CtrCmd cmd = SimplePool<CtrCmd>.sharedInstance.Allocate();
                using (DataWriter writer = cmd.CreateWriter())
                {
                    writer.Write<bool>(true);
                }
                m_fsm.TryTransTo(EntityState.Dead, cmd);
            }
        }

        /// <summary>
        /// Set by ReInitializeCustom and cleared by the first Update that has a skill component.
        /// </summary>
        bool m_reInit = false;

        /// <summary>
        /// Copies the server init info into props and LPersistentData. Nothing is written when
        /// props is null, including the LPersistentData fields.
        /// </summary>
        void InitProps(RoleLoader.LocalPlayerInitInfo initInfo)
        {
            if (props != null)
            {
                LPersistentData.props = props;
                LPersistentData.lpRoleId = initInfo.m_roleID;
                LPersistentData.isAutoAttackGuideOver = true;
                props.id = initInfo.m_roleID;
                props.SetBaseProp(RolebaseAttribute.Mp, (int)initInfo.m_mp);
                props.SetBaseProp(RolebaseAttribute.Hp, (int)initInfo.m_hp);
                props.SetBaseProp(RolebaseAttribute.Sp, (int)initInfo.m_sp);
                props.SetBaseProp(RolebaseAttribute.MaxSp, (int)initInfo.m_max_sp);
                props.SetBaseProp(RolebaseAttribute.Code, (ulong)initInfo.m_code);
                props.SetBaseProp(RolebaseAttribute.RoleID, (ulong)initInfo.m_roleID);
                props.SetBaseProp(RolebaseAttribute.Name, initInfo.m_name);
                props.SetBaseProp(RolebaseAttribute.M_x, (float)initInfo.m_x);
                // The ground position is stored as M_x and M_y, with the init info's z going into
                // M_y.
                props.SetBaseProp(RolebaseAttribute.M_y, (float)initInfo.m_z);
                props.SetBaseProp(RolebaseAttribute.Career, (int)initInfo.m_career);
                props.SetBaseProp(RolebaseAttribute.Level, (int)initInfo.m_level);
                props.SetBaseProp(RolebaseAttribute.Camp, initInfo.m_camp);
                props.SetBaseProp(RolebaseAttribute.Race, (int)initInfo.m_race);
                props.SetBaseProp(RolebaseAttribute.Sex, (int)initInfo.m_sex);
                props.SetBaseProp(RolebaseAttribute.Vip, (int)initInfo.m_vip);
                props.SetBaseProp(RolebaseAttribute.Exp, (int)initInfo.m_exp);
                props.SetBaseProp(RolebaseAttribute.MaxExp, (int)initInfo.m_maxExp);
                props.SetBaseProp(RolebaseAttribute.UnionContrib, (int)initInfo.m_unionContrib);
                props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)initInfo.m_hpPer);
                props.SetBaseProp(RolebaseAttribute.PKMode, (int)initInfo.m_pkMode);
                props.SetBaseProp(RolebaseAttribute.MaxCourage, (int)initInfo.m_max_courage);
                props.SetBaseProp(RolebaseAttribute.BaseHeadID, initInfo.m_head);
                props.SetBaseProp(RolebaseAttribute.ServerName, initInfo.m_serverName);
                props.SetBaseProp(RolebaseAttribute.MyServerName, initInfo.m_myServerName);
                props.SetBaseProp(RolebaseAttribute.CrossFlaging, initInfo.m_crossFlag);

                props.SetBattleProp(AllBattleProp.PriProp_HP, (float)initInfo.m_hp);
                props.SetBattleProp(AllBattleProp.Mana, (float)initInfo.m_mp);
                props.SetBattleProp(AllBattleProp.PriProp_MoveSpeed, (float)initInfo.m_speed);

                // Base move speed comes from the career config; an unknown career leaves the
                // previous value.
                Cfgplayer_desc item = Cfgplayer_desc.Get((int)initInfo.m_career);
                if (item != null)
                {
                    props.SetBaseProp(RolebaseAttribute.BaseMoveSpeed, item.MoveSpeed);
                }
                props.EmitHpPerMesg(200);
                props.EmitHpMesg(int.MaxValue);


                // Each refine entry's type is an offset from EquipStrengthenLevel: type 3 with
                // level 7 sets EquipStrengthenLevel + 3 to 7.
                if (initInfo.m_refine_levels != null)
                {
                    for (int index = 0; index < initInfo.m_refine_levels.Count; ++index)
                    {
                        RolebaseAttribute type = (RolebaseAttribute)(((int)RolebaseAttribute.EquipStrengthenLevel) + initInfo.m_refine_levels[index].m_type);
                        props.SetBaseProp(type, (int)initInfo.m_refine_levels[index].m_level);
                    }
                }

                // Each money entry writes the attribute mapped from its wealth type. The
                // binding-diamond entry also subtracts its value from the current Diamond: with
                // Diamond already 100 and a binding entry of 30, Diamond drops to 70. The result
                // depends on the Diamond entry being processed before the binding entry.
                if (initInfo.m_moneys != null)
                {
                    for (var i = 0; i < initInfo.m_moneys.Count; i++)
                    {
                        MoneyInit data = initInfo.m_moneys[i];
                        if (data != null)
                        {
                            props.SetBaseProp(RoleDefine.GetRoleBaseAtrByWealthy((WealthType)data.m_moneyType), (int)data.m_value);
                            //获取角色绑定钻石数量 = 角色钻石数量 - 角色不绑定钻石数量
                            if (data.m_moneyType == (int)WealthType.BindingDiamond)
                                props.SetBaseProp(RolebaseAttribute.Diamond, props.GetBaseProp<int>(RolebaseAttribute.Diamond) - (int)data.m_value);
                        }
                    }
                }
                // Equipment visuals are synced last, after every prop above is set.
                SyncVisualEquips(initInfo);
            }
        }

        /// <summary>
        /// Binds the camera, then turns the player along the forward of the nearest waypoint; when
        /// none is found it faces the map center, e.g. a 512 by 256 map gives the center point
        /// (256, 128). Without a navigator the facing is left unchanged.
        /// </summary>
        void InitPose()
        {
            //重显相关
            //i need this for camera down delaying
            RebindCamera();
            Navigator navigator = m_scene.navigator;
            if (navigator != null)
            {
                Vector2 mapSize = navigator.Get2DSize();
                Vector2 centerPoint = mapSize * 0.5f;
                Vector3 center = position;

                var point = this.scene.GetNearestWayPoint(ref center);// 这里记录的一定是WayPointNode类型的指针
                if (point != null)
                {
                    Vector3 rotatePoint = position + point.forward;
                    LookAtPosition(rotatePoint, false);
                    return;
                }
                LookAtPosition(MathLib.ToVector3_XOZ(ref centerPoint), false);
            }
        }

        /// <summary>
        /// Both init paths call this; UninitSigs removes the same two handlers.
        /// </summary>
        void InitSigs()
        {
            Game.Sig.property.slot_AttributeChange_int += OnBasePropertyChanged;
            Game.Sig.scene.slot_RoleDead += OnRoleDead;
        }

        void UninitSigs()
        {
            Game.Sig.property.slot_AttributeChange_int -= OnBasePropertyChanged;
            Game.Sig.scene.slot_RoleDead -= OnRoleDead;
        }

        /// <summary>
        /// A new arrow is made on each init; Uninitialize unloads the previous one.
        /// </summary>
        void InitGadgets()
        {
            //指引箭头
            m_mark = new DirectionMarkVFX(transform);
        }

		public override SkillComponent GetSkillCompent ()
		{
			return m_skills;
        }

        ///<summary>
        ///主动下坐骑
        ///</summary>  
        public bool RequestMountDown(int downType = 0)
        {
            // Returns true only when the off-mount request was sent right away. During DirectSkill
            // it instead shows a confirm dialog and returns false; confirming later sends the
            // request if input is not frozen. downType 0 and 1 pick the dialog text, any other
            // value leaves it empty.
            if (mounted)
            {
                if (fsm.GetCurrentState().GetId() == (uint)EntityState.DirectSkill)
                {
                    //弹出确认框
            		ButtonInformation confirmButton = new ButtonInformation();
            		confirmButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
                	confirmButton.buttonFunc = () =>
            		{
						PlayerController ctr = actionCmdController as PlayerController;
						if (ctr != null && !ctr.isFreezed)
						{
                            this.mountState = TMountState.Downing;
							U2GS_OffMountPet request = new U2GS_OffMountPet();
							Networker.Instance.SendMessage(request);
						}
            		};

            		ButtonInformation cancelButton = new ButtonInformation();
            		cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                    string text = "";
                    if (downType == 0)
                    {
                        text = TextManager.GetText_S(TextDef.mount_tuoligongcheng);
                    }
                    else if (downType == 1)
                    {
                        text = TextManager.GetText_S(TextDef.mount_futali_text1);
                    }
            		Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, confirmButton, cancelButton);

                    return false;
                }

                // Outside DirectSkill the request is sent only from Mounted with unfrozen input,
                // and mountState stays Downing until OnMountDown or the Update timeout sets None.
                if (this.mountState == TMountState.Mounted)
                {
                    PlayerController ctr = actionCmdController as PlayerController;
                    if (ctr != null && !ctr.isFreezed)
                    {
                        this.mountState = TMountState.Downing;
                        U2GS_OffMountPet request = new U2GS_OffMountPet();
                        Networker.Instance.SendMessage(request);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the off-mount request with dialog text 1 and, if it was sent at once, dismounts
        /// locally without waiting for the server; a DirectSkill dialog leaves the mount as it is.
        /// </summary>
        public void RequestMountDownImediately()
        {
            if (mounted)
            {
                if (RequestMountDown(1))
                {
                    MountDownSelf();
                }
            }
        }

        /// <summary>
        /// Decides auto-attack after a map load. A copy map with auto_battle 2 enables it;
        /// otherwise a pending line change enables it once and clears its flag, unless auto_battle
        /// is 3; every other case turns it off. Copy maps also drop the locked position.
        /// </summary>
        public void CheckAutoAttack()
        {
            PlayerController ctr = (PlayerController)actionCmdController;
            Blackboard blackboard = ctr.blackboard;

            Cfgmapsetting mapInfo = Cfgmapsetting.Get(m_scene.mapId);

            if (mapInfo.GetMapType() == TMapType.Copy && mapInfo.auto_battle == 2)  //副本自动打怪
            {
                blackboard.Write_AutoAttack();
            }
            else if(mapInfo.auto_battle != 3 && LPersistentData.m_isNeedAutoFightWhenChangeLine)    //线路切换
            {
				LPersistentData.m_isNeedAutoFightWhenChangeLine = false;
                blackboard.Write_AutoAttack();
            }
            else
            {
				blackboard.Erase_AutoAttack();
            }

            if (mapInfo.GetMapType() == TMapType.Copy)
            {
                blackboard.TerminateLockedPos(true);
            }
        }


		/// <summary>
		/// Without a scene the camera target is left unchanged.
		/// </summary>
		protected void RebindCamera()
		{
			if( m_scene != null )
			{
				m_scene.SetCameraTarget( this );
			}
		}

		/// <summary>
		/// Clears the mount state before the base handler runs, which also stops the Update
		/// timeout.
		/// </summary>
		protected override void OnMountDown()
		{
			mountState = TMountState.None;

			base.OnMountDown();
		}

		/// <summary>
		/// Sets Mounted before the base handler runs, ending the Upping timeout.
		/// </summary>
		protected override void OnMountUp()
		{
			mountState = TMountState.Mounted;

			base.OnMountUp();
		}

        /// <summary>
        /// 主角死亡
        /// </summary>
        void OnRoleDead(Character character, Character.DeadInfo deadInfo)
        {
            // Only local characters that are pets matter. The dead pet's slot is freed, then the
            // list is scanned from the last slot down for the first occupied slot above the freed
            // one whose pet is still in the scene, and that pet takes the freed slot. Example: the
            // pet in slot 1 dies and slot 3 holds a pet, so that pet becomes slot 1.
            if (character.IsLocal())
            {
                Pet _pet = character as Pet;
                if (_pet != null)
                {
                    int index = _pet.posIndexId;
                    LPersistentData.RemovePosIndex(index);

                    //从最大栅位往前找，找到栅位数比index小的有宠物的栅位（目前最大栅位数是3）
                    for (int j = LPersistentData.petPosIndexList.Count - 1; j >= 0; j--)
                    {
                        if (index < j && LPersistentData.petPosIndexList[j] != 0)
                        {
                            var pet = scene.Find<Pet>(LPersistentData.petPosIndexList[j]);
                            //栅位上宠物存在，设置该宠物栅位为index
                            if (pet != null)
                            {
                                pet.posIndexId = index;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Started by RequsetMountUpEquiped. It shows a 1.5-second progress bar and polls it each
        /// frame. On completion the awake system pet has its actions, blackboard and state reset
        /// before the on-mount request is sent; on cancel the state returns to None with a message.
        /// With no awake pet nothing is sent, and the Update timeout later moves Upping to Mounted.
        /// </summary>
        IEnumerator MountUp()
        {
            MountUpProcess.Open(1.5f);

            bool cancel = false;
            while (!MountUpProcess.IsEnd(out cancel))
            {
                yield return new WaitForEndOfFrame();
            }

            if (!cancel)
            {
                Pet _pet = FindSystemPet();
                if (_pet != null && !_pet.isSleep)
                {
                    QActionCmdController _controller = _pet.actionCmdController as QActionCmdController;
                    if (_controller != null)
                    {
                        _controller.StopAction();
                        _controller.Clear();
                    }

                    if (_pet.blackboard != null)
                    {
                        _pet.blackboard.EraseAll();
                    }

                    if (_pet.fsm != null)
                    {
                        // Forcing _Begin and ticking once with zero time applies the transition
                        // now, before the mount request goes out.
                        _pet.fsm.TryTransTo(EntityState._Begin);
                        _pet.fsm.Update(0f);
                    }

                    _pet.isReadyForMountOn = true;
                    //请求服务器主角马上坐骑
                    U2GS_OnMountPet request = new U2GS_OnMountPet();
                    Networker.Instance.SendMessage(request);
                }
            }
			else
			{
                mountState = TMountState.None;
				Singleton<SinglePanelMgr>.Instance.MessagePanel( MsgType.SystemPrompt, TextManager.GetText_S( TextDef.mountUpTerminal ) );
			}

            yield break;
        }

        ///<summary>
        ///主角骑坐骑，请求服务器下发
        ///</summary>  
        public void RequsetMountUpEquiped()
        {
			// Mounting starts only when the system pet is alive and awake, the player is not
			// mounted, in combat, dead, awakened or transformed, and no mount change is in
			// progress. A transformed player also gets a message explaining why.
			Pet pet = FindSystemPet();
            if (pet!= null && !pet.IsDeadOrSleep() && !mounted && !props.IsInCombatState() && !IsDead() && !inAwaken && !skin.isTransform && mountState == TMountState.None)
            {
                this.mountState = TMountState.Upping;

                Root.coro.StartCoroutine(MountUp());
            }

            if (skin.isTransform)
            {
				Singleton<SinglePanelMgr>.Instance.MessagePanel( MsgType.SystemPrompt, TextManager.GetText_S( TextDef.transfiguration_nomount ) );
            }
        }

        ///<summary>
        ///主角是否处于变身状态
        ///</summary>  
        public bool IsHaveTransBuff()
        {
            // True while the parallel state machine holds the TranBuff state.
            if (pfsm.IsExistState((uint)EntityPState.TranBuff))
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Tears down with signals first, then the skill cache, controller, arrow, skills and pfsm.
		/// While the skin exists, a life-skill state is exited, the player model and double-mount
		/// flag are saved, a passenger mount is left and a pending transfer jump is cancelled. The
		/// buff and skill caches and the awaken flag are handed to LPersistentData for
		/// ReInitializeCustom rather than destroyed.
		/// </summary>
		override public void Uninitialize()
		{
            UninitSigs();

            if (this.m_skillCache != null)
            {
                this.m_skillCache.Clear();
            }

			if( m_controller != null )
			{
                m_controller.Uninitialize();
				m_controller = null;
			}
			
			if( m_mark != null )
			{
				m_mark.Unload();
				m_mark = null;
			}

			if( m_skills != null )
			{
				m_skills.Uninitialize();
				m_skills = null;
            }

            if (m_pfsm != null)
            {
                m_pfsm.Destroy();
                m_pfsm = null;
            }

            if (skin != null)
            {
                if (fsm != null)
                {
                    UseLifeSkill useLifeSkill = fsm.GetCurrentState() as UseLifeSkill;
                    if (useLifeSkill != null)
                    {
                        useLifeSkill.Exit();
                    }
                }

                LPersistentData.playerModel = skin as PlayerSkin;
                LPersistentData.doubleMount = doubleMounted;

                if (mountedAsPassenger)
                {
                    MountDownSelf();
                }

                if (MapElement.TransferTrigger.isInJump)
                {
                    MapElement.TransferTrigger.isInJump = false;
                    MapElement.TransferTrigger.currentTrigger = null;
                    UninstallLaunchCarrier();
                }
            }

            LPersistentData.ClearPetPosList();

			//custom data
			LPersistentData.buffCache = m_buffCache;
            LPersistentData.skillCache = m_skillCache;
            LPersistentData.inAwaken = inAwaken;
            if (m_buffCache != null)
            {
                m_buffCache.HandleDisplay(false);
            }
            ResetPFSM();
			m_skin = null;
            base.Uninitialize();
		}

        /// <summary>
        /// Exits only transform-to and transform-back states; other states in pfsm.CurrentStates
        /// stay.
        /// </summary>
        void ResetPFSM()
        {
            if (pfsm != null)
            {
                var states = pfsm.CurrentStates;
                for (int i = 0; i < states.Count; ++i)
                {
                    StateBase state = states[i];
                    if (state is PelnoTra.PFSM.StateTransformTo)
                    {
                        state.Exit();
                    }
                    if (state is PelnoTra.PFSM.StateTransformBack)
                    {
                        state.Exit();
                    }
                }
            }
        }

        /// <summary>
        /// Player force, scaled by m_awakenFactor while awakened and truncated: 1000 with a factor
        /// of 1.5 gives 1500. With isAll the pet force is added after scaling, unscaled.
        /// </summary>
        public override ulong GetForce(bool isAll = false)
        {
            ulong val = props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PlayerForce);
            if (inAwaken)
            {
                double tVal = 1.0 * val * m_awakenFactor;
                val = (ulong)tVal;

            }
            if (isAll)
            {
                val += props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PetForce);
            }
            return val;
        }
		
		public override bool IsLocal()
		{
			return true;
		}

        public override bool IsLocalPlayer()
        {
            return true;
        }

        /// <summary>
        /// Reacts only to this player's HpPerecnt changes while alive; it reads the stored percent
        /// rather than value, and only turns the red blood effect on, at 20 or below.
        /// </summary>
        public void OnBasePropertyChanged(Character character, RolebaseAttribute type, int value, bool isrelative)
        {

            if (IsDead())
            {
                return;
            }

            // update scene gfx effect
            if (character != null && code == character.code)
            {
                if (type == RolebaseAttribute.HpPerecnt)
                {
                    if (props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt) <= 20) //<20%
                    {
                        if (scene != null)
                        {
                            if (scene.gfxController != null)
                            {
                                scene.gfxController.EnableBloodEffect(true, Color.red, -1, true);
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// After the base update, a pending rebuild reinitializes skill cooldowns once, passing
		/// whether the active map is an arena, with map id 0 when there is no active scene. Skills
		/// and props then tick.
		/// </summary>
		public override void Update( float elapsedTime )
		{
			base.Update( elapsedTime );

            //for args that only used to refresh at first 
            if (m_reInit && skills != null)
            {
                int mapId = 0;
                if (WorldState.activeScene != null)
                {
                    mapId = WorldState.activeScene.mapId;
                }
                skills.ReInitSkillCD(MapUtil.MapIsArena(mapId));
                m_reInit = false;
            }

            if (skills != null)
            {
                skills.Tick(elapsedTime);
            }
            if (props != null)
            {
                props.Tick(elapsedTime);
            }

			// With 0.5-second frames the timer passes 2.0 on the fifth frame, so Downing becomes
			// None and Upping becomes Mounted; that assignment resets the timer to 0.
			if (mountState == TMountState.Downing || mountState == TMountState.Upping)
			{
				m_mountingTimer += elapsedTime;
				if (m_mountingTimer > KMountingStateKeepTime)
				{
					mountState = (mountState == TMountState.Downing ? TMountState.None : TMountState.Mounted);
				}
			}
		}
		
        /// <summary>
        /// The selection hooks are overridden to do nothing for the local player.
        /// </summary>
        protected override void OnSelect()
		{
		}

        protected override void OnDeselect()
		{
		}

        protected override void OnSelectTarget(Entity target)
        {
		}

        protected override void OnDeselectTarget(Entity target)
        {
        }

        /// <summary>
        /// Updates cooldown, combo and save state for the skill; skipped when the skill component
        /// is gone.
        /// </summary>
        public override void UpdateSkillStatus(uint skillId)
        {
            if (m_skills != null)
            {
                m_skills.SetSkillCD((int)skillId);
                m_skills.SetComboSkill(skillId);
                m_skills.SetSkillSave(skillId);
            }
        }

        public SkillComponent skills
        {
            get
            {
                return m_skills;
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, restarts the mount timeout.
        /// </summary>
        public TMountState mountState
        {
            get
            {
                return m_mountState;
            }
            set
            {
                m_mountState = value;
                m_mountingTimer = 0.0f;
            }
        }

        /// <summary>
        /// Always allows the change here.
        /// </summary>
        public virtual bool RequestPKModeChange(PKFlag newAggroFlag)
		{
			return true;
		}

        /// <summary>
        /// Enabling passes 0; disabling passes float.MaxValue, so input stays frozen until another
        /// FreezeInput call.
        /// </summary>
        public void EnableUserInput( bool enable = true )
        {
            PlayerController ctr = actionCmdController as PlayerController;
            ctr.FreezeInput( enable ? 0.0f : float.MaxValue );
        }

        /// <summary>
        /// Reads the flag from the controller blackboard that SetAutoFight and CheckAutoAttack
        /// write.
        /// </summary>
        public bool IsAutoFightOn()
        {
            PlayerController ctr = actionCmdController as PlayerController;
            return ctr.blackboard.autoAttack;
        }

        /// <summary>
        /// 设置自动战斗的状态
        /// </summary>
        /// <param name="autoFight"></param>
		public void SetAutoFight(bool autoFight)
		{
			PlayerController ctr = actionCmdController as PlayerController;
			Blackboard blackboard = ctr.blackboard;

            if (autoFight)
            {
                blackboard.Write_AutoAttack();
            }
            else
            {
                blackboard.Erase_AutoAttack();
            }
		}

        TMountState m_mountState = TMountState.None;
        float m_awakenFactor = 1.0f;	//变身属性放大系数

        /// <summary>
        /// Stops the player in place: queued moves, joystick commands and cached network messages
        /// are dropped, the state machine goes to Idle, the controller and its command are reset,
        /// and input is frozen for period seconds. The final zero-time update applies all of this
        /// in the same frame.
        /// </summary>
        public void Freeze(float period = 3f)
        {
            PlayerController ctr = actionCmdController as PlayerController;
            Blackboard blackboard = ctr.blackboard;
            blackboard.Erase_MoveTo();
            blackboard.Erase_JoystickCmd();
            blackboard.Erase_JoystickCmdEnd();

            ctr.host.netMsgCache.ClearAll();

            ctr.host.fsm.TransTo((uint)EntityState.Idle);
            ctr.Clear();
            ctr.GetCmd().Reset();
            ctr.FreezeInput(period);

            ctr.host.Update(0f);
        }

        /// <summary>
        /// Acts only when the current state is Dead; any other state returns at once. It clears the
        /// same move data as Freeze, unfreezes input and forces Idle, without touching the network
        /// message cache.
        /// </summary>
        public void UnFreeze()
        {
            if (fsm.GetCurrentState().GetId() != (uint)EntityState.Dead)
            {
                return;
            }

            PlayerController ctr = actionCmdController as PlayerController;
            Blackboard blackboard = ctr.blackboard;
            blackboard.Erase_MoveTo();
            blackboard.Erase_JoystickCmd();
            blackboard.Erase_JoystickCmdEnd();
            ctr.Clear();
            ctr.GetCmd().Reset();
            ctr.FreezeInput(0f);
            fsm.TransTo((uint)EntityState.Idle);
            ctr.host.Update(0f);
        }

        /// <summary>
        /// Passes 16 with the 2D position to the navigator's dead-zone check.
        /// </summary>
        public bool IsInDeadZone()
        {
            Navigator navigator = scene.navigator;
            return navigator.IsInDeadZone(position2d, 16);
        }

        /// <summary>
        /// On a planes map it first waits up to 10 seconds, in one-second steps, for the scene to
        /// switch to a non-planes map, then one more frame. It then clears selection, freezes for 2
        /// seconds and asks the server to move the player to a revive point.
        /// </summary>
        IEnumerator _EscapeFromDeadZone(Cfgmapsetting mapInfo)
        {
            if (mapInfo.GetMapType() == TMapType.Planes)
            {
                for (int i = 0; i < 10; i++)
                {
                    var mInfo = scene == null ? null : Cfgmapsetting.Get(scene.mapId);
                    if (mInfo != null && mInfo.GetMapType() != TMapType.Planes)
                    {
                        break;
                    }
                    yield return new WaitForSeconds(1f);
                }

                yield return new WaitForEndOfFrame();
            }
            
            //clear selection.
            ClearCurrentSelection();

            Freeze(2f);
            Networker.Instance.SendMessage(new U2GS_ResetPosToRevivePt());
            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Returns false outside a dead zone or without map config. On a planes map a leave request
        /// is sent at most once per 15 seconds of real time; within the cooldown it logs and
        /// returns false without starting the escape. Otherwise the escape coroutine starts and it
        /// returns true.
        /// </summary>
        public bool QueryEscapeFromDeadZone()
        {
            if (!IsInDeadZone())
            {
                return false;
            }

            var pos = this.position2d;
            ULogFile.sharedInstance.Log("QueryEscapeFromDeadZone, at x = {0}, z = {1}, mapId = {2}", pos.x, pos.y, this.scene.mapId);

            Cfgmapsetting mapInfo = Cfgmapsetting.Get(scene.mapId);
            if (mapInfo != null)
            {
                if (mapInfo.GetMapType() == TMapType.Planes)
                {
                    if (Time.realtimeSinceStartup - _LastLeavePlanesQueryTime > 15f)
                    {
                        _LastLeavePlanesQueryTime = Time.realtimeSinceStartup;
                        //在传送中，处理steam包永远收不到的问题
                        U2GS_LeaveCopyMap req = new U2GS_LeaveCopyMap();
                        Networker.Instance.SendMessage(req);
                    }
                    else
                    {
                        ULogFile.sharedInstance.LogError("QueryEscapeFromDeadZone is cold down, try later.");   
                        return false;
                    }
                }

                Root.coro.StartCoroutine(_EscapeFromDeadZone(mapInfo));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Logs the dead actor code with game time, then defers to the base handler.
        /// </summary>
        public override void OnHandleDeadMessage(GS2U_Dead msg)
        {
            ULogFile.sharedInstance.LogEx("RunningLog", "Local player dead: {0}, time:{1}", msg.m_deadActorCode, Time.time);
            base.OnHandleDeadMessage(msg);
        }

        //通过职业判断该角色的能量类型
        public AllBattleProp GetEnergyType()
        {
            // Careers not listed return UNDEFINE.
            var career = props.GetBaseProp<int>(RolebaseAttribute.Career);

            switch (career)
            {
                case (int)TCareer.Knight:           //圣骑士
                    return AllBattleProp.Maxholypower;
                case (int)TCareer.Witch:            //法师
                    return AllBattleProp.Maxmagicpower;
                case (int)TCareer.Priest:           //牧师
                    return AllBattleProp.Maxshadowpower;
                case (int)TCareer.Hunter:           //战士
                    return AllBattleProp.Maxragepower;
                case (int)TCareer.Engineer:         //机甲师
                    return AllBattleProp.MaxMechanicPower;
                default:
                    return AllBattleProp.UNDEFINE;
            }

        }

        /// <summary>
        /// Leaves boss view when the camera is still in boss view but CheckBossMode reports false.
        /// </summary>
        public void CheckBossView()
        {
            var cameraCtrl = Scene.GetCameraControl();
            if (cameraCtrl != null)
            {
                var curView = cameraCtrl.curViewType;
                if (!cameraCtrl.CheckBossMode() && curView == ViewType.VIEW_BOSS_MODE)
                {
                    cameraCtrl.ClearBossView();
                }
            }
        }
	}
}
