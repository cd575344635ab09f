/*
 * Moves the local player across maps toward a task's target map, either by walking to map-crossing
 * trigger positions or by teleporting. SetPath stores the path and the travel mode from the task
 * config, and StartMove begins travel. After that, the scene's change-map and enter-scene signals
 * advance the trip: each change-map request drops the waypoint just reached, and each scene entry
 * walks on to the next one. Arrival is polled until the path runs empty, and Clear detaches the
 * signal handlers and empties the path.
 */
using UnityEngine;
using System.Collections.Generic;
using Database;
using Common;
using Game;
using PelnoTra;

namespace TaskSys
{
    internal class GotoTargetMapAction
    {
        private Database.Cfgmapsetting mTargetMapCfg = null;
        /// <summary>
        /// Travel mode from cfg.isFly. 0 walks the whole path, and 1 teleports and drops the path.
        /// 2 teleports outside combat and walks in combat, and after entering any map other than
        /// the target it walks on.
        /// </summary>
        private int mChangeMapWay;
        private List<Vector3> mPath = new List<Vector3>();
        private bool mIsChangingMap = true;
        private bool mStartMove = false;

        public GotoTargetMapAction()
        {
            Game.Sig.scene.slot_EnterScene += Scene_slot_EnterScene;
            Game.Sig.scene.slot_RequestChangeMap += Scene_slot_RequestChangeMap;
        }

        /// <summary>
        /// Handlers are removed by Clear and added again by SetPath; the finalizer also removes them.
        /// </summary>
        ~GotoTargetMapAction()
        {
            Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
            Game.Sig.scene.slot_RequestChangeMap -= Scene_slot_RequestChangeMap;
        }

        void Scene_slot_RequestChangeMap(string name)
        {
            // The waypoint at index 0 is the trigger that just fired, so it is removed. In mode 1
            // the whole path is dropped because the teleport uses none of it.
            mIsChangingMap = true;
            mStartMove = false;
            if (mPath.Count > 0)
            {
                mPath.RemoveAt(0);
            }
            if (mChangeMapWay == 1)
            {
                mPath.Clear();
            }
        }

        void Scene_slot_EnterScene(int mapid)
        {
            mIsChangingMap = false;
            mStartMove = true;
            if (mChangeMapWay == 0)
                MoveToNextMap();
            else if (mChangeMapWay == 2)
            {
                // Mode 2 counts as arrived once the entered map is the target; otherwise it walks
                // on from the remaining path.
                if (mTargetMapCfg != null && mTargetMapCfg.id == mapid) { mPath.Clear(); }
                else MoveToNextMap();
            }
            else if (mChangeMapWay == 1) { mPath.Clear(); }
        }

        public void SetPath(List<Vector3> path, Cfgtask cfg = null)
        {
            if (null != cfg)
            {
                mChangeMapWay = cfg.isFly;
            }
            // The list is stored by reference, so Clear empties the caller's list too.
            mPath = path;
            // Removing before adding keeps each handler attached once, whether the constructor
            // already added it, Clear removed it, or SetPath runs again.
            Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
            Game.Sig.scene.slot_RequestChangeMap -= Scene_slot_RequestChangeMap;
            Game.Sig.scene.slot_EnterScene += Scene_slot_EnterScene;
            Game.Sig.scene.slot_RequestChangeMap += Scene_slot_RequestChangeMap;
            if (0 != mChangeMapWay)
            {
                // Only the non-walking modes need the target map config, and mode 0 leaves it as
                // it was.
                mTargetMapCfg = Cfgmapsetting.Get(cfg.maps);
            }
        }

        /// <summary>
        /// 是否到达目标地图
        /// </summary>
        public bool? Arrival()
        {
            // Arrival needs StartMove or a scene entry first. After that, only an empty or null
            // path counts, and every other case returns false.
            if (mStartMove == false) { return false; }
            if (mPath == null) return true;
            if (mPath.Count == 0) return true;
            if (mIsChangingMap) return false;
            if (mPath.Count == 0) return true;
            return false;
        }

        /// <summary>
        /// 地图改变行为
        /// </summary>
        public bool? StartMove()
        {
            mStartMove = true;
            if (mPath == null) return true;
            if (mPath.Count == 0) return true;

            bool isInCombat = (LPersistentData.localPlayer != null && LPersistentData.localPlayer.props != null && LPersistentData.localPlayer.props.IsInCombatState());
            // && binds tighter than ||, so this means mode 0, or mode 2 while in combat. Mode 1,
            // and mode 2 out of combat, teleport instead.
            if (mChangeMapWay == 0 ||
                mChangeMapWay == 2 && isInCombat == true)
            {
                MoveToNextMap();
            }
            else
            {
                GameUtil.TeleportToMap(mTargetMapCfg);
            }

            // Always reports the step as done, and progress is then tracked through Arrival.
            return true;
        }

        private void MoveToNextMap()
        {
            if (mPath.Count > 0)
            {
                LocalPlayer player = GameUtil.GetLocalPlayer();
                if (player != null)
                {
                    // Only the first waypoint is targeted; the next one is walked to after the
                    // following scene entry.
                    player.Action_MoveTo(mPath[0], (code, ptlist) =>
                    {
                        NetCmd.SendMessage_MoveTo(code, ptlist);
                        CheckRequsetMountUp(code, ptlist);
                    });
                }
            }
        }

        /// <summary>
        /// 是否有地图切换数据
        /// </summary>
        /// <returns></returns>
        public bool HavePathData()
        {
            return mPath.Count > 0;
        }

        //远距离移动，请求上坐骑
        private void CheckRequsetMountUp(ulong code, List<Vector2> ptlist)
        {
            if (code == PelnoTra.LPersistentData.playerCode &&
                ptlist != null &&
                ptlist.Count > 0)
            {
                float allDistance = 0;
                // Sums the lengths of the route's segments. For points (0,0), (3,4), (3,10) that
                // is 5 + 6 = 11, and a mount is requested when the sum reaches the configured
                // minimum.
                for (int i = 0; i < ptlist.Count - 1; i++)
                {
                    float tmpSquare = (ptlist[i + 1] - ptlist[i]).sqrMagnitude;
                    if (tmpSquare > 0f)
                    {
                        float tmpDistance = Mathf.Sqrt(tmpSquare);
                        allDistance += tmpDistance;
                    }
                }
                if (allDistance >= MountDatas.datas.GetMinDistanceForMountUp())
                {
                    Scene tmpScene = WorldState.activeScene;
                    if (tmpScene != null)
                    {
                        LocalPlayer player = tmpScene.Find<Character>(code) as LocalPlayer;
                        if (player != null)
                        {
                            player.RequsetMountUpEquiped();
                        }
                    }
                }
            }
        }


        public void Clear()
        {
            Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
            Game.Sig.scene.slot_RequestChangeMap -= Scene_slot_RequestChangeMap;
            mPath.Clear();
        }
    }
}
