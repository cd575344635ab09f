/*
 * Acts as the central registry for live effect instances, backed by GameObjectPool.vfxPool. Loads
 * go through FixPath, which prefixes the "VFX" root and memoizes the result, and then through
 * ResManager; a failed synchronous load falls back to a placeholder prefab chosen by component
 * type. Loaded effects are added to listVFX, which Update ticks each frame and from which finished
 * effects are unloaded back to the pool. Alongside this, LODUpdate measures the frame rate once
 * per second and nudges a count limit between its bounds, and limitReached compares the live count
 * against that limit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using Res;

namespace UniScene
{
    public partial class VFXManager : Singleton<VFXManager>
    {
        public const string Root = "VFX";
        public const string SecondaryRoot = "Prefab";
        public const string Empty_VFXEffectTraction = "Default/PlaceHolder/PlaceHolder_VFXEffectTraction";
        public const string Empty_VFXffect = "Default/PlaceHolder/PlaceHolder_VFXffect";
        public const string Empty_VFXMissile = "Default/PlaceHolder/PlaceHolder_VFXMissile";
        /// <summary>
        /// 最小上限
        /// </summary>
        public const int DefaultMaxVFXNum_Min = 10;
        /// <summary>
        /// 最大上限
        /// </summary>
        public const int DefaultMaxVFXNum_Max = 16;
        /// <summary>
        /// FPS测量间隔
        /// </summary>
        public const float DefaultFPSInterval = 1.0f;
        /// <summary>
        /// 默认VFX池缓存阈值
        /// </summary>
        public const int DefaultVFXPoolCullAbove = 4;


        private int m_countLimitMin = DefaultMaxVFXNum_Min;
        private int m_countLimitMax = DefaultMaxVFXNum_Max;

        /// <summary>
        /// Starts at the midpoint of the bounds: 16 - (16 - 10) / 2 = 13.
        /// </summary>
        int m_countLimit = DefaultMaxVFXNum_Max - (DefaultMaxVFXNum_Max - DefaultMaxVFXNum_Min) / 2; // 当前上限
        /// <summary>
        /// 根据不同配置进行缓存的数量
        /// </summary>
        private int m_curPoolCullAbove = DefaultVFXPoolCullAbove; 
        float m_fpsCheckInterval = DefaultFPSInterval;                                           // 间隔
        float m_fps = 30; 

        public override void Initialize()
        {
        }
        int m_frameCount;

        /// <summary>
        /// 是否超过上限
        /// </summary>
        public bool limitReached
        {
            get 
            {
                // The count comes from listVFX, so only instances registered through EnCache count
                // toward the limit.
                return listVFX.Count >= m_countLimit;
            }
        }

        /// <summary>
        /// 特效个数上限
        /// </summary>
        public int countLimitMax
        {
            get { return m_countLimitMax; }
            set
            {
                // A negative value resets the maximum to 16, and the two bounds are then swapped
                // if needed. For example, with min 10, setting 5 gives min 5 and max 10.
                // m_countLimit is not re-clamped until the next measurement.
                if (value < 0)
                {
                    m_countLimitMax = DefaultMaxVFXNum_Max;
                }
                else
                {
                    m_countLimitMax = value;
                }
                int min = Mathf.Min(m_countLimitMin, m_countLimitMax);
                int max = Mathf.Max(m_countLimitMin, m_countLimitMax);
                m_countLimitMin = min;
                m_countLimitMax = max;
            }

        }

        public void TrimUnusedPrefabPools()
        {
            GameObjectPool.vfxPool.TrimUnusedPools(null);
        }

        /// <summary>
        /// VFX清理
        /// </summary>
        /// <param name="all">True: 清理所有, False: 只清理缓存队列中的内容</param>
        public void Sweep(bool all = false)
        {
            AssetsLoader.Sweep(GameObjectPool.vfxPool, all);
        }

        static void dta<T>(VFXBase o) where T : VFXBase
        {
            GameObject.Destroy(o);
        }

        public override void Uninitialize()
        {
            if (GameObjectPool.vfxPool != null)
            {
                // Each Unload removes its item from listVFX, and null entries are removed
                // directly, so every pass shrinks the list until it is empty.
                while (listVFX.Count > 0)
                {
                    if (listVFX[0] != null)
                    {
                        Unload(listVFX[0]);
                    }
                    else
                    {
                        listVFX.RemoveAt(0);
                    }
                }
            }
            // Without a pool, the instances are just dropped from the list.
            listVFX.Clear();
        }

        /// <summary>
        /// FPS检查计算
        /// </summary>
        /// <param name="deltaTime"></param>
        void LODUpdate(float deltaTime)
        {
                // The interval counts down from one second while frames are counted. It is reset
                // to a positive value after each measurement, so this branch runs on every call.
                if (m_fpsCheckInterval > 0)
                {
                    m_frameCount++;
                    m_fpsCheckInterval -= deltaTime;
                    if (m_fpsCheckInterval <= 0)
                    {
                        // The overshoot past zero is added back so the rate uses the real elapsed
                        // time. For example, 31 frames ending at -0.02 gives 31 / 1.02, about 30.4
                        // fps.
                        float actualFpsInterval = DefaultFPSInterval - m_fpsCheckInterval;
                        m_fps = (float)m_frameCount / actualFpsInterval;
                        m_fpsCheckInterval = DefaultFPSInterval;
                        m_frameCount = 0;
                        // Above 30 fps the limit rises by one per measurement; otherwise it drops
                        // by one, and it is then held within the min and max bounds.
                        if (m_fps > 30)
                        {
                            m_countLimit++;
                        }
                        else
                        {
                            m_countLimit--;
                        }
                        m_countLimit = Mathf.Clamp(m_countLimit, m_countLimitMin, m_countLimitMax);
                    }
                }
        }


        public void Update(float deltaTime)
        {
            LODUpdate(deltaTime);
            if (GameObjectPool.vfxPool != null)
            {
                for (int i = 0; i < listVFX.Count; i++)
                {
                    VFXBase vfx = listVFX[i];
                    // Null entries, including destroyed objects under Unity's null check, are
                    // removed and the index is stepped back.
                    if (vfx != null)
                    {
                        vfx.Tick(deltaTime);
                    }
                    else
                    {
                        listVFX.RemoveAt(i);
                        i--;
                    }
                    // Unload removes vfx from listVFX, so i is stepped back and the element that
                    // slides into slot i is still ticked this Update.
                    if (vfx != null && vfx.state == VFXState.Finished)
                    {
                        Unload(vfx);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// 用于输出调试信息
        /// </summary>
        public void Dump()
        {
            if (listVFX.Count > 0)
            {
                for (int i = 0; i < listVFX.Count; i++)
                {
                    VFXBase vfx = listVFX[i];
                    VFXState state = vfx.state;
                }
            }
        }

        /// <summary>
        /// Scans linearly and returns the first registered instance with the id, or null.
        /// </summary>
        public VFXBase Get(uint id)
        {
            for (int i = 0; i < listVFX.Count; i++)
            {
                if (listVFX[i].id == id)
                {
                    return listVFX[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 创建vfx，异步特效的所有者必须自己调用PrefabPool.GameObjectPool.Despawn(*trans*)进行释放
        /// </summary>
        public T LoadVFXSync<T>(string prefabPath, bool needAddRootPath = true) where T : VFXBase
        {
            // The result may be a placeholder transform; see LoadPrefab.
            UnityEngine.Transform trans = LoadPrefab(prefabPath, needAddRootPath, typeof(T));
            if (trans != null)
            {
                T vfx = Require<T>(trans.gameObject);
                if (vfx != null)
                {
                    // EnCache can change vfx.id, so callers should read the id from the returned
                    // instance afterwards, as PlayAt does.
                    EnCache(vfx);
                    return vfx;
                }
            }
            return null;
        }

        /// <summary>
        /// This is the asynchronous counterpart and has no placeholder fallback: a failed load
        /// calls action with null. The path is resolved once, before the request.
        /// </summary>
        public void LoadVFX<T>(string prefabPath, bool needAddRootPath, Action<T, object[]> action, params object[] arrObj) where T : VFXBase
        {
            string path = FixPath(prefabPath, needAddRootPath);
            ResManager.Instance.LoadAssetsFromPool(path, GameObjectPool.vfxPool, delegate(UnityEngine.Transform trans, string retPath, object[] arr)
            {
                if (trans != null)
                {
                    if (action == null)  // 调用的地方没有传delegate, 只是想load到pool里面来
                    {
                        GameObjectPool.vfxPool.Despawn(trans);
                        return;
                    }
                    T vfx = Require<T>(trans.gameObject);
                    if (vfx != null)
                    {
                        // The action receives whatever Require returned; only a non-null instance
                        // is registered.
                        EnCache(vfx);
                    }
                    Common.Root.RunAction(action, vfx, arrObj);
                }
                else
                {
                    Common.Root.RunAction(action, (T)null, arrObj);
                }
            }, 0);
        }

        /// <summary>
        /// VFX播放（并置于指定位置）
        /// </summary>
        /// <param name="prefabPath">相对于下面这个列表的路径 VFX/*</param>
        public uint PlayAt(string prefabPath, Vector3 position, int layer = 0, IVFXStateListener listener = null, float speedScale = 1.0f, float scaleSize = 1.0f, bool async = false, bool needAddRootPath = true)
        {
            uint vfxId = 0;
            VFXffect vfx = LoadVFXSync<VFXffect>(prefabPath, needAddRootPath);
            if (vfx != null)
            {
                vfxId = vfx.id;
                // The hierarchy is re-layered only when the root's layer differs from the
                // requested one.
                if (vfx.gameObject.layer != layer)
                {
                    UnityUtils.SetLayerRecursively(vfx.transform, layer);
                }
                vfx.transform.position = position;
                vfx.listener = listener;
                // World scale is reset first, so the final size is scaleSize times the resulting
                // local x scale.
                UnityUtils.ResetLossyScale(vfx.transform);
                vfx.SetScaleSize(scaleSize * vfx.transform.localScale.x);
                vfx.SetSpeedScale(speedScale);
                vfx.Play(true, true);
            }
            // Returns 0 when nothing could be loaded, not even the placeholder.
            return vfxId;
        }

        /// <summary>
        /// 判断预制件是否已经在池中——已加载的依据
        /// </summary>
        public bool ExistsInPool(string prefabPath, bool withRootPath = true)
        {
            return AssetsLoader.IsInPool(FixPath(prefabPath, withRootPath), GameObjectPool.vfxPool);
        }

        /// <summary>
        /// 判断预制件是否已经在池中——已加载的依据, 不做任何路径转换
        /// </summary>
        public bool ExistsInPoolWithFullPath(string fullPath)
        {
            return AssetsLoader.IsInPool(fullPath, GameObjectPool.vfxPool);
        }

        static List<string> listPrefabPath = new List<string>();
        static List<string> listPrefabFullPath = new List<string>();

        /// <summary>
        /// 异步预加载特效
        /// </summary>
        /// <param name="prefabPath"></param>
        /// <param name="needAddRootPath"></param>
        /// <param name="cullDespawned">加载后直接缓存</param>
        public void PreloadPrefab(string prefabPath, bool needAddRootPath = true, bool cullDespawned = true)
        {
            // cullDespawned travels to the callback through its argument array as arr[0].
            string path = FixPath(prefabPath, needAddRootPath);
            ResManager.Instance.LoadAssetsFromPool(path, GameObjectPool.vfxPool, delegate(UnityEngine.Transform trans, string retPath, object[] arr)
            {
                if (trans != null)
                {
                    VFXffect vfx = Require<VFXffect>(trans.gameObject);
                    if (vfx != null)
                    {
                        // The instance is returned to the pool at once, leaving only the loaded
                        // prefab behind.
                        Unload(vfx);
                    }
                    if (!(bool)arr[0])
                    {
                        // The pool's cull setting for this path is switched off only when
                        // cullDespawned is false.
                        PelnoTra.ModelPathMan.SetPrefabPoolCull(GameObjectPool.vfxPool, path, false);
                    }
                }
            }, 0, new object[] { cullDespawned });
        }

        UnityEngine.Transform LoadPrefab(string prefabPath, bool withPathRoot = true, Type type = null)
        {
            string path = FixPath(prefabPath, withPathRoot);
            UnityEngine.Transform t = ResManager.Instance.LoadAssetsFromPool(path, GameObjectPool.vfxPool, null);

            if (t == null)
            {
                // The placeholder is chosen by the requested type and loaded without the root
                // prefix.
                string emptyVFX = Empty_VFXffect;
                if (type == typeof(VFXMissile))
                {
                    emptyVFX =  Empty_VFXMissile;
                }
                else if (type == typeof(VFXEffectTraction))
                {
                    emptyVFX = Empty_VFXEffectTraction;
                }
                t = ResManager.Instance.LoadAssetsFromPool(emptyVFX, GameObjectPool.vfxPool, null);
            }
            return t;
        }


        public static string FixPath(string prefabPath, bool needAddRootPath)
        {
            if (needAddRootPath)
            {
                // Looks up the path linearly in the memo of paths already prefixed.
                for (int i = 0; i < listPrefabPath.Count; i++)
                {
                    if (listPrefabPath[i] == prefabPath)
                    {
                        return listPrefabFullPath[i];
                    }
                }

                // For example, "Fire/Hit" becomes "VFX/Fire/Hit".
                string path = string.Format("{0}/{1}", Root, prefabPath);
                listPrefabPath.Add(prefabPath);
                listPrefabFullPath.Add(path);
                //避免 listPrefabPath &  listPrefabFullPath 变的过大
                if (listPrefabPath.Count > 200)
                {
                    // Drops the oldest pair once the memo passes 200, so it never holds more than
                    // 200 entries. Both lists are static, shared by all callers, and aligned by
                    // index.
                    listPrefabPath.RemoveAt(0);
                    listPrefabFullPath.RemoveAt(0);
                }


                return path;
            }
            else
            {
                // Paths given with needAddRootPath false are returned unchanged and never
                // memoized.
                return prefabPath;
            }
        }

        /// <summary>
        /// This list is filled by EnCache and emptied by Unload, by Update's null cleanup and by
        /// Uninitialize.
        /// </summary>
        List<VFXBase> listVFX = new List<VFXBase>();


        void EnCache(VFXBase vfx)
        {
            // If another registered instance already has this id, ReGenInstId is called before the
            // add.
            if (Get(vfx.id) != null)
            {
                //也就是说尽量不要用 加载特效的返回ID
                vfx.ReGenInstId();
            }
            listVFX.Add(vfx);
        }

        public void Unload(VFXBase vfx)
        {
            if (vfx != null && GameObjectPool.vfxPool != null)
            {
                if (listVFX.Contains(vfx))
                {
                    listVFX.Remove(vfx);
                }
                // The instance is deactivated and moved under the pool's group before Despawn.
                // Nothing happens when vfx or the pool is null.
                vfx.gameObject.SetActive(false);                        // 先取消激活
                if (vfx.transform.parent != GameObjectPool.vfxPool.group)   // 和parent保持一致
                {
                    vfx.transform.parent = GameObjectPool.vfxPool.group;
                }
                GameObjectPool.vfxPool.Despawn(vfx.transform);
            }
        }

        public void Unload(UnityEngine.Transform trans)
        {
            if (trans == null)
            {
                return;
            }
            // Transforms carrying a VFXBase go through the registry path; bare transforms are
            // deactivated, regrouped and despawned directly.
            VFXBase vfx = trans.GetComponent<VFXBase>();
            if (vfx != null)
            {
                Unload(vfx);
                return;
            }
            trans.gameObject.SetActive(false);
            if (trans.parent != GameObjectPool.vfxPool.group)   // 和parent保持一致
            {
                trans.parent = GameObjectPool.vfxPool.group;
            }
            GameObjectPool.vfxPool.Despawn(trans);
        }

        public bool Unload(uint vfxId)
        {
            VFXBase vfx = Get(vfxId);
            if (vfx != null)
            {
                // This overload does not despawn. It finishes the instance and detaches it from
                // its parent, leaving it in listVFX. It returns false when no registered instance
                // has the id.
                vfx.Finish(true);
                if (vfx.transform != null)
                {
                    vfx.transform.parent = null;    // 和parent不保持一致，可以自动被删除
                }
                return true;
            }
            return false;
        }
    }
}
