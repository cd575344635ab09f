/*
 * Alternates NPCs of type 11 in the current scene between dancing and resting, with speech drawn
 * from Cfgnpcdancer rows. The constructor groups rows by their type, read as an eDancerState, and
 * subscribes to scene entry, which rebuilds the dancer list and two clocks. The dance clock plays
 * one random dance on all dancers and hands over to the rest clock, which hands back, so the two
 * phases repeat. Refrash has to be called each frame to advance the current clock, sometimes start
 * chatter, and update the running talk.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Common;
using Database;
using PelnoTra;
using HUDSys;
using Res;
using UnityEngine;

namespace NpcDancer
{
    public class NpcDancerMgr : IDisposable
    {
        /// <summary>
        /// Durations given to the dance and rest clocks, which Refrash advances by Time.deltaTime.
        /// </summary>
        private float mDanceTime = 30;
        private float mRestTime = 15;
        //<跳舞的状态,对应处于这个状态的表数据>
        private Dictionary<eDancerState, List<Cfgnpcdancer>> mDancerDataHeap = new Dictionary<eDancerState, List<Cfgnpcdancer>>();

        /// <summary>
        /// The random pick uses Range(0, Length - 1), whose int upper bound is exclusive, so it
        /// yields indices 0 to 4; the last name is reached only by name through StartDance.
        /// </summary>
        private string[] mDanceCollection = { "dianyinshuaishouwu", "jilejingtu", "niuniuwu", "yueqiumanbu", "tufengwu1","nobody" };

        private List<NpcDancer> mDancerList = new List<NpcDancer>();

        private Common.CommonHelper.Clocks mDanceCC;
        private Common.CommonHelper.Clocks mRestCC;
        private Common.CommonHelper.Clocks mCurrentCC;

        private NpcDancerTalk mTalk;

        private eDancerState mState;

        /// <summary>
        /// One flag per entry of mDanceCollection, marking dances already played since the last
        /// InitData; its negation is passed as needAddClip.
        /// </summary>
        private bool[] arrHasPlayedFlag;

        /// <summary>
        /// Private, so the only instance comes from Instance; the subscriptions last until Dispose.
        /// </summary>
        private NpcDancerMgr()
        {
            //进入场景的时候开始初始化数据
            Game.Sig.scene.slot_EnterScene += Scene_slot_EnterScene;
            Game.Sig.npc.slot_NPCEntityInited += Npc_slot_NPCEntityInited;

            var cfgnpcdanceLists = Cfgnpcdancer.GetAll();
            if (cfgnpcdanceLists == null) return;
            foreach (var cfgnpcdance in cfgnpcdanceLists)
            {
                eDancerState ds = (eDancerState)cfgnpcdance.type;
                List<Cfgnpcdancer> cnds = new List<Cfgnpcdancer>();
                if (!mDancerDataHeap.ContainsKey(ds))
                {
                    mDancerDataHeap.Add(ds, cnds);
                }
                else
                {
                    cnds = mDancerDataHeap[ds];
                }
                // A row already in its state's list is not added twice.
                if (!cnds.Contains(cfgnpcdance)) cnds.Add(cfgnpcdance);
            }
        }

        /// <summary>
        /// Explicit, so it is only reachable through an IDisposable reference.
        /// </summary>
        void IDisposable.Dispose()
        {
            Game.Sig.scene.slot_EnterScene -= Scene_slot_EnterScene;
            Game.Sig.npc.slot_NPCEntityInited -= Npc_slot_NPCEntityInited;
        }

        private void Scene_slot_EnterScene(int mapid)
        {
            InitData();
        }

        private void Npc_slot_NPCEntityInited(PelnoTra.Npc npc)
        {

        }

        /// <summary>
        /// Runs on each scene entry and each StartDance, resetting the played flags and replacing
        /// both clocks.
        /// </summary>
        private void InitData()
        {
            arrHasPlayedFlag = new bool[mDanceCollection.Length];
            mDancerList.Clear();

            var npcList = GameUtil.GetEntitiesFromWorldState<Npc>();
            if (npcList != null)
            {
                for (int i = 0; i < npcList.Count; i++)
                {
                    var npc = npcList[i];
                    if (npc.npcType == 11)
                        mDancerList.Add(new NpcDancer(npc));
                }
            }

            // With no dancers, no clocks are created here.
            if (mDancerList.Count == 0) return;

            mDanceCC = new Common.CommonHelper.Clocks(mDanceTime, false, () =>
            {
                //播放随机舞蹈
                UnityEngine.Random.InitState((int)Time.realtimeSinceStartup);
                int idx = UnityEngine.Random.Range(0, mDanceCollection.Length - 1);
                if (idx < 0 || idx >= mDanceCollection.Length) return;
                // Walking backwards lets RemoveAt drop dancers whose host is gone without skipping
                // entries.
                for (int i = mDancerList.Count - 1; i >= 0; i--)
                {
                    if (mDancerList[i].Host == null)
                    {
                        mDancerList.RemoveAt(i);
                        continue;
                    }
                    mDancerList[i].Dance(mDanceCollection[idx], !arrHasPlayedFlag[idx]);
                }
                arrHasPlayedFlag[idx] = true;
                TriggerTalk(eDancerState.BeginDance);
                mState = eDancerState.Dancing;
            }, () =>
            {
                if (mDancerList.Count > 0)
                {

                    for (int i = mDancerList.Count - 1; i >= 0; i--)
                    {
                        if (mDancerList[i].Host == null)
                        {
                            mDancerList.RemoveAt(i);
                            continue;
                        }
                        if (mDancerList[i].Host.animation == null) 
                        {
                            mDancerList.RemoveAt(i);
                            continue;
                        }
                        mDancerList[i].Rest();
                    }
                }
                // Hands over to the rest clock and arms it, then starts the rest talk.
                mCurrentCC = mRestCC;
                mCurrentCC.SetAlarm();
                TriggerTalk(eDancerState.BeginRest);
                mState = eDancerState.Rest;
            });
            mRestCC = new Common.CommonHelper.Clocks(mRestTime, false, () => { }, () =>
            {
                // The end of rest re-arms the dance clock, closing the loop.
                mCurrentCC = mDanceCC;
                mCurrentCC.SetAlarm();
            });

            // Each rebuild starts with the dance phase.
            mCurrentCC = mDanceCC;
            mCurrentCC.SetAlarm();
        }

        /// <summary>
        /// Plays the dance whose name matches the bubble expression with this id on every dancer.
        /// InitData runs first and clears the played flags, so needAddClip is true, and the
        /// dance/rest cycle is restarted.
        /// </summary>
        public void StartDance(int danceID)
        {
            CfgBubbleExpression expression = CfgBubbleExpression.Get(danceID);
            if (expression == null) return;
            InitData();
            int taregetDanceIdx = -1;
            for (int i = 0; i < mDanceCollection.Length; i++)
            {
                if (mDanceCollection[i] == expression.name) taregetDanceIdx = i;
            }
            // An unmatched name returns after InitData has already rebuilt the state.
            if (taregetDanceIdx == -1) return;
            for (int i = mDancerList.Count - 1; i >= 0; i--)
            {
                if (mDancerList[i].Host == null)
                {
                    mDancerList.RemoveAt(i);
                    continue;
                }
                mDancerList[i].Dance(expression.name, !arrHasPlayedFlag[taregetDanceIdx]);
            }
            arrHasPlayedFlag[taregetDanceIdx] = true;
        }

        public void Refrash()
        {
            if (mCurrentCC != null)
            {
                mCurrentCC.TimesUp(Time.deltaTime);
                // Chatter is only tried while a clock is running.
                TriggerTalkOnFlying();
            }
            if (mTalk != null) mTalk.Update();
        }

        private void TriggerTalk(eDancerState dancerState)
        {
            // A state with no rows leaves the current talk running.
            if (!mDancerDataHeap.ContainsKey(dancerState)) return;
            mTalk = null;
            List<Cfgnpcdancer> arrDancers = mDancerDataHeap[dancerState];
            if (arrDancers == null) return;
            if (arrDancers.Count == 0) return;
            // The cast happens before the multiply, so this seed changes once a second in steps of
            // 1000.
            UnityEngine.Random.InitState((int)Time.realtimeSinceStartup * 1000);
            //随机一个说话内容
            Cfgnpcdancer data = arrDancers[UnityEngine.Random.Range(0, arrDancers.Count)];
            if (data == null) return;

            // A dialogue starting with "!" drops that mark and is spoken by all its speakers at
            // once; any other dialogue is spoken line by line.
            if (!Regex.IsMatch(data.dialogue, "^!")) mTalk = new NpcDancerTalk(data.dialogue, mDancerList);
            else mTalk = new NpcDancerTalkTogether(Regex.Replace(data.dialogue, "^!", ""), mDancerList);
        }

        private void TriggerTalkOnFlying()
        {
            // No new talk starts while one is running.
            if (mTalk != null && mTalk.BeginTalk) return;
            UnityEngine.Random.InitState((int)(Time.realtimeSinceStartup * 1000));
            // Range(1, 100) gives 1 to 99, of which 14 are multiples of 7, so each frame without a
            // talk starts one with a chance of about 14%.
            if( UnityEngine.Random.Range(1,100)%7==0)TriggerTalk(mState);
        }


        #region 单例
        private static NpcDancerMgr mInstance = null;
        public static NpcDancerMgr Instance
        {
            get
            {
                if (mInstance == null) mInstance = new NpcDancerMgr();
                return mInstance;
            }
        }

        #endregion
    }
}
