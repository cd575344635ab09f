/*
 * Lets the player choose which pets from the manager's territory pet list go into a fixed row of
 * slots, then hands that lineup to the select or rob panel. OnUIResLoaded finds the widgets and
 * builds the scrolling pet list, Open shows the panel in place of a caller's object, and SetPet
 * restores the last saved lineup. Two views of the lineup are kept in step: the slot buttons hold
 * each pet through UICustomDataHolder, and currentPetInBattle maps 1-based slot numbers to pets.
 * Clicks on list items, slots and the one-key button change both views, plus the count and force
 * labels. Back clears everything, so SetPet must run again before the panel is reused.
 */
using UnityEngine;
using System.Collections.Generic;
using Network.Messages;
using Locale;
using Common;

namespace MountAndPet
{
	public class EditPetPanel : UIScene 
	{
		/// <summary>
		/// Shared by all instances; every widget lookup below starts from it.
		/// </summary>
		static Transform mTran;
		MAndPManager mgr;
		GameObject closeLastPanel; //关闭掉上一个界面
		/// <summary>
		/// Working lineup while editing, keyed by slot number 1..N, with null for an empty slot;
		/// ResetPetInBattle and ClearData set it to null.
		/// </summary>
		private Dictionary<int,PetTerritoryInfo> currentPetInBattle;
		/// <summary>
		/// Number of list pets counted as unavailable, either already placed in a slot or (outside
		/// rob mode) busy in a territory; the count label shows total minus this.
		/// </summary>
		int petInBattleTottleCount = 0; //已上阵的数量
		private GameObject closeLastObj;
		SelectPetTerritoryPanel sptp;
		PetTerritoryRobPanel ptrp;
		/// <summary>
		/// Lineup from the last save; SetPet copies it back into currentPetInBattle when the panel
		/// is reopened.
		/// </summary>
		Dictionary<int,PetTerritoryInfo> petInBattle;
		/// <summary>
		/// In rob mode a pet's territory assignment is ignored, so busy pets may still be chosen.
		/// </summary>
		bool isRob;



		protected override void OnUIResLoaded ()
		{
			PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if (panel)
            {
                sptp = panel._selectPetTerritoryPanel;
                ptrp = panel.TerritoryRobPanel;
            }

            mgr = Singleton<MAndPManager>.Instance;
            mTran = rootTransform;
            petTmp = mTran.Find("info/petTmp").gameObject;
            petGrid = mTran.Find("info/panel/grid").GetComponent<UIGrid>();
            fightLabel = mTran.Find("fight/value").GetComponent<UILabel>();
            petCount = mTran.Find("petCount/value").GetComponent<UILabel>();
            onekeyBtn = mTran.Find("oneKeyBtn").gameObject;
            UIEventListener.Get(onekeyBtn).onClick += new UIEventListener.VoidDelegate(ClickOnekey);
            backBtn = mTran.Find("backBtn").gameObject;
            UIEventListener.Get(backBtn).onClick += new UIEventListener.VoidDelegate(Back);
            saveBtn = mTran.Find("saveBtn").gameObject;
            UIEventListener.Get(saveBtn).onClick += new UIEventListener.VoidDelegate(ClickSave);
            petBtnParent = mTran.Find("pets");

            // Every slot key must exist before InitPetList runs, because IsPetInBattle enumerates
            // this dictionary; five slot children give keys 1 to 5, all null.
            currentPetInBattle = new Dictionary<int, PetTerritoryInfo>();
            for (int i = 0; i < petBtnParent.childCount; i++)
            {
                // The click is bound to each slot's "bg" child, and that same object is where the
                // slot's pet is stored.
                UIEventListener.Get(petBtnParent.GetChild(i).Find("bg").gameObject).onClick += new UIEventListener.VoidDelegate(ClickPetBtn);
                currentPetInBattle.Add(i + 1, null);
            }
            
            petInListScroll = mTran.Find("info/panel").GetComponent<UIScrollView>();
            closeBtn = mTran.Find("Static/close").gameObject;
            UIEventListener.Get(closeBtn).onClick += new UIEventListener.VoidDelegate(Back);
            InitPetList();

		}

