/*
 * Keeps the client's monster handbook state in step with the server. Initialize binds handlers for
 * six server messages and Uninitialize disposes that binding, so handlers only run between the two
 * calls. A full data request fills the per-player MonsterBook records and a map-to-monster table,
 * then opens the handbook panel. Snapshot, unlock and reward requests go out through the SendMsg
 * helpers, and their acknowledgements come back through OnNetMessage, which updates the records
 * and raises the CanUnLock and UnLock events. Pending unlock ids and a new-map flag feed
 * HaveUnlockObject and the handbook red point.
 */
using System;
using System.Collections.Generic;
using Database;
using Network;
using Common;
using Network.Messages;
using MonsterHandbook.UI;
using UnityEngine;
using PelnoTra;

namespace MonsterHandbook.Model
{
    /// <summary>
    /// 图鉴管理
    /// </summary>
    public class MonsterHandbookMgr : Singleton<MonsterHandbookMgr>, IMonsterHandbookMgr
    {
        /// <summary>
        /// Set by the enter-new-map sync and cleared by GetNewMap; only the public HaveUnlockObject
        /// on the class reads it.
        /// </summary>
        private bool newMapUnlock = false;

        /// <summary>
        /// Monster ids the server reports as ready to unlock. Entries are added without duplicates
        /// and removed when the unlock acknowledgement arrives.
        /// </summary>
        private List<uint> mUnLockList = new List<uint>();
        /// <summary>
        /// Rebuilt on every full handbook acknowledgement and keyed by map config; maps with no
        /// monster configs are left out.
        /// </summary>
        private Dictionary<Cfgmapsetting, List<Cfgmonster_file>> mAllMonsterCollection = new Dictionary<Cfgmapsetting, List<Cfgmonster_file>>();
        /// <summary>
        /// Replaced wholesale by the full acknowledgement and patched in place by the reward and
        /// unlock acknowledgements.
        /// </summary>
        private List<MonsterBook> mMonsterBookCollection = new List<MonsterBook>();
       
        /// <summary>
        /// 解锁事件
        /// </summary>
        private UnLock mUnLockDelegate;
        /// <summary>
        /// 可解锁事件
        /// </summary>
        private UnLock mCanUnlockDelegate;   

        private NetMessageReg mMsgReg;

