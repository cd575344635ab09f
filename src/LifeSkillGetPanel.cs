/*
 * Shows a running life skill session: the skill's level, remaining uses and spirit, plus a grid of
 * the items obtained. InitEvent subscribes to LifeSkillManager's OnGiveReword and
 * OnUpdateUseingCount and to the property signal for spirit changes, and OnPreDestroy removes all
 * three. A reward refreshes the grid from the manager's getItem list. A use-count change updates
 * the label, or ends the skill when the count reaches zero. Cells whose count changed get a VFX
 * whose id is kept in m_vfxID, and these are unloaded before every rebuild and on destroy.
 */
using System.Collections.Generic;

using UnityEngine;
using Common;
using Common.CommonHelper;
using Database;

public class LifeSkillGetPanel : UIScene
{
	const string DEFAULT_SPRITE = "Base_Bg4_7_1";
	LifeSkillType m_openType;
	UILabel m_title;
	UILabel m_level;
	UILabel m_count;
	UISprite m_icon;
	UISprite m_spiritIcon;
	UILabel m_spiritVal;
	Transform m_list;
	List<Network.Messages.itemInfo> m_getListData;
	/// <summary>
	/// Indexed by (int)m_openType in SetOpen, so only type values 0 to 4 have an entry. The first
	/// and last entries are empty names.
	/// </summary>
	string[] sprName = new string[]{"","fish_2","hunt_1","mining_3",""};
	/// <summary>
	/// Ids of effects started by UpdateList. Zero entries are skipped when unloading.
	/// </summary>
	List<uint> m_vfxID;
	public static LifeSkillGetPanel Open(LifeSkillType type)
	{
		LifeSkillGetPanel ret = UIManager.Instance.FindUISceneByType<LifeSkillGetPanel>();
        if (ret == null)
        {
            ret = UIManager.Instance.OpenScene<LifeSkillGetPanel>("UI/Panel/LifeSkill/LifeSkillGetPanel");
        }
        else
        {
            ret.gameObject.SetActive(true);
        }
		ret.SetOpen(type);
		return ret;
	}
	
	public static void Close()
	{
		LifeSkillGetPanel ret = UIManager.Instance.FindUISceneByType<LifeSkillGetPanel>();
		if(ret != null)
        {
			UIManager.Instance.CloseScene(ret);
		}
	}

	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();

		Transform offset = _rootTransform.Find("Anchor/Offset");
		m_title = offset.Find("Title").GetComponent<UILabel>();
		m_level = offset.Find("Level").GetComponent<UILabel>();
		m_count = offset.Find("Num").GetComponent<UILabel>();
		m_icon = offset.Find("Icon").GetComponent<UISprite>();
		m_spiritVal = offset.Find("SpiritNum").GetComponent<UILabel>();
		m_spiritIcon = offset.Find("SpiritIcon").GetComponent<UISprite>();
		m_list = offset.Find("List");
		// Starts empty, so the first UpdateList from SetOpen shows only placeholder cells until a
		// reward arrives.
		m_getListData = new List<Network.Messages.itemInfo>();
		m_vfxID = new List<uint>();
		InitEvent();
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	protected override void OnPreDestroy()
	{
		base.OnPreDestroy();
		ClearAllVfx();
		if(LifeSkillManager.Instance != null)
		{
			// Unsubscribing here matters because the manager outlives the panel and would
			// otherwise keep calling into a destroyed scene.
			LifeSkillManager.Instance.OnGiveReword -= OnGiveReword;
			LifeSkillManager.Instance.OnUpdateUseingCount -= OnUpdateUseingCount;
		}

		Game.Sig.property.slot_AttributeChange_int -= CharacterAttributeChanged;
	}

