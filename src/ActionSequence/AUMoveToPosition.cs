/*
 * Sequence step that walks the local player along a found path to a point. It finishes when the
 * player is within the stop radius and is no longer running. The path request is deferred by a few
 * frames, and until it has run OnRefrash reports the step as unfinished. A missing player or an
 * unfound path leaves the 2D target at the impossible marker, so the step then ends at once.
 */
using UnityEngine;
using System.Collections.Generic;
using PelnoTra;

namespace ActionSequence
{
    /// <summary>
    /// 移动到位置动作
    /// </summary>
    public class AUMoveToPosition : ActionUnit
    {
        bool mIsBegin;
        LocalPlayer mLP;
        Vector3 mPosition;
        float mRadiusDis = 5f;
        /// <summary>
        /// Stays at GameUtil.Impossible_2DPosition unless a path is found, and OnRefrash treats
        /// that value as nothing to wait for.
        /// </summary>
        Vector2 mPos2D = GameUtil.Impossible_2DPosition;

        public AUMoveToPosition(Vector3 position, float radiusDis = 5.0f)
        {
            mPosition = position;
            // The radiusDis argument sets the stop radius.
            this.mRadiusDis = radiusDis;
        }

        public override bool OnBegin()
        {
            System.Func<bool> action = () =>
            {
                mIsBegin = true;
                mLP = GameUtil.GetLocalPlayer();
                if (mLP != null)
                {
                    bool pathFound = mLP.Action_MoveTo(mPosition, mRadiusDis, (code, ptlist) =>          // 寻路到指定位置
                    {
                        if (ptlist.Count == 0) { return; }
                        mPosition = (ptlist[ptlist.Count - 1]);
                        PelnoTra.NetCmd.SendMessage_MoveTo(code, ptlist);
                        CheckRequsetMountUp(code, ptlist);      // 自动寻路中 骑乘
                    });
                    mPos2D = pathFound ? new Vector2(mPosition.x, mPosition.z) : mPos2D;
                    return true;
                }
                return false;
            };
            // The move starts four frames later, so OnBegin always returns true and mIsBegin holds
            // OnRefrash back until the delayed action has run.
            TimerUtil.AddFramesAction(()=> { action(); }, 4);
            return true;
        }

        public override bool OnRefrash()
        {
            if (!mIsBegin) { return false; }
            if (mPos2D != GameUtil.Impossible_2DPosition )
            {
                float dist = (mLP.position2d - mPos2D).magnitude;
                // Half a unit of slack is added to the stop radius: with radius 5 the player
                // counts as arrived at a distance of 5.5 or less, and only once the run animation
                // has stopped.
                bool result = dist <= mRadiusDis + 0.5f;
                if (result == true)
                {
                    if (mLP.animation.IsPlaying("run"))
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                }
                return result;
            }
            return true;
        }

        public override bool OnEnd()
        {
            return base.OnEnd();
        }

        private void CheckRequsetMountUp(ulong code,List<Vector2>  ptlist)
        {
            // Sums the length of the path polyline, so (0,0),(3,4),(3,10) gives 5 + 6 = 11.
            // Mounting is requested only when the path belongs to the local player and that sum
            // reaches the mount minimum.
            if (code == LPersistentData.playerCode && ptlist != null && ptlist.Count > 0)
            {
                float dist = 0f;
                for (int i = 0; i < ptlist.Count-1; i++)
                {
                    float sqrMagnitude = (ptlist[i + 1] - ptlist[i]).sqrMagnitude;
                    if (sqrMagnitude > 0f)
                    {
                        dist += Mathf.Sqrt(sqrMagnitude);
                    }
                }
                if (dist >= MountDatas.datas.GetMinDistanceForMountUp())
                {
                    Scene activeScene = WorldState.activeScene;
                    if (activeScene != null)
                    {
                        LocalPlayer player = activeScene.Find<Character>(code) as LocalPlayer;
                        if (player != null)
                        {
                            player.RequsetMountUpEquiped();
                        }
                    }
                }
            }
        }
    }

}
