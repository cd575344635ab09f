/*
 * Keeps the client's roster of mounts and pets and updates it from server messages. Initialize
 * subscribes to the attribute-change signal and binds each listed server message type to an
 * OnNetMessage overload. Init then builds one MAPNode per configured pet whose petpanelDisplay is
 * nonzero. Server handlers fill or overwrite those nodes (lit state, star, rebirth, skills,
 * status), recompute attributes through CalcBaseProps unless the node is the current in-battle
 * pet, and then raise Game.Sig.MountAndPet signals or refresh open panels. Attribute math runs
 * CalcBaseProps → calcPetBaseProp → setBaseBattleProp, adding equipment from EquipList and upgrade
 * values from UpPropsList, and battle power is derived from the result. Territory replies rebuild
 * territoryDataList and petTerritoryList, and Update scans that list for an exploit whose end time
 * has passed.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using PelnoTra;
using Locale;
using EntityComponent.VFX;
using DebugSystem;
using Database;

namespace MountAndPet
{
    /// <summary>
    /// Singleton manager. Several members reach the shared instance through
    /// Singleton&lt;MAndPManager&gt;.Instance instead of this, so the state below is expected to be
    /// accessed through that instance.
    /// </summary>
    public class MAndPManager : Singleton<MAndPManager>
    {
        /// <summary>
        /// Cache behind LevelInfos. It is filled on the first read and refilled only while it is
        /// still empty.
        /// </summary>
        private List<int> levelInfos=new List<int>();
        /// <summary>
        /// Cache behind TimeInfos, filled the same way as levelInfos.
        /// </summary>
        private List<int> timeInfos=new List<int>();
        /// <summary>
        /// Maps an assist slot number to the pet ID in that slot. GS2U_PetAssistInit fills it,
        /// GS2U_PetAssistUpdateSlot updates one slot, and GetIdleSlot treats a pet ID of 0 as an
        /// empty slot.
        /// </summary>
        public Dictionary<int,int> petAssistInfoMap=new Dictionary<int, int>();
        /// <summary>
        /// Distinct level values from Cfgpet_territory_time, in table order. For example, rows with
        /// levels 1, 1, 2, 3 give [1, 2, 3]. If the table is empty, the list stays empty and every
        /// read scans again.
        /// </summary>
        public List<int> LevelInfos
        {
            get
            {
                if (levelInfos.Count <= 0)
                {
                    var _all = Database.Cfgpet_territory_time.GetAll();
                    for (int i = 0; i < _all.Length; i++)
                    {
                        if (!levelInfos.Contains(_all[i].level))
                        {
                            levelInfos.Add(_all[i].level);
                        }
                    }
                }
                return levelInfos;
            }
        }

        #region 道具是否可以点亮
        /// <summary>
        /// True when itemid is the fragment item (need_fragment[0]) of some pet that is not lit yet
        /// and the backpack holds at least need_fragment[1] of it. It returns on the first such
        /// pet. For example, a need of {5001, 30} with 30 in the bag gives true, while 29 moves on
        /// to the remaining pets.
        /// </summary>
        public bool GetItemVFXUpdate(int itemid)
        {
            var temp = Singleton<MAndPManager>.Instance.MAPetList;
            bool IsVFX = false;
            uint ownNum = 0;
            for (int i = 0; i < temp.Count; i++)
            {
                if (!temp[i].IsLight)
                {
                    Database.Cfgpet _cfgpet = Database.Cfgpet.Get(temp[i].ID);
                    if (_cfgpet != null && _cfgpet.need_fragment != null && itemid == _cfgpet.need_fragment[0])
                    {
                        ownNum = (uint) Goods.BackpackInfoManager.GetItemNum(0, itemid);
                        if (ownNum >= _cfgpet.need_fragment[1])
                        {
                            IsVFX = true;
                            return IsVFX;
                        }
                    }
                }
            }

            return IsVFX;
        }

        /// <summary>
        /// Reads the item's useParam2 as the fragment ID the item refers to. It returns true when
        /// any lit pet uses that ID as need_fragment[0]. The float parameter is compared with the
        /// int config value, so useParam2 = 5001.0 matches a fragment ID of 5001.
        /// </summary>
        public bool GetItemIsLight(int itemid)
        {
            var _cfgitem = Database.Cfgitem.GetFromDict(itemid);
            bool IsVFX = false;
            float value = 0;
            if (!string.IsNullOrEmpty(_cfgitem.useParam2.ToString()))
            {
                value = _cfgitem.useParam2;
            }
            var temp = Singleton<MAndPManager>.Instance.MAPetList;
            for (int i = 0; i < temp.Count; i++)
            {
                Database.Cfgpet _cfgpet = Database.Cfgpet.Get(temp[i].ID);
                if (_cfgpet != null && _cfgpet.need_fragment != null && value == _cfgpet.need_fragment[0])
                {
                    if (temp[i].IsLight)
                    {
                        IsVFX = true;
                        return IsVFX;
                    }
                }
            }
            return IsVFX;
        }

        #endregion

        /// <summary>
        /// Distinct time values from Cfgpet_territory_time, in table order, with the same lazy fill
        /// as LevelInfos.
        /// </summary>
        public List<int> TimeInfos
        {
            get
            {
                if (timeInfos.Count <= 0)
                {
                    var _all = Database.Cfgpet_territory_time.GetAll();
                    for (int i = 0; i < _all.Length; i++)
                    {
                        if (!timeInfos.Contains(_all[i].time))
                        {
                            timeInfos.Add(_all[i].time);
                        }
                    }
                }
                return timeInfos;
            }
        }
        /// <summary>
        /// Scans the whole table and keeps the last row whose time and level both match, so a
        /// duplicate pair resolves to the later row. It returns null when nothing matches.
        /// </summary>
        public Database.Cfgpet_territory_time GetTimeAndLevel(int time,int level)
        {
            Database.Cfgpet_territory_time  cfg=null;
            var _all = Database.Cfgpet_territory_time.GetAll();
            for (int i = 0; i < _all.Length; i++)
            {
                if (_all[i].time==time && _all[i].level==level)
                {
                    cfg = _all[i];
                }
            }
            return cfg;
        }
        /// <summary>
        /// Matches on level only, so the row returned is the last one with that level in table
        /// order, whatever its time. For rows (time 1, level 3) and (time 2, level 3), the second
        /// row is returned.
        /// </summary>
        public Database.Cfgpet_territory_time GetLevel(int level)
        {
            Database.Cfgpet_territory_time cfg = null;
            var _all = Database.Cfgpet_territory_time.GetAll();
            for (int i = 0; i < _all.Length; i++)
            {
                if (_all[i].level == level)
                {
                    cfg = _all[i];
                }
            }
            return cfg;
        }
        /// <summary>
        /// Six localized rank names, set by Init in rank order 1 to 6. The field is null until Init
        /// has run.
        /// </summary>
        public string[] MAPTypeName;
        /// <summary>
        /// 宠物领地
        /// </summary>
        public const int PetTerritoryID = 21;
        //骑宠重生旋转角度
        public const float MAPModelRotationY = -140;
        /// <summary>
        /// Rebuilt by GS2U_QueryTerritoryInfo_Ack with one entry per territory slot. It is null
        /// before the first reply, and Update treats null as no exploit in progress.
        /// </summary>
        public List<PetTerritoryData> territoryDataList;        //已开发的领地列表
        /// <summary>
        /// Re-sorted by m_petForce, highest first, on every query reply. GS2U_TerritoryExploit_Ack
        /// replaces entries in place through UpdateTerritoryPetDataList.
        /// </summary>
        public List<Network.Messages.PetTerritoryInfo> petTerritoryList;    //领地宠物列表
        /// <summary>
        /// Set by GS2U_TerritoryExploitEnd_Sync. Within this class, only ClearData resets it.
        /// </summary>
        public bool petTerritoryComplete;        //领地是否已经完成结算，用来打开结算面板
        #region 宠物更新
        /// <summary>
        /// Invoked with the changed node after a skill update or a pet level update.
        /// </summary>
        public UpdatePetSkill OnUpdatePetSkill;     //更新宠物技能
        /// <summary>
        /// Invoked at the very start of the GS2U_UpdatePetStatus handler, before the node's Status
        /// changes.
        /// </summary>
        public UpdatePetStateBtn OnUpdatePetStateBtn; //更新宠物状态按钮（休息 出战 助战）
        /// <summary>
        /// Territory ID that Update latched for the first exploit whose end time has passed. A
        /// value of 0 means none. It is reset only when territoryDataList is null.
        /// </summary>
        public int ExploitPetlandId = 0;//宠物已完成开拓ID
        #endregion
        public delegate void UpdatePetSkill(MAPNode data);
        public delegate void UpdatePetStateBtn();
        /// <summary>
        /// The order is: signal subscription, then message registration, then Init. Uninitialize
        /// undoes the first two, and the registration object is kept in m_msgReg so it can be
        /// disposed there.
        /// </summary>
        public override void Initialize()
        {
            Game.Sig.property.slot_AttributeChange_int += OnLevelChange;
            // Each Bind pairs a message type with the OnNetMessage overload that takes that type,
            // chosen by overload resolution. Adding a message needs both a Bind entry here and a
            // matching overload.
            m_msgReg = new Network.NetMessageReg(
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetInfoList>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetBaseInfo>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_DeletePet>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_BattlePropList>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_UpStartPetResult>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_RawPetResult>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetSkillCastResult>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.PetSkillReplace>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetEquipInfoList>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.PetReName>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetStrAck>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_UpdatePetStatus>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetAddAttaRes>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetAttaSaveRes>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetFairyInfo>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_UsePetSkillBook>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_QueryTerritoryInfo_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_QueryTerritoryHistory_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_TerritoryExploit_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_FindTerritory_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_TerritoryPlunder_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_TerritoryVigor_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_TerritoryExploitEnd_Sync>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_FindTerritoryFailed_Ack>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_TerritoryBattle_Tick_Sync>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetAssistInit>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetAssistUpdateSlot>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_UpdatePetSkill>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_ResetPetAck>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetLevelUp>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_AddTempPet>(OnNetMessage),
                Network.NetMessageReg.Bind<Network.Messages.GS2U_PetLvlChange>(OnNetMessage)
                );
            // Builds the pet node list from config. It also computes battle values, which read
            // LPersistentData.props and give 0 while those props are null.
            Init();
        }

        /// <summary>
        /// Replaces the whole slot map with the server's list. A null list leaves the map empty.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetAssistInit msg)
        {
            petAssistInfoMap.Clear();
            if (msg.m_infoList == null)
                return;
            for (int i = 0; i < msg.m_infoList.Count; i++)
			{
                // If the server repeats a slot, the first pet listed for it is kept.
                if (!petAssistInfoMap.ContainsKey(msg.m_infoList[i].m_slot))
                petAssistInfoMap.Add(msg.m_infoList[i].m_slot, msg.m_infoList[i].m_petID);
			}
        }
        /// <summary>
        /// Inserts or overwrites one slot. The assist panel is refreshed only when the ride-pet
        /// panel and its assist sub-panel are both open.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetAssistUpdateSlot msg)
        {
            if (petAssistInfoMap.ContainsKey(msg.m_slot))
                petAssistInfoMap[msg.m_slot] = msg.m_petID;
            else
                petAssistInfoMap.Add(msg.m_slot, msg.m_petID);

            var ridePetPanel = Common.UIManager.Instance.FindUISceneByType<RidePetPanel>();
            if (ridePetPanel != null && ridePetPanel.ridePetAssistPanel != null)
            {
                ridePetPanel.ridePetAssistPanel.UpdateAssistPetList();
            }
        }

        /// <summary>
        /// Replaces the matching entry in the pet's SkillList with the received skill object,
        /// matched by skill ID. If no entry matches, the list is unchanged, but OnUpdatePetSkill
        /// still fires.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_UpdatePetSkill msg)
        {
            if (msg == null)
                return;
            MAPNode info = GetInfoByID(msg.m_petID);
            for (int i = 0; i < info.SkillList.Count; i++)
            {
                if (info.SkillList[i].m_petSkillId == msg.m_skillInfo.m_petSkillId)
                {
                    info.SkillList[i] = msg.m_skillInfo;
                    break;
                }
            }
            
            if (OnUpdatePetSkill != null)
                OnUpdatePetSkill(info);
        }

        /// <summary>
        /// Acts only while RidePetInfoPanel is open. It shows a prompt formatted with the recycle
        /// panel's pet name, then redraws the info panel from the node for the reset pet.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_ResetPetAck msg)
        {
            if (msg == null)
                return;
            RidePetInfoPanel panel = Common.UIManager.Instance.FindUISceneByType<RidePetInfoPanel>();
            if (panel)
            {
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
					String.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_recycle_14), panel.m_infoPanel.recyclePanel.PetName), null,
					null, 0, MsgPriority.Low);
                panel.m_infoPanel.UpdataUI(GetInfoByID(msg.m_petID));
                panel.m_infoPanel.ReShowAttri();
            }
        }

        /// <summary>
        /// Compares the new level with the stored one before overwriting it, so the level-up effect
        /// plays only on an increase. Assigning info.level first would hide the increase. Exp is
        /// updated in every case.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetLevelUp msg)
        {
            if (msg == null)
                return;
            MAPNode info = GetInfoByID(msg.m_petID);
            RidePetInfoPanel panel = Common.UIManager.Instance.FindUISceneByType<RidePetInfoPanel>();
            if (panel != null && panel.m_infoPanel != null)
            {
                // The effect needs the info panel to be open. If the level goes from 4 to 5 it
                // plays; a resend of 5 does not play it.
                if (msg.m_petLevel > info.level)
                {
                    panel.m_infoPanel.ShowLevelUpVfx();
                }
            }
            // Level and exp are written after the comparison above, even when the panel is closed.
            info.level = msg.m_petLevel;
            info.exp = msg.m_petExp;
            if(OnUpdatePetSkill != null)
                OnUpdatePetSkill(info);
        }

        /// <summary>
        /// Updates only the level of the scene entity with code m_code. The MAPNode list is not
        /// touched here.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetLvlChange msg)
        {
            if (msg == null)
                return;
            PelnoTra.Scene scene = WorldState.activeScene;
            if (scene != null)
            {
                Pet pet = scene.Find<Pet>(msg.m_code);
                if (pet != null)
                {
                    pet.props.SetBaseProp(RolebaseAttribute.Level, msg.m_level);
                }
            }
        }
        /// <summary>
        /// Reads the int array table named "temporary_pet_taskid". It passes cells [0][0] and
        /// [2][0] as panel parameters and compares the message's pet ID with cell [0][2].
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_AddTempPet msg)
        {
            int[][] tmp_int2darr = Database.Cfgglobalsetup.GetIntArray_2d("temporary_pet_taskid");

            int[] param = new int[2];
            param[0] = tmp_int2darr[0][0];
            param[1] = tmp_int2darr[2][0];
            
            // Only a matching pet ID opens ShowPetPanel and switches the local player's system pet
            // to PetState.Active. Any other ID is ignored.
            if (msg.m_petID == tmp_int2darr[0][2])
            {
                ShowPetPanel.Open(tmp_int2darr[0][2],param);
                var player = GameUtil.GetLocalPlayer();
                if (player != null)
                {
                    Pet pet = player.FindSystemPet();
                    if (pet != null)
                    {
                        pet.props.petAttackState = PetState.Active;
                    }
                }
            }
        }

		/// <summary>
		/// Sends the operation type, pet ID and skill ID unchanged. The reply arrives as
		/// GS2U_PetSkillCastResult or GS2U_UsePetSkillBook.
		/// </summary>
		public void RequestPetSkill(ushort opType, ushort petID, ushort skillID )
		{
			Network.Messages.U2GS_PetSkillOperate msg = new Network.Messages.U2GS_PetSkillOperate();
			msg.m_operationType = opType;
			msg.m_petID = petID;
			msg.m_petSkillId = skillID;
            Network.Networker.Instance.SendMessage(msg);
		}
#region 宠物状态按钮状态

		/// <summary>
		/// Rest and Assist have their own sprite names. Every other status, including both battle
		/// states, falls through to the fight icon.
		/// </summary>
		public string GetBtnStateIconByStatus(TState state)
		{
			switch(state) 
			{
			case TState.Rest:
				return "PetSign_rest_btn";
			case TState.Assist:
				return "PetSign_help_btn";
            default:
				return "PetSign_fight_btn";
			}
		}
		/// <summary>
		/// Reverse lookup over the slot map. It returns the first slot, in dictionary order,
		/// holding this pet, or 0 when the pet has no slot. Passing 0 matches an empty slot,
		/// because empty slots hold pet ID 0.
		/// </summary>
		public int GetSlotByPetID(int id)
		{
			int result = 0;
			foreach (var item in petAssistInfoMap)
			{
				if (item.Value == id)
				{
					result = item.Key;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Checks slots 1 to 5 in order. A slot counts as idle only when it is in the map with pet
		/// ID 0, so slots the server never sent are skipped. For example, {1:12, 2:0, 3:0} gives 2,
		/// and a full map gives -1.
		/// </summary>
		public int GetIdleSlot()
		{
			int result = -1;
			for (int i = 1; i <= 5; i++)
			{
				if (petAssistInfoMap.ContainsKey(i) && petAssistInfoMap[i] == 0)
				{
					result = i;
					break;
				}
			}
			return result;
		}
#endregion
        /// <summary>
        /// Re-runs Init, which rebuilds every node from config and discards state the server had
        /// set.
        /// </summary>
        public void EnterToLoginInitData()
        {
            Init();
        }

        /// <summary>
        /// Drops the territory data and the pet, equipment and switch state. It does not touch
        /// petAssistInfoMap, MAPTypeName or the message registration. Because m_equipList becomes
        /// null, EquipList rebuilds the config defaults on its next read. The pet list stays empty
        /// until Init runs again.
        /// </summary>
        public void ClearData()
        {
            petTerritoryList = null;
            territoryDataList = null;
            petTerritoryComplete = false;
            m_curBattleInfo = null;
            m_castResult = null;
            m_mapetList.Clear();
            m_equipList = null;
            m_tempSwitch = null;

        }

        /// <summary>
        /// Reverses Initialize. m_msgReg is set to null after disposal, so a second call skips the
        /// dispose.
        /// </summary>
        public override void Uninitialize()
        {
            Game.Sig.property.slot_AttributeChange_int -= OnLevelChange;
            if (m_msgReg != null)
            {
                m_msgReg.Dispose();
                m_msgReg = null;
            }

            m_castResult = null;
            m_curBattleInfo = null;
            m_mapetList.Clear();
        }

        /// <summary>
        /// Linear search that returns the first node with this ID, or null. Pets whose config has
        /// petpanelDisplay set to 0 never have a node.
        /// </summary>
        public MAPNode GetInfoByID(ushort id)
        {
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == id)
                {
                    return temp;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the entry stored in the pet's SkillList, so editing it changes the node. It
        /// returns null for an unknown pet, a null skill list or a missing skill.
        /// </summary>
        public Network.Messages.PetSkillBaseInfo GetPetSkillInfo(ushort petId, uint skillId)
        {
            Network.Messages.PetSkillBaseInfo resut = null;
            MAPNode info = GetInfoByID(petId);
            if (info != null && info.SkillList != null)
            {
                for (int i = 0; i < info.SkillList.Count; i++)
                {
                    if (info.SkillList[i].m_petSkillId == skillId)
                    {
                        resut = info.SkillList[i];
                        break;
                    }
                }
            }
            return resut;
        }

        /// <summary>
        /// Returns the HP value from the pet's attribute list, or 0 when the pet is unknown or has
        /// no HP entry.
        /// </summary>
        public float GetMaxHpByID(ushort petID)
        {
            float resut = 0;
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == petID)
                {
                    // If the attribute list has never been filled, it is computed here first, so
                    // the first call can populate it.
                    if (temp.AttributeList.Count == 0)
                    {
                        CalcBaseProps(temp.AttributeList, temp.ID, temp.Quality, temp.Star, temp.reBorn);
                    }
                    for (int j = 0; j < temp.AttributeList.Count; ++j)
                    {
                        if (temp.AttributeList[j].key == ((int)AllBattleProp.PriProp_HP))
                        {
                            resut = temp.AttributeList[j].value;
                            break;
                        }
                    }
                    break;
                }
            }

            return resut;
        }

        /// <summary>
        /// Sets sysPet to the local player's system pet whenever one exists, even when that pet is
        /// awake. It returns false when there is no scene, no local player or no such pet.
        /// </summary>
        public bool IsBattlePetSleep(out PelnoTra.Pet sysPet)
        {
            sysPet = null;
            PelnoTra.Scene scene = WorldState.activeScene;
            if (scene != null)
            {
                LocalPlayer player = scene.GetLocalPlayer();
                if (player != null)
                {
                    Pet pet = player.FindSystemPet();
                    if (pet != null)
                    {
                        sysPet = pet;
                        return pet.isSleep;
                    }
                }

            }
            return false;
        }

		// 切换宠物
		public void SwitchPet(ushort toID)
		{
            // While the system pet is asleep, the switch is refused with a prompt and nothing is
            // sent.
            Pet tmp_battlePet = null;
            if (IsBattlePetSleep(out tmp_battlePet))
            {
                string msgString = Locale.TextManager.GetText_S(Locale.TextDef.pet_sleep_can_not_switch);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, msgString, null, null, 0, MsgPriority.Low);
                return ;
            }
            // The head toggle is set to Passive before PetSwitch is sent, so the UI changes
            // without waiting for the server's status reply.
            RolePetHead.SetPetStateBtnToggle(PetState.Passive);
			Network.Messages.PetSwitch msg = new Network.Messages.PetSwitch();
			msg.m_petId = toID;
			Network.Networker.Instance.SendMessage(msg);
		}

		/// <summary>
		/// Counts lit nodes only, whatever their status.
		/// </summary>
		public int GetActivityCount()
		{
			int count = 0;
			for (int i = 0; i < m_mapetList.Count;i++ )
			{
				if(m_mapetList[i].IsLight)
				{
					count++;
				}
            }
			return count;
		}

        /// <summary>
        /// Rebuilds MAPTypeName and the node list from config. Each node starts unlit at level 1
        /// with exp 0 and Time 0, with one upgrade slot per stronger index that has a
        /// Cfgpet_stronger row.
        /// </summary>
        void Init()
        {
            MAPTypeName= new string[]{Locale.TextManager.GetText_S(Locale.TextDef.common_MAndPManager_PetRank1),
                Locale.TextManager.GetText_S(Locale.TextDef.common_MAndPManager_PetRank2),
                Locale.TextManager.GetText_S(Locale.TextDef.common_MAndPManager_PetRank3),
                Locale.TextManager.GetText_S(Locale.TextDef.common_MAndPManager_PetRank4),
                Locale.TextManager.GetText_S(Locale.TextDef.common_MAndPManager_PetRank5),
                Locale.TextManager.GetText_S(Locale.TextDef.common_MAndPManager_PetRank6)};
            
            m_castResult = null;
            m_curBattleInfo = null;
            m_mapetList.Clear();

			// Config rows with petpanelDisplay equal to 0 get no node, so lookups by their ID
			// return null everywhere in this class.
			foreach(Database.Cfgpet cfg in Database.Cfgpet.GetAll())
			{
				if (cfg.petpanelDisplay !=0 )
			{
                MAPNode item = new MAPNode();
                item.ID = (ushort)cfg.PetID;
                item.Name = cfg.PetName;
                item.Icon = cfg.PetHeadIco;
                item.UIModelPath = cfg.PetModelID;
                item.UIModelScale = cfg.UIModelScale;
                item.Quality = (byte)cfg.Petquality;
                item.Descrip = cfg.PetInfo;
                item.GetDes = cfg.PutoutInfo;
                item.Speed = cfg.MountSpeed;
                item.IsLight = false;
                item.StrongRate = cfg.strongervalue;
                item.Time = 0;
                // Pets with a positive config time are flagged special. Their lit state later
                // follows Time instead of ownership alone.
                item.IsSpecial = cfg.time > 0;
                item.ConvertRate = (float)cfg.PetToMaster;
                item.level = 1;
                item.exp = 0;

                // Key stores the stronger index cast to a byte. GetAddProps and
                // GS2U_PetAttaSaveRes match on this key.
                if (cfg.stronger != null)
                {
                    for (int j = 0; j < cfg.stronger.Length; j++)
                    {
                        int index = cfg.stronger[j];

                        Database.Cfgpet_stronger strong = Database.Cfgpet_stronger.Get(index);
                        if (strong != null)
                        {
                            UpPropsNode node = new UpPropsNode();
                            node.Key = (byte)index;
                            node.MaxValue = (float)strong.maxvalue;
                            node.MaxBattleValue = strong.battlepower;
                            item.UpPropsList.Add(node);
                        }
                    }
                }
                // The node is added before its battle value is computed, because GetCalcPetBattle
                // finds the node by ID through GetInfoByID.
                m_mapetList.Add(item);
#region 计算战力
                item.BattleValue = GetCalcPetBattle((ushort)cfg.PetID, (byte)cfg.Petquality, item.Star, item.reBorn);
#endregion
			}
			}

            // Sorts by quality, lowest first, then by ID. For example: (quality 2, ID 7), then
            // (quality 2, ID 9), then (quality 3, ID 1). Both fields are small unsigned values, so
            // the subtraction cannot overflow.
            m_mapetList.Sort(delegate(MAPNode x, MAPNode y) 
            {
                if (x.Quality != y.Quality)
                {
                    return x.Quality - y.Quality;
                }
                else
                {
                    return x.ID - y.ID;
                }
            });
            
            // These replace the default of 10 for both fields. Values are truncated to a byte.
            MaxRebornLevel = (byte)Database.Cfgglobalsetup.GetInt("maxreborn");
            MaxStarLevel = (byte)Database.Cfgglobalsetup.GetInt("maxenchance");
        }

        /// <summary>
        /// Runs only while no ID is latched. It takes the first exploited entry whose m_timeEnd is
        /// at or before the current time, stores its territory ID and marks the PetLand red point.
        /// For example, with m_timeEnd 1000 and current time 1000, the difference is 0 and the
        /// entry latches.
        /// </summary>
        public void Update(float deltaTime )
        {
            if (this.territoryDataList != null)
            {
                for (int i = 0; i < territoryDataList.Count; i++)
                {
                    // The ExploitPetlandId == 0 test means the red point is marked once per latch,
                    // not once per call.
                    if (territoryDataList[i].isExploit && (int)territoryDataList[i].info.m_timeEnd - (int)GameTime.GetCurTime <= 0 && this.ExploitPetlandId == 0)
                    {
                        ExploitPetlandId = (int)territoryDataList[i].info.m_territoryID;
                        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.PetLand);
                        break;
                    }
                }
            }
            else
            {
                this.ExploitPetlandId = 0;
            }
        }

        //标志宠物已完成开拓
        public bool CheckViold()
        {
            // True once Update has latched a finished exploit. It stays true until
            // territoryDataList becomes null.
            if (this.ExploitPetlandId > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Adds a cooldown timestamp for each listed skill that has none yet. Existing entries are
        /// kept, so a repeated pet list does not reset a running cooldown. Skills without a
        /// SkillProtoClient are skipped.
        /// </summary>
        void InitSkillCd(Network.Messages.PetBaseInfo info, MAPNode temp)
        {
            if (info != null && temp != null && info.m_skillList != null)
            {
                if (temp.skillCD == null)
                {
                    temp.skillCD = new Dictionary<uint, double>();
                }
                // The stored value is curTime - (cd - remaining). With cd 10000 and remaining
                // 4000, it stores curTime - 6000, as if the skill had been cast 6000 earlier.
                double curTime = GameTime.GetNowTimeMillisecond();
                for (int i = 0; i < info.m_skillList.Count; i++)
                {
                    Network.Messages.PetSkillBaseInfo skill = info.m_skillList[i];
                    if (!temp.skillCD.ContainsKey(skill.m_petSkillId))
                    {
                        SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skill.m_petSkillId);
                        if (skillProto != null)
                        {
                            temp.skillCD.Add((uint)skill.m_petSkillId, curTime - (skillProto.m_cd - skill.m_petSkillCd));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Full pet list from the server. Each entry updates every node with its ID. This handler
        /// neither recomputes attributes nor raises OnUpdateOne, so listeners learn of battle pets
        /// only through ChangePet.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetInfoList msg)
        {
            if (msg.m_petInfoList == null)
            {
                return;
            }

            for (int i = 0; i < msg.m_petInfoList.Count; i++)
            {
                Network.Messages.PetBaseInfo item = msg.m_petInfoList[i];
                Database.Cfgpet cfgPet = Database.Cfgpet.Get(item.m_petID);
                item.m_petName = item.m_petName == cfgPet.PetName ? cfgPet.PetName : item.m_petName;
                for (int j = 0; j < m_mapetList.Count; j++)
                {
                    MAPNode temp = m_mapetList[j];
                    if (item.m_petID == temp.ID)
                    {
                        temp.updatePropCount = item.m_upCount;
                        temp.reBorn = item.m_petRaw;
                        // Star is stored as the server's value plus one, and the message field is
                        // overwritten with the same sum. For example, server 0 becomes Star 1.
                        temp.Star = item.m_petStar = (byte)(item.m_petStar + 1);
                        temp.Name = item.m_petName;
                        temp.IsLight = true;
                        temp.Status = (TState)item.m_status;
						temp.SkillList = item.m_skillList;
						temp.Time = item.m_petTime;
                        temp.BattleValue = item.m_petForce;
                        temp.level = item.m_petLevel;
                        temp.exp = item.m_petExp;
                        // Special pets count as lit only while Time is nonzero.
                        if (temp.IsSpecial)
                        {
                            temp.IsLight = temp.Time!=0?true:false;
                        }
                        temp.SetUpProps(item.m_petProps);
                        
                        InitSkillCd(item, temp);
                        // Any status at or above BattleIn makes this node the current battle pet.
                        // If several entries qualify, the last one processed wins.
                        if ((int)temp.Status >=  (int)TState.BattleIn)
                        {
                            m_curBattleInfo = temp;
                            Game.Sig.MountAndPet.emit_ChangePet.Invoke(temp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update for a single pet. It stops after the first node with the ID. Unlike the full
        /// list, it does not initialize skill cooldowns.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetBaseInfo msg)
        {
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_info.m_petID)
                {
                    temp.updatePropCount = msg.m_info.m_upCount;
                    temp.reBorn = msg.m_info.m_petRaw;
                    // Same plus-one rule for Star as in GS2U_PetInfoList.
                    temp.Star = msg.m_info.m_petStar = (byte)(msg.m_info.m_petStar + 1);
                    Database.Cfgpet cfgPet = Database.Cfgpet.Get(msg.m_info.m_petID);
                    temp.Name = temp.Name == cfgPet.PetName ? cfgPet.PetName : temp.Name;
                    // A node that was unlit before this message is flagged as newly obtained.
                    // HasPetCanRebron then reports it, and the rebirth red point is marked.
                    temp.isNewGetPet = !temp.IsLight;//点亮
                    if (temp.isNewGetPet)
                    {
                        Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.PetRebron);
                    }
                    temp.IsLight = true;
                    temp.Status = (TState)msg.m_info.m_status;
                    temp.SkillList = msg.m_info.m_skillList;
                    temp.Time = msg.m_info.m_petTime;
                    temp.BattleValue = msg.m_info.m_petForce;
                    temp.level = msg.m_info.m_petLevel;
                    temp.exp = msg.m_info.m_petExp;

                    // Special pets stay lit only while Time is greater than 0.
                    if (temp.IsSpecial)
                    {
                        temp.IsLight = temp.Time > 0 ? true : false;
                    }
                    temp.SetUpProps(msg.m_info.m_petProps);
                    // Attributes are recomputed locally unless this pet is the current one and is
                    // in battle; the in-battle pet's attributes come from
                    // GS2U_BattlePropList instead.
                    if (CurBattleInfo == null || CurBattleInfo.ID != temp.ID || CurBattleInfo.Status != TState.BattleIn)
                    {
                        temp.AttributeList.Clear();
                        CalcBaseProps(temp.AttributeList, temp.ID, temp.Quality, temp.Star, temp.reBorn);
                    }
                    Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    return;
                }
            }
        }

        /// <summary>
        /// Acts only when the main panel's other-head target is a pet owned by the local player. If
        /// the target has a different ID, the head switches to the scene pet with the given ID, if
        /// one is found. If the target already has that ID, the head is cleared.
        /// </summary>
        void UpdateOtherHeadPanel(int id)
        {
            MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mainPanel != null && mainPanel.M_OtherHead != null)
            {
                if (mainPanel.M_OtherHead.M_Character != null)
                {
                    if (mainPanel.M_OtherHead.M_Character is PelnoTra.Pet)
                    {
                        PelnoTra.Pet pet = (PelnoTra.Pet)mainPanel.M_OtherHead.M_Character;
                        if (pet == null)
                            return;
                        // Ownership is checked by comparing hostCode with the local player's Code
                        // attribute.
                        if (pet.hostCode != LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.Code))
                            return;

                        if (pet.id != id)
                        {
                            List<Pet> listPet = WorldState.activeScene.entities.listPet;
                            if (listPet != null)
                            {
                                for (int j = 0; j < listPet.Count; j++)
                                {
                                    if (listPet[j].id == id)
                                    {
                                        mainPanel.M_OtherHead.SetRole(listPet[j]);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            mainPanel.M_OtherHead.SetRole(null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// First removes the first scene entity whose ID matches. Then it resets the node to its
        /// config defaults: unlit, Rest, level 1, with upgrades rebuilt. Star, reBorn, SkillList
        /// and AttributeList are kept.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_DeletePet msg)
        {
            if (WorldState.activeScene != null)
            {
                List<Pet> listPet = WorldState.activeScene.entities.listPet;
                if (listPet != null)
                {
                    for (int i = 0; i < listPet.Count; i++)
                    {
                        if (listPet[i].id == msg.m_petID)
                        {
                            WorldState.activeScene.entities.Remove(listPet[i].code);
                            break;
                        }
                    }
                }
            }

            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    Database.Cfgpet cfg = Database.Cfgpet.Get(temp.ID);
                    temp.ID = (ushort)cfg.PetID;
                    temp.Name = cfg.PetName;
                    temp.Icon = cfg.PetHeadIco;
                    temp.UIModelPath = cfg.PetModelID;
                    temp.UIModelScale = cfg.UIModelScale;
                    temp.Quality = (byte)cfg.Petquality;
                    temp.Descrip = cfg.PetInfo;
                    temp.GetDes = cfg.PutoutInfo;
                    temp.Speed = cfg.MountSpeed;
                    temp.Status = TState.Rest;
                    temp.IsLight = false;
                    temp.StrongRate = cfg.strongervalue;
                    temp.Time = 0;
                    temp.IsSpecial = cfg.time > 0;
                    temp.ConvertRate = (float)cfg.PetToMaster;
                   
#region 计算战力
                    // The battle value is computed before level and UpPropsList are reset, so it
                    // reflects the level and upgrade values the node had before the reset.
                    temp.BattleValue = GetCalcPetBattle((ushort)cfg.PetID, (byte)cfg.Petquality, temp.Star, temp.reBorn);
#endregion
                    temp.level = 1;
                    temp.exp = 0;
                    temp.UpPropsList.Clear();

                    if (cfg.stronger != null)
                    {
                        for (int j = 0; j < cfg.stronger.Length; j++)
                        {
                            int index = cfg.stronger[j];

                            Database.Cfgpet_stronger strong = Database.Cfgpet_stronger.Get(index);
                            if (strong != null)
                            {
                                UpPropsNode node = new UpPropsNode();
                                node.Key = (byte)index;
                                node.MaxValue = (float)strong.maxvalue;
                                node.MaxBattleValue = strong.battlepower;
                                temp.UpPropsList.Add(node);
                            }
                        }
                    }

                    Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    return;
                }
            }
        }

        /// <summary>
        /// Renames the first node with the ID and notifies listeners. Unknown IDs are ignored.
        /// </summary>
        void OnNetMessage(Network.Messages.PetReName msg)
        {
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    temp.Name = msg.m_name;
                    Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    
                    return;
                }
            }
        }

        /// <summary>
        /// Stores each node's position in the given list as its Index. For example, GetSortPet's
        /// order gives 0 for the first element.
        /// </summary>
        public void ResetPetIndex(List<MAPNode> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                MAPNode temp = list[i];
                temp.Index = i;
            }
        }

        /// <summary>
        /// Splits the nodes into four groups and returns them in the order A, D, B, C. A holds
        /// unlit pets with enough fragments (needCount &gt; 0). D holds pets with status at or
        /// above BattleOut. B holds other lit pets, and C holds the rest. Every Cfgpet row read
        /// here must have at least two need_fragment values.
        /// </summary>
        public List<MAPNode> GetSortPet()
        {
            List<MAPNode> tempListA = new List<MAPNode>();
            List<MAPNode> tempListB = new List<MAPNode>();
            List<MAPNode> tempListC = new List<MAPNode>();
            List<MAPNode> tempListD = new List<MAPNode>();

            foreach (var item in this.MAPetList)
            {
                Database.Cfgpet cfg = Database.Cfgpet.Get(item.ID);
                int libID = cfg.need_fragment[0];
                int needCount = cfg.need_fragment[1];
                //个人拥有的碎片数目 
                var m_curNumber = (uint)Goods.BackpackInfoManager.GetItemNum(0, libID);
                // The checks are tried in order, so a pet that qualifies for A is placed there
                // whatever its status.
                if (m_curNumber >= needCount && needCount > 0 && !item.IsLight)
                {
                    tempListA.Add(item);
                }
                else if (item.Status >= TState.BattleOut)
                {
                    tempListD.Add(item);
                }
                else if (item.IsLight)
                {
                    tempListB.Add(item);
                }
                else
                {
                    tempListC.Add(item);
                }
            }
            // D is sorted only by status, highest first. A, B and C use SortPet.
            tempListD.Sort((m1, m2) => { return ((int)m2.Status).CompareTo((int)m1.Status); });
            tempListA.Sort(SortPet);
            tempListB.Sort(SortPet);
            tempListC.Sort(SortPet);
            // The other groups are appended onto A, so the list returned is tempListA itself.
            for (int i = 0; i < tempListD.Count; i++)
            {
                tempListA.Add(tempListD[i]);
            }
            for (int i = 0; i < tempListB.Count; i++)
            {
                tempListA.Add(tempListB[i]);
            }
            for (int i = 0; i < tempListC.Count; i++)
            {
                tempListA.Add(tempListC[i]);
            }
            return tempListA;
        }

        /// <summary>
        /// Sorts highest first by status, then by quality, then by ID. For example, two resting
        /// pets of quality 3 with IDs 5 and 9 come out as 9, then 5.
        /// </summary>
        public int SortPet(MAPNode m1, MAPNode m2)
        {
            int result = ((int)m2.Status).CompareTo((int)m1.Status);
            if (result == 0)
            {
                result = m2.Quality.CompareTo(m1.Quality);
                if (result == 0)
                {
                    result = m2.ID.CompareTo(m1.ID);
                }
            }
           
            return result;
        }

        /// <summary>
        /// Updates the status of the first node with this ID, recomputes attributes when the pet
        /// leaves battle, and on battle entry sets the current battle pet and the system pet's HP.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_UpdatePetStatus msg)
        {
			// Fires before the node's Status changes, so listeners that read the status here see
			// the old value.
			if (OnUpdatePetStateBtn!= null)
				OnUpdatePetStateBtn();
				
			for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    // When a pet leaves BattleIn, attributes are recomputed locally because
                    // GS2U_BattlePropList no longer supplies them. A special pet stays lit only
                    // while server time has not passed Time.
                    if (temp.Status == TState.BattleIn && msg.m_status != (byte)TState.BattleIn)
                    {
                        temp.AttributeList.Clear();
                        CalcBaseProps(temp.AttributeList, temp.ID, temp.Quality, temp.Star, temp.reBorn);
                        if (temp.IsSpecial)
                        {
                            temp.IsLight = GameTime.GetCurServeTime <= temp.Time ? true : false;
                        }
                    }
                    temp.Status = (TState)msg.m_status;
                    
                    // Entering any status at or above BattleIn re-marks the current pet,
                    // re-indexes the sorted list, and pushes HP into the system pet's properties.
                    if (msg.m_status >= (byte)TState.BattleIn)
                    {
                        m_curBattleInfo = temp;
                        Game.Sig.MountAndPet.emit_ChangePet.Invoke(temp);
                        ResetPetIndex(GetSortPet());
                        PelnoTra.Pet mount = GameUtil.GetLocalPlayer().FindSystemPet();
                        if (mount != null && mount.props != null)
                        {
                            int hpBattleValue = 0;
                            for (int j = 0; j < temp.AttributeList.Count; ++j)
                            {
                                if (temp.AttributeList[j].key == ((int)AllBattleProp.PriProp_HP))
                                {
                                    hpBattleValue = (int)temp.AttributeList[j].value;
                                    break;
                                }
                            }
                            // If the attribute list has no HP entry, or HP is 0, the pet's HP is
                            // set to 100. The HP percent is then forced to 100.
                            mount.props.SetBaseProp(RolebaseAttribute.Hp, hpBattleValue == 0 ? 100 : hpBattleValue);
                            mount.props.EmitHpMesg(int.MaxValue);
                            mount.props.SetBaseProp(RolebaseAttribute.HpPerecnt, 100);
                            mount.props.EmitHpPerMesg(200);
                        }
                    }

                    Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    // 刷新界面显示的宝宝
                    UpdateOtherHeadPanel(temp.ID);
                    
                    return;
                }
            }
        }

        /// <summary>
        /// The server's battle properties replace the pet's attribute list completely. Unknown pets
        /// and null property lists are ignored.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_BattlePropList msg)
        {
            if (msg == null || msg.m_battleProp == null)
            {
                return;
            }
            MAPNode info = null;

            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_id)
                {
                    info = temp;
                    break;
                }
            }

            if (info == null)
            {
                return;
            }

            // Cleared before refilling, so attributes from the local calculation do not survive
            // next to the server values.
            info.AttributeList.Clear();

            for (int i = 0; i < msg.m_battleProp.Count; i++)
            {
                Network.Messages.BattleProp start = msg.m_battleProp[i];
                PropsDefine node = new PropsDefine();
                node.key = start.m_index;
                node.value = start.m_value;
                node.calcType = false;
                info.AttributeList.Add(node);
            }
            Database.Cfgpet cfg = Database.Cfgpet.Get(info.ID);
            if (cfg == null)
                return;
            // The run speed is set from config MountSpeed, replacing any run speed the server
            // sent. If the Cfgpet row is missing, the method returns before sorting and before the
            // signal.
            AddPros(info.AttributeList, (int)AllBattleProp.PriProp_RunSpeed, cfg.MountSpeed);

            info.AttributeList.Sort(delegate(PropsDefine x, PropsDefine y) { return x.key - y.key; });
            Game.Sig.MountAndPet.emit_UpdateBattlePetProp.Invoke(info);
        }

        /// <summary>
        /// Applies a star-up result to every node with the ID. The loop has no break.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_UpStartPetResult msg)
        {
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    // Star is the server's value plus one. For example, m_curStar 2 becomes Star
                    // 3, and the message field is overwritten with 3 too.
                    temp.Star = msg.m_curStar = (byte)(msg.m_curStar + 1);
                    if (msg.m_petSkillID != 0)
                    {
                        if (temp.SkillList != null)
                        {
                            for (int j = 0; j < temp.SkillList.Count; j++)
                            {
                                if (msg.m_petSkillID == temp.SkillList[j].m_petSkillId)
                                {
                                    temp.SkillList[j].m_petSkillIsUnlock = 1;
                                    Game.Sig.MountAndPet.emit_OnUpdateSkill.Invoke(msg.m_petID, msg.m_petSkillID, true);
                                    break;
                                }
                            }
                        }
                        temp.LockPetSkill.Remove(msg.m_petSkillID);
                    }
                    // Same in-battle exclusion as in the GS2U_PetBaseInfo handler.
                    if (CurBattleInfo == null || CurBattleInfo.ID != temp.ID || CurBattleInfo.Status != TState.BattleIn)
                    {
                        temp.AttributeList.Clear();
                        CalcBaseProps(temp.AttributeList, temp.ID, temp.Quality, temp.Star, temp.reBorn);
                    }
                    RidePetInfoPanel infoPanel = Common.UIManager.Instance.FindUISceneByType<RidePetInfoPanel>();
                    if (infoPanel != null && infoPanel.M_InfoPanel!=null)
                    {
                        infoPanel.M_InfoPanel.IsShowStarAnima = true;
                    }
                    Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    Database.Cfgpet cfg = Database.Cfgpet.Get(msg.m_petID);
                    // Because the message field now holds the incremented star, subtracting 1
                    // looks up the reborn row at the server's original value. For example, server
                    // 2 looks up lv 2. The star-up panel opens only when that row's star_up is 1.
                    Database.Cfgpetreborn rebornCfg = Singleton<MAndPManager>.Instance.GetCfgPetReborn(cfg.EnhCost, msg.m_curStar - 1);
                    if (rebornCfg != null && rebornCfg.star_up == 1)
                    {
                        MAndPUpStarPanel.Open(temp, msg.m_petSkillID);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a rebirth result to every node with the ID. It recomputes attributes outside
        /// battle and raises both the update and the rebirth signals.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_RawPetResult msg)
        {
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    temp.reBorn = msg.m_curRaw;
                    if (CurBattleInfo == null || CurBattleInfo.ID != temp.ID || CurBattleInfo.Status != TState.BattleIn)
                    {
                        temp.AttributeList.Clear();
                        CalcBaseProps(temp.AttributeList, temp.ID, temp.Quality, temp.Star, temp.reBorn);
                    }
                    Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    Game.Sig.MountAndPet.emit_PetReborn.Invoke(temp);
                    // Reuses an open rebirth panel through ContinuReborn, or opens a new one. The
                    // effect plays in both cases.
                    MAndPRebornPanel panel = Common.UIManager.Instance.FindUISceneByType<MAndPRebornPanel>();
                    if (panel == null)
                    {
                        panel = MAndPRebornPanel.Open(temp);
                    }
                    else
                    {
                        panel.ContinuReborn(temp);
                    }
                    panel.PlayRawPetVfx();
                }
            }
        }

        /// <summary>
        /// Kept so that a later PetSkillReplace for the same pet can use the cast entries.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetSkillCastResult msg)
        {
            m_castResult = msg;
            Game.Sig.MountAndPet.emit_RecvPetSkillCast.Invoke(m_castResult);
        }

        /// <summary>
        /// Applies the stored cast result. Each cast entry rewrites the ID and level of the skill
        /// that had the old ID. Nothing happens unless the stored result exists, has entries and is
        /// for this pet.
        /// </summary>
        void OnNetMessage(Network.Messages.PetSkillReplace msg)
        {
            if(m_castResult == null || m_castResult.m_skillList == null || m_castResult.m_petID != msg.m_petID )
            {
                return;
            }
            MAPNode info = null;

            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    info = temp;
                    break;
                }
            }

            if (info == null)
            {
                return;
            }
			// added collects new IDs that were not in the skill list before the replacement.
			// removed collects old IDs that do not reappear as any new ID in the cast list. For
			// example, with skills {10, 11} and casts 10→20 and 11→10, added is {20} and removed
			// is {11}.
			List<ushort> added = new List<ushort>();
			List<ushort> removed = new List<ushort>();
			List<ushort> exsited = new List<ushort>();

			for (int i = 0; i < info.SkillList.Count; i++)
			{
				exsited.Add(info.SkillList[i].m_petSkillId);
			}

            foreach (Network.Messages.PetSkillCastResult cast in m_castResult.m_skillList)
            {
                Network.Messages.PetSkillBaseInfo castSkill = info.SkillList.Find((o) => { return o.m_petSkillId == cast.m_oldSkillID; });
                if (castSkill != null)
                {
                    if (!exsited.Exists((a) => {return a == cast.m_newSkillID; }))
					{
						added.Add(cast.m_newSkillID);
					}

					// An old ID that another cast entry brings back counts as kept, not removed.
					if (!m_castResult.m_skillList.Exists(a => a.m_newSkillID == castSkill.m_petSkillId))
                    {
                        removed.Add(castSkill.m_petSkillId);
                    }

                    castSkill.m_petSkillId = cast.m_newSkillID;
                    castSkill.m_petSkillLv = (byte)cast.m_newSkillLevel;
                }
            }
            // The cast list is emptied after use, so the RecvPetSkillCast signal at the end
            // carries a result with no entries.
            m_castResult.m_skillList.Clear();

			for (int i = 0; i < removed.Count; i++)
			{
				Game.Sig.MountAndPet.emit_OnUpdateSkill.Invoke(msg.m_petID, removed[i], false);
			}
			for (int i = 0; i < added.Count; i++)
			{
				Game.Sig.MountAndPet.emit_OnUpdateSkill.Invoke(msg.m_petID,added[i], true);
			}
			Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(info);
			Game.Sig.MountAndPet.emit_RecvPetSkillReplace.Invoke(msg);
            Game.Sig.MountAndPet.emit_RecvPetSkillCast.Invoke(m_castResult);
        }

		/// <summary>
		/// Replaces the local default list that EquipList may have built.
		/// </summary>
		void OnNetMessage(Network.Messages.GS2U_PetEquipInfoList msg)
		{
			m_equipList = msg.m_petEquipInfoList;
		}

		/// <summary>
		/// Writes an upgrade into the first equipment entry whose config Parts equals the upgraded
		/// item's Parts, then drives one-key upgrading.
		/// </summary>
		void OnNetMessage(Network.Messages.GS2U_PetStrAck msg)
		{			
			if (m_equipList == null || msg.m_petEquipInfo == null)
				return;

			Database.CfgpetEquipment cfg = Database.CfgpetEquipment.Get(msg.m_petEquipInfo.m_equipID);
			if (cfg == null)
				return;
			for (int i = 0; i < m_equipList.Count; i++)
			{
				Network.Messages.PetEquipInfo temp = m_equipList[i];

				Database.CfgpetEquipment equip = Database.CfgpetEquipment.Get(temp.m_equipID);
				// Entries whose equipment has no config row are skipped. The signal carries the
				// list index of the entry that changed.
				if (equip!=null && equip.Parts == cfg.Parts)
				{
					temp.m_equipID = msg.m_petEquipInfo.m_equipID;
					temp.m_equipLv = msg.m_petEquipInfo.m_equipLv;
					Game.Sig.MountAndPet.emit_PetStrAck.Invoke(i);
					break;
				}

			}
			// 如果处于一键升级状态.则继续升级
			RidePetPanel ridePetPanel = Common.UIManager.Instance.FindUISceneByType<RidePetPanel>();
			// During one-key upgrading, it passes true once the panel's GetIndex has reached the
			// last list index, and false while slots remain. For example, with 4 slots, index 3
			// passes true.
			if (ridePetPanel != null && ridePetPanel.m_RidePetEquipPanel != null && ridePetPanel.m_RidePetEquipPanel.IsOnekeyUpdate)
			{
				if (ridePetPanel.m_RidePetEquipPanel.GetIndex < m_equipList.Count -1)
				{
					ridePetPanel.m_RidePetEquipPanel.ContinuOnekeyUpdate(false);
				}
				else
				{
					ridePetPanel.m_RidePetEquipPanel.ContinuOnekeyUpdate(true);
				}
				
			}
		}

        /// <summary>
        /// Stores the rolled upgrade values as pending in UpTempList. UpPropsList is not changed
        /// until a save result arrives.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetAddAttaRes msg)
        {
            MAPNode info = GetInfoByID(msg.m_petID);
            if (info != null)
            {
                info.UpTempList = msg.m_propList;
                Game.Sig.MountAndPet.emit_NoticeUpProps.Invoke(info);
            }
        }

        /// <summary>
        /// Copies each saved value into the upgrade node with the same key. Keys with no node are
        /// ignored. The pending list is then dropped and attributes are recomputed outside battle.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetAttaSaveRes msg)
        {
            MAPNode info = GetInfoByID(msg.m_petID);
            if (info != null && msg.m_propList != null)
            {
                for (int i = 0; i < msg.m_propList.Count; i++)
                {
                    Network.Messages.AddProp prop = msg.m_propList[i];
                    for (int j = 0; j < info.UpPropsList.Count; j++)
                    {
                        UpPropsNode node = info.UpPropsList[j];
                        if (node.Key == prop.m_prop)
                        {
                            node.Value = prop.m_value;
                            break;
                        }
                    }
                }
                info.UpTempList = null;
                if (CurBattleInfo == null || CurBattleInfo.ID != info.ID || CurBattleInfo.Status != TState.BattleIn)
                {
                    info.AttributeList.Clear();
                    CalcBaseProps(info.AttributeList, info.ID, info.Quality, info.Star, info.reBorn);
                }
                Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(info);
            }
        }

        /// <summary>
        /// A Level change on the local player recomputes every lit pet outside battle and notifies
        /// listeners.
        /// </summary>
        void OnLevelChange(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
        {
            if (character.code == LPersistentData.playerCode && type == RolebaseAttribute.Level)
            {
                for (int i = 0; i < m_mapetList.Count; i++)
                {
                    MAPNode temp = m_mapetList[i];
                    if (temp.IsLight)
                    {
                        if (CurBattleInfo == null || CurBattleInfo.ID != temp.ID || CurBattleInfo.Status != TState.BattleIn)
                        {
                            temp.AttributeList.Clear();
                            CalcBaseProps(temp.AttributeList, temp.ID, temp.Quality, temp.Star, temp.reBorn);
                        }
                        Game.Sig.MountAndPet.emit_OnUpdateOne.Invoke(temp);
                    }
                }
            }
            // Separately, a PetReborn attribute change on any pet entity shows its rebirth ring.
            PelnoTra.Pet pet = character as PelnoTra.Pet;
            if (pet != null && type == RolebaseAttribute.PetReborn)
            {
                pet.DisplayRebornRing();
            }
        }

        /// <summary>
        /// Stores the latest message and signals listeners, which read it from PetSpiriteInfo.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_PetFairyInfo msg)
        {
            PetSpiriteInfo = msg;
            Game.Sig.MountAndPet.emit_PetSpirite.Invoke();
        }

#region 发送消息请求计算角色的附加属性

        /// <summary>
        /// Returns the player's PriProp_PetForce attribute only while a current battle pet is
        /// recorded, and 0 otherwise.
        /// </summary>
        public long GetCurBattleValue()
        {
            RolePropertyComponent m_mainPlayerProps = PelnoTra.LPersistentData.props;
            if (m_curBattleInfo != null && m_mainPlayerProps != null)
            {
                return (long)m_mainPlayerProps.GetBaseProp<UInt64>(RolebaseAttribute.PriProp_PetForce);
            }
            return 0;
        }
        /// <summary>
        /// Overwrites every node's BattleValue with the PVE formula. Unlit nodes get 0.
        /// </summary>
        public void FlushAllPVEPetBattle()
        {
            for (int i = 0; i < m_mapetList.Count; ++i)
            {
                MAPNode info = m_mapetList[i];
                info.BattleValue = CalcPVEPetBattle(info);
            }
        }
        /// <summary>
        /// Computes a PVE battle value. It takes the Cfgbattlepower row for the player's level,
        /// scales it by the star and rebirth factors of the pet's reborn group, and adds each
        /// upgrade's share of its maximum battle value.
        /// </summary>
        public int CalcPVEPetBattle(MAPNode info)
        {
            int BattleValue = 0;
            if (info == null || !info.IsLight)
                return BattleValue;

            RolePropertyComponent m_mainPlayerProps = PelnoTra.LPersistentData.props;
            if (m_mainPlayerProps == null)
            {
                return BattleValue;
            }

            // The level used here is the player's level, not the node's level.
            int petLevel = m_mainPlayerProps.GetBaseProp<int>(RolebaseAttribute.Level);
            Database.Cfgbattlepower cfgPet = Database.Cfgbattlepower.Get(petLevel);
            if (cfgPet == null)
                return BattleValue;

            float enhArg = 1;
            float starArg = 1;
            float rebornArg = 1;
            Database.Cfgpetreborn pr = Database.Cfgpetreborn.Get((int)info.Quality);
            Database.Cfgpet cfgPetType = Database.Cfgpet.Get((int)info.ID);
            pr = Singleton<MountAndPet.MAndPManager>.Instance.GetCfgPetReborn(cfgPetType.EnhCost, info.Star);
            if (pr != null)
                starArg = pr.star;
            pr = Singleton<MountAndPet.MAndPManager>.Instance.GetCfgPetReborn(cfgPetType.EnhCost, info.reBorn);
            if (pr != null)
                rebornArg = pr.reborn;
            // Factors stay 1 when no reborn row is found. For example, petlvpower 1000 × star 1.2
            // × rebirth 1.5 gives 1800.
            BattleValue = (int)(cfgPet.petlvpower * enhArg * starArg * rebornArg);

            for (int i = 0; i < info.UpPropsList.Count; ++i)
            {
                UpPropsNode up = info.UpPropsList[i];

                if (up.MaxValue > 0)
                {
                    // For example, Value 50 of MaxValue 100 with MaxBattleValue 200 adds 100,
                    // giving 1900 in the example above. Each term is truncated to int separately,
                    // and slots with MaxValue 0 add nothing.
                    BattleValue += (int)(up.Value / (float)up.MaxValue * (float)up.MaxBattleValue);
                }
            }

            return BattleValue;
        }
        /// <summary>
        /// Battle value is the weighted sum of five core attributes plus the fightForce of every
        /// unlocked skill's level row. The attributes are recomputed into the node's own list using
        /// the node's stored star and rebirth.
        /// </summary>
        public int GetCalcPetBattle(ushort petID, byte quality, byte star, byte reborn)
        {
            RolePropertyComponent m_mainPlayerProps = PelnoTra.LPersistentData.props;
            if (m_mainPlayerProps == null)
            {
                return 0;
            }
            int petLevel = m_mainPlayerProps.GetBaseProp<int>(RolebaseAttribute.Level);
            Database.Cfgpet cfgPet = Database.Cfgpet.Get(petID);
            if (cfgPet == null)
                return 0;
            Database.CfgpetfightForce cfgforece = Database.CfgpetfightForce.Get(cfgPet.prosType);
            float allhp = 0;
            
            // Works on the stored node, not on the passed quality, star and reborn. CalcBaseProps
            // replaces matching keys in AttributeList, so repeated calls do not duplicate entries.
            MAPNode info = GetInfoByID(petID);
            CalcBaseProps(info.AttributeList, info.ID, info.Quality, info.Star, info.reBorn);
            for (int i = 0; i < info.AttributeList.Count; ++i)
            {
                PropsDefine prop = info.AttributeList[i];
                if (prop.key == ((int)AllBattleProp.PriProp_HP) || prop.key == ((int)AllBattleProp.PriProp_PhysicalAttack) 
                    || prop.key == ((int)AllBattleProp.PriProp_PhysicalDefence) || prop.key == ((int)AllBattleProp.PriProp_MagicAttack)
                    || prop.key == ((int)AllBattleProp.PriProp_MagicDefence))
                {
                    Database.CfgbattlePropInfo showInfo = Database.CfgbattlePropInfo.Get(prop.key);
                    if (showInfo != null)
                    {
                        float curValue = prop.value + Rune.RuneManager.Instance.GetPetRuneAtt(info.ID, prop.key);
                        // Each value includes the rune bonus and is passed through UIData's
                        // display string and parsed back. The sum therefore uses the formatted
                        // value, not the raw float.
                        curValue = float.Parse(UIData.GetAttributrInfo(showInfo.display,curValue, false));
                        switch(prop.key)
                        {
                            case ((int)AllBattleProp.PriProp_HP):
                            allhp += curValue*cfgforece.hp;
                                break;
                            case ((int)AllBattleProp.PriProp_PhysicalAttack):
                            allhp += curValue*cfgforece.prop_physicaldamage;
                                break;
                            case ((int)AllBattleProp.PriProp_PhysicalDefence):
                            allhp += curValue*cfgforece.prop_physicaldefence;
                                break;
                            case ((int)AllBattleProp.PriProp_MagicAttack):
                             allhp += curValue*cfgforece.prop_MagicAttack;
                                break;
                            case ((int)AllBattleProp.PriProp_MagicDefence):
                            allhp += curValue*cfgforece.prop_MagicDefence;
                                break;
                        }
                    }
                }
            }
            // 查表进行计算
            int SkillNum = 0;
            // For example, HP 1000 × weight 0.1 = 100, plus an unlocked skill with fightForce 50,
            // gives 150. Locked skills add nothing.
            Database.Cfgpet_skills_upgrading cfg_skill = null;
            if (info.SkillList != null)
            {
                for (int i = 0; i < info.SkillList.Count; i++)
                {
                    if (info.SkillList[i].m_petSkillIsUnlock != 0)
                    {
                        cfg_skill = Database.Cfgpet_skills_upgrading.GetPetSkillGradeByIDAndLv(info.SkillList[i].m_petSkillId, info.SkillList[i].m_petSkillLv);
                        if (cfg_skill != null)
                        {
                            SkillNum += cfg_skill.fightForce;
                        }
                    }
                }
            }
            // The weighted float sum is truncated before the skill total is added.
            return (int)allhp + SkillNum;
        }
        /// <summary>
        /// Writes speed and the six core attributes into ary and then sorts it by key. It returns
        /// without writing anything when player props, the Cfgpet row or the node is missing. Other
        /// keys already in ary are kept, so callers clear the list first when they want a fresh
        /// set.
        /// </summary>
        public void CalcBaseProps(List<PropsDefine> ary, ushort petID, byte quality, byte star, byte reborn)
        {
            RolePropertyComponent m_mainPlayerProps = PelnoTra.LPersistentData.props;
            if (m_mainPlayerProps == null)
            {
                return;
            }

            Database.Cfgpet cfgPet = Database.Cfgpet.Get(petID);
            if (cfgPet == null)
            {
                return;
            }
            MAPNode info = GetInfoByID(petID);
            int petLevel = info != null ? info.level : 0;
            //宝宝不管是战斗 还是休息 还是助战 属性保持一致
            if (info == null || info.UpPropsList == null)
            {
                return ;
            }

            // calcPetBaseProp fills this dictionary with raw values. The level used is the node's
            // own level.
            Dictionary<int, float> tempList = new Dictionary<int, float>();
            calcPetBaseProp(info, petID, petLevel, star, reborn, tempList);
            if (tempList.Count > 0)
            {
                // Run speed is config MountSpeed plus the upgrade speed, not the RunSpeed entry
                // stored in the dictionary.
                float addSpeed = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_RunSpeed);
                if (cfgPet != null)
                {
                    AddPros(ary, (int)AllBattleProp.PriProp_RunSpeed, cfgPet.MountSpeed + addSpeed);
                }

                float addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_HP);
                AddPros(ary, (int)AllBattleProp.PriProp_HP, tempList[(int)AllBattleProp.PriProp_HP] + addValue);

                addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_PhysicalAttack);
                AddPros(ary, (int)AllBattleProp.PriProp_PhysicalAttack,
                    tempList[(int)AllBattleProp.PriProp_PhysicalAttack] + addValue);

                addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_MagicAttack);
                AddPros(ary, (int)AllBattleProp.PriProp_MagicAttack,
                    tempList[(int)AllBattleProp.PriProp_MagicAttack] + addValue);

                addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_PhysicalDefence);
                AddPros(ary, (int)AllBattleProp.PriProp_PhysicalDefence,
                    tempList[(int)AllBattleProp.PriProp_PhysicalDefence] + addValue);

                addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_MagicDefence);
                AddPros(ary, (int)AllBattleProp.PriProp_MagicDefence,
                    tempList[(int)AllBattleProp.PriProp_MagicDefence] + addValue);

                addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_CriticalLevel);
                AddPros(ary, (int)AllBattleProp.PriProp_CriticalLevel,
                    tempList[(int)AllBattleProp.PriProp_CriticalLevel] + addValue);

                addValue = GetAddProps(info.UpPropsList, (byte)AllBattleProp.PriProp_HitLevel);
                AddPros(ary, (int)AllBattleProp.PriProp_HitLevel,
                    tempList[(int)AllBattleProp.PriProp_HitLevel] + addValue);
            }

            // Sorting by key runs even when nothing was added.
            ary.Sort(delegate(PropsDefine x, PropsDefine y) { return x.key - y.key; });
        }

        /// <summary>
        /// Returns the Value of the first upgrade node with this key, or 0 when there is none or
        /// the list is null.
        /// </summary>
        private float GetAddProps(List<UpPropsNode> ups, byte type)
        {
            float result = 0;
            if (ups != null)
            {
                for (int i = 0; i < ups.Count; i++)
                {
                    if (ups[i].Key == type)
                    {
                        result = ups[i].Value;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Star factor from the reborn row of this group at this star. It is 1 when no row exists,
        /// which leaves values unscaled.
        /// </summary>
        public float getPetStarArg(int groupID, int Star)
        {
            Cfgpetreborn cfgPetReborn = Singleton<MAndPManager>.Instance.GetCfgPetReborn(groupID, Star);
            if( cfgPetReborn != null )
                return cfgPetReborn.star;
            return 1f;
        }
        /// <summary>
        /// Reads a global float whose key is "petQuality" followed by the number. For example,
        /// quality 3 reads "petQuality3".
        /// </summary>
        public float getPetQualityArg(int Quality)
        {
            return Database.Cfgglobalsetup.GetFloat("petQuality" + Quality);
        }
        /// <summary>
        /// Rebirth factor from the same reborn table, looked up by rebirth level. It is 1 when no
        /// row exists.
        /// </summary>
        public float getPetTrunRaw(int groupID, int Raw)
        {
            Cfgpetreborn cfgPetReborn = Singleton<MAndPManager>.Instance.GetCfgPetReborn(groupID, Raw);
            if( cfgPetReborn != null )
                return cfgPetReborn.reborn;
            return 1f;
        }
        /// <summary>
        /// For physical defence, magic defence, physical attack, magic attack and HP, each value is
        /// (base × base_Multi + change × quality_Multi × (1 + rebirth multiply) × (level - 1)) ×
        /// the stat's multiplier, plus the flat rebirth and star values and equipment.
        /// </summary>
        public void calcPetBaseProp(MAPNode m, int petID, int level, int star, int raw, Dictionary<int, float> BattleProp)
        {
            Database.Cfgpet cfgPet = Database.Cfgpet.Get(petID);
            float starArg = getPetStarArg(cfgPet.EnhCost, star);
            float trunRaw = getPetTrunRaw(cfgPet.EnhCost, raw);

            // 基础属性
            Database.CfgpetLevelProperty basePrp = Database.CfgpetLevelProperty.Get(1);
            // Row 1 of CfgpetLevelProperty feeds the level-independent term, and row 2 feeds the
            // term multiplied by (level - 1). A level-1 pet therefore gets only the row 1 values.
            Database.CfgpetLevelProperty changePrp = Database.CfgpetLevelProperty.Get(2);
            float quaArg = getPetQualityArg(cfgPet.Petquality);

            // The rebirth and star rows are looked up by value and pet quality. A missing row
            // contributes 0 to both its multiply and flat terms.
            Database.Cfgpet_rebirth prrb = Database.Cfgpet_rebirth.GetRebirthByRebirthAndQuality(raw, cfgPet.Petquality);
            Database.Cfgpet_star prsb = Database.Cfgpet_star.GetStarByStarAndQuality(star, cfgPet.Petquality);

            //装备生效
            List<PropsDefine> tempList = new List<PropsDefine>();
            Dictionary<int, float> eqList = new Dictionary<int, float>();
            // Equipment counts only while the pet's status is BattleIn or BattleOut. Values from
            // all slots are summed per key.
            if (m.Status == TState.BattleIn || m.Status == TState.BattleOut)
            {
                for (int i = 0; i < EquipList.Count; i++)
                {
                    tempList.Clear();
                    CalcEquipPros(tempList, EquipList[i].m_equipID, EquipList[i].m_equipLv);
                    for (int j = 0; j < tempList.Count; j++)
                    {
                        if (eqList.ContainsKey(tempList[j].key))
                        {
                            eqList[tempList[j].key] += tempList[j].value;
                        }
                        else
                        {
                            eqList.Add(tempList[j].key, tempList[j].value);
                        }
                    }
                }
            }

            //计算物防
            float eqValue = (eqList!=null && eqList.Count != 0 && eqList.ContainsKey((int)AllBattleProp.PriProp_PhysicalDefence)) ? eqList[(int)AllBattleProp.PriProp_PhysicalDefence] : 0;
            // For example, with base 100, base_Multi 1.5, change 10, quality_Multi 2, rebirth
            // multiply 0.1, level 5, stat multiplier 1, flats 20 + 30 and no equipment: 150 +
            // 10×2×1.1×4 = 238, and 238 + 50 = 288.
            float value_0 = ((basePrp.PhysicalDefence) * cfgPet.base_Multi +
                            changePrp.PhysicalDefence * cfgPet.quality_Multi * (1 + (prrb != null ? prrb.PhysicalDefenceMultiply : 0)) * (level - 1)) * cfgPet.PhysicalDefence_Multi +
                            (prrb != null ? prrb.PhysicalDefence : 0) + (prsb != null ? prsb.PhysicalDefence : 0) + eqValue;
            setBaseBattleProp((int)AllBattleProp.PriProp_PhysicalDefence, value_0, BattleProp);
            
            //计算法防
            eqValue = (eqList!=null && eqList.Count != 0 && eqList.ContainsKey((int)AllBattleProp.PriProp_MagicDefence)) ? eqList[(int)AllBattleProp.PriProp_MagicDefence] : 0;
            value_0 =
                (basePrp.MagicDefence * cfgPet.base_Multi +
                  changePrp.MagicDefence * cfgPet.quality_Multi *
                  (1 + (prrb != null ? prrb.MagicDefenceMultiply : 0)) * (level - 1)) * cfgPet.MagicDefence_Multi +
                (prrb != null ? prrb.MagicDefence : 0) + (prsb != null ? prsb.MagicDefence : 0) + eqValue;
            setBaseBattleProp((int)AllBattleProp.PriProp_MagicDefence, value_0, BattleProp);
          
            //计算物攻
            eqValue = (eqList != null && eqList.Count != 0 && eqList.ContainsKey((int)AllBattleProp.PriProp_PhysicalAttack)) ? eqList[(int)AllBattleProp.PriProp_PhysicalAttack] : 0;
            value_0 =
                (basePrp.PhysicalAttack * cfgPet.base_Multi +
                  changePrp.PhysicalAttack * cfgPet.quality_Multi *
                  (1 + (prrb != null ? prrb.PhysicalAttackMultiply : 0)) * (level - 1)) * cfgPet.PhysicalAttack_Multi +
                (prrb != null ? prrb.PhysicalAttack : 0) + (prsb != null ? prsb.PhysicalAttack : 0) + eqValue;
            setBaseBattleProp((int)AllBattleProp.PriProp_PhysicalAttack, value_0, BattleProp);

            //计算法攻
            eqValue = (eqList != null && eqList.Count != 0 && eqList.ContainsKey((int)AllBattleProp.PriProp_MagicAttack)) ? eqList[(int)AllBattleProp.PriProp_MagicAttack] : 0; 
            value_0 =
                (basePrp.MagicAttack * cfgPet.base_Multi +
                  changePrp.MagicAttack * cfgPet.quality_Multi *
                  (1 + (prrb != null ? prrb.MagicAttackMultiply : 0)) * (level - 1)) * cfgPet.MagicAttack_Multi +
                (prrb != null ? prrb.MagicAttack : 0) + (prsb != null ? prsb.MagicAttack : 0) + eqValue;
            setBaseBattleProp((int)AllBattleProp.PriProp_MagicAttack, value_0, BattleProp);

            //计算HP
            eqValue = (eqList != null && eqList.Count != 0 && eqList.ContainsKey((int)AllBattleProp.PriProp_HP)) ? eqList[(int)AllBattleProp.PriProp_HP] : 0; 
            value_0 =
                (basePrp.MaxHP2 * cfgPet.base_Multi +
                  changePrp.MaxHP2 * cfgPet.quality_Multi *
                  (1 + (prrb != null ? prrb.MaxHP2Multiply : 0)) * (level - 1)) * cfgPet.MaxHP_Multi +
                (prrb != null ? prrb.MaxHP2 : 0) + (prsb != null ? prsb.MaxHP2 : 0) + eqValue;
            setBaseBattleProp((int)AllBattleProp.PriProp_HP, value_0, BattleProp);

            //移动速度
            setBaseBattleProp((int)AllBattleProp.PriProp_RunSpeed, cfgPet.RunSpeed, BattleProp);

            //暴击
            value_0 = (basePrp.CriticalLevel * cfgPet.base_Multi + changePrp.CriticalLevel * cfgPet.quality_Multi * (1 + 0) * (level - 1)) * cfgPet.CriticalLevel_Multi;
            // Critical and hit levels have no rebirth, star or equipment terms. The (1 + 0) factor
            // only keeps the same shape as the formulas above.
            setBaseBattleProp((int)AllBattleProp.PriProp_CriticalLevel, value_0, BattleProp);

            //命中
            value_0 = (basePrp.HitLevel * cfgPet.base_Multi + changePrp.HitLevel * cfgPet.quality_Multi * (1 + 0) * (level - 1)) * cfgPet.HitLevel_Multi;
            setBaseBattleProp((int)AllBattleProp.PriProp_HitLevel, value_0, BattleProp);
        }

#endregion

        /// <summary>
        /// The indexer assignment inserts or overwrites the entry, so repeated calls for one key
        /// keep the last value.
        /// </summary>
        public void setBaseBattleProp(int Index, float Value, Dictionary<int, float> BattleProp)
        {
            BattleProp[Index] = Value;

            if (!BattleProp.TryGetValue(Index, out Value))
            {
                BattleProp.Add(Index, Value);
            }

        }

        /// <summary>
        /// Upsert by key. An existing entry gets the new value and keeps its calcType. A new entry
        /// is appended with calcType false. For example, adding key 5 with 10 to [key 5: 3] gives
        /// [key 5: 10].
        /// </summary>
        static void AddPros(List<PropsDefine> ary, int key, float value)
        {
            int i = 0;
            for (; i < ary.Count; i++)
            {
                PropsDefine prop = ary[i];
                if (prop.key == key)
                {
                    prop.value = value;
                    break;
                }
            }
            if (i >= ary.Count)
            {
                PropsDefine addpros = new PropsDefine();
                addpros.key = key;
                addpros.value = value;
                addpros.calcType = false;
                ary.Add(addpros);
            }
        }

        /// <summary>
        /// Scratch rates that CalcEquipPros overwrites for each property. Between calls they hold
        /// the rates of the last property processed.
        /// </summary>
        float m_equipProsRateA = 1;
        float m_equipProsRateB = 1;
        /// <summary>
        /// Each BaseProperty triple [key, rateA, rateB] is looked up in the level row's
        /// PropertyIndex triples [key, value, flag]. The result value × rateA + level × rateB is
        /// added to ary. Triples whose length is not 3 are skipped.
        /// </summary>
        public void CalcEquipPros( List<PropsDefine> ary , int id , int level )
        {
            Database.CfgpetEquipment cfgPetEquipment = Database.CfgpetEquipment.Get(id);
            if (cfgPetEquipment == null || cfgPetEquipment.BaseProperty == null)
                return;
            for (int i = 0; i < cfgPetEquipment.BaseProperty.Length; ++i)
            {
                float[] prosData = cfgPetEquipment.BaseProperty[i];
                if (prosData != null && prosData.Length == 3)
                {
					// The rates are read before the level lookup. If the level row has no entry
					// for the key, value stays 0 and only level × rateB is added.
					m_equipProsRateA = prosData[1];
					m_equipProsRateB = prosData[2];
					bool calcType = false;
                    int key = (int)prosData[0];
                    float value = 0;
                    Database.CfgpetEquipmentLevel cfgLevel = Database.CfgpetEquipmentLevel.Get(level);
                    if (cfgLevel != null && cfgLevel.PropertyIndex != null)
                    {
                        for (int j = 0; j < cfgLevel.PropertyIndex.Length; ++j)
                        {
                            int[] tmpArry = cfgLevel.PropertyIndex[j];
                            if (tmpArry != null && tmpArry.Length == 3 && tmpArry[0] == key)
                            {
                                calcType = (tmpArry[2] == 0) ? false : true;
                                value = tmpArry[1];
                                break;
                            }
                        }
                    }
                    // For example, triple [3, 2, 5] at level 4, with level entry [3, 10, 0], gives
                    // 10×2 + 4×5 = 40.
                    value = value * m_equipProsRateA + level * m_equipProsRateB;
                    int t = 0;
                    for (; t < ary.Count; ++t)
                    {
                        PropsDefine addpros = ary[t];
                        if(addpros != null && addpros.key == key)
                        {
                            addpros.value += value;
                            break;
                        }
                    }

                    // A new key is appended with the flag from the level entry. An existing key
                    // only has its value increased, and its calcType is left as it was.
                    if (t >= ary.Count)
                    {
                        PropsDefine addpros = new PropsDefine();
                        addpros.key = key;
                        addpros.value = value;
                        addpros.calcType = calcType;
                        ary.Add(addpros);
                    }
                }
            }
        }

		/// <summary>
		/// Computes the pet's full attributes, keeps the holy, shadow and element damage, HP and
		/// physical attack entries, scales them by the "petAssist" goods value (default 1), and
		/// adds them into outArry by key. Because it accumulates, GetAllAssistPros can sum several
		/// pets into one dictionary.
		/// </summary>
		public void GetAssistPros(int id, Dictionary<int, PropsDefine> outArry)
		{
			if (outArry == null)
			{
                outArry = new Dictionary<int, PropsDefine>();
			}

			MAPNode info = GetInfoByID((ushort)id);
			if (info != null)
			{
				List<PropsDefine> tempArry = new List<PropsDefine>();				
                CalcBaseProps(tempArry, info.ID, info.Quality, info.Star, info.reBorn);

				// For example, HP 1000 at rate 0.2 adds 200 to the HP entry.
				float rate = Goods.GoodsValue.GetFloat ("petAssist", 1);
				for (int i = 0; i < tempArry.Count; i++)
				{
					PropsDefine pd = tempArry[i];
                    switch ((AllBattleProp)pd.key)                    
					{
                        case AllBattleProp.Holydamage: 
                        case AllBattleProp.Shadowdamage: 
                        case AllBattleProp.Elementdamage:
                        case AllBattleProp.PriProp_HP: 
                        case AllBattleProp.PriProp_PhysicalAttack: 

							PropsDefine tempDef = null;
							// A key seen for the first time gets a new entry with value 0 and
							// calcType false before the scaled value is added.
							if (!outArry.TryGetValue(pd.key,out tempDef))
							{
								tempDef = new PropsDefine();
								tempDef.key = pd.key;
								tempDef.value = 0;
								tempDef.calcType = false;
								outArry.Add(tempDef.key,tempDef);
							}
							tempDef.value += pd.value * rate;

							break;
						default:
							break;
					}

				}
			}
		}

		/// <summary>
		/// Sums the scaled assist values of one pet, truncating each key separately. For example,
		/// HP 200.4 and attack 50.9 give 200 + 50 = 250.
		/// </summary>
		public int GetAssist(int id )
		{
			int result = 0;
			Dictionary<int, PropsDefine> dic = new Dictionary<int, PropsDefine>();
			GetAssistPros(id, dic);
			foreach (var item in dic)
			{
				switch((AllBattleProp)item.Key)
                {
                    case AllBattleProp.Holydamage:
                    case AllBattleProp.Shadowdamage:
                    case AllBattleProp.Elementdamage:
                    case AllBattleProp.PriProp_HP:
                    case AllBattleProp.PriProp_PhysicalAttack:
					
						// Only the five keys that GetAssistPros writes are counted, so the default
						// branch is never taken for its output.
						result += (int)item.Value.value;
						break;
					default:
						break;
				}
			}
			return result;
		}
		/// <summary>
		/// Sums assist values for every node whose Status is Assist into the caller's dictionary.
		/// </summary>
		public void GetAllAssistPros(Dictionary<int, PropsDefine> outArry)
		{
			if (m_mapetList != null)
			{
				for (int  i = 0; i < m_mapetList.Count;i++)
				{
					if (m_mapetList[i].Status == TState.Assist)
					{
						GetAssistPros(m_mapetList[i].ID, outArry);
					}
				}
			}
		
		}

		/// <summary>
		/// Flattens the summed entries into the caller's list. Entries are appended, and the list
		/// is not cleared first.
		/// </summary>
		public void GetAllAssistPros(List<PropsDefine> outArry)
		{
			if (outArry == null)
			{
				outArry = new List<PropsDefine>();
			}
			Dictionary<int, PropsDefine> temp = new Dictionary<int, PropsDefine>();
			GetAllAssistPros(temp);
			foreach (var item in temp)
			{
				outArry.Add(item.Value);
			}
		}

        //*************************** 切换宠物 ************************//

        void SwitchPetMessage(MAPNode info)
        {
            // The target is kept in m_tempSwitch for ConfirmSwitch. Opening a second dialog before
            // confirming replaces the target. Cancel has no callback.
            ButtonInformation confirmButton = new ButtonInformation();
            confirmButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            confirmButton.buttonFunc = ConfirmSwitch;
            ButtonInformation cancelButton = new ButtonInformation();
            cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            cancelButton.buttonFunc = null;
            m_tempSwitch = info;
            string message = string.Format(TextManager.GetText_S(TextDef.pet_switchTip), info.Name);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, message, confirmButton, cancelButton,0,MsgPriority.Low);
        }

        /// <summary>
        /// Switches to the pet stored by the last SwitchPetMessage call, with the same sleep check
        /// as SwitchPet.
        /// </summary>
        void ConfirmSwitch()
        {
            if (m_tempSwitch != null)
            {
                SwitchPet(m_tempSwitch.ID);
            }
        }

        /// <summary>
        /// Last node reported at a status at or above BattleIn. It is not cleared when that pet
        /// leaves battle, so callers also check its Status.
        /// </summary>
        public MAPNode CurBattleInfo
        {
            get
            {
                return m_curBattleInfo;
            }
        }
        
        /// <summary>
        /// Sprite names indexed by quality value. Indexes 0 and 1 share a sprite.
        /// </summary>
        public string[] QualityName = {"GemGrid_3", "GemGrid_3", "GemGrid_4", "GemGrid_7", "GemGrid_6", "GemGrid_8"};

        /// <summary>
        /// Returns the live list, so callers that modify it change the manager's nodes.
        /// </summary>
        public List<MAPNode> MAPetList
        {
            get
            {
                return m_mapetList;
            }
        }

        /// <summary>
        /// The last cast result received. PetSkillReplace empties its skill list after use.
        /// </summary>
        public Network.Messages.GS2U_PetSkillCastResult PetSkillCastResult
        {
            get
            {
                return m_castResult;
            }
        }

		/// <summary>
		/// If the server has not sent a list, builds a default from the "pet_equipment" config,
		/// with each ID at level 1. The same list object is later edited by GS2U_PetStrAck.
		/// </summary>
		public List<Network.Messages.PetEquipInfo> EquipList
		{
			get
			{
				if (m_equipList == null)
				{
					m_equipList = new List<Network.Messages.PetEquipInfo>();
					int[] list = Database.Cfgglobalsetup.GetIntArray("pet_equipment");
					if (list != null)
					{
						if (list != null)
						{
							for (int i = 0; i < list.Length; ++i)
							{
                        int id = list[i];
                        Network.Messages.PetEquipInfo data = new Network.Messages.PetEquipInfo();
                                // Config IDs are truncated to a byte.
                                data.m_equipID = (byte)id;
                                data.m_equipLv = 1;
                                m_equipList.Add(data);
                            }
                        }
                    }
                }

                return m_equipList;
            }
        }
        /// <summary>
        /// True when any node below MaxRebornLevel is newly obtained, can be reborn with enough
        /// material, or is unlit with enough fragments to unlock. It is always false while the
        /// Mount menu is inactive.
        /// </summary>
        public bool HasPetCanRebron()
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Mount))
                return false;
            MAPNode petInfo = null;
            Database.Cfgpet cfg = null;
            Database.Cfgpetreborn rebornCfg = null;
            bool IsCanReboun = false;
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                petInfo = m_mapetList[i];
                if (petInfo != null && petInfo.reBorn < MaxRebornLevel)
                {
                    // A pet flagged as newly obtained is reported before any material check.
                    if (petInfo.isNewGetPet)
						return true;

                    cfg = Database.Cfgpet.Get(petInfo.ID);
                    int needNum = 0, curNum = 0, stuffID = 0;
                    if (petInfo.IsLight)
                    {
                        if (cfg != null && cfg.avatar != null)
                        {
                            rebornCfg = Singleton<MAndPManager>.Instance.GetCfgPetReborn(cfg.EnhCost, petInfo.reBorn + 1);
                            // Rebirth is possible only when a row exists for the next rebirth
                            // level and the pet's level is at least limit_reborn. For example,
                            // limit 40 with pet level 39 gives false.
                            IsCanReboun = rebornCfg == null ? false : petInfo.level < (uint)rebornCfg.limit_reborn ? false : true;
                            MAndPAttributePanel.GetStuffIDAndNumber(0, cfg.avatar, petInfo.reBorn, ref needNum, ref stuffID,1);
                            curNum = Goods.BackpackInfoManager.Instance.GetItemCountInBag(stuffID);
                            if (IsCanReboun && curNum >= needNum && needNum != 0 && curNum != 0)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // A negative fragment ID is negated and counted with GetItemNum(1, id). A
                        // positive ID is counted from the bag. Zero counts or zero needs never
                        // report true.
                        curNum = cfg.need_fragment[0] < 0 ? Goods.BackpackInfoManager.GetItemNum(1, -cfg.need_fragment[0]) : Goods.BackpackInfoManager.Instance.GetItemCountInBag(cfg.need_fragment[0]);
                        needNum = cfg.need_fragment[1];
                        if (curNum >= needNum && needNum != 0 && curNum != 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True when any slot's level is below the player's level and the owned material covers the
        /// need. It is false until the server has sent an equipment list, because the lazy default
        /// from EquipList is not consulted.
        /// </summary>
        public bool HasPetCanWeaponUp()
        {
            if (!MainMenuPanel.IsMenuActive(TMenuType.Mount))
                return false;
            // Reads the field, not EquipList, so the locally built default list does not count
            // here.
            if (m_equipList == null)
			{
                return false;
            }
            int C_roleLvl = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            int needNum = 0, curNum = 0, stuffID = 0;
			for (int i = 0; i < m_equipList.Count; i++)
			{
                RidePetEquipPanel.CalNeedAndOwnStuff(m_equipList[i], out needNum, out curNum, out stuffID);
                // For example, a slot at level 30 with player level 31 and 5 of 5 materials gives
                // true.
                if (m_equipList[i].m_equipLv < C_roleLvl && curNum >= needNum)
                {
                    return true;
                }
			}
            return false;
        }

        /// <summary>
        /// Linear scan returning the first row with this group and lv, or null. Both star levels
        /// and rebirth levels are looked up in this same table.
        /// </summary>
        public Database.Cfgpetreborn GetCfgPetReborn(int groupID, int level)
        {
            Database.Cfgpetreborn[] _cfgs = Database.Cfgpetreborn.GetAll();
            for (int i = 0; i < _cfgs.Length; i++)
            {
                if (_cfgs[i].groupid == groupID && _cfgs[i].lv == level)
                    return _cfgs[i];
            }
            return null;
        }

        /// <summary>
        /// Reads the avatar row at the pet's current rebirth. It is true when that row has at least
        /// three values and element [1] equals the item. A rebirth level past the end of the table
        /// gives false.
        /// </summary>
        public bool IsReplaceItem(MAPNode pet, int itemID)
        {
            Database.Cfgpet cfg = Database.Cfgpet.Get(pet.ID);
            if (cfg != null)
            {
                if (pet.reBorn >= cfg.avatar.Length)
                    return false;
                int[] value = cfg.avatar[pet.reBorn];
                if( value.Length >= 3 && value[1] == itemID )
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The ID is tried first as a pet ID and then as a monster ID. Scale is reborn_scale[reborn
        /// - 1] × reborn_effect_scale, and rebirth 0 gives scale 0. For example, rebirth 2 with
        /// reborn_scale {1, 1.5} and effect scale 2 gives 3.
        /// </summary>
        public void SetPetRebornEffectScale(int id, int reborn, UniScene.EntitySkin skin)
        {
            Database.Cfgpet tmp_cfg = null;
            tmp_cfg = Database.Cfgpet.Get(id);
            if (tmp_cfg == null)
            {
                tmp_cfg = Database.Cfgpet.GetPetByMonsterID(id);
            }
            if (tmp_cfg == null)
            {
                return;
            }
            float volume = reborn == 0 ? 0 : tmp_cfg.reborn_scale[reborn - 1];
            if (tmp_cfg != null)
            {
                skin.SetSkinScale(UniScene.SkinComponentsType.VFXPetRebornHit, volume * tmp_cfg.reborn_effect_scale);
            }
        }

        /// <summary>
        /// 身上掉落骑宠碎片刷新一下骑宠界面
        /// </summary>
        public void CheckIsPetPiece(List<Network.Messages.NormalItemInfo> m_items)
        {
            // Refreshes the ride-pet list once for each pet-piece item in the drop, so a drop with
            // two pieces refreshes it twice.
            if (m_items == null)
            {
                return;
            }
            Database.Cfgitem tmp_item = null;
            for (int i = 0; i < m_items.Count; i++)
            {
                tmp_item = Database.Cfgitem.Get((int)m_items[i].m_itemID);
                if (tmp_item.itemType == (int)ItemType.EPT_Pet_Piece)
                {
                    RidePetPanel ridePanel = Common.UIManager.Instance.FindUISceneByType<RidePetPanel>();
                    if (ridePanel != null)
                    {
                        ridePanel.OnUpdateListAll(false);
                    }
                }
            }
        }

        /// <summary>
        /// Null until the server sends a list or EquipList builds the default.
        /// </summary>
        List<Network.Messages.PetEquipInfo> m_equipList;
        /// <summary>
        /// The master node list. Init rebuilds it, handlers update it in place, and ClearData and
        /// Uninitialize empty it.
        /// </summary>
        List<MAPNode> m_mapetList = new List<MAPNode>();
        /// <summary>
        /// Sorter for the skill list rebuilt by CalcBaseSkill.
        /// </summary>
        private SkillComparer m_com = new SkillComparer();


        /// <summary>
        /// Backing field for CurBattleInfo.
        /// </summary>
        MAPNode m_curBattleInfo;
        /// <summary>
        /// Backing field for PetSkillCastResult.
        /// </summary>
        Network.Messages.GS2U_PetSkillCastResult m_castResult;

        /// <summary>
        /// Pet chosen in the last switch dialog.
        /// </summary>
        MAPNode m_tempSwitch = null;
        /// <summary>
        /// Defaults used until Init reads the config values.
        /// </summary>
        public byte MaxRebornLevel = 10;
        public byte MaxStarLevel = 10;

        /// <summary>
        /// Set from GS2U_PetFairyInfo.
        /// </summary>
        public Network.Messages.GS2U_PetFairyInfo PetSpiriteInfo;

        /// <summary>
        /// Registration created in Initialize and disposed in Uninitialize.
        /// </summary>
        Network.NetMessageReg m_msgReg;
        /// <summary>
        /// Rewrites the matching skill in place with the new ID and level, and removes the old ID
        /// from LockPetSkill. No signal is raised here.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_UsePetSkillBook msg)
        {
            for (int i = 0; i < m_mapetList.Count; i++)
            {
                MAPNode temp = m_mapetList[i];
                if (temp.ID == msg.m_petID)
                {
                    if (temp.SkillList != null)
                    {
                        for (int j = 0; j < temp.SkillList.Count; j++)
                        {
                            Network.Messages.PetSkillBaseInfo skill = temp.SkillList[j];
                            if (msg.m_oldSkillId == skill.m_petSkillId)
                            {
                                skill.m_petSkillId = msg.m_newSkillId;
                                skill.m_petSkillLv = (byte)msg.m_newSkillLevel;
                                temp.LockPetSkill.Remove(msg.m_oldSkillId);
                                break;
                            }
                        }
                    }
                }
            }
        }

        #region 骑宠领地相关网络监听


        /// <summary>
        /// Rebuilds territoryDataList with GetTerritoryCount entries and IDs 1 to count. Slots the
        /// server reports are exploited, and the rest are placeholders. For example, a count of 3
        /// with server ID 2 gives [1 placeholder, 2 exploited, 3 placeholder]. Server entries whose
        /// ID is above the count are dropped.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_QueryTerritoryInfo_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            List<Network.Messages.TerritoryInfo> tmp_info = msg.m_listTerritory;
            if (tmp_info == null)
            {
                tmp_info = new List<Network.Messages.TerritoryInfo>();
            }
            // The count depends on the player's VIP level at the moment the reply arrives.
            int territoryCount = GetTerritoryCount();
            if (territoryDataList == null)
            {
                territoryDataList = new List<PetTerritoryData>();
            }
            else
            {
                territoryDataList.Clear();
            }
            PetTerritoryData data = null;
            // Reset after every slot, so a match in one slot does not carry over to the next.
            bool isExploit = false;
            for (int i = 0; i < territoryCount; i++)
            {
                data = new PetTerritoryData();
                for (int j = 0; j < tmp_info.Count; j++)
                {
                    if (tmp_info[j].m_territoryID == (i + 1))
                    {
                        data.isExploit = true;
                        data.info = tmp_info[j];
                        territoryDataList.Add(data);
                        isExploit = true;
                        break;
                    }
                }
                if (!isExploit)
                {
                    data.isExploit = false;
                    data.info = new Network.Messages.TerritoryInfo();
                    data.info.m_territoryID = (uint)(i + 1);
                    territoryDataList.Add(data);
                }
                isExploit = false;
            }
            // The server's pet list is kept as received and sorted by force, highest first.
            petTerritoryList = msg.m_listPet;
            if (petTerritoryList != null)
            {
                petTerritoryList.Sort((p1, p2) => { return SortPetTerritoryList(p1, p2); });
            }
            // A closed panel opens only if the request asked for it. An open panel is always
            // refreshed.
            PetTerritoryPanel tmp_panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (tmp_panel == null)
            {
                if (msg.m_isOpenPanel)
                {
                    PetTerritoryPanel.Open(0);
                }
            }
            else
            {
                tmp_panel.UpdateMain();
            }
        }

        /// <summary>
        /// Opens the record panel with the reply, or updates it if it is already open.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_QueryTerritoryHistory_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            PetTerritoryRecordPanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryRecordPanel>();
            if (panel == null)
            {
                PetTerritoryRecordPanel.Open(msg);
            }
            else
            {
                panel.UpdatePanel(msg);
            }
        }

        /// <summary>
        /// Marks the territory as exploited, replaces the matching territory and pet entries, and
        /// refreshes that territory in an open panel. Entries with IDs not already listed are not
        /// added.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_TerritoryExploit_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            PetTerritoryData data = new PetTerritoryData();
            data.isExploit = true;
            data.info = msg.m_info;
            UpdateTerritoryDataList(data);
            UpdateTerritoryPetDataList(msg.m_listInfo);
            PetTerritoryPanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel != null)
            {
                panel.UpdateOneTerritory(msg.m_info);
            }
        }

        /// <summary>
        /// Passes the search reply to the search sub-panel of an open territory panel.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_FindTerritory_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            PetTerritoryPanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel != null)
            {
                panel.TerritorySearchPanel.UpdateSerchPanel(msg);
            }
        }

        /// <summary>
        /// The result panel opens only on a pet territory map, or when the current map has no
        /// config row. The battle panel is then closed.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_TerritoryPlunder_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            PelnoTra.Scene scene = WorldState.activeScene;

            // A missing map config passes this check, because only a known non-territory map
            // returns early.
            Database.Cfgmapsetting config = Database.Cfgmapsetting.Get(scene.mapId);
            if (config != null && !Daily.DailyManager.Instance.IsPetTerritoryMap(config))
            {
                return;
            }

            PetTerritoryResultPanel.Open(msg);
            PetTerritoryBattlePanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryBattlePanel>();
            if (panel != null)
            {
                panel.Close();
            }
        }

        /// <summary>
        /// Pushes the new vigor to the main territory panel and to the rob and search sub-panels
        /// that are present.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_TerritoryVigor_Ack msg)
        {
            if (msg == null)
            {
                return;
            }
            PetTerritoryPanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel != null)
            {
                panel.UpdateEnergy(msg.m_vigor);
                if (panel.TerritoryRobPanel)
                {
                    panel.TerritoryRobPanel.UpdateEnergy(msg.m_vigor);
                }
                if (panel.TerritorySearchPanel)
                {
                    panel.TerritorySearchPanel.UpdateEnergy(msg.m_vigor);
                }
            }
        }

        /// <summary>
        /// Records that exploiting has ended and marks the Daily red point. The settlement panel
        /// reads petTerritoryComplete.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_TerritoryExploitEnd_Sync msg)
        {
            this.petTerritoryComplete = true;
            Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.Daily);
        }

        /// <summary>
        /// Shows the server error text. If the search view is active, it backs out of the search
        /// sub-panel.
        /// </summary>
        private void OnNetMessage(Network.Messages.GS2U_FindTerritoryFailed_Ack msg)
        {
            int _outcount = 0;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, GameLogic.PartialErrorDesc.GetErrorFullDesc(msg.m_errorCode, null, out _outcount), null, null, 0, MsgPriority.Low);
            PetTerritoryPanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel != null && panel.TerritorySearchPanel != null && panel.TerritotySearch.activeSelf)
            {
                panel.TerritorySearchPanel.Back(null);
            }
        }

        /// <summary>
        /// Same map check as the plunder reply. It opens the battle panel with the tick or updates
        /// its countdown.
        /// </summary>
        void OnNetMessage(Network.Messages.GS2U_TerritoryBattle_Tick_Sync msg)
        {
            PelnoTra.Scene scene = WorldState.activeScene;

            Database.Cfgmapsetting config = Database.Cfgmapsetting.Get(scene.mapId);
            if (config != null && !Daily.DailyManager.Instance.IsPetTerritoryMap(config))
            {
                return;
            }

            PetTerritoryBattlePanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryBattlePanel>();
            if (panel == null)
            {
                PetTerritoryBattlePanel.Open(msg);
            }
            else
            {
                panel.UpdateCountDown(msg);
            }
        }

        /// <summary>
        /// Highest force first.
        /// </summary>
        int SortPetTerritoryList(Network.Messages.PetTerritoryInfo p1, Network.Messages.PetTerritoryInfo p2)
        {
            return p2.m_petForce.CompareTo(p1.m_petForce);
        }

        /// <summary>
        /// 获取宠物领地数目
        /// </summary>
        /// <returns></returns>
        public int GetTerritoryCount()
        {
            // The base count is the first value of "petTerritory_count". A Cfgvip_power row with
            // powerid 22 at the player's VIP level replaces it, and if several rows match, the
            // last one wins.
            int[] values = Database.Cfgglobalsetup.GetIntArray("petTerritory_count");
            int result = values[0];
            Database.Cfgvip_power[] powerArray = Database.Cfgvip_power.GetAll();
            for (int i = 0; i < powerArray.Length; i++)
            {
                if (powerArray[i].powerid == 22 && powerArray[i].level == LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Vip))
                {
                    result = powerArray[i].param1;
                }
            }
            return result;
        }

        /// <summary>
        /// 根据等级获取等级区间获得探索物品
        /// </summary>
        /// <returns></returns>
        public int[][] GetTerritotyRewardByLevel()
        {
            // Treats each reward row's id as the lower level bound of a bracket and compares it
            // with the next row in table order. For example, with ids 1, 30, 60 and level 45, it
            // picks row 30. Level 60 or above picks the last row, and a level below the first id
            // gives null.
            int myLevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            Database.Cfgpet_territory_reward[] levelArray = Database.Cfgpet_territory_reward.GetAll();
            int[][] result = null;
            for (int i = 0; i < levelArray.Length; i++)
            {
                // The last row has no upper bound, so any level at or above its id selects it.
                if (i == levelArray.Length - 1 && myLevel >= levelArray[i].id)
                {
                    result = levelArray[i].reward;
                }
                if (myLevel >= levelArray[i].id && (i + 1) < levelArray.Length && myLevel < levelArray[i + 1].id)
                {
                    result = levelArray[i].reward;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// 更新当前领地数组
        /// </summary>
        /// <param name="data"></param>
        public void UpdateTerritoryDataList(PetTerritoryData data)
        {
            // Replaces the entry with the same territory ID. When there is no match, nothing is
            // added.
            for (int i = 0; i < this.territoryDataList.Count; i++)
            {
                if (this.territoryDataList[i].info.m_territoryID == data.info.m_territoryID)
                {
                    this.territoryDataList[i] = data;
                    break;
                }
            }
        }

        /// <summary>
        /// 更新领地宠物数组
        /// </summary>
        /// <param name="petList"></param>
        public void UpdateTerritoryPetDataList(List<Network.Messages.PetTerritoryInfo> petList)
        {
            // Replaces stored pets with matching IDs. New pets are not appended, and nothing
            // happens when either list is null.
            if (petList == null)
            {
                return;
            }
            if (this.petTerritoryList == null)
            {
                return;
            }
            for (int i = 0; i < petList.Count; i++)
            {
                for (int j = 0; j < this.petTerritoryList.Count; j++)
                {
                    if (this.petTerritoryList[j].m_petID == petList[i].m_petID)
                    {
                        this.petTerritoryList[j] = petList[i];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 宠物死亡检查血量刷新界面
        /// </summary>
        /// <param name="code"></param>
        /// <param name="isDead"></param>
        public void PetBattleCheck(ulong code, bool isDead)
        {
            // Forwards a pet's death state to the battle panel, only on a pet territory map and
            // only while that panel is open.
            if (WorldState.activeScene == null)
            {
                return;
            }
            Database.Cfgmapsetting config = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            PetTerritoryBattlePanel panel = Common.UIManager.Instance.FindUISceneByType<PetTerritoryBattlePanel>();
            if (config != null && Daily.DailyManager.Instance.IsPetTerritoryMap(config) && panel != null)
            {
                panel.UpdatePet(code, isDead);
            }
        }

        /// <summary>
        /// 查询宠物领地相关信息
        /// </summary>
        public void RequestQueryTerritoryInfo(bool isOpen = true)
        {
            // isOpen travels to the server as m_isOpenPanel and returns in the reply, where it
            // decides whether a closed panel opens.
            Network.Messages.U2GS_QueryTerritoryInfo_Request tmp_msg = new Network.Messages.U2GS_QueryTerritoryInfo_Request();
            tmp_msg.m_isOpenPanel = isOpen;
            Network.Networker.Instance.SendMessage(tmp_msg);
        }

        /// <summary>
        /// 查询宠物领地记录抢夺或被抢夺记录   true 为被抢   false 为抢的
        /// </summary>
        /// <param name="isRob"></param>
        public void RequestQueryTerritoryHistoryRecord(bool isRob)
        {
            // Sends the flag unchanged as m_attackOrDefense. The reply opens or updates the record
            // panel.
            Network.Messages.U2GS_QueryTerritoryHistory_Request tmp_request = new Network.Messages.U2GS_QueryTerritoryHistory_Request();
            tmp_request.m_attackOrDefense = isRob;
            Network.Networker.Instance.SendMessage(tmp_request);
        }

        /// <summary>
        /// 玩家开发请求 时间
        /// </summary>
        /// <param name="m_territoryID"></param>
        /// <param name="m_listPetID"></param>
        /// <param name="m_cfgTime"></param>
        /// <param name="m_cfgLevel"></param>
        public void RequestTerritoryExploit(uint m_territoryID, List<uint> m_listPetID, uint m_cfgTime, uint m_cfgLevel)
        {
            // Sends the chosen territory, pets and config time and level. The reply is
            // GS2U_TerritoryExploit_Ack.
            Network.Messages.U2GS_TerritoryExploit_Request request = new Network.Messages.U2GS_TerritoryExploit_Request();
            request.m_territoryID = m_territoryID;
            request.m_listPetID = m_listPetID;
            request.m_cfgTime = m_cfgTime;
            request.m_cfgLevel = m_cfgLevel;
            Network.Networker.Instance.SendMessage(request);
        }

        /// <summary>
        /// 探查请求
        /// </summary>
        /// <param name="m_roleID"></param>
        public void RequestFindTerritory(ulong m_roleID)
        {
            // Asks the server about another player's territory. The reply goes to the search
            // panel, or an error prompt appears on failure.
            Network.Messages.U2GS_FindTerritory_Request request = new Network.Messages.U2GS_FindTerritory_Request();
            request.m_roleID = m_roleID;
            Network.Networker.Instance.SendMessage(request);
        }

        /// <summary>
        /// 抢夺请求
        /// </summary>
        /// <param name="m_roleID"></param>
        /// <param name="m_territoryID"></param>
        /// <param name="m_listPetID"></param>
        public void RequestTerritoryPlunder(ulong m_roleID, uint m_territoryID, List<uint> m_listPetID)
        {
            // Sends a plunder request. The result arrives as GS2U_TerritoryPlunder_Ack.
            Network.Messages.U2GS_TerritoryPlunder_Request request = new Network.Messages.U2GS_TerritoryPlunder_Request();
            request.m_roleID = m_roleID;
            request.m_territoryID = m_territoryID;
            request.m_listPetID = m_listPetID;
            Network.Networker.Instance.SendMessage(request);
        }

        /// <summary>
        /// 领取活力
        /// </summary>
        public void RequestTerritoryVigor()
        {
            // An empty request. The new value returns in GS2U_TerritoryVigor_Ack.
            Network.Messages.U2GS_TerritoryVigor_Request request = new Network.Messages.U2GS_TerritoryVigor_Request();
            Network.Networker.Instance.SendMessage(request);
        }
        #endregion


        //*************************** 宠物技能 ************************//
        void CalcBaseSkill(MAPNode info)
        {
            // Creates the skill list if needed. For each positive base skill ID, it removes
            // existing entries with that ID and appends a fresh unlocked entry at level 1 with
            // index 0.
            if (info.SkillList == null)
            {
                info.SkillList = new List<Network.Messages.PetSkillBaseInfo>();
            }
            Database.Cfgpet cfgpet = Database.Cfgpet.Get(info.ID);
            if (cfgpet != null && cfgpet.BaseSkill != null)
            {
                for (int i = 0; i < cfgpet.BaseSkill.Length; i++)
                {
                    ushort baseSkillID = (ushort)cfgpet.BaseSkill[i];
                    if (baseSkillID > 0)
                    {
                        int j;
                        for (j = 0; j < info.SkillList.Count; j++)
                        {
                            if (info.SkillList[j].m_petSkillId == baseSkillID)
                            {
                                info.SkillList.RemoveAt(j);
                            }
                        }
                        Network.Messages.PetSkillBaseInfo baseSkill = new Network.Messages.PetSkillBaseInfo();
                        baseSkill.m_petSkillId = baseSkillID;
                        baseSkill.m_petSkillIndex = 0;
                        baseSkill.m_petSkillLv = 1;
                        baseSkill.m_petSkillIsUnlock = 1;
                        info.SkillList.Add(baseSkill);
                    }
                }
            }
            // After base skills are added, the whole list is sorted with m_com.
            info.SkillList.Sort(m_com);
        }

        void CalcTalentSkill(MAPNode info)
        {
            // Replaces the first existing entry for the talent skill with a fresh unlocked level-1
            // entry at index 1. The list is not re-sorted.
            if (info.SkillList == null)
            {
                info.SkillList = new List<Network.Messages.PetSkillBaseInfo>();
            }

            Database.Cfgpet cfgpet = Database.Cfgpet.Get(info.ID);
            if (cfgpet != null && cfgpet.TalentSkill > 0)
            {
                int i;
                for (i = 0; i < info.SkillList.Count; i++)
                {
                    if (info.SkillList[i].m_petSkillId == cfgpet.TalentSkill)
                    {
                        info.SkillList.RemoveAt(i);
                        break;
                    }
                }

                // Index 1 separates this talent entry from the base and second talent entries,
                // which use index 0.
                Network.Messages.PetSkillBaseInfo talentSkill = new Network.Messages.PetSkillBaseInfo();
                talentSkill.m_petSkillId = (ushort)cfgpet.TalentSkill;
                talentSkill.m_petSkillIndex = 1;
                talentSkill.m_petSkillLv = 1;
                talentSkill.m_petSkillIsUnlock = 1;
                info.SkillList.Add(talentSkill);
            }
        }

        /// <summary>
        /// Same rebuild as the base skills, for each positive TalentSkill2 ID. Entries are unlocked
        /// at level 1 with index 0, and the list is not sorted.
        /// </summary>
        void CalcTalentSkill1(MAPNode info)
        {
            if (info.SkillList == null)
            {
                info.SkillList = new List<Network.Messages.PetSkillBaseInfo>();
            }

            Database.Cfgpet cfgpet = Database.Cfgpet.Get(info.ID);
            if (cfgpet != null && cfgpet.TalentSkill2 != null)
            {
                for (int i = 0, count = cfgpet.TalentSkill2.Length; i < count; i++)
                {
                    ushort talentSkill2ID = (ushort)cfgpet.TalentSkill2[i];
                    if (talentSkill2ID > 0)
                    {
                        int j;
                        for (j = 0; j < info.SkillList.Count; j++)
                        {
                            if (info.SkillList[j].m_petSkillId == talentSkill2ID)
                            {
                                info.SkillList.RemoveAt(j);
                            }
                        }
                        Network.Messages.PetSkillBaseInfo talentSkill = new Network.Messages.PetSkillBaseInfo();
                        talentSkill.m_petSkillId = talentSkill2ID;
                        talentSkill.m_petSkillIndex = 0;
                        talentSkill.m_petSkillLv = 1;
                        talentSkill.m_petSkillIsUnlock = 1;
                        info.SkillList.Add(talentSkill);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each positive RandomSkill ID as a level-1 entry, after removing existing entries
        /// with that ID.
        /// </summary>
        public void CalcRandomSkill(MAPNode info)
        {
            Database.Cfgpet cfgpet = Database.Cfgpet.Get(info.ID);
            if (cfgpet != null && cfgpet.RandomSkill != null)
            {
                for (int i = 0; i < cfgpet.RandomSkill.Length; i++)
                {
                    ushort randomSkillID = (ushort)cfgpet.RandomSkill[i];
                    if (randomSkillID > 0)
                    {
                        int j;
                        for (j = 0; j < info.SkillList.Count; j++)
                        {
                            if (info.SkillList[j].m_petSkillId == randomSkillID)
                            {
                                info.SkillList.RemoveAt(j);
                            }
                        }
                        Network.Messages.PetSkillBaseInfo randomSkill = new Network.Messages.PetSkillBaseInfo();
                        randomSkill.m_petSkillId = randomSkillID;
                        randomSkill.m_petSkillIndex = 0;
                        randomSkill.m_petSkillLv = 1;
                        // Random skills are added locked. GetCalcPetBattle counts only unlocked
                        // skills, so these add no battle value until unlocked.
                        randomSkill.m_petSkillIsUnlock = 0;
                        info.SkillList.Add(randomSkill);
                    }
                }
            }
        }


        /// <summary>
        /// Builds property entries from every CfgtalentProp row that matches the target, or from
        /// all rows for TTalentTarget.All. The property column is chosen by the local player's
        /// career.
        /// </summary>
        public List<PropsDefine> GetTalentPro(TTalentTarget target)
        {
            List<PropsDefine> temp = new List<PropsDefine>();
            Network.Messages.GS2U_TalentInitAck ti = LPersistentData.m_talentValue;
            if (ti == null)
                return temp;

            // levels[0] stays 0 and levels[1..5] hold the first five talent levels. A row's Id
            // therefore selects its talent level, and Id 0 gives zero values.
            int[] levels = new int[6];
            levels[0] = 0;
            levels[1] = ti.m_talentInfos[0].m_level;
            levels[2] = ti.m_talentInfos[1].m_level;
            levels[3] = ti.m_talentInfos[2].m_level;
            levels[4] = ti.m_talentInfos[3].m_level;
            levels[5] = ti.m_talentInfos[4].m_level;

            PelnoTra.Scene scene = WorldState.activeScene;
            LocalPlayer LP = scene == null ? null : scene.GetLocalPlayer();
            int heroCareer = LP == null ? 0 : LP.props.GetBaseProp<int>(RolebaseAttribute.Career);

            foreach (var item in Database.CfgtalentProp.GetAll())
            {
                if (item == null)
                    continue;

                if (item.Target == (int)target || target == TTalentTarget.All)
                {
                    Database.CfgtalentProp.Prop[] prop = null;
                    // Careers not listed, including 0 when there is no local player, leave prop
                    // null, so the row adds nothing.
                    switch((Career)heroCareer)
                    {
                        case Career.Warrior:
                            prop = item.prop_paladin;
                            break;
                        case Career.SoulReaper:
                            prop = item.prop_soulReaper;
                            break;
                        case Career.Mechanic:
                            prop = item.prop_mechanic;
                            break;
                        case Career.Magician:
                            prop = item.prop_wizard;
                            break;
                        case Career.Bravo:
                            prop = item.prop_assassin;
                            break;
                    }
                    if (prop != null)
                    {
                        for (int i = 0; i < prop.Length; i++)
							{
							PropsDefine tp = new PropsDefine();
							tp.key = prop[i].m_battlePropID;
							// For example, m_val 5 with talent level 3 gives 15. A nonzero m_opt
							// sets calcType to true.
							tp.value = prop[i].m_val * levels[item.Id];
							tp.calcType = prop[i].m_opt == 0 ? false : true;
							temp.Add(tp);
							} 
					}
                }
            }
            return temp;
        }
    }
}
