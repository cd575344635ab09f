/*
 * Keeps one HUD record per on-screen host (characters, or plant objects) in mHUDHeap, adding and
 * releasing records as game signals report scene entry, revival, target changes, death, sleep and
 * map changes. Each frame Refrash updates every record and then runs the mHUDChaceMachine queue,
 * which holds work that could not be done yet because the UI module reference was null or the
 * record did not exist. Attribute changes and combat or buff text are routed to records matched by
 * host code; combat text can create a record on the spot for a living monster. Initialize and
 * Uninitialize subscribe and unsubscribe the same nine signal handlers, and Uninitialize also
 * releases all records and destroys the helper singletons.
 */
using System;
using System.Collections.Generic;
using Game;
using JsonFx.Json;
using UnityEngine;
using Database;
using ProtoTable;
using UniScene;
using PelnoTra;

namespace HUDSys
{
    public class HUDManager : Singleton<HUDManager>, IHUDManager
    {
        /// <summary>
        /// UI module reference shared by every access path; AddHUD creates records directly only
        /// while it is non-null and otherwise defers the work. BackToLoginClearData sets it back to
        /// null so the next GetInstance or AddHUD fetches HUDPanel.Instance() again.
        /// </summary>
        private static IHUDUIModule mIHUDUIModule = null;
        /// <summary>
        /// Pets currently mounted, filled by Pet_slot_EnterMountState and emptied by
        /// Pet_slot_ExitMountState; Pet_slot_PetEntityInited skips these so a ridden pet gets no
        /// HUD.
        /// </summary>
        private List<Pet> mPetList = new List<Pet>();

        /// <summary>
        /// Fetches the UI module lazily on first access, so callers going through this property
        /// make sure it is set before any AddHUD call runs.
        /// </summary>
        public static IHUDManager GetInstance
        {
            get
            {
                if (mIHUDUIModule == null)
                {
                    mIHUDUIModule = HUDPanel.Instance();
                }

                return Singleton<HUDManager>.Instance;
            }
        }

        #region 初始化、反初始化处理
        public override void Initialize()
        {
            Sig.pet.slot_EnterSleepState             += Pet_slot_EnterSleepState;
            Sig.scene.slot_RoleDead                  += Scene_slot_RoleDead;
            Sig.scene.slot_EnterScene                += Scene_slot_EnterScene;
            Sig.scene.slot_RequestChangeMap          += Scene_slot_RequestChangeMap;
            Sig.property.slot_AttributeChange_int    += CharactorTitleChanged;
            Sig.player.slot_PlayerRevived            += Player_slot_PlayerRevived;
            Sig.player.slot_PlayerTargetChanged      += Player_slot_PlayerTargetChanged;
            Sig.property.slot_AttributeChange_float  += Property_slot_AttributeChange_float;
            Sig.property.slot_AttributeChange_str    += Property_slot_AttributeChange_str;
        }

        /// <summary>
        /// Handlers are removed first so no signal can add a record after Clear has emptied the
        /// list, and records are released while the helper singletons still exist.
        /// </summary>
        public override void Uninitialize()
        {
            Sig.scene.slot_RoleDead                  -= Scene_slot_RoleDead;
            Sig.scene.slot_EnterScene                -= Scene_slot_EnterScene;
            Sig.scene.slot_RequestChangeMap          -= Scene_slot_RequestChangeMap;
            Sig.property.slot_AttributeChange_int    -= CharactorTitleChanged;
            Sig.player.slot_PlayerRevived            -= Player_slot_PlayerRevived;
            Sig.pet.slot_EnterSleepState              -= Pet_slot_EnterSleepState;
            Sig.player.slot_PlayerTargetChanged      -= Player_slot_PlayerTargetChanged;
            Sig.property.slot_AttributeChange_float  -= Property_slot_AttributeChange_float;
            Sig.property.slot_AttributeChange_str    -= Property_slot_AttributeChange_str;

            Clear();
            Singleton<HUDWarehouse>.Destroy();
            Singleton<HUDBase>.Destroy();
            Singleton<HUDSchemeManager>.Destroy();
            Singleton<HUDCombatUIMgr>.Destroy();
        }
        #endregion

