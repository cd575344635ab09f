/*
 * Scene entity for collectable and usable mission objects. Initialization records the config id,
 * then SyncInfo sets the direction and the body model path. When the skin changes, the object
 * registers with CopyHintPanel and, for collect mode 1, turns the body into a trigger carrying
 * collect info. IfCanGetItem decides from the config type whether collection is allowed,
 * SetUseState toggles a looping highlight effect and the raycast layer, and selection plays a ring
 * sized by the body radius. Collection and UseableObject differ only in the mission target type
 * they store.
 */
using UnityEngine;
using UniScene;
using System;
using PelnoTra.VFX;
using Network.Messages;
using PelnoTra;
using Database;

namespace PelnoTra
{
    public class MissionObject : UniScene.Object
    {
        private const string MissObjEffectPath = "other/vfx_26_21";

        protected int m_id = 0;
        protected int m_targetType;

        /// <summary>
        /// When set, Update checks the player's distance every m_interval_time seconds of unscaled
        /// time, with m_time accumulating the elapsed time.
        /// </summary>
        bool is_dis_collet = false;
        float m_time = 0;
        float m_interval_time = 0.2f;

        /// <summary>
        /// Collection distance in world units for CheckCrashCollect, and the effect it plays on
        /// success; an empty name plays nothing.
        /// </summary>
        float m_fdis = 2.8f;
        string m_fvfx = "";

        private class State : ObjectState
        {
            public State(StateId id)
                : base((uint)id) { }
        };

        private enum StateId
        {
            Normal = 1,
            Growing = 2,
            Vanishing = 3,
            Delete = 4,
        };

        /// <summary>
        /// Packs id into the high 16 bits and anim into the low 16; id 3 and anim 5 give 196613,
        /// which UnpackId splits back. anim must fit in 16 bits or it spills into id.
        /// </summary>
        static int PackIdAnim(int id, int anim) { return (id << 16) | (anim); }
        static int UnpackId(int mask, out int anim) { anim = mask & ((1 << 16) - 1); return (mask >> 16); }


        protected uint m_effectId = 0;

        public bool SetAnimStatus(int animId)
        {
            return false;
        }

		/// <summary>
		/// Passes a non-null model to Common.UnityUtils.Reset and to common initialization on the
		/// UnselectableObj layer.
		/// </summary>
		static void PostLoadModelInit(Transform model)
		{
			if (model != null)
			{
				Common.UnityUtils.Reset(model);
				GameAssetsLoader.InitCommonWithLayer(model, LayerUtils.UnselectableObj, (UniScene.ModelComponent)0x31);
			}
		}

        // Entity
        protected override EntitySkin LoadSkin(EntityInitInfo baseInfo)
        {
            // Stores the config id. A skin is created only for MissObjInfo input; otherwise null
            // is returned.
            m_id = (int)baseInfo.m_id;

            Cfgobject missInfo = Cfgobject.Get(m_id);

            EntitySkin skin = null;

            RoleLoader.MissObjInfo info = baseInfo as RoleLoader.MissObjInfo;
            if (info != null)
            {
                skin = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(entityId, LayerUtils.MissionObjection, false);
                skin.SetChangeCallback(OnSkinChange);
            }

            return skin;
        }

        protected override void OnSkinChange(int type, object parm)
        {
            base.OnSkinChange(type, parm);

            // Each skin change adds the object to CopyHintPanel again.
            CopyHintPanel.Add(this);

            Cfgobject info = Cfgobject.Get(m_id);

            // For collect mode 1, the body becomes a trigger. The CharacterController is disabled,
            // a ColliderCollect and a trigger BoxCollider are added if missing, and the collider
            // is given this object's code, id and the config's collect_sfx.
            if (skin != null && skin.HasSkin(UniScene.SkinComponentsType.Body) && info != null && info.collect_mode == 1)
            {
                Transform body = skin.GetSkin(UniScene.SkinComponentsType.Body);
                CharacterController cc = body.gameObject.GetComponent<CharacterController>();
                if (cc != null)
                    cc.enabled = false;

                ColliderCollect collecot = body.gameObject.GetComponent<ColliderCollect>();
                {
                    if (collecot == null)
                        collecot = body.gameObject.AddComponent<ColliderCollect>();
                }


                BoxCollider box = body.gameObject.GetComponent<BoxCollider>();
                {
                    if (box == null)
                        box = body.gameObject.AddComponent<BoxCollider>();
                }

                if (!box.isTrigger)
                {
                    box.isTrigger = true;
                }


                ColliderCollect.CollectInfo collectinfo = 
                    new ColliderCollect.CollectInfo(m_code, (uint)m_id, info.collect_sfx);

                collecot.SetInfo(collectinfo);
            }
        }

