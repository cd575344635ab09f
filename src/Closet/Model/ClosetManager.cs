/*
 * Keeps the client's wardrobe state for the local player and mediates between the closet UI, the
 * game server and the character's displayed fashion. OnStart filters the fashion config by career,
 * race and sex into a per-slot catalogue and a per-collection catalogue. Server messages fill the
 * owned table with remaining seconds per fashion (0 for permanent), and Update counts timed
 * entries down. Dress, undress and buy requests go out as messages, and the replies update the
 * worn-slot snapshot and the character. Red-point checks test whether an item could be unlocked
 * now, skipping ids the player has already seen, and that seen list is kept in PlayerPrefs per
 * character name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Network;
using Network.Messages;
using Goods;
using Game;
using Database;
using EquipmentDefine;
using UnityEngine;
namespace Closet.Model
{
    /// <summary>
    /// Singleton that implements both the public ICloset surface and the IClosetInternal surface;
    /// the explicit interface members route back through the singleton instance or the private
    /// fields below.
    /// </summary>
    public class ClosetManager : Singleton<ClosetManager>, IClosetInternal, ICloset
    {       
        /// <summary>
        /// Set to this in Initialize; until then ICloset.FashionActivate returns false.
        /// </summary>
        private IClosetInternal mInternalIns = null;

        // 时限时装
        private List<Cfgfashion> mTimeLimitKeys = new List<Cfgfashion>();
        /// <summary>
        /// Parallel to mTimeLimitKeys: index i holds the remaining seconds for the fashion at index
        /// i there, so every insert or removal must touch both lists at the same index.
        /// </summary>
        private List<float> mTimeLimitValues = new List<float>();

        // 时装相关数据
        private Dictionary<eFashionType, Cfgfashion> mCurrentFashionList = new Dictionary<eFashionType, Cfgfashion>();
        /// <summary>
        /// Slot shown as selected in the closet; reset to Hand on logout.
        /// </summary>
        private eFashionType mCurrentSelectType = eFashionType.Hand;
        /// <summary>
        /// Collection to its member fashions, filled by OnStart for the player's gender only and
        /// never including SubType 25 entries.
        /// </summary>
        private Dictionary<CfgfashionCollection, List<Cfgfashion>> mAllFashionSetDic = new Dictionary<CfgfashionCollection, List<Cfgfashion>>();
        /// <summary>
        /// Slot type to every fashion the local player's career, race and sex may use, rebuilt by
        /// OnStart.
        /// </summary>
        private Dictionary<eFashionType, List<Cfgfashion>> mAllFasionDic = new Dictionary<eFashionType, List<Cfgfashion>>();
        /// <summary>
        /// Owned fashions mapped to remaining seconds; a value of 0 marks permanent ownership.
        /// </summary>
        private Dictionary<Cfgfashion, uint> mMyFashionDic = new Dictionary<Cfgfashion, uint>();

        // 回调事件
        private FashionOperateResult mFashionOperateResult = null;
        private SelectFashionTypeChange mSelectChange = null;
        private ClosetLevelUp mClosetLevelUp = null;
        /// <summary>
        /// Fashion ids the player has already seen as unlockable; null until GetCheckedList loads
        /// it, and then used to suppress red points.
        /// </summary>
        private List<int> mCheckedList = null;
        // 消息
        NetMessageReg mMsgReger = null;

        // 第一次取得需要提示的时装
        private bool mfirstCheck = true;

        /// <summary>
        /// Localized format string that receives days, hours and minutes in GetTime.
        /// </summary>
        private readonly string STR_TIMELIMIT = Locale.TextManager.GetText_S(Locale.TextDef.closet_timelimit);
        /// <summary>
        /// Prefix of the PlayerPrefs key; the character name is appended so each character keeps
        /// its own seen list.
        /// </summary>
        private readonly string STR_LOCAL_REDPOINT_INFO = "ClosetRedPointInfo_";

        /// <summary>
        /// Subscribes to logout and attribute-change signals and registers handlers for the three
        /// server messages; Uninitialize undoes each of these.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            Sig.scene.slot_QuitToLogin += QuitToLogin;
            Sig.property.slot_AttributeChange_int += OnFashionChange;

            KeyValuePair<MessageType, NetMessageHandler>[] msg_pairs = 
            {
                NetMessageReg.Bind<GS2U_FashionList>(OnNetMessage),
                NetMessageReg.Bind<GS2U_FashionResult>(OnNetMessage),
                NetMessageReg.Bind<GS2U_FashionRoomLevelUp>(OnNetMessage)
            };

            mMsgReger = new NetMessageReg(msg_pairs);

            // ICloset.FashionActivate checks this reference, so it stays false-returning until
            // this line runs.
            mInternalIns = this;
        }
        /// <summary>
        /// Disposes the message registration once and nulls it, so a second call skips that step.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            Sig.scene.slot_QuitToLogin -= QuitToLogin;
            Sig.property.slot_AttributeChange_int -= OnFashionChange;
            if (mMsgReger != null)
            {
                mMsgReger.Dispose(); 
                mMsgReger = null;
            }
        }

        /// <summary>
        /// Drops per-session state and all UI callbacks, and sets mfirstCheck back to true so the
        /// catalogue and the seen list are reloaded for the next character.
        /// </summary>
        public void QuitToLogin()
        {
            mCurrentFashionList.Clear();
            mCurrentSelectType = eFashionType.Hand;
            
            mMyFashionDic.Clear();
            
            mFashionOperateResult = null;
            mSelectChange = null;
            mClosetLevelUp = null;

            mCheckedList = null;
            mfirstCheck = true;
        }

        /// <summary>
        /// Builds the catalogues for the local player; it does nothing once GetCheckedList has
        /// cleared mfirstCheck, so until then each call rebuilds both dictionaries from scratch.
        /// </summary>
        public void OnStart()
        {
            if (!mfirstCheck) return;

            PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
            int career = lp.props.GetBaseProp<int>(RolebaseAttribute.Career);
            Career careerProp = (Career)Cfgplayer_desc.GetBaseCareer(career);
            Race raceProp = (Race)lp.props.GetBaseProp<int>(RolebaseAttribute.Race);
            Sex sexProp = (Sex)lp.props.GetBaseProp<int>(RolebaseAttribute.Sex);

            // Reads the player's base career, race and sex once so the filter below can compare
            // each config entry against them.
            Cfgfashion[] allCfg = Cfgfashion.GetAll();
            if (allCfg != null)
            {
                // Returns true when an entry should be skipped: it must pass both the career test
                // and the race-and-sex test to be kept, and a null or empty career or race array
                // fails its test.
                Func<Cfgfashion, bool> couldPass = (cfg) =>
                {
                    bool career_pass = false;
                    int[] careers = cfg.career;
                    if (careers != null && careers.Length > 0)
                    {
                        foreach (int careerEntry in careers)
                        {
                            // Any one entry is enough: career 0, the player's base career, or a
                            // SubType of 6 each pass.
                            career_pass = cfg.SubType == 6 || careerEntry == 0 || careerEntry == (int)careerProp;
                            if (career_pass) break;
                        }
                    }

                    bool race_pass = false;
                    int[][] races = cfg.race;
                    if (races != null && races.Length > 0)
                    {
                        foreach (int[] raceEntry in races)
                        {
                            // Each race entry is a pair of race and sex; e.g. race 2 and sex 1
                            // pass only for a pair of exactly 2 and 1.
                            race_pass = raceEntry[0] == (int)raceProp && raceEntry[1] == (int)sexProp;
                            if (race_pass) break;
                        }
                    }

                    // Skipped if either test failed; for example a matching career with no
                    // matching race pair gives true, so the entry is left out.
                    return !career_pass || !race_pass;
                };

                // Cleared first because OnStart may run several times before the seen list is
                // loaded.
                mAllFashionSetDic.Clear();
                mAllFasionDic.Clear();
                foreach (Cfgfashion cfg in allCfg)
                {
                    if (couldPass(cfg)) continue;

                    {
                        eFashionType type = (eFashionType)cfg.SubType;
                        if (mAllFasionDic.ContainsKey(type))
                        {
                            mAllFasionDic[type].Add(cfg);
                        }
                        else
                        {
                            List<Cfgfashion> fashionList = new List<Cfgfashion>();
                            fashionList.Add(cfg);
                            mAllFasionDic.Add((eFashionType)cfg.SubType, fashionList);
                        }
                    }

                    // 排除武器 SubType == 25 会对武器的显示产生影响
                    if (cfg.suits != null && cfg.SubType != 25)
                    {
                        // A fashion may belong to several collections; id 0 and ids with no
                        // collection config are skipped.
                        for (int i = 0; i < cfg.suits.Length; i++)
                        {
                            int collectionID = cfg.suits[i];
                            if (collectionID == 0) continue;

                            CfgfashionCollection collection = CfgfashionCollection.Get(collectionID);
                            if (collection == null) continue;
                            // Collection gender is 0 for sex 0 and 1 for any other sex value, so
                            // only collections of the player's gender are kept.
                            if (collection.gender != ((int)sexProp == 0 ? 0 : 1)) continue;

                            if (mAllFashionSetDic.ContainsKey(collection))
                            {
                                // Guards against listing the same fashion twice when its suits
                                // array repeats a collection id.
                                if (!mAllFashionSetDic[collection].Contains(cfg))
                                {
                                    mAllFashionSetDic[collection].Add(cfg);
                                }
                            }
                            else
                            {
                                List<Cfgfashion> fashions = new List<Cfgfashion>();
                                fashions.Add(cfg);
                                mAllFashionSetDic.Add(collection, fashions);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears the slot catalogue and writes the seen list to PlayerPrefs.
        /// </summary>
        public void OnRelease() 
        {
            mAllFasionDic.Clear();
            SaveCheckedList();
        }
        /// <summary>
        /// Counts the remaining time of timed fashions down by the frame time and drops those that
        /// run out.
        /// </summary>
        public void Update()
        {
            if (mTimeLimitValues.Count > 0)
            {
                // Walks backwards so RemoveAt on an expired entry does not shift the entries still
                // to be visited.
                for (int i = mTimeLimitValues.Count - 1; i >= 0; i--)
                {
                    float time = mTimeLimitValues[i] - Time.deltaTime;
                    if (time <= 0)
                    {
                        Cfgfashion cfg = mTimeLimitKeys[i];

						mTimeLimitValues.RemoveAt(i);              
						// Ownership is dropped locally at once, before any server reply arrives.
						mMyFashionDic.Remove(cfg);
						mTimeLimitKeys.RemoveAt(i);

						PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
						if (lp != null)
						{
							eFashionType type = (eFashionType)cfg.SubType;
							// Sends an undress request only if the player's base attribute for
							// that slot still holds this fashion's id.
							Action<RolebaseAttribute> checkEqipAndTakeOff = (att) =>
							{
								if (lp.props.GetBaseProp<int>(att) == cfg.Id)
								{
									IClosetInternal ic = ClosetManager.Instance;
									ic.OperateFashion(cfg, eFashionOperate.Undress);
								}
							};

							switch (type)
							{
								case eFashionType.Back: checkEqipAndTakeOff(RolebaseAttribute.FashionWing); break;
								case eFashionType.Breastplate: checkEqipAndTakeOff(RolebaseAttribute.FashionClothes); break;
								case eFashionType.Emoticon: checkEqipAndTakeOff(RolebaseAttribute.FashionExpression); break;
								case eFashionType.Hand: checkEqipAndTakeOff(RolebaseAttribute.FashionMajorHand); break;
								case eFashionType.Helmat: checkEqipAndTakeOff(RolebaseAttribute.FashionHead); break;
								case eFashionType.Spirit: checkEqipAndTakeOff(RolebaseAttribute.FashionSpirit); break;
							}
						}

						// Refreshes the closet panel after each expiry so the lost item no longer
						// shows as owned.
						UI.ClosetPanel.RefrashRight();
                    }
                    else
                    {
                        mTimeLimitValues[i] = time;
                    }
                }
            }
        }

        /// <summary>
        /// Calls OnStart first so the catalogue is built before anything reads it; the count is of
        /// owned entries, timed ones included.
        /// </summary>
        int ICloset.GetMyFashionCount()
        {
            this.OnStart();
            return mMyFashionDic.Count;
        }
        /// <summary>
        /// True if the closet can level up or any fashion in any slot earns a red point.
        /// </summary>
        bool ICloset.FashionActivate()
        {
            return mInternalIns != null && (CouldLevelUp() || mInternalIns.FashionActivate(eFashionType.None, true));
        }
        /// <summary>
        /// Looks the id up in config and tests ownership through the internal interface; owning a
        /// timed copy counts too.
        /// </summary>
        bool ICloset.HaveThis(int id)
        {           
            IClosetInternal ic = ClosetManager.Instance;
            return ic.HavedThis(Cfgfashion.Get(id));
        }
        bool ICloset.HavedThis(Cfgfashion cfg)
        {
            IClosetInternal ic = ClosetManager.Instance;
            return ic.HavedThis(cfg);
        }

        Dictionary<eFashionType, List<Cfgfashion>> IClosetInternal.AllFasionData { get { return mAllFasionDic; } }
        Dictionary<Cfgfashion, uint> IClosetInternal.MyFasionData { get { return mMyFashionDic; } }
        Dictionary<CfgfashionCollection, List<Cfgfashion>> IClosetInternal.AllFasionSetData { get { return mAllFashionSetDic; } }
        eFashionType IClosetInternal.CurSelectType { get { return mCurrentSelectType; } }

        /// <summary>
        /// Stores the new slot and notifies any subscriber with it.
        /// </summary>
        void IClosetInternal.SelectFashionType(eFashionType type)
        {
            mCurrentSelectType = type;
            if (mSelectChange != null)
            {
                mSelectChange(mCurrentSelectType);
            }
        }
        /// <summary>
        /// The day count is turned into seconds in SendMsg_BuyFashion, and the SubType goes along
        /// as the type byte.
        /// </summary>
        void IClosetInternal.BuyFashion(Cfgfashion cfg, uint time)
        {
            SendMsg_BuyFashion((uint)cfg.Id, time, (byte)cfg.SubType);
        }
        /// <summary>
        /// A null config sends nothing; any operate value other than Dress is sent as an undress
        /// request.
        /// </summary>
        void IClosetInternal.OperateFashion(Cfgfashion cfg, eFashionOperate operate)
        {
            if (cfg == null) return;

            SendMsg_OperateFashion((uint)cfg.Id, operate == eFashionOperate.Dress);
        }
        void IClosetInternal.LevelUp() { SendMsg_FasionRoomLevelUp(); }

        /// <summary>
        /// Same request as OperateFashion, but reports whether a message was sent.
        /// </summary>
        bool IClosetInternal.Operate(eFashionOperate operate, Cfgfashion fashion) 
        {
            if(fashion != null)
            {
                SendMsg_OperateFashion((uint)fashion.Id, operate == eFashionOperate.Dress);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// True for both permanent and still-running timed ownership.
        /// </summary>
        bool IClosetInternal.HavedThis(Cfgfashion cfg) { return mMyFashionDic.ContainsKey(cfg); }
        /// <summary>
        /// True only if every member of the collection is owned permanently; an empty member list
        /// gives true. The collection is expected to be a key that OnStart put in the set
        /// dictionary.
        /// </summary>
        bool IClosetInternal.HavedThis(CfgfashionCollection cfg)
        {
            List<Cfgfashion> cfgList = mAllFashionSetDic[cfg];
            bool haved = true;
            cfgList.ForEach((item) =>
            {
                // A timed member (value above 0) or a missing one makes the result false.
                haved &= mMyFashionDic.ContainsKey(item) ? (mMyFashionDic[item] == 0) : false;
            });
            return haved;
        }
        /// <summary>
        /// Expects cfg to be a timed fashion in the timer lists; the remaining seconds are
        /// truncated to whole seconds before formatting.
        /// </summary>
        string IClosetInternal.GetTime(Cfgfashion cfg)
        {
            int key = mTimeLimitKeys.IndexOf(cfg);
            float time = mTimeLimitValues[key];

            // For example 90061 seconds gives 1 day, 1 hour and 1 minute; the seconds part is not
            // shown.
            System.TimeSpan span = new System.TimeSpan(0, 0, (int)time);
            return string.Format(STR_TIMELIMIT, span.Days, span.Hours, span.Minutes);
        }
        /// <summary>
        /// The first call loads the seen list, so mCheckedList is ready before it is read; a red
        /// point also needs the id to be unseen.
        /// </summary>
        bool IClosetInternal.FashionActivate(Cfgfashion cfg, bool isRedPoint)
        {            
            if(mfirstCheck) this.GetCheckedList();

            if (isRedPoint) return CouldBeActivate(cfg, true) && !mCheckedList.Contains(cfg.Id);
            return CouldBeActivate(cfg);
        }
        /// <summary>
        /// Returns on the first fashion that qualifies; eFashionType.None searches every slot,
        /// while any other type reads only that slot's list.
        /// </summary>
        bool IClosetInternal.FashionActivate(eFashionType fashionType, bool isRedPoint)
        {
            if(mfirstCheck) this.GetCheckedList();

            // In red-point mode a fashion counts only if it is unseen and unlockable through a
            // permanent cost.
            if (fashionType == eFashionType.None)
            {
                foreach (var kvp in mAllFasionDic)
                {
                    for (int i = 0; i < kvp.Value.Count; i++)
                    {
                        Cfgfashion cfg = kvp.Value[i];
                        if (isRedPoint)
                        {
                            if (!mCheckedList.Contains(cfg.Id))
                            {
                                if (CouldBeActivate(cfg, isRedPoint))
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            if (CouldBeActivate(cfg, isRedPoint))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            else
            {
                // The slot must be a key in the catalogue, which holds only slots that had at
                // least one matching config entry.
                foreach (Cfgfashion cfg in mAllFasionDic[fashionType])
                {
                    if (isRedPoint)
                    {
                        if (!mCheckedList.Contains(cfg.Id))
                        {
                            if (CouldBeActivate(cfg, isRedPoint))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        if (CouldBeActivate(cfg, isRedPoint))
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Takes a snapshot of the six worn slots from the player's base attributes, so
        /// GetStartFashion can later return what was worn when the closet opened; a slot whose id
        /// has no config is stored as null.
        /// </summary>
        void IClosetInternal.SaveStartState()
        {
            PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();

            if (mCurrentFashionList.ContainsKey(eFashionType.Hand)) mCurrentFashionList[eFashionType.Hand] = Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionMajorHand));
            else mCurrentFashionList.Add(eFashionType.Hand, Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionMajorHand)));

            if (mCurrentFashionList.ContainsKey(eFashionType.Helmat)) mCurrentFashionList[eFashionType.Helmat] = Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionHead));
            else mCurrentFashionList.Add(eFashionType.Helmat, Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionHead)));

            if (mCurrentFashionList.ContainsKey(eFashionType.Emoticon)) mCurrentFashionList[eFashionType.Emoticon] = Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionExpression));
            else mCurrentFashionList.Add(eFashionType.Emoticon, Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionExpression)));

            if (mCurrentFashionList.ContainsKey(eFashionType.Breastplate)) mCurrentFashionList[eFashionType.Breastplate] = Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionClothes));
            else mCurrentFashionList.Add(eFashionType.Breastplate, Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionClothes)));

            if (mCurrentFashionList.ContainsKey(eFashionType.Back)) mCurrentFashionList[eFashionType.Back] = Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionWing));
            else mCurrentFashionList.Add(eFashionType.Back, Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionWing)));

            if (mCurrentFashionList.ContainsKey(eFashionType.Spirit)) mCurrentFashionList[eFashionType.Spirit] = Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionSpirit));
            else mCurrentFashionList.Add(eFashionType.Spirit, Cfgfashion.Get(lp.props.GetBaseProp<int>(RolebaseAttribute.FashionSpirit)));
        }
        /// <summary>
        /// Returns null for a slot not in the snapshot, and also for a slot whose snapshot holds
        /// null.
        /// </summary>
        Cfgfashion IClosetInternal.GetStartFashion(eFashionType fashionType)
        {
            Cfgfashion cfg = null;
            if (mCurrentFashionList.ContainsKey(fashionType))
            {
                cfg = mCurrentFashionList[fashionType];
            }

            return cfg;
        }

        /// <summary>
        /// Marks a fashion as seen only while it is unlockable and not yet in the list, then sends
        /// result subscribers a null message so red points refresh; the seen list must already be
        /// loaded by a FashionActivate call.
        /// </summary>
        void IClosetInternal.AddCheckedList(Cfgfashion cfg)
        {
            if (CouldBeActivate(cfg) && !mCheckedList.Contains(cfg.Id))
            {
                mCheckedList.Add(cfg.Id);
                if (mFashionOperateResult != null)
                {
                    mFashionOperateResult(null);
                }
            }
        }

        /// <summary>
        /// The three event accessors combine and remove handlers on the private delegate fields
        /// that QuitToLogin nulls.
        /// </summary>
        event SelectFashionTypeChange IClosetInternal.SelectFashionTypeChangeEvent
        {
            add { if (mSelectChange == null)mSelectChange = value; else mSelectChange += value; }
            remove { if (mSelectChange != null)mSelectChange -= value; }
        }
        event ClosetLevelUp IClosetInternal.CloseLevelUpEvent
        {
            add { if (mClosetLevelUp == null)mClosetLevelUp = value; else mClosetLevelUp += value; }
            remove { if (mClosetLevelUp != null)mClosetLevelUp -= value; }
        }
        event FashionOperateResult IClosetInternal.FashionOperateResultEvent
        {
            add { if (mFashionOperateResult == null)mFashionOperateResult = value; else mFashionOperateResult += value; }
            remove { if (mFashionOperateResult != null)mFashionOperateResult -= value; }
        }

        /// <summary>
        /// Full ownership snapshot from the server: both ownership tables are cleared and rebuilt,
        /// and ids without config are skipped.
        /// </summary>
        private void OnNetMessage(GS2U_FashionList msg)
        {
            mMyFashionDic.Clear();
            mTimeLimitKeys.Clear();
            mTimeLimitValues.Clear();

            if (msg.m_datas != null)
            {
                foreach (FashionInfo info in msg.m_datas)
                {
                    Cfgfashion cfg = Cfgfashion.Get((int)info.m_fashionID);
                    if (cfg != null)
                    {
                        mMyFashionDic.Add(cfg, info.m_time);
                        // A non-zero time makes the entry timed, so Update starts counting it
                        // down.
                        if (info.m_time != 0)
                        {
                            mTimeLimitKeys.Add(cfg);
                            mTimeLimitValues.Add(info.m_time);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles a buy, dress or undress reply, updates local state, and then passes the message
        /// to result subscribers.
        /// </summary>
        private void OnNetMessage(GS2U_FashionResult msg)
        {
            Cfgfashion cfg = Cfgfashion.Get((int)msg.m_fashionID);
            if (cfg == null) return;

            // For dress and undress replies a value of 0 ends handling here, so subscribers are
            // not told.
            if (msg.m_type != 0 && msg.m_value == 0) return;
            eFashionType type = (eFashionType)cfg.SubType;

            if (msg.m_type == 0)//购买结果
            {
                if (mMyFashionDic.ContainsKey(cfg))
                {
                    mMyFashionDic[cfg] = msg.m_value;
                }
                else
                {
                    mMyFashionDic.Add(cfg, msg.m_value);
                }

                // A bought time above 0 starts a timer; a value of 0 means permanent, so any
                // running timer for that fashion is removed from both lists.
                if (msg.m_value != 0)
                {
                    mTimeLimitKeys.Add(cfg);
                    mTimeLimitValues.Add(msg.m_value);
                }
                else
                {
                    if (mTimeLimitKeys.Contains(cfg))
                    {
                        mTimeLimitValues.RemoveAt(mTimeLimitKeys.IndexOf(cfg));
                        mTimeLimitKeys.Remove(cfg);
                    }
                }
            }
            else if (msg.m_type == 1)//穿戴结果
            {
                // Records the fashion as worn in its slot and shows it on the local player.
                if (mCurrentFashionList.ContainsKey(type))
                {
                    mCurrentFashionList[type] = cfg;
                }
                else
                {
                    mCurrentFashionList.Add(type, cfg);
                }

                // for ui everywhere
                GameUtil.GetLocalPlayer().EquipFashion((EquipmentDefine.FashionEquipType)cfg.SubType, cfg.Id);
            }
            else if (msg.m_type == 2)//脱时尚结果
            {
                // The slot keeps its key with a null value, so GetStartFashion returns null for it
                // afterwards.
                if (mCurrentFashionList.ContainsKey((eFashionType)cfg.SubType))
                {
                    mCurrentFashionList[type] = null;
                }

                // for ui everywhere
                PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
                if (lp != null)
                {
                    lp.EquipFashion((EquipmentDefine.FashionEquipType)cfg.SubType, 0);
                }
            }

            if (mFashionOperateResult != null)
            {
                mFashionOperateResult(msg);
            }
        }
        /// <summary>
        /// Passes the new closet level to level-up subscribers.
        /// </summary>
        private void OnNetMessage(GS2U_FashionRoomLevelUp msg)
        {
            if (mClosetLevelUp != null)
            {
                mClosetLevelUp(msg.m_roomLevel);
            }
        }

        private void SendMsg_OperateFashion(uint fashionID, bool dress)
        {
            U2GS_OperateFashion msg = new U2GS_OperateFashion();
            msg.m_fashionID = fashionID;
            msg.m_flag = dress;
            Networker.Instance.SendMessage(msg);
        }
        /// <summary>
        /// Converts the time from days to seconds; for example 7 becomes 604800.
        /// </summary>
        private void SendMsg_BuyFashion(uint fashionID, uint time, byte type)
        {
            U2GS_BuyFashion msg = new U2GS_BuyFashion();
            msg.m_fashionID = fashionID;
            msg.m_time = time * 24 * 60 * 60;
            msg.m_type = type;
            Networker.Instance.SendMessage(msg);
        }
        private void SendMsg_FasionRoomLevelUp()
        {
            U2GS_FashionRoomLevelUp msg = new U2GS_FashionRoomLevelUp();
            Networker.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Applies a worn-fashion attribute change to any character's model; fashion ids pass
        /// through only when bit 0 of FashionFlag is clear, otherwise 0 is equipped.
        /// </summary>
        private void OnFashionChange(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
        {
            if (character == null || character.props == null || character.skin == null) return;

            int flagvalue = character.props.GetBaseProp<int>(RolebaseAttribute.FashionFlag);
            // For example a flag of 1 or 3 hides fashion, and 0 or 2 shows it.
            bool showFashion = (flagvalue & 1) == 0;

            switch (type)
            {
                case RolebaseAttribute.FashionClothes:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Body, showFashion ? value : 0);
                    break;
                case RolebaseAttribute.FashionMajorHand:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Weapon, showFashion ? value : 0);
                    break;
                case RolebaseAttribute.FashionHead:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Head, showFashion ? value : 0);
                    break;
                case RolebaseAttribute.FashionWing:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Wing, showFashion ? value : 0);
                    break;
                case RolebaseAttribute.FashionSpirit:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Spirit, showFashion ? value : 0);
                    break;
                case RolebaseAttribute.FashionExpression:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Expression, showFashion ? value : 0);
                    break;
                // A change of the flag itself re-equips all six slots from the stored attributes,
                // so toggling it shows or hides every piece at once.
                case RolebaseAttribute.FashionFlag:
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Body, showFashion ? character.props.GetBaseProp<int>(RolebaseAttribute.FashionClothes) : 0);
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Weapon, showFashion ? character.props.GetBaseProp<int>(RolebaseAttribute.FashionMajorHand) : 0);
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Head, showFashion ? character.props.GetBaseProp<int>(RolebaseAttribute.FashionHead) : 0);
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Spirit, showFashion ? character.props.GetBaseProp<int>(RolebaseAttribute.FashionSpirit) : 0);
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Wing, showFashion ? character.props.GetBaseProp<int>(RolebaseAttribute.FashionWing) : 0);
                    character.EquipFashion(EquipmentDefine.FashionEquipType.Expression, showFashion ? character.props.GetBaseProp<int>(RolebaseAttribute.FashionExpression) : 0);
                    break;
            }
        }

        /// <summary>
        /// Decides whether a fashion could be unlocked now. Owned permanently gives false. Owned
        /// timed needs a permanent option in timeLimit plus the permanent cost. Not owned allows
        /// the permanent route or, outside red-point mode, the timed route.
        /// </summary>
        private bool CouldBeActivate(Cfgfashion cfg, bool isRedPoint = false)
        {
            Func<int, bool> checkValid = (int item) =>
            {
                // checkValid reports whether timeLimit contains the given value; an empty array
                // always gives false.
                if (cfg.timeLimit.Length == 0) return false;
                for (int i = 0; i < cfg.timeLimit.Length; i++)
                {
                    if (cfg.timeLimit[i] == item)
                    {
                        return true;
                    }
                }
                return false;
            };

            if (mMyFashionDic.ContainsKey(cfg))
            {
                // Value 0 marks permanent ownership, so there is nothing left to unlock.
                if (mMyFashionDic[cfg] == 0) return false;
                else return checkValid(0) && CouldBeAcivatedItem(cfg, true);
            }
            else
            {
                // The permanent route needs a 0 in timeLimit and enough of the permanent cost
                // item.
                bool activatable = false;
                if (checkValid(0))
                {
                    activatable = activatable || CouldBeAcivatedItem(cfg, true);
                }
                // The timed route is offered only when timeLimit has more than one entry and red
                // points are not being computed, so red points reflect the permanent route only.
                if (cfg.timeLimit.Length > 1)
                {
                    if (!isRedPoint)
                    {
                        activatable = activatable || CouldBeAcivatedItem(cfg, false);
                    }
                }

                return activatable;
            }
        }
        /// <summary>
        /// Checks both the cost and the single unlock condition, and both must hold.
        /// </summary>
        private bool CouldBeAcivatedItem(Cfgfashion cfg, bool isForever)
        {
            bool aciveted = true;
            // A cost array is read as item id then required count; e.g. an item id with count 5
            // needs at least 5 in the bag. A missing cost or an item id without config counts as
            // paid.
            int[] costItem = isForever ? cfg.costItemForever : cfg.costItem;
            if (costItem != null && costItem.Length > 0)
            {
                Cfgitem itemCfg = Cfgitem.Get(costItem[0]);
                if (itemCfg != null)
                {
                    int count = BackpackInfoManager.Instance.GetItemCountInBag(costItem[0]);
                    aciveted = count >= costItem[1];
                }
            }

            bool condition = true;
            int[][] condition_Cfg = cfg.condition;
            // Only a config with exactly one condition row of two or three values is checked; any
            // other shape leaves the condition met.
            if (condition_Cfg != null && condition_Cfg.Length == 1)
            {
                if (condition_Cfg[0].Length == 3 || condition_Cfg[0].Length == 2 ) // key,value,value OR key,value
                {
                    int[] condition_temp = condition_Cfg[0];
                    // Key 1 compares the equipment refine maximum and key 2 the equipment star
                    // maximum against the second value; keys 3 and 4 compare the quality returned
                    // for the second value against the third; other keys leave the condition met.
                    switch (condition_temp[0])
                    {
                        case 1:
                        case 2:
                			int levelmax = condition_temp[0] == 1 ? DataUtil.EquipRefineMaxLevel() : DataUtil.EquipStarMaxLevel();
                            condition = levelmax >= condition_temp[1];
                            break;
                        case 3:
                        case 4:
                			int quliatymax = condition_temp[0] == 3 ? DataUtil.EquipQuliaty(condition_temp[1]) : DataUtil.PetQuliaty(condition_temp[1]);
                            condition = quliatymax >= condition_temp[2];
                            break;
                    }
                }
            }

            return aciveted && condition;
        }
        /// <summary>
        /// True when the stored closet score reaches the experience of the row for the current
        /// level and that level is below the highest level in the config.
        /// </summary>
        private bool CouldLevelUp()
        {
            //获取最大等级
            int maxLevel = 0;
            // The highest Level across all rows is the cap; with no rows it stays 0.
            foreach (CfgfashionCollectionLevel level in CfgfashionCollectionLevel.GetAll())
            {
                maxLevel = (maxLevel > level.Level ? maxLevel : level.Level);
            }

            PelnoTra.LocalPlayer lp = GameUtil.GetLocalPlayer();
            if (lp == null) return false;

            uint level_local = lp.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel);
            // Checked before clamping, so a stored level above the cap still counts as maxed.
            bool maxedLevel = level_local >= maxLevel;
            // For example a cap of 10 and a stored level of 12 reads the row for 10, while the
            // maxed flag already blocks level-up.
            level_local = (uint)Mathf.Clamp((int)level_local, 0, maxLevel);

            CfgfashionCollectionLevel cfg = CfgfashionCollectionLevel.Get((int)level_local);
            int limitScore = cfg != null ? cfg.Exp : 0;
            int score = lp.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetScore);
            // If no row exists for the level, the limit is 0 and any score of 0 or more qualifies.
            if (score >= limitScore && !maxedLevel) return true;
            return false;
        }

        /// <summary>
        /// Builds the catalogue and then loads the seen ids for this character; clearing
        /// mfirstCheck stops later OnStart calls from rebuilding.
        /// </summary>
        private void GetCheckedList()
        {
            this.OnStart();
            // Created before the PlayerPrefs lookup, so the list exists, possibly empty, even when
            // nothing is saved.
            mCheckedList = new List<int>();
            mfirstCheck = false;

            string charName = PelnoTra.LPersistentData.localPlayer.props.GetBaseProp<string>(RolebaseAttribute.Name);
            if (PlayerPrefs.HasKey(STR_LOCAL_REDPOINT_INFO + charName))
            {
                string savedIds = PlayerPrefs.GetString(STR_LOCAL_REDPOINT_INFO + charName);
                if (string.IsNullOrEmpty(savedIds)) return;
                // Saved ids are joined with a leading '+', so "+12+34" splits to "", "12" and "34"
                // and the empty part is skipped.
                string[] idParts = savedIds.Split('+');
                for (int i = 0; i < idParts.Length; i++)
                {
                    if (!string.IsNullOrEmpty(idParts[i]))
                        mCheckedList.Add(int.Parse(idParts[i]));
                }
            }
        }
        /// <summary>
        /// Writes nothing when the list was never loaded or is empty, so an earlier saved value is
        /// left in place.
        /// </summary>
        private void SaveCheckedList()
        {
            if (mCheckedList == null) return;

            string savedIds = "";
            // Each id is prefixed with '+'; the list 12 and 34 is written as "+12+34".
            mCheckedList.ForEach((checkedId) => savedIds += "+" + checkedId.ToString());
            if (string.IsNullOrEmpty(savedIds)) return;

            string charName = PelnoTra.LPersistentData.localPlayer.props.GetBaseProp<string>(RolebaseAttribute.Name);
            PlayerPrefs.SetString(STR_LOCAL_REDPOINT_INFO + charName, savedIds);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Static access to the singleton through the public ICloset interface only.
        /// </summary>
        public static ICloset GetInterface()
        {
            return ClosetManager.Instance;
        }
    }
}
