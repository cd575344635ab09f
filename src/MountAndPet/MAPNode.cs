using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network.Messages;

namespace MountAndPet
{
    /// <summary>
    /// One pet (mount and pet) of the roster that MAndPManager keeps: its config data (name, icon,
    /// model, quality, speed), whether the local player owns it (IsLight) and the state the server
    /// sends for an owned pet (star, rebirth, level, battle status, skills, upgrade properties).
    /// </summary>
    public class MAPNode
    {
        public ushort ID;
        public string Name;
        public int Icon;
        public int UIModelPath;
        public float UIModelScale;
        public byte Quality;
        public int Descrip;
        public int GetDes;
        public int Speed;
        /// <summary>True when the local player owns the pet.</summary>
        public bool IsLight;
        /// <summary>Time-limited pet (Cfgpet.time above zero); it stays lit only while Time is not zero.</summary>
        public bool IsSpecial;
        public float StrongRate;
        public float ConvertRate;
        /// <summary>Remaining time of a time-limited pet.</summary>
        public uint Time;
        public int BattleValue;
        public int level;
        public ulong exp;
        public byte Star;
        public byte reBorn;
        public TState Status;
        public int Index;
        /// <summary>Set when the pet was just got and has not been looked at yet.</summary>
        public bool isNewGetPet;
        public uint updatePropCount;
        public List<PetSkillBaseInfo> SkillList = new List<PetSkillBaseInfo>();
        /// <summary>Skill id to the time its cool-down started.</summary>
        public Dictionary<uint, double> skillCD;
        public List<uint> LockPetSkill = new List<uint>();
        /// <summary>The pet's battle properties, sorted by key.</summary>
        public List<PropsDefine> AttributeList = new List<PropsDefine>();
        /// <summary>The properties that upgrades raise, with their current and max values.</summary>
        public List<UpPropsNode> UpPropsList = new List<UpPropsNode>();
        /// <summary>An upgrade result waiting to be saved or dropped; null when none.</summary>
        public List<AddProp> UpTempList;

        /// <summary>
        /// Sets the upgrade values the server sends (property key and value) on UpPropsList.
        /// </summary>
        public void SetUpProps(List<AddProp> props)
        {
            if (props == null)
                return;
            for (int i = 0; i < props.Count; i++)
            {
                for (int j = 0; j < UpPropsList.Count; j++)
                {
                    if (UpPropsList[j].Key == props[i].m_prop)
                    {
                        UpPropsList[j].Value = props[i].m_value;
                        break;
                    }
                }
            }
        }
    }
}
