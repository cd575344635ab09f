using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using PelnoTra.PFSM;
using Common;

namespace UniScene
{
    /// <summary>
    /// Base of every object placed in a scene (players, npcs, monsters, pets, mission objects).
    /// An entity owns a GameObject, a skin (its models), a state machine (fsm), a parallel state
    /// set (pfsm), a command controller and its properties. The scene creates it with
    /// Initialize(scene, info), ticks it with Update and removes it with Uninitialize.
    /// </summary>
    public class Entity
    {
        protected ulong m_code;
        protected int m_id;
        protected GameObject m_gameObject;
        protected EntitySkin m_skin;
        protected EntityFSM m_fsm;
        protected PFSM m_pfsm;
        protected PelnoTra.Scene m_scene;
        protected ActionCmdController m_controller;
        protected RolePropertyComponent m_props;
        protected VFXLODLevel m_vfxLODLevel = VFXLODLevel.Default;
        protected ModelLODLevel m_modelLODLevel = ModelLODLevel.Default;
        protected bool lodImmutable;
        protected bool m_selected;
        protected Transform m_bodyInfoCacheRoot;
        private float m_moveSpeedScale = 1f;
        private bool m_ownsObject;

        bool m_selfLODUpdate = true;

        /// <summary>Whether the scene may change this entity's model LOD by itself.</summary>
        public bool SelfLODUpdateEnabled()
        {
            return m_selfLODUpdate && !lodImmutable;
        }

        public void EnableSelfLODUpdate(bool enable)
        {
            m_selfLODUpdate = enable;
        }
        /// <summary>Weight used to sort entities for model LOD; nearer and more important ones weigh more.</summary>
        public float lodWeight;
        /// <summary>Radius used by the combat logic (target search, attack distance).</summary>
        public float logicBodyRadius = 0.5f;

        public ulong code { get { return m_code; } }
        public int entityId { get { return m_id; } }
        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }
        public EntitySkin skin { get { return m_skin; } }
        public EntityFSM fsm { get { return m_fsm; } }
        public PFSM pfsm { get { return m_pfsm; } }
        public PelnoTra.Scene scene { get { return m_scene; } }
        public ActionCmdController actionCmdController { get { return m_controller; } }
        public RolePropertyComponent props { get { return m_props; } }
        public VFXLODLevel vfxLODLevel { get { return m_vfxLODLevel; } }
        public ModelLODLevel modelLODLevel { get { return m_modelLODLevel; } set { if (!lodImmutable) m_modelLODLevel = value; } }
        public bool isSelected { get { return m_selected; } }

        /// <summary>The skin's body collider (a CharacterController on the body model), or null.</summary>
        public CharacterController body
        {
            get
            {
                if (m_skin == null) return null;
                Transform t = m_skin.GetSkin(SkinComponentsType.Body);
                return t != null ? t.GetComponent<CharacterController>() : null;
            }
        }

        public VFXPlayer vfxPlayer { get { return m_skin != null ? m_skin.vfxPlayer : null; } }

        /// <summary>Root under which the body's slots are looked up; the body model when loaded, else the entity root.</summary>
        public Transform transBodyInfoCacheRoot
        {
            get
            {
                if (m_bodyInfoCacheRoot != null) return m_bodyInfoCacheRoot;
                if (m_skin != null)
                {
                    Transform b = m_skin.GetSkin(SkinComponentsType.Body);
                    if (b != null) return b;
                }
                return transform;
            }
        }

        public float moveSpeedScale
        {
            get { return m_moveSpeedScale; }
            set { m_moveSpeedScale = value; }
        }

        /// <summary>Puts the entity at `pos` (on the ground).</summary>
        public void SetPosition(Vector3 pos)
        {
            position = BaseScene.GetTerrainPosition(pos.x, pos.z);
        }

        public Vector3 position
        {
            get { return transform != null ? transform.position : Vector3.zero; }
            set { if (transform != null) transform.position = value; }
        }

        /// <summary>Position on the ground plane: (x, z).</summary>
        public Vector2 position2d
        {
            get { Vector3 p = position; return new Vector2(p.x, p.z); }
            set { Vector3 p = position; position = new Vector3(value.x, p.y, value.y); }
        }

        public Quaternion rotation
        {
            get { return transform != null ? transform.rotation : Quaternion.identity; }
            set { if (transform != null) transform.rotation = value; }
        }

        // ------------------------------------------------------------------ life cycle

