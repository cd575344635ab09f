/*
 * Builds a scrolling list of progress rows, each telling the player what to improve next. Each row
 * is driven by one CfgImprovePower record. UpdatePageInfo walks every record in a coroutine and
 * skips records whose related menu is not active. It dispatches the rest by Type to a Set* method,
 * which reads current progress from a game manager. Most of those methods derive a target from
 * allParameter, which holds a start value, a step and a cap. They finish in SetPageInfo, which
 * clones the hidden template row once per record ID and, on later passes, rewrites that row in
 * place. The field loadNum holds the walk's position between frames.
 */
namespace ImproveFoece
{
    using Closet.Model;
    using Fashion;
    using Goods;
    using PelnoTra;
    using Locale;
    using MountAndPet;
    using Network.Messages;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class BeStrong : MonoBehaviour
    {
        /// <summary>
        /// Maps a record ID to the row cloned for it, so a repeat pass updates the existing row
        /// instead of adding a duplicate.
        /// </summary>
        private Dictionary<int, Transform> addClone = new Dictionary<int, Transform>();
        /// <summary>
        /// Hidden template row. SetPageInfo writes its labels before cloning it, so each new row
        /// starts with those texts.
        /// </summary>
        private GameObject clone;
        /// <summary>
        /// Count of rows created so far. It sets each new row's vertical offset and only grows,
        /// because rows are never removed.
        /// </summary>
        private int index;
        private UISprite iconSpr;
        private UILabel labelDesc;
        /// <summary>
        /// Index of the next record to process. As a field it survives between coroutine frames,
        /// and only UpdateAll resets it.
        /// </summary>
        private int loadNum;
        private UILabel nameLab;
        private GameObject parent;
        private UIProgressBar proGressSpr;
        private UILabel progressLab;

        /// <summary>
        /// Caches the grid that receives the rows and the template with its widgets. It must run
        /// before any Set* method, because SetPageInfo writes through these references.
        /// </summary>
        private void Awake()
        {
            this.parent = this.transform.FindChild("List/Grid").gameObject;
            Transform tf = this.transform.FindChild("Clone");
            // The template is moved out of view and deactivated, so it is never shown. Clones are
            // reactivated after they are created.
            tf.position = GameUtil.Impossible_3DPosition;
            this.clone = tf.gameObject;
            this.clone.SetActive(false);
            this.iconSpr = tf.FindChild("Icon").GetComponent<UISprite>();
            this.nameLab = tf.FindChild("Name").GetComponent<UILabel>();
            this.labelDesc = tf.FindChild("Prompt").GetComponent<UILabel>();
            this.progressLab = tf.FindChild("Bar/Label").GetComponent<UILabel>();
            this.proGressSpr = tf.FindChild("Bar").GetComponent<UIProgressBar>();
        }

        /// <summary>
        /// Rounds curValue up to the next grid point start + k*interval that lies strictly above
        /// it, then limits the result to [startValue, maxValue]. A value below the start maps to
        /// the start itself. The division is integer division, so interval must be nonzero.
        /// </summary>
        private void ComputeNext(ref int nextValue, int curValue, int startValue, int interval, int maxValue)
        {
            int offset = curValue - startValue;
            offset = (offset < 0) ? -interval : offset;
            // Example: start 10, interval 5, max 50. A current value of 23 gives offset 13, 13/5 =
            // 2, then 3*5 + 10 = 25. A value of 25 gives 30. A value of 5 gives offset -5, -5/5 =
            // -1, then 0*5 + 10 = 10.
            nextValue = ((Mathf.FloorToInt((float) (offset / interval)) + 1) * interval) + startValue;
            nextValue = (nextValue > maxValue) ? maxValue : nextValue;
            nextValue = (int) Mathf.Clamp((float) nextValue, (float) startValue, (float) maxValue);
        }

        /// <summary>
        /// Maps a star count to a colour text in bands of five: 1–5, 6–10, 11–15, 16–20 and 21–25.
        /// Zero, negative counts and counts above 25 give an empty string.
        /// </summary>
        private string GetColorLabel(int star)
        {
            if ((star > 0) && (star <= 5))
            {
                return TextManager.GetText_S(TextDef.color_yellow);
            }
            if ((star > 5) && (star <= 10))
            {
                return TextManager.GetText_S(TextDef.color_green);
            }
            if ((star > 10) && (star <= 15))
            {
                return TextManager.GetText_S(TextDef.color_blue);
            }
            if ((star > 15) && (star <= 20))
            {
                return TextManager.GetText_S(TextDef.bussy_quality_red);
            }
            if ((star > 20) && (star <= 25))
            {
                return TextManager.GetText_S(TextDef.bussy_quality_purple);
            }
            return "";
        }

        /// <summary>
        /// loadNum is not reset here, so re-enabling resumes the walk from its saved index. After a
        /// finished pass it only repositions the grid, unless UpdateAll has reset the index.
        /// </summary>
        private void OnEnable()
        {
            base.StartCoroutine(this.UpdatePageInfo());
        }

        /// <summary>
        /// Steps a level from allParameter[0] by allParameter[1], clamped to allParameter[2]. It
        /// continues while at least three refine entries reach the level, and reports the last
        /// level with its count out of three. With no refine data the row shows allParameter[0] and
        /// 0/3.
        /// </summary>
        private void SetEquipCompound(Database.CfgImprovePower dbInfo)
        {
            int improveLevel = dbInfo.allParameter[0];
            int curLv = dbInfo.allParameter[0];
            int lvCount = 0;
            int allCount = 3;
            List<EquipRefineLevel> equipRefines = Singleton<EquipRefiningManager>.Instance.equipRefines;
            if ((equipRefines != null) && (equipRefines.Count > 0))
            {
                curLv = dbInfo.allParameter[0];
                curLv = (int) Mathf.Clamp((float) curLv, (float) dbInfo.allParameter[0], (float) dbInfo.allParameter[2]);
                bool isBreak = false;
                while (!isBreak)
                {
                    // The lambda captures improveLevel, which is reassigned only after the count.
                    // Each pass therefore filters with the level set on the previous pass.
                    List<EquipRefineLevel> refines = equipRefines.FindAll(delegate (EquipRefineLevel a) {
                        return a.m_level >= improveLevel;
                    });
                    lvCount = refines.Count;
                    isBreak = lvCount < allCount;
                    improveLevel = curLv;
                    if (curLv >= dbInfo.allParameter[2])
                    {
                        isBreak = true;
                    }
                    curLv += dbInfo.allParameter[1];
                    curLv = (int) Mathf.Clamp((float) curLv, (float) dbInfo.allParameter[0], (float) dbInfo.allParameter[2]);
                }
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, improveLevel), lvCount, allCount);
        }