        public override void Initialize()
        {
            // Every OnNetMessage overload is registered here; a message type left off this list
            // never reaches its handler.
            mMsgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]
            {
                            NetMessageReg.Bind<GS2U_MonsterBook_Ack>(OnNetMessage),
                            NetMessageReg.Bind<GS2U_MonsterBookSnap_Ack>(OnNetMessage),
                            NetMessageReg.Bind<GS2U_MonsterBookReward_Ack>(OnNetMessage),
                            NetMessageReg.Bind<GS2U_MonsterBookUnlock_Ack>(OnNetMessage),
                            NetMessageReg.Bind<GS2U_MonsterBookNeed_Sync>(OnNetMessage),
                            NetMessageReg.Bind<GS2U_MonsterBookEnterNewMap_Sync>(OnNetMessage)
            });


        }

        public override void Uninitialize()
        {
            if (mMsgReg != null)
            {
                mMsgReg.Dispose();
                mMsgReg = null;
            }
        }

        /// <summary>
        /// 获得图鉴管理接口
        /// </summary>
        /// <returns></returns>
        public static IMonsterHandbookMgr GetInterface()
        {
            return Instance;
        }

        //请求怪物图鉴信息
        void IMonsterHandbookMgr.RequestMHBData()
        {
            SendMsg_MonsterBook_Request();
        }

        //怪物图鉴信息

        Dictionary<Cfgmapsetting, List<Cfgmonster_file>> IMonsterHandbookMgr.AllMonsterCollection
        {
            get { return mAllMonsterCollection; }
        }

        /// <summary>
        /// Scans every record with a matching id and returns it only once the config's unlock rule
        /// is met, so a record the server did send can still come back as null.
        /// </summary>
        MonsterBook IMonsterHandbookMgr.GetMonsterBook(int id)
        {
            for (int i = 0; i < mMonsterBookCollection.Count; ++i)
            {
                var item = mMonsterBookCollection[i];
                if (item.m_id == id)
                {
                    Cfgmonster_file cfg = Cfgmonster_file.Get(id);
                    if (cfg != null)
                    {
                        // The rule must have exactly two entries: {1, x} needs the monster
                        // snapped, and {2, n} needs at least n kills. For example, {2, 10} passes
                        // with 12 kills and fails with 7. Any other first value or shape never
                        // returns the record.
                        if (cfg.unlock_way != null && cfg.unlock_way.Length == 2)
                        {
                            if (cfg.unlock_way[0] == 1)
                            {
                                if (item.m_isSnap == true)
                                    return item;
                            }
                            else if (cfg.unlock_way[0] == 2)
                            {
                                if (item.m_kill >= cfg.unlock_way[1])
                                    return item;
                            }
                        }
                    }
                }
            }
            return null;
        }

        int IMonsterHandbookMgr.GetMyMonsterBookCount(List<Cfgmonster_file> monsterList)
        {
            if (monsterList == null)
                return 0;
            int count = 0;
            // Goes through GetMonsterBook, so only monsters whose unlock rule is met are counted;
            // a null list gives 0.
            monsterList.ForEach(item =>
            {
                var monsterBook = MonsterHandbookMgr.GetInterface().GetMonsterBook(item.monster_id);
                if (monsterBook != null)
                {
                    ++count;
                }
            });
            return count;
        }

        int IMonsterHandbookMgr.GetMyMonsterBookUnlockCount(List<Cfgmonster_file> monsterList)
        {
            if (monsterList == null)
                return 0;
            int count = 0;
            monsterList.ForEach(item =>
            {
                var monsterBook = MonsterHandbookMgr.GetInterface().GetMonsterBook(item.monster_id);
                // Same scan as above, but counts only records that are also flagged unlocked.
                if (monsterBook != null && monsterBook.m_isUnlock)
                {
                    ++count;
                }
            });
            return count;
        }

        int IMonsterHandbookMgr.GetMyMonsterBookRewardCount(List<Cfgmonster_file> monsterList)
        {
            if (monsterList == null)
                return 0;
            int count = 0;
            monsterList.ForEach(item =>
            {
                var monsterBook = MonsterHandbookMgr.GetInterface().GetMonsterBook(item.monster_id);
                // Counts only records whose reward has been marked as received.
                if (monsterBook != null && monsterBook.m_isReward)
                {
                    ++count;
                }
            });
            return count;
        }

        List<Cfgmonster_file> IMonsterHandbookMgr.GetMonsterCollect(Cfgmapsetting cfg)
        {
            // Returns null for a map not in the table; otherwise it returns the stored list
            // itself, so changes a caller makes alter the manager's table.
            if (!mAllMonsterCollection.ContainsKey(cfg))
                return null;
            return mAllMonsterCollection[cfg];
        }

        void IMonsterHandbookMgr.Photograph()
        {
            // Walks the monsters returned from the world state and skips any with no body or
            // farther from the local player than the distance in the global setting. int.Parse
            // throws if that setting is not an integer.
            var list = GameUtil.GetEntitiesFromWorldState<Monster>();
            var camera = PelnoTra.WorldState.activeScene.camera;
            var inCameraList = new List<int>();
            var outCameraList = new List<int>();
            var lp = GameUtil.GetLocalPlayer();
            list.ForEach((Monster monster) =>
            {
                if (monster == null) return;
                if(monster.body == null)return;
                if (Vector3.Distance(lp.position, monster.position) > int.Parse(Cfgglobalsetup.Get("mons_photo_camera_distance").setpara))
                    return;
                // The two lists keep a monster id from being snapped or listed more than once.
                if (inCameraList.Contains(monster.id))
                    return;
                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
                // A monster counts as photographed when its body bounds intersect the camera
                // frustum.
                if (GeometryUtility.TestPlanesAABB(planes, monster.body.bounds))
                {
                    inCameraList.Add(monster.id);
                }
                else if (!outCameraList.Contains(monster.id))
                {
                    outCameraList.Add(monster.id);
                }
            });
            inCameraList.ForEach((int id) =>
            {
                // Ids are cast to ushort, so an id above 65535 wraps; for example, 70000 is sent
                // as 4464.
                SendMsg_MonsterBookSnap_Request((ushort)id);
            });
        }

        void IMonsterHandbookMgr.UnLock(int id)
        {
            // Only sends the request; the local record changes when the unlock acknowledgement
            // arrives.
            SendMsg_MonsterBookUnLock_Request((ushort)id);            
        }

        bool IMonsterHandbookMgr.HaveUnlockObject()
        {
            // Looks only at pending unlock ids, unlike the public HaveUnlockObject on the class,
            // which also checks the new-map flag.
            return mUnLockList.Count > 0;
        }

        void IMonsterHandbookMgr.GetNewMap()
        {
            newMapUnlock = false;
            RedPointManager.Instance.MarkRedPointChange(RedPointType.MonsterHandbook);
        }

        event UnLock IMonsterHandbookMgr.UnLockEvent
        {
            add
            {
                if (mUnLockDelegate == null)
                {
                    mUnLockDelegate = value;
                }
                else
                {
                    mUnLockDelegate += value;
                }
            }
            remove
            {
                if (mUnLockDelegate != null)
                {
                    mUnLockDelegate -= value;
                }
            }
        }

        event UnLock IMonsterHandbookMgr.CanUnLockEvent 
        {
            add
            {
                if (mCanUnlockDelegate == null)
                {
                    mCanUnlockDelegate = value;
                }
                else
                {
                    mCanUnlockDelegate += value;
                }
            }
            remove
            {
                if (mCanUnlockDelegate != null)
                {
                    mCanUnlockDelegate -= value;
                }
            }
        }

        #region 网络消息        
        private void OnNetMessage(GS2U_MonsterBook_Ack msg)
        {
            // A null list from the server becomes an empty list, so later scans never meet null.
            mMonsterBookCollection = msg.m_listMonster == null ? new List<MonsterBook>() : msg.m_listMonster;

            mAllMonsterCollection.Clear();
            if (msg.m_listMapID != null)
            {
                foreach (var mapID in msg.m_listMapID)
                {
                    var cfg = Cfgmapsetting.Get(mapID);
                    if (cfg != null)
                    {
                        List<Cfgmonster_file> list = new List<Cfgmonster_file>();                        
                        // Scans all monster configs for each map and picks those whose area equals
                        // the map id.
                        foreach (var monster in Cfgmonster_file.GetAll())
                        {
                            if (monster.area == cfg.id)
                            {
                                list.Add(monster);
                            }
                        }
                        if (list.Count > 0)
                        {
                            mAllMonsterCollection.Add(cfg, list);
                        }                        
                    }
                }
            }            
            // Opened only after both collections are rebuilt, so the panel reads fresh data.
            MHBPanel.Open();
        }

        private void OnNetMessage(GS2U_MonsterBookSnap_Ack msg)
        {
            // Formats the localized unlock text with the monster's name. The local records are
            // left untouched; only CanUnLockEvent listeners are given the id.
            Singleton<SinglePanelMgr>.Instance.MessagePanel(
                MsgType.SystemPrompt,
               string.Format(Locale.TextManager.GetText_S(Locale.TextDef.monsterfile_unlock), Cfgmonster_file.Get(msg.m_id).monster_name),
                null,
                null
                );

            if (mCanUnlockDelegate != null)
            {
                mCanUnlockDelegate(msg.m_id);
            }
        }

        //领取奖励结果
        private void OnNetMessage(GS2U_MonsterBookReward_Ack msg)
        {
            // Flags every record with this id as rewarded before the tip panel is shown.
            mMonsterBookCollection.ForEach(item => 
            {
                if (item.m_id == msg.m_id)
                {
                    item.m_isReward = true;
                }
            });   
            MHBTipPanel panel = MHBTipPanel.Open();
            panel.SetPanel(msg.m_id);
            List<Cfgmonster_file> list = null;
            Cfgmapsetting cfg = null;
            // The break leaves only the inner loop, so when a monster appears under more than one
            // map, the last map enumerated is kept.
            foreach (var item in mAllMonsterCollection)
            {
                foreach (var value in item.Value)
                {
                    if (value.monster_id == msg.m_id)
                    {
                        cfg = item.Key;
                        list = item.Value;
                        break;
                    }
                }
            }
            if (list == null)
                return;
            int count = 0;
            // Counts the rewarded records belonging to that map. For example, a map of 4 monsters
            // with all 4 rewarded reaches 4, and an open handbook panel is told to show that map's
            // progress; when no MHBPanel is found, nothing more happens.
            for (int i = 0; i < list.Count;++i )
            {
                for (int j = 0; j < mMonsterBookCollection.Count; ++j )
                {
                    if (list[i].monster_id == mMonsterBookCollection[j].m_id)
                    {
                        if(mMonsterBookCollection[j].m_isReward)
                        {
                            ++count;
                        }
                    }
                }
            }
            if (count >= list.Count)
            {
                var mainPanel = Common.UIManager.Instance.FindUISceneByType<MHBPanel>(false);
                if (mainPanel != null && cfg != null)
                {
                    mainPanel.OpneMHBProcess(cfg);
                }
            }
        }

        //收集结果
        private void OnNetMessage(GS2U_MonsterBookUnlock_Ack msg)
        {
            bool hasBook = false;
            // Marks an existing record unlocked and drops its id from the pending list.
            mMonsterBookCollection.ForEach(item => 
            {
                if (item.m_id == msg.m_id)
                {
                    Debug.Log(msg.m_id);
                    hasBook = true;
                    item.m_isUnlock = true;
                    mUnLockList.Remove(item.m_id);
                }
            });
            // Without a record the acknowledgement still applies, so a new record is added already
            // flagged as snapped and unlocked.
            if (!hasBook)
            {
                MonsterBook book = new MonsterBook();
                book.m_id = msg.m_id;
                book.m_isSnap = true;
                book.m_isUnlock = true;
                mMonsterBookCollection.Add(book);
                if (mUnLockList.Contains(msg.m_id))
                {
                    mUnLockList.Remove(msg.m_id);
                }
            }
            // Raised after the records are updated, so listeners see the unlocked state.
            if (mUnLockDelegate != null)
            {
                mUnLockDelegate(msg.m_id);
            }            
        }

        //需要领取的消息
        private void OnNetMessage(GS2U_MonsterBookNeed_Sync msg)
        {
            if (msg.m_listRewardID != null)
            {
                // A reward request goes out at once for each listed id, with no user action; the
                // result comes back through the reward acknowledgement.
                foreach (var id in msg.m_listRewardID)
                {
                    U2GS_MonsterBookReward_Request r = new U2GS_MonsterBookReward_Request();
                    r.m_id = id;
                    Networker.Instance.SendMessage<U2GS_MonsterBookReward_Request>(r);
                }
            }
            if (msg.m_listUnlockID != null)
            {
                // Ids already pending are not added again.
                foreach (ushort id in msg.m_listUnlockID)
                {
                    if (!mUnLockList.Contains(id))
                    {
                        mUnLockList.Add(id);
                    }
                }
            }            
        }

        //进入新地图
        private void OnNetMessage(GS2U_MonsterBookEnterNewMap_Sync msg)
        {
            // Sets the flag that makes the public HaveUnlockObject return true until GetNewMap
            // clears it.
            newMapUnlock = true;
            RedPointManager.Instance.MarkRedPointChange(RedPointType.MonsterHandbook);
        }
        #endregion 

        #region 发送网络消息
        //请求怪物图鉴界面信息
        void SendMsg_MonsterBook_Request()
        {
            // The request carries no fields; the answer is the full handbook acknowledgement.
            U2GS_MonsterBook_Request r = new U2GS_MonsterBook_Request();
            Networker.Instance.SendMessage<U2GS_MonsterBook_Request>(r);
        }

        //请求拍照
        void SendMsg_MonsterBookSnap_Request(ushort id)
        {
            U2GS_MonsterBookSnap_Request r = new U2GS_MonsterBookSnap_Request();
            r.m_id = id;
            Networker.Instance.SendMessage<U2GS_MonsterBookSnap_Request>(r);
        }

        //请求领取图鉴奖励
        void SendMsg_MonsterBookReward_Request(ushort id)
        {
            U2GS_MonsterBookReward_Request r = new U2GS_MonsterBookReward_Request();
            r.m_id = id;
            Networker.Instance.SendMessage<U2GS_MonsterBookReward_Request>(r);
        }

        //请求收集图鉴
        void SendMsg_MonsterBookUnLock_Request(ushort id)
        {
            U2GS_MonsterBookUnlock_Request r = new U2GS_MonsterBookUnlock_Request();
            r.m_id = id;
            Networker.Instance.SendMessage<U2GS_MonsterBookUnlock_Request>(r);
        }

        #endregion

        /// <summary>
        /// True when a new map was entered or any unlock is pending.
        /// </summary>
        public bool HaveUnlockObject()
        {
            return newMapUnlock || mUnLockList.Count > 0;
        }
    }
}