        /// <summary>
        /// The check runs on the frame after m_time exceeds the interval. Subtracting rather than
        /// zeroing keeps leftover time for the next interval.
        /// </summary>
        public override void Update(float elapsedTime)
        {
            if (is_dis_collet)
            {
                if (m_time > m_interval_time)
                {
                    CheckCrashCollect();
                    m_time -= m_interval_time;
                }

                m_time += Time.unscaledDeltaTime;
            }
        }

        /// <summary>
        /// Within m_fdis of the local player, this sends the collect request and plays the effect.
        /// It repeats on every check while the player stays in range.
        /// </summary>
        void CheckCrashCollect()
        {
            LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
            if (local != null)
            {
                Vector3 playerpos = local.transform.position;
                Vector3 pos = this.transform.position;

                float dis = Vector3.Distance(playerpos, pos);
                if (dis < m_fdis)
                {
                    SendMessage();

                    ShowGetVFX(m_fvfx);
                }
                      
            }
        }

        void SendMessage()
        {
            U2GS_CollectObj msg = new U2GS_CollectObj();
            msg.m_code = this.code;
            Network.Networker.Instance.SendMessage(msg);
        }

        // 显示吉祥物品获取特效
        void ShowGetVFX(string vfxname)
        {
            if (!string.IsNullOrEmpty(vfxname))
            {
                VFXManager vfxMgr = Singleton<VFXManager>.Instance;
                vfxMgr.PlayAt(vfxname, transform.position,
                              LayerUtils.SceneObject, null, 1f, 1f, true);
            }
        }

        protected override bool InitializeCustom(EntityInitInfo baseInfo)
        {
            // 默认LOD
            m_vfxLODLevel = VFXLODLevel.Default;

            // baseInfo must be a MissObjInfo because it is dereferenced directly. m_id is set
            // before the base call, and SyncInfo runs after it and uses the skin.
            RoleLoader.MissObjInfo info = baseInfo as RoleLoader.MissObjInfo;
            m_id = (int)info.m_id;

            base.InitializeCustom(baseInfo);
            SyncInfo(info);

            return true;
        }

        // 从xml状态数据表 加载的状态，得到初始化状态
        public void SyncInfo(RoleLoader.MissObjInfo initInfo)
        {
            SetDirection(initInfo.GetDirection(), false, false);

            skin.SetSkinPath(UniScene.SkinComponentsType.Body, initInfo.GetResourcePath());
        }

        //判断 检查任务是否需要触发。 共权限校检工作。
        public bool IfCanGetItem()
        {
            // Config types listed here allow collection unconditionally, grab-flag and grab-buff
            // types only while activity 13 is open, and CrossServe1Type only for the object
            // configured for the player's camp. A missing config or an unlisted type returns
            // false.
            Cfgobject cfgobj = Cfgobject.Get(m_id);
            if (null != cfgobj)
            {
                switch ((CollectType)cfgobj.type)
                {
                    ///// 无条件采集  采集道具
                    case CollectType.DropItemType:
                        {
                            return true;
                        }
                        //攻城战佛郎机炮的采集
                    case CollectType.GuildCannonType:
                        {
                            return true;
                        }
                    //跨服, 宝箱采集
                    case CollectType.CrossServe2Type:
                        {
                            return true;
                        }
                    //跨服，部落炮的采集
                    case CollectType.CrossServe3Type:
                        {
                            return true;
                        }

                    case CollectType.GuildResident:
                        {
                            return true;
                        }

                    //跨服，跨服霸主活动进度条任务活动的物体采集
                    case CollectType.GuildResidentCollect:
                        {
                            return true;
                        }

                    //跨服， 跨服霸主活动 龙珠采集（驱动功能采集）
                    case CollectType.GuildBattle:
                        {
                            return true;
                        }
                    //跨服， 跨服霸主活动 雪人采集
                    case CollectType.GuildSnowCollect:
                        {
                            return true;
                        }

                    case CollectType.GuildGrabFlag:
                        {
                            return Cfgactivity.IsOpenActivity(13);
                        }
                    case CollectType.GuildGrabBuff:
                        {
                            return Cfgactivity.IsOpenActivity(13);
                        }
                    case CollectType.CrossServe1Type:
                        {
                            RolePropertyComponent compProp = LPersistentData.props;
                            if (compProp != null)
                            {
                                // Camp 2 maps to index 0 and any other camp to 1, so camp 2 with
                                // battle_war_Object [501, 502] allows only id 501. If props are
                                // absent or the array is missing or too short, the object is
                                // allowed.
                                int _camp = compProp.GetBaseProp< int >( RolebaseAttribute.Camp ) == 2 ? 0 : 1;
                                int[] objs = Cfgglobalsetup.GetIntArray( "battle_war_Object" );

                                if (objs != null && objs.Length > 0 && _camp < objs.Length)
                                {
                                    if( cfgobj.id != objs[_camp])
                                        return false;
                                }
                            }
                            // 没有对应阵营的采集物
                            return true;
                        }
                }
            }
            // 非无条件采集
            return false;

        }
        //主要用于标记身上有什么任务。
        public bool IsMissionObject()
        {
            return false;
        }

