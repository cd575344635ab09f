/*
 * Spawns floating combat text above and below a HUD root. Each message borrows a HUDCombat from
 * HUDCombatUIMgr and plays it at an offset from the root's local position. Buff-effect messages
 * and other messages are kept in separate lists, with at most three normal entries and one buff
 * entry alive at a time. Refrash removes entries that are null, have no streamer style, or are no
 * longer playing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HUDSys
{
    class HUDUnitCombatStreamer : HUDUnit
    {
        List<HUDCombat> mCombatList = new List<HUDCombat>();
        List<HUDCombat> mBuffEffectList = new List<HUDCombat>(); //Buff特效
        HUDUnitRoot mRoot;
        Vector3 mMoveDis = Vector3.zero; //飘字基本位移
        public HUDUnitCombatStreamer(HUDUnitRoot root, HUDUnitScheme scheme)
            : base(eHUDUnit.CombatStreamer, scheme)
        {
            // The streamer's own object stays inactive; the text is shown through the borrowed
            // HUDCombat objects.
            mHUDUnitObj.SetActive(false);
            mRoot = root;
        }
        public override bool SetString(string var, Color color,eHUDCombatMsgType combatMsgType)
        {
            if (string.IsNullOrEmpty(var))
	        {
                return false;
	        }
            //去N找一张能用的条
            HUDCombat mCombat = HUDCombatUIMgr.Instance.BorrowCombatUI();
            // The base position is the root's local position. Buff effects play 40 below it and
            // other messages play 40 above it.
            Vector3 tmpLocation = mRoot.GetLocalLocation();
            if ((combatMsgType& eHUDCombatMsgType.BuffEffect) == eHUDCombatMsgType.BuffEffect)
            {
                tmpLocation.y = tmpLocation.y -40;
                mBuffEffectList.Add(mCombat);
            }
            else
            {
                tmpLocation.y = tmpLocation.y +40;
                if (mCombatList.Count > 0)
                {
                    HUDCombat _combat = mCombatList[mCombatList.Count - 1];
                    // If the newest normal entry is within 10 units vertically, the new one moves
                    // up another 40. For example, with a root at y=100 the target is 140, and a
                    // previous entry at 135 pushes it to 180.
                    if (Mathf.Abs(_combat.ArrayTexture.transform.localPosition.y - tmpLocation.y) < 10)
                    {
                        tmpLocation.y = tmpLocation.y + 40;
                    }
                }
                mCombatList.Add(mCombat);
            }
            //这里高点低点操作
            mCombat.Play(DealStreamerContent(var,combatMsgType),color, tmpLocation,combatMsgType);

            // The oldest normal entry is stopped and dropped once there are more than three, and
            // likewise for buff effects once there is more than one.
            if (mCombatList.Count > 3)
            {
                mCombatList[0].Stop();
                mCombatList.RemoveAt(0);
            }

            if (mBuffEffectList.Count > 1)
            {
                mBuffEffectList[0].Stop();
                mBuffEffectList.RemoveAt(0);
            }
            return true;
        }

        public override void Refrash()
        {
            base.Refrash();
            RefrashCombat(mCombatList);
            RefrashCombat(mBuffEffectList);
        }

        private void RefrashCombat(List<HUDCombat> list)
        {
            if (list.Count > 0)
            {
                // The loop runs backwards so that RemoveAt does not shift entries that have not
                // been checked yet.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    if (list[i] == null)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                    if (list[i].StreamerStyle == null)
                    {
                        list.RemoveAt(i);
                        continue;
                    }
                    if (list[i].Status != eHUDCombatStatus.InThePlay)
                    {
                        list.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// 处理不同输出下的数字表示
        /// </summary>
        /// <param name="content"></param>
        /// <param name="combatMsgType"></param>
        string DealStreamerContent(string content, eHUDCombatMsgType combatMsgType)
        {
            // When the CombatOnEnemy flag is set, every "f" in the content is replaced with "h";
            // otherwise the text is returned unchanged.
            if ((combatMsgType & eHUDCombatMsgType.CombatOnEnemy) == eHUDCombatMsgType.CombatOnEnemy)
	        {
                return content.Replace("f", "h");
	        }
            return content;
        }
    }
}
