/*
 * Holds the client copy of god-weapon levels sent by the server and registers the weapon's skill
 * with the local player. GS2U_InitGodWeapon fills m_weaponInfo, and GS2U_LevelUpGodWeaponResult
 * updates one entry, refreshes WeaponImprovePanel and plays effects and sound. Skill ids come from
 * the Cfgshenqi record for the weapon and level, chosen by the player's career through
 * getSkillIDFromSkillIDs. AddSkill passes them on only for weapon id 1. Level-up checks compare
 * the next level's first required item and money against the backpack.
 */
using System.Collections.Generic;
using Database;
using Common;
using Network;
using Network.Messages;
using PelnoTra;
using UniScene;

public class WeaponImproveManager : Singleton<WeaponImproveManager>
{
    /// <summary>
    /// Picks the skill for the local player's career: Career / 100 is a 1-based index, so career
    /// 201 selects skillIDs[1]. Returns 0 when there is no active scene, local player or property
    /// set, or when the index falls outside the array.
    /// </summary>
    public static int getSkillIDFromSkillIDs(int[] skillIDs)
    {
        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene == null)
        {
            return 0;
        }
        PelnoTra.LocalPlayer player = scene.GetLocalPlayer();
        if (player == null)
        {
            return 0;
        }
        if (player.props == null)
        {
            return 0;
        }
        int careerIndex = player.props.GetBaseProp<int>(RolebaseAttribute.Career) / 100;
        if (careerIndex > 0 && skillIDs.Length >= careerIndex)
        {
            return skillIDs[careerIndex - 1];
        }
        return 0;
    }


    public class WeaponInfo
    {
        public int id;                  // 武器ID
        public int skillLv;             // 技能等级
        public int weaponLv;            // 武器等级
        public uint skillId;             // 技能ID

        public int expLeft;             //剩余经验
        public uint wakeSkillID;        // 附加技能ID
        public ushort wakeSkillLv;      // 附加技能等级 
    }

    /// <summary>
    /// Keyed by weapon id; GetWeaponInfoById adds blank entries for unknown ids.
    /// </summary>
    public Dictionary<int, WeaponInfo> m_weaponInfo = new Dictionary<int, WeaponInfo>();    // 武器信息<ID, 武器信息>
    /// <summary>
    /// One shared instance, overwritten by each level-up and returned by GetActiveSkill, so every
    /// caller sees the same object.
    /// </summary>
    private WeaponInfo m_lastUpdateWeaponInfo = new WeaponInfo();   
    public static int weaponCount = 6;

    /// <summary>
    /// AddSkill registers skills only for this weapon id. WeaponLevelUpAble's parameter of the same
    /// name hides it inside that method.
    /// </summary>
    private const int weaponId = 1;//目前只放开这件武器

    /// <summary>
    /// Time before which the level-up effect is not replayed, which leaves a gap of 1.5 seconds.
    /// </summary>
    private float vfxTime = 0;
    //附加技能升阶经验限制
    private uint m_wakeSkillExpLeft;
    //附加技能等级
    private ushort m_wakeSkillLv;
    //附加技能ID
    private int m_wakeSkillID;
    private NetMessageReg m_msgReg;

    public override void Initialize()
    {
        m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_InitGodWeapon>(OnNetMessage),
            NetMessageReg.Bind<GS2U_LevelUpGodWeaponResult>(OnNetMessage),
            NetMessageReg.Bind<GS2U_LevelUpGodWeaponSkillResult>(OnNetMessage)
        );
    }

    public override void Uninitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
        // Because data is cleared here, a later Initialize starts empty until another
        // GS2U_InitGodWeapon arrives.
        UninitializeData();
    }

    public void UninitializeData()
    {
        m_weaponInfo.Clear();
        vfxTime = 0f;
        m_wakeSkillExpLeft = 0;
        m_wakeSkillLv = 0;
        m_wakeSkillID = 0;
    }

    private void OnNetMessage(GS2U_InitGodWeapon msg)
    {
        if (msg != null && msg.m_infos != null)
        {
            List<GodWeaponInfo> infos = msg.m_infos;
            for (int i = 0; i < infos.Count; ++i)
            {
                WeaponInfo info = new WeaponInfo();
                info.id = infos[i].m_weaponID;
                info.skillLv = infos[i].m_skillLevel;
                info.weaponLv = infos[i].m_weaponLevel;
                Cfgshenqi data = Cfgshenqi.GetByIdAndLevel(info.id, info.weaponLv);
                info.skillId = data != null ? (uint)getSkillIDFromSkillIDs(data.skill) : 0;

                // Writes by id, so a repeated init message replaces the earlier entries.
                m_weaponInfo[info.id] = info;

                // Passes isNew as false here; the level-up path passes true.
                AddSkill(info, false);
            }
        }
    }
    
    // 等级变化信息
    private void OnNetMessage(GS2U_LevelUpGodWeaponResult msg)
    {
        if (msg != null)
        {
            // GetWeaponInfoById creates the entry if the server reports a weapon that the init
            // message did not include.
            var info = GetWeaponInfoById(msg.m_weaponID);

            //更新当前已经存在的武器
            info.weaponLv = msg.m_weaponLevel;
            // The skill level is set equal to the weapon level.
            info.skillLv = msg.m_weaponLevel;
            Cfgshenqi data = Cfgshenqi.GetByIdAndLevel(info.id, info.weaponLv);
            info.skillId = data != null ? (uint)getSkillIDFromSkillIDs(data.skill) : 0;
            GetWakeSkillLv();

            //更新最新的武器信息
            m_lastUpdateWeaponInfo.id = msg.m_weaponID;
            m_lastUpdateWeaponInfo.weaponLv = msg.m_weaponLevel;
            m_lastUpdateWeaponInfo.skillLv = msg.m_weaponLevel;

            AddSkill(info, true);

            WeaponImprovePanel.UpdateWeaponInfo(info);
            // 播放特效
            if (msg.m_weaponLevel > 1)
            {
                if (vfxTime < UnityEngine.Time.time)
                {
                    vfxTime = UnityEngine.Time.time + 1.5f;
                    VFXManager.Instance.PlayAt("ui/g_23", new UnityEngine.Vector3(0f,0f,0f), LayerUtils.UITop, null, 1f, 1f, false, true);
                }

                EventSound.play(EventSound.TEvent.PhaseFinish, false);     // 进阶成功音效
            }
            else
            {
                VFXManager.Instance.PlayAt("ui/g_24", new UnityEngine.Vector3(0f, 0f, 0f), LayerUtils.UITop, null, 1f, 1f, false, true);

                EventSound.play(EventSound.TEvent.PhaseFinish, false);     // 武器觉醒播放特效
            }
            
            Game.Sig.player.emit_TransformInfoChanged();
        }
    }

    // 技能等级信息
    private void OnNetMessage(GS2U_LevelUpGodWeaponSkillResult msg)
    {
        
    }

    public bool SomeWeaponLevelUpAble()
    {
        // Returns false while the menu entry is inactive. Otherwise it returns true if any weapon
        // id from 1 to 6 can level up, and the checks insert blank entries for ids the server
        // never sent.
        if (!MainMenuPanel.IsMenuActive(TMenuType.WeaponImprove))
        {
            return false;
        }

        for (int i = 0; i < 6; ++i)
        {
            if (WeaponLevelUpAble(i + 1))
            {
                return true;
            }
        }
        return false;
    }

    public bool WeaponLevelUpAble(int weaponId)
    {
        WeaponInfo info = Singleton<WeaponImproveManager>.Instance.GetWeaponInfoById(weaponId);

        if (info == null)
        {
            return false;
        }
        else
        {
            // The record for the next level decides, and a missing record returns false.
            Cfgshenqi dataNext = Cfgshenqi.GetByIdAndLevel(info.id, (info.weaponLv + 1));

            if (dataNext == null)
            {
                return false;
            }

            // Only the first required item and the first money entry are checked, with item counts
            // read from bag 0 and money from bag 1. Example: a needNum of 5 with 3 held returns
            // false.
            if (dataNext.NeedItem.Length > 0 && Goods.BackpackInfoManager.GetItemNum(0, dataNext.NeedItem[0].id, false) < dataNext.NeedItem[0].needNum)
            {
                return false;
            }

            if (dataNext.NeedMoney.Length > 0 && Goods.BackpackInfoManager.GetItemNum(1, dataNext.NeedMoney[0].id, false) < dataNext.NeedMoney[0].needNum)
            {
                return false;
            }

            return true;
        }
    }


    private void AddSkill(WeaponInfo info, bool isNew)
    {
        // Registers only a nonzero skill of weapon id 1 that has a positive skill level, and only
        // when the persistent skill component exists; the preload signal follows.
        if (info.skillId != 0 && info.id == weaponId && info.skillLv > 0)
        {
            SkillComponent skillStatus = LPersistentData.skillStatus;
            if (skillStatus != null)
            {
                skillStatus.SetSkillInfo(info.skillId, isNew, 0);
                Game.Sig.skill.emit_PreLoadSkill(info.skillId);
            }
        }
    }

    public int GetWakeSkillLv()
    {
        return 0;
    }

    public WeaponInfo GetActiveSkill()
    {
        // Copies the wake-skill fields into the shared m_lastUpdateWeaponInfo and returns that
        // instance.
        GetWakeSkillLv();
        m_lastUpdateWeaponInfo.wakeSkillID = (uint)m_wakeSkillID;
        m_lastUpdateWeaponInfo.wakeSkillLv = m_wakeSkillLv;
        m_lastUpdateWeaponInfo.expLeft = (int)m_wakeSkillExpLeft;

        return m_lastUpdateWeaponInfo;
    }

    public bool HasActiveGodWeapon()
    {
        // True once any known weapon has a level above 0; blank entries from GetWeaponInfoById do
        // not count.
        foreach (var pair in m_weaponInfo)
        {
            if (pair.Value.weaponLv > 0)
            {
                return true;
            }
        }
        return false;
    }

    public WeaponInfo GetWeaponInfoById(int id)
    {
        // Never returns null: an unknown id gets a new entry that has only its id set and is
        // stored in m_weaponInfo.
        WeaponInfo info = null;

        if (!m_weaponInfo.TryGetValue(id, out info))
        {
            info = new WeaponInfo();
            info.id = id;
            m_weaponInfo[id] = info;
        }

        return info;
    }

    // 获取本职业武器属性
    public static TProperty[] GetAttributeByCareer(Cfgshenqi data, Career career)
    {
        TProperty[] properties = null;

        if (data != null)
        {
            // Rounds the career down to its hundred and adds 1, so 203 and 201 both become 201,
            // and that value selects the attribute array. Careers outside the five cases give
            // null, and so does null data.
            Career heroBeginWith = (Career)((int)career / 100 * 100 + 1);
            switch (heroBeginWith)
            {
                case Career.SoulReaper:
                    {
                        properties = data.SoulReaperAttribute;
                    }
                    break;
                case Career.Mechanic:
                    {
                        properties = data.MechanicAttribute;
                    }
                    break;
                case Career.Warrior:
                    {
                        properties = data.PaladinAttribute;
                    }
                    break;
                case Career.Magician:
                    {
                        properties = data.WizardAttribute;
                    }
                    break;
                case Career.Bravo:
                    {
                        properties = data.AssassinAttribute;
                    }
                    break;
            }
        }
        return properties;
    }

    
}