        //每帧刷新
        public void Refrash()
        {
            // Iterating from the end means that if a record's Update removes it from the list, the
            // records still to be visited do not shift; null slots are skipped.
            if (mHUDHeap.Count > 0)
            {
                for (int i = mHUDHeap.Count - 1; i >= 0; --i)
                {
                    if (mHUDHeap[i] != null)
                    {
                        mHUDHeap[i].Update();
                    }
                }
            }

            // Deferred actions run after all records have updated, so an action queued during this
            // frame sees the updated list.
            mHUDChaceMachine.Refrash();

            // TriggerRefrashHUDType sets this flag, and it is cleared here at the end of the
            // frame, so one trigger lasts for exactly one Refrash pass.
            Singleton<HUDBase>.Instance.IsTriggerCheckFT = false;
        }

        /// <summary>
        /// Releases every record and then empties the list; the deferred-action queue is left as it
        /// is.
        /// </summary>
        private void Clear()
        {
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; ++i)
                {
                    mHUDHeap[i].Release();
                }
            }

            mHUDHeap.Clear();
        }

        /// <summary>
        /// Returning to login drops the UI module reference as well as all records and combat UI
        /// state, so records for the next session wait for a fresh module.
        /// </summary>
        public void BackToLoginClearData()
        {
            Clear();
            Singleton<HUDCombatUIMgr>.Instance.Clear();
            Singleton<HUDWarehouse>.Instance.Uninitialize();
            mIHUDUIModule = null;
        }

        #region 系统事件处理器
        private void Npc_slot_NPCEntityInited(Npc npc)
        {
            AddHUD(npc);
        }

        private void Player_slot_PlayerEntityInited(Player player)
        {
            AddHUD(player);
        }

        /// <summary>
        /// Death removes a character's record in Scene_slot_RoleDead, so revival adds one back; a
        /// null player is ignored.
        /// </summary>
        private void Player_slot_PlayerRevived(Player player)
        {
            if (player != null)
                AddHUD(player);
        }

        /// <summary>
        /// Code of the last target that resolved to a Monster, starting at 0. It is updated only
        /// when the new target is a Monster, so clearing the target or picking a non-monster leaves
        /// the previous code here.
        /// </summary>
        private ulong mOldTarget = 0;
        /// <summary>
        /// Example: targeting monster A sets mOldTarget to A and adds its record; switching to
        /// target 0 removes A's record but mOldTarget stays A, so the next change looks A up again
        /// and finds nothing to remove.
        /// </summary>
        private void Player_slot_PlayerTargetChanged(ulong targetCode)
        {
            //移除旧目标的hud
            Monster oldMonster = GameUtil.GetEntityFromWorldState<Monster>(mOldTarget);
            if (oldMonster != null)
            {
                RemoveHUD(mOldTarget);
            }

            //为新目标添加hud
            Monster target = GameUtil.GetEntityFromWorldState<Monster>(targetCode);
            if (target != null)
            {
                mOldTarget = targetCode;
                AddHUD(target);
            }

            //激活所有HUD的战斗状态
            for (int i = 0; i < mHUDHeap.Count; i++)
            {
                // Every record is told the new target code, including the one just added for it.
                mHUDHeap[i].Player_slot_PlayerTargetChanged(targetCode);
            }
        }

        /// <summary>
        /// Returns the last monster target, not the current target, because mOldTarget is never
        /// reset to 0.
        /// </summary>
        public ulong PlayerCurTarget
        {
            get { return mOldTarget; }
        }

        /// <summary>
        /// On creation only monsters whose config row has type CONTROL get a HUD; other monsters
        /// get one when targeted or when combat text is shown for them.
        /// </summary>
        private void Monster_slot_MonsterEntityInited(Monster monster)
        {
            if (monster != null)
            {
                var monsterData = Cfgmonster.Get(monster.id);
                if (monsterData != null && (MonsterType)monsterData.MonsterType == MonsterType.CONTROL)
                {
                    AddHUD(monster);
                }
            }
        }

        /// <summary>
        /// Mounted pets are in mPetList and are skipped until they dismount.
        /// </summary>
        private void Pet_slot_PetEntityInited(Pet pet)
        {
            if (!mPetList.Contains(pet))
            {
                AddHUD(pet);
            }
        }

        //离开骑乘状态时，添加HUD
        private void Pet_slot_ExitMountState(Pet pet)
        {
            AddHUD(pet);
            mPetList.Remove(pet);
        }

        //进入骑乘状态时，关闭HUD
        private void Pet_slot_EnterMountState(Pet pet)
        {
            RemoveHUD(pet);
            mPetList.Add(pet);
        }

        /// <summary>
        /// Sleep removes the HUD without adding the pet to mPetList, so a later entity-init signal
        /// would add it again.
        /// </summary>
        private void Pet_slot_EnterSleepState(Pet pet)
        {
            RemoveHUD(pet);
        }

        private void Scene_slot_RoleDead(Character owner, Character.DeadInfo deadMsg)
        {
            RemoveHUD(owner);
        }

        /// <summary>
        /// Scene_slot_RequestChangeMap cleared every record, so entering the new scene re-adds the
        /// local player's own HUD.
        /// </summary>
        private void Scene_slot_EnterScene(int mapid)
        {
            LocalPlayer player = GameUtil.GetLocalPlayer();
            if (player != null)
            {
                AddHUD(player);
            }
        }

        private void Scene_slot_RequestChangeMap(string name)
        {
            Clear();
        }

        /// <summary>
        /// Removal is by host code, which also catches records whose host reference has changed
        /// since creation.
        /// </summary>
        private void Entity_slot_EntityUninitialize(Entity entity)
        {
            RemoveHUD(entity.code);
        }

        /// <summary>
        /// The title is refreshed once through HUDBase before every record receives the integer
        /// attribute change.
        /// </summary>
        private void CharactorTitleChanged(Character character, RolebaseAttribute type, int value, bool relativeValue)
        {
            Singleton<HUDBase>.Instance.RefrashTitle(character, type);
            for (int i = 0; i < mHUDHeap.Count; i++)
            {
                mHUDHeap[i].Property_slot_AttributeChange_int(character, type, value, relativeValue);
            }
        }

        private void Property_slot_AttributeChange_float(Character owner, RolebaseAttribute type, float value)
        {
            for (int i = 0; i < mHUDHeap.Count; i++)
            {
                mHUDHeap[i].Property_slot_AttributeChange_float(owner, type, value);
            }
        }

        private void Property_slot_AttributeChange_str(Character owner, RolebaseAttribute type, string value)
        {
            for (int i = 0; i < mHUDHeap.Count; i++)
            {
                mHUDHeap[i].Property_slot_AttributeChange_str(owner, type, value);
            }
        }
        #endregion

        #region IHUDManager interface
        /// <summary>
        /// Static shortcut to AddHUD on the singleton instance.
        /// </summary>
        public static bool Add(Character character)
        {
            return Singleton<HUDManager>.Instance.AddHUD(character);
        }

        /// <summary>
        /// Three outcomes: an existing record for the character's code gets its host refreshed and
        /// false is returned; with the UI module present a new HUDDataCharacter is added and true
        /// is returned; with no module the add is queued and false is returned.
        /// </summary>
        public bool AddHUD(Character character)
        {
            HUDData current = FindHUDData(character);
            if (current == null)
            {
                if (mIHUDUIModule != null)
                {
                    mHUDHeap.Add(new HUDDataCharacter(character));
                    return true;
                }
                else
                {
                    if (mIHUDUIModule == null)
                    {
                        // A module fetched here is not used for this call, which still goes
                        // through the queue.
                        mIHUDUIModule = HUDPanel.Instance();
                    }
                    // The character is copied into a local so the queued action captures this
                    // value.
                    Character cCha = character;
                    // The queued action reports false while the module is still null, and
                    // re-checks FindHUDData so a record added in the meantime is not duplicated.
                    mHUDChaceMachine.AddChaceAction(() =>
                    {
                        if (mIHUDUIModule != null)
                        {
                            if (FindHUDData(cCha) == null)
                            {
                                mHUDHeap.Add(new HUDDataCharacter(cCha));
                            }
                            return true;
                        }
                        return false;
                    });
                    return false;
                }
            }
            else
            {
                current.RefrashHost(character);
            }
            return false;
        }

        /// <summary>
        /// Same three outcomes as AddHUD for characters, but records are HUDDataPlantTrans matched
        /// by PlantTrans reference instead of by host code.
        /// </summary>
        public bool AddHUD(PlantTrans plant)
        {
            HUDData current = FindHUDData(plant);
            if (current == null)
            {
                if (mIHUDUIModule != null)
                {
                    mHUDHeap.Add(new HUDDataPlantTrans(plant));
                    return true;
                }
                else
                {
                    if (mIHUDUIModule == null)
                    {
                        mIHUDUIModule = HUDPanel.Instance();
                    }
                    var cPlant = plant;
                    mHUDChaceMachine.AddChaceAction(() =>
                    {
                        if (mIHUDUIModule != null)
                        {
                            if (FindHUDData(cPlant) == null)
                            {
                                mHUDHeap.Add(new HUDDataPlantTrans(cPlant));
                            }
                            return true;
                        }
                        return false;
                    });
                    return false;
                }
            }
            else
            {
                HUDDataPlantTrans pt = current as HUDDataPlantTrans;
                // An existing record has its PlantTrans field set to the argument.
                pt.PlantTrans = plant;
            }
            return false;
        }

        /// <summary>
        /// Static shortcut to RemoveHUD on the singleton instance.
        /// </summary>
        public static bool Delete(Character character)
        {
            return Singleton<HUDManager>.Instance.RemoveHUD(character);
        }

        //Character
        public bool RemoveHUD(Character character)
        {
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    if (mHUDHeap[i].Host == character)
                    {
                        // Release runs before the slot is nulled and removed; returning right
                        // after RemoveAt means the loop never continues over the shifted indices.
                        mHUDHeap[i].Release();
                        mHUDHeap[i] = null;
                        mHUDHeap.RemoveAt(i);
                        return false;
                    }
                }
            }
            return false;
        }

        public bool RemoveHUD(ulong code)
        {
            // code is unsigned, so this rejects only 0, which is the initial mOldTarget value; a
            // target change with no earlier target therefore removes nothing.
            if (code <= 0)
            {
                return false;
            }

            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    if (mHUDHeap[i].HostCode == code)
                    {
                        mHUDHeap[i].Release();
                        mHUDHeap[i] = null;
                        mHUDHeap.RemoveAt(i);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only HUDDataPlantTrans records are considered, compared by PlantTrans reference; the
        /// first match is released and removed.
        /// </summary>
        public bool RemoveHUD(PlantTrans plant)
        {
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    if (mHUDHeap[i] is HUDDataPlantTrans)
                    {
                        HUDDataPlantTrans pt = mHUDHeap[i] as HUDDataPlantTrans;
                        if (pt.PlantTrans == plant)
                        {
                            mHUDHeap[i].Release();
                            mHUDHeap[i] = null;
                            mHUDHeap.RemoveAt(i);
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Refreshes the record for the character's code if one exists; the result is false in
        /// every case.
        /// </summary>
        public bool RefrashHUD(Character character)
        {
            if (character == null)
            {
                return false;
            }
            HUDData hData = FindHUDData(character.code);
            if (hData != null)
            {
                hData.Refrash();
            }
            return false;
        }

        public bool RefrashHUD(ulong code)
        {
            HUDData hData = FindHUDData(code);
            if (hData != null)
            {
                hData.Refrash();
            }

            return false;
        }

        /// <summary>
        /// The hide request is always queued under the character; the action returns false until a
        /// record with that character's code exists, then applies isHide to it.
        /// </summary>
        public void HideHUD(Character character, bool isHide)
        {
            Character cha = character;
            mHUDChaceMachine.AddChaceAction(character, () =>
            {
                if (cha != null)
                {
                    HUDData hData = FindHUDData(character.code);
                    if (hData != null)
                    {
                        hData.ForceHide(isHide);
                        return true;
                    }
                    return false;
                }
                return false;
            });
        }

        /// <summary>
        /// Looks up HUDPanel.Instance() on each call instead of using the cached module field.
        /// </summary>
        public void ShutDown(bool value)
        {
            IHUDUIModule iHUDUIModule = HUDPanel.Instance();
            if (iHUDUIModule != null)
            {
                iHUDUIModule.ShutDown(value);
            }
        }
        /// <summary>
        /// Sets the HUDBase flag that Refrash clears at the end of the next frame.
        /// </summary>
        public void TriggerRefrashHUDType()
        {
            Singleton<HUDBase>.Instance.IsTriggerCheckFT = true;
        }

        public HUDScheme CreateHUDScheme(string name)
        {
            return Singleton<HUDSchemeManager>.Instance.AddHUDScheme(name);
        }

        /// <summary>
        /// Finds the target's record by host code, or creates one for a living monster; four buff
        /// types map to fixed text and any other type leaves buffText empty and returns without a
        /// message.
        /// </summary>
        public void BuffStateMsg(BuffEffectType buffType, Character target)
        {
            if (target == null)
            {
                return;
            }

            HUDData current = mHUDHeap.Find((ent) => { return ent.HostCode == target.code; });
            if (current == null)
            {
                current = CreateHUDForMonsterInCombat(target);
                if (current == null)
                {
                    return;
                }
            }

            string buffText = "";
            // isCenter starts true and each case sets it true, so every message that gets past the
            // empty-text check carries the OnUserLeft flag.
            bool isCenter = true;
            switch (buffType)
            {
                case BuffEffectType.BuffEffectFreeze:
                    {
                        buffText = HUDConstVariable.HUDCombatMsgTypeResLib[eHUDCombatMsgType.Frozen];
                        isCenter = true;
                        break;
                    }
                case BuffEffectType.BuffEffectSlowdown:
                    {
                        buffText = HUDConstVariable.HUDCombatMsgTypeResLib[eHUDCombatMsgType.Slow];
                        isCenter = true;
                        break;
                    }
                case BuffEffectType.BuffEffectSilence:
                    {
                        buffText = HUDConstVariable.HUDCombatMsgTypeResLib[eHUDCombatMsgType.NoMagic];
                        isCenter = true;
                        break;
                    }
                case BuffEffectType.BuffEffectDizzy:
                    {
                        buffText = HUDConstVariable.HUDCombatMsgTypeResLib[eHUDCombatMsgType.Dizziness];
                        isCenter = true;
                        break;
                    }

            }

            if (string.IsNullOrEmpty(buffText))
            {
                return;
            }

            // Example: a freeze buff on a target with a record sends the Frozen text in white with
            // flags BuffEffect | OnUserLeft.
            eHUDCombatMsgType combatMsgType = eHUDCombatMsgType.BuffEffect;
            if (isCenter)
            {
                combatMsgType = combatMsgType | eHUDCombatMsgType.OnUserLeft;
            }
            SetCombatMsg(buffText, Color.white, target.code, combatMsgType);
        }

        /// <summary>
        /// A non-null damageHp shows one number, the one at index (the first when index is
        /// negative), with its matching attack result if one exists. An empty damageHp shows
        /// nothing. When damageHp is null, each attack result produces its own message with zero
        /// damage.
        /// </summary>
        public void CombatMsg(Entity user, Entity target, List<uint> attackResult, List<int> damageHp, int damageBack = 0, int index = -1)
        {
            if (target == null)
            {
                return;
            }
            HUDData current;
            current = mHUDHeap.Find((ent) => { return ent.HostCode == target.code; });
            if (current == null)
            {
                current = CreateHUDForMonsterInCombat(target);
                if (current == null)
                {
                    return;
                }
            }
            // isModelPet is true only when the attacker is a local pet of type SystemPet, and both
            // text and colour analyzers receive it.
            Pet userPet = user as Pet;
            bool isModelPet = (userPet != null) && userPet.IsLocal() && (userPet.petType == PetType.SystemPet);
            Character cTarget = target as Character;
            // Relationship flags come from the target cast to Character, which is null when the
            // target is not a Character.
            eHUDCombatMsgType type = Singleton<HUDBase>.Instance.JudgeRelationship(cTarget);

            // Side flag is OnUserLeft or OnUserRight, depending on where HUDBase judges the target
            // to be relative to the user.
            eHUDCombatMsgType leftRight = Singleton<HUDBase>.Instance.JudgeIsLeft(user, target) ? eHUDCombatMsgType.OnUserLeft : eHUDCombatMsgType.OnUserRight;
            if (damageHp != null)
            {
                if (damageHp.Count == 0)
                {
                    return;
                }
                // The default index of -1 shows the first number.
                if (index < 0)
                {
                    index = 0;
                }
                // An index at or beyond the damage list length shows nothing. Example: damageHp
                // {120, 30}, attackResult {4}, index -1 becomes 0 and shows 120 with result 4;
                // index 1 shows 30 with result 0, because attackResult has only one entry.
                if (index < damageHp.Count)
                {
                    int att = 0;
                    if (attackResult != null && index < attackResult.Count)
                    {
                        att = (int)attackResult[index];
                    }
                    string combatText = Singleton<HUDBase>.Instance.AnalyzeCombatMsg(damageHp[index], att, isModelPet);
                    Color curColor = Singleton<HUDBase>.Instance.AnalyzerCombatMsgColor(damageHp[index], user, target, isModelPet, att);
                    // The attack result value is cast into the message-type flags and OR-ed with
                    // relationship and side, so it must use bits that do not clash with those
                    // flags.
                    HUDManager.Instance.SetCombatMsg(combatText, curColor, target.code, ((eHUDCombatMsgType)att | type | leftRight));
                }
            }
            else
            {
                if (attackResult != null)
                {
                    // With no damage list, each attack result gets its own zero-damage message;
                    // the colour call here leaves out the attack result argument.
                    for (int i = 0; i < attackResult.Count; i++)
                    {
                        int att = (int)attackResult[i];
                        string combatText = Singleton<HUDBase>.Instance.AnalyzeCombatMsg(0, (int)attackResult[i], isModelPet);
						Color curColor = Singleton<HUDBase>.Instance.AnalyzerCombatMsgColor(0, user, target, isModelPet);
                        HUDManager.Instance.SetCombatMsg(combatText, curColor, target.code, ((eHUDCombatMsgType)att | type | leftRight));
                    }
                }
            }
        }
        /// <summary>
        /// 角色框上显示一个泡泡图片
        /// </summary>
        /// <param name="character">Character.</param>
        /// <param name="plizID">Pliz id.</param>
        /// <param name="time">Time.</param>
        public void SetPliz(Character character, int plizID, float time)
        {
            if (character == null)
            {
                return;
            }
            if (GameUtil.GetLocalPlayer() == null)
            {
                return;
            }

            // Bubbles beyond 20 units of 2D distance from the local player are dropped; the record
            // is looked up by code and never created here.
            if ((GameUtil.GetLocalPlayer().position2d - character.position2d).magnitude > 20f)
            {
                return;
            }
            if (character == null)
            {
                return;
            }
            HUDData current;
            current = FindHUDData(character.code);
            if (current != null)
            {
                current.SetPliz(plizID, time);
            }
        }
        /// <summary>
        /// 角色框（角色头顶）出现动画对话框
        /// </summary>
        /// <param name="character">Character.</param>
        /// <param name="context">Context.</param>
        /// <param name="time">Time.</param>
        public void SetDialogueBox(Character character, string context, float time)
        {
            if (character == null)
            {
                return;
            }
            if (GameUtil.GetLocalPlayer() == null)
            {
                return;
            }

            // Same 20-unit 2D distance cutoff as SetPliz; no record is created if the character
            // has none.
            if ((GameUtil.GetLocalPlayer().position2d - character.position2d).magnitude > 20f)
            {
                return;
            }
            if (character == null)
            {
                return;
            }
            HUDData current = FindHUDData(character.code);
            if (current != null)
            {
                current.SetDialogue(context, time);
            }
        }
        /// <summary>
        /// 显示动态对话框
        /// </summary>
        /// <param name="context"></param>
        /// <param name="time"></param>
        public void SetDialogueBox(PlantTrans plant, string context, float time = 3.0f)
        {
            if (plant == null)
            {
                return;
            }
            if (GameUtil.GetLocalPlayer() == null)
            {
                return;
            }

            // Plant dialogue measures 3D distance from the local player's position to the plant's
            // root position, with the same 20-unit cutoff.
            if ((GameUtil.GetLocalPlayer().position - plant.rootPosition).magnitude > 20f)
            {
                return;
            }

            HUDData hudData = FindHUDData(plant);
            if (hudData != null)
            {
                hudData.SetDialogue(context, time);
            }
        }

        /// <summary>
        /// With no record yet, the title, colour and sprite are copied and queued; the action
        /// returns false until a record for the character exists, then applies both title parts.
        /// </summary>
        public void SetTitle(Character character, string title, Color styleColor, string styleSprite)
        {
            HUDData current = FindHUDData(character);
            if (current == null)
            {
                Character cCha = character;
                string cTitle = title;
                Color cStyleColor = styleColor;
                string cStyleSprite = styleSprite;
                mHUDChaceMachine.AddChaceAction(() =>
                {
                    if (FindHUDData(cCha) == null)
                    {
                        return false;
                    }
                    HUDManager.Instance.SetString(cCha, eHUDElement.Title, cTitle, cStyleColor);
                    HUDManager.Instance.SetSprite(cCha, eHUDElement.Title, cStyleSprite);
                    return true;
                });
                return;
            }
            HUDManager.Instance.SetString(character, eHUDElement.Title, title, styleColor);
            HUDManager.Instance.SetSprite(character, eHUDElement.Title, styleSprite);
        }

        /// <summary>
        /// Each type is marked hidden in the current scheme, then the hide state is re-applied to
        /// every record.
        /// </summary>
        public void AddHideType(params eHUDDataType[] hudTypes)
        {
            foreach (eHUDDataType type in hudTypes)
            {
                Singleton<HUDSchemeManager>.Instance.CurrentScheme.HideHUDType(type);
            }
            RefrashAllHUDHideProterty();
        }

        /// <summary>
        /// Un-hides each type in the current scheme, then re-applies hide state to all records.
        /// </summary>
        public void CancelHideType(params eHUDDataType[] hudTypes)
        {
            foreach (eHUDDataType type in hudTypes)
            {
                Singleton<HUDSchemeManager>.Instance.CurrentScheme.CancelHideHUDType(type);
            }
            RefrashAllHUDHideProterty();
        }

        /// <summary>
        /// Clears every hidden type from the current scheme and re-applies hide state to all
        /// records.
        /// </summary>
        public void ClearHideTypeList()
        {
            Singleton<HUDSchemeManager>.Instance.CurrentScheme.ClearAllHideHUDType();
            RefrashAllHUDHideProterty();
        }

        /// <summary>
        /// Forwards to the camera stored on HUDBase.
        /// </summary>
        public Camera HUDSceneCamera
        {
            get
            {
                return Singleton<HUDBase>.Instance.HUDSceneCamera;
            }
            set
            {
                Singleton<HUDBase>.Instance.HUDSceneCamera = value;
            }
        }

        /// <summary>
        /// Writes only to an existing record found by the character's code; characters without a
        /// record are ignored.
        /// </summary>
        public void SetInt(Character character, eHUDElement element, int value)
        {
            if (character == null)
            {
                return;
            }

            HUDData current;
            current = FindHUDData(character.code);
            if (current != null)
            {
                current.SetInt(value, element);
            }
        }

        /// <summary>
        /// Same lookup and no-record rule as SetInt, for a string element.
        /// </summary>
        public void SetString(Character character, eHUDElement element, string value)
        {
            if (character == null)
            {
                return;
            }
            HUDData current;
            current = FindHUDData(character.code);
            if (current != null)
            {
                current.SetString(value, element);
            }
        }

        /// <summary>
        /// Same lookup and no-record rule as SetInt, for a string with a colour.
        /// </summary>
        public void SetString(Character character, eHUDElement element, string value, Color color)
        {
            if (character == null)
            {
                return;
            }

            HUDData hudData = FindHUDData(character.code);
            if (hudData != null)
            {
                hudData.SetString(value, color, element);
            }
        }

        /// <summary>
        /// Same lookup and no-record rule as SetInt, for a sprite element.
        /// </summary>
        public void SetSprite(Character character, eHUDElement element, string value)
        {
            if (character == null)
            {
                return;
            }
            HUDData hudData = FindHUDData(character.code);
            if (hudData != null)
            {
                hudData.SetSprite(value, element);
            }
        }

        /// <summary>
        /// Delivers combat text only to an existing record with this host code; callers that need a
        /// record created use CombatMsg or BuffStateMsg.
        /// </summary>
        public void SetCombatMsg(string val, Color color, ulong code, eHUDCombatMsgType combatMsgType)
        {
            HUDData current;
            if (mHUDHeap.Count > 0)
            {
                current = mHUDHeap.Find((ent) => { return ent.HostCode == code; });
                if (current != null)
                {
                    current.SetString(val, color, combatMsgType);
                }
            }
        }

        /// <summary>
        /// Linear search that returns the first record with the host code, or null.
        /// </summary>
        private HUDData FindHUDData(ulong code)
        {
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    if (mHUDHeap[i].HostCode == code)
                    {
                        return mHUDHeap[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null character yields null; otherwise it matches by the character's code, like the
        /// code overload.
        /// </summary>
        private HUDData FindHUDData(Character character)
        {
            if (character == null)
            {
                return null;
            }
            var code = character.code;
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    if (mHUDHeap[i].HostCode == code)
                    {
                        return mHUDHeap[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches HUDDataPlantTrans records by PlantTrans reference; a null plant yields null.
        /// </summary>
        private HUDData FindHUDData(PlantTrans plant)
        {
            if (plant == null)
            {
                return null;
            }
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    if (mHUDHeap[i] is HUDDataPlantTrans)
                    {
                        HUDDataPlantTrans pt = mHUDHeap[i] as HUDDataPlantTrans;
                        if (pt.PlantTrans == plant)
                        {
                            return mHUDHeap[i];
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Records whose Scheme is null are forced hidden. Example: a record with a scheme whose
        /// Hide is false becomes visible, while one without a scheme is hidden.
        /// </summary>
        private void RefrashAllHUDHideProterty()
        {
            if (mHUDHeap.Count > 0)
            {
                for (int i = 0; i < mHUDHeap.Count; i++)
                {
                    HUDData hudData = mHUDHeap[i];
                    if (hudData != null)
                        hudData.ForceHide(hudData.Scheme != null ? hudData.Scheme.Hide : true);
                }
            }
        }

        /// <summary>
        /// Only a living Monster gets a record here. If AddHUD had to queue because the UI module
        /// was null, FindHUDData returns null and the caller drops its message.
        /// </summary>
        private HUDData CreateHUDForMonsterInCombat(Entity target)
        {
            if (target == null)
            {
                return null;
            }
            if (target is Monster)
            {
                Monster monst = target as Monster;
                if (monst.IsDead())
                {
                    return null;
                }

                AddHUD(monst);
                return FindHUDData(monst);
            }
            else
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// One record per host is expected, since every lookup returns the first match for a code
        /// or reference.
        /// </summary>
        private List<HUDData> mHUDHeap = new List<HUDData>();

        //HUD模块的的挂接表，只有当uiModule对象存在后才进行处理
        private HUDChaceMachine mHUDChaceMachine = new HUDChaceMachine();
    }
}