        /// <summary>
        /// Creates the entity's GameObject, properties, skin and state machines from the init
        /// info and places it in the scene. Returns false when any step refuses.
        /// </summary>
        public virtual bool Initialize(PelnoTra.Scene scene, EntityInitInfo baseInfo)
        {
            m_scene = scene;
            if (baseInfo != null)
            {
                m_code = baseInfo.m_code;
                m_id = (int)baseInfo.m_id;
            }
            m_props = new RolePropertyComponent(this as Character);
            m_skin = LoadSkin(baseInfo);
            // The skin's root is the entity's object; an entity without a skin gets a plain one.
            m_ownsObject = m_skin == null || m_skin.root == null;
            m_gameObject = m_ownsObject ? new GameObject() : m_skin.root.gameObject;
            m_gameObject.name = GetType().Name + "_" + m_code;
            if (scene != null && scene.entityRoot != null)
                m_gameObject.transform.parent = scene.entityRoot;
            if (baseInfo != null)
                position = BaseScene.GetTerrainPosition(baseInfo.m_x, baseInfo.m_z);

            if (!InitializeComponent())
                return false;
            if (!SetupFSM())
                return false;
            return InitializeCustom(baseInfo);
        }

        /// <summary>
        /// Rebuilds an entity around a GameObject and skin kept from the previous scene
        /// (see LPersistentData), at the ground position wp.
        /// </summary>
        public virtual bool ReInitialize(GameObject go, EntitySkin skin, PelnoTra.Scene scene, Vector2 wp, ulong code)
        {
            if (go == null)
                return false;
            m_scene = scene;
            m_code = code;
            m_gameObject = go;
            m_skin = skin;
            // The object stays where it is kept between scenes (the local player's root).
            position = BaseScene.GetTerrainPosition(wp.x, wp.y);
            m_props = (this is LocalPlayer && LPersistentData.props != null) ? LPersistentData.props : new RolePropertyComponent(this as Character);
            m_props.owner = this as Character;
            if (m_skin != null)
                m_skin.SetChangeCallback(OnSkinChange);
            if (!InitializeComponent())
                return false;
            if (!SetupFSM())
                return false;
            return ReInitializeCustom();
        }

        protected virtual EntitySkin LoadSkin(EntityInitInfo baseInfo)
        {
            EntitySkin s = EntitySkinManager.Instance.NewEntitySkin<EntitySkin>(m_id, LayerUtils.SceneObject, false);
            s.SetChangeCallback(OnSkinChange);
            return s;
        }

        protected virtual bool InitializeComponent()
        {
            return true;
        }

        /// <summary>
        /// Creates the entity's machines: the state machine with its states (SetupStates), the
        /// parallel states (pfsm), and the ground machine that turns the controller's commands
        /// into state changes.
        /// </summary>
        protected virtual bool SetupFSM()
        {
            m_fsm = new EntityFSM(this);
            SetupStates(m_fsm);
            m_fsm.SetDefaultStateId(EntityState._Begin);
            m_pfsm = new PFSM();
            m_pfsm.Init(this as Character);
            m_phxFsm = new FSM<PhysicsState>(PhysicsState.None);
            m_phxFsm.AddState(new PhxState_OnGround(this));
            m_phxFsm.SetDefaultStateId(PhysicsState.OnGround);
            m_phxFsm.Init(this);
            return m_fsm.Init(this);
        }

        protected FSM<PhysicsState> m_phxFsm;

        /// <summary>Adds the states of the entity's machine (Idle here).</summary>
        protected virtual void SetupStates(EntityFSM fsm)
        {
            fsm.AddState(new Idle());
        }

        protected virtual bool InitializeCustom(EntityInitInfo baseInfo)
        {
            // The model the init info names (a monster's, an npc's, a pet's) is the skin's body.
            PelnoTra.RoleLoader.EntityInfo info = baseInfo as PelnoTra.RoleLoader.EntityInfo;
            if (m_skin != null && info != null && !string.IsNullOrEmpty(info.GetResourcePath()))
                m_skin.SetSkinPath(SkinComponentsType.Body, info.GetResourcePath());
            return true;
        }

        protected virtual bool ReInitializeCustom()
        {
            return true;
        }

        protected virtual void OnSkinChange(int type, object parm)
        {
            if (type == (int)SkinEventFlag.Component && parm is SkinComponentsType && (SkinComponentsType)parm == SkinComponentsType.Body)
                m_bodyInfoCacheRoot = null;
        }

        public virtual void Uninitialize()
        {
            if (m_fsm != null)
            {
                m_fsm.Destroy();
                m_fsm = null;
            }
            if (m_pfsm != null)
            {
                m_pfsm.Destroy();
                m_pfsm = null;
            }
            if (m_phxFsm != null)
            {
                m_phxFsm.Destroy();
                m_phxFsm = null;
            }
            if (m_skin != null)
            {
                // Unloading the skin destroys its root, which is the entity's object.
                EntitySkinManager.Instance.UnLoad(m_skin);
                m_skin = null;
            }
            else if (m_gameObject != null && m_ownsObject)
            {
                // A skin handed over to LPersistentData keeps its root alive for the next scene.
                UnityEngine.Object.Destroy(m_gameObject);
            }
            m_gameObject = null;
            m_scene = null;
        }

        public virtual void Update(float elapsedTime)
        {
            if (m_controller != null)
                m_controller.Update(elapsedTime);
            if (m_phxFsm != null && m_controller != null)
                m_phxFsm.Update(elapsedTime);
            if (m_fsm != null)
                m_fsm.Update(elapsedTime);
            if (m_pfsm != null)
                m_pfsm.Update(elapsedTime);
        }