        /// <summary>
        /// Counts equipped dress items whose configured equip level reaches the level chosen by
        /// GetMaxParameter. The result is shown against the number of opened slots.
        /// </summary>
        private void SetEquipLv(Database.CfgImprovePower dbInfo)
        {
            BackpackInfo info = Singleton<BackpackInfoManager>.Instance.GetBackpackInfoByType(ContainerType.Item_Location_Dress);
            // Without the dress container no row is created or updated for this record.
            if ((info != null) && (info.m_goodsOfUid != null))
            {
                int total = info.m_openedCount;
                int curCount = 0;
                int improveLevel = dbInfo.GetMaxParameter(ItemCheck.GetLevel);
                foreach (GoodsInfoBase item in info.m_goodsOfUid.Values)
                {
                    Database.Cfgequipment cfg = Database.Cfgequipment.GetFromDict((int) item.m_id);
                    if ((cfg != null) && (cfg.EquipLevel >= improveLevel))
                    {
                        curCount++;
                    }
                }
                string description = string.Format(dbInfo.Description, improveLevel);
                this.SetPageInfo(dbInfo, description, curCount, total);
            }
        }

        /// <summary>
        /// Finds the highest quality among equipped items and how many share it, through
        /// SetHaveInfo. SetIsAllFinish may then raise the target quality and zero the count. Items
        /// that are not EquipInfo are ignored.
        /// </summary>
        private void SetEquipQuality(Database.CfgImprovePower dbInfo)
        {
            BackpackInfo info = Singleton<BackpackInfoManager>.Instance.GetBackpackInfoByType(ContainerType.Item_Location_Dress);
            if ((info != null) && (info.m_goodsOfUid != null))
            {
                int total = info.m_openedCount;
                int quality = 0;
                int haveCount = 0;
                foreach (GoodsInfoBase item in info.m_goodsOfUid.Values)
                {
                    EquipInfo equipInfo = item as EquipInfo;
                    if (equipInfo != null)
                    {
                        this.SetHaveInfo(ref haveCount, ref quality, equipInfo.m_quality);
                    }
                }
                this.SetIsAllFinish(ref haveCount, ref quality, total, dbInfo);
                string description = string.Format(dbInfo.Description, GoodsValue.GetRGBColor(quality), GoodsValue.GetQualityColorName(quality));
                this.SetPageInfo(dbInfo, description, haveCount, total);
            }
        }

