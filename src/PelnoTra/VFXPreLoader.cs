/*
 * Warms the effect pool by briefly spawning effects at PreloadVFXPos and unloading them again.
 * PreLoadSkillVFX turns skill infos into ids. LoadSkillVFX looks each id up in the skill config,
 * gathers the non-empty effect names of every skill whose type is not 4, and starts the loadVFX
 * coroutine. loadVFX spawns each name not already pooled, optionally also the common list, waits
 * 1.5 s and then unloads them all. The completion callback is invoked on each path: empty input,
 * an exception before the coroutine starts, or the coroutine's finally block. AsyncRequireLoad
 * separately loads one effect by path and finishes it detached.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Common;
using UnityEngine;
using UniScene;

namespace PelnoTra
{
    /// <summary>
    /// 游戏场景中的特效预加载处理类
    /// </summary>
    public static class VFXPreLoader
    {
        /// <summary>
        /// Seconds that spawned effects stay alive before loadVFX unloads them.
        /// </summary>
        private const float ms_preloadVFXIntervalTime = 1.5f;

        private static Vector3 preloadVFXPos = Vector3.zero;

        /// <summary>
        /// 特效预加载的位置
        /// </summary>
        public static Vector3 PreloadVFXPos
        {
            get { return VFXPreLoader.preloadVFXPos; }
            set { VFXPreLoader.preloadVFXPos = value; }
        }
        /// <summary>
        /// 预加载技能特效
        /// </summary>
        public static void PreLoadSkillVFX(List<Network.Messages.SkillInfo> skillInfos, System.Action callBack)
        {
            if (skillInfos != null && skillInfos.Count > 0)
            {
                List<int> _skillIDs = new List<int>();
                for (int i = 0; i < skillInfos.Count; i++)
                {
                    _skillIDs.Add((int)skillInfos[i].m_id);
                }
                
                // _skillIDs is never empty here, so LoadSkillVFX either starts the coroutine or
                // calls back itself.
                LoadSkillVFX(_skillIDs, callBack);
            }          
            else
            {
                if(callBack != null)
                    callBack();
            }
        }
        /// <summary>
        /// 获取技能相关的特效名
        /// </summary>
        /// <param name="skillInfo"></param>
        /// <returns></returns>
        private static List<string> GetSkillSfxNames(Database.Cfgskill skillInfo)
        {
            if (skillInfo != null)
            {
                // Up to five names per skill, in attack, hit, missile, prepare and charge order.
                // Null or empty entries are skipped, and duplicates are not removed.
                List<string> _sfxNameList = new List<string>();

                string attackSkfName = skillInfo.SkillAttackSfx;
                string beAttackSkfName = skillInfo.SkillBeAtkSfx;
                string missionSkfName = skillInfo.SkillMissileSfx;
                string prepareSkfName = skillInfo.SkillPrepareSfx;
                string chargeSkfName = skillInfo.ChargeSfx;

                if (!string.IsNullOrEmpty(attackSkfName))
                    _sfxNameList.Add(attackSkfName);

                if (!string.IsNullOrEmpty(beAttackSkfName))
                    _sfxNameList.Add(beAttackSkfName);

                if (!string.IsNullOrEmpty(missionSkfName))
                    _sfxNameList.Add(missionSkfName);

                if (!string.IsNullOrEmpty(prepareSkfName))
                    _sfxNameList.Add(prepareSkfName);

                if (!string.IsNullOrEmpty(chargeSkfName))
                    _sfxNameList.Add(chargeSkfName);
                return _sfxNameList;
            }
            return null;
        }


        /// <summary>
        /// Spawned by PlayCommonEffect when loadVFX is asked to play common effects.
        /// </summary>
        private static List<string> ms_commonEffectList = new List<string>(new string[]{
        "other/vfx_26_1",
        "other/vfx_26_2",
        "other/vfx_26_3"
    });

        public static IEnumerator loadVFX(List<string> SfxList, bool needPlayCommon = false, System.Action func = null)
        {
            // Collects the id of every spawned effect, so they can all be unloaded together after
            // the wait.
            List<uint> vfxIDList = new List<uint> { };

            try
            {

                if (SfxList != null && SfxList.Count > 0)
                {
                    uint vfxID = 0;
                    int sfxCount = 0;
                    while (sfxCount < SfxList.Count)
                    {
                        string curName = SfxList[sfxCount];
                        // A name of "0" is treated like an empty one. Names already in the pool
                        // are skipped, so nothing is spawned twice when the pool is warm.
                        if (!string.IsNullOrEmpty(curName) &&
                            curName != "0" &&
                            !Singleton<VFXManager>.Instance.ExistsInPool(SfxList[sfxCount], true))
                        {
                            // Without common effects, each spawn waits one frame first. For
                            // example, three unpooled names spread over three frames, while with
                            // needPlayCommon true they all spawn in the same frame.
                            if (!needPlayCommon)
                            {
                                yield return new WaitForEndOfFrame();
                            }

                            vfxID = Singleton<VFXManager>.Instance.PlayAt(SfxList[sfxCount], preloadVFXPos, 0, null, 1, 1, true, true);

                            vfxIDList.Add(vfxID);
                        }

                        sfxCount++;
                    }
                }

                if (needPlayCommon)
                {
                    // Common effect ids are added to the same list, so they are unloaded together
                    // with the skill effects.
                    PlayCommonEffect(vfxIDList);
                }

                // When nothing was spawned, the 1.5 s wait is skipped and only one end-of-frame
                // wait follows.
                if (vfxIDList.Count > 0)
                {
                    yield return new WaitForSeconds(ms_preloadVFXIntervalTime);

                    for (int i = 0, imax = vfxIDList.Count; i < imax; i++)
                    {
                        Singleton<VFXManager>.Instance.Unload(vfxIDList[i]);
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            finally
            {
                // Runs when the coroutine completes or throws, so the caller's callback fires
                // whatever the outcome.
                if (func != null)
                {
                    func();
                }
                if (vfxIDList != null)
                {
                    vfxIDList.Clear();
                }
            }
        }

        private static void PlayCommonEffect(List<uint> vfxIDList)
        {
            if (ms_commonEffectList != null)
            {
                ms_commonEffectList.ForEach(_vfxName =>
                {
                    if (!Singleton<VFXManager>.Instance.ExistsInPool(_vfxName, true))
                    {
                        uint tmpvfxID = Singleton<VFXManager>.Instance.PlayAt(_vfxName, preloadVFXPos, 0, null, 1, 1, true, true);
                        vfxIDList.Add(tmpvfxID);
                    }
                });
                ms_commonEffectList.TrimExcess();
            }
        }

        private static void LoadSkillVFX(List<int> skillIDs, System.Action callBack)
        {
            // Tracks whether loadVFX took ownership of the callback. If not, finally calls it
            // here, so it is never called twice and never dropped.
            bool started = false;
            try
            {
                if (skillIDs != null && skillIDs.Count > 0)
                {
                    List<string> preLoadSkillNames = new List<string>();
                    skillIDs.ForEach(_id =>
                    {
                        Database.Cfgskill skillInfo = Database.Cfgskill.Get(_id);
                        // Skills with SkillType 4 contribute no effects. Unknown ids return null
                        // and are skipped.
                        if (skillInfo != null && skillInfo.SkillType != 4)
                        {
                            List<string> sfxNames = GetSkillSfxNames(skillInfo);
                            if (sfxNames != null)
                                preLoadSkillNames.AddRange(sfxNames);
                        }
                    });

                    Common.Root.coro.StartCoroutine(loadVFX(preLoadSkillNames, true, callBack));
                    started = true;
                }
            }
            catch (System.Exception ex)
            {
                // A failed config lookup or coroutine start is only logged; the caller still gets
                // its callback.
                ULogFile.sharedInstance.LogWarning("PreLoadSkillVFX Exception : " + ex.ToString());
                started = false;
            }
            finally
            {
                if (!started && callBack != null)
                    callBack();
            }
        }

        public static void AsyncRequireLoad(string resourcesPath)
        {
            if (!string.IsNullOrEmpty(resourcesPath))
            {
                // The loaded effect is finished at once and unparented, so it stays loaded without
                // playing under any object.
                Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(resourcesPath, true, (sfx, arr) =>
                {
                    if (sfx != null)
                    {
                        sfx.Finish(true);
                        if (sfx.transform)
                        {
                            sfx.transform.parent = null;
                        }
                    }
                });
            }
            else
            {
                ULogFile.sharedInstance.LogErrorEx("AssetsLog", "AsyncRequireLoad failed! file path is null");
            }
        }
    }
}
