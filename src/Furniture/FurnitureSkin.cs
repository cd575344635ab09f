/*
 * Manages one piece of furniture's visuals: a root transform, a pooled model loaded asynchronously
 * under it, the interaction points and animation taken from the model's ModelInfoCache, and
 * effects attached to slots. SetSkin starts a load. The load callback keeps the result only if the
 * root still exists and the requested path is still current; otherwise it hands the model back to
 * the loader. SetEffect attaches effects to an interaction point and records them for
 * UnloadEffect, and Unload tears down model, root and effects together.
 */
using System;
using System.Collections.Generic;
using AssetBundles;
using Res;
using UniScene;
using UnityEngine;
using Object = UnityEngine.Object;
using Common;

namespace Furniture
{
    public class FurnitureSkin
    {
        public byte length = 1;
        public byte width = 1;
        public string path = "";
        public int id;
        public byte driection;

        /// <summary>
        /// Must be assigned before a load completes, because a callback that finds no root discards
        /// its model.
        /// </summary>
        private Transform m_roots;
        private Transform m_modelTrans;
        private Transform[] m_interactionPoints;
        private Animation m_animation;
        /// <summary>
        /// Invoked with 1 each time a loaded model has been attached.
        /// </summary>
        protected System.Action<int> actionCallBack;

        private List<VFXffect> m_vfxEffectList = new List<VFXffect>();

        public void SetSkinChangeCallBack(System.Action<int> action)
        {
            actionCallBack = action;
        }

        public Transform Root
        {
            get
            {
                return m_roots;
            }
            internal set
            {
                m_roots = value;
            }
        }

        public Transform Model
        {
            get
            {
                return m_modelTrans;
            }
        }

        public Transform[] InteractionPoint
        {
            get
            {
                // An empty array is reported as null, so callers need only a null check before
                // using index 0.
                if (m_interactionPoints != null && m_interactionPoints.Length > 0)
                {
                    return m_interactionPoints;
                }
                return null;
            }
        }
        
        public Animation FurnitureAnimation
        {
            get
            {
                return m_animation;
            }
        }
        
        public void SetSkin(string assetPath)
        {
            // Asking for the current path again does nothing, so a load already in flight is not
            // restarted.
            if (path == assetPath)
            {
                return;
            }

            Load(assetPath);
        }

        private void Load(string assetPath)
        {
            // A null or empty path leaves the current model and path untouched.
            if (string.IsNullOrEmpty(assetPath))
            {
                return;
            }

            // Recorded before the async request so the callback can tell whether its result is
            // still wanted.
            path = assetPath;

            // The old model and its slot data are released at once, so Model and InteractionPoint
            // read null until the new load completes.
            if (m_modelTrans != null)
            {
                GameAssetsLoader.Unload(m_modelTrans);
                m_modelTrans = null;
                m_interactionPoints = null;
                m_animation = null;
            }

            SpawnPool pool = GameObjectPool.rolePool;
            Res.ResManager.Instance.LoadAssetsFromPool(assetPath, pool, (Transform trans, string strpath, object[] arr) =>
                {
                    if (trans == null)
                    {
                        Debug.LogError("The Load Feild!");
                        return;
                    }

                    // Example: SetSkin("a"), then SetSkin("b") before "a" arrives. path is now
                    // "b", so the "a" callback unloads its model. Unload clears the root, which
                    // makes late arrivals discard themselves too.
                    if (m_roots == null || path != assetPath)
                    {
                        GameAssetsLoader.Unload(trans);
                        return;
                    }

                    // Covers two pending loads for the same path, such as "a", "b", then "a"
                    // again. Both "a" callbacks pass the check, and the later one replaces the
                    // earlier model.
                    if (m_modelTrans != null)
                    {
                        GameAssetsLoader.Unload(m_modelTrans);
                    }

                    UnityUtils.Reset(trans);//初始化transform

                    m_modelTrans = trans;
                    trans.parent = m_roots;
                    trans.localScale = Vector3.one;
                    trans.localPosition = Vector3.zero;
                    trans.localEulerAngles = Vector3.zero;

                    ModelInfoCache infoCache = trans.GetComponent<ModelInfoCache>();
                    if (infoCache != null)
                    {
                        m_interactionPoints = infoCache.m_subSlots;
                        m_animation = infoCache.m_animation;
                    }
                    // Gives the whole model the root's layer.
                    UnityUtils.SetLayerRecursively(trans, m_roots.gameObject.layer, true);

                    if (actionCallBack != null)
                    {
                        actionCallBack(1);
                    }
                });
        }

        public void Unload()
        {
            // If Root was never set, nothing is released here, not even effects.
            if (m_roots != null)
            {
                if (m_modelTrans != null)
                {
                    GameAssetsLoader.Unload(m_modelTrans);
                    m_modelTrans = null;
                }

                if (m_roots != null)
                {
                    Object.Destroy(m_roots.gameObject);
                    m_roots = null;
                }

                UnloadEffect();
            }
        }
        
        public void SetEffect(string path, Transform slotPoint = null, bool needUnload = true)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            // Without an explicit slot, the first interaction point is used; if there is none, no
            // effect is loaded.
            if (slotPoint == null)
            {
                if (InteractionPoint != null && InteractionPoint.Length > 0)
                {
                    slotPoint = InteractionPoint[0];
                }
                else
                {
                    return;
                } 
            }

            // Passing false adds the effect alongside those already attached.
            if (needUnload)
            {
                UnloadEffect();
            }

            VFXManager.Instance.LoadVFX<VFXffect>(path, true, (vfx, go) =>
            {
                if (vfx != null)
                {
                    if (m_roots == null || slotPoint == null)//当前正销毁时加载未及时卸载--走此处销毁
                    {
                        VFXManager.Instance.Unload(vfx);
                    }
                    else
                    {
                        UnityUtils.SetLayerRecursively(vfx.transform, LayerUtils.MissionObjection, true);
                        vfx.transform.parent = slotPoint;
                        vfx.transform.localPosition = Vector3.zero;
                        vfx.Play(true, true, true);
                        vfx.transform.localScale = Vector3.one;

                        vfx.ResetScale();//特效update重置极大值

                        // Tracked so that UnloadEffect, and Unload through it, can release it.
                        m_vfxEffectList.Add(vfx);
                    }
                }
            });
        }

        public void UnloadEffect()
        {
            if (m_vfxEffectList.Count > 0)
            {
                for (var i = 0; i < m_vfxEffectList.Count; i++)
                {
                    // Null entries are skipped, and the list is emptied afterwards either way.
                    if (m_vfxEffectList[i] != null)
                    {
                        VFXManager.Instance.Unload(m_vfxEffectList[i]);
                    }
                }
                
                m_vfxEffectList.Clear();
            }
        }

    }
}
