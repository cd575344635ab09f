using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using UniScene;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// A pet following its host player. The system pet can be ridden as a mount; skill pets
    /// fight beside the host. A pet can sleep (knocked out) instead of dying.
    /// </summary>
    public class Pet : Character
    {
        public PetType petType = PetType.SystemPet;
        public ulong hostCode;
        public int posIndexId = -1;
        public bool isReadyForMountOn;
        protected bool m_isSleep;
        protected bool m_isLocal;
        protected PlayerBT.Blackboard m_blackboard;
        protected SkillComponent m_skills;

        public bool isSleep { get { return m_isSleep; } }
        public PlayerBT.Blackboard blackboard { get { return m_blackboard; } }
        public SkillComponent skills { get { return m_skills; } }

        /// <summary>The host player, looked up in the scene.</summary>
        public Character hostEntity
        {
            get { return (scene != null && hostCode != 0) ? scene.Find<Character>(hostCode) : null; }
        }

        public override bool IsLocal()
        {
            return m_isLocal;
        }

        public override bool IsDeadOrSleep()
        {
            return m_isSleep || IsDead();
        }

        protected override bool InitializeCustom(EntityInitInfo baseInfo)
        {
            base.InitializeCustom(baseInfo);
            RoleLoader.PetInitInfo info = baseInfo as RoleLoader.PetInitInfo;
            if (info != null)
            {
                props.id = info.m_id;
                hostCode = info.m_host;
                petType = (PetType)info.m_petType;
                props.SetBaseProp(RolebaseAttribute.Name, info.m_name);
                // Its look info carries no hp: it shows whole until the server tells its hp.
                props.SetBaseProp(RolebaseAttribute.HpPerecnt, 100);
                props.EmitHpPerMesg(200);
            }
            m_isLocal = hostCode != 0 && hostCode == LPersistentData.playerCode;
            if (m_isLocal)
            {
                m_blackboard = new PlayerBT.Blackboard();
                posIndexId = LPersistentData.AddPosIndex(code);
            }
            Character host = hostEntity;
            if (host != null && !host.petList.Contains(this))
                host.petList.Add(this);
            return true;
        }

        /// <summary>Takes back the state kept in PetData when the scene was reloaded.</summary>
        public void ReLoadCachedObject(PetData data)
        {
            if (data == null) return;
            hostCode = data.hostCode;
            petType = data.petType;
            posIndexId = data.posIndexId;
            if (data.data != null && data.data.Count == (int)PetObjectDef.POD_COUNT)
            {
                RolePropertyComponent p = data.data[(int)PetObjectDef.POD_Props] as RolePropertyComponent;
                if (p != null) { m_props = p; p.owner = this; }
                BuffCache b = data.data[(int)PetObjectDef.POD_BuffCache] as BuffCache;
                if (b != null) { m_buffCache = b; b.Owner = this; }
                SkillCache sc = data.data[(int)PetObjectDef.POD_SkillCache] as SkillCache;
                if (sc != null) { m_skillCache = sc; sc.SetOwner(this); }
            }
            m_isLocal = true;
            m_blackboard = new PlayerBT.Blackboard();
            Character host = hostEntity;
            if (host != null && !host.petList.Contains(this))
                host.petList.Add(this);
        }

        /// <summary>The pet stops being the local player's (it leaves or the host changes).</summary>
        public void CancelLocal()
        {
            if (!m_isLocal) return;
            m_isLocal = false;
            if (posIndexId >= 0)
                LPersistentData.RemovePosIndex(posIndexId);
            posIndexId = -1;
            Character host = hostEntity;
            if (host != null)
                host.petList.Remove(this);
        }

        public void OnHandleSleepMessage(GS2U_PetSleep msg)
        {
            m_isSleep = true;
            if (fsm != null)
                fsm.TryTransTo(EntityState.Dead);
        }

        public override void OnHandleSleep(GS2U_ForceDeadNow msg, bool sleep)
        {
            if (sleep)
            {
                m_isSleep = true;
                if (fsm != null)
                    fsm.TryTransTo(EntityState.Dead);
            }
            else
            {
                base.OnHandleSleep(msg, sleep);
            }
        }

        public void WakeUp()
        {
            m_isSleep = false;
            if (fsm != null)
                fsm.TryTransTo(EntityState.Idle);
        }

        public void ReName(string name)
        {
            props.SetBaseProp(RolebaseAttribute.Name, name);
        }

        public void ChangeMoveSpeed(float speed)
        {
            props.SetBattleProp(AllBattleProp.PriProp_MoveSpeed, speed);
        }

        /// <summary>Places the pet at (x, z) after a shift.</summary>
        public void SetShiftPos(float x, float z)
        {
            RayCastToGroundXOZ(new Vector2(x, z));
        }

        /// <summary>The host got on this pet: the pet's own model is hidden while ridden.</summary>
        public void HandleForMountUp()
        {
            isReadyForMountOn = false;
            if (skin != null)
                skin.hideTransform = true;
        }

        public void HandleForMountDown()
        {
            if (skin != null)
                skin.hideTransform = false;
        }

        public override void Uninitialize()
        {
            CancelLocal();
            base.Uninitialize();
        }
    }

    public class Npc : Character
    {
        /// <summary>The npc's type in the npc table (11: town dancer, 16: fishing, 17: mining).</summary>
        public int npcType
        {
            get
            {
                Database.Cfgnpc cfg = Database.Cfgnpc.Get(id);
                return cfg != null ? cfg.type : 0;
            }
        }

        protected override bool InitializeCustom(EntityInitInfo baseInfo)
        {
            base.InitializeCustom(baseInfo);
            if (baseInfo != null)
            {
                props.id = baseInfo.m_id;
                props.SetBaseProp(RolebaseAttribute.Name, baseInfo.m_name);
            }
            return true;
        }

        /// <summary>Whether this npc serves a life skill: npc types 16 (fishing) and 17 (mining).</summary>
        public bool IsLifeSkillNpc()
        {
            Database.Cfgnpc cfg = Database.Cfgnpc.Get(id);
            return cfg != null && (cfg.type == 16 || cfg.type == 17);
        }

        public override void Uninitialize()
        {
            // A map change unloads the spot the blackboard still holds (EraseAll runs only for plane maps): it is forgotten.
            if (LPersistentData.backboard != null && LPersistentData.backboard.lifeSkillNpc == this)
                LPersistentData.backboard.Erase_LifeSkillNpc();
            base.Uninitialize();
        }
    }

    public class Monster : Character
    {
        public global::MonsterType m_monsterType;
        public ulong m_usercode;
        public bool m_playDeadAction = true;
        int m_moveStatus;

        protected override bool InitializeCustom(EntityInitInfo baseInfo)
        {
            base.InitializeCustom(baseInfo);
            RoleLoader.MonsterInitInfo info = baseInfo as RoleLoader.MonsterInitInfo;
            if (info != null)
            {
                props.id = info.m_id;
                m_usercode = info.m_usercode;
            }
            Database.Cfgmonster cfg = Database.Cfgmonster.Get(id);
            if (cfg != null)
            {
                m_monsterType = (global::MonsterType)cfg.MonsterType;
                props.SetBaseProp(RolebaseAttribute.Name, cfg.ShowName);
                props.SetBaseProp(RolebaseAttribute.Level, cfg.Level);
                // The monster list carries no hp: a monster comes in whole, at its table's max hp.
                props.SetBattleProp(AllBattleProp.PriProp_HP, cfg.MaxHP);
                props.SetBaseProp(RolebaseAttribute.Hp, cfg.MaxHP);
                props.SetBaseProp(RolebaseAttribute.HpPerecnt, 100);
                props.EmitHpPerMesg(200);
            }
            return true;
        }

        /// <summary>Move status (walk/run) and speed from the server.</summary>
        public void SyncMoveSpeedStatus(int moveStatus, float speed)
        {
            m_moveStatus = moveStatus;
            props.SetBattleProp(AllBattleProp.PriProp_MoveSpeed, speed);
        }

        public int moveStatus { get { return m_moveStatus; } }

        /// <summary>The monster's kind in the monster table (6: summoned).</summary>
        public int MonsterType
        {
            get
            {
                Database.Cfgmonster cfg = Database.Cfgmonster.Get(id);
                return cfg != null ? cfg.MonsterType : 0;
            }
        }

        public bool IsBoss()
        {
            Database.Cfgmonster cfg = Database.Cfgmonster.Get(id);
            return cfg != null && cfg.boss != 0;
        }
    }

    /// <summary>A vehicle monster (siege machine...) that uses skills on objects.</summary>
    public class Carrier : Character
    {
        GS2U_CarrierUseSkillToObject m_lastSkill;
        public GS2U_CarrierUseSkillToObject lastSkill { get { return m_lastSkill; } }

        /// <summary>The carrier fires: the skill is kept and the attack animation played.</summary>
        public void UseSkillToObject(GS2U_CarrierUseSkillToObject msg)
        {
            m_lastSkill = msg;
            Play("attack", WrapMode.Once, true, 0.1f);
        }
    }
}