        // ------------------------------------------------------------------ queries

        public virtual bool IsLocal() { return false; }
        public virtual bool IsLocalPlayer() { return false; }

        /// <summary>Whether the entity may move from state `from` to state `to`; any move is allowed by default.</summary>
        public virtual bool IsTransAble(uint from, uint to)
        {
            return true;
        }

        /// <summary>Whether the current state lets the entity enter state `to` now.</summary>
        public bool IsTransAble(uint to)
        {
            if (m_fsm == null) return false;
            EntityFState cur = m_fsm.GetCurrentState();
            if (cur == null) return true;
            return cur.IsTransAble(to) && IsTransAble(cur.GetId(), to);
        }

        public bool IsTransAble(EntityState to)
        {
            return IsTransAble((uint)to);
        }

        /// <summary>Messages sent to the entity by the scene; returns whether it was handled.</summary>
        public virtual bool HandleGameMessage(Message msg)
        {
            return false;
        }

        // ------------------------------------------------------------------ selection

        public void Select()
        {
            if (m_selected) return;
            m_selected = true;
            OnSelect();
        }

        public void Deselect()
        {
            if (!m_selected) return;
            m_selected = false;
            OnDeselect();
        }

        protected virtual void OnSelect() { }
        protected virtual void OnDeselect() { }
        protected virtual void OnSelectTarget(Entity target) { }
        protected virtual void OnDeselectTarget(Entity target) { }

        // ------------------------------------------------------------------ placement

        /// <summary>Turns the entity to face `dir` on the ground plane.</summary>
        public void SetDirection(Vector3 dir, bool smooth, bool sync)
        {
            if (transform == null) return;
            dir.y = 0;
            if (dir.sqrMagnitude < 1e-6f) return;
            transform.rotation = Quaternion.LookRotation(dir.normalized);
        }

        public void SetDirection2d(Vector2 dir, bool smooth, bool sync)
        {
            SetDirection(new Vector3(dir.x, 0, dir.y), smooth, sync);
        }

        public void LookAtPosition(Vector3 target, bool smooth)
        {
            SetDirection(target - position, smooth, false);
        }

        /// <summary>Facing direction on the ground plane, normalised.</summary>
        public Vector2 GetFacingDirection2d()
        {
            if (transform == null) return new Vector2(0, 1);
            Vector3 f = transform.forward;
            Vector2 d = new Vector2(f.x, f.z);
            return d.sqrMagnitude > 1e-6f ? d.normalized : new Vector2(0, 1);
        }

        public float GetDistance2d(Vector2 pos)
        {
            return (position2d - pos).magnitude;
        }

        public float GetSqrDistance2d(Vector2 pos)
        {
            return (position2d - pos).sqrMagnitude;
        }

        public float GetSqrDistance2d(ref Vector2 pos)
        {
            return (position2d - pos).sqrMagnitude;
        }

        /// <summary>Moves the entity to the ground point at (x, z).</summary>
        public void RayCastToGroundXOZ(Vector2 pos)
        {
            position = BaseScene.GetTerrainPosition(pos.x, pos.y);
        }

        public void RayCastToGround(Vector3 pos)
        {
            position = BaseScene.GetTerrainPosition(pos.x, pos.z);
        }

        /// <summary>The main animation player of the skin (the mount's rider part when mounted).</summary>
        public AnimationPlayer animation { get { return m_skin != null ? m_skin.mainAnimationPlayer : null; } }

        /// <summary>Root under which model slots (effects, hud) are looked up.</summary>
        public Transform transModelInfoCacheRoot { get { return transBodyInfoCacheRoot; } }

        protected Vector3 m_targetPosition;
        public Vector3 targetPosition { get { return m_targetPosition; } }

        /// <summary>Sets the point a move state walks to.</summary>
        public void SetTargetPosition(Vector3 pos)
        {
            m_targetPosition = pos;
        }

        /// <summary>Sets the ground point (x, z) a move state walks to.</summary>
        public void SetTargetPosition(Vector2 pos)
        {
            m_targetPosition = BaseScene.GetTerrainPosition(pos.x, pos.y);
        }

        /// <summary>Stops (true) or resumes (false) every animation of the skin.</summary>
        public void FreezeAnimation(bool freeze)
        {
            AnimationPlayer ap = animation;
            if (ap != null)
                ap.SetCurrentSpeed(freeze ? 0f : 1f);
        }

        /// <summary>Plays an animation on the body skin.</summary>
        public bool Play(string anim, WrapMode mode = WrapMode.Default, bool crossFade = true, float fadeLength = 0.2f, float speed = 1.0f, float normalizedTime = 0f)
        {
            if (m_skin == null)
                return false;
            return m_skin.Play(anim, mode, crossFade, fadeLength, speed, normalizedTime);
        }
    }
}
