using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using MapElement;

namespace UniScene
{
    /// <summary>
    /// A loaded map: its entities, the scene's message queue (msger), navigation (navigator),
    /// camera and root objects. Load builds it and makes it the active scene
    /// (WorldState.activeScene), Update ticks it, Unload tears it down. The game scene
    /// (PelnoTra.Scene) adds the game's handlers through OnCreate, OnReCreate, OnGameMessage
    /// and OnDestroy.
    /// </summary>
    public class BaseScene : GameWorld
    {
        static readonly Dictionary<ulong, float> s_lodColddown = new Dictionary<ulong, float>();
        /// <summary>Seconds during which a new entity keeps its model LOD.</summary>
        public const float EntityLODColddown = 3f;

        protected EntityContainer m_entities;
        protected int m_mapId;
        protected Transform m_root;
        protected Transform m_entityRoot;
        protected Navigator m_navigator;
        protected SceneGfxController m_gfxController = new SceneGfxController();
        protected List<WayPointNode> m_wayPoints = new List<WayPointNode>();
        protected List<DynamicBlocker> m_blockers = new List<DynamicBlocker>();
        protected Entity m_cameraTarget;
        bool m_loaded;

        public BaseScene()
        {
            m_entities = new EntityContainer(this);
        }

        public EntityContainer entities { get { return m_entities; } }
        public int mapId { get { return m_mapId; } }
        public Transform root { get { return m_root; } }
        public Transform entityRoot { get { return m_entityRoot; } }
        public Navigator navigator { get { return m_navigator; } }
        public Messenger msger { get { return Messenger.sharedInstance; } }
        public SceneGfxController gfxController { get { return m_gfxController; } }
        public Entity cameraTarget { get { return m_cameraTarget; } }
        public bool isLoaded { get { return m_loaded; } }

        /// <summary>The scene camera: the main camera, CameraControl's, which follows the player.</summary>
        public Camera camera { get { return global::CameraControl.Instance.mainCamera; } }

        // ------------------------------------------------------------------ life cycle

        /// <summary>Loads map `id`: builds the roots and navigation, becomes the active scene and runs OnCreate.</summary>
        public bool Load(int id, string sceneName, string levelName, string pathSuffix, string mapInfoSuffix)
        {
            m_mapId = id;
            name = sceneName;
            levelName = levelName ?? sceneName;
            GameObject rootGo = new GameObject("[Scene]" + sceneName);
            m_root = rootGo.transform;
            m_entityRoot = new GameObject("[Entities]").transform;
            m_entityRoot.parent = m_root;
            m_navigator = new Navigator(id, pathSuffix, mapInfoSuffix);
            LoadSceneObjects(levelName, mapInfoSuffix);
            CollectMapElements();
            m_loaded = true;
            return OnCreate();
        }

        /// <summary>
        /// Moves to another map without leaving the scene object (same resources): the old
        /// map's entities, except the local player, are dropped and OnReCreate runs.
        /// </summary>
        public bool Reload(uint id, string sceneName, string levelName, Action onLoadingStart, string pathSuffix, string mapInfoSuffix)
        {
            if (onLoadingStart != null)
                onLoadingStart();
            List<Entity> all = m_entities.GetAll(true);
            for (int i = 0; i < all.Count; ++i)
            {
                if (all[i] != null && !all[i].IsLocalPlayer())
                    m_entities.Remove(all[i].code);
            }
            m_mapId = (int)id;
            name = sceneName;
            if (m_root != null)
                m_root.name = "[Scene]" + sceneName;
            m_navigator = new Navigator((int)id, pathSuffix, mapInfoSuffix);
            LoadSceneObjects(levelName ?? sceneName, mapInfoSuffix);
            CollectMapElements();
            return OnReCreate();
        }

        public void Unload()
        {
            if (!m_loaded)
                return;
            OnDestroy();
            m_entities.Uninitialize();
            m_wayPoints.Clear();
            m_blockers.Clear();
            if (m_root != null)
                UnityEngine.Object.Destroy(m_root.gameObject);
            // The level's objects stay until the next map's load replaces them (LoadSceneObjects), as an
            // engine level stays loaded through a same-resource change (the trial's platform, SceneRoot/pingtai).
            m_sceneObjects = null;
            m_root = null;
            m_entityRoot = null;
            m_loaded = false;
        }

        Transform m_sceneObjects;

        /// <summary>
        /// Places the map's objects (portals, spawn points, npc and gather stubs) from its map info
        /// file under Root's [SceneRoot], replacing those of the previous map.
        /// </summary>
        protected void LoadSceneObjects(string levelName, string mapInfoSuffix)
        {
            Transform sceneRoot = Common.Root.root.Find("[SceneRoot]");
            if (sceneRoot == null)
            {
                sceneRoot = new GameObject("[SceneRoot]").transform;
                sceneRoot.parent = Common.Root.root;
            }
            Transform old = sceneRoot.Find("[SceneObjects]");
            if (old != null)
                UnityEngine.Object.DestroyImmediate(old.gameObject);
            m_sceneObjects = MapElement.MapInfoData.LoadScene(levelName, mapInfoSuffix).transform;
            m_sceneObjects.parent = sceneRoot;
        }

