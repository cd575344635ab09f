/*
 * Drives speech for monsters in an instance. Each monster that finishes initializing outside the
 * arena map gets a DialogueObject, and game signals plus the two public attack hooks set trigger
 * flags on the entry for the matching monster. Each Update call prunes entries that are gone or
 * have no config, then calls Refrash on each one. Refrash rolls a chance and, if a flagged trigger
 * has configured content, shows a dialogue box or a head bubble through the HUD manager. Two
 * clocks per entry then run in turn, a display timer and then a cooldown whose end clears the
 * flags, while leaving a scene clears every HUD element and the list.
 */
using System;
using System.Collections.Generic;
using PelnoTra;
using UnityEngine;
using Fm.Logic.ProtocolNew;
using Database;
using NpcDancer;
using Common;

/// <summary>
/// 副本内设置怪物说话
/// </summary>
public class DialogueManager : Singleton<DialogueManager>
{
    /// <summary>
    /// Entries are added by OnMonsterInited and removed by Update or OnExitScene, and both
    /// JudgeIsLegal overloads search this list linearly.
    /// </summary>
    private List<DialogueObject> mDialogueObjects = new List<DialogueObject>();

    #region 跳舞

    /// <summary>
    /// Taken from NpcDancerMgr.Instance in Initialize and disposed in Uninitialize; while it is
    /// set, Update refreshes it before any dialogue entry.
    /// </summary>
    private NpcDancerMgr mNpcDancerMgr;

    #endregion

    #region override

    public override void Initialize()
    {
        // Each subscription here has a matching removal in Uninitialize, and adding one without
        // the other leaves a handler attached after shutdown.
        Game.Sig.monster.slot_MonsterEntityInited += OnMonsterInited;
        Game.Sig.property.slot_AttributeChange_int += OnAttribHChange_int;
        Game.Sig.property.slot_AttributeChange_float += OnAttribHChange_float;
        Game.Sig.scene.slot_RoleDead += OnRoleDead;
        Game.Sig.scene.slot_ExitScene += OnExitScene;

        mNpcDancerMgr = NpcDancerMgr.Instance;
    }

    public override void Uninitialize()
    {
        Game.Sig.monster.slot_MonsterEntityInited -= OnMonsterInited;
        Game.Sig.property.slot_AttributeChange_int -= OnAttribHChange_int;
        Game.Sig.property.slot_AttributeChange_float -= OnAttribHChange_float;
        Game.Sig.scene.slot_RoleDead -= OnRoleDead;
        Game.Sig.scene.slot_ExitScene -= OnExitScene;

        ((IDisposable)mNpcDancerMgr).Dispose();
        // Clearing the reference makes later Update calls skip the dancer refresh.
        mNpcDancerMgr = null;
    }

    #endregion

    #region update

    public void Update()
    {
        if(mNpcDancerMgr != null)
        {
            mNpcDancerMgr.Refrash();
        }

        if (mDialogueObjects.Count == 0)
        {
            return;
        }

        // Walks backwards so that RemoveAt on the current index does not shift entries that are
        // still to be visited.
        for (int i = mDialogueObjects.Count - 1; i >= 0; i--)
        {
            if (mDialogueObjects[i] == null)
            {
                mDialogueObjects.RemoveAt(i);
                continue;
            }
            // A monster without a monsterbox config never speaks, so its entry is dropped on the
            // first Update after it is added.
            if (mDialogueObjects[i].mMonster == null || mDialogueObjects[i].mMonsterDialogCfg == null)
            {
                mDialogueObjects.RemoveAt(i);
                continue;
            }

            // A code of 0 is treated as a monster that no longer exists; ClearInfo first hides its
            // HUD elements and gives back its slot in the shared dialogue count.
            if (mDialogueObjects[i].mMonster.code == 0)
            {
                mDialogueObjects[i].ClearInfo();
                mDialogueObjects.RemoveAt(i);
                continue;
            }

            mDialogueObjects[i].Refrash();

            // A monster playing its run animation goes through the same path as a position change,
            // which sets the running trigger (key 4) unless the map is the arena.
            if(mDialogueObjects[i].mMonster != null
                && mDialogueObjects[i].mMonster.animation != null
                && mDialogueObjects[i].mMonster.animation.IsPlaying("run"))
            {
                OnAttribHChange_float(mDialogueObjects[i].mMonster, RolebaseAttribute.M_x, 0);
            }
        }
    }