        //副本出任务可使用的物品
        public bool IsCopyUseObject()
        {
            // If no CopyProcessPanel is found the result is false; otherwise the panel decides by
            // config id.
            CopyProcessPanel panel = Common.UIManager.Instance.FindUISceneByType<CopyProcessPanel>( false );
            return panel != null && panel.IsCopyUseObject( m_id );
        }

        public void SetUseState(bool canUse)
        {
            if (canUse)
                SetCanUse();
            else
                SetCanNotUse();
        }

        /// <summary>
        /// Stops any earlier highlight before playing a looped one, so only one runs, and puts the
        /// object on the MissionObjection layer; SetCanNotUse stops it and moves to IgnoreRaycast.
        /// </summary>
        public void SetCanUse()
        {
            if (m_effectId != 0)
            {
                vfxPlayer.Stop(m_effectId);
            }
            m_effectId = vfxPlayer.Play(MissObjEffectPath, true);

            transform.gameObject.layer = UniScene.LayerUtils.MissionObjection;
        }

        public void SetCanNotUse()
        {
            vfxPlayer.Stop(m_effectId);
            m_effectId = 0;
            transform.gameObject.layer = UniScene.LayerUtils.IgnoreRaycast;
        }

        /// <summary>
        /// Falls back to 1 when the skin or its body is missing.
        /// </summary>
        public float logicBodyRadius
        {
            get
            {
                if (m_skin == null)
                {
                    return 1;
                }

                if (!m_skin.body)
                {
                    return 1;
                }

                return m_skin.body.radius;
            }
        }

        protected override void OnDeselect()
        {
            vfxPlayer.Stop(PlayerController.selectedVfxId);
        }
        /// <summary>
        /// Stores the ring effect id in the shared PlayerController.selectedVfxId, which OnDeselect
        /// stops. The ring scale comes from the skin root and logicBodyRadius.
        /// </summary>
        protected override void OnSelect()
        {
            PlayerController.selectedVfxId = vfxPlayer.Play("other/vfx_26_2", true, null, null, UniScene.LayerUtils.SceneObject, 1f, DirectionMarkVFX.GetAlliedRingScale(m_skin.root, logicBodyRadius));
        }

        protected override bool SetupFSM()
        {
            // 通过xml采集到的元素， 不含动作组件
            return true;
        }

        /// <summary>
        /// RefleshObject and EnterScene are consumed without reaching the base handler; all other
        /// messages go to the base.
        /// </summary>
        public override bool HandleGameMessage(UniScene.Message msg)
        {
            switch (msg.msgId)
            {
                default:
                    return base.HandleGameMessage(msg);
                case UniScene.MessageId.RefleshObject:
                    return true;
                case UniScene.MessageId.EnterScene:
                    return true;
            }
        }

        public override void Uninitialize()
        {
            base.Uninitialize();
        }

        public int id { get { return m_id; } }
    }

    /// <summary>
    /// Differs from MissionObject only by storing the collect target type; UseableObject stores the
    /// use target type.
    /// </summary>
    public class Collection : MissionObject
    {
        public Collection()
        {
            m_targetType = (int)MissionActionTargetType.Collect;
        }
    }

    public class UseableObject : MissionObject
    {
        public UseableObject()
        {
            m_targetType = (int)MissionActionTargetType.Use;
        }
    }

    /// <summary>
    /// Pairs a model path with a count.
    /// </summary>
    public class ModelPathInfo
    {
        public	string	path;	// 路径
        public	int		num;	// 数量

        public ModelPathInfo(string path, int num)
        {
            this.path	= path;
            this.num	= num;
        }
    }
}
