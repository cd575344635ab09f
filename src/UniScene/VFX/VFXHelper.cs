/*
 * Wraps effect playback for entities. Each entry point takes an LOD from the entity and the player
 * effect level, or from an override, and substitutes a placeholder prefab whenever that level is
 * not the enum's zero value. It then resolves a named slot under the entity to parent the effect
 * and hands off to the entity's vfxPlayer. Multi-slot versions loop over the single-slot path. The
 * async version either runs its callback at once when the prefab is already pooled, or loads the
 * prefab first.
 */
using Common;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace UniScene.VFX
{
    /// <summary>
    /// Entity VFX及需要播放VFX的地方调用函数封装
    /// </summary>
    internal static class VFXHelper
    {

        public static ModelLODLevel GetSelfLOD(Entity entity)
        {
            // This always returns Default, so GetLOD's result depends only on the player effect
            // level.
            return ModelLODLevel.Default;
        }

        /// <summary>
        /// VFX的LOD由该函数实时计算决定
        /// </summary>
        /// <param name="entity"></param>
        public static ModelLODLevel GetLOD(Entity entity)
        {
            ModelLODLevel selfLod = VFXHelper.GetSelfLOD(entity);
            return MathUtils.Max(selfLod, PelnoTra.ModelPathMan.playerEffectLODLevel); // 取自身LOD和环境LOD中特效级别高的那个
        }

        public static ModelLODLevel GetForceLOD(Entity entity)
        {
            ModelLODLevel lod = GetLOD(entity);
            // Only Hide is kept; every other level is turned into Default.
            return lod == ModelLODLevel.Hide ? lod : ModelLODLevel.Default;
        }

        public static bool IsEntityReadyToUseVFX(Entity entity, string path, out string fullPath, out ModelLODLevel lod)
        {
            // Bad input reports Hide, which also makes AsyncPlayEntitySlotVFX skip loading.
            if (string.IsNullOrEmpty(path) || entity == null || entity.transform == null)
            {
                fullPath = string.Empty;
                lod = ModelLODLevel.Hide;
                return false;
            }

            lod = VFXHelper.GetLOD(entity);

            bool requireProperRes;
            string validPath = path;
            // Any level other than the enum's zero value plays the placeholder prefab, and FixPath
            // then leaves it unprefixed. A real path gets the root folder added.
            if (lod != default(ModelLODLevel))
            {
                requireProperRes = false;
                validPath = VFXManager.Empty_VFXffect;
            }
            else
            {
                requireProperRes = true;
            }

            fullPath = VFXManager.FixPath(validPath, requireProperRes);
            // True only when the resolved prefab is already loaded into the effect pool.
            return VFXManager.Instance.ExistsInPoolWithFullPath(fullPath);
        }

        private static bool PlayVFX(Entity entity, string realPath, string slot, out uint vfxId
            , bool bind = false, Vector3? direction = null, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
        {
            // prefabPath为空, null==entity表明该实体已经被析构，panel销毁时需要播放“null”特效导致的
            if (string.IsNullOrEmpty(realPath) || entity == null || entity.transform == null || realPath == "0")
            {
                // A path of "0" is treated like an empty one. All of these cases return false with
                // id 0.
                vfxId = 0;
                return vfxId != (uint)0;
            }
            // 获取自身特效LOD等级和对场景效果LOD等级；取较高者
            ModelLODLevel lod;
            // An override of None means none is given; any other value, including Hide, is used as
            // is.
            if (lodOverride == ModelLODLevel.None)
            {
                lod = VFXHelper.GetLOD(entity);
            }
            else
            {
                lod = lodOverride;
            }

            // 根绝等级加载对应特效：III和IV之间（Particle Weather & envir mist），之前就是一个空盒子
            bool bLoadFromPool;
            string rpath = realPath;
            if (lod != default(ModelLODLevel))
            {
                bLoadFromPool = false;
                // Placeholders are requested with bLoadFromPool false, and real prefabs with true.
                rpath = VFXManager.Empty_VFXffect;
            }
            else
            {
                bLoadFromPool = true;
            }
            Transform parent = entity.transform;
            if (!string.IsNullOrEmpty(slot))
            {
                parent = SlotTool.GetSlotTransform(entity.transBodyInfoCacheRoot, slot);
            }

            // The effect falls back to the entity root both when no slot is named and when the
            // slot cannot be resolved.
            if (parent == null)
            {
                parent = entity.transform;
            }

            // The effect takes the parent's layer, and success means a non-zero id.
            vfxId = entity.vfxPlayer.Play(rpath, bind, parent, direction, parent.gameObject.layer, speedScale, scaleSize, null, bLoadFromPool);
            return vfxId != (uint)0;
        }

        private static T PlayMissileVFX<T>(Entity entity, string realPath, string slot, out uint vfxId
            , bool bind = false, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
            where T : VFXBase
        {
            // prefabPath为空, null==entity表明该实体已经被析构，panel销毁时需要播放“null”特效导致的
            if (string.IsNullOrEmpty(realPath) || entity == null || entity.transform == null)
            {
                // Failure here returns a null component with id 0.
                vfxId = 0;
                return null;
            }
            // 获取自身特效LOD等级和对场景效果LOD等级；取较高者
            ModelLODLevel lod;
            if (lodOverride == ModelLODLevel.None)
            {
                lod = VFXHelper.GetLOD(entity);
            }
            else
            {
                lod = lodOverride;
            }


            // 根绝等级加载对应特效：III和IV之间（Particle Weather & envir mist），之前就是一个空盒子
            bool bLoadFromPool;
            string rpath = realPath;
            if (lod != default(ModelLODLevel))
            {
                bLoadFromPool = false;
                // The placeholder is chosen to match the requested component type: missiles and
                // tractions have their own, and any other type uses the generic effect one.
                if (typeof(T) == typeof(VFXMissile))
                {
                    rpath = VFXManager.Empty_VFXMissile;
                }
                else if (typeof(T) == typeof(VFXEffectTraction))
                {
                    rpath = VFXManager.Empty_VFXEffectTraction;
                }
                else
                {
                    rpath = VFXManager.Empty_VFXffect;
                }
            }
            else
            {
                bLoadFromPool = true;
            }
            Transform parentTrans = entity.transform;
            if (!string.IsNullOrEmpty(slot))
            {
                parentTrans = SlotTool.GetSlotTransform(entity.transBodyInfoCacheRoot, slot);
            }

            if (parentTrans == null)
            {
                parentTrans = entity.transform;
            }

            return entity.vfxPlayer.player.Play<T>(rpath, out vfxId, bind, parentTrans
                , parentTrans.gameObject.layer, speedScale, scaleSize, bLoadFromPool);
        }

        /// <summary>
        /// 播放“多个slot”特效
        /// </summary>
        public static bool PlayEntitySlotsVFX(Entity entity, string prefabPath, SlotTool.Slot[] slots, ref List<uint> vfxIds, bool bind = false, Vector3? direction = null, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
        {
            // Succeeds only when every slot played and there was at least one. For example, 3
            // slots with 2 successes returns false, and null or empty slots also return false.
            int successNum = 0;
            int slotNum = 0;
            if (slots != null)
            {
                slotNum = slots.Length;
                for (int i = 0; i < slots.Length; i++)
                {
                    uint vfxId = 0;
                    // The direction argument is passed on to each slot.
                    successNum += PlayEntitySlotVFX(entity, prefabPath, slots[i], out vfxId, bind, direction, speedScale, scaleSize, lodOverride) ? 1 : 0;
                    // Failures add 0 too, so vfxIds gains exactly one entry per slot, in slot
                    // order. The list must be non-null whenever slots is non-empty.
                    vfxIds.Add(vfxId);
                }
            }
            return successNum == slotNum && successNum > 0;
        }

        /// <summary>
        /// 播放“多个slot”特效
        /// </summary>
        public static bool PlayEntitySlotsVFX(Entity entity, string prefabPath, List<string> slots, ref List<uint> vfxIds, bool bind = false, Vector3? direction = null, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
        {
            int successNum = 0;
            int slotNum = 0;
            if (slots != null)
            {
                slotNum = slots.Count;
                // Follows the same counting and id rules as the array overload.
                for (int i = 0; i < slotNum; i++)
                {
                    uint vfxId = 0;
                    successNum += PlayEntitySlotVFX(entity, prefabPath, slots[i], out vfxId, bind, direction, speedScale, scaleSize, lodOverride) ? 1 : 0;
                    vfxIds.Add(vfxId);
                }
            }
            return successNum == slotNum && successNum > 0;
        }

        /// <summary>
        /// 播放“单个slot”特效
        /// </summary>
        public static bool PlayEntitySlotVFX(Entity entity, string prefabPath, string slot, out uint vfxId
            , bool bind = false, Vector3? direction = null, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
        {
            return PlayVFX(entity, prefabPath, slot, out vfxId, bind, direction, speedScale, scaleSize, lodOverride);
        }

        /// <summary>
        /// 播放“单个slot”特效
        /// </summary>
        public static bool PlayEntitySlotVFX(Entity entity, string prefabPath, SlotTool.Slot slot, out uint vfxId
            , bool bind = false, Vector3? direction = null, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
        {
            // The slot value is turned into its name and then follows the string-slot path.
            return PlayVFX(entity, prefabPath, SlotTool.GetSlotName(slot), out vfxId, bind, direction, speedScale, scaleSize, lodOverride);
        }

        /// <summary>
        /// Runs playInfo.doPlay at most once, after the prefab is known to be in the pool. If it is
        /// already pooled, doPlay runs now. Otherwise, unless the LOD is Hide, the resolved path is
        /// loaded and doPlay runs in the load callback. With Hide, nothing runs and doPlay is kept.
        /// </summary>
        public static void AsyncPlayEntitySlotVFX(Entity entity, string prefabPath, AsyncPlayInfo playInfo)
        {
            string fullPath;
            ModelLODLevel lod;
            if (IsEntityReadyToUseVFX(entity, prefabPath, out fullPath, out lod))
            {
                playInfo.vfxAsyncGUID = 0;
                if (playInfo.doPlay != null)
                {
                    playInfo.doPlay();
                    playInfo.doPlay = null;
                }
            }
            else if (lod != ModelLODLevel.Hide)
            {
                // Passing false here stops a second root prefix, because fullPath is already
                // resolved.
                VFXManager.Instance.LoadVFX<VFXffect>(fullPath
                    , false
                    , delegate(VFXffect vfx, object[] arr)
                    {
                        if (vfx != null) // 创建后立即销毁，为了预加载特效prefab
                        {
                            vfx.Finish(false);
                        }
                        // This runs even when the load failed and vfx is null. Clearing doPlay
                        // afterwards makes a repeated callback do nothing.
                        if (playInfo.doPlay != null)
                        {
                            playInfo.doPlay();
                            playInfo.doPlay = null;
                        }
                    });
                playInfo.vfxAsyncGUID = 0;
            }
        }
        /// <summary>
        /// 播放“单个slot”特效
        /// </summary>        
        public static T PlayEntitySlotMissile<T>(Entity entity, string prefabPath, string slot, out uint vfxId
            , bool bind = false, float speedScale = 1.0f, float scaleSize = 1.0f, ModelLODLevel lodOverride = ModelLODLevel.None)
            where T : VFXBase
        {
            return PlayMissileVFX<T>(entity, prefabPath, slot, out vfxId, bind, speedScale, scaleSize, lodOverride);
        }




        public class AsyncPlayInfo
        {
            public uint vfxAsyncGUID;
            public Action doPlay;
            /// <summary>
            /// Clears the pending id and replaces the callback. Cancel passes null, so a load still
            /// in flight from AsyncPlayEntitySlotVFX finishes without playing anything.
            /// </summary>
            public void Reset(Action action)
            {
                if (vfxAsyncGUID != 0)
                {
                    vfxAsyncGUID = 0;
                }
                this.doPlay = action;
            }
            public void Cancel()
            {
                this.Reset(null);
            }
        }
    }
}
