/*
 * Drives an equipment crafting panel with three parts: a left list of recipe groups and their
 * sub-entries, a right list of craftable equipment with material slots, and a result overlay with
 * an effect and a tween. OnUIResLoaded caches the UI nodes and builds the left list. Clicking a
 * sub-entry sets Subtype, and UpdateDetail then rebuilds the right side while UpdateRedPoint
 * refreshes the markers. Left list children are told apart by the type of their UIEventListener
 * parameter: an int marks a group header and a double marks a sub-entry. m_equpmentUIDList is
 * shared state: material slots add the UIDs of the bag equipment they reserve, and the make button
 * sends that list and stores cursendinfo, which OpenMask later reads.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Common;
using Network;
using Network.Messages;
using Locale;
using PelnoTra;
using UICommon;
using U3D_Render.Common;
using UniScene;
using Database;
using Goods;

public class MakeEquipsPanel:UIScene
{
    UIScrollView m_leftScrollowView;
    UIScrollView m_rightScrollowView;
	Transform m_LeftitemList;
    Transform m_itemParent;
	UILabel m_itemParentLAb;
	Transform m_LeftitemClone;
	UILabel m_itemCloneLab;
    UILabel m_itemCloneLab_1;
    Transform m_redTrans;

	Transform m_detailTrans;
	Transform m_RightItemClone;

	GameObject m_select;

	UILabel m_NeedMoney;

	Transform m_equimentIcon;
	UILabel m_equipmentName;
	UILabel m_equimentState;
	UILabel m_equipmentLevel;
	UILabel m_equipmentPart;
	UILabel m_equimentExpend;
	Transform m_materialList;
	GameObject m_makeBtn;

    Transform m_MaskPanel;

    /// <summary>
    /// Recipe of the last make request sent. IntiMaskPanel reads its itemid and Quality, so
    /// OpenMask relies on a make click having run first.
    /// </summary>
    Database.CfgItemTinker cursendinfo;
    /// <summary>
    /// Local scale applied to the result effect once it is parented under the mask's vfx node.
    /// </summary>
    public Vector3 vfx_scale = new Vector3(120, 120, 120);

    /// <summary>
    /// Start and end positions of the result item's tween. from_position is also assigned directly
    /// before the tween starts.
    /// </summary>
    public Vector3 from_position = new Vector3(0, -200, 0);
    public Vector3 to_position = new Vector3(0, -50, 0);
    /// <summary>
    /// Duration in seconds shared by the alpha tween and the position tween.
    /// </summary>
    public float item_time = 0.75f;
	protected override void OnUIResLoaded()
	{
		// Every lookup below needs the loaded UI, so before loading the method does nothing.
		if(hasLoaded == false)
		{
			return;
		}
		m_LeftitemList = rootTransform.FindChild("ItemList/Panel/List");
        m_leftScrollowView = rootTransform.FindChild("ItemList/Panel").GetComponent<UIScrollView>();
		m_itemParent = rootTransform.FindChild("ItemList/Parent");
		m_LeftitemClone = rootTransform.FindChild("ItemList/Item");
        m_itemParentLAb = m_itemParent.transform.FindChild("Name").GetComponent<UILabel>();
        m_itemCloneLab_1 = m_LeftitemClone.transform.FindChild("Background/Name").GetComponent<UILabel>();
        m_itemCloneLab = m_LeftitemClone.transform.FindChild("Checkmark/Name").GetComponent<UILabel>();
        m_redTrans = m_LeftitemClone.transform.FindChild("CanMake");

		m_detailTrans = rootTransform.FindChild("Detail/Panel/List");
        m_rightScrollowView = rootTransform.FindChild("Detail/Panel").GetComponent<UIScrollView>();
        m_RightItemClone = rootTransform.FindChild("Detail/ItemClone");
        m_select = rootTransform.FindChild("ItemList/Select").gameObject;
		m_NeedMoney = rootTransform.FindChild("Detail/NeedMoney/Num").GetComponent<UILabel>();
        m_MaskPanel = rootTransform.FindChild("MaskPanel");

        // Clicking the overlay releases the loaded result effect and hides the overlay. vfx is
        // nulled so that a later load callback does not unload it again.
        UIEventListener.Get(m_MaskPanel.gameObject).onClick += (go) =>
        {
            if (vfx != null)
            {
                VFXManager.Instance.Unload(vfx);
                vfx = null;
            }
            m_MaskPanel.gameObject.SetActive(false);
        };

        UIEventListener.Get(m_select).onClick += OnSelectOnClick;
		// The filter flag starts from the toggle's initial state, so the first list build matches
		// what the toggle shows.
		isSelect = m_select.GetComponent<UIToggle>().startsActive;
		InitEquipmentList();
	}
    /// <summary>
    /// Result effect currently held by the panel. It is released when the overlay is clicked or
    /// when a newer load replaces it.
    /// </summary>
    VFXBase vfx;
    public void OpenMask()
    {
        m_MaskPanel.gameObject.SetActive(true);
        IntiMaskPanel();
    }
    void IntiMaskPanel()
    {
        // The effect loads asynchronously. The callback ignores a null result and unloads any
        // earlier effect before keeping the new one, so only the newest effect is held.
        VFXManager.Instance.LoadVFX<VFXffect>("ui/vfx_25_177", true, (_vfx, arrObj) =>
            {
                if (_vfx == null)
                    return;

                if (vfx != null)
                {
                    VFXManager.Instance.Unload(vfx);
                    vfx = null;
                }

                vfx = _vfx;

                _vfx.transform.parent = m_MaskPanel.FindChild("vfx");

                UnityUtils.SetLayerRecursively(_vfx.transform, LayerUtils.UITop, true);
                
                _vfx.transform.localPosition = Vector3.zero;

                _vfx.transform.localScale = vfx_scale;

                _vfx.ResetScale();
                
                _vfx.transform.localEulerAngles = Vector3.one;
            });

        GameObject item = m_MaskPanel.FindChild("Item/item").gameObject;
        UILabel name = m_MaskPanel.FindChild("Item/name").GetComponent<UILabel>();

        Goods.EquipInfo info = null;
        // The overlay item is produced from the recipe stored when the make request was sent.
        info = UICommon.EquipProduced.ProduceEquip(cursendinfo.itemid, cursendinfo.Quality, false);
        // The slot holds a single icon child. The old one is removed immediately so SetEquip
        // builds into an empty slot.
        if (item.transform.childCount != 0)
        {
            GameObject.DestroyImmediate(item.transform.GetChild(0).gameObject);
        }

        GameObject itemicon = UICommon.ItemSet.SetEquip(item, info, false, false);
        Transform transfound = itemicon.transform.Find("ForceSign");
        if (transfound != null)
        {
            transfound.gameObject.SetActive(false);
        }
        Database.Cfgequipment cfginfo = Database.Cfgequipment.Get(cursendinfo.itemid);
        name.text = cfginfo.Name;
        m_MaskPanel.FindChild("Item").transform.position = from_position;

        // Both tweens are reset and reconfigured on every opening, so the animation replays from
        // the start. With the defaults, alpha goes from 0.3 to 1 and position from (0,-200,0) to
        // (0,-50,0) over 0.75 seconds.
        TweenAlpha TA = UnityUtils.RequireComponent<TweenAlpha>(m_MaskPanel.FindChild("Item").gameObject);
        TweenPosition TP = UnityUtils.RequireComponent<TweenPosition>(m_MaskPanel.FindChild("Item").gameObject);
        print(TP.gameObject.activeInHierarchy);
        TA.enabled = true;
        TP.enabled = true;

        TA.ResetToBeginning();
        TP.ResetToBeginning();
        TA.duration = item_time;
        TP.duration = item_time;

        TA.from = 0.3f;
        TA.to = 1;
        TP.from = from_position;
        TP.to = to_position;
        TA.PlayForward();
        TP.PlayForward();
    }

	bool isSelect = false;
	/// <summary>
	/// Flips the level filter and rebuilds the whole left list; see the openlv check in
	/// InitEquipmentList.
	/// </summary>
	void OnSelectOnClick(GameObject go)
	{
		isSelect = !isSelect;
		InitEquipmentList();
	}

	/// <summary>
	/// Recipe groups keyed by group id, refilled by GetMakeEquimentList on each rebuild. Each value
	/// holds the sub-entries of that group.
	/// </summary>
	Dictionary<int, List<Database.CfgItemTinker.MakeEquimentInfo>> dataGroup;

	// init the left Item list and default select the first
	public void InitEquipmentList()
	{
		// Rebuilds the left list from scratch and then selects and shows the first sub-entry.
		if(hasLoaded == false)
		{
			
			return;
		}
		// Old rows are detached and destroyed first, so child indices restart at zero and stay in
		// step with the index counter below.
		DestroyAllChild(m_LeftitemList);

		Database.CfgItemTinker.GetMakeEquimentList(1, out dataGroup);
        List < List<int >> dataIndex = new List<List<int>>();
		List<int> keyList = new List<int>();
		foreach(KeyValuePair<int, List<Database.CfgItemTinker.MakeEquimentInfo>> child in dataGroup)
		{
			keyList.Add(child.Key);
		}
	    // Sorting the keys fixes the group order whatever order the dictionary yields.
	    keyList.Sort();

		for(int i = 0; i < keyList.Count; ++i)
		{
			List<int> indexlist = new List<int>();
			for(int j = 0; j < dataGroup[keyList[i]].Count; ++j)
			{
                indexlist.Add(dataGroup[keyList[i]][j].m_index);
			}
            dataIndex.Add(indexlist);
		}

		// index counts every child added to the left list. Because of that, a header's int
		// parameter equals its own child index, and UpdateShowSub relies on this.
		int index = 0;

		if(keyList != null)
        {
            var scene = WorldState.activeScene;
            var playerlv = scene.GetLocalPlayer().GetProp_Level();

			for(int i = 0; i < keyList.Count; ++i)
			{
				List<int> indexlist = new List<int>();

				for(int j = 0; j < dataGroup[keyList[i]].Count; ++j )
				{
					indexlist.Add(dataGroup[keyList[i]][j].m_index);
				}
				
				// The header label is written on the template before cloning, so each clone copies
				// the group name of the group's first sub-entry.
				List<Database.CfgItemTinker> templist = Database.CfgItemTinker.GetSuitList(indexlist[0]);
				m_itemParentLAb.text = templist[0].subgroupname;

				GameObject tempgo = NGUITools.AddChild(m_LeftitemList.gameObject, m_itemParent.gameObject);
                tempgo.GetComponent<UIToggle>().startsActive = true;
				if(tempgo != null)
				{
					tempgo.name = "p_" + keyList[i].ToString();
					// Headers are tagged with an int parameter. Sub-entries below get a double
					// parameter instead.
					UIEventListener.Get(tempgo).parameter = index++;
					UIEventListener.Get(tempgo).onClick = UpdateShowSub;
				}
				for(int j = 0; j < indexlist.Count; ++j)
				{
					// A sub-entry is listed only when at least one of its equipment passes the
					// career check.
					var caninshow = false;
					for(var index1 = 0; index1 < dataGroup[keyList[i]][j].m_equimentList.Count; index1++)
					{
						Database.CfgItemTinker temp = dataGroup[keyList[i]][j].m_equimentList[index1];
						if(ItemCheck.CheckEquipCareer(temp.Occupation) == true)
						{
							caninshow = true;
						}
					}
					
					templist = Database.CfgItemTinker.GetSuitList(indexlist[j]);
					
                    if (templist[0].openlv <= playerlv)
                    {
                        // With the filter on, entries more than 19 levels below the player are
                        // hidden. For example, openlv 20 is skipped at player level 40 (39 < 40)
                        // but kept at level 39.
                        if (templist[0].openlv + 19 < playerlv && isSelect == true)
                            continue;
                        
					    if(templist != null)
					    {
						    if(caninshow == true)
						    {
                                // Labels and the CanMake marker are set on the template before
                                // cloning. The marker is visible (scale one) when
                                // GetNoEnoughMaterialList returns true.
                                m_itemCloneLab_1.text = templist[0].Sub_Groupname;
							    m_itemCloneLab.text = templist[0].Sub_Groupname;
							    m_redTrans.localScale = ( ResourceMakeManager.GetNoEnoughMaterialList(templist) ? Vector3.one : Vector3.zero );
							    tempgo = NGUITools.AddChild(m_LeftitemList.gameObject, m_LeftitemClone.gameObject);
							    // index is 1 only right after the first header that stays in the
							    // list, so only the first sub-entry listed is switched on.
							    if(index == 1 && tempgo != null)
							    {
								    tempgo.GetComponent<UIToggle>().SetValue(true);
							    }
							    if(tempgo != null)
							    {
								    tempgo.name = templist[0].id.ToString();
								    // The suit index is boxed as a double. Other methods use that
								    // type to tell sub-entries apart from int-tagged headers.
								    UIEventListener.Get(tempgo).parameter = (double)indexlist[j];
								    UIEventListener.Get(tempgo).onClick = UpdateDetailOnClick;
								    tempgo.SetActive(true);
								    index++;
							    }
							
						    }
					    }
                    }
				}//for j
				// If tempgo still holds the header, the group added no sub-entries. The header is
				// then the last child at index-1, so it is removed at once and index steps back,
				// keeping child indices consistent.
				if(UIEventListener.Get(tempgo).parameter is int)
				{
					GameObject.DestroyImmediate(m_LeftitemList.GetChild(--index).gameObject);
				}
			}
			m_LeftitemList.GetComponent<UIGrid>().Reposition();
		}
        m_leftScrollowView.ResetPosition();
        // Opens the detail view for the first sub-entry, then syncs the markers.
        SetLeftListFristShow();
        UpdateRedPoint();
	}

    /// <summary>
    /// Shows details for the first double-tagged child and skips headers. If there are no
    /// sub-entries, the right side is left unchanged.
    /// </summary>
    void SetLeftListFristShow()
    {
        for (int i = 0; i < m_LeftitemList.childCount; i++)
        {
            if (UIEventListener.Get(m_LeftitemList.GetChild(i).gameObject).parameter is double)
            {
                m_LeftitemList.GetChild(i).gameObject.GetComponent<UIToggle>().startsActive = true;
                UpdateDetailOnClick(m_LeftitemList.GetChild(i).gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Walks the left list in order. It sets each sub-entry's CanMake marker and gives each
    /// header's marker the OR of its sub-entries' markers. A header's result is applied when the
    /// next header or the last child is reached. Example: for children H0, A (on), B (off), H1, C
    /// (off), H0 is shown at H1 and H1 stays hidden at C.
    /// </summary>
    bool UpdateRedPoint()
    {
        bool flag = false;
        bool falgchild = false;
        Transform Logo = null;
        for (int i = 0; i < m_LeftitemList.childCount; i++)
        {
            
            if (UIEventListener.Get(m_LeftitemList.GetChild(i).gameObject).parameter is double)
            {
                int index = (int)(double)UIEventListener.Get(m_LeftitemList.GetChild(i).gameObject).parameter;
                List<Database.CfgItemTinker> templist = Database.CfgItemTinker.GetSuitList(index);

                Transform CanMake = m_LeftitemList.GetChild(i).FindChild("CanMake");
                bool canmakeflag = ResourceMakeManager.GetNoEnoughMaterialList(templist);
                CanMake.localScale = (canmakeflag ? Vector3.one : Vector3.zero);
                if (canmakeflag == true)
                {
                    falgchild = true;
                }
            }
            // Reaching a header closes the previous group's marker and starts collecting for this
            // header.
            if(UIEventListener.Get(m_LeftitemList.GetChild(i).gameObject).parameter is int)
            {
                if (Logo != null)
                {
                    if (falgchild == true)
                    {
                        Logo.localScale = Vector3.one;
                    }
                    else
                    {
                        Logo.localScale = Vector3.zero;
                    }
                }
                falgchild = false;
                Logo = m_LeftitemList.GetChild(i).FindChild("CanMake");
            }

            // The last group has no header after it, so its marker is set when the final child is
            // reached.
            if(i == m_LeftitemList.childCount - 1)
            {
                if (Logo != null)
                {
                    if (falgchild == true)
                    {
                        Logo.localScale = Vector3.one;
                    }
                    else
                    {
                        Logo.localScale = Vector3.zero;
                    }
                }
            }
            
        }
        return flag;
    }


	/// <summary>
	/// Unparenting before Destroy matters. Destroy is deferred to the end of the frame, so without
	/// it childCount would never drop and the loop would not end.
	/// </summary>
	void DestroyAllChild(Transform trans)
	{
		if(trans == null)
		{
			return;
		}
		for(;trans.childCount > 0; )
		{
			Transform child = trans.GetChild(0);
			child.parent = null;
			GameObject.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Shows or hides the sub-entries after a header to match its toggle, stopping at the next
	/// int-tagged header. The header's parameter is its child index, so the scan starts right after
	/// it.
	/// </summary>
	void UpdateShowSub(GameObject go)
	{
		Transform parent  = go.transform.parent;
		int parenttype = (int)UIEventListener.Get(go).parameter;
		UIToggle toggle = go.transform.GetComponent<UIToggle>();
		bool curstate = toggle.value;
		for(int i = parenttype + 1; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			GameObject tempobject = child.gameObject;
			string childname = tempobject.name;
			if(UIEventListener.Get(tempobject).parameter is int)
			{
				break;
			}
			tempobject.SetActive(curstate);
		}

		// Repositioning closes the gaps left by hidden rows.
		UIGrid grid = parent.GetComponent<UIGrid>();
		if(grid != null)
		{
			grid.Reposition();
		}



	}



	void UpdateDetailOnClick(GameObject go)
	{
		// Only sub-entries route here, so the double parameter is cast back to the suit index.
		Subtype = (int)(double)UIEventListener.Get(go).parameter;

		UpdateDetail();
	}

	int Subtype;

	public void UpdateDetail()
	{
		var scene = WorldState.activeScene;
		// The gold label shows the player's gold, formatted by GetStrNum with argument 4.
		m_NeedMoney.text = UICommon.UIData.GetStrNum((ulong)scene.GetLocalPlayer().props.GetBaseProp<int>(RolebaseAttribute.Gold), 4);

		DestroyAllChild(m_detailTrans);
		// Clearing the reserved UIDs before the rebuild lets the material slots pick bag equipment
		// afresh. SetEquipInfo adds to this list, and GetEquipInBag skips UIDs already in it.
		m_equpmentUIDList.Clear();
		List<Database.CfgItemTinker> group = null;
		group = Database.CfgItemTinker.GetSuitList(Subtype);
		if(group != null && group.Count > 0)
		{
			for(var index = 0; index < group.Count; index++)
			{
				if(ItemCheck.CheckEquipCareer(group[index].Occupation) == true)
				{
					UpdateDetailList(group[index]);
				}
			}
            m_detailTrans.GetComponent<UIGrid>().Reposition();
            m_rightScrollowView.ResetPosition();
		}

        UpdateRedPoint();
	}
	/// <summary>
	/// UIDs of bag equipment reserved by the material slots of every row in the current detail
	/// view. This list is passed with each make request.
	/// </summary>
	List<ulong> m_equpmentUIDList = new List<ulong>();
	void UpdateDetailList(Database.CfgItemTinker item)
	{
		GameObject go = NGUITools.AddChild(m_detailTrans.gameObject, m_RightItemClone.gameObject);
		
		if(go == null)
		{
			return;
		}

		// These fields are reassigned for each row built, so after a rebuild they refer to the
		// last row.
		m_equimentIcon = go.transform.FindChild("Equiment");
		m_equipmentName = go.transform.FindChild("Name").GetComponent<UILabel>();
		m_equimentState = go.transform.FindChild("State").GetComponent<UILabel>();
		m_equipmentLevel = go.transform.FindChild("Level").GetComponent<UILabel>();
		m_equipmentPart = go.transform.FindChild("Part").GetComponent<UILabel>();
		m_equimentExpend = go.transform.FindChild("Expend").GetComponent<UILabel>();
		m_equimentExpend.gameObject.SetActive(false);
		m_materialList = go.transform.FindChild("Item");
		m_makeBtn = go.transform.FindChild("Make").gameObject;

		Goods.EquipInfo equip = null;


	
		equip = UICommon.EquipProduced.ProduceEquip(item.itemid, item.Quality, false);

		// requisite info

		Database.Cfgequipment equipData = Database.Cfgequipment.Get(item.itemid);



		GameObject equipicon = UICommon.ItemSet.SetEquip(m_equimentIcon.gameObject, equip, false, false);
		if(equipicon != null )
		{
			Transform transfound = equipicon.transform.Find("ForceSign");
			if (transfound != null)
			{
				transfound.gameObject.SetActive(false);
			}

			equipicon.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0);



            // Marks the preview as a craft result before showing tips for it.
            UIEventListener.Get(equipicon).onClick = (_go) =>
                {
                    equip.isMakeEquip = true;
                    Singleton<BaseTips>.Instance.TipsPanelShow(equip, equipicon);
                };

		}
		if(equipData != null)
		{
			m_equipmentName.text = equipData.Name;
			m_equipmentName.color = Goods.GoodsValue.GetColor(equipData.QualityType);
			m_equipmentLevel.text = equipData.EquipLevel.ToString();
			m_equipmentPart.text = Singleton<EquipRefiningManager>.Instance.GetNamebyType(equipData.Type);
		}
		// The State label appears when an item with this ID sits in the equip bag, equip storage
		// or worn slots.
		if(BackpackInfoManager.Instance.GetGoodsByID(Goods.ContainerType.Item_Location_Equip_Bag, (uint)equipData.ID) != null
			|| BackpackInfoManager.Instance.GetGoodsByID(Goods.ContainerType.Item_Location_Equip_Storage, (uint)equipData.ID) != null
			|| BackpackInfoManager.Instance.GetGoodsByID(Goods.ContainerType.Item_Location_Dress, (uint)equipData.ID) != null)
		{
			m_equimentState.gameObject.SetActive(true);
		}
		else
		{
			m_equimentState.gameObject.SetActive(false);
		}

		int materialIndex = 0;
		// payItem and NeedItem are read in parallel by i. A negative payItem id marks a cost shown
		// in the Expend label. Other ids fill the material slots in order, and materialIndex
		// advances only when a slot was filled. Ids below 30000 are handled as items and the rest
		// as equipment.
		for(int i = 0;i<item.payItem.Length; i++)
		{
			if(item.payItem[i][0] < 0)
			{
				m_equimentExpend.gameObject.SetActive(true);
				m_equimentExpend.text = item.payItem[i][1].ToString();
			}
			else
			{
				Cfgitem itemData = Cfgitem.Get(item.payItem[i][0]);
				if(item.NeedItem[i].id < 30000)
				{
					bool ifShow = SetItemInfo(m_materialList.GetChild(materialIndex), item.NeedItem[i]);
					if(ifShow == true)
					{
						materialIndex++;
					}		
				}
				else
				{
					bool ifShow = SetEquipInfo(m_materialList.GetChild(materialIndex), item.NeedItem[i],null);
					if(ifShow == true)
					{
						materialIndex++;
					}
				}
			}
		}

		// If materials are missing, the handler prompts and jumps to the source of the first
		// missing id. Otherwise it sends one combine request with this recipe id and the reserved
		// UIDs, and remembers the recipe for OpenMask.
		UIEventListener.Get(m_makeBtn).onClick = (_go) =>
			{
			    if (item != null)
			    {
			        List<int> missingMaterial = null;
			        ResourceMakeManager.GetNoEnoughMaterialId(item.NeedItem, out missingMaterial);
			        if (missingMaterial != null && missingMaterial.Count > 0)
			        {
			            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt,
			                                                 TextManager.GetText_S(TextDef.prompt_materialNotEnough),
			                                                 null, null, 0, MsgPriority.Low, true, true);
			            ItemJumpPanel.ItemJump(missingMaterial[0], new UIPanelName[] {UIPanelName.ResourceMakePanel});
			            return;
			        }

			        var package = new U2GS_EqupmentCombin();
			        package.m_combinID = (uint) item.id;
			        package.m_combinNum = 1;
			        package.m_equpmentUIDList = m_equpmentUIDList;
                    cursendinfo = item;
			        Networker.Instance.SendMessage(package);
			    }
			};
	}
	// set the equipment used for making
	bool SetEquipInfo(Transform parent, Database.Materialcost itemMaterial, Goods.EquipInfo info)
	{
		// Fills one equipment material slot. With no info given, it reserves a bag piece with this
		// ID that no slot has reserved yet. If none exists, it builds a placeholder and the button
		// offers a jump to obtain one. Returns true only when the equipment config is found.
		bool ifSet = false;
		if(info == null)
		{
			info = GetEquipInBag(itemMaterial.id);
		}
		var inBag = true;
		if(info == null)
		{
			info = UICommon.EquipProduced.ProduceEquip(itemMaterial.id, -1, true);
			inBag = false;
		}
		else 
		{
			if(m_equpmentUIDList.Contains(info.m_uid) == false)
				m_equpmentUIDList.Add(info.m_uid);
		}
		

		Database.Cfgequipment equipData = Database.Cfgequipment.Get(itemMaterial.id);

		if(equipData != null)
		{

			// The icon is built from the config's quality rather than from the reserved piece, so
			// every slot of this ID looks the same.
			Goods.EquipInfo itemequip = UICommon.EquipProduced.ProduceEquip(equipData.ID, equipData.QualityType, false);
			GameObject itemicon = UICommon.ItemSet.SetEquip(parent.gameObject, itemequip, false, false);

			UILabel labelNutmerRequired = parent.FindChild("Label").GetComponent<UILabel>();
            // Equipment slots show no count, so the label is emptied.
            labelNutmerRequired.text = "";



			GameObject ready_to_set_equipment_obj = parent.FindChild("Btn").gameObject;
			ready_to_set_equipment_obj.SetActive(true);

			labelNutmerRequired.gameObject.SetActive(true);
			if(itemicon != null)
			{
				itemicon.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f);
				itemicon.transform.localScale = Vector3.one;
				UIEventListener.Get(itemicon).onClick = (_go) => 
				{
						Singleton<BaseTips>.Instance.TipsPanelShow(itemequip, itemicon);
				};
			}
			if(inBag == true)
			{
				ready_to_set_equipment_obj.transform.FindChild("Label").GetComponent<UILabel>().text 
				= TextManager.GetText_S(TextDef.common_Prompt_Replace);

				// Replace opens a picker listing the unreserved bag pieces of this ID. The
				// callback drops this slot's icon and reservation, then rebuilds the slot with the
				// chosen piece, which reserves that piece's UID.
				UIEventListener.Get(ready_to_set_equipment_obj).onClick = delegate(GameObject _go)
				{


					// if has assigned a equip 
					EquipInfoDel callback = (Goods.EquipInfo _info) => {
						if(itemequip != null)
						{
							GameObject.DestroyImmediate(itemicon);
						}
						// _info is the new assigned equip
						if(m_equpmentUIDList.Contains(info.m_uid) == true)
							m_equpmentUIDList.Remove(info.m_uid);
						SetEquipInfo(parent, itemMaterial, _info);


					};
					//   call assignequippanel
					Singleton<SinglePanelMgr>.Instance.EquipSelectpanel(callback, SelectType.OtherEquips, GetCanReplaceEquip(itemMaterial.id));
				};
			}
			else
			{
				ready_to_set_equipment_obj.transform.FindChild("Label").GetComponent<UILabel>().text 
				= TextManager.GetText_S(TextDef.common_Prompt_Get);

				UIEventListener.Get(ready_to_set_equipment_obj).onClick = (_go) =>
				{
					//跳转获取界面
					ItemJumpPanel.ItemJump(itemMaterial.id,new UIPanelName[]{UIPanelName.ResourceMakePanel});
				};


			}
			ifSet = true;
		    
		}
		return ifSet;
	}

	// set the item to make equips
	bool SetItemInfo(Transform parent, Database.Materialcost itemMaterial)
	{

		// Fills one item material slot and returns true only when an icon was created. When
		// SetMaterial returns true, the button offers a jump to obtain the item. Otherwise the
		// button is hidden.
		bool ifSet = false;
        {
            {

                var itemicon = ItemSet.SetItem(parent.gameObject, itemMaterial.id, 0, true);
      






                UILabel labelNutmerRequired = parent.FindChild("Label").GetComponent<UILabel>();

                var ready_to_set_material_obj = parent.FindChild("Btn").gameObject;
                ready_to_set_material_obj.SetActive(true);
               
				labelNutmerRequired.gameObject.SetActive(true);
				
				if(itemicon != null)
				{
					itemicon.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 0f);
					itemicon.transform.localScale = Vector3.one;
					UIEventListener.Get(itemicon).onClick = (_go) =>
					{
						Singleton<BaseTips>.Instance.TipsPanelShow(itemMaterial.id, itemicon, true);
					};
                    var has_material = UILabelTool.SetMaterial(labelNutmerRequired, itemMaterial.id, itemMaterial.needNum);


                    if(has_material == true)
					{
						ready_to_set_material_obj.transform.FindChild("Label").GetComponent<UILabel>().text 
						= TextManager.GetText_S(TextDef.common_Prompt_Get);
						
		
					
                    UIEventListener.Get(ready_to_set_material_obj).onClick = (_go) =>
						{
							//跳转获取界面
							ItemJumpPanel.ItemJump(itemMaterial.id,new UIPanelName[]{UIPanelName.ResourceMakePanel});
						};
					}
					else
					{
						ready_to_set_material_obj.SetActive(false);
					}
					ifSet = true;
				}
			}

        }
		return ifSet;
	}

    /// <summary>
    /// Lists the bag equipment with this ID whose UID is not reserved, so the picker offers only
    /// free pieces.
    /// </summary>
    protected List<EquipInfo> GetCanReplaceEquip(int id)
    {
        List<EquipInfo> equipList = new List<EquipInfo>();

        List<EquipInfo> equipUseList = Goods.BackpackInfoManager.Instance.GetEquipListById(id);
        for (int i = 0; i < equipUseList.Count; i++)
        {
            if (equipUseList[i] != null && m_equpmentUIDList.Contains(equipUseList[i].m_uid) == false)
            {
                equipList.Add(equipUseList[i]);
            }
        }
        return equipList;
    }

    /// <summary>
    /// Returns the last unreserved bag piece with this ID in list order. Returns null when none
    /// exist or all are reserved.
    /// </summary>
    protected EquipInfo GetEquipInBag(int id)
    {
        EquipInfo res = null;
        List<EquipInfo> equipUseList = Goods.BackpackInfoManager.Instance.GetEquipListById(id);
        for (int i = 0; i < equipUseList.Count; i++)
        {
            if (equipUseList[i] != null && m_equpmentUIDList.Contains(equipUseList[i].m_uid) == false)
            {
                res = equipUseList[i];
            }
        }
        return res;
    }
}
