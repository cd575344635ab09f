using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra.PlayerBT;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// The local player's data that outlives a scene: the player's properties, blackboard,
    /// skills and buffs, and what is handed from the old player entity to the new one when a
    /// scene is reloaded (model, pets, mount state). Cleared on logout (LocalPlayerRoot.Destroy).
    /// </summary>
    public static class LPersistentData
    {
        /// <summary>Pet slots; the value is the code of the pet standing in the slot, 0 when empty.</summary>
        public const int PetPosCount = 4;

        public static RolePropertyComponent props;
        public static ulong lpRoleId;
        public static ulong playerCode;
        public static Blackboard backboard = new Blackboard();
        public static SkillComponent skillStatus;
        public static SkillCache skillCache;
        public static BuffCache buffCache;
        public static bool inAwaken;
        public static PlayerSkin playerModel;
        public static bool doubleMount;
        public static PetsData petsData = new PetsData();
        public static List<ulong> petPosIndexList = new List<ulong>();
        public static int preMapId;
        public static int worldLevel;
        public static bool isAutoAttackGuideOver;
        public static bool m_isNeedAutoFightWhenChangeLine;
        public static GS2U_TalentInitAck m_talentValue;

        /// <summary>The local player of the active scene, or null.</summary>
        public static LocalPlayer localPlayer
        {
            get
            {
                Scene scene = WorldState.activeScene;
                return scene != null ? scene.GetLocalPlayer() : null;
            }
        }

        public static void InitPetPosList()
        {
            petPosIndexList.Clear();
            for (int i = 0; i < PetPosCount; ++i)
                petPosIndexList.Add(0);
        }

        /// <summary>Frees the pet slot at index.</summary>
        public static void RemovePosIndex(int index)
        {
            if (index >= 0 && index < petPosIndexList.Count)
                petPosIndexList[index] = 0;
        }

        /// <summary>Puts the pet with this code in the first free slot; returns the slot, or -1.</summary>
        public static int AddPosIndex(ulong code)
        {
            int free = -1;
            for (int i = 0; i < petPosIndexList.Count; ++i)
            {
                if (petPosIndexList[i] == code) return i;
                if (free < 0 && petPosIndexList[i] == 0) free = i;
            }
            if (free >= 0) petPosIndexList[free] = code;
            return free;
        }

        public static void ClearPetPosList()
        {
            petPosIndexList.Clear();
        }

        public static void Clear()
        {
            props = null;
            lpRoleId = 0;
            playerCode = 0;
            backboard = new Blackboard();
            skillStatus = null;
            skillCache = null;
            buffCache = null;
            inAwaken = false;
            playerModel = null;
            doubleMount = false;
            petsData.Clear();
            petPosIndexList.Clear();
            preMapId = 0;
            m_isNeedAutoFightWhenChangeLine = false;
            m_talentValue = null;
        }
    }
}