    #endregion

    #region 事件处理

    /// <summary>
    /// Skipped on the arena map, so no entries exist there; the DialogueObject constructor loads
    /// the config, and monsters without one are pruned later by Update.
    /// </summary>
    private void OnMonsterInited(PelnoTra.Monster monster)
    {
        if (IsArena())
        {
            return;
        }

        if (monster == null)
        {
            return;
        }
        DialogueObject dialogue = new DialogueObject(monster);

        mDialogueObjects.Add(dialogue);
    }

    private void OnAttribHChange_int(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        if (IsArena())
        {
            return;
        }

        if (type != RolebaseAttribute.Hp)
        {
            return;
        }

        DialogueObject dialogue = JudgeIsLegal(character);
        if (dialogue == null)
        {
            return;
        }
    }

    /// <summary>
    /// Any change of M_x or M_y on a tracked monster counts as running, and the value itself is
    /// ignored.
    /// </summary>
    private void OnAttribHChange_float(PelnoTra.Character character, RolebaseAttribute type, float value)
    {
        if (IsArena())
        {
            return;
        }

        if (type != RolebaseAttribute.M_x && type != RolebaseAttribute.M_y)
        {
            return;
        }

        DialogueObject dialogue = JudgeIsLegal(character);
        if (dialogue == null)
        {
            return;
        }
        else
        {
            dialogue.mSelfBRunning = true;
        }
    }

    /// <summary>
    /// One death can set two flags: self-death on the dead monster's entry, and target-killed on
    /// the entry whose monster code matches the killer's code.
    /// </summary>
    private void OnRoleDead(Character character, Character.DeadInfo deadInfo)
    {
        if (IsArena())
        {
            return;
        }

        DialogueObject dialogue = JudgeIsLegal(character);
        if (dialogue != null)
        {
            dialogue.mSelfBeDie = true;
        }

        dialogue = JudgeIsLegal(deadInfo.m_killerCode);
        if (dialogue != null)
        {
            dialogue.mTargetBeDie = true;
        }
    }

    /// <summary>
    /// Called from outside with the attacking character; if that is a tracked monster, its attack
    /// trigger (key 0) is set.
    /// </summary>
    public void OnValidAttackAction(PelnoTra.Character character)
    {
        if (IsArena())
        {
            return;
        }

        DialogueObject dialogue = JudgeIsLegal(character);
        if (dialogue == null)
        {
            return;
        }

        dialogue.mTargetBeAttacked = true;
    }

    /// <summary>
    /// Called with the character that was hit; if it is a tracked monster, its be-attacked trigger
    /// (key 1) is set.
    /// </summary>
    public void OnValidBeAttackAction(PelnoTra.Character character)
    {
        if (IsArena())
        {
            return;
        }

        DialogueObject dialogue = JudgeIsLegal(character);
        if (dialogue == null)
        {
            return;
        }

        dialogue.mSelfBeAttacked = true;
    }

    /// <summary>
    /// ClearInfo runs before Clear so that every visible box and bubble is taken off the HUD and
    /// the static open-dialogue count drops for each box still showing; the scene id is not used.
    /// </summary>
    private void OnExitScene(int id)
    {
        if (mDialogueObjects.Count > 0)
        {
            for (int i = 0; i < mDialogueObjects.Count; i++)
            {
                if (mDialogueObjects[i] != null)
                {
                    mDialogueObjects[i].ClearInfo();
                }
            }
        }
        mDialogueObjects.Clear();
    }

    #endregion
    
    #region 接口

    /// <summary>
    /// 判断目标对象是否合法
    /// </summary>
    /// <param name="character"></param>
    /// <returns></returns>
    private DialogueObject JudgeIsLegal(Character character)
    {
        // Returns the first entry holding this exact object, or null.
        if (character == null)
        {
            return null;
        }

        for (int i = 0; i < mDialogueObjects.Count; i++)
        {
            DialogueObject dialogue = mDialogueObjects[i];
            if (dialogue == null || dialogue.mMonster == null)
            {
                continue;
            }

            // The casts to object force a reference comparison, so any == operator declared on the
            // character or monster types is not used.
            if ((object)dialogue.mMonster == (object)character)
            {
                return dialogue;
            }

        }

        return null;
    }