        /// <summary>
        /// Sorting ascending makes equipRefines[0] the lowest refine level, which seeds the search. The
        /// comparer never returns 0, so equal levels are ordered arbitrarily.
        /// </summary>
        private void SetEquipRefine(Database.CfgImprovePower dbInfo)
        {
            int improveLevel = dbInfo.allParameter[0];
            int curLv = dbInfo.allParameter[0];
            int lvCount = 0;
            int allCount = 8;
            List<EquipRefineLevel> equipRefines = Singleton<EquipRefiningManager>.Instance.equipRefines;
            if ((equipRefines != null) && (equipRefines.Count > 0))
            {
                equipRefines.Sort(delegate (EquipRefineLevel a, EquipRefineLevel b) {
                    return (a.m_level <= b.m_level) ? -1 : 1;
                });
                curLv = equipRefines[0].m_level;
                curLv = (int) Mathf.Clamp((float) curLv, (float) dbInfo.allParameter[0], (float) dbInfo.allParameter[2]);
                bool isBreak = false;
                // Example: parameters 10/10/50 and eight refine levels 12, 15, 20, 22, 25, 30, 35,
                // 40. The seed is 12. Eight reach 12, so the level steps to 22. Only five reach
                // 22, so the loop stops and the row shows level 22 at 5/8.
                while (!isBreak)
                {
                    List<EquipRefineLevel> refines = equipRefines.FindAll(delegate (EquipRefineLevel item) {
                        return item.m_level >= curLv;
                    });
                    isBreak = refines.Count < allCount;
                    lvCount = refines.Count;
                    improveLevel = curLv;
                    // The cap check comes after improveLevel is recorded. At the cap the row shows
                    // the cap level even when all eight entries meet it.
                    if (curLv >= dbInfo.allParameter[2])
                    {
                        isBreak = true;
                    }
                    curLv += dbInfo.allParameter[1];
                    curLv = (int) Mathf.Clamp((float) curLv, (float) dbInfo.allParameter[0], (float) dbInfo.allParameter[2]);
                }
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, improveLevel), lvCount, allCount);
        }

        /// <summary>
        /// Shows the owned fashion count against the next step above it, taken from ComputeNext.
        /// </summary>
        private void SetFasionableDresss(Database.CfgImprovePower dbInfo)
        {
            var dictionary = Singleton<FashionManager>.Instance.FashionList;
            int improveCount = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxCount = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int total = 0;
            total = ClosetManager.GetInterface().GetMyFashionCount();
            this.ComputeNext(ref nextValue, total, improveCount, interval, maxCount);
            string description = string.Format(dbInfo.Description, nextValue);
            this.SetPageInfo(dbInfo, description, total, nextValue);
        }

        /// <summary>
        /// Uses the summed gem inlay level as the current value, with ComputeNext choosing the next
        /// step.
        /// </summary>
        private void SetGem(Database.CfgImprovePower dbInfo)
        {
            int improveCount = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxCount = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int total = Singleton<InlayGemManager>.Instance.TotalLevel;
            this.ComputeNext(ref nextValue, total, improveCount, interval, maxCount);
            string description = string.Format(dbInfo.Description, nextValue);
            this.SetPageInfo(dbInfo, description, total, nextValue);
        }

        /// <summary>
        /// Sums levels over awakening entries and targets the next step. With no entries the row
        /// shows 0 against allParameter[0].
        /// </summary>
        private void SetGoddss(Database.CfgImprovePower dbInfo)
        {
            List<WakeInfo> wakeInfos = Singleton<TransformManager>.Instance.listWakeInfo;
            int improveLevel = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxLv = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int curValue = 0;
            if ((wakeInfos != null) && (wakeInfos.Count > 0))
            {
                wakeInfos.ForEach(delegate (WakeInfo a) {
                    // Only entries whose activeProgress equals this constant add their level to
                    // the sum.
                    if (a.m_activeProgress == 0x2710)
                    {
                        curValue += a.m_level;
                    }
                });
                this.ComputeNext(ref nextValue, curValue, improveLevel, interval, maxLv);
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, nextValue), curValue, nextValue);
        }

        /// <summary>
        /// Uses the local player's base level. Without an active scene the current value is 0, so
        /// the target is allParameter[0].
        /// </summary>
        private void SetLevel(Database.CfgImprovePower dbInfo)
        {
            int improveLevel = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxLv = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int curValue = 0;
            if (WorldState.activeScene != null)
            {
                curValue = WorldState.activeScene.GetLocalPlayer().props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            this.ComputeNext(ref nextValue, curValue, improveLevel, interval, maxLv);
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, nextValue), curValue, nextValue);
        }

        /// <summary>
        /// Fills or updates the row for dbInfo.ID with a description, a "cur/all" label and a bar
        /// fraction. With allPro of zero the float division gives infinity or NaN instead of
        /// throwing.
        /// </summary>
        private void SetPageInfo(Database.CfgImprovePower dbInfo, string desc, int curPro, int allPro)
        {
            Transform cloneTf = null;
            // An existing row gets only its prompt, label and bar updated. Its name, icon and
            // click handler stay as first created.
            if (this.addClone.TryGetValue(dbInfo.ID, out cloneTf))
            {
                cloneTf.FindChild("Prompt").GetComponent<UILabel>().text = desc;
                cloneTf.FindChild("Bar/Label").GetComponent<UILabel>().text = curPro + "/" + allPro;
                cloneTf.FindChild("Bar").GetComponent<UIProgressBar>().value = ((float) curPro) / allPro;
            }
            else
            {
                // The template is written first because AddChild copies it. These values become
                // the new row's initial name, texts and icon.
                this.nameLab.text = dbInfo.name;
                this.labelDesc.text = desc;
                this.progressLab.text = curPro + "/" + allPro;
                this.proGressSpr.value = ((float) curPro) / allPro;
                UIResourPath.SetAllIcon(ResourceType.Item, this.iconSpr, dbInfo.icon.ToString());
                GameObject go = NGUITools.AddChild(this.parent, this.clone);
                if (go != null)
                {
                    go.SetActive(true);
                    cloneTf = go.transform;
                    this.addClone[dbInfo.ID] = cloneTf;
                    // Rows are stacked 120 units apart downward. UpdatePageInfo later calls
                    // Reposition on the grid, which may lay them out again.
                    cloneTf.localPosition = new Vector3(0f, (float) (-120 * this.index), 0f);
                    // The handler captures dbInfo. Relation_UI[0] is the menu type to open and
                    // Relation_UI[1] is passed with it.
                    UIEventListener.Get(cloneTf.FindChild("Btn").gameObject).onClick = delegate (GameObject _go) {
                        ImproveForcePanel.OpenOtherPanel((TMenuType) dbInfo.Relation_UI[0], dbInfo.Relation_UI[1]);
                    };
                    this.index++;
                }
            }
        }

        /// <summary>
        /// Walks quality values from allParameter[0] up the step grid while some pet has exactly
        /// that quality. Example: parameters 1/1/5 and pet qualities 1, 2 and 4. Qualities 1 and 2
        /// are found, quality 3 is missing, and ComputeNext has already advanced the target, so the
        /// row shows 3/4.
        /// </summary>
        private void SetPetGain(Database.CfgImprovePower dbInfo)
        {
            List<MAPNode> pets = Singleton<MAndPManager>.Instance.MAPetList;
            int improveLevel = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxLv = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int curValue = improveLevel;
            if ((pets != null) && (pets.Count > 0))
            {
                pets.Sort(delegate (MAPNode a, MAPNode b) {
                    return (a.Quality <= b.Quality) ? -1 : 1;
                });
                bool isBreak = false;
                while (!isBreak)
                {
                    curValue = nextValue;
                    MAPNode petWithQuality = pets.Find(delegate (MAPNode item) {
                        return item.Quality == curValue;
                    });
                    isBreak = petWithQuality == null;
                    this.ComputeNext(ref nextValue, curValue, improveLevel, interval, maxLv);
                    // ComputeNext clamps the target to the cap, so curValue eventually equals
                    // allParameter[2]. That equality ends the loop even when every quality is
                    // present.
                    if (curValue == dbInfo.allParameter[2])
                    {
                        isBreak = true;
                    }
                }
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, nextValue), curValue, nextValue);
        }

        /// <summary>
        /// Takes the highest star among lit pets and targets that star plus the step, capped at the
        /// maximum. The target's colour band and star count go into the description. With no lit
        /// pet the row shows allParameter[0] for both numbers, with an empty colour and a star
        /// count of 0.
        /// </summary>
        private void SetPetStar(Database.CfgImprovePower dbInfo)
        {
            int improveStar = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxStar = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int curStar = improveStar;
            string colorLabel = "";
            int starCount = 0;
            List<MAPNode> pets = Singleton<MAndPManager>.Instance.MAPetList;
            if (pets != null)
            {
                List<MAPNode> lightList = pets.FindAll(delegate (MAPNode item) {
                    return item.IsLight;
                });
                if (lightList.Count > 0)
                {
                    // Sorting by star in descending order puts the best lit pet at index 0.
                    lightList.Sort(delegate (MAPNode a, MAPNode b) {
                        return b.Star.CompareTo(a.Star);
                    });
                    MAPNode bestNode = lightList[0];
                    curStar = bestNode.Star;
                    nextValue = curStar + interval;
                    nextValue = (nextValue >= maxStar) ? maxStar : nextValue;
                    colorLabel = this.GetColorLabel(nextValue);
                    // Stars within the colour band run 1 to 5, so a multiple of five shows 5
                    // and the cap also shows 5. Example: target 12 gives 2.
                    starCount = (curStar == maxStar) ? 5 : (((nextValue - 1) % 5) + 1);
                }
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, colorLabel, starCount), curStar, nextValue);
        }

        /// <summary>
        /// Shows the battle pet's star against the manager's maximum. The description uses a
        /// quality name from maxStar / 11 followed by (maxStar % 11) / 2. For example, 25 gives
        /// name index 2 followed by 1. Without a battle pet the current value is 0.
        /// </summary>
        private void SetPetImprove(Database.CfgImprovePower dbInfo)
        {
            int curStar = 0;
            int maxStar = Singleton<MAndPManager>.Instance.MaxStarLevel;
            MAPNode infoData = Singleton<MAndPManager>.Instance.CurBattleInfo;
            if (infoData != null)
            {
                curStar = infoData.Star;
                int minQuality = dbInfo.GetMinParameter(curStar);
            }
            string qualiStr = string.Format("{0}{1}", Goods.GoodsValue.GetQualityName(maxStar / 11), ((maxStar % 11) / 2));
            string description = string.Format(dbInfo.Description, qualiStr);
            this.SetPageInfo(dbInfo, description, curStar, maxStar);
        }

        /// <summary>
        /// Treats the battle pet as a single item: one of one at its quality, or zero of one when
        /// there is none. SetIsAllFinish then may move the target quality.
        /// </summary>
        private void SetPetQuality(Database.CfgImprovePower dbInfo)
        {
            int quality = 0;
            int curCount = 0;
            int allCount = 1;
            MAPNode infoData = Singleton<MAndPManager>.Instance.CurBattleInfo;
            if (infoData != null)
            {
                quality = infoData.Quality;
                curCount = 1;
            }
            this.SetIsAllFinish(ref curCount, ref quality, allCount, dbInfo);
            string descriptioncolor = string.Format(dbInfo.Description, GoodsValue.GetRGBColor(quality), GoodsValue.GetQualityColorName(quality));
            this.SetPageInfo(dbInfo, descriptioncolor, curCount, allCount);
        }

        /// <summary>
        /// Uses the highest rebirth count among all pets, found by a descending sort, and targets
        /// the next step. With no pets the row shows allParameter[0] for both numbers.
        /// </summary>
        private void SetPetTransform(Database.CfgImprovePower dbInfo)
        {
            int canCount = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxCount = dbInfo.allParameter[2];
            int nextValue = dbInfo.allParameter[0];
            int curValue = canCount;
            MAPNode infoData = Singleton<MAndPManager>.Instance.CurBattleInfo;
            List<MAPNode> pets = Singleton<MAndPManager>.Instance.MAPetList;
            if ((pets != null) && (pets.Count > 0))
            {
                pets.Sort(delegate (MAPNode a, MAPNode b) {
                    return b.reBorn.CompareTo(a.reBorn);
                });
                MAPNode mapInfo = pets[0];
                curValue = mapInfo.reBorn;
                this.ComputeNext(ref nextValue, curValue, canCount, interval, maxCount);
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, nextValue), curValue, nextValue);
        }

        /// <summary>
        /// Weapons whose config id is 5 or 6 are removed before counting. After removal the list
        /// can be empty, and the search then starts from allParameter[0].
        /// </summary>
        private void SetSuperWeapon(Database.CfgImprovePower dbInfo)
        {
            int improveLevel = dbInfo.allParameter[0];
            int curLv = dbInfo.allParameter[0];
            int lvCount = 0;
            int allCount = 4;
            Dictionary<int, WeaponImproveManager.WeaponInfo> weaponInfoById = Singleton<WeaponImproveManager>.Instance.m_weaponInfo;
            if ((weaponInfoById != null) && (weaponInfoById.Count > 0))
            {
                List<WeaponImproveManager.WeaponInfo> weaponInfos = new List<WeaponImproveManager.WeaponInfo>(weaponInfoById.Values);
                weaponInfos.RemoveAll(delegate (WeaponImproveManager.WeaponInfo a) {
                    Database.Cfgshenqi cfg = Database.Cfgshenqi.GetByIdAndLevel(a.id, a.weaponLv);
                    return (cfg != null) && ((cfg.id == 5) || (cfg.id == 6));
                });
                weaponInfos.Sort(delegate (WeaponImproveManager.WeaponInfo a, WeaponImproveManager.WeaponInfo b) {
                    return (a.weaponLv <= b.weaponLv) ? -1 : 1;
                });
                curLv = (weaponInfos.Count > 0) ? weaponInfos[0].weaponLv : dbInfo.allParameter[0];
                curLv = (int) Mathf.Clamp((float) curLv, (float) dbInfo.allParameter[0], (float) dbInfo.allParameter[2]);
                bool isBreak = false;
                // Same stepping as SetEquipRefine, with four weapons required per level. Example:
                // parameters 1/1/10 and weapon levels 3, 3, 4, 6. The seed is 3. Four reach 3,
                // three reach 4, so the loop stops and the row shows level 4 at 3/4.
                while (!isBreak)
                {
                    List<WeaponImproveManager.WeaponInfo> weapons = weaponInfos.FindAll(delegate (WeaponImproveManager.WeaponInfo item) {
                        return item.weaponLv >= curLv;
                    });
                    isBreak = weapons.Count < allCount;
                    lvCount = weapons.Count;
                    improveLevel = curLv;
                    if (curLv >= dbInfo.allParameter[2])
                    {
                        isBreak = true;
                    }
                    curLv += dbInfo.allParameter[1];
                    curLv = (int) Mathf.Clamp((float) curLv, (float) dbInfo.allParameter[0], (float) dbInfo.allParameter[2]);
                }
            }
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, improveLevel), lvCount, allCount);
        }

        /// <summary>
        /// Finds the highest weapon level and how many weapons share it, out of
        /// WeaponImproveManager.weaponCount.
        /// </summary>
        private void SetSuperWeaponLv(Database.CfgImprovePower dbInfo)
        {
            // The running maximum starts at 1, so weapons at level 0 or below never add to the tie
            // count.
            int quality = 1;
            int curCount = 0;
            int allCount = WeaponImproveManager.weaponCount;
            Dictionary<int, WeaponImproveManager.WeaponInfo> weaponInfoById = Singleton<WeaponImproveManager>.Instance.m_weaponInfo;
            if (weaponInfoById != null)
            {
                foreach (WeaponImproveManager.WeaponInfo info in weaponInfoById.Values)
                {
                    if (info != null)
                    {
                        this.SetHaveInfo(ref curCount, ref quality, info.weaponLv);
                    }
                }
            }
            this.SetIsAllFinish(ref curCount, ref quality, allCount, dbInfo);
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, quality), curCount, allCount);
        }

        /// <summary>
        /// Same as SetSuperWeaponLv, but it ranks weapons by skill level instead of weapon level.
        /// </summary>
        private void SetSuperWeaponSkillLv(Database.CfgImprovePower dbInfo)
        {
            int quality = 1;
            int curCount = 0;
            int allCount = WeaponImproveManager.weaponCount;
            Dictionary<int, WeaponImproveManager.WeaponInfo> weaponInfoById = Singleton<WeaponImproveManager>.Instance.m_weaponInfo;
            if (weaponInfoById != null)
            {
                foreach (WeaponImproveManager.WeaponInfo info in weaponInfoById.Values)
                {
                    if (info != null)
                    {
                        this.SetHaveInfo(ref curCount, ref quality, info.skillLv);
                    }
                }
            }
            this.SetIsAllFinish(ref curCount, ref quality, allCount, dbInfo);
            this.SetPageInfo(dbInfo, string.Format(dbInfo.Description, quality), curCount, allCount);
        }

        private void SetTransformLv(Database.CfgImprovePower dbInfo)
        {
        }

        /// <summary>
        /// Reads the wardrobe level, with 1 when no properties exist. It looks up the wing config
        /// for that level, then works on level minus one. The row shows a stage and a quality, with
        /// progress as the position within a block of twelve.
        /// </summary>
        private void SetWing(Database.CfgImprovePower dbInfo)
        {
            RolePropertyComponent props = LPersistentData.props;
            int wingLv = (props == null) ? 1 : props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetLevel);
            int improveWingLv = dbInfo.allParameter[0];
            int interval = dbInfo.allParameter[1];
            int maxWingLv = dbInfo.allParameter[2];
            int improveLevel = dbInfo.allParameter[0];
            int curLv = wingLv;
            Database.Cfgwing cfgData = Database.Cfgwing.Get(wingLv);
            if (cfgData != null)
            {
                wingLv--;
                curLv = wingLv;
                this.ComputeNext(ref improveLevel, curLv, improveWingLv, interval, maxWingLv);
                // Example with exp not negative: a read level of 26 becomes 25, which gives stage
                // 2, quality 2 and progress 1/12. With exp negative, a read level of 25 becomes
                // 24, which gives stage 1, quality 12 and progress 0/12.
                int stage = ((cfgData.exp < 0) ? (wingLv - 1) : wingLv) / 12;
                int quality = (cfgData.exp < 0) ? 12 : (((wingLv % 12) + 1));
                string description = string.Format(dbInfo.Description, stage, quality);
                this.SetPageInfo(dbInfo, description, curLv % 12, 12);
            }
        }

        /// <summary>
        /// Running maximum with a tie count. A higher value resets the count to 1 and an equal
        /// value adds one. Example: starting at 0 and feeding 3, 5, 5, 2 ends at value 5 with count
        /// 2.
        /// </summary>
        private void SetHaveInfo(ref int tieCount, ref int curValue, int nextValue)
        {
            if (nextValue > curValue)
            {
                curValue = nextValue;
                tieCount = 1;
            }
            else if (nextValue == curValue)
            {
                tieCount++;
            }
        }

        /// <summary>
        /// Adjusts the best value and its count before display. Below the configured start value
        /// the target becomes that start with count 0. When all items already share the value, the
        /// target moves to what GetMinParameter returns for it, unless that is zero or the same
        /// value.
        /// </summary>
        private void SetIsAllFinish(ref int cur, ref int value, int all, Database.CfgImprovePower dbInfo)
        {
            int startLv = dbInfo.GetStartParameter();
            if (value < startLv)
            {
                cur = 0;
                value = startLv;
            }
            else if (cur >= all)
            {
                int mobLv = dbInfo.GetMinParameter(value);
                if ((mobLv != 0) && (mobLv != value))
                {
                    cur = 0;
                    value = mobLv;
                }
            }
        }

        /// <summary>
        /// Processes one visible record per frame, so building many rows is spread out. Hidden
        /// records are skipped without waiting. Rows are laid out after the last record.
        /// </summary>
        private IEnumerator UpdatePageInfo()
        {
            Database.CfgImprovePower[] dbInfos = Database.CfgImprovePower.GetAll();
            while (this.loadNum < dbInfos.Length)
            {
                Database.CfgImprovePower dbInfo = dbInfos[this.loadNum];
                bool isShow;
                // Records whose menu type is 5 are shown only when at least one pet is lit. All
                // others follow their menu's active state.
                if (dbInfo.Relation_UI[0] == 5)
                {
                    List<MAPNode> petList = Singleton<MAndPManager>.Instance.MAPetList;
                    isShow = (petList != null) && (petList.Find(delegate (MAPNode node) {
                        return node.IsLight;
                    }) != null);
                }
                else
                {
                    isShow = (dbInfo != null) && MainMenuPanel.IsMenuActive((TMenuType) dbInfo.Relation_UI[0]);
                }
                if (isShow)
                {
                    switch (((BeStrongType) dbInfo.Type))
                    {
                        case BeStrongType.Level:
                            this.SetLevel(dbInfo);
                            break;

                        case BeStrongType.EquipRefine:
                            this.SetEquipRefine(dbInfo);
                            break;

                        case BeStrongType.Wing:
                            // Wing, pet improve and pet transform rows also require their own menu
                            // to be active. When it is not, the record is still counted as shown
                            // and still waits a frame.
                            if (MainMenuPanel.IsMenuActive(TMenuType.Wing))
                            {
                                this.SetWing(dbInfo);
                            }
                            break;

                        case BeStrongType.SuperWeapon:
                            this.SetSuperWeapon(dbInfo);
                            break;

                        case BeStrongType.Armory:
                            this.SetGem(dbInfo);
                            break;

                        case BeStrongType.FashionableDress:
                            this.SetFasionableDresss(dbInfo);
                            break;

                        case BeStrongType.PetImprove:
                            if (MainMenuPanel.IsMenuActive(TMenuType.Mount))
                            {
                                this.SetPetStar(dbInfo);
                            }
                            break;

                        case BeStrongType.PetTransform:
                            if (MainMenuPanel.IsMenuActive(TMenuType.Mount))
                            {
                                this.SetPetTransform(dbInfo);
                            }
                            break;

                        case BeStrongType.Goddess:
                            this.SetGoddss(dbInfo);
                            break;
                    }
                    // The wait sits inside the visibility check, so even a Type with no case here
                    // costs one frame.
                    yield return new WaitForEndOfFrame();
                }
                this.loadNum++;
            }
            UIGrid grid = base.gameObject.GetComponentInChildren<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
        }

        /// <summary>
        /// Rebuilds from the first record after stopping any walk in progress. When the object is
        /// inactive, OnEnable starts the walk later from index 0. Existing rows are updated in
        /// place through addClone.
        /// </summary>
        public void UpdateAll()
        {
            base.StopAllCoroutines();
            this.loadNum = 0;
            if (base.gameObject.activeInHierarchy)
            {
                base.StartCoroutine(this.UpdatePageInfo());
            }
        }

        /// <summary>
        /// The values must match the Type column of the config records. Value 7 has no member, so a
        /// record with that Type gets no case in the switch.
        /// </summary>
        private enum BeStrongType
        {
            None,
            Level,
            EquipRefine,
            Wing,
            SuperWeapon,
            Armory,
            FashionableDress,
            /// <summary>
            /// PetImprove is handled by SetPetStar and Armory by SetGem, as the switch in
            /// UpdatePageInfo shows.
            /// </summary>
            PetImprove = 8,
            PetTransform,
            Goddess
        }
    }
}