        /// <summary>Finds the map's waypoints and dynamic blockers among the scene's objects.</summary>
        protected void CollectMapElements()
        {
            m_wayPoints.Clear();
            m_blockers.Clear();
            foreach (WayPoint wp in UnityEngine.Object.FindObjectsOfType<WayPoint>())
                m_wayPoints.Add(wp.node);
            foreach (DynamicBlocker b in UnityEngine.Object.FindObjectsOfType<DynamicBlocker>())
                m_blockers.Add(b);
        }

        protected virtual bool OnCreate() { return true; }
        protected virtual bool OnReCreate() { return true; }
        protected virtual void OnDestroy() { }

        /// <summary>A message posted to the scene (see Messenger); returns whether it was handled.</summary>
        protected virtual bool OnGameMessage(Message msg)
        {
            bool handled = false;
            m_entities.ForEach(delegate (ulong code, Entity e)
            {
                if (!handled && e.HandleGameMessage(msg))
                    handled = true;
            });
            return handled;
        }

        public bool HandleGameMessage(Message msg)
        {
            return msg != null && OnGameMessage(msg);
        }

        public virtual void Update(float dt)
        {
            Messenger.sharedInstance.Update(dt, this);
            m_entities.Update(dt);
            SkillManager.CoolDownVfx();
            if (s_lodColddown.Count > 0)
            {
                List<ulong> keys = new List<ulong>(s_lodColddown.Keys);
                for (int i = 0; i < keys.Count; ++i)
                {
                    float left = s_lodColddown[keys[i]] - dt;
                    if (left <= 0) s_lodColddown.Remove(keys[i]);
                    else s_lodColddown[keys[i]] = left;
                }
            }
        }

        // ------------------------------------------------------------------ entities

        public T Find<T>(ulong code) where T : Entity
        {
            return m_entities.Find(code) as T;
        }

        public Entity FindEntity(ulong code)
        {
            return m_entities.Find(code);
        }

        public List<T> FindAll<T>() where T : Entity
        {
            return m_entities.FindAll<T>();
        }

        public Entity GetLocalPlayer()
        {
            return m_entities.localPlayer;
        }

        public ActionCmdController GetLocalPlayerController()
        {
            Entity lp = m_entities.localPlayer;
            return lp != null ? lp.actionCmdController : null;
        }

        /// <summary>The camera follows `target`.</summary>
        public void SetCameraTarget(Entity target)
        {
            m_cameraTarget = target;
            if (target != null && target.transform != null)
            {
                global::CameraControl control = global::CameraControl.Instance;
                if (control != null)
                    control.targetTransform = target.transform;
            }
        }

        // ------------------------------------------------------------------ map

        public WayPointNode FindWayPointByName(string wayPointName)
        {
            return m_wayPoints.Find(w => w != null && w.name == wayPointName);
        }

        /// <summary>The waypoint nearest to `pos` on the ground plane, or null when the map has none.</summary>
        public WayPointNode GetNearestWayPoint(ref Vector3 pos)
        {
            WayPointNode best = null;
            float bestSq = float.MaxValue;
            for (int i = 0; i < m_wayPoints.Count; ++i)
            {
                WayPointNode w = m_wayPoints[i];
                if (w == null) continue;
                float dx = w.pos.x - pos.x, dz = w.pos.z - pos.z;
                float sq = dx * dx + dz * dz;
                if (sq < bestSq) { bestSq = sq; best = w; }
            }
            return best;
        }

        /// <summary>The placed objects of map `id` (the map info file of its scene), or null.</summary>
        public MapInfoData.MapBody GetMapBody(int id)
        {
            Database.Cfgmapsetting setting = Database.Cfgmapsetting.Get(id);
            if (setting == null) return null;
            return MapInfoData.LoadSceneMsg(setting.GetLevelName(), null, true);
        }

        public DynamicBlocker FindDynamicBlockerByName(string blockName)
        {
            return m_blockers.Find(b => b != null && b.name == blockName);
        }

        // ------------------------------------------------------------------ terrain and lod

        /// <summary>The ground point under (x, z) on the active map.</summary>
        public static Vector3 GetTerrainPosition(float x, float z)
        {
            float h;
            GetHeightOnTerrain(x, z, out h);
            return new Vector3(x, h, z);
        }

        /// <summary>Ground height at (x, z) from the active map's navigation; false (height 0) without one.</summary>
        public static bool GetHeightOnTerrain(float x, float z, out float height)
        {
            PelnoTra.Scene s = global::WorldState.activeScene;
            if (s != null && s.navigator != null)
                return s.navigator.GetHeight(x, z, out height);
            height = 0f;
            return false;
        }

        /// <summary>A new entity keeps its model LOD for a while so it is not switched while it loads.</summary>
        public static void SetEntityLODColddown(ulong code)
        {
            s_lodColddown[code] = EntityLODColddown;
        }

        public static bool IsEntityLODColddown(ulong code)
        {
            return s_lodColddown.ContainsKey(code);
        }

