/*
 * Holds one buff on a character, built from a server BuffInfo and its config rows into duration,
 * effect, particle and announcement settings. BuffCache calls OnBegin either at creation or when
 * the casting skill hits. It then calls OnTick each frame, UpdateBuff on server refreshes and
 * OnEnd on removal. Begin and end attach and detach the slot particle effect, emit skill signals
 * and may queue a text announcement on BuffAnnouncePanel. A static counter shared by all buffs
 * limits how many effects start.
 */
using System;
using Common;
using Network;
using Network.Messages;
using UniScene;
using UniScene.VFX;


namespace PelnoTra
{
    /// <summary>
    /// One damage or heal result, matched to its buff through m_buffUID and passed on to the owning
    /// character.
    /// </summary>
    public class BuffHurtData
    {
        public ulong m_buffUID;
        public uint  m_buffID;
        public float m_value;			// 改变的值
		public int   m_hpPerformance;	//伤害飘血表现， 0:不表现， 1：bp伤1：治疗， 2：出血， 3：中毒
        public byte  m_hpPerent;	    // 如果受伤打断将这个值设为 0xff
        public int   m_disHpPer;	    // 剩余的残血百分比
    };

    public class Buff
    {
		protected Buff(BuffInfo aBuff)
		{
			this.m_id = aBuff.m_id;
			this.m_uid = aBuff.m_uid;
			this.m_skillID = aBuff.m_skillID;
			this.m_serial = aBuff.m_serial;
			this.m_level = aBuff.m_level;
			this.m_layerCount = 1;
		    this.m_vfxAsyncGUID = 0;
			
			Database.Cfgbuff buffCfg = Database.Cfgbuff.Get(this.m_id);
			if (buffCfg != null)
			{
                // A skill whose missile effect value has a length greater than 1 switches the buff
                // to OnSkillHit, so BuffCache begins it from TriggerBuff at the hit instead of at
                // creation.
                this.m_showTime = BuffShowTime.OnCreate;

                // 判断是不是发射型的技能
                Database.Cfgskill skillCfg = Database.Cfgskill.Get((int)aBuff.m_skillID);
                if (skillCfg != null && skillCfg.SkillMissileSfx.Length > 1)
                {
                    this.m_showTime = BuffShowTime.OnSkillHit;
                }

				Database.Cfgbuff cfg = Database.Cfgbuff.Get(aBuff.m_id);
				m_isHole = cfg.ishaloed == 1;
				this.m_remainTime = aBuff.m_remainTime;

				if (m_isHole)
				{
					// Halo buffs keep a remaining time of 0, and OnTick only recomputes positive
					// remaining times, so it stays 0.
					this.m_remainTime = 0;
				}
				else if (cfg != null && cfg.BuffDuration != null && cfg.BuffDuration.Length >= 2)
				{
					// Total time in milliseconds is a base plus a per-level step: [5000, 1000] at
					// level 3 gives 7000.
					this.m_allTime = (double)cfg.BuffDuration[0] + (double)cfg.BuffDuration[1] * (aBuff.m_level - 1);
					
					if (aBuff.m_remainTime > 0)
					{
						// Resumes partway through: with 7000 total and 4000 remaining, run time
						// starts at 3000; with no remaining time it starts at 0.
						this.m_runTime = this.m_allTime - aBuff.m_remainTime;
					}
				}

				this.m_isRemoveDeadth = buffCfg.BuffDeathdel == 1;
				this.m_type = (BuffEffectType)buffCfg.BuffEffect;

				this.m_param[0] = (float)buffCfg.BuffParam1;
				this.m_param[1] = (float)buffCfg.BuffParam2;
				this.m_param[2] = (float)buffCfg.BuffParam3;
				this.m_param[3] = buffCfg.BuffParam4;
	
				m_durationDisplay = buffCfg.DurationDisplay == 1;
				m_icon            = buffCfg.BuffICON;
				m_scale           = buffCfg.SfxScal;
				
				m_vfxId           = 0;
				this.m_sfx        = buffCfg.BuffSfx;
				this.m_slot       = (UniScene.SlotTool.Slot)buffCfg.BuffSfxSlots;

				if (cfg.Announce != 0)
				{
					m_announceCfg = Database.CfgBuffAnnounce.Get(cfg.Announce);
				}

				// Milliseconds to seconds: a delay of 1500 gives 1.5.
				m_delayTime = buffCfg.BuffDelay / 1000f;
			}
		}

		/// <summary>
		/// Marks the buff begun so OnTick starts counting, then attaches the effect and notifies
		/// listeners. Announcement state 1 fires when Msg_time is odd. OnTick uses 2, 3, 6 and 7
		/// for state 2, and OnEnd uses 4 and above for state 3, so Msg_time 5 announces at begin
		/// and at end only. The local player always gets the announcement; other characters only
		/// when msg_target is 1.
		/// </summary>
		public virtual void OnBegin()
		{
			this.m_isBegined = true;

			// 在owner身上播放移动粒子特效
			this.HandlePlayEffect(true);

			Game.Sig.skill.emit_AddBuff(this.Owner, this.m_uid, this.m_id, (float)this.m_remainTime, this.m_durationDisplay);

			if (this.m_announceCfg != null && this.m_announceCfg.Msg_time % 2 == 1)
			{
                // buff to local player
                if (this.Owner.IsLocalPlayer())
				{
					this.ShowBuffAnnounce(1);
				}
                else
                {
                    if (m_announceCfg.msg_target == 1) this.ShowBuffAnnounce(1);
                }
			}
		}

