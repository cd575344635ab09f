using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Network;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// A player character (the local player or another one): it has a career, equipment and
    /// fashion, pets, and can ride a mount alone, with a passenger, or as a passenger.
    /// </summary>
    public class Player : Character
    {
        public bool inAwaken;
        public bool doubleMounted;
        protected bool m_mounted;
        protected int m_mountId;
        protected Furniture.FurnitureInteraction m_furniture;

        public bool mounted { get { return m_mounted; } }
        public bool mountedAsPassenger { get { return m_mountAsPassenger; } }
        public int mountId { get { return m_mountId; } }
        public Furniture.FurnitureInteraction furniture { get { return m_furniture; } }

        /// <summary>The animation player of the mount model, when mounted.</summary>
        public AnimationPlayer mountAnim
        {
            get { return (m_mounted && skin != null) ? skin.GetAnimationPlayer(SkinComponentsType.Mount) : null; }
        }

        protected override void SetupStates(EntityFSM fsm)
        {
            base.SetupStates(fsm);
            fsm.AddState(new FlyTo());
            fsm.AddState(new Dance());
            fsm.AddState(new MountAsPassenger());
            fsm.AddState(new UseItem());
            fsm.AddState(new UseableObj());
            fsm.AddState(new UseFurniture());
            fsm.AddState(new UseLifeSkill());
            fsm.AddState(new DigTreasure());
        }

        // ------------------------------------------------------------------ properties

        public int GetProp_Level() { return props.GetBaseProp<int>(RolebaseAttribute.Level); }
        public string GetProp_Name() { return props.GetBaseProp<string>(RolebaseAttribute.Name); }
        public ulong GetProp_RoleID() { return props.GetBaseProp<ulong>(RolebaseAttribute.RoleID); }
        public Career GetProp_Career() { return (Career)props.GetBaseProp<int>(RolebaseAttribute.Career); }
        public int GetProp_Race() { return props.GetBaseProp<int>(RolebaseAttribute.Race); }
        public int GetProp_Sex() { return props.GetBaseProp<int>(RolebaseAttribute.Sex); }
        public int GetProp_BaseHead() { return props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID); }

        /// <summary>The fashion ids worn, in PlayerSkinUI.SetFashion order (clothes, head, expression, major hand, spirit, wing).</summary>
        public List<int> GetProp_FashionList()
        {
            return new List<int>
            {
                props.GetBaseProp<int>(RolebaseAttribute.FashionClothes),
                props.GetBaseProp<int>(RolebaseAttribute.FashionHead),
                props.GetBaseProp<int>(RolebaseAttribute.FashionExpression),
                props.GetBaseProp<int>(RolebaseAttribute.FashionMajorHand),
                props.GetBaseProp<int>(RolebaseAttribute.FashionSpirit),
                props.GetBaseProp<int>(RolebaseAttribute.FashionWing),
            };
        }

        /// <summary>0 when no weapon is equipped, else the weapon's equipment id.</summary>
        public int CheckWeaponType()
        {
            return props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
        }

        public override void Equip(EquipmentDefine.EquipmentType type, int equipId)
        {
            if (type < EquipmentDefine.EquipmentType.Count) // a slot's field; the wing has none
                base.Equip(type, equipId);
            PlayerSkin ps = skin as PlayerSkin;
            if (ps != null)
            {
                ps.equipDataForEntity.SetEquip(type, equipId);
                if (ps.available)
                    ps.RefreshEquip(type);
            }
        }

        /// <summary>Equips item `equipId`; its slot comes from the equipment table (weapon when unknown).</summary>
        public void Equip(int equipId)
        {
            Database.Cfgequipment cfg = Database.Cfgequipment.GetFromDict(equipId);
            EquipmentDefine.EquipmentType type = cfg != null ? (EquipmentDefine.EquipmentType)cfg.Type : default(EquipmentDefine.EquipmentType);
            Equip(type, equipId);
        }

        public override void EquipFashion(EquipmentDefine.FashionEquipType type, int fashionId)
        {
            RolebaseAttribute attr;
            string name = type.ToString();
            if (name == "Body" || name == "Clothes")
                attr = RolebaseAttribute.FashionClothes;
            else if (name == "Weapon")
                attr = RolebaseAttribute.FashionMajorHand;
            else if (!Enum.TryParse("Fashion" + name, out attr))
                attr = (RolebaseAttribute)((int)RolebaseAttribute.FashionClothes + (int)type);
            // ClosetManager.OnFashionChange answers a change of this property by equipping again,
            // so an unchanged value is not set (and announced) once more.
            if (props.GetBaseProp<int>(attr) != fashionId)
                props.SetBaseProp(attr, fashionId);
            PlayerSkin ps = skin as PlayerSkin;
            if (ps != null)
                ps.equipDataForEntity.SetFashion(type, fashionId);
        }

        /// <summary>Takes the look and visible equipment of the init info onto the skin and loads its parts.</summary>
        protected void SyncVisualEquips(RoleLoader.PlayerInitInfo initInfo)
        {
            if (initInfo == null || initInfo.m_equips == null) return;
            PlayerSkin ps = skin as PlayerSkin;
            if (ps != null)
            {
                ps.SetBaseInfo((Race)initInfo.m_race, (Sex)initInfo.m_sex, (Career)initInfo.m_career);
                ps.equipDataForEntity._head = initInfo.m_head;
            }
            foreach (var kv in initInfo.m_equips)
                Equip(kv.Key, kv.Value);
            if (ps != null && ps.available)
                ps.RefreshAll();
        }

        // ------------------------------------------------------------------ pets

        /// <summary>The pet that follows this player (the system pet), or null.</summary>
        public Pet FindSystemPet()
        {
            for (int i = 0; i < petList.Count; ++i)
            {
                Pet p = petList[i];
                if (p != null && p.petType == PetType.SystemPet)
                    return p;
            }
            return null;
        }

        public bool IsMyPet(ulong code)
        {
            return petList.Exists(p => p != null && p.code == code);
        }

        public void ClearPetSkillCache()
        {
            for (int i = 0; i < petList.Count; ++i)
            {
                if (petList[i] != null && petList[i].skillCache != null)
                    petList[i].skillCache.Clear();
            }
        }

        // ------------------------------------------------------------------ mount

        /// <summary>True while this player drives a mount (alone or with a passenger).</summary>
        public bool mountedAsDriver { get { return m_mounted; } }

        /// <summary>
        /// Rides mount (pet) `mountId`; `guest` rides along as passenger, or null. doubleMounted
        /// tells whether the mount seats two (its skin has a passenger's pose), so that another
        /// player can be invited on.
        /// </summary>
        public void MountUp(int mountId, Player guest = null)
        {
            m_mountId = mountId;
            m_mounted = true;
            doubleMounted = SeatsTwo(mountId);
            props.SetBaseProp(RolebaseAttribute.MountID, mountId);
            if (guest != null)
                guest.HandleForMount(this, null);
            PlayerSkin ps = skin as PlayerSkin;
            if (ps != null)
            {
                ps.equipDataForEntity._mount = mountId;
                skin.SetSkinPath(SkinComponentsType.Mount, EntitySkinUtils.GetSkinPath(SkinComponentsType.Mount, ps.equipDataForEntity));
            }
            OnMountUp();
        }

        /// <summary>Whether mount (pet) `mountId` has a passenger's seat (CfgMountSkin.passengerMountAnim).</summary>
        private static bool SeatsTwo(int mountId)
        {
            Database.Cfgpet pet = Database.Cfgpet.Get(mountId);
            Database.CfgMountSkin mountSkin = pet == null ? null : Database.CfgMountSkin.Get(pet.MountModelID);
            return mountSkin != null && !string.IsNullOrEmpty(mountSkin.passengerMountAnim);
        }

        /// <summary>Gets on `driver`'s mount as passenger (driver null: gets off).</summary>
        public void HandleForMount(Player driver, object arg)
        {
            if (driver == null)
            {
                MountDownSelf();
                return;
            }
            m_mountAsPassenger = true;
            if (!driver.m_passengers.Contains(this))
                driver.m_passengers.Add(this);
            if (fsm != null && fsm.TryTransTo(EntityState.MountAsPassenger))
            {
                // Entered now, so that the state keeps the parent it gives back on getting off;
                // then the passenger sits on the driver's mount, which the state keeps it at.
                fsm.Update(0);
                if (skin != null && skin.root != null && driver.skin != null && driver.skin.root != null)
                    skin.root.parent = SlotTool.FindSlotTransform(driver.skin.root, SlotTool.Slot.p_m_mount, driver.skin.root);
            }
        }

        /// <summary>Gets off the mount, landing at (x, z).</summary>
        public void MountDown(float x, float z)
        {
            if (!m_mounted) return;
            m_mounted = false;
            doubleMounted = false;
            m_mountId = 0;
            props.SetBaseProp(RolebaseAttribute.MountID, 0);
            // The passengers get off with the driver.
            foreach (Character passenger in m_passengers.ToArray())
            {
                Player p = passenger as Player;
                if (p != null)
                    p.MountDownSelf();
            }
            RemoveAllPassenger();
            if (skin != null)
                skin.SetSkinPath(SkinComponentsType.Mount, null);
            RayCastToGroundXOZ(new Vector2(x, z));
            OnMountDown();
        }

        /// <summary>Leaves another player's mount (riding as passenger).</summary>
        public void MountDownSelf()
        {
            // Lands where it sat. The passenger's state gives the old parent back and, with this
            // update, turns to Idle (its last update puts the passenger at that parent's origin).
            Vector2 seat = position2d;
            MountAsPassenger riding = fsm == null ? null : fsm.GetCurrentState() as MountAsPassenger;
            if (riding != null)
            {
                riding.SetOutCondition();
                fsm.Update(0);
            }
            m_mountAsPassenger = false;
            if (transform != null && scene != null && scene.entityRoot != null && !IsLocalPlayer())
                transform.parent = scene.entityRoot;
            RayCastToGroundXOZ(seat);
        }

        protected virtual void OnMountUp() { ShowMountOnPetHead(); }
        protected virtual void OnMountDown() { ShowMountOnPetHead(); }

        /// <summary>The local player's pet head shows the mount state, as MountAsPassenger does.</summary>
        private void ShowMountOnPetHead()
        {
            if (!IsLocalPlayer()) return;
            MainPanel mainpanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
            if (mainpanel != null)
                mainpanel.m_rolePet.OnMountedChange();
        }

        /// <summary>Removes the launch carrier a transfer trigger put the player on.</summary>
        public void UninstallLaunchCarrier()
        {
            isLaunching = false;
            if (skin != null)
                skin.SetSkinPath(SkinComponentsType.TransferTriggerCarrier, null);
        }

        public void ReinstallGoddessShpae()
        {
            int shape = props.GetBaseProp<int>(RolebaseAttribute.GoddessShapeId);
            PlayerSkin ps = skin as PlayerSkin;
            if (shape != 0 && ps != null)
                ps.SetSkinPath(SkinComponentsType.GoddessShape, EntitySkinUtils.GetSkinPath(SkinComponentsType.GoddessShape, ps.equipDataForEntity));
        }

        // ------------------------------------------------------------------ actions

        /// <summary>
        /// Finds a path to `pos`; `onPath` gets the player code and the path after this returns,
        /// as a path search answers, and walks it (the callers check arrival within `radius` of
        /// the path's end). Returns false when no path is found.
        /// </summary>
        public bool Action_MoveTo(Vector3 pos, float radius, Action<ulong, List<Vector2>> onMoveActionCallBack = null)
        {
            if (scene == null) return false;
            List<Vector2> path = new List<Vector2>();
            Vector2 from = position2d;
            Vector2 to = new Vector2(pos.x, pos.z);
            if (scene.navigator != null && !scene.navigator.CanGoDirect(from, to))
                return false;
            path.Add(to);
            SetTargetPosition(to);
            if (onMoveActionCallBack != null)
                TimerUtil.AddFramesAction(() => onMoveActionCallBack(code, path));
            return true;
        }

        public bool Action_MoveTo(Vector3 pos, Action<ulong, List<Vector2>> onPath)
        {
            return Action_MoveTo(pos, 0f, onPath);
        }

        public bool Action_MoveTo(Vector3 pos, float radius, bool notify)
        {
            return Action_MoveTo(pos, radius, notify ? (ulong c, List<Vector2> p) => NetCmd.SendMessage_MoveTo(c, p) : (Action<ulong, List<Vector2>>)null);
        }

        /// <summary>Fishes or mines (`type`) at the life-skill npc: the UseLifeSkill state reads the type.</summary>
        public bool DoLifeSkill(LifeSkillType type)
        {
            if (fsm == null) return false;
            CtrCmd cmd = Common.SimplePool<CtrCmd>.sharedInstance.Allocate();
            cmd.id = (int)EntityState.UseLifeSkill;
            using (DataWriter w = cmd.CreateWriter())
            {
                w.Write<int>((int)type);
            }
            return fsm.TryTransTo(EntityState.UseLifeSkill, cmd);
        }

        /// <summary>Model of the launch pads' flying carrier.</summary>
        public const string LaunchCarrierPath = "Prefab/other/launch_carrier";

        /// <summary>Dances `anim` for `time` seconds (or in a loop): the Dance state reads these three values.</summary>
        public bool DoDance(string anim, float time, bool loop)
        {
            if (fsm == null) return false;
            CtrCmd cmd = Common.SimplePool<CtrCmd>.sharedInstance.Allocate();
            cmd.id = (int)EntityState.Dance;
            using (DataWriter w = cmd.CreateWriter())
            {
                w.Write<string>(anim);
                w.Write<float>(time);
                w.Write<bool>(loop);
            }
            return fsm.TryTransTo(EntityState.Dance, cmd);
        }

        /// <summary>Set while the player flies from a launch pad (TransferTrigger).</summary>
        public bool isLaunching;

        /// <summary>Puts the launch carrier (the pad's flying mount) under the player.</summary>
        public void InstallLaunchCarrier()
        {
            isLaunching = true;
            PlayerSkin ps = skin as PlayerSkin;
            if (ps != null)
                ps.SetSkinPath(SkinComponentsType.TransferTriggerCarrier, LaunchCarrierPath);
        }

        public void SetFurniture(Furniture.FurnitureInteraction furniture)
        {
            m_furniture = furniture;
        }

        public void ClearCurrentSelection()
        {
            PlayerController ctr = actionCmdController as PlayerController;
            if (ctr != null && ctr.blackboard != null)
            {
                ctr.blackboard.EraseAll();
            }
            Deselect();
        }
    }

    public class RemotePlayer : Player
    {
        protected override EntitySkin LoadSkin(EntityInitInfo baseInfo)
        {
            PlayerSkin s = EntitySkinManager.Instance.NewEntitySkin<PlayerSkin>(m_id, LayerUtils.RemotePlayer);
            s.SetChangeCallback(OnSkinChange);
            return s;
        }

        protected override bool InitializeCustom(EntityInitInfo baseInfo)
        {
            base.InitializeCustom(baseInfo);
            RoleLoader.PlayerInitInfo info = baseInfo as RoleLoader.PlayerInitInfo;
            if (info != null)
            {
                props.SetBaseProp(RolebaseAttribute.Code, info.m_code);
                props.id = info.m_roleID;
                props.SetBaseProp(RolebaseAttribute.RoleID, info.m_roleID);
                props.SetBaseProp(RolebaseAttribute.Name, info.m_name);
                props.SetBaseProp(RolebaseAttribute.Career, info.m_career);
                props.SetBaseProp(RolebaseAttribute.Level, info.m_level);
                props.SetBaseProp(RolebaseAttribute.Race, info.m_race);
                props.SetBaseProp(RolebaseAttribute.Sex, info.m_sex);
                props.SetBaseProp(RolebaseAttribute.MyServerName, info.m_servername);
                // Its look info carries no hp: it shows whole until the server tells its hp.
                props.SetBaseProp(RolebaseAttribute.HpPerecnt, 100);
                props.EmitHpPerMesg(200);
                SyncVisualEquips(info);
            }
            return true;
        }
    }
}