    private DialogueObject JudgeIsLegal(ulong code)
    {
        // Matches by monster code instead of by object; 0 means no character and returns null
        // without searching, and Find returns the first match or null.
        if (code == 0)
        {
            return null;
        }

        return mDialogueObjects.Find((item) =>
        {
            if (item == null)
            {
                return false;
            }

            if (item.mMonster == null)
            {
                return false;
            }

            if (item.mMonster.code == code)
            {
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// 重置所有对象的设置
    /// </summary>
    private void ResetAll()
    {
        if (mDialogueObjects.Count == 0)
        {
            return;
        }
        for (int i = 0; i < mDialogueObjects.Count; i++)
        {
            if (mDialogueObjects != null)
            {
                mDialogueObjects[i].Reset();
            }
        }
    }

    /// <summary>
    /// 是否竞技场
    /// </summary>
    /// <returns></returns>
    private bool IsArena()
    {
        // Arena here means the active scene's map config has subtype 18; with no active scene, or
        // no config for its map id, the result is false and dialogue stays on.
        if (WorldState.activeScene != null)
        {
            Cfgmapsetting cfgmap = Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (cfgmap != null && cfgmap.subtype == 18)
            {
                return true;
            }
        }

        return false;
    }
    #endregion
    #region 子类

    /// <summary>
    /// 单个怪
    /// </summary>
    private class DialogueObject
    {
        /// <summary>
        /// Flat pairs built by InitData, a trigger key as text followed by its line, such as
        /// {"0","Hi","3","Bye"} when only p0 and p3 are filled; it stays null when GetAll returns
        /// no configs.
        /// </summary>
        private string[] mDiaStrings;

        /// <summary>
        /// Trigger flags set by the manager's handlers and cleared by Reset; ChoiceShowDia and
        /// ChoiceShowPliz read them to decide which trigger key fires.
        /// </summary>
        public bool mTargetBeAttacked = false;
        public bool mTargetBeDie = false;
        public bool mSelfBeAttacked = false;
        public bool mSelfBeDie = false;
        public bool mSelfBRunning = false;

        /// <summary>
        /// mIsCD blocks new rolls while either clock runs, and mIsShowing chooses which clock
        /// Refrash advances.
        /// </summary>
        private bool mIsCD = false;
        private bool mIsShowing = false;

        private CommonHelper.Clocks mClocks;    //CD
        private CommonHelper.Clocks mShowClocks;    //出现后显示多久

        /// <summary>
        /// Static, so it counts dialogue boxes open across all monsters; ShowContentDia raises it,
        /// and the show clock's end callback or ClearInfo lowers it.
        /// </summary>
        private static int mAllOpenDia = 0;

        /// <summary>
        /// Static seed offset shared by all monsters; each roll adds to it so that entries seeding
        /// within the same whole second still get different seeds.
        /// </summary>
        private static int mRandomTool = 1000;
        /// <summary>
        /// Chance per roll in tenths, 1 to 10, set from the config odds in the constructor.
        /// </summary>
        private int mChanceToolDia = 1;
        private int mChanceToolPliz = 1;

        public Cfgmonsterbox mMonsterDialogCfg;
        public PelnoTra.Monster mMonster;

        /// <summary>
        /// Maps each trigger key to candidate content: dialogue lines come from mDiaStrings and
        /// bubble ids from param2.
        /// </summary>
        private Dictionary<int, List<string>> mTriggerTypesDia = new Dictionary<int, List<string>>();
        private Dictionary<int, List<int>> mTriggerTypesPliz = new Dictionary<int, List<int>>();

        /// <summary>
        /// Snapshots of each dictionary's keys, read by position in the Choice methods; both are
        /// filled once in the constructor, so their counts match the dictionaries.
        /// </summary>
        private List<int> mKeysDia = new List<int>();
        private List<int> mKeysPliz = new List<int>();

        private int mShowType = 1;    // 1 冒泡  2 图片

        private float mPlizShowTime = 5f;    //一种类型冒泡后会冒泡/说话 的时间
        private float mCD = 15f;             //taunt之间的CD时间

        private string mContent = "";   //内容    

        public DialogueObject(PelnoTra.Monster monster)
        {
            // A null monster leaves the entry without config, and Update then removes it.
            mMonster = monster;

            if (mMonster == null)
            {
                return;
            }

            // InitData must run first, because it fills mDiaStrings, which the dialogue
            // InitTriggerData call reads.
            mMonsterDialogCfg = InitData(monster.id);
            if (mMonsterDialogCfg != null)
            {
                // Integer division then clamp: odds1 of 35 gives 3 (30%), 0 gives 1, and 250 gives
                // 10.
                mChanceToolDia = Mathf.Clamp(mMonsterDialogCfg.odds1 / 10, 1, 10);  //概率10%-100%
                mChanceToolPliz = Mathf.Clamp(mMonsterDialogCfg.odds2 / 10, 1, 10);  //概率10%-100%

                //事件触发类型赋值-对白
                InitTriggerData<string>(ColltectAllTrigger(monster.id), mDiaStrings, mTriggerTypesDia);
                //事件触发类型赋值-头上冒泡
                InitTriggerData<int>(ColltectAllTrigger(monster.id, 2), mMonsterDialogCfg.param2, mTriggerTypesPliz);
                //获得key集
                mKeysDia.AddRange(mTriggerTypesDia.Keys);
                mKeysPliz.AddRange(mTriggerTypesPliz.Keys);

                //CD
                mClocks = new CommonHelper.Clocks(
                    mCD,
                    true,
                    () =>
                    {
                        mIsCD = true;
                    },
                    () =>
                    {
                        // Ending the cooldown also drops every trigger flag set while the line was
                        // showing or cooling down, so only events after this point can start the
                        // next display.
                        mIsCD = false;
                        Reset();      //准备下一次攻击判断
                    }
                );

                //冒泡存在时间
                float time = mMonsterDialogCfg.time;
                // Display timer lasting the config's time. Its first callback sets both flags, and
                // its second hides whichever element mShowType says was shown and arms the
                // cooldown clock, so each display is followed by the mCD cooldown.
                mShowClocks = new CommonHelper.Clocks(
                    time,
                    true,
                    () =>
                    {
                        mIsCD = true;
                        mIsShowing = true;
                    },
                    () =>     // 结束显示后
                    {
                        if (mClocks != null)
                        {
                            mClocks.SetAlarm();
                        }

                        mIsShowing = false;
                        mIsCD = true;
                        //结束显示对白
                        if (mShowType == 1)
                        {
                            HUDSys.HUDManager.GetInstance.SetDialogueBox(mMonster, "", 0);
                            // Only dialogue boxes are counted, so only this branch gives back a
                            // slot.
                            mAllOpenDia--;
                        }

                        //结束显示冒泡
                        else if(mShowType == 2)
                        {
                            HUDSys.HUDManager.GetInstance.SetPliz(mMonster, 0, 0);   
                        }
                    }
                );
            }
        }

        /// <summary>
        /// 读取怪物对话数据的原始数据
        /// </summary>
        private Cfgmonsterbox InitData(int id)
        {
            // Scans every monsterbox config that lists this id. Lines from all matches are joined
            // into mDiaStrings, while the returned config is the last match, which supplies odds,
            // time and param2.
            Cfgmonsterbox data = null;

            List<string> values = new List<string>();
            List<Cfgmonsterbox> cfgList = new List<Cfgmonsterbox>();

            Cfgmonsterbox[] cfgDialogue = Cfgmonsterbox.GetAll();

            if (cfgDialogue != null && cfgDialogue.Length > 0)
            {
                for (int i = 0; i < cfgDialogue.Length; i++)
                {
                    if (cfgDialogue[i].ContainID(id))
                    {
                        cfgList.Add(cfgDialogue[i]);
                        if(!string.IsNullOrEmpty(cfgDialogue[i].p0))
                        {
                            values.Add("0");
                            values.Add(cfgDialogue[i].p0);
                        }
                        if (!string.IsNullOrEmpty(cfgDialogue[i].p1))
                        {
                            values.Add("1");
                            values.Add(cfgDialogue[i].p1);
                        }
                        if (!string.IsNullOrEmpty(cfgDialogue[i].p2))
                        {
                            values.Add("2");
                            values.Add(cfgDialogue[i].p2);
                        }
                        if (!string.IsNullOrEmpty(cfgDialogue[i].p3))
                        {
                            values.Add("3");
                            values.Add(cfgDialogue[i].p3);
                        }
                        if (!string.IsNullOrEmpty(cfgDialogue[i].p4))
                        {
                            values.Add("4");
                            values.Add(cfgDialogue[i].p4);
                        }

                        data = cfgDialogue[i];
                    }
                }
                // Only assigned when GetAll returns configs; a monster matched by none gets an
                // empty array, and InitTriggerData then adds nothing.
                mDiaStrings = values.ToArray();
            }

            return data;
        }

        /// <summary>
        /// 收集完整的触发数据 -> 怪物配置
        /// </summary>
        private int[] ColltectAllTrigger(int id, int triggerType = 1)
        {
            // Merges the trigger lists of every config for the monster, keeping first-seen order
            // and dropping duplicates, so the later dataDic.Add calls never meet the same key
            // twice.
            List<int> trigger = new List<int>();

            List<Cfgmonsterbox> cfg = Cfgmonsterbox.GetByMonsterId(id);
            foreach (Cfgmonsterbox item in cfg)
            {
                // Any triggerType other than 1 selects trigger2.
                int[] itemTriggers = triggerType == 1 ? item.trigger1 : item.trigger2;
                if (itemTriggers != null && itemTriggers.Length > 0)
                {
                    foreach (var element in itemTriggers)
                    {
                        if (!trigger.Contains(element))
                        {
                            trigger.Add(element);
                        }
                    }
                }
            }
            return trigger.ToArray();
        }

        /// <summary>
        /// 初始化怪物对白事件触发类型的数据
        /// </summary>
        private void InitTriggerData<T>(int[] triggerAry, T[] paramAry, Dictionary<int, List<T>> dataDic)
        {
            // Nothing is built unless both arrays are non-empty. paramAry is read as key, value
            // pairs, and an odd length makes every step skip, which leaves the dictionary empty.
            if (triggerAry != null && paramAry != null && triggerAry.Length > 0 && paramAry.Length > 0)
            {
                List<T> procedureHeap = new List<T>();
                List<T> durationHeap = new List<T>();
                List<T> copyData = new List<T>(paramAry);

                //take out -1，-2 -> procedure & duration and clair -1，-2 in heap
                if (copyData.Count % 2 == 0)
                {
                    for (int i = 0; i < copyData.Count; i += 2)
                    {
                        int key = Convert.ToInt32(copyData[i]);
                        if (key == -1)
                        {
                            procedureHeap.Add(copyData[i + 1]);
                        }
                        if (key == -2)
                        {
                            durationHeap.Add(copyData[i + 1]);
                        }
                    }
                }

                //initCfg
                for (int j = 0; j < triggerAry.Length; j++)
                {
                    if (copyData.Count % 2 == 0)
                    {
                        List<T> triggerValues = new List<T>();
                        for (int k = 0; k < copyData.Count; k += 2)
                        {
                            int key = Convert.ToInt32(copyData[k]);
                            if (key == triggerAry[j])
                            {
                                triggerValues.Add(copyData[k + 1]);
                            }
                        }
                        // Every trigger gets an entry, even an empty list, so the fallback step
                        // below can index dataDic by every trigger key.
                        dataDic.Add(triggerAry[j], triggerValues);
                    }
                }

                //judge durationHeap
                if (dataDic.Count > 0 && durationHeap.Count > 0)
                {
                    // For triggers [0,1] and params ["0","Hi","-2","Hm","-1","Ha"], the lists
                    // before this step are 0: [Hi] and 1: [], after it 0: [Hi] and 1: [Hm], and
                    // after the next step 0: [Hi, Ha] and 1: [Hm, Ha].
                    List<int> keys = new List<int>(triggerAry);
                    if (keys.Count > 0)
                    {
                        for (int i = 0; i < keys.Count; i++)
                        {
                            if (dataDic[keys[i]].Count == 0)
                            {
                                dataDic[keys[i]].AddRange(durationHeap);
                            }
                        }
                    }
                }

                //judge procedureHeap
                if (dataDic.Count > 0 && procedureHeap.Count > 0)
                {
                    //这个没有标识的需要添加到所有项目中
                    for (int i = 0; i < procedureHeap.Count; i++)
                    {
                        foreach (var item in dataDic.Keys)
                        {
                            dataDic[item].Add(procedureHeap[i]);
                        }
                    }
                }
            }
        }

        #region Refrash

        public void Refrash()
        {
            if (mMonsterDialogCfg == null || mMonster == null)
            {
                return;
            }

            //判断是否过CD
            if (mIsCD)
            {
                // While a display runs, only the show clock advances; after it ends, the cooldown
                // clock advances, both by Time.deltaTime. No roll happens until the cooldown's end
                // callback clears mIsCD.
                if (!mIsShowing)
                {
                    if (mClocks != null)
                    {
                        mClocks.TimesUp(Time.deltaTime);   //触发一次攻击，说一次话
                    }
                }

                else
                {
                    if(mShowClocks != null)
                    {
                        mShowClocks.TimesUp(Time.deltaTime);  //结束攻击，说最后那次话    
                    }
                }
                return;
            }

            //重置就绪或者释放中-》进行判断选择触发方式
            //根据状态选择触发事件
            if (BePass())
            {
                // BePass rolls on every call outside cooldown, even with no flag set; the chosen
                // type only shows content when a flagged key has content.
                if(mShowType == 1)
                {
                    ChoiceShowDia(mTriggerTypesDia);
                }

                else if(mShowType == 2)
                {
                    ChoiceShowPliz(mTriggerTypesPliz);
                }
            }
        }

        public void ClearInfo()
        {
            // Lowers the shared count only when a dialogue box is actually up, so calling this on
            // an idle entry leaves the count alone.
            if (mIsShowing && mShowType == 1)
            {
                mAllOpenDia--;
            }
            mIsShowing = false;
            HUDSys.HUDManager.GetInstance.SetPliz(mMonster, 0, 0);
            HUDSys.HUDManager.GetInstance.SetDialogueBox(mMonster, "", 0);
        }

        /// <summary>
        /// 选择内容-: string
        /// </summary>
        private void ChoiceShowDia(Dictionary<int, List<string>> dataHeap)
        {
            if (dataHeap.Count > 0)
            {
                // Walks keys in mKeysDia order. A shown line resets the flags, so later keys in
                // the same pass find theirs cleared, but if ShowContentDia returns early the next
                // flagged key can still show.
                for (int i = 0; i < dataHeap.Count; i++)
                {
                    // Keys outside 0 to 4 match no case and are ignored.
                    switch (mKeysDia[i])
                    {
                        case 0:     //攻击任意人
                            if (mTargetBeAttacked)
                            {
                                ShowContentDia(dataHeap[(mKeysDia[i])]);
                            }
                            break;

                        case 1:     //受到任意一次攻击
                            if (mSelfBeAttacked)
                            {
                                ShowContentDia(dataHeap[(mKeysDia[i])]);
                            }
                            break;
                        case 2:     //杀死目标
                            if (mTargetBeDie)
                            {
                                ShowContentDia(dataHeap[(mKeysDia[i])]);
                            }
                            break;
                        case 3:     //死亡
                            if (mSelfBeDie)
                            {
                                ShowContentDia(dataHeap[(mKeysDia[i])]);
                            }
                            break;
                        case 4:     //随机巡逻（开始巡逻--周期）
                            if (mSelfBRunning)
                            {
                                ShowContentDia(dataHeap[(mKeysDia[i])]);
                            }
                            break;
                    }
                }
            }
        }

        private void ShowContentDia(List<string> strList)
        {
            if (strList == null)
            {
                return;
            }

            if (strList.Count == 0)
            {
                return;
            }

            //控制对白出现数量
            if (mAllOpenDia > 1)
            {
                // With two boxes already open the line is dropped and the flags stay set, so this
                // check holds the count at two.
                return;
            }

            //随机选择内容
            UnityEngine.Random.InitState((int)UnityEngine.Time.realtimeSinceStartup + mRandomTool);
            // The seed is whole seconds since startup plus the shared offset, and stepping the
            // offset by 1000 keeps two picks in the same second from reusing a seed.
            mRandomTool += 1000;
            // Range with int bounds excludes the upper bound, so index runs from 0 to Count-1.
            int index = UnityEngine.Random.Range(0, strList.Count);

            //调用接口开始显示对白
            HUDSys.HUDManager.GetInstance.SetDialogueBox(mMonster, strList[index], 0);
            mAllOpenDia++;

            //reset
            Reset();

            // Arming the show clock sets mIsCD and mIsShowing through its first callback, so the
            // next Refrash only advances the display timer.
            if(mShowClocks != null)
            {
                mShowClocks.SetAlarm();
            }
        }

        /// <summary>
        /// 表情切换
        /// </summary>
        /// <param name="dataHeap"></param>
        private void ChoiceShowPliz(Dictionary<int, List<int>> dataHeap)
        {
            if (dataHeap.Count > 0)
            {
                for (int i = 0; i < dataHeap.Count; i++)
                {
                    switch (mKeysPliz[i])
                    {
                        case 0:     //攻击任意人
                            if (mTargetBeAttacked)
                            {
                                ShowContentPliz(dataHeap[(mKeysPliz[i])]);
                            }
                            break;

                        case 1:     //受到任意一次攻击
                            if (mSelfBeAttacked)
                            {
                                ShowContentPliz(dataHeap[(mKeysPliz[i])]);
                            }
                            break;
                        case 2:     //杀死目标
                            if (mTargetBeDie)
                            {
                                ShowContentPliz(dataHeap[(mKeysPliz[i])]);
                            }
                            break;
                        case 3:     //死亡
                            if (mSelfBeDie)
                            {
                                ShowContentPliz(dataHeap[(mKeysPliz[i])]);
                            }
                            break;
                        case 4:     //随机巡逻（开始巡逻--周期）
                            if (mSelfBRunning)
                            {
                                ShowContentPliz(dataHeap[(mKeysPliz[i])]);
                            }
                            break;
                    }
                }
            }
        }

        private void ShowContentPliz(List<int> strList)
        {
            // Bubbles do not touch mAllOpenDia, so they have no on-screen limit.
            if (strList == null)
            {
                return;
            }

            if (strList.Count == 0)
            {
                return;
            }

            //随机选择内容
            UnityEngine.Random.InitState((int)UnityEngine.Time.realtimeSinceStartup + mRandomTool);
            mRandomTool++;
            int index = strList.Count - 1 - UnityEngine.Random.Range(0, strList.Count);

            // Only this second draw, seeded from the frame count plus the first pick, is used.
            // Count-1-x keeps the index in 0 to Count-1; for example, Count 3 and a draw of 0 give
            // index 2.
            UnityEngine.Random.InitState(Time.frameCount + index);
            index = strList.Count - 1 - UnityEngine.Random.Range(0, strList.Count);

            //调用接口开始显示冒泡
            HUDSys.HUDManager.GetInstance.SetPliz(mMonster, strList[index], 0);
            //reset
            Reset();

            if (mShowClocks != null)
            {
                mShowClocks.SetAlarm();
            }
        }

        private bool BePass()
        {
            // The bubble roll comes first, and the dialogue roll happens only when it fails, so
            // dialogue shows with chance (1 - bubble) × dialogue; with both at 5 that is 0.5 × 0.5
            // = 25% per roll.
            mRandomTool += 10;
            //概率
            UnityEngine.Random.InitState((int)UnityEngine.Time.realtimeSinceStartup + mRandomTool);
            // Range(1,11) excludes 11, so poss is 1..10. A chance of 1 passes one time in ten, and
            // only a chance of 10 always passes.
            int poss = 11 - UnityEngine.Random.Range(1,11);

            //提供表情
            if(poss <= mChanceToolPliz)
            {
                // mShowType keeps this value until the next roll and also tells the show clock's
                // end callback which HUD element to hide.
                mShowType = 2;
                return true;
            }

            else
            {
                //提供对白
                mRandomTool += 1000;
                UnityEngine.Random.InitState((int)UnityEngine.Time.realtimeSinceStartup + mRandomTool);
                poss = 11 - UnityEngine.Random.Range(1, 11);

                if (poss <= mChanceToolDia)
                {
                    mShowType = 1;
                    return true;
                }
            }


            return false;
        }

        public void Reset()
        {
            // Called when a display starts and again when the cooldown ends.
            mTargetBeAttacked = false;
            mTargetBeDie = false;
            mSelfBeAttacked = false;
            mSelfBeDie = false;
            mSelfBRunning = false;
        }

        #endregion
    }
    #endregion
}
