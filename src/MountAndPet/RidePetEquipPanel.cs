/*
 * Builds and drives a pet equipment upgrade panel. It lists every item in
 * MAndPManager.Instance.EquipList as a cloned row, shows the selected item's attributes at its
 * current and next level along with the currency cost of the next level, and sends U2GS_PetStr
 * requests to raise levels. OnUIResLoaded must run before anything else: it resolves the child
 * transforms, wires the buttons, fills the lists and subscribes NotifyPetStrAck, and OnDestroy
 * removes that subscription. Selection is shared through m_curEquip, m_curSelectedEquip and
 * currentIndex. DisplayStuffUI caches the cost in m_stuffID, m_stuffNumber and m_stuffNumberAll
 * for the button handlers. The one-key flow walks the list using index and m_isNewRound, split
 * between OnekeyUpdate and ContinuOnekeyUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Messages;
using PelnoTra;
using Common;
using Locale;
using UICommon;
using Goods;

namespace MountAndPet
{
	/// <summary>
	/// 宠物装备面板
	/// </summary>
	public class RidePetEquipPanel : MonoBehaviour
	{
		/// <summary>
		/// 特效路径
		/// </summary>
		public static string EffectPath = "ui/vfx_25_38";
		
		/// <summary>
		/// 属性list
		/// </summary>
		private Transform m_list;
		
		/// <summary>
		/// 属性node
		/// </summary>
		private Transform m_node;
		
		/// <summary>
		/// 第一个节点Y值
		/// </summary>
		private float m_firstNodeY;
		
		/// <summary>
		/// 升级按钮
		/// </summary>
		private Transform m_buttonUp;
		
		/// <summary>
		/// 升级按钮精灵
		/// </summary>
		private UISprite m_buttonUpSprite;
		
		/// <summary>
		/// 升级按钮碰撞器
		/// </summary>
		private BoxCollider m_buttonUpBox;
		
		/// <summary>
		/// 一键升级按钮
		/// </summary>
		private Transform m_buttonUpAKey;
		/// <summary>
		/// Tinted white or grey by SetUpBtnState, always together with the single upgrade button.
		/// </summary>
		private UISprite m_buttonUpAKeySprite;
		/// <summary>
		/// Disabled along with the grey tint so the greyed button receives no clicks.
		/// </summary>
		private BoxCollider m_buttonUpAKeyBox;
		
		/// <summary>
		/// 花费
		/// </summary>
		private Transform m_stuff;
		
		/// <summary>
		/// 花费值
		/// </summary>
		private UILabel m_stuffValue;
		
		/// <summary>
		/// 花费材料图标
		/// </summary>
		private UISprite m_stuffIcon;
		
		/// <summary>
		/// 装备list
		/// </summary>
		private Transform m_listEquip;
		
		/// <summary>
		/// 装备node
		/// </summary>
		private Transform m_nodeEquip;
		
		/// <summary>
		/// 第一个节点Y值
		/// </summary>
		private float m_firstNodeEquipY;
		
		/// <summary>
		/// 临时装备object
		/// </summary>
		private GameObject m_curSelectedEquip;
		
		/// <summary>
		/// 临时装备
		/// </summary>
		private PetEquipInfo m_curEquip;
		
		/// <summary>
		/// 拥有材料数量
		/// </summary>
		private int m_stuffNumberAll;
		
		/// <summary>
		/// 材料数量
		/// </summary>
		private int m_stuffNumber;
		
		/// <summary>
		/// 材料ID
		/// </summary>
		private int m_stuffID;

		
		// 装备ui
		private Transform m_EquipPanel;	
		/// <summary>
		/// Not referenced in this class; its values 0 and 1 match the m_type literals written into
		/// U2GS_PetStr (0 by the single and one-key handlers, 1 by OnButtonUpdateAKey).
		/// </summary>
		public enum PetUpdateType
		{
			Normal = 0,
			AKey = 1,
		}
		
		// 特效容器
		private UniScene.VFX.BindVFXContainer m_vfxCont;
		
		/// <summary>
		/// Popup opened by OnSelectedEquip and hidden by the close button handler set in
		/// OnUIResLoaded.
		/// </summary>
		private GameObject ContentObj;
		private UILabel equipName;
		private GameObject closeContent;
			
		/// <summary>
		/// Parsed from the clicked row's name, which DisplayEquip sets to the item's position in
		/// EquipList, so it doubles as a list index.
		/// </summary>
		private int currentIndex = 0;//当前选中
		/// <summary>
		/// Position reached by the one-key walk; ContinuOnekeyUpdate advances it and it is reset to
		/// 0 whenever the walk ends.
		/// </summary>
		private int index = 0;//装备遍历时的当前idndex

		/// <summary>
		/// When true, OnekeyUpdate sends without asking again; the confirm button and
		/// ContinuOnekeyUpdate set it, and the end of a walk clears it.
		/// </summary>
		private bool isOnekeyUpdate = false;//一键升级
		private int onekeyCostID = 0;//升级消耗金币类型

		/// <summary>
		/// When true, OnekeyUpdate scans from 0 instead of currentIndex; only ContinuOnekeyUpdate
		/// writes it, so it stays set until a later call passes false.
		/// </summary>
		private bool m_isNewRound = false;
		
		public void OnUIResLoaded()
		{
			// 基本信息
			m_EquipPanel = transform.Find("Anchor/Offset/EquipPanel");
			// Every Find below assumes this fixed hierarchy; a missing path yields null and the
			// following access throws.
			m_EquipPanel.gameObject.SetActive(true);
			
			// 升级品质列表
			m_listEquip = m_EquipPanel.Find("Equip");
			// Row "0" is the template that DisplayEquip clones; its starting Y is kept in
			// m_firstNodeEquipY.
			m_nodeEquip = m_EquipPanel.Find("Equip/0");
			m_firstNodeEquipY = m_nodeEquip.localPosition.y;
			
			// 属性列表
			m_list = m_EquipPanel.Find("Content/Attribute/List");
			m_node = m_EquipPanel.Find("Content/Attribute/List/0");
			// The attribute template's Y is the top from which DisplayAttribute stacks its rows
			// downward.
			m_firstNodeY = m_node.localPosition.y;
			
			// 花费
			m_stuff = m_EquipPanel.Find("Content/Attribute/Stuff");
			m_stuffValue = m_stuff.Find("Value").GetComponent<UILabel>();
			m_stuffIcon = m_stuff.Find("Icon").GetComponent<UISprite>();
			
			// 升级按钮
			m_buttonUp = m_EquipPanel.Find("Content/Attribute/ButtonUpdate");
			m_buttonUpSprite = m_buttonUp.GetComponent<UISprite>();
			m_buttonUpBox = m_buttonUp.GetComponent<BoxCollider>();
			
			
			// 一键升级按钮
			m_buttonUpAKey = m_EquipPanel.Find("Content/Attribute/ButtonUpdateAKey");
			m_buttonUpAKeySprite = m_buttonUpAKey.GetComponent<UISprite>();
			m_buttonUpAKeyBox = m_buttonUpAKey.GetComponent<BoxCollider>();
			
			
			UIEventListener.Get(m_buttonUp.gameObject).onClick += this.OnButtonUpdate;
			UIEventListener.Get(m_buttonUpAKey.gameObject).onClick += this.OnekeyUpdate;
		
			// 内容弹出框
			ContentObj = transform.Find("Anchor/Offset/EquipPanel/Content").gameObject;
			equipName = transform.Find("Anchor/Offset/EquipPanel/Content/Attribute/Title/Label").GetComponent<UILabel>();
			closeContent = transform.Find("Anchor/Offset/EquipPanel/Content/Attribute/close").gameObject;
			// Plain assignment replaces any click handler already on the close button rather than
			// adding to it.
			UIEventListener.Get(closeContent).onClick = delegate(GameObject o){
				ContentObj.SetActive(false);
			};
			
			// Hidden until OnSelectedEquip shows it for a selected row; at this point m_curEquip
			// is still null, so the displays below show no attributes and leave the cost labels
			// unchanged.
			m_buttonUp.gameObject.SetActive(false);
			
			
			
			// 填充文字
			FillString();
			
			// 显示物品
			DisplayEquip();
			
			// 显示属性
			DisplayAttribute();
			
			// 显示升级花费
			DisplayStuffUI();
			
			
			// From here on each upgrade acknowledgement refreshes the panel through
			// NotifyPetStrAck; OnDestroy removes the handler.
			Game.Sig.MountAndPet.slot_PetStrAck += this.NotifyPetStrAck;
					
		}
		
		void Update()
		{
			// Forces the equipment panel back on every frame if anything deactivated it.
			if(!m_EquipPanel.gameObject.activeSelf)
				m_EquipPanel.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// 填充文字
		/// </summary>
		void FillString()
		{
			m_buttonUpAKey.Find("Name").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.MountAndPet_upEquipLevelAKey);

		}
		
		/// <summary>
		/// 显示装备
		/// </summary>
		void DisplayEquip()
		{
			// Reuses rows named "0", "1", … and clones the template only when a row with that name
			// does not exist yet.
			List<PetEquipInfo> equipList = MAndPManager.Instance.EquipList;
			
			int rowIndex = 0;
			
			// The template itself is row "0", so the first item finds it and reactivates it below.
			m_nodeEquip.gameObject.SetActive(false);
			
			// A null list produces no rows; rows left over from a longer earlier list are not
			// hidden here.
			for (int i=0; equipList != null && i<equipList.Count; i++)
			{
				PetEquipInfo data = equipList[i];
				
				Transform node = m_listEquip.Find(rowIndex.ToString());
				
				if (node == null)
				{
					GameObject clone = GameObject.Instantiate(m_nodeEquip.gameObject);
					
					node = clone.transform;
					
					node.name = rowIndex.ToString();
					
					// Reparenting keeps the world scale, so the local scale is reset to one
					// afterwards.
					node.parent = m_listEquip;
					
					node.localScale = Vector3.one;
				}
				
				node.gameObject.SetActive(true);
				
				// The item is stored on the row so that click handlers and CheckLevelUp can read
				// it back.
				UICustomDataHolder.Get(node.gameObject).data = data;
				
				if (UIEventListener.Get(node.gameObject) != null)
					UIEventListener.Get(node.gameObject).onClick = OnSelectedEquip;
				
				node.Find("Selected").gameObject.SetActive(false);
				
				UpdateEquipOne(data, node);
				
				rowIndex += 1;
			}
			
			// The UIGrid lays out the equipment rows; unlike the attribute list, no manual Y is
			// set.
			m_listEquip.GetComponent<UIGrid>().Reposition();
			
			// 检查可升级
			CheckLevelUp();
		}
		
		/// <summary>
		/// 选择了装备
		/// </summary>
		/// <param name="obj"></param>
		void OnSelectedEquip(GameObject obj)
		{
			
			bool material = false;
			// Clicking the row that is already selected skips the recalculation, but it still
			// re-highlights the row and reopens the popup.
			if (m_curSelectedEquip == null || obj!=m_curSelectedEquip)
			{
				m_curEquip = UICustomDataHolder.Get(obj).data as PetEquipInfo;
				DisplayAttribute();
				material = DisplayStuffUI();
				
				
				// Upgrade is allowed only when the level is below both the role level and the
				// configured maximum, and the currency is sufficient. Example: role level 30, item
				// level 30 → disabled whatever is owned.
				SetUpBtnState(m_curEquip.m_equipLv >= LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) 
					|| m_curEquip.m_equipLv >= Database.CfgpetEquipmentLevel.maxLevel ? false : material);
			}
			
			// Moves the "Selected" highlight from the previously chosen row to the new one.
			if (m_curSelectedEquip != null)
				m_curSelectedEquip.transform.Find("Selected").gameObject.SetActive(false);
			
			m_curSelectedEquip = obj;
			
			if (m_curSelectedEquip != null)
				m_curSelectedEquip.transform.Find("Selected").gameObject.SetActive(true);

			m_buttonUp.gameObject.SetActive(m_curSelectedEquip != null);
			
			CheckStuffShow();
			
			currentIndex = int.Parse(obj.name);

			// With no config entry the title is empty and coloured as quality 0.
			Database.CfgpetEquipment data = Database.CfgpetEquipment.Get(m_curEquip.m_equipID);
			equipName.text = data!=null?data.Name:"";
			equipName.color = Goods.GoodsValue.GetColor(data!=null?data.quality:0);
			ContentObj.SetActive(true);

		}

		/// <summary>
		/// Both upgrade buttons always share one state.
		/// </summary>
		void SetUpBtnState(bool canUp)
		{
			if (canUp)
			{
				m_buttonUpSprite.color = Color.white;
				m_buttonUpBox.enabled = true;
				m_buttonUpAKeySprite.color = Color.white;
				m_buttonUpAKeyBox.enabled = true;
			}
			else
			{
				m_buttonUpSprite.color = Color.grey;
				m_buttonUpBox.enabled = false;
				m_buttonUpAKeySprite.color = Color.grey;
				m_buttonUpAKeyBox.enabled = false;
			}
		}
		
		/// <summary>
		/// 检查可升级
		/// </summary>
		void CheckLevelUp()
		{
			// Visits every child, the template included; children that carry no PetEquipInfo are
			// skipped.
			for (int i=0; i<m_listEquip.childCount; i++)
			{
				PetEquipInfo data = UICustomDataHolder.Get(m_listEquip.GetChild(i).gameObject).data as PetEquipInfo;
				
				if (data != null)
				{
					Transform markNode = m_listEquip.GetChild(i).Find("Mark");
					
					if (markNode != null)
					{
						// Capped items hide the mark; for the others the mark means the owned
						// currency covers the next level.
						if (data.m_equipLv >= LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) 
							|| data.m_equipLv >= Database.CfgpetEquipmentLevel.maxLevel)
						{
							markNode.gameObject.SetActive(false);
						}
						else
						{
							int needStuff = 0;
							int ownStuff = 0;
							int stuffID = 0;
							// When no next-level config exists, need and own both stay 0, so the
							// mark shows.
							CalNeedAndOwnStuff(data, out needStuff, out ownStuff, out stuffID);
							
							markNode.gameObject.SetActive(ownStuff>=needStuff);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// 计算材料需求以及拥有
		/// </summary>
		/// <param name="equipInfo"></param>
		/// <param name="needStuff"></param>
		/// <param name="ownStuff"></param>
		/// <param name="stuffID"></param>
		public static void CalNeedAndOwnStuff(PetEquipInfo equipInfo, out int needStuff, out int ownStuff, out int stuffID)
		{
			// Every output defaults to 0, which covers a null item, a missing level config or a
			// malformed cost entry.
			needStuff = 0;
			ownStuff = 0;
			stuffID = 0;
			
			if (equipInfo != null)
			{
				// Costs come from the config of the level after the current one. Example: level 4
				// reads level 5, whose first coin entry {currency id, amount} gives stuffID and
				// needStuff.
				Database.CfgpetEquipmentLevel equipLevel = Database.CfgpetEquipmentLevel.Get(
						equipInfo.m_equipLv+1);
				
				if ((equipLevel != null) && (equipLevel.coin != null))
				{
					if (equipLevel.coin.Length > 0)
					{
						int[] data = equipLevel.coin[0];
						
						if (data!=null && data.Length==2)
						{
							stuffID = data[0];
							needStuff = data[1];
						}
					}
					// Runs whenever the config and its coin array exist, even if no entry was
					// read, in which case it looks up currency 0.
					ownStuff =  RoleDefine.GetCoinNumByWealthyUseType(stuffID);
				}
			}
		}
		
		void CheckStuffShow()
		{
			if (m_curEquip != null)
			{
				// The cost row is shown only below the maximum level; with no selection nothing
				// changes.
				m_stuff.gameObject.SetActive(m_curEquip.m_equipLv < Database.CfgpetEquipmentLevel.maxLevel);
			}
		}
		
		/// <summary>
		/// 材料点击
		/// </summary>
		/// <param name="go"></param>
		void OnButtonStuff(GameObject go)
		{
			// Opens the item tips for the currency cached by the last DisplayStuffUI call.
			Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(m_stuffID, go, true, null, null, null, true);
		}
		
		
		/// <summary>
		/// 升级点击
		/// </summary>
		/// <param name="go"></param>
		void OnButtonUpdate(GameObject go)
		{
			// Reads the item from the row named after currentIndex, which defaults to row "0"
			// before any selection.
			PetEquipInfo data = UICustomDataHolder.Get(m_listEquip.Find(currentIndex.ToString()).gameObject).data as PetEquipInfo;
			
				// An item at or above the role level cannot be raised; a prompt is shown instead.
				if(data != null && data.m_equipLv >=LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level))
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.petEquipAttention), null, null, 0, MsgPriority.Low, true, true);
					EventSound.play(22);
					return;
				}
				
			
			// Compares the counts cached by the last DisplayStuffUI, not freshly read values.
			if (m_stuffNumberAll >= m_stuffNumber)
			{
				if (m_curEquip != null)
				{
					// When the operation cooldown check fails, the request is dropped with the
					// error sound.
					if (!OperateCD.OpCdHandle(OperateCD.Type.RidePetEquipLevelUp, true, 0.5f))
					{
						EventSound.play(22);
						return;
					}
					
					U2GS_PetStr msg = new U2GS_PetStr();
					
					msg.m_equipID = m_curEquip.m_equipID;
					msg.m_type = 0;
					Networker.Instance.SendMessage(msg);
					
					EventSound.play(31);
				}
				
			}
			else
			{
				// 材料不足
				EventSound.play(22);
			}
		}
		
		
		/// <summary>
		/// Exposes the one-key walk position to other code.
		/// </summary>
		public int GetIndex{
			get{
				return index;
			}
		}
		
		/// <summary>
		/// Lets other code stop or continue the one-key walk between acknowledgements.
		/// </summary>
		public bool IsOnekeyUpdate{
			get{
				return isOnekeyUpdate;
			}
			set{
				isOnekeyUpdate = value;
			}
		}
		
		/// <summary>
		/// 一键升级点击
		/// </summary>
		/// <param name="obj"></param>
		void OnekeyUpdate(GameObject obj)
		{
			
			// Scans from currentIndex, or from 0 on a new round, for the first item below the role
			// level whose next-level cost is affordable.
			int curLev = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
			int count = 0;
			List<PetEquipInfo> equipList = MAndPManager.Instance.EquipList;
			if(equipList != null && equipList.Count >0)
			{
				//遍历装备看是否能升级
				for (int i= m_isNewRound?0:currentIndex; i<equipList.Count; i++)
				{
					// count includes skipped items, so it equals the list length only when a scan
					// that starts at 0 reaches the end without returning early.
					count ++;
					index = i;
					int ID = equipList[i].m_equipID;
					int needStuff = 0;
					int ownStuff = 0;
					int stuffID = 0;
					
					Database.CfgpetEquipmentLevel equipLevel = Database.CfgpetEquipmentLevel
						.Get(equipList[i].m_equipLv + 1);
					
					// Items with no next-level config are skipped.
					if(equipLevel == null)continue;
					
					// Unlike CalNeedAndOwnStuff, the first coin entry is read directly, so the
					// config must hold at least one entry with two values.
					stuffID = equipLevel.coin[0][0];
					needStuff = equipLevel.coin[0][1];
					ownStuff =  RoleDefine.GetCoinNumByWealthyUseType(stuffID);
					
					Database.CfgpetEquipment data = Database.CfgpetEquipment.Get(ID);

					// Prompts once for each scanned item that sits at or above the role level.
					if(equipList[i].m_equipLv >=curLev)
					{
						
						Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.petEquipAttention), null, null, 0, MsgPriority.Low, true, true);
					}
					
					if(equipList[i].m_equipLv < curLev && ownStuff >= needStuff && data != null)
					{
						//升级
						if(isOnekeyUpdate)
						{
							U2GS_PetStr newdata = new U2GS_PetStr();
							
							newdata.m_equipID = (byte)ID;
							newdata.m_type = 0;
							Networker.Instance.SendMessage(newdata);
							
						}else{
							
							ButtonInformation No = new ButtonInformation();
							No.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
							No.buttonFunc = null;
							
							ButtonInformation Yes = new ButtonInformation();
							Yes.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
							Yes.buttonDelegate += delegate(GameObject uibtn){
								
								if (!OperateCD.OpCdHandle(OperateCD.Type.RidePetEquipLevelUp, true, 0.5f))
								{
									return;
								}
									
								U2GS_PetStr newdata = new U2GS_PetStr();
									
								isOnekeyUpdate = true;
								newdata.m_equipID = (byte)ID;
								newdata.m_type = 0;
								Networker.Instance.SendMessage(newdata);
								
							};
							
							Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, 
								TextManager.GetText_S(TextDef.MountAndPet_upEquipLevelAKeyConfirm), 
								Yes, No, 0, MsgPriority.Low, true, true);
						}
						// Stops the scan after one request or dialog, so each call raises at most
						// one item.
						return;//终止，提示用户确认花费
					}else{
						
						// On the last item with nothing upgradeable, falls back to a single
						// request for the selected item unless it is capped.
						if(i == equipList.Count -1)
						{
							//判断返回的状态
							if(equipList[currentIndex].m_equipLv >=curLev)
							{
								Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.petEquipAttention), null, null, 0, MsgPriority.Low, true, true);
								return;
							}
							
							isOnekeyUpdate = false;
							index = 0;
							if (!OperateCD.OpCdHandle(OperateCD.Type.RidePetEquipLevelUp, true, 0.5f))
							{
								return;
							}
							
							U2GS_PetStr newdata = new U2GS_PetStr();
							
							newdata.m_equipID = equipList[currentIndex].m_equipID;
							newdata.m_type = 0;
							Networker.Instance.SendMessage(newdata);
						}

					}
				}
				// Reached after a full scan from 0; the selected item gets one request unless it
				// is at or above the role level.
				if(count == equipList.Count)
				{
					isOnekeyUpdate = false;
					index = 0;
					if (!OperateCD.OpCdHandle(OperateCD.Type.RidePetEquipLevelUp, true, 0.5f))
					{
						return;
					}
					if(equipList[currentIndex].m_equipLv >=curLev)
					{
						Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.petEquipAttention), null, null, 0, MsgPriority.Low, true, true);
					}
					else
					{
						U2GS_PetStr newdata = new U2GS_PetStr();

						newdata.m_equipID = equipList[currentIndex].m_equipID;
						newdata.m_type = 0;
						Networker.Instance.SendMessage(newdata);
					}
					
				}
				else
				{
					// A scan that began past 0 restarts from 0. Example: 5 items, currentIndex 2,
					// nothing affordable → visits 2–4, count 3 ≠ 5 → new round over 0–4.
					ContinuOnekeyUpdate(true);
				}
			}
		}

		/// <summary>
		/// false moves on to the next item; true restarts through OnekeyUpdate from 0.
		/// </summary>
		public void ContinuOnekeyUpdate(bool isNewRound)
		{
			var curLev = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
			
			m_isNewRound = isNewRound;
			
			// Incremented before any check, so the false path always looks at the item after the
			// last one handled.
			index ++;
			
			List<PetEquipInfo> equipList = MAndPManager.Instance.EquipList;
			
			if(isNewRound)
			{
				index = 0;
				OnekeyUpdate(null);
				return;
			}
			// Past the end, the walk stops and its state is cleared.
			if(index >= equipList.Count)
			{
				isOnekeyUpdate = false;
				index = 0;
				return;
			}

			PetEquipInfo data = equipList[index];
			
			int ID = data.m_equipID;
			
			int needStuff = 0;
			int ownStuff = 0;
			int stuffID = 0;

			if(data != null)
			{
				Database.CfgpetEquipmentLevel equipLevel = Database.CfgpetEquipmentLevel
					.Get(data.m_equipLv + 1);
				// Items without next-level config recurse straight on, so a run of such items
				// deepens the call stack by one frame each.
				if(equipLevel == null)
				{
					if(index == equipList.Count -1)
					{
						ContinuOnekeyUpdate(true);
					}
					else
					{
						ContinuOnekeyUpdate(false);
					}
					return;
				}
				stuffID = equipLevel.coin[0][0];
				needStuff = equipLevel.coin[0][1];
				ownStuff =  RoleDefine.GetCoinNumByWealthyUseType(stuffID);
				
				if(data.m_equipLv >=curLev)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.petEquipAttention), null, null, 0, MsgPriority.Low, true, true);
				}
				
				// Sends for this item and returns; the walk moves on only when ContinuOnekeyUpdate
				// is called again.
				if(data.m_equipLv < curLev && ownStuff >= needStuff)
				{
					//升级
					isOnekeyUpdate = true;	
					
					U2GS_PetStr newdata = new U2GS_PetStr();
					
					newdata.m_equipID = (byte)ID;
					newdata.m_type = 0;
					Networker.Instance.SendMessage(newdata);
					
				}
				else
				{
					// At the last item a new round starts; otherwise the next item is tried.
					if(index == equipList.Count -1)
					{
						ContinuOnekeyUpdate(true);
					}
					else
					{
						ContinuOnekeyUpdate(false);
					}
				}
			}
			else
			{
				if(index == equipList.Count -1)
				{
					ContinuOnekeyUpdate(true);
				}
				else
				{
					ContinuOnekeyUpdate(false);
				}
			}
		}
		
		
		void OnButtonUpdateAKey(GameObject go)
		{
			// Cheap enough: asks for confirmation and sends with m_type 1. Short: opens the jump
			// panel for the cost currency, returning to RidePetPanel.
			if (m_stuffNumberAll >= m_stuffNumber)
			{
				if (m_curEquip != null)
				{
					
					Database.CfgpetEquipment data = Database.CfgpetEquipment.Get(m_curEquip.m_equipID);
					if (data != null)
						{
							ButtonInformation No = new ButtonInformation();
							No.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
							No.buttonFunc = null;
							
							ButtonInformation Yes = new ButtonInformation();
							Yes.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
							Yes.buttonDelegate += delegate(GameObject uibtn){
								
								
								if (m_curEquip != null)
								{
									if (!OperateCD.OpCdHandle(OperateCD.Type.RidePetEquipLevelUp, true, 0.5f))
									{
										return;
									}

									U2GS_PetStr dat = new U2GS_PetStr();
									
									dat.m_equipID = m_curEquip.m_equipID;
									dat.m_type = 1;
									Networker.Instance.SendMessage(dat);
								}
								
							};
							
							// The confirm text is formatted with the item's quality colour and
							// name.
							Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, 
								string.Format(TextManager.GetText_S(TextDef.MountAndPet_upEquipLevelAKeyConfirm), 
								Goods.GoodsValue.GetRGBColor(data.quality), 
								data.Name), Yes, No, 0, MsgPriority.Low, true, true);
						}		
				}
				
			}
			else
			{
				ItemJumpPanel.ItemJump(m_stuffID, new UIPanelName[]{UIPanelName.RidePetPanel});
			}
		}
		
		/// <summary>
		/// 通知升级成功
		/// </summary>
		void NotifyPetStrAck(int index)
		{
			// index is the position in EquipList and also the child index of its row, so row order
			// must match list order.
			PetEquipInfo data = MAndPManager.Instance.EquipList[index];
			
			UpdateEquipOne(data, m_listEquip.GetChild(index));
			
			DisplayAttribute();
			
			bool material = DisplayStuffUI();
			
			// Button state follows the current selection, or the acknowledged item if nothing is
			// selected.
			PetEquipInfo sel = m_curEquip != null ? m_curEquip : data;
			SetUpBtnState(sel.m_equipLv >= LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) 
					|| sel.m_equipLv >= Database.CfgpetEquipmentLevel.maxLevel ? false : material);
			
			CheckLevelUp();
			
			CheckStuffShow();
			
			// Plays the upgrade effect on the acknowledged item's row.
			PlayVFX(m_listEquip.GetChild(index));
			
			Database.CfgpetEquipment tdata = Database.CfgpetEquipment.Get(sel.m_equipID);
			equipName.text = tdata!=null?tdata.Name:"";
			equipName.color = Goods.GoodsValue.GetColor(tdata!=null?tdata.quality:0);
		}
		
		
		/// <summary>
		/// 显示材料UI
		/// </summary>
		bool DisplayStuffUI()
		{
			// Returns whether the currency covers the next level; without a selection it returns
			// false and leaves the cached counts as they were.
			bool  material = false;
			if (m_curEquip != null)
			{
				m_stuffID = 0;
				m_stuffNumber = 0;
				m_stuffNumberAll = 0;
				
					Database.CfgpetEquipmentLevel equipLevel = Database.CfgpetEquipmentLevel.Get(
						m_curEquip.m_equipLv+1);
					
					// At the top level no config exists, so the cache stays at zero and false is
					// returned.
					if(equipLevel == null)return false;
					
					int[][] coins = equipLevel.coin;
					 int stuffType = coins[0][0];
					m_stuffNumber = coins[0][1];
						
					m_stuffNumberAll =  RoleDefine.GetCoinNumByWealthyUseType(stuffType);	
					UIResourPath.SetAllIcon(ResourceType.Public, m_stuffIcon, UIResourPath.GetMoneyIcon(stuffType));
					
					material = SetMaterial(stuffType, m_stuffValue, 
						m_stuffNumber, m_stuffNumberAll);
			}
			return material;
		}
		
		/// <summary>
		/// 设置材料ui
		/// </summary>
		bool SetMaterial(int type, UILabel label, int needNum, int haveNum)
		{
			
			// Writes "need/have" and marks the owned part red with an NGUI colour tag when short.
			// Example: need 200, have 150 → "200/[FF0000FF]150", returns false.
			bool haveResource =  haveNum >= needNum;
			
			string str = haveResource ? UIData.FormatNum(needNum, 1)+"/"+UIData.FormatNum(haveNum, 1):
				UIData.FormatNum(needNum, 1)+"/"+"[FF0000FF]"+UIData.FormatNum(haveNum, 1);
			
			label.text = str;
			
			return haveResource;
		}
		
		/// <summary>
		/// 更新装备
		/// </summary>
		void UpdateEquipOne(PetEquipInfo data, Transform node)
		{	
			// The level label is always set; icon, quality, name and description are set only when
			// config for the item exists.
			node.Find("Level/Label").GetComponent<UILabel>().text = data.m_equipLv.ToString();
			
			Database.CfgpetEquipment equip = Database.CfgpetEquipment.Get(data.m_equipID);
			
			if (equip != null)
			{
				UIResourPath.SetQualityBgGrid(node.Find("Quality").GetComponent<UISprite>(), equip.quality);
				UIResourPath.SetAllIcon(ResourceType.Item, node.Find("Icon").GetComponent<UISprite>(), equip.Icon.ToString());
				
				UILabel nameLabel = node.Find("Right/Name/Label").GetComponent<UILabel>();
				nameLabel.text = equip.Name;
				nameLabel.effectStyle = UILabel.Effect.Shadow;
				
				UILabel descLabel = node.Find("Right/Desc/Label").GetComponent<UILabel>();
				descLabel.text = equip.info;
				descLabel.effectStyle = UILabel.Effect.Shadow;
			}
		}
		
		void DisplayAttribute()
		{
			// Both lists stay empty without a selection, so no rows are filled.
			List<PropsDefine> listCur = new List<PropsDefine>();
			List<PropsDefine> listNext = new List<PropsDefine>();
			
			if (m_curEquip != null)
			{
				MAndPManager.Instance.CalcEquipPros(listCur, m_curEquip.m_equipID, m_curEquip.m_equipLv);
				
				MAndPManager.Instance.CalcEquipPros(listNext, m_curEquip.m_equipID, m_curEquip.m_equipLv+1);
			}
			
			int rowIndex = 0;
			
			m_node.gameObject.SetActive(false);
			BoxCollider nodeBox = m_node.GetComponent<BoxCollider>();
			
			for (int i=0; i<listCur.Count; i++)
			{
				PropsDefine data = listCur[i];
				
				// Attributes without a CfgbattlePropInfo entry are skipped and use up no row.
				Database.CfgbattlePropInfo item = Database.CfgbattlePropInfo.Get(data.key);
				
				if (item != null)
				{
					Transform node = m_list.Find(rowIndex.ToString());
					
					if (node == null)
					{
						GameObject clone = GameObject.Instantiate(m_node.gameObject);
						
						node = clone.transform;
						
						node.name = rowIndex.ToString();
						
						node.parent = m_list;
						
						node.localScale = Vector3.one;
					}
					
					// Rows are stacked by collider height. Example: first Y 100, height 40, row 2
					// → Y 20.
					node.localPosition = new Vector3(m_node.localPosition.x, 
						m_firstNodeY-nodeBox.size.y*rowIndex, 0);
					
					node.gameObject.SetActive(true);
					
					// The life attribute uses its own text instead of the config description.
					node.Find("Label").GetComponent<UILabel>().text = data.key == (int)fogs.proto.att.AttributeType.life?
						TextManager.GetText_S(TextDef.attribute_life_show):item.desc;
					
					// 当前
					node.Find("From").GetComponent<UILabel>().text = UIData.GetAttributrInfo(
						1, (int)(data.value), false);
					
					// 下一等级
					if (m_curEquip.m_equipLv < Database.CfgpetEquipmentLevel.maxLevel)
						node.Find("To").GetComponent<UILabel>().text = UIData.GetAttributrInfo(
							1, (int)(listNext[i].value), false);
					else
						node.Find("To").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.godWeapon_upmax);
					
					rowIndex += 1;
				}
			}

			// 删除多余
			for (int i=m_list.childCount-1; i>=Math.Max(rowIndex, 1); i--)
			{
				GameObject.Destroy(m_list.GetChild(i).gameObject);
			}
			
			// Scrolls the attribute list back to its start after the rows change.
			UIScrollView scrollview = m_list.GetComponent<UIScrollView>();
			scrollview.ResetPosition();
		}
	
		/// <summary>
		/// 播放特效
		/// </summary>
		/// <param name="trans"></param>
		void PlayVFX(Transform trans)
		{
			if (trans != null)
			{
				// Plays the effect at the row's world position on the top UI layer.
				Singleton<UniScene.VFXManager>.Instance.PlayAt(EffectPath, trans.position,
					UniScene.LayerUtils.UITop,null, 1f, 0.1f, true, true);
			}
		}
		
		protected void OnDestroy()
		{
			// Destroys the cloned rows in both lists; the loops stop above child 0, so the
			// templates remain.
			for (int i=m_listEquip.childCount-1; i>0; i--)
			{
				GameObject.Destroy(m_listEquip.GetChild(i).gameObject);
			}
			
			for (int i=m_list.childCount-1; i>0; i--)
			{
				GameObject.Destroy(m_list.GetChild(i).gameObject);
			}
			
			if (m_vfxCont != null)
			{
				m_vfxCont.StopAll();
				m_vfxCont = null;
			}
			
			// Unsubscribes so that acknowledgements no longer reach this destroyed panel.
			Game.Sig.MountAndPet.slot_PetStrAck -= this.NotifyPetStrAck;
		}
		
	}
	
}
