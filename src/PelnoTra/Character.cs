using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using UniScene;
using PelnoTra.PFSM;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// A living entity: it has properties (hp, level, ...), buffs, skills, a death state and
    /// parallel states (pfsm). Players, npcs, monsters, pets and carriers are characters.
    /// </summary>
    public class Character : Entity
    {
        /// <summary>What the scene signal slot_RoleDead carries about a death.</summary>
        public class DeadInfo : Network.Messages.DeadInfo
        {
        }

        protected BuffCache m_buffCache;
        protected SkillCache m_skillCache;
        protected NetMsgCache m_netMsgCache = new NetMsgCache();
        protected List<Pet> m_petList = new List<Pet>();
        protected int m_lifeIndex;
        protected Vector2 m_latestServerStandPosition;
        protected float m_direction;

        public bool m_mountAsPassenger;
        public DeadInfo deadDetail;
        public float logicScale = 1f;
        public float bodyScale = 1f;

        public int id { get { return m_id; } }
        public BuffCache buffCache { get { return m_buffCache; } }
        public SkillCache skillCache { get { return m_skillCache; } }
        public NetMsgCache netMsgCache { get { return m_netMsgCache; } }
        public List<Pet> petList { get { return m_petList; } }
        public int lifeIndex { get { return m_lifeIndex; } }
        public Vector2 latestServerStandPosition { get { return m_latestServerStandPosition; } }

        /// <summary>The body model, or null while it is not loaded.</summary>
        public Transform model { get { return skin != null ? skin.GetSkin(SkinComponentsType.Body) : null; } }

        /// <summary>The states every character has; players add theirs (SetupStates).</summary>
        protected override void SetupStates(EntityFSM fsm)
        {
            base.SetupStates(fsm);
            fsm.AddState(new Move());
            fsm.AddState(new PlayerFSM.MoveStop());
            fsm.AddState(new SimpleMove());
            fsm.AddState(new Dash());
            fsm.AddState(new Dead());
            fsm.AddState(new SimpleDead());
            fsm.AddState(new SimpleBeAttacked());
            fsm.AddState(new OutControl());
            fsm.AddState(new Rest());
            fsm.AddState(new Prepare());
            fsm.AddState(new UseSkill(EntityState.UseSkill));
            fsm.AddState(new UseSkill(EntityState.Spell));
        }

        protected override bool InitializeComponent()
        {
            m_buffCache = new BuffCache();
            m_buffCache.Owner = this;
            m_skillCache = new SkillCache();
            m_skillCache.SetOwner(this);
            return base.InitializeComponent();
        }

        protected override bool ReInitializeCustom()
        {
            if (m_buffCache == null)
            {
                m_buffCache = new BuffCache();
                m_buffCache.Owner = this;
            }
            if (m_skillCache == null)
            {
                m_skillCache = new SkillCache();
                m_skillCache.SetOwner(this);
            }
            return base.ReInitializeCustom();
        }

        /// <summary>Applies the properties of a server sync.</summary>
        public virtual void SyncInfo(RoleLoader.EntityInfo info)
        {
            if (info == null) return;
            props.SetBaseProp(RolebaseAttribute.Code, info.m_code);
            if (!string.IsNullOrEmpty(info.m_name))
                props.SetBaseProp(RolebaseAttribute.Name, info.m_name);
            RayCastToGroundXOZ(new Vector2(info.m_x, info.m_z));
            SetDirection(info.GetDirection(), false, false);
        }

        // ------------------------------------------------------------------ death

        public virtual bool IsDead()
        {
            if (fsm == null) return false;
            EntityFState st = fsm.GetCurrentState();
            if (st == null) return false;
            uint id = st.GetId();
            return id == (uint)EntityState.Dead || id == (uint)EntityState.Death || id == (uint)EntityState.SimpleDead;
        }

        public virtual bool IsDeadOrSleep()
        {
            return IsDead();
        }

        /// <summary>A new life begins (revive): caches keyed on the old life are dropped.</summary>
        public void IncreaseLifeIndex()
        {
            ++m_lifeIndex;
            m_netMsgCache.ClearAll();
        }

        public virtual void OnHandleDeadMessage(GS2U_Dead msg)
        {
            DeadInfo info = new DeadInfo();
            info.m_killerCode = (ulong)msg.m_killerCode;
            info.m_killerName = msg.m_killerName;
            deadDetail = info;
            CtrCmd cmd = SimplePool<CtrCmd>.sharedInstance.Allocate();
            using (DataWriter writer = cmd.CreateWriter())
            {
                writer.Write<bool>(false);
            }
            if (fsm != null)
                fsm.TryTransTo(EntityState.Dead, cmd);
        }

        /// <summary>The server kills the character at once, without the dying animation.</summary>
        public virtual void OnHandleForceDead(GS2U_ForceDeadNow msg)
        {
            CtrCmd cmd = SimplePool<CtrCmd>.sharedInstance.Allocate();
            using (DataWriter writer = cmd.CreateWriter())
            {
                writer.Write<bool>(true);
            }
            if (fsm != null)
                fsm.TryTransTo(EntityState.Dead, cmd);
        }

        public virtual void OnHandleSleep(GS2U_ForceDeadNow msg, bool sleep)
        {
            OnHandleForceDead(msg);
        }

        /// <summary>Called when the dead state has played out.</summary>
        public virtual void OnDeadResponse()
        {
            if (buffCache != null)
                buffCache.HandleDisplay(false);
        }

        // ------------------------------------------------------------------ parallel states

        /// <summary>Whether parallel state `goal` may be added while `current` is active.</summary>
        public virtual bool IsPTransAble(uint current, uint goal)
        {
            return current != goal;
        }

        /// <summary>Whether `goal` replaces `current` when added (they cannot coexist).</summary>
        public virtual bool IsPMutex(uint current, uint goal)
        {
            return false;
        }

        public virtual StateBase CreateSateByID(uint id)
        {
            return StateBase.Create(id);
        }

        // ------------------------------------------------------------------ skills, buffs

        public virtual SkillComponent GetSkillCompent()
        {
            return null;
        }

        /// <summary>
        /// The walking path from this character to target, stopping range metres short of it.
        /// warningPos becomes the last reachable point when the way is blocked (path is then
        /// the part up to it). True when the target itself is reached.
        /// </summary>
        public bool SearchPath(Vector3 target, float range, ref Vector3 warningPos, out List<Vector2> path)
        {
            path = null;
            if (scene == null || scene.navigator == null)
                return false;
            Vector2 from = position2d;
            Vector2 to = new Vector2(target.x, target.z);
            if (range > 0f && Vector2.Distance(from, to) > range)
                to -= (to - from).normalized * range;
            path = scene.navigator.GetPath(from, to);
            if (path != null)
                return true;
            Vector2 hit;
            scene.navigator.Raycast2d(from, to, out hit);
            warningPos = new Vector3(hit.x, target.y, hit.y);
            path = new List<Vector2> { from, hit };
            return false;
        }

        public virtual void UpdateSkillStatus(uint skillId)
        {
        }

        public virtual ulong GetForce(bool isAll = false)
        {
            ulong val = props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PlayerForce);
            if (isAll)
                val += props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PetForce);
            return val;
        }

        /// <summary>Shows the hp change a buff tick caused.</summary>
        public virtual void OnHandleBuffResult(BuffHurtData info)
        {
            if (info == null) return;
            // The GS2U_BuffHurt handler has stored the hp and its percent; m_disHpPer is the change
            // of the percent, which the percent shown (PerformanceHpPer) takes now the hurt shows.
            if (info.m_hpPerent != 0xff)
                props.SetBaseProp(RolebaseAttribute.PerformanceHpPer, info.m_disHpPer, true);
        }

        public void UpdateLatestServerStandPosition(Vector2 pos)
        {
            m_latestServerStandPosition = pos;
        }

        /// <summary>Speed factor of the move animation: the move speed over the base move speed.</summary>
        public float GetCurrentMoveAnimSpeedScale()
        {
            float baseSpeed = props.GetBaseProp<float>(RolebaseAttribute.BaseMoveSpeed);
            float speed = props.GetBattleProp(AllBattleProp.PriProp_MoveSpeed);
            if (baseSpeed <= 0 || speed <= 0) return moveSpeedScale;
            return speed / baseSpeed * moveSpeedScale;
        }

        /// <summary>Faces the direction given in degrees around the y axis.</summary>
        public void ResetDirection(float degree = float.NaN)
        {
            if (float.IsNaN(degree))
                degree = m_direction;
            m_direction = degree;
            if (transform != null)
                transform.rotation = Quaternion.Euler(0, degree, 0);
        }

        // ------------------------------------------------------------------ equipment

        /// <summary>Whether an item of this sort goes to an equipment slot.</summary>
        public static bool CheckNeedEquipType(byte sortId)
        {
            return Enum.IsDefined(typeof(EquipmentDefine.EquipmentType), (int)sortId);
        }

        public virtual void Equip(EquipmentDefine.EquipmentType type, int equipId)
        {
            props.SetBaseProp((RolebaseAttribute)((int)RolebaseAttribute.__EquipmentIDBegin + (int)type), equipId);
        }

        public virtual void UnEquip(EquipmentDefine.EquipmentType type)
        {
            Equip(type, 0);
        }

        public virtual void EquipFashion(EquipmentDefine.FashionEquipType type, int fashionId)
        {
            props.SetBaseProp((RolebaseAttribute)((int)RolebaseAttribute.FashionClothes + (int)type), fashionId);
        }

        // ------------------------------------------------------------------ selection, actions

        protected Entity m_curSelectedTarget;

        public Entity GetCurSelectedTarget()
        {
            if (m_curSelectedTarget != null && m_curSelectedTarget.gameObject == null)
                m_curSelectedTarget = null;
            return m_curSelectedTarget;
        }

        public void SetCurSelectedTarget(Entity target)
        {
            if (m_curSelectedTarget == target) return;
            if (m_curSelectedTarget != null)
            {
                m_curSelectedTarget.Deselect();
                OnDeselectTarget(m_curSelectedTarget);
            }
            m_curSelectedTarget = target;
            if (target != null)
            {
                target.Select();
                OnSelectTarget(target);
            }
            // The local player's target shows in the main screen's target head and the HUD.
            if (IsLocalPlayer())
            {
                MainPanel.SetTargetHead(target as Character);
                Game.Sig.player.emit_PlayerTargetChanged(target != null ? target.code : 0);
            }
        }

        /// <summary>Direction (x, 0, z) to the selected target, or the facing direction without one.</summary>
        public Vector3 GetCurSelectedTargetDirectionXOZ(SlotTool.Slot slot = SlotTool.Slot.FRONT)
        {
            Entity t = GetCurSelectedTarget();
            Vector2 d = t != null ? t.position2d - position2d : GetFacingDirection2d();
            if (d.sqrMagnitude < 1e-6f) d = GetFacingDirection2d();
            d.Normalize();
            return new Vector3(d.x, 0, d.y);
        }

        /// <summary>Whether the current state lets the character take action `id` now.</summary>
        public bool IsActionEnable(ActionCmdId id)
        {
            if (IsDead()) return false;
            return IsTransAble(ActionCmdIdToState.GetTargetState(id));
        }

        /// <summary>Dashes to the ground point `end`; false while the fsm refuses the dash.</summary>
        public bool Action_Dash(Vector2 end)
        {
            if (!IsTransAble(EntityState.Dash))
                return false;
            SetTargetPosition(BaseScene.GetTerrainPosition(end.x, end.y));
            return fsm.TryTransTo(EntityState.Dash);
        }

        /// <summary>Sits down to rest (idle for long).</summary>
        public bool DoRest()
        {
            return fsm != null && fsm.TryTransTo(EntityState.Rest);
        }

        /// <summary>
        /// Shows an attack result of one of this character's skills on its target (unless already
        /// shown, `excuted`): the target's shown hp percent moves by the change. The GS2U_AttackResult
        /// handler (Scene.ProcessAttackResult) has stored both sides' hp.
        /// </summary>
        public void OnHandleAttackResult(GS2U_AttackResultEx ret, bool excuted)
        {
            if (ret == null || ret.result == null || excuted || scene == null) return;
            GS2U_AttackResultHandled r = ret.result;
            Character target = scene.Find<Character>(r.m_targetCode);
            if (target == null || target.lifeIndex != r.m_targetLifeIndex) return;
            target.props.SetBaseProp(RolebaseAttribute.PerformanceHpPer, (int)r.m_bhp_disPer, true);
        }

        public void OnHandleAttackResult(GS2U_AttackResultEx ret, int excuted)
        {
            OnHandleAttackResult(ret, excuted != 0);
        }

        /// <summary>Whether the current state is `state`.</summary>
        public bool IsXState(EntityState state)
        {
            if (fsm == null) return false;
            EntityFState cur = fsm.GetCurrentState();
            return cur != null && cur.GetId() == (uint)state;
        }

        // ------------------------------------------------------------------ looks

        /// <summary>Shows the reborn ring effect under the character.</summary>
        public void DisplayRebornRing()
        {
            if (vfxPlayer != null)
                vfxPlayer.Play("other/vfx_reborn_ring", true, null, null, LayerUtils.SceneObject, 1f, 1f);
        }

        public void UninstallGoddessShape()
        {
            if (skin != null)
                skin.SetSkinPath(SkinComponentsType.GoddessShape, null);
        }

        public void RemoveAllPassenger()
        {
            for (int i = 0; i < m_passengers.Count; ++i)
            {
                m_passengers[i].m_mountAsPassenger = false;
            }
            m_passengers.Clear();
        }

        protected List<Character> m_passengers = new List<Character>();
        public List<Character> passengers { get { return m_passengers; } }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            if (m_buffCache != null)
                m_buffCache.Tick(elapsedTime);
            if (m_skillCache != null)
                m_skillCache.Tick(elapsedTime);
        }

        public override void Uninitialize()
        {
            m_petList.Clear();
            m_netMsgCache.ClearAll();
            base.Uninitialize();
        }
    }
}
