/*
 * Handles the local player's dodge dash triggered from a skill icon. It looks up per-career dash
 * speed, distance, energy cost and cooldown in the global setup table and caches them per career.
 * It then checks whether a dash is allowed, clips the end point against the navigator and starts
 * the dash. Shared static state links the steps: lastDashTime gates the next dash, dashDistance
 * holds the distance last looked up, and the cache lasts until ClearDashCacheData empties it.
 * Energy is charged and timing saved only after Action_Dash reports that the dash started.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using PelnoTra;
using UniScene;
using Database;
using Common;
using Locale;
using Common.CommonHelper;

namespace PelnoTra.FSM.Dash
{
    public static class DashLogic
    {
        #region Static mothed

        /// <summary>
        /// 英雄闪避距离
        /// </summary>
        public static float                 dashDistance = 10f;

        /// <summary>
        /// 最后一次闪避时间
        /// </summary>
        public static float                 lastDashTime = 0;


        public const string dashSound_needMana_Head = "needmana";
        /// <summary>
        /// Rebuilt on every dash attempt from the prefix plus the base career number, e.g. career 2
        /// gives needmana2.
        /// </summary>
        public static string dashSound_needMana = "needmana1";

        /// <summary>
        /// 计时器
        /// </summary>
        static Common.CommonHelper.Clocks ms_intervalTimer = null;
        /// <summary>
        /// 存储各职业技能数据
        /// </summary>
        static Dictionary<int, DashData> ms_dashCareerData = new Dictionary<int, DashData>();
        /// <summary>
        /// One cached entry per career key in ms_dashCareerData, holding the values
        /// GetCareerDashDate read from config.
        /// </summary>
        private class DashData
        {
            public float dashSpeed;
            public float dashDis;
            public float dashCost;
            public float dashCD;
        }

        #endregion
        /// <summary>
        /// 滑动闪避
        /// </summary>
        public static void OnSlashSucc_Dash(Vector2 startPos, Vector2 endPos)
        {

        }
        //每次滑动闪避后调用
        public static void OnSlashSucc_Dash(GameObject dashSkillIcon)
        {
            Scene scene = WorldState.activeScene;
            if (scene != null)
            {
                Camera cameraMain = scene.camera;
                Camera cameraUI = Common.UIManager.Instance.camera;
                // Without either camera the dash is abandoned with no prompt.
                if (cameraMain == null || cameraUI == null)
                {
                    return;
                }
                LocalPlayer host = scene.GetLocalPlayer();
                if (host != null && host.props != null)
                {
                    var host_career = Cfgplayer_desc.GetBaseCareer(host.props.GetBaseProp<int>(RolebaseAttribute.Career));
                    // dashSpeed keeps 5 only when the rollspeed entry is missing; a successful
                    // career lookup always overwrites cost and cooldown, with 0 for missing keys,
                    // and dashGCD is recomputed from the path length below.
                    float dashSpeed = 5f;
                    float dashCost = 15f;
                    float dashCD = 5f;
                    float dashGCD = 1.5f;
                    dashSound_needMana = dashSound_needMana_Head + host_career;

                    // dashDistance is passed by ref, so a successful lookup overwrites the shared
                    // static field for later use.
                    if (!GetCareerDashDate(host_career, ref dashSpeed, ref dashDistance, ref dashCost, ref dashCD))
                    {
                        return;
                    }

                    if (!CanDash(host, dashCost, dashCD))
                    {
                        return;
                    }
                    var dir = host.GetFacingDirection2d();
                    if (dir != null)
                    {
                        var vec = (Vector2)dir;
                        var dirNormalized = vec.normalized;
                        var endPoint = host.position2d + dirNormalized * dashDistance;

                        //调整终点坐标, 射线取终点坐标
                        UniScene.Navigator nav = host.scene.navigator;
                        if (nav != null)
                        {
                            Vector2 raycastPoint;
                            // When the ray hits an obstacle, the end point is pulled back 0.01
                            // units along the dash direction from the hit point, so it lies just
                            // short of the obstacle.
                            if (nav.Raycast2d(host.position2d, endPoint, out raycastPoint))
                            {
                                endPoint = raycastPoint - dirNormalized * 0.01f;
                            }
                        }
                        // Time the dash takes: a clear 10-unit path at speed 5 gives 2 s, which
                        // SaveDashStatus adds to lastDashTime.
                        dashGCD = (endPoint - host.position2d).magnitude / dashSpeed;
                        //使用位移接口，让玩家位移
                        bool dashStarted = host.Action_Dash(endPoint);
                        if (dashStarted)
                        {
                            SaveDashStatus(host, dashCost, dashCD, dashGCD);
                        }
                        // The icon cooldown starts only when Action_Dash accepted the dash.
                        var skillCDShower = UnityUtils.RequireComponent<SkillCDShow>(dashSkillIcon);
                        if (dashStarted && skillCDShower != null)
                        {
                            // The icon receives the cooldown scaled by 1000, e.g. 5 s becomes
                            // 5000.
                            var CD = dashCD * 1000;
                            skillCDShower.maxTime = CD;
                            skillCDShower.isCD = true;
                            skillCDShower.skillCDRemainTime = CD;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 闪避条件 是否有足够的蓝，闪避CD时间是否到
        /// </summary>
        public static bool CanDash(Player player, float dashCost, float dashCD)
        {
            // SaveDashStatus sets lastDashTime into the future, so the cooldown counts from the
            // dash's end: a dash at t=100 lasting 2 s with a 5 s cooldown allows the next one at
            // t=107. This check runs before the player is examined, so it can prompt even for a
            // null player.
            if (Time.time - lastDashTime < dashCD)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.godWeapon_upcd), null, null, 0, MsgPriority.Low, true, true);
                return false;
            }
            if (player != null && player.props != null)
            {
                if (player.IsDead() || player.mounted)
                {
                    return false;
                }
                int curEnergy = 10000;

                if (curEnergy < dashCost)
                {
                    SinglePanelMgr.Instance.MessagePanel(
                        MsgType.SystemPrompt, TextManager.GetText_S(TextDef.skill_noEnoughEnergy),
                        null, null, 0, MsgPriority.Low, true, true);

                    // Blocks retries after an energy shortage; with the cooldown check above, the
                    // next attempt is allowed after dashCD plus 0.5 s.
                    lastDashTime = Time.time + 0.5f;
                    var t = player.position;

                    // The one-second interval clock is created on the first shortage and re-armed
                    // only after it has run out.
                    if (ms_intervalTimer == null)
                    {
                        ms_intervalTimer = new Common.CommonHelper.Clocks(1f, false);
                        ms_intervalTimer.SetAlarm();
                    }
                    else
                    {
                        if (ms_intervalTimer.OverTime())
                        {
                            ms_intervalTimer.SetAlarm();
                        }
                    }
                    return false;
                }
                // Dashing is refused while any of these states is active in the player's state
                // machine.
                if (player.pfsm.IsExistState((uint)EntityState.Cast,
                        (uint)EntityState.AnimPlay,
                        (uint)EntityState.Trap,
                        (uint)EntityState.BeAttacked))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 构建每一次技能闪避的cd数据
        /// </summary>
        public static bool GetCareerDashDate(int career, ref float dashSpeed, ref float dashDis, ref float dashCost, ref float dashCD)
        {
            bool succ = true;
            DashData dashData = null;
            // A cache hit returns the stored values without reading config, so config changes
            // apply only after ClearDashCacheData.
            if (ms_dashCareerData.TryGetValue(career, out dashData) && dashData != null)
            {
                dashSpeed = dashData.dashSpeed;
                dashDis = dashData.dashDis;
                dashCost = dashData.dashCost;
                dashCD = dashData.dashCD;
                return true;
            }

            var setUp = Cfgglobalsetup.Get("rollspeed");
            // float.Parse throws if setpara is null or not a number, and it parses using the
            // invariant culture.
            if (setUp != null) dashSpeed = float.Parse(setUp.setpara, CultureInfo.InvariantCulture);
            // Each known career reads its own range, cost and cd keys; GetDashData turns a missing
            // key into 0.
            switch ((Career)career)
            {
                case Career.Warrior:
                    {
                        setUp = Cfgglobalsetup.Get("knightrange");
                        dashDis = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("knightcost");
                        dashCost = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("knightcd");
                        dashCD = GetDashData(setUp);
                        break;
                    }
                case Career.SoulReaper:
                    {
                        setUp = Cfgglobalsetup.Get("azraelrange");
                        dashDis = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("azraelcost");
                        dashCost = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("azraelcd");
                        dashCD = GetDashData(setUp);
                        break;
                    }
                case Career.Mechanic:
                    {
                        setUp = Cfgglobalsetup.Get("mechanicrange");
                        dashDis = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("mechaniccost");
                        dashCost = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("mechaniccd");
                        dashCD = GetDashData(setUp);
                        break;
                    }
                case Career.Magician:
                    {
                        setUp = Cfgglobalsetup.Get("magerange");
                        dashDis = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("magecost");
                        dashCost = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("magecd");
                        dashCD = GetDashData(setUp);
                        break;
                    }
                case Career.Bravo:
                    {
                        setUp = Cfgglobalsetup.Get("assassinrange");
                        dashDis = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("assassincost");
                        dashCost = GetDashData(setUp);
                        setUp = Cfgglobalsetup.Get("assassincd");
                        dashCD = GetDashData(setUp);
                        break;
                    }
                default:
                    {
                        // Unknown careers return false and are not cached, though dashSpeed may
                        // already have been overwritten from rollspeed.
                        succ = false;
                        break;
                    }
            }

            // Only successful lookups are cached, keyed by the career number.
            if(succ){
                DashData newDashData = new DashData();
                newDashData.dashSpeed = dashSpeed;
                newDashData.dashDis = dashDis;
                newDashData.dashCost = dashCost;
                newDashData.dashCD = dashCD;
                ms_dashCareerData.DictionaryAdd(career, newDashData);
            }
            return succ;
        }

        /// <summary>
        /// Returns 0 for a missing entry or value; a value that is not a number makes float.Parse
        /// throw.
        /// </summary>
        public static float GetDashData(Cfgglobalsetup setUp)
        {
            if (setUp != null && setUp.setpara != null)
            {
	            return float.Parse(setUp.setpara, CultureInfo.InvariantCulture);
            }
            return 0;
        }

        /// <summary>
        /// Empties the per-career cache so the next dash reads the global setup table again.
        /// </summary>
        public static void ClearDashCacheData()
        {
            if (ms_dashCareerData != null)
            {
                ms_dashCareerData.Clear();
            }
        }

        /// <summary>
        /// 闪避结束之后，保存闪避状态
        /// </summary>
        public static void SaveDashStatus (Character character, float dashCost, float dashCD, float dashGCD) {
            // Stores the time the dash ends rather than when it starts, which CanDash measures the
            // cooldown from; the cost is truncated to an int before energy is taken, e.g. 15.7
            // becomes 15.
            lastDashTime = Time.time + dashGCD;
            CombatUtil.CostEnergy (character, (int) dashCost);
        }
    }
}