	private void SetOpen(LifeSkillType type)
	{
		m_openType = type;
		m_title.text = LifeSkillManager.Instance.GetSkillTypeString(m_openType);
		m_level.text = LifeSkillManager.Instance.GetSkillLevel(m_openType).ToString();
		m_count.text = ":" + LifeSkillManager.Instance.GetCount(m_openType);
		m_spiritVal.text = ":" + PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_SpiritValue);
		m_icon.spriteName = sprName[(int)m_openType];
		UpdateList();
	}
	
	private void InitEvent()
	{
		UIEventListener.Get(m_icon.gameObject).onClick += this.OnClick_Buy;
		LifeSkillManager.Instance.OnGiveReword += OnGiveReword;
		LifeSkillManager.Instance.OnUpdateUseingCount += OnUpdateUseingCount;
		UIEventListener.Get(m_spiritIcon.gameObject).onClick = OnClick_AddSpirit;

		Game.Sig.property.slot_AttributeChange_int += CharacterAttributeChanged;
	}

	private void ClearAllVfx()
	{
		for(int i = 0; i < m_vfxID.Count; i++)
		{
			if(m_vfxID[i] !=0)
			{
				UniScene.VFXManager.Instance.Unload(m_vfxID[i]);
			}
		}
		m_vfxID.Clear();
	}

	private void UpdateList()
	{
		ClearAllVfx();
		// Rounds the item count up to the next multiple of 5, adding a full row when it is already
		// a multiple, but never below GridNum. Examples: 7 items give max(10, 10) = 10 cells, and
		// 10 items give 15.
		int needGridNum = Mathf.Max(GridNum, (m_getListData.Count/5 +1) * 5);
		CloneItemsForList(m_list, needGridNum, delegate(Transform child, int index) {
			// Cells past the data, or whose item id has no config, become empty placeholders with
			// DEFAULT_SPRITE.
			Database.Cfgitem itemData = index >= m_getListData.Count ? null : Database.Cfgitem.GetFromDict(m_getListData[index].m_itemID);
			if(itemData != null){
				UISprite icon = child.GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());
				UIEventListener.Get(icon.gameObject).onClick = OnClick_ShowTips;
				UIEventListener.Get(icon.gameObject).parameter = itemData.id;
				// The old label text is compared before it is overwritten further down. That
				// ordering is what limits the effect to cells whose count changed, including cells
				// that were empty before.
				if(child.Find("Num").GetComponent<UILabel>().text != m_getListData[index].m_itemNum.ToString())
				{
					uint vfx_id = UniScene.VFXManager.Instance.PlayAt("ui/vfx_25_128", child.position, UniScene.LayerUtils.UI, null, 1f, 0.45f, true, true);
					m_vfxID.Add(vfx_id);
				}
				UISprite _sprite = child.Find("BG").GetComponent<UISprite>();
				UIResourPath.SetQualityBgGrid(_sprite,itemData.quality);			
				child.Find("Num").GetComponent<UILabel>().text = m_getListData[index].m_itemNum.ToString();
			}else{
				child.GetComponent<UISprite>().spriteName = "";
				child.Find("Num").GetComponent<UILabel>().text = "";
				UISprite _sprite = child.Find("BG").GetComponent<UISprite>();
				_sprite.spriteName = DEFAULT_SPRITE;
			}
		}, true);
	}

	private void OnGiveReword( Network.Messages.GS2U_GiveRewardAck msg )
	{
		// Events can arrive before resources load or for another skill type, and both cases are
		// ignored.
		if(!hasLoaded)
			return;
		if(msg.m_type != (int)m_openType )
			return;
		if(msg.m_infos == null || msg.m_infos.Count == 0)
		{
			// An empty reward shows a single prompt, with the text chosen by whether the skill is
			// Fishing.
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, global::Locale.TextManager.GetText_S((global::Locale.TextDef)(m_openType == LifeSkillType.Fishing ? 18650 : 18587)),null,null,0,MsgPriority.Low,true,true);
		}else{
			for(int i = 0; i < msg.m_infos.Count; i++){
				Cfgitem item = Cfgitem.GetFromDict(msg.m_infos[i].m_itemID);
				Cfglifeskill_info getData = Cfglifeskill_info.GetByItemId(msg.m_infos[i].m_itemID);
				// One prompt per item, with its name and the get_exp from the life skill config,
				// or 0 when the item has no entry.
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format( global::Locale.TextManager.GetText_S((global::Locale.TextDef)(m_openType == LifeSkillType.Fishing ? 18648 : 18586)),item.name, getData == null ? 0: getData.get_exp ),null,null,0,MsgPriority.Low,true,true);
			}
		}
		// The grid takes the manager's getItem list as its data, and the level is refreshed
		// because rewards can raise it.
		m_getListData = LifeSkillManager.Instance.getItem;
		m_level.text = LifeSkillManager.Instance.GetSkillLevel(m_openType).ToString();
		UpdateList();
	}

	private void OnUpdateUseingCount( LifeSkillType type )
	{
		if(!hasLoaded)
			return;
		if(type == m_openType)
		{
			int count = LifeSkillManager.Instance.GetCount(m_openType);
			// At zero the skill is finished instead of updating the label, so the label keeps its
			// previous value.
			if(count == 0)
			{
				LifeSkillManager.Instance.FinishLifeSkill(m_openType);
			}else{
				m_count.text = ":" + count;
			}
		}
	}

	private void OnClick_Buy(GameObject go ){
		LifeSkillBuyPanel.Open(m_openType);
	}

	private void OnClick_ShowTips(GameObject go){
		int itemId = (int)UIEventListener.Get(go).parameter;
		// An item id of 0 opens no tips.
		if(itemId != 0)
			Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(itemId, go, false);
	}

	private void OnClick_AddSpirit(GameObject go){
		LifeSkillBuySpiritPanel.Open(true);
	}

	/// <summary>
	/// Minimum number of grid cells UpdateList creates, even with few items.
	/// </summary>
	private int GridNum = 10;

	private void CharacterAttributeChanged( PelnoTra.Character owner , RolebaseAttribute type, int value, bool relativeValue )
	{
		// Only the local player's changes refresh the label.
		if ( !hasLoaded || owner == null || !owner.IsLocalPlayer() )
			return;
		if( type == RolebaseAttribute.PriProp_SpiritValue )
		{
			// This refresh keeps the ":" prefix that SetOpen adds.
			m_spiritVal.text = ":" + PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_SpiritValue).ToString(); ;
		}
	}
}