		/// <summary>
		/// Rebuilds the working lineup as a copy of the saved one, or as all-empty slots if nothing
		/// was saved or ClearData ran. It then redraws the list before the slots, so list items
		/// already in the lineup show as selected.
		/// </summary>
		public void SetPet()
		{
			PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
			if (panel)
			{
				sptp = panel._selectPetTerritoryPanel;
				ptrp = panel.TerritoryRobPanel;
			}
			currentPetInBattle=new Dictionary<int,PetTerritoryInfo>();
			if(petInBattle!=null)
			{
				foreach (KeyValuePair<int,PetTerritoryInfo> item in petInBattle) 
				{
					currentPetInBattle.Add(item.Key,item.Value);
				}
			}
			else
			{
				for (int i = 0; i < petBtnParent.childCount; i++)
				{
					currentPetInBattle.Add(i+1,null);
				}
			}
			InitPetList();
			InitPetInBattle();
		}

		#region button events
		/// <summary>
		/// Only records the mode and swaps visibility; the lineup is loaded separately through
		/// SetPet.
		/// </summary>
		public void Open(GameObject closeObj,bool _isRob=false)
		{
			isRob=_isRob;
			closeLastObj=closeObj;
			gameObject.SetActive(true);
			closeObj.SetActive(false);
		}
		/// <summary>
		/// 返回按钮点击事件 如果需要保存 需要先点保存  否则就需要执行下面的方法 否则UIObj中的值就没被清理掉  会出现问题
		/// 如点精灵列表筛选
		/// </summary>
		public void Back(GameObject obj)
		{
			ResetPetList();
			ResetPetInBattle();
			fightLabel.text = "0";
			// closeLastObj is the object hidden by Open, so Open must have run first.
			closeLastObj.SetActive(true);
			gameObject.SetActive(false);
		}


		 /// <summary>
		 /// Does the same reset as Back but leaves the previous object hidden.
		 /// </summary>
		 public void Back2()
		{
			ResetPetList();
			ResetPetInBattle();
			fightLabel.text = "0";
			gameObject.SetActive(false);
		}

		/// <summary>
		/// 当在本界面点击保存按钮时  会把本界面所操作的精灵的数据信息取出更改进上一个界面布阵的精灵
		/// </summary>
		/// <param name="obj">Object.</param>
		void ClickSave(GameObject obj)
		{
			// The copy must be made before Back, because Back's ResetPetInBattle sets
			// currentPetInBattle to null.
			petInBattle=new Dictionary<int, PetTerritoryInfo>();
			foreach (KeyValuePair<int, PetTerritoryInfo> item in currentPetInBattle) { petInBattle.Add(item.Key, item.Value); }
			// Read before Back, since ResetPetList rewrites the label from territory data alone
			// and would lose the in-slot count.
			string tempCurrentCount = petCount.text;
			Back(null);
			if(isRob)
				ptrp.UpdatePetInBattle(petInBattle,tempCurrentCount);
			else
				sptp.UpdatePetInBattle(petInBattle,tempCurrentCount);
		}


		/// <summary>
		/// 一键阵容 会把可上阵的精灵按列表顺序依次上阵  去掉已经上阵的  和已经布阵到领地里的
		/// 根据剩余的空位数量上阵 
		/// </summary>
		/// <param name="obj">Object.</param>
		void ClickOnekey(GameObject obj)
		{
			// Free slots are counted from the data on the slot buttons, not from the dictionary.
			int canUpCount =GetNoPetCount();
			if(canUpCount <= 0)
			{
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.pet_territory_text_tower), null, null, 0, MsgPriority.Low, true, true);
                return;
			}
			// This check comes after the free-slot check, so with no pet list and full slots the
			// player still sees the full-lineup message.
			if(mgr.petTerritoryList==null) return;