		/// <summary>
		/// Detaches the effect, emits the delete signal and announces state 3 under the same target
		/// rule as OnBegin; isNormalOver is not read here.
		/// </summary>
		public virtual void OnEnd(bool isNormalOver)
		{
			// 在owner身上移动除移动粒子特效
			this.HandlePlayEffect(false);

			Game.Sig.skill.emit_DeleteBuff(this.Owner, this.m_uid);

			if (this.m_announceCfg != null && this.m_announceCfg.Msg_time >= 4)
			{
                // buff to local player
                if (this.Owner.IsLocalPlayer())
				{
					this.ShowBuffAnnounce(3);
				}
                else
                {
                    if (m_announceCfg.msg_target == 1) this.ShowBuffAnnounce(3);
                }
			}
		}

		public virtual void OnTick(float dt)
		{
			if (this.m_isBegined)
			{
				// Run time is kept in milliseconds while dt is in seconds.
				this.m_runTime += dt * 1000;

				// 剩余时间
				if (this.m_remainTime > 0)
				{
					// Truncates to whole milliseconds; once the remaining time reaches 0 or below
					// it is no longer updated.
					this.m_remainTime = (int)(this.m_allTime - this.m_runTime);
				}

                // The announcement interval is in seconds. A zero delay passes on every tick, and
                // the counter runs even without an announcement config.
                m_timeCount += dt;
                if (m_timeCount >= m_delayTime)
                {
				    m_timeCount = 0;

                    if (m_announceCfg != null)
                    {
                        if (this.m_announceCfg.Msg_time == 2 || this.m_announceCfg.Msg_time == 3 ||
                            this.m_announceCfg.Msg_time == 6 || this.m_announceCfg.Msg_time == 7)
                        {
                            // buff to local player
                            if (this.Owner.IsLocalPlayer())
                            {
                                this.ShowBuffAnnounce(2);
                            }
                            else
                            {
                                if (m_announceCfg.msg_target == 1) this.ShowBuffAnnounce(2);
                            }
                        }
                    }
                }
			}
		}

		public virtual void UpdateBuff()
		{
			Game.Sig.skill.emit_UpdateBuff(this.Owner, this.m_uid, this.m_id, (float)this.m_remainTime, this.m_durationDisplay);
		}

		public void HandelCycleData(BuffHurtData aInfo)
		{
			this.Owner.OnHandleBuffResult(aInfo);
		}

		public float[] m_param = new float[4];
		public ulong       m_uid;
		public int         m_id;
        public uint        m_skillID;
		public uint        m_serial;
		public uint        m_level;
		public uint        m_layerCount;
		public bool        m_isBegined;
		public float        m_timeCount;
		public BuffShowTime m_showTime;
		public double      m_remainTime;
		public double      m_runTime;
		public double      m_allTime;
        public float       m_delayTime;
		public bool        m_isHole;
		public bool        m_isRemoveDeadth;
		public BuffEffectType    m_type;
		public int           m_icon;
		public bool          m_durationDisplay;
		public float         m_scale;
		public string        m_sfx;
		public UniScene.SlotTool.Slot m_slot;
        public UInt32        m_vfxId;
        private UInt32       m_vfxAsyncGUID;
        private static UInt32 s_vfxAsyncSeq;
        public BuffCache     OwnerCache;
        /// <summary>
        /// Reads through OwnerCache, which BuffCache sets before OnBegin, so this cannot be used
        /// before the buff is cached.
        /// </summary>
        public Character     Owner
        {
            get
            {
                return OwnerCache.Owner;
            }
        }
		public Database.CfgBuffAnnounce m_announceCfg;

        /// <summary>
        /// Shared by every buff: each effect play adds 0.5 and plays stop once the value exceeds 3.
        /// From 0, seven plays bring it to 3.5, which then blocks further buff effects until the
        /// value is lowered.
        /// </summary>
        public static float buffVfxTemperature;

