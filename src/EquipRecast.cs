/*
 * Drives the equipment recast panel, which has two pages. The property page shows a part's recast
 * value and its property bars. The mastery page shows up to three extra properties, each of which
 * can be recast on its own. SetPart is the single refresh path. It reads configuration for the
 * player's level, career and part, then fills the icon, both pages, the cost, the tip and the red
 * points, in that order, because later steps read fields that earlier steps set. Button clicks
 * send requests through EquipRecastManager. Its OnEquipRecastBack callback comes back into
 * OnRefresh, which redraws against the previous state and plays the result effect.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using Database;
using UniScene;
using Network.Messages;

/// <summary>
/// Part indexes here are zero-based; every call into EquipRecastManager and its configuration
/// passes m_selectPart + 1.
/// </summary>
public class EquipRecast : MonoBehaviour
{
	private Transform m_toggleList;
	private UIToggle m_propertyTog;
	private GameObject m_properPrompt;
	private UIToggle m_masteryTog;
	private GameObject m_masteryPrompt;
	private UISprite m_costIcon;
	private UILabel m_costLabel;
	private UILabel m_nextLevelTip;
	private UITexture m_bg1;
	private UITexture m_bg2;
	private UITexture m_bg3;
	private Transform[] m_effectNodeList;
	
	private Transform m_property;
	private UILabel m_partTitle;
	private UISprite m_equipIcon;
	private UIProgressBar m_equipRecastProgress;
	private UILabel m_equipRecastProgressLabel;
	private Transform m_propertyList;   // 属性列表
	private UIButtonDefine m_propertyButton;
	
	private Transform m_mastery;        // 精通
	private UIButtonDefine m_masteryButton;
	private Transform[] m_masteryList = new Transform[3];    // 3条服务端属性
	private UIToggle[] m_masteryToggleList = new UIToggle[3];
	/// <summary>
	/// Assigning the same part again does nothing; only a real change triggers a full SetPart
	/// redraw.
	/// </summary>
	public int selectPart
	{
		get{return m_selectPart;}
		set
		{
			if( m_selectPart != value )
			{
				m_selectPart = value;
				SetPart();
			}
		}
	}
	
	private EquipRecastManager mgr;
	private int m_level;
	private int m_career;
	private int m_selectPart = 0;
	/// <summary>
	/// Chooses which page SetCost and SetTip work for.
	/// </summary>
	private int m_curPage = 0;  // 0 属性重铸 1 精通重铸
	private uint m_curRecastVal = 0; // 当前重铸值
	// 属性
	private CfgequipRecastInit m_curPropCfg = null;
	// 精通
	private CfgequipRecastAdvance m_curMasteryCfg = null;
	private int m_propertyNextLevel = 1;
	private int m_masteryNextLevel = 1;
	private int m_curSelectMastery = 1;
	private float m_curSelectMasteryVal = 0;
	private float[] m_curSelectMasteryPropRange = null;
	private int[][] m_curSelectMasteryCostInfo = null;
	/// <summary>
	/// Indexed by mastery slot 1 to 3, matching m_curSelectMastery; SetMastery rebuilds it on each
	/// call.
	/// </summary>
	private bool[] m_maxMastery = new bool[4];
	private List<RecastPropInfo> m_curMasteryInfo = null;
	
	// 消耗
	private int m_costItemId = 0;
	private bool m_isEnough = false;
	private int m_maxCount = 0;	// 精炼值达到最大值的属性数量
	// 特效
	private int m_curChangeMastery = -1; // 精通当前变更属性索引
	private int m_curEffectNodeId = 0;	// 精通当前变更特效父节点
	/// <summary>
	/// Set by SetMastery when the changed mastery slot did not rise; SetEffect then swaps in the
	/// failure effect.
	/// </summary>
	private bool m_isFail = false;
	
	private void Awake()
	{
		// Slots 0 to 2 hold the three mastery backgrounds, slot 3 the equipment icon and slot 4
		// the property list background; SetEffect picks its parent from these.
		m_effectNodeList = new Transform[5];
		m_property = transform.Find("Property");
		m_mastery = transform.Find("Mastery");

		// Toggles
		m_toggleList = transform.Find("Toggles");
		m_propertyTog = m_toggleList.Find("Property").GetComponent<UIToggle>();
		m_properPrompt = m_propertyTog.transform.Find("Prompt").gameObject;
		m_masteryTog = m_toggleList.Find("Mastery").GetComponent<UIToggle>();
		m_masteryPrompt = m_masteryTog.transform.Find("Prompt").gameObject;
		
		// Cost
		m_costIcon = transform.Find("Cost/Icon").GetComponent<UISprite>();
		m_costLabel = transform.Find("Cost/Value").GetComponent<UILabel>();
		m_nextLevelTip = transform.Find("Tip").GetComponent<UILabel>();
		
		// 背景
		m_bg1 = transform.Find("BG/Base_Bg_17").GetComponent<UITexture>();
		m_bg2 = transform.Find("BG/Base_Bg_18").GetComponent<UITexture>();
		m_bg3 = transform.Find("BG/Base_Bg_19").GetComponent<UITexture>();
		LoadTexture(m_bg1,"Textures/UI/" + "Base_Bg_17");
		LoadTexture(m_bg2,"Textures/UI/" + "Base_Bg_18");
		LoadTexture(m_bg3,"Textures/UI/" + "Base_Bg_19");

		// 属性
		m_partTitle = m_property.Find("Up/Title").GetComponent<UILabel>();
		m_equipIcon = m_property.Find("Up/EquipItem/Icon").GetComponent<UISprite>();
		m_equipRecastProgress = m_property.Find("Up/Progress/Change").GetComponent<UIProgressBar>();
		m_equipRecastProgressLabel = m_property.Find("Up/Progress/Txt").GetComponent<UILabel>();
		m_propertyList = m_property.Find("Down");
		m_propertyButton = m_property.Find("Enchanting").GetComponent<UIButtonDefine>();
		
		for( int i = 0;i < 3;i++ )
		{
			m_masteryList[i] = m_mastery.Find("Property" + i);
			m_masteryToggleList[i] = m_masteryList[i].Find("Switch" + i).GetComponent<UIToggle>();
			m_effectNodeList[i] = m_masteryList[i].Find("BG");
			
			UIEventListener.Get(m_masteryToggleList[i].gameObject).onClick += OnClick_MasteryToggle;
		}
		m_masteryButton = m_mastery.Find("Enchanting").GetComponent<UIButtonDefine>();
		
		// 特效
		m_effectNodeList[3] = m_equipIcon.transform;
		m_effectNodeList[4] = m_propertyList.Find("bg");
		
		// Level and career are read once here and reused by every later configuration lookup.
		mgr = Singleton<EquipRecastManager>.Instance;
		m_level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
		m_career = Cfgplayer_desc.GetBaseCareer(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
	}
	
	void UpdateRedPoint(RedPointType type)
	{
		// Both prompts reflect only the currently selected part.
		m_properPrompt.SetActive(Singleton<EquipRecastManager>.Instance.GetPartProperRecast(m_selectPart));
		m_masteryPrompt.SetActive(Singleton<EquipRecastManager>.Instance.GetPartMasteryRecast(m_selectPart));
	}
	
	private void OnEnable()
	{
		// 这里放一次的事件
		UIEventListener.Get(m_propertyTog.gameObject).onClick = OnClick_Toggle;
		UIEventListener.Get(m_masteryTog.gameObject).onClick = OnClick_Toggle;
		UIEventListener.Get(m_propertyButton.gameObject).onClick = OnClick_PropertyButton;
		UIEventListener.Get(m_masteryButton.gameObject).onClick = OnClick_MasteryButton;

		Singleton<EquipRecastManager>.Instance.OnEquipRecastBack = OnRefresh;

		UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, null);
		// Starts with an empty cost display; SetPart below fills it in once configuration and
		// recast info exist.
		m_costLabel.text = "-/-";
		SetPart();
		
		Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
	}
	
	private void OnDisable()
	{
		Singleton<EquipRecastManager>.Instance.OnEquipRecastBack -= OnRefresh;
		Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
	}
	
	private void LoadTexture(UITexture bgTexture, string path)
	{
		// If the target texture widget is gone or the loaded object is not a Texture2D, the loaded
		// object is unloaded instead of kept.
		TextureLoader.AsyncLoadTexture(path, (retObject) => {
            Texture2D texture = retObject as Texture2D;
            if (bgTexture != null && texture != null)
            {
                bgTexture.mainTexture = texture;
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture);
            }
        }, 0);
	}
	
	private void SetPart(bool isRefresh = false, RecastPosInfo oldInfo = null)
	{
		// Cleared before SetMastery so that a failure flag from an earlier refresh cannot reach
		// the next effect.
		m_isFail = false;
		SetIcon();
		// SetProperty must run before SetMastery, because the lock labels read m_curPropCfg. Both
		// must run before SetCost, which reads m_maxCount, m_curRecastVal, m_maxMastery and the
		// selected mastery cost rows.
		SetProperty(isRefresh, oldInfo);
		SetMastery(isRefresh, oldInfo); 
		SetCost();
		SetTip();
		UpdateRedPoint(RedPointType.EquipRecast);
	}
	
	// 部件
	private void SetIcon()
	{
		m_partTitle.text = Singleton<EquipRefiningManager>.Instance.GetNamebyType(m_selectPart) + Locale.TextManager.GetText_S(Locale.TextDef.equip_refining_increase);
		// The worn item in the dress container at this part's slot; when nothing is worn, the
		// empty-slot grid sprite is shown at its atlas size instead.
		Goods.GoodsInfoBase equip = Singleton<Goods.BackpackInfoManager>.Instance.GetGoodsByIndex(Goods.ContainerType.Item_Location_Dress, (byte)m_selectPart);
		Cfgequipment cfge;
		if( equip != null )
		{
			cfge = Cfgequipment.GetFromDict((int)equip.m_id);
			m_equipIcon.gameObject.SetActive(true);
			UIResourPath.SetAllIcon(ResourceType.Equip, m_equipIcon, cfge.Icon.ToString());
			return;
		}
		
		UIResourPath.SetEquipBgGrid(m_equipIcon, m_selectPart);
		if( m_equipIcon.GetAtlasSprite() != null )
		{
			m_equipIcon.width = m_equipIcon.GetAtlasSprite().width;
			m_equipIcon.height = m_equipIcon.GetAtlasSprite().height; 
		}
	}
	
	private void SetProperty(bool isRefresh = false, RecastPosInfo oldInfo = null)
	{
		// Also writes m_propertyNextLevel through the out parameter. With no configuration,
		// m_curPropCfg keeps its previous value.
		CfgequipRecastInit cfgRecast = mgr.GetEquipRecastInit(m_level, m_career, m_selectPart + 1, out m_propertyNextLevel);
		if(cfgRecast == null)
		{
			return;
		}
		
		m_curPropCfg = cfgRecast;
		if( mgr.equipRecastInfo == null )
		{
			return;
		}
		
		// 精炼值进度条
		RecastPosInfo curPosInfo = mgr.equipRecastInfo[m_selectPart];
		m_curRecastVal = curPosInfo.m_recastVal; 
		// The last entry of ReCastValue is the cap. For example, with ReCastValue {100,300,600}
		// and a server value of 750, the value is clamped to 600, the bar shows 1.0 and the label
		// shows the cap plus the max text.
		int maxRecastVal = cfgRecast.ReCastValue[cfgRecast.ReCastValue.Length - 1];
		if( m_curRecastVal > maxRecastVal )
		{
			m_curRecastVal = (uint)maxRecastVal; 
		}
		m_equipRecastProgress.value = (float)m_curRecastVal / (uint)maxRecastVal;
		m_equipRecastProgressLabel.text = m_curRecastVal >= maxRecastVal ? 
										  maxRecastVal + " (" + Locale.TextManager.GetText_S(Locale.TextDef.godWeapon_upmax) + ")" :
										  m_curRecastVal + "/" + maxRecastVal;
		
		// 属性
		m_maxCount = 0;
		CfgbattlePropInfo cfgInfo = null;
		List<RecastPropInfo> curPropInfo = curPosInfo.m_recastInfo;
		float curPropVal = 0;
		float changeVal = 0;
		Transform propItem = null;
		for (int i = 0; i < curPropInfo.Count; i++ )
		{
			// Rows are found by position ("Progress0", "Progress1", …), so row i shows the i-th
			// server property.
			propItem = m_propertyList.Find("Progress" + i);
			int index = (int)curPropInfo[i].m_propIndex;
			cfgInfo = CfgbattlePropInfo.Get(index);
			curPropVal = curPropInfo[i].m_propValue;
			propItem.GetComponent<UILabel>().text = cfgInfo != null ? 
													cfgInfo.desc : "";
			
			UISprite icon = propItem.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = cfgInfo != null ? string.Format("Attribute_{0}", cfgInfo.propertyId) : "";
			if( icon.GetAtlasSprite() != null )
			{
				icon.width = icon.GetAtlasSprite().width;
				icon.height = icon.GetAtlasSprite().height; 
			}
			
			UIProgressBar propTimers = propItem.Find("Change").GetComponent<UIProgressBar>();
			propTimers.value = (float)(curPropVal) / curPropInfo[i].m_propValMax;  
			
			propItem.Find("ProgressLabel").GetComponent<UILabel>().text = curPropVal >= curPropInfo[i].m_propValMax ? 
																		  curPropInfo[i].m_propValMax + " (" + Locale.TextManager.GetText_S(Locale.TextDef.godWeapon_upmax) + ")" :
																		  curPropVal + "/" + curPropInfo[i].m_propValMax;
			
			if( curPropVal >= curPropInfo[i].m_propValMax )
			{
				m_maxCount++;	
			}
			
			UILabel changeLabel = propItem.Find("AddVal").GetComponent<UILabel>();
			// Compares against the same index in oldInfo. Only gains are shown, cut to a whole
			// number: 12.7 becomes "+12". A drop or no change hides the label.
			if( isRefresh && oldInfo.m_recastInfo != null )
			{
				changeVal = curPropVal - oldInfo.m_recastInfo[i].m_propValue;
				if( changeVal <= 0 )
				{
					changeLabel.gameObject.SetActive(false);
				}
				else
				{
					changeLabel.gameObject.SetActive(true);
					string changeStr = "";
					changeStr = Math.Abs((int)changeVal).ToString();  
					changeLabel.text = "+" + changeStr;
				}
			}
			else
			{
				changeLabel.gameObject.SetActive(false); 
			}
		}
	}
	
	private void SetMastery(bool isRefresh = false, RecastPosInfo oldInfo = null)
	{
		CfgequipRecastAdvance cfgRecast = mgr.GetEquipRecastAdvance(m_level, m_career, m_selectPart + 1, out m_masteryNextLevel);
		if(cfgRecast == null)
		{
			return;
		}
		
		m_curMasteryCfg = cfgRecast;
		m_maxMastery = new bool[4];
		if( mgr.equipRecastInfo == null )
		{
			return;
		}
		
		RecastPosInfo curPosInfo = mgr.equipRecastInfo[m_selectPart];
		List<RecastPropInfo> curPropInfo = curPosInfo.m_recastInfo_ext;
		m_curMasteryInfo = curPropInfo;
		// 属性
		CfgbattlePropInfo cfgInfo = null;
		float curPropVal = 0;
		float changeVal = 0;
		// Slots run from 1 to 3 so they match m_curSelectMastery and the displaymode_n and Props_n
		// fields; list and UI arrays use i - 1.
		for (int i = 1; i <= 3; i++ )
		{
			// With no extra info, or with fewer entries than this slot, the slot is shown locked.
			// Its label gives the recast value needed from LockCastVal.
			if( curPropInfo == null )
			{
				m_masteryList[i - 1].Find("Property").gameObject.SetActive(false);
				UILabel lockLabel = m_masteryList[i - 1].Find("LockLabel").GetComponent<UILabel>();
				lockLabel.gameObject.SetActive(true);
				lockLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_unlock_text), m_curPropCfg.LockCastVal[i - 1]);
				continue;
			}
			else if( i > curPropInfo.Count )
			{
				m_masteryList[i - 1].Find("Property").gameObject.SetActive(false);
				UILabel lockLabel = m_masteryList[i - 1].Find("LockLabel").GetComponent<UILabel>();
				lockLabel.gameObject.SetActive(true);
				lockLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_unlock_text), m_curPropCfg.LockCastVal[i - 1]);
				continue;
			}
			Transform propItem = m_masteryList[i - 1].Find("Property");
			propItem.gameObject.SetActive(true);
			m_masteryList[i - 1].Find("LockLabel").gameObject.SetActive(false);
			
			int index = (int)curPropInfo[i - 1].m_propIndex;
			cfgInfo = CfgbattlePropInfo.Get(index);  
			UILabel titleLabel = propItem.Find("Title").GetComponent<UILabel>();
			titleLabel.text = cfgInfo != null ? 
							  cfgInfo.desc : "";
			UISprite icon = titleLabel.transform.Find("Icon").GetComponent<UISprite>();
			icon.spriteName = cfgInfo != null ? string.Format("Attribute_{0}", cfgInfo.propertyId) : "";
			if( icon.GetAtlasSprite() != null )
			{
				icon.width = icon.GetAtlasSprite().width;
				icon.height = icon.GetAtlasSprite().height; 
			}
			
			// 获得类型
			UILabel propVal = propItem.Find("Val").GetComponent<UILabel>();
			curPropVal = curPropInfo[i - 1].m_propValue;
			// Keeps the selected slot's value current so that SetCost picks the right cost tier
			// after a refresh.
			if( m_curSelectMastery == i )
			{
				m_curSelectMasteryVal = curPropVal;
			}
			int type = 0;
			switch(i)
			{
				case 1:
					type = cfgRecast.displaymode_1;
					break;
				case 2:
					type = cfgRecast.displaymode_2;
					break;
				case 3:
					type = cfgRecast.displaymode_3;
					break;
			}
			// Display mode 1 formats as a percentage: a value of 0.125 shows as "12.50%". Other
			// modes show the raw number.
			if( type == 1 )
			{
				propVal.text = curPropVal >= curPropInfo[i - 1].m_propValMax ? 
						   	   curPropInfo[i - 1].m_propValMax.ToString("0.00%") + " (" + Locale.TextManager.GetText_S(Locale.TextDef.godWeapon_upmax) + ")" :
						   	   curPropVal.ToString("0.00%");
				
			}
			else
			{
				propVal.text = curPropVal >= curPropInfo[i - 1].m_propValMax ? 
						   	   curPropInfo[i - 1].m_propValMax + " (" + Locale.TextManager.GetText_S(Locale.TextDef.godWeapon_upmax) + ")" :
						   	   curPropVal.ToString();
			}
			
			if( curPropVal >= curPropInfo[i - 1].m_propValMax )
			{
				m_maxMastery[i] = true;
			}
			UILabel changeLabel = propItem.Find("Change").GetComponent<UILabel>();
			// Only the slot that was just recast shows a result. A non-positive change shows the
			// negative text and marks the attempt as failed for SetEffect.
			if( isRefresh && (oldInfo.m_recastInfo_ext != null) && (m_curChangeMastery == i) )
			{
				changeVal = curPropVal - oldInfo.m_recastInfo_ext[i - 1].m_propValue;
				changeLabel.gameObject.SetActive(true);
				m_isFail = changeVal <= 0;
				if( changeVal <= 0 )
				{
					changeLabel.text = Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_speacialprop_negative);
				}
				else
				{
					string changeStr = "";
					changeStr = type == 1 ? Math.Abs(changeVal).ToString("0.00%") : Math.Abs((int)changeVal).ToString();  
					changeLabel.text = "+" + changeStr;
				}
			}
			else
			{
				changeLabel.gameObject.SetActive(false); 
			}
		}

		// On a plain redraw the selection is reset to slot 1, and its cost rows are reloaded when
		// mastery info exists. A refresh after a recast keeps the player's current slot.
		if( !isRefresh )
		{	
			m_masteryToggleList[0].SetValue(true);
			if( m_curMasteryInfo != null )
			{
				OnClick_MasteryToggle(m_masteryToggleList[0].gameObject);
			}
		}
	}
	
	private void SetTip()
	{
		if( m_curPropCfg == null )
		{
			m_nextLevelTip.gameObject.SetActive(false);
			return;
		}
		
		// Current level and next level come from the active page's configuration.
		int currentLevel = m_curPage == 0 ? m_curPropCfg.Level : m_curMasteryCfg.Level;
		int nextLevel = m_curPage == 0 ? m_propertyNextLevel : m_masteryNextLevel;
		
		// The comparison always uses the property page's next level. The tip also stays hidden
		// when the next level is int.MaxValue.
		if( currentLevel >= m_propertyNextLevel || nextLevel == int.MaxValue )
		{
			m_nextLevelTip.gameObject.SetActive(false);
			return;
		}
		
		m_nextLevelTip.gameObject.SetActive(true);
		m_nextLevelTip.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_ui_text), nextLevel);
	}
	
	private void SetCost()
	{
		int[] costRes = new int[2];
		if( m_curPage == 0 )
		{
			// An absent configuration or three maxed properties leave the cost blank.
			if(m_curPropCfg == null || m_maxCount >= 3)
			{
				m_costLabel.text = "-/-";
				UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, null);
				return;
			}
			if( m_curPropCfg.ReCastValue.Length > 1 )
			{
				// Picks the cost row for the current recast value. With ReCastValue {100,300,600}
				// and a value of 350, row 0 is taken first and then row 2 (300 ≤ 350 ≤ 600). At
				// exactly 300, rows 1 and 2 both match and the later one, row 2, wins. Below 100,
				// row 0 stays.
				for (int i = 0; i < m_curPropCfg.ReCastValue.Length; i++)
				{
					if (i == 0)
					{
						costRes = m_curPropCfg.cost[0];
					}
					else if (m_curRecastVal >= m_curPropCfg.ReCastValue[i - 1] && m_curRecastVal <= m_curPropCfg.ReCastValue[i])
					{
						costRes = m_curPropCfg.cost[i];
					} 
				}
			}
			else
			{
				costRes = m_curPropCfg.cost[0];
			}
		}
		else
		{
			if( m_curSelectMasteryCostInfo == null )
			{
				m_costLabel.text = "-/-";
				UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, null);
				return;
			}
			// A maxed slot still shows the item icon from its first cost row, but no amount.
			if( m_maxMastery[m_curSelectMastery] )
			{
				m_costLabel.text = "-/-";
				Cfgitem maxCfg = Cfgitem.Get(m_curSelectMasteryCostInfo[0][0]);
				if( maxCfg != null )
				{
					UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, maxCfg.iconPath.ToString());
				}
				return;
			}
			
			// Starts at row 0 and moves to row i-1 for each threshold already reached. For
			// example, with thresholds {0.1,0.2,0.3} and a value of 0.25, the loop takes row 0 at
			// i=1 and row 1 at i=2, then stops; the last threshold is never tested.
			costRes = m_curSelectMasteryCostInfo[0];
			if( m_curSelectMasteryCostInfo.GetLength(0) > 1 )
			{	
				for( int i = 1;i < m_curSelectMasteryPropRange.Length;i++ )
				{
					if( m_curSelectMasteryVal >= m_curSelectMasteryPropRange[i - 1] )
					{
						costRes = m_curSelectMasteryCostInfo[i - 1];
					}
				}
			}
		}

		// Each cost row is {item id, count}.
		m_costItemId = costRes[0];
		int count = costRes[1];
		Cfgitem itemCfg = Cfgitem.Get(m_costItemId);
		if( itemCfg != null )
		{
			UIResourPath.SetAllIcon(ResourceType.Item, m_costIcon, itemCfg.iconPath.ToString());
		}
		
		// UILabelTool.SetMaterial writes the owned/needed text into the label. m_isEnough is the
		// negation of its return value and decides whether the buttons send a request or open the
		// item jump.
		m_isEnough = !UILabelTool.SetMaterial(m_costLabel, m_costItemId, count, 0);
	}
	
	/// <summary>
	/// Type 1 is a property recast effect, played over the property list with an extra burst at the
	/// equipment icon. Any other type plays on the mastery slot chosen by m_curEffectNodeId. Score
	/// picks the effect; a score outside 1 to 3 leaves the path empty.
	/// </summary>
	private void SetEffect(int score, int type)
	{
		string path = "";
		Transform parent = type == 1 ? m_effectNodeList[4] : m_effectNodeList[m_curEffectNodeId];
		Vector3 scale = type == 1 ? new Vector3(735, 700, 1) : new Vector3(540, 500, 1);
		if( type == 1 )
		{
			Singleton<VFXManager>.Instance.PlayAt("ui/vfx_25_156", m_effectNodeList[3].position, LayerUtils.UITop, null, 1, 1, false, true); 
		}
		switch(score)
		{
			case 1:
				path = type == 1 ? "vfx_25_157" : "vfx_25_167";
				break;
			case 2:
				path = type == 1 ? "vfx_25_158" : "vfx_25_161";
				break;
			case 3:
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_score_perfect), null, null, 0, MsgPriority.Low, true, true);
				path = type == 1 ? "vfx_25_159" : "vfx_25_162";
				break;
		}
		
		// A failed mastery recast always shows the failure effect, whatever the score.
		if( m_isFail && type == 2 )
		{
			path = "vfx_25_160";
		}
		LoadEffect(path, parent, scale);
	}
	
	void LoadEffect(string path, Transform parent, Vector3 scale)
	{
		// The effect is moved to the UI top layer and parented to the node at its local origin.
		// The scale is set after Play and then applied through ResetScale.
		Singleton<VFXManager>.Instance.LoadVFX<VFXffect>("ui/" + path, true, delegate(VFXffect vfx, object[] args)
		{
			if (vfx != null)
			{
				UnityUtils.SetLayerRecursively(vfx.transform, LayerUtils.UITop, true);
				vfx.transform.parent = parent;
				vfx.transform.localPosition = Vector3.zero;
				vfx.Play(true, true, true);
				vfx.transform.localScale = scale;
				vfx.ResetScale();
			}
		});
	}
	#region 事件
	/// <summary>
	/// Pages are hidden by zero scale rather than deactivation. Entering the mastery page always
	/// resets to slot 1, which recomputes its cost before SetTip and SetCost run for the new page.
	/// </summary>
	private void OnClick_Toggle(GameObject go)
	{
		go.GetComponent<UIToggle>().SetValue(true);
		if( go.name.Equals(m_propertyTog.name) )
		{
			m_property.localScale = Vector3.one;
			m_mastery.localScale = Vector3.zero;
			m_curPage = 0;
		}
		else
		{
			m_property.localScale = Vector3.zero;
			m_mastery.localScale = Vector3.one;
			m_curPage = 1;
			
			m_masteryToggleList[0].SetValue(true);
			OnClick_MasteryToggle(m_masteryToggleList[0].gameObject);
		}
		SetTip();
		SetCost();
	}
	
	// 属性重铸
	private void OnClick_PropertyButton(GameObject go)
	{
		// Nothing happens while PanelTool.IsInCross reports true.
		if (PanelTool.IsInCross(true))
		{
			return;
		}
		
		if( m_maxCount >= 3 )
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_prop_max), null, null, 0, MsgPriority.Low, true, true);
			return;
		}
		
		if( m_isEnough )
		{
			// The request carries the one-based part number. The result comes back through
			// OnRefresh.
			mgr.RequestEquipRecast((ushort)(m_selectPart + 1));
		}
		else
		{
			// Without enough material, opens the item's jump panel instead of sending a request.
			ItemJumpPanel.ItemJump(m_costItemId, new UIPanelName[] { UIPanelName.PlayerInfoPanel });
		}
	}
	
	// 精通重铸
	private void OnClick_MasteryButton(GameObject go)
	{
		if (PanelTool.IsInCross(true))
		{
			return;
		}
		
		if( m_curMasteryInfo == null )
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_speacialprop_unlock), null, null, 0, MsgPriority.Low, true, true);
			return;
		}
		// The selected slot is still locked when the server lists fewer extra properties than its
		// number.
		if( m_curMasteryInfo.Count < m_curSelectMastery )
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_speacialprop_unlock), null, null, 0, MsgPriority.Low, true, true);
			return;
		}
		if( m_maxMastery[m_curSelectMastery] )
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.equipRecast_speacialprop_max), null, null, 0, MsgPriority.Low, true, true);
			return;
		}
		if( m_isEnough )
		{
			mgr.ReqEquipRecastAdvance((ushort)(m_selectPart + 1), (ushort)(m_curSelectMastery));
			// Recorded when the request is sent, so that the later OnRefresh knows which slot
			// changed and where to play the effect.
			m_curChangeMastery = m_curSelectMastery;
			m_curEffectNodeId = m_curSelectMastery - 1;
		}
		else
		{
			ItemJumpPanel.ItemJump(m_costItemId, new UIPanelName[] { UIPanelName.PlayerInfoPanel });
		}
	}
	
	// 精通属性面板
	private void OnClick_MasteryToggle(GameObject go)
	{
		// Cleared first so that a locked slot leaves SetCost showing no cost.
		m_curSelectMasteryCostInfo = null;
		switch( go.name )
		{
		case "Switch0":
			m_curSelectMastery = 1;
			if( m_curMasteryInfo != null )
			{
				if( m_curMasteryInfo.Count >= 1 )
				{
					// Props_n entries from index 2 onward are copied as the cost thresholds that
					// SetCost compares against; Cost_n supplies the matching cost rows.
					m_curSelectMasteryPropRange = new float[m_curMasteryCfg.Props_1.Length - 2];
					for( int i = 2;i < m_curMasteryCfg.Props_1.Length;i++ )
					{
						m_curSelectMasteryPropRange[i - 2] = m_curMasteryCfg.Props_1[i];
					}
					m_curSelectMasteryCostInfo = m_curMasteryCfg.Cost_1;
					m_curSelectMasteryVal = m_curMasteryInfo[0].m_propValue;
				}
				else
				{
					m_curSelectMasteryCostInfo = null;
				}
			}
			else
			{
				m_curSelectMasteryCostInfo = null;
			}
			break;
		case "Switch1":
			m_curSelectMastery = 2;
			if( m_curMasteryInfo != null )
			{
				if( m_curMasteryInfo.Count >= 2 )
				{
					m_curSelectMasteryPropRange = new float[m_curMasteryCfg.Props_2.Length - 2];
					for( int i = 2;i < m_curMasteryCfg.Props_2.Length;i++ )
					{
						m_curSelectMasteryPropRange[i - 2] = m_curMasteryCfg.Props_2[i];
					}
					m_curSelectMasteryCostInfo = m_curMasteryCfg.Cost_2;
					m_curSelectMasteryVal = m_curMasteryInfo[1].m_propValue;
				}
				else
				{
					m_curSelectMasteryCostInfo = null;
				}
			}
			else
			{
				m_curSelectMasteryCostInfo = null;
			}
			break;
		case "Switch2":
			m_curSelectMastery = 3;
			if( m_curMasteryInfo != null )
			{
				if( m_curMasteryInfo.Count >= 3 )
				{
					m_curSelectMasteryPropRange = new float[m_curMasteryCfg.Props_3.Length - 2];
					for( int i = 2;i < m_curMasteryCfg.Props_3.Length;i++ )
					{
						m_curSelectMasteryPropRange[i - 2] = m_curMasteryCfg.Props_3[i];
					}
					m_curSelectMasteryCostInfo = m_curMasteryCfg.Cost_3;
					m_curSelectMasteryVal = m_curMasteryInfo[2].m_propValue;
				}
				else
				{
					m_curSelectMasteryCostInfo = null;
				}
			}
			else
			{
				m_curSelectMasteryCostInfo = null;
			}
			break;
		}
		
		SetCost();
	}
	
	/// <summary>
	/// Called through OnEquipRecastBack. oldInfo is the part's state before the recast, used for
	/// the change labels, and score and type choose the effect.
	/// </summary>
	private void OnRefresh(RecastPosInfo oldInfo = null, int score = 1, int type = 1)
	{
		SetPart(true, oldInfo);
		SetEffect(score, type);
		UpdateRedPoint(RedPointType.EquipRecast);
	}
	
	private void OnGoodsUpdateOne(byte bagType, byte sortId)
	{
		// Only updates for bag type 1 affect the cost display; any other bag is ignored.
		if( bagType != 1 )
		{
			return;
		}
		
		SetCost();
	}
	#endregion
}