            List<PetTerritoryInfo> canUp = new List<PetTerritoryInfo>();
			for(int i=0;i<mgr.petTerritoryList.Count;i++) //剔除掉不能上阵的精灵
			{
				// Candidates stay in list order. Outside rob mode only pets with territory ID 0
				// qualify; pets already in a slot and pets with no MAPNode are also skipped.
				if(isRob || mgr.petTerritoryList[i].m_territoryID==0)
				{
					if(!IsPetInBattle(mgr.petTerritoryList[i].m_petID) && mgr.GetInfoByID(mgr.petTerritoryList[i].m_petID) != null)
					{
						canUp.Add(mgr.petTerritoryList[i]);
					}
				}
			}

			PetTerritoryInfo pet = null;
            PetTerritoryInfo info  = null;
            GameObject go = null;
			// Fills slots in order until the free count or the candidates run out. For example,
			// with 5 slots, 2 taken and 4 candidates, the first 3 candidates are placed and the
			// 4th is left.
			for(int i =0;i<canUpCount;i++)
			{
				if(i>=canUp.Count) break;
				pet = canUp[i];
				UpdatePetCount(1);
				UpdatePetInBattle(pet,true);
                GameObject listItem = null;
				// The matching list item is found by pet ID rather than by index, because
				// InitPetList skips pets without a MAPNode while still naming items by list index.
				for (int j = 0; j < petGrid.transform.childCount; j++)
				{
					go = petGrid.transform.GetChild(j).gameObject;
					info = UICustomDataHolder.Get(go).data as PetTerritoryInfo;
                    if(info != null && info.m_petID == pet.m_petID) 
					{
                        listItem = go;
						break;
					}
				}
                if (listItem != null) listItem.transform.Find("select").gameObject.SetActive(true);
			}
			UpdateFight();
		}

		/// <summary>
		/// Orders pets by force from high to low. For example, p1 at 500 and p2 at 300 gives
		/// 300.CompareTo(500), which is negative, so p1 sorts first.
		/// </summary>
		int SortByForce(PetTerritoryInfo p1,PetTerritoryInfo p2)
		{
			return p2.m_petForce.CompareTo(p1.m_petForce);
		}

		/// <summary>
		/// 获取还剩可以上阵的数量  根据上阵位置的数量 除去已经上阵的
		/// </summary>
		int GetNoPetCount ()
		{	
			// Starts from the total number of slots and subtracts one for each slot whose button
			// holds a pet; 5 slots with 2 filled returns 3.
			int freeSlots = petBtnParent.childCount;
			PetTerritoryInfo pet = null;
			for(int i=0;i<petBtnParent.childCount;i++)
			{
				pet = UICustomDataHolder.Get(petBtnParent.GetChild(i).Find("bg").gameObject).data as PetTerritoryInfo;
				if(pet != null)
				{
					freeSlots--;
				}
			}
			return freeSlots;
		}


		void ClickPetBtn(GameObject obj)
		{
			// A click on an empty slot does nothing; this handler can only remove a pet.
			PetTerritoryInfo pet = UICustomDataHolder.Get(obj).data as PetTerritoryInfo;
            if (pet == null) return;
			//当前button上有精灵时 点 表示下掉这个精灵
			UICustomDataHolder.Get(obj).data = null;
			// The slot's parent object must be named with its 1-based slot number, matching the
			// keys set in OnUIResLoaded and SetPet.
			currentPetInBattle[int.Parse(obj.transform.parent.name)] = null;
			obj.transform.parent.Find("Icon").GetComponent<UISprite>().spriteName = "None";
			obj.transform.parent.Find("edite").gameObject.SetActive(true);
			obj.transform.parent.Find("bg").GetComponent<UISprite>().spriteName = "PetFrame0";
			SelectPetTerritoryPanel.SetPetStars(false, 0, obj.transform.parent.Find("stars"));
			obj.transform.parent.Find("lv").gameObject.SetActive(false);
			obj.transform.parent.Find("battle").gameObject.SetActive(false);
			UpdatePetCount(-1);
			// Clears the pet's "select" mark in the list so it can be picked again, then
			// recalculates total force.
			UpdatePetList(pet);
			UpdateFight();

		}


		/// <summary>
		/// 点击精灵列表的按钮时  根据是否已经上阵  调整为选中和取消选中
		/// </summary>
		/// <param name="obj">Object.</param>
		void ClickPetList(GameObject obj)
		{
            EventSound.play(13);
			PetTerritoryInfo pet = UICustomDataHolder.Get(obj).data as PetTerritoryInfo;
            if (pet == null) return;
            //领地中选中的就不能再选了
            if (!isRob && pet.m_territoryID != 0)  //选中的精灵
			{
				
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.pet_territory_text_busy), null, null, 0, MsgPriority.Low, true, true);
                return;
			}
			// The list item's own "select" mark decides whether this click removes the pet or adds
			// it.
			bool select = obj.transform.Find("select").gameObject.activeSelf;
			if(select)
			{
				//取消 就不用再判断数量了
				UpdatePetCount(-1);
				UpdatePetInBattle(pet,false);
                
			}
			else
			{
				// IsMax checks the dictionary for a null slot; removing needs no such check, so it
				// comes first.
				if(IsMax())
				{
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.pet_territory_text_tower), null, null, 0, MsgPriority.Low, true, true);
                    return;
				}
				UpdatePetCount(1);
				UpdatePetInBattle(pet,true);
			}
			
			obj.transform.Find("select").gameObject.SetActive(!select);
			UpdateFight();
		}




		#endregion

		#region 显示更新
		/// <summary>
		/// 更新已经上阵的数量 总精灵的数量
		/// </summary>
		/// <param name="changeCount"></param>
		private void UpdatePetCount(int changeCount)
		{
			// With no pet list the label shows 0/0 and the running count is left as it was.
			if(mgr.petTerritoryList==null) 
			{
				petCount.text="0/0";
				return;
			}
			petInBattleTottleCount+=changeCount;
			// For example, 10 pets with 3 counted as unavailable shows "7/10"; the parent
			// territory panel is then told to refresh its own count.
			petCount.text=(mgr.petTerritoryList.Count - petInBattleTottleCount) +"/"+ mgr.petTerritoryList.Count;
			PetTerritoryPanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
			if (panel) panel.UpdatePetCount();
		}


		/// <summary>
		///更新精灵列表的选中状态
		/// </summary>
		private void UpdatePetList(PetTerritoryInfo pet)
		{
			// Stops at the first list item with a matching pet ID; if no item matches, nothing
			// changes.
			for (int i = 0; i < petGrid.transform.childCount; i++)
			{
				GameObject go = petGrid.transform.GetChild(i).gameObject;
				PetTerritoryInfo info = UICustomDataHolder.Get(go).data as PetTerritoryInfo;
				if(info != null && info.m_petID == pet.m_petID)
				{
					go.transform.Find("select").gameObject.SetActive(false);
					return;
				}
			}
		}


		/// <summary>
		/// 更新 上阵精灵信息
		/// </summary>
		/// <param name="pet">Pet.</param>
		/// <param name="isUp">If set to <c>true</c> is up.</param>
		private void UpdatePetInBattle(PetTerritoryInfo  pet,bool  isUp)
		{
			// Adding uses the first empty slot in child order, and removing finds the slot by pet
			// ID; in both cases child index i is taken as slot number i+1. If no slot is free, or
			// the pet is in no slot, nothing happens.
			if(isUp)
			{
				//找一个可用的位置 然后更新button的精灵数据
				for(int i = 0 ; i < petBtnParent.childCount ; i++)
				{
					GameObject tmp = petBtnParent.GetChild(i).gameObject;
					PetTerritoryInfo inBattlePet = UICustomDataHolder.Get(tmp.transform.Find("bg").gameObject).data as PetTerritoryInfo;
					if(inBattlePet == null)
					{
                        // The MAPNode supplies icon, quality frame, star count and level for the
                        // slot display.
                        MAPNode mapInfo = mgr.GetInfoByID(pet.m_petID);
						UICustomDataHolder.Get(tmp.transform.Find("bg").gameObject).data = pet;
                        UIResourPath.SetAllIcon(ResourceType.Item, tmp.transform.Find("Icon").GetComponent<UISprite>(), mapInfo.Icon.ToString());
						tmp.transform.Find("edite").gameObject.SetActive(false);
                        tmp.transform.Find("bg").GetComponent<UISprite>().spriteName = "PetFrame" + mapInfo.Quality;
                        SelectPetTerritoryPanel.SetPetStars(true, mapInfo.Star, tmp.transform.Find("stars"));
                        tmp.transform.Find("lv/label").GetComponent<UILabel>().text = mapInfo.level.ToString();
						tmp.transform.Find("lv").gameObject.SetActive(true);
						tmp.transform.Find("battle").gameObject.SetActive(true);
						currentPetInBattle[i+1] = pet;
						return;
					}
				}
			}
			else//根据id 把那个位置清空
			{
				for(int i = 0 ; i < petBtnParent.childCount ; i++)
				{
					GameObject tmp = petBtnParent.GetChild(i).gameObject;
					PetTerritoryInfo inBattlePet = UICustomDataHolder.Get(tmp.transform.Find("bg").gameObject).data as PetTerritoryInfo;
					if(inBattlePet != null && inBattlePet.m_petID == pet.m_petID)
					{
						UICustomDataHolder.Get(tmp.transform.Find("bg").gameObject).data = null;
						tmp.transform.Find("Icon").GetComponent<UISprite>().spriteName = "None";
						tmp.transform.Find("edite").gameObject.SetActive(true);
						tmp.transform.Find("bg").GetComponent<UISprite>().spriteName = "PetFrame0";
                        SelectPetTerritoryPanel.SetPetStars(false, 0, tmp.transform.Find("stars"));
                        tmp.transform.Find("lv").gameObject.SetActive(false);
						tmp.transform.Find("battle").gameObject.SetActive(false);
						currentPetInBattle[i+1] = null;
						return;
					}
				}
			}
		}



		/// <summary>
		/// 更新战斗力
		/// </summary>
		private void UpdateFight()
		{
			// Total force is the sum of m_petForce over the pets held on the slot buttons, kept as
			// a ulong; empty slots add nothing.
			ulong force = 0UL;
			for(int i = 0 ; i < petBtnParent.childCount ; i++)
			{
				GameObject tmp = petBtnParent.GetChild(i).gameObject;
                PetTerritoryInfo inBattlePet = UICustomDataHolder.Get(tmp.transform.Find("bg").gameObject).data as PetTerritoryInfo;
				if(inBattlePet != null)
				{
					force += inBattlePet.m_petForce;
				}
			}
            fightLabel.text = force.ToString();
		}
		#endregion








		#region 初始化 合重置
		/// <summary>
		/// 初始化精灵列表里的精灵信息
		/// </summary>
		private void InitPetList()
		{
			// The count is rebuilt from scratch here, so any earlier increments from
			// UpdatePetCount are discarded.
			petInBattleTottleCount =0;
			if(mgr.petTerritoryList==null) return;

            bool pop = false;
			PetTerritoryInfo currentPet;
            Transform petItem = null;
            UISprite iconImg = null;
            MAPNode mapInfo=null;
			for(int i = 0 ; i < mgr.petTerritoryList.Count ; i++)
			{
				currentPet = mgr.petTerritoryList[i];

                mapInfo=mgr.GetInfoByID(currentPet.m_petID);
                // Pets with no MAPNode get no list item at all; their index is simply not used as
                // a name.
                if (mapInfo == null)
                { 
                    continue;
                }

                // A pet shows as selected if it is already in the working lineup or, outside rob
                // mode, is busy in a territory.
                pop = (isRob ? false : (currentPet.m_territoryID != 0)) || IsPetInBattle(currentPet.m_petID);
                // List items are named by list index and reused across calls; a missing one is
                // created from the petTmp template.
                petItem = petGrid.transform.Find(i.ToString());
				if(petItem == null) petItem = NGUITools.AddChild(petGrid.gameObject,petTmp).transform;
                petItem.gameObject.SetActive(true);
                petItem.GetComponent<UIDragScrollView>().scrollView = petInListScroll;
				petItem.name = i.ToString();
                iconImg = petItem.Find("Icon").GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Item,iconImg,mapInfo.Icon.ToString()); //更新精灵头像
                petItem.Find("QualityBg").GetComponent<UISprite>().spriteName = "PetFrame" + mapInfo.Quality;
                petItem.transform.Find("select").gameObject.SetActive(pop);
                SelectPetTerritoryPanel.SetPetStars(true, mapInfo.Star, petItem.Find("stars"));
				UICustomDataHolder.Get(petItem.gameObject).data = currentPet;
				// Assigning with = instead of += keeps repeated calls from stacking click handlers
				// on reused items.
				UIEventListener.Get(petItem.gameObject).onClick = ClickPetList;
				
                petInBattleTottleCount = pop ? petInBattleTottleCount+1 : petInBattleTottleCount;

                petItem.Find("lv/label").GetComponent<UILabel>().text = mapInfo.level.ToString();

			}
            petGrid.repositionNow = true;
            // The count label is set directly here, not through UpdatePetCount, so the parent
            // panel is not notified.
            petCount.text = (mgr.petTerritoryList.Count - petInBattleTottleCount) + "/" + mgr.petTerritoryList.Count;

		}

		/// <summary>
		/// Matches by pet ID across every slot of the working lineup; this needs currentPetInBattle
		/// to be non-null.
		/// </summary>
		private bool IsPetInBattle(ushort id)
		{
			foreach(KeyValuePair<int,PetTerritoryInfo> pair in currentPetInBattle)
			{
				if(pair.Value != null)
				{
					if(pair.Value.m_petID == id) return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 初始化上阵的精灵（如打开页面时本来已经布阵）
		/// </summary>
		void InitPetInBattle()
		{
            Transform tBtn = null;
            MAPNode info;
			foreach(KeyValuePair<int,PetTerritoryInfo> pair in currentPetInBattle)
			{
                // Slots are looked up by name, so a key with no matching child is skipped. Each
                // slot's stored pet is overwritten, including with null for empty keys.
                tBtn = petBtnParent.Find(pair.Key.ToString());
                if (tBtn == null) continue;
                UICustomDataHolder.Get(tBtn.Find("bg").gameObject).data = pair.Value;
				if(pair.Value != null)
				{
                    // Each non-null pet is expected to have a MAPNode, since its icon and other
                    // fields are read without a check.
                    info = mgr.GetInfoByID(pair.Value.m_petID);
                    UIResourPath.SetAllIcon(ResourceType.Item, tBtn.Find("Icon").GetComponent<UISprite>(), info.Icon.ToString());
                    tBtn.Find("edite").gameObject.SetActive(false);
                    tBtn.Find("bg").GetComponent<UISprite>().spriteName = "PetFrame" + info.Quality;
                    SelectPetTerritoryPanel.SetPetStars(true, info.Star, tBtn.Find("stars"));
                    tBtn.Find("lv/label").GetComponent<UILabel>().text = info.level.ToString();
                    tBtn.Find("lv").gameObject.SetActive(true);
                    tBtn.Find("battle").gameObject.SetActive(true);
				}
			}
            UpdateFight();
		}


		/// <summary>
		/// 重置精灵列表的精灵信息 （还原精灵列表到初始状态）
		/// </summary>
		void ResetPetList()
		{
			petInBattleTottleCount = 0;
			PetTerritoryInfo currentPet;
            bool pop = false;
			if(mgr.petTerritoryList==null) return;
			// Stops at whichever runs out first, the pet list or the grid children. It indexes
			// grid children by position, and the selection comes only from territory use, so pets
			// chosen into slots are unmarked.
			for(int i = 0 ; i < mgr.petTerritoryList.Count && i < petGrid.transform.childCount ; i++)
			{
				currentPet = mgr.petTerritoryList[i];
                pop = isRob ? false : (currentPet.m_territoryID != 0);
                petGrid.transform.GetChild(i).Find("select").gameObject.SetActive(pop);
                petInBattleTottleCount = pop ? petInBattleTottleCount+1 : petInBattleTottleCount;
			}
            petCount.text = (mgr.petTerritoryList.Count - petInBattleTottleCount) + "/" + mgr.petTerritoryList.Count;
		}

		/// <summary>
		/// 重置上阵精灵的信息
		/// </summary>
		void ResetPetInBattle()
		{
			// Empties every slot's stored pet and display, then drops the working dictionary;
			// SetPet rebuilds it later.
			for(int i = 0 ; i < petBtnParent.childCount ; i++)
			{
				GameObject tmp = petBtnParent.GetChild(i).gameObject;
				UICustomDataHolder.Get(tmp.transform.Find("bg").gameObject).data = null;
				tmp.transform.Find("Icon").GetComponent<UISprite>().spriteName = "None";
				tmp.transform.Find("edite").gameObject.SetActive(true);
				tmp.transform.Find("bg").GetComponent<UISprite>().spriteName = "PetFrame0";
                SelectPetTerritoryPanel.SetPetStars(false, 0, tmp.transform.Find("stars"));
                tmp.transform.Find("lv").gameObject.SetActive(false);
				tmp.transform.Find("battle").gameObject.SetActive(false);
			}
            currentPetInBattle = null;
		}
		#endregion


		/// <summary>
		/// Returns true only when no slot in the working lineup is null; an empty dictionary also
		/// counts as full.
		/// </summary>
		private bool IsMax()
		{
			foreach(KeyValuePair<int,PetTerritoryInfo> pair in currentPetInBattle)
			{
				if(pair.Value == null)
				{
					return false;		
				}
			}
			return true;
		}


		/// <summary>
		/// After this call the next SetPet starts from all-empty slots instead of the last saved
		/// lineup.
		/// </summary>
		public void ClearData()
		{
			petInBattle = null;
			currentPetInBattle = null;
		}

		/// <summary>
		/// Template object cloned for each new entry in the pet list.
		/// </summary>
		[SerializeField]GameObject petTmp;
		/// <summary>
		/// 精灵列表的grid
		/// </summary>
		UIGrid petGrid;
		/// <summary>
		/// 战斗力数值
		/// </summary>
		UILabel fightLabel;
		/// <summary>
		/// 上阵精灵数量
		/// </summary>
		UILabel petCount;
		/// <summary>
		/// 一键阵容
		/// </summary>
		[SerializeField]GameObject onekeyBtn;
		/// <summary>
		/// 返回按钮
		/// </summary>
		[SerializeField]GameObject backBtn;
		/// <summary>
		/// 保存按钮
		/// </summary>
		[SerializeField]GameObject saveBtn;
		/// <summary>
		/// 上阵精灵的button那个panel
		/// </summary>
		Transform petBtnParent;
		/// <summary>
		/// Given to each list item's UIDragScrollView so that dragging an item scrolls the list.
		/// </summary>
		UIScrollView petInListScroll;
        GameObject closeBtn;

		#region 释放
		protected override void OnPreDestroy()
		{

		}
		#endregion
	}
}
