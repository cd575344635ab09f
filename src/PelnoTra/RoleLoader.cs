/*
 * Builds the load descriptions of scene entities and switches the shaders on their models. Each
 * nested info class is built from a server source object through EntityInitInfo. Most subclasses
 * then look up their config by m_id and store a model path in m_resPath. That path is the folder
 * constant plus a config value, and it stays empty when no config is found. The static shader
 * helpers find a shader by name and put it on every material of every renderer under a model.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Database;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// How scene entities are described for loading (the init infos built from the server's
    /// look info) and the material helpers used on their models.
    /// </summary>
    public static class RoleLoader
    {
        /// <summary>
        /// Paths are built by joining the folder with config values: a monster whose first
        /// animation entry is 12 gets "Prefab/role/monster/m_12".
        /// </summary>
        public const string MonsterPath = "Prefab/role/monster/";
        public const string NpcPath = "Prefab/npc/";
        public const string ObjectPath = "Prefab/object/";
        public const string WingPath = "Prefab/role/wing/";

        /// <summary>An entity to load, with the path of its model.</summary>
        public class EntityInfo : EntityInitInfo
        {
            /// <summary>
            /// Starts empty, so an info built without a source, or whose config lookup failed,
            /// reports an empty path.
            /// </summary>
            public string m_resPath = string.Empty;

            public EntityInfo() { }
            public EntityInfo(object source) : base(source) { }

            public string GetResourcePath() { return m_resPath; }

            /// <summary>
            /// Gives an empty path when the config or its Animation array is null or empty; only
            /// the first animation entry names the model.
            /// </summary>
            public static string GetResourcePath(Cfgmonster cfg) { return (cfg == null || cfg.Animation == null || cfg.Animation.Length == 0) ? string.Empty : MonsterPath + "m_" + cfg.Animation[0]; }
            /// <summary>The model of mount model `mountModelId`.</summary>
            public static string GetMountResourcePath(int mountModelId) { return MonsterPath + "m_" + mountModelId; }
            /// <summary>The wing model of a race: wings are per race under Prefab/role/wing/.</summary>
            public static string GetWingResourcePath(int wingModelId, int race) { return WingPath + "wing_" + wingModelId + "_" + race; }

            /// <summary>
            /// NPC models are named by the config's model field, while object models below are
            /// named by the config's id.
            /// </summary>
            public static string GetResourcePath(Cfgnpc cfg) { return cfg == null ? string.Empty : NpcPath + cfg.model; }
            public static string GetResourcePath(Cfgobject cfg) { return cfg == null ? string.Empty : ObjectPath + cfg.id; }
        }

        public class NpcInitInfo : EntityInfo
        {
            public NpcInitInfo() { }
            /// <summary>
            /// m_id is read only after base(source) has run, so the id the base constructor sets
            /// decides which config is looked up.
            /// </summary>
            public NpcInitInfo(object source) : base(source) { m_resPath = GetResourcePath(Cfgnpc.Get((int)m_id)); }
        }

        public class MonsterInitInfo : EntityInfo
        {
            public ulong m_usercode;
            public int m_type;
            public MonsterInitInfo() { }
            public MonsterInitInfo(object source) : base(source) { m_resPath = GetResourcePath(Cfgmonster.GetFromDict((int)m_id)); }
        }

        /// <summary>A vehicle monster (type 1 in the monster list).</summary>
        public class CarrierInitInfo : MonsterInitInfo
        {
            public CarrierInitInfo() { }
            /// <summary>
            /// Adds nothing to MonsterInitInfo, so a carrier's path comes from the monster config
            /// lookup.
            /// </summary>
            public CarrierInitInfo(object source) : base(source) { }
        }

        public class PetInitInfo : EntityInfo
        {
            public ulong m_host;
            public int m_petType;
            public PetInitInfo() { }
            /// <summary>
            /// Unlike monsters, the pet path has no "m_" prefix: it is MonsterPath plus PetModelID,
            /// and it stays empty when no pet config exists.
            /// </summary>
            public PetInitInfo(object source) : base(source)
            {
                Cfgpet cfg = Cfgpet.Get((int)m_id);
                if (cfg != null)
                    m_resPath = MonsterPath + cfg.PetModelID;
            }
        }

        public class PlayerInitInfo : EntityInfo
        {
            public ulong m_roleID;
            public uint m_career;
            public float m_speed;
            public int m_race;
            public int m_sex;
            public int m_level;
            public int m_head;
            /// <summary>The name of the player's own server.</summary>
            public string m_servername = string.Empty;
            /// <summary>Visible equipment: slot and equipment id.</summary>
            public Dictionary<EquipmentDefine.EquipmentType, int> m_equips = new Dictionary<EquipmentDefine.EquipmentType, int>();
            public PlayerInitInfo() { }
            public PlayerInitInfo(object source) : base(source) { }
        }

        /// <summary>The local player, with everything the server sends about it when it enters.</summary>
        public class LocalPlayerInitInfo : PlayerInitInfo
        {
            public uint m_hp;
            public uint m_mp;
            public uint m_sp;
            public uint m_max_sp;
            public int m_hpPer;
            public int m_camp;
            public int m_vip;
            public uint m_exp;
            public uint m_maxExp;
            public uint m_unionContrib;
            public int m_pkMode;
            public uint m_max_courage;
            public string m_serverName = string.Empty;
            public string m_myServerName = string.Empty;
            public int m_crossFlag;
            public List<MoneyInit> m_moneys = new List<MoneyInit>();
            public List<RefineLevel> m_refine_levels = new List<RefineLevel>();
            public BuffBaseInfo_List m_buffs;
            public LocalPlayerInitInfo() { }
            public LocalPlayerInitInfo(object source) : base(source) { }
        }

        /// <summary>A mission object (collection or usable object).</summary>
        public class MissObjInfo : EntityInfo
        {
            public MissObjInfo() { }
            /// <summary>
            /// Collections and usable objects share this lookup, so both take their model path from
            /// the object config.
            /// </summary>
            public MissObjInfo(object source) : base(source) { m_resPath = GetResourcePath(Cfgobject.Get((int)m_id)); }
        }

        public class UseableObjInfo : MissObjInfo
        {
            /// <summary>
            /// Has no parameterless constructor, so it can only be made from a source object;
            /// CollectionInfo below is the same.
            /// </summary>
            public UseableObjInfo(object source) : base(source) { }
        }

        public class CollectionInfo : MissObjInfo
        {
            public CollectionInfo(object source) : base(source) { }
        }

        /// <summary>The refine level of one refine type (see RolebaseAttribute.EquipStrengthenLevel).</summary>
        public class RefineLevel
        {
            public int m_type;
            public int m_level;
        }

        /// <summary>The see-through material (the player is drawn through walls).</summary>
        public static void LoadXRayMaterial(Transform model)
        {
            // LoadNormalMaterial and SetNormalShader below both apply the same "Role/Normal"
            // shader.
            SetShader(model, "Role/XRay");
        }

        public static void LoadNormalMaterial(Transform model)
        {
            SetShader(model, "Role/Normal");
        }

        public static void SetNormalShader(Transform model)
        {
            SetShader(model, "Role/Normal");
        }

        static void SetShader(Transform model, string shaderName)
        {
            // Nothing changes when the model is null or Shader.Find finds no shader of that name.
            if (model == null) return;
            Shader shader = Shader.Find(shaderName);
            if (shader == null) return;
            // The true argument includes inactive children, so hidden parts are switched as well.
            foreach (Renderer r in model.GetComponentsInChildren<Renderer>(true))
            {
                // These are the shared materials, so the new shader also shows on every other
                // renderer that uses the same material asset.
                Material[] mats = r.sharedMaterials;
                if (mats == null) continue;
                for (int i = 0; i < mats.Length; ++i)
                {
                    // Empty material slots are skipped and the rest are still set.
                    if (mats[i] != null)
                        mats[i].shader = shader;
                }
            }
        }
    }
}