        /// <summary>Makes sure the main camera (CameraControl's) exists before a scene is shown.</summary>
        public static void PreLoadCamera()
        {
            _ = global::CameraControl.Instance;
        }
    }

    /// <summary>Full screen effects of a scene (blood at low hp, gray when dead); only their state is kept.</summary>
    public class SceneGfxController
    {
        public bool bloodEffect;
        public Color bloodColor;
        public bool grayScreen;

        public void EnableBloodEffect(bool enable, Color color, float duration = -1f, bool loop = false)
        {
            bloodEffect = enable;
            bloodColor = color;
        }

        public void EnableGrayScreen(bool enable)
        {
            grayScreen = enable;
        }
    }

    /// <summary>
    /// The entities of a scene by code, with typed lists kept alongside (players, npcs,
    /// monsters, pets, collections) and the local player.
    /// </summary>
    public class EntityContainer
    {
        readonly BaseScene m_scene;
        readonly Dictionary<ulong, Entity> m_entities = new Dictionary<ulong, Entity>();
        readonly List<Entity> m_order = new List<Entity>();
        Entity m_localPlayer;
        Transform m_root;

        public EntityContainer(BaseScene scene)
        {
            m_scene = scene;
        }

        public Entity localPlayer { get { return m_localPlayer; } }
        public ulong playerCode { get { return m_localPlayer != null ? m_localPlayer.code : 0; } }
        public int Count { get { return m_order.Count; } }
        public Entity this[int index] { get { return m_order[index]; } }

        public Transform root
        {
            get
            {
                if (m_scene != null && m_scene.entityRoot != null) return m_scene.entityRoot;
                if (m_root == null) m_root = new GameObject("[Entities]").transform;
                return m_root;
            }
        }

        public List<Player> listPlayer { get { return FindAll<Player>(); } }
        public List<Npc> listNpc { get { return FindAll<Npc>(); } }
        public List<Monster> listMonster { get { return FindAll<Monster>(); } }
        public List<Pet> listPet { get { return FindAll<Pet>(); } }
        public List<Character> listCharacter { get { return FindAll<Character>(); } }
        public List<MissionObject> listCollection { get { return FindAll<MissionObject>(); } }

        /// <summary>Adds the entity; `lodControlled` entities have their model LOD managed by the scene. False when the code is taken.</summary>
        public bool Add<T>(T entity, bool lodControlled) where T : Entity
        {
            if (entity == null || m_entities.ContainsKey(entity.code))
                return false;
            m_entities[entity.code] = entity;
            m_order.Add(entity);
            return true;
        }

        public bool Contains(ulong code)
        {
            return m_entities.ContainsKey(code);
        }

        public Entity Find(ulong code)
        {
            Entity e;
            return m_entities.TryGetValue(code, out e) ? e : null;
        }

        public Entity FindByID(ulong roleId)
        {
            for (int i = 0; i < m_order.Count; ++i)
            {
                Entity e = m_order[i];
                if (e is Player && e.props != null && e.props.id == roleId)
                    return e;
            }
            return Find(roleId);
        }

        public List<T> FindAll<T>() where T : Entity
        {
            List<T> ret = new List<T>();
            for (int i = 0; i < m_order.Count; ++i)
            {
                T t = m_order[i] as T;
                if (t != null) ret.Add(t);
            }
            return ret;
        }

        /// <summary>A copy of the entity list (withLocal false leaves out the local player).</summary>
        public List<Entity> GetAll(bool withLocal)
        {
            List<Entity> ret = new List<Entity>(m_order.Count);
            for (int i = 0; i < m_order.Count; ++i)
            {
                if (withLocal || m_order[i] != m_localPlayer)
                    ret.Add(m_order[i]);
            }
            return ret;
        }

        public void SetLocalPlayer(Entity lp)
        {
            m_localPlayer = lp;
        }

        /// <summary>Removes and uninitializes the entity with this code.</summary>
        public bool Remove(ulong code)
        {
            Entity e;
            if (!m_entities.TryGetValue(code, out e))
                return false;
            m_entities.Remove(code);
            m_order.Remove(e);
            if (e == m_localPlayer)
                m_localPlayer = null;
            e.Uninitialize();
            return true;
        }

        public void ForEach(Action<ulong, Entity> action)
        {
            List<Entity> snapshot = new List<Entity>(m_order);
            for (int i = 0; i < snapshot.Count; ++i)
                action(snapshot[i].code, snapshot[i]);
        }

        public void Update(float dt)
        {
            List<Entity> snapshot = new List<Entity>(m_order);
            for (int i = 0; i < snapshot.Count; ++i)
            {
                if (m_entities.ContainsKey(snapshot[i].code))
                    snapshot[i].Update(dt);
            }
        }

        public void Uninitialize()
        {
            List<Entity> all = new List<Entity>(m_order);
            m_entities.Clear();
            m_order.Clear();
            m_localPlayer = null;
            for (int i = 0; i < all.Count; ++i)
                all[i].Uninitialize();
        }
    }
}