		/// <summary>
		/// On add, runs a chain of early exits before playing: no effect name, mounted foot slot,
		/// AE skill state on remote players, awakened or missing weapon/body/hand slot, no body
		/// skin, or counter too high. If the entity is ready the effect plays at once; otherwise a
		/// dummy asset is loaded and the effect plays in its callback. On remove, any pending load
		/// is cancelled and the playing effect is stopped.
		/// </summary>
		public virtual void HandlePlayEffect(bool aIsAdd)
		{
			if (this.m_type == BuffEffectType.BuffLimitTimeDance && !this.Owner.IsLocalPlayer())
            {
                return;
            }
			
			if (aIsAdd)
			{
				// A value of "0" in the config counts as no effect.
				if (string.IsNullOrEmpty(this.m_sfx) || this.m_sfx == "0")
				{
                    this.m_vfxId = 0;
                    return;
				}

                try
                {
					Player player = this.Owner as Player;
					if (this.m_slot == UniScene.SlotTool.Slot.foots && (null != player && player.mounted))
					{
						return;
					}
							
					// 游侠的AE技能不播放buff特效（挂点类型不是盾牌）
					if (null != player && !player.IsLocalPlayer() && player.pfsm.IsExistState((uint)FsmStateEnum.AESkill_Strengthen))
					{
						return;
					}

					if (this.m_slot == UniScene.SlotTool.Slot.weapon || this.m_slot == UniScene.SlotTool.Slot.body ||
						this.m_slot == UniScene.SlotTool.Slot.leftHand || this.m_slot == UniScene.SlotTool.Slot.rightHand)
					{
						// 判断是否在武装状态里面，如果是则不再播放身上和左右手指定挂点的BUFF特效，目前身上和双手挂点作为武装的挂点使用
						if (null != player && player.inAwaken)
						{
							return;
						}

						UnityEngine.Transform trans = UniScene.SlotTool.FindSlotTransform(this.Owner.transform, this.m_slot, null);
						if (null == trans)
						{
							return;
						}
					}

					if (!this.Owner.skin.HasSkin(UniScene.SkinComponentsType.Body))
					{
						return;
					}

                    if (buffVfxTemperature > 3)
                    {
                        return;
                    }

                    // 播放Buff特效
                    ModelLODLevel lodLevel;
                    string dummyAssetPath;                 
                    if (UniScene.VFX.VFXHelper.IsEntityReadyToUseVFX(this.Owner, m_sfx, out dummyAssetPath, out lodLevel))
                    {
						buffVfxTemperature += 0.5f;

						UniScene.VFX.VFXHelper.PlayEntitySlotVFX(this.Owner, m_sfx, m_slot, out m_vfxId, true, default(UnityEngine.Vector3?), 1f, m_scale, UniScene.ModelLODLevel.None);
                    }
                    else
                    {
                        // 设置不为隐藏模式，才加载
                        if (lodLevel != ModelLODLevel.Hide)
                        {
                            // Each load takes a new sequence number, and the callback plays only
                            // if the buff still holds it. A removal, which resets the value to 0,
                            // or a newer load therefore makes this callback do nothing.
                            m_vfxAsyncGUID = ++s_vfxAsyncSeq;
                            UInt32 asyncGuid = m_vfxAsyncGUID;
                            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(dummyAssetPath, false, delegate(VFXffect vfx, object[] arr)
                            {
                                // The dummy effect only triggers loading, so it is finished
                                // whether or not this callback is still current.
                                if (vfx != null)
                                {
                                    // 释放Dummy特效
                                    vfx.Finish(false);
                                }
                                if (m_vfxAsyncGUID != asyncGuid)
                                {
                                    return;
                                }
                                m_vfxAsyncGUID = 0;
								buffVfxTemperature += 0.5f;
								UniScene.VFX.VFXHelper.PlayEntitySlotVFX(this.Owner, m_sfx, m_slot, out m_vfxId, true, default(UnityEngine.Vector3?), 1f, m_scale, UniScene.ModelLODLevel.None);

                            } );
                        }
                    }
                }
                catch (System.Exception )
                {
                    // Any exception from the checks or play calls is logged with the effect path
                    // and leaves the buff without an effect.
                    ULogFile.sharedInstance.LogError("Buff VFX resource path: " + m_sfx + " is error!");
                }
            }
			else
			{
                // fix: 避免检查死亡先加载再异常移除的问题（异步able）
                if (m_vfxAsyncGUID != 0)
                {
                    // Cancels a pending load, so its callback, which compares against this value,
                    // skips playing on a buff that has already ended.
                    m_vfxAsyncGUID = 0;
                }

                if (m_vfxId > 0 && null != Owner && null != Owner.vfxPlayer)
                {
                    // The id is cleared only when Stop reports success, so a failed stop keeps the
                    // id for a later call.
                    if (Owner.vfxPlayer.Stop(m_vfxId))
                    {
                        m_vfxId = 0;
                    }
                }
			}
		}

		/// <summary>
		/// Opens the panel if needed and queues the announcement with the owner's name filled into
		/// the message.
		/// </summary>
		public void ShowBuffAnnounce(int state)
		{
			BuffAnnouncePanel panel = UIManager.Instance.FindUISceneByType<BuffAnnouncePanel>(false);
			if (panel == null)
			{
				panel = BuffAnnouncePanel.Open();
			}

			if (panel != null)
			{
				panel.SetInfo(this.m_announceCfg, state, this.Owner.props.GetBaseProp<string>(RolebaseAttribute.Name));
			}
		}
    }
}
