using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;

namespace PelnoTra
{
    /// <summary>The parts of a pet kept in PetData.data, in this order.</summary>
    public enum PetObjectDef
    {
        POD_Props,
        POD_BuffCache,
        POD_SkillCache,
        POD_COUNT,
    }

    /// <summary>
    /// A local pet kept while the scene changes: its object and skin, its identity, and its
    /// properties and caches (data, indexed by PetObjectDef).
    /// </summary>
    public class PetData
    {
        public ulong code;
        public Transform trans;
        public EntitySkin skin;
        public ulong hostCode;
        public PetType petType;
        public int posIndexId = -1;
        public List<object> data;

        public static PetData From(Pet pet)
        {
            PetData d = new PetData();
            d.code = pet.code;
            d.trans = pet.transform;
            d.skin = pet.skin;
            d.hostCode = pet.hostCode;
            d.petType = pet.petType;
            d.posIndexId = pet.posIndexId;
            d.data = new List<object> { pet.props, pet.buffCache, pet.skillCache };
            return d;
        }
    }

    /// <summary>The local pets kept across a scene change (LPersistentData.petsData).</summary>
    public class PetsData : List<PetData>
    {
    }
}
