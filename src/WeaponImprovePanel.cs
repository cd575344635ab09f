/*
 * A panel that shows one of six god weapons and the player's transform skill, and lets the player
 * activate or level up the selected weapon. OnStart caches the UI parts and calls InitBtns, which
 * builds six tabs and selects the first. Selecting a tab runs UpdateInfo, which fills the left
 * side: level and cost through SetActiveInfo and SetMaterial, or activation material through
 * SetNoActiveInfo, then stat rows and transform-skill details through UpdateInfo_jx. The right
 * side loads a weapon model and effect from a pool through UpdateModel2, and OnUpdate spins them
 * every frame. The improve button sends a U2GS_LevelUpGodWeapon message, asks for confirmation
 * first when the weapon is not yet active, or opens ItemJumpPanel when the last cost refresh
 * flagged a material. Other code pushes new weapon data through the static UpdateWeaponInfo.
 */
using Common;
using Database;
using Goods;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using System;
using System.Collections.Generic;
using UI;
using UICommon;
using UniScene;
using UnityEngine;
using Common.CommonHelper;

/// <summary>
/// Panel state lives in fields. m_curShenQi and m_curWeaponInfo hold the weapon on the left side,
/// m_curLevel holds the level browsed with the model arrows, and materialNoEnoughId decides which
/// path the improve button takes.
/// </summary>
public class WeaponImprovePanel : UIScene
{
    /// <summary>
    /// Texture path that InitModelBg loads asynchronously into m_modelBg2 once, at start.
    /// </summary>
    const string modelBgPath = "Textures/UI/BG_Luna";
    /// <summary>
    /// Config row for the shown weapon at its current level. Only UpdateInfo sets it, and only
    /// after the row lookup succeeds. UpdateWeaponInfo compares ids against it, and
    /// OnClick_ImproveWeapon reads its level.
    /// </summary>
    Cfgshenqi m_curShenQi;
    WeaponImproveManager.WeaponInfo m_curWeaponInfo;

	/// <summary>
	/// Looks up the open panel in the default UI group. It does nothing when the panel is closed,
	/// when no weapon has been shown yet, or when the incoming id differs from the shown weapon. On
	/// a match it refreshes, in order, the info panel, the model and the tab tints.
	/// </summary>
	public static void UpdateWeaponInfo(WeaponImproveManager.WeaponInfo info)
	{
        WeaponImprovePanel tPanel = Game.GlobalUI.sharedInstance.TryGet<WeaponImprovePanel>(Game.GlobalUI.GroupId.Default);
        if(tPanel != null && tPanel.m_curShenQi != null && tPanel.m_curShenQi.id == info.id)
        {
            tPanel.UpdateInfo(info);
            tPanel.UpdateModel2();
            tPanel.ChangeIshave();
        }
	}

	/// <summary>
	/// Setup order matters here. Every transform and label must be cached before InitBtns runs,
	/// because InitBtns selects the first tab, and that calls UpdateInfo, which writes to nearly
	/// all of them. The red point callback registered at the end is removed again in OnPreDestroy.
	/// </summary>
	protected override void OnStart()
	{
	  UIManager.Instance.OpenCamera(Common.CameraType.UI_Optimize);
		offsetTrs = base.rootTransform.FindChild ("Anchor/Offset");

		//左边信息面板初始化,及按钮的添加
		m_contantAinfo = offsetTrs.FindChild ("Content");
		var panel = m_contantAinfo.FindChild ("BaseInfo");
		lvUpObj = panel.FindChild ("LvUp").gameObject;
		goMaxLevelTip = panel.FindChild ("MaxLevelTip").gameObject;
		transCost1 = panel.FindChild ("LvUp/Cost1");
		transCost2 = panel.FindChild ("LvUp/Cost2");
		m_lblCurrLevel = panel.FindChild("Level").GetComponent<UILabel>();
		m_lblNextLevel = panel.FindChild("NextLevel").GetComponent<UILabel>();
        m_goNextLevel = m_lblNextLevel.gameObject;
		transPropRoot = panel.FindChild("Props");
		m_lblTitle = panel.FindChild("Skill/Title").GetComponent<UILabel>();
		m_skillNameLab = panel.FindChild("Skill/SkillName").GetComponent<UILabel>();
		m_skillNameIcon = panel.FindChild("Skill/BG2/Icon").GetComponent<UISprite>();
		m_skillDescLab = panel.FindChild("Skill/PropsValue").GetComponent<UILabel>();
		panel = m_contantAinfo.FindChild("BaseDesc");
		baseDescObj = panel.gameObject;
		m_materialObj = panel.FindChild("Material").gameObject;
		m_materialIcon = panel.FindChild("Material/Item/Icon").GetComponent<UISprite>();
		m_materialBg = panel.FindChild("Material/Item/QualityBg").GetComponent<UISprite>();
		m_materialNum = panel.FindChild("Material/Desc").GetComponent<UILabel>();

		m_tittleshowinfo = panel.FindChild ("Material/bag/Name").GetComponent<UILabel> ();

		UIEventListener.Get(offsetTrs.FindChild("CloseButton").gameObject).onClick += OnClick_Close;
		UIEventListener.Get(panel.FindChild("ActiveBtn").gameObject).onClick += OnClick_ImproveWeapon;
		m_weaponImproBtn = m_contantAinfo.FindChild("BaseInfo/LvUp/Buttons/WeaponImpro").gameObject;
		UIEventListener.Get(m_weaponImproBtn).onClick += OnClick_ImproveWeapon;

		m_modelBg2 = base.rootTransform.FindChild("Anchor/Offset/Content2/Model/BG").GetComponent<UITexture>();
        m_modelParent2 = base.rootTransform.FindChild("Anchor/Offset/Content2/Model/Model");
	    // Loaded models are parented under this transform, so they inherit the fixed orientation
	    // and the uniform scale of 240 set here.
	    m_modelParent2.localEulerAngles = new Vector3(-90, -180, 0);
        m_modelParent2.localScale = new Vector3(240, 240, 240);
		m_bntNext = base.rootTransform.FindChild ("Anchor/Offset/Content2/Model/bntNext").gameObject;
		m_bntpre = base.rootTransform.FindChild ("Anchor/Offset/Content2/Model/bntpre").gameObject;
		// These handlers are assigned with "=", so any listener already on the arrow buttons is
		// replaced rather than added to.
		UIEventListener.Get (m_bntNext).onClick = btnNextWeaponHandler;
		UIEventListener.Get (m_bntpre).onClick = bntPreWeaponHandler;
		// The same Drag object serves two jobs: dragging rotates the model, and clicking switches
		// the panel to the skill content.
		UIEventListener.Get(base.rootTransform.FindChild("Anchor/Offset/Content2/Model/Drag").gameObject).onDrag += OnDragModel;
		UIEventListener.Get(base.rootTransform.FindChild("Anchor/Offset/Content2/Model/Drag").gameObject).onClick += OnClick_Drag;
		m_contantBinfo = base.rootTransform.FindChild ("Anchor/Offset/Content2/BaseInfo");
		m_whenOpen = m_contantBinfo.FindChild ("Label").gameObject;
		m_jxSkillIcon = m_contantBinfo.FindChild ("Skill/BG2/Icon").GetComponent<UISprite>();
	    m_jxSkillName = m_contantBinfo.FindChild("Skill/Name").GetComponent<UILabel>();
        m_jxSkillDesc = m_contantBinfo.FindChild("Skill/Desc").GetComponent<UILabel>();
	    m_weaponLevel = base.rootTransform.FindChild("Anchor/Offset/Content2/Top/Level");
		m_jxSkillLevel = m_weaponLevel.FindChild ("Lv").GetComponent<UILabel>();
		m_Name = base.rootTransform.FindChild ("Anchor/Offset/Content2/Name").GetComponent<UILabel>();
		m_weaponShowBtn = base.rootTransform.FindChild ("Anchor/Offset/Content2/Top/WeaponBtn").gameObject;
		UIEventListener.Get(m_weaponShowBtn).onClick += OnClick_Drag;
		// The label's initial text is kept as a format string. The null check means the first
		// captured text is reused even after the label has been overwritten.
		// m_jxSkillProgressFormat and m_jxPropsFormat below follow the same rule.
		if (m_jxSkillLevelFormat == null)
			m_jxSkillLevelFormat = m_jxSkillLevel.text;
		Transform t = m_weaponLevel.FindChild("progressbar/bar");
		m_jxSkillBarTF = t;
		m_jxSkillBar = t.GetComponent<UISprite>();
		// The full bar width is twice the sprite's initial width. For example, a 200-wide sprite
		// gives a length of 400, which UpdateInfo_jx scales by experience.
		m_jxSkillBarLength = m_jxSkillBar.localSize.x * 2;
		m_jxSkillProgress = m_weaponLevel.FindChild("progressbar/progress").GetComponent<UILabel>();
		if (m_jxSkillProgressFormat == null)
			m_jxSkillProgressFormat = m_jxSkillProgress.text;
		m_jxProps = m_contantBinfo.FindChild("Props/Props");
        if (m_jxPropsFormat == null)
			m_jxPropsFormat = m_jxProps.FindChild("Props0/prop").GetComponent<UILabel>().text;

		//开始初始化
		m_curLevel = Singleton<WeaponImproveManager>.Instance.GetWakeSkillLv ();
		InitBtns ();
		UpdateModel2 ();
		changeInfo (true);
		InitModelBg(modelBgPath, m_modelBg2);

		Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(UpdateRedPoint, RedPointType.WeaponImprove);
        Singleton<VFXManager>.Instance.PreloadPrefab ("ui/vfx_25_82", true, true);
	}

	/// <summary>
	/// Clicks within m_clickWaitTime of the last accepted click are ignored. The timer restarts
	/// even when no step is taken. Each step lowers m_curLevel by 4, for example 8 becomes 4, which
	/// is passed to UpdateModel2. Nothing steps when m_curLevel is already 0 or below.
	/// </summary>
	void bntPreWeaponHandler(GameObject go){
		if (Time.time < m_clickInitTime)
			return;

		if (m_curLevel > 0) {
			m_curLevel -= 4;
			UpdateModel2 (m_curLevel);
		}
		m_clickInitTime = Time.time + m_clickWaitTime;
    }

	/// <summary>
	/// This steps up by 4 only when a Cfgtransformspell row exists at the target level. At the last
	/// configured level the click only restarts the throttle timer.
	/// </summary>
	void btnNextWeaponHandler(GameObject go){
		if (Time.time < m_clickInitTime)
			return;

        Cfgtransformspell nextCfg = Cfgtransformspell.Get (m_curLevel + 4);
        if (nextCfg != null) {
			m_curLevel += 4;
			UpdateModel2 (m_curLevel);
		}
		m_clickInitTime = Time.time + m_clickWaitTime;
    }

    /// <summary>
    /// The type argument is ignored; the global WeaponImprove red point state is read directly. Tab
    /// i's dot is shown only when that state is on and weapon id i+1 can level up. The method needs
    /// the six entries that InitBtns adds to listGoRedPoint.
    /// </summary>
    void UpdateRedPoint(RedPointType type)
    {
        bool show = Singleton<RedPointManager>.Instance.GetRedPointState(RedPointType.WeaponImprove);
        for (int i = 0; i < 6; ++i)
        {
            listGoRedPoint[i].SetActive(show && Singleton<WeaponImproveManager>.Instance.WeaponLevelUpAble(i + 1));
        }
    }

	/// <summary>
	/// Rotation is a fixed -2 degrees per frame around local Z, so the spin speed follows the frame
	/// rate. The model and the effect turn together. Tab tints are recomputed every frame as well.
	/// </summary>
	public override void OnUpdate()
	{
		if (m_model2 != null) {
			m_model2.transform.Rotate(0f, 0f, direction);
		}

		if (m_modelFX2 != null) {
			m_modelFX2.transform.Rotate(0f, 0f, direction);
		}
		ChangeIshave();
    }

	/// <summary>
	/// Undoes OnStart's camera and red point registration. Both singletons are checked for null
	/// first, since either may already be gone when the panel is destroyed.
	/// </summary>
	protected override void OnPreDestroy ()
	{
        if (UIManager.Instance != null) {
            UIManager.Instance.CloseCamera(Common.CameraType.UI_Optimize);
        }
        if (Singleton<RedPointManager>.Instance != null) {
            Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, RedPointType.WeaponImprove);
        }
	}

	/// <summary>
	/// The early returns stop a second call from adding duplicate entries to the three lists. All
	/// six Clone objects are cached, but only the first list.Count of them get a click handler.
	/// Here list.Count is the number of level-1 weapon configs, and each clickable tab's parameter
	/// is its weapon id, i+1.
	/// </summary>
	void InitBtns(){
		if (listGoItemSelected.Count > 0)
			return;
		if (listGoItemUnHave.Count > 0)
			return;
		var panelBtn = offsetTrs.FindChild ("ChangeButton").gameObject;
		List<Cfgshenqi> list = Cfgshenqi.GetByLevel(1);
		for (int i = 0; i < 6; i++) {
			var clone = offsetTrs.FindChild("ChangeButton/Clone"+(i+1));
			listGoItemSelected.Add(clone.FindChild("HighSprite").gameObject);
			listGoRedPoint.Add(clone.FindChild("SpRP").gameObject);
            listGoItemUnHave.Add(clone.FindChild("Background").gameObject);
            if (i < list.Count)
            {
                UIEventListener.Get(clone.gameObject).onClick = OnClick_ChangeBtn;
                UIEventListener.Get(clone.gameObject).parameter = i + 1;
            }
		}

		// The parent of the first HighSprite is Clone1, whose listener parameter is 1, so this
		// selects weapon 1 exactly as a click on the tab would.
		OnClick_ChangeBtn (listGoItemSelected [0].transform.parent.gameObject);
		ChangeIshave ();
	}

    /// <summary>
    /// Key 0 in m_weaponInfo is skipped; key k tints tab k-1. A tab is white when its weapon level
    /// is above 0 and gray otherwise. For example, key 3 with weaponLv 0 turns Clone3's background
    /// gray. Any other key must fall between 1 and the six tab entries.
    /// </summary>
    void ChangeIshave()
    {
		WeaponImproveManager.WeaponInfo info;
		foreach(int index in Singleton<WeaponImproveManager>.Instance.m_weaponInfo.Keys){
			info = Singleton<WeaponImproveManager>.Instance.m_weaponInfo[index];
			if (index != 0) {
				if(info.weaponLv > 0){
					listGoItemUnHave[index - 1].GetComponent<UISprite>().color =Color.white;
				}else{
					listGoItemUnHave[index - 1].GetComponent<UISprite>().color =Color.gray;
				}
			}
		}
    }

	UILabel m_lblCurrLevel;
	UILabel m_lblNextLevel;
    GameObject m_goNextLevel;

	//新加左边的显示面板
	Transform transPropRoot;
	GameObject baseDescObj;
	GameObject lvUpObj;
    GameObject goMaxLevelTip;
	UILabel m_lblTitle;
	UILabel m_skillNameLab;
	UISprite  m_skillNameIcon;
	UILabel m_skillDescLab;
	UITexture m_modelBg;
	Transform m_model;
    UnityEngine.Vector3 m_modelPos = UnityEngine.Vector3.zero;

	//材料
	GameObject m_materialObj;
	UISprite m_materialIcon;
	UISprite m_materialBg;
	UILabel m_materialNum;

	GameObject m_bntNext;
	GameObject m_bntpre;

	GameObject m_weaponImproBtn;

	GameObject m_weaponShowBtn;

	Transform offsetTrs;

	Transform m_contantAinfo; //基本信息
	Transform m_contantBinfo; //技能信息

	Transform transCost1;
	Transform transCost2;
	AnimationPlayer m_weaponAnim;

	/// <summary>
	/// Level whose model the arrows display. It starts at the wake skill level and moves in steps
	/// of 4.
	/// </summary>
	int m_curLevel;
	/// <summary>
	/// Earliest Time.time at which the next arrow click is accepted. Each accepted click sets it to
	/// now plus 0.3 seconds.
	/// </summary>
	float m_clickInitTime;
	float m_clickWaitTime = 0.3f;
    /// <summary>
    /// Selected tab, equal to the weapon id from 1 to 6. It defaults to 1.
    /// </summary>
    protected int m_selectShowIndex = 1;

	List<GameObject> listGoItemSelected = new List<GameObject>();
	List<GameObject> listGoItemUnHave = new List<GameObject>(); 
	List<GameObject> listGoRedPoint = new List<GameObject>();

	/// <summary>
	/// Degrees per frame that OnUpdate applies to the model and effect around local Z.
	/// </summary>
	float direction = -2;
	/// <summary>
	/// If info is null, or there is no config for its id and level, nothing changes, including
	/// m_curShenQi. An inactive weapon (weaponLv 0 or below) shows its level-1 row with no
	/// comparison, then the activation material. An active weapon shows its current row against the
	/// next. For example, weaponLv 3 compares row 3 with row 4, and at the last row nextCfg is
	/// null.
	/// </summary>
	private void UpdateInfo(WeaponImproveManager.WeaponInfo info)
	{
		if (info == null)
			return;

        Cfgshenqi curCfg = Cfgshenqi.GetByIdAndLevel(info.id, info.weaponLv);
		if (curCfg == null)
			return;
        Cfgshenqi nextCfg = Cfgshenqi.GetByIdAndLevel(info.id, info.weaponLv + 1);

		m_curShenQi = curCfg;
		m_curWeaponInfo = info;
		if (info.weaponLv <= 0)
		{
			SetActiveInfo(nextCfg, info, info.skillLv, null,info.weaponLv);
			// SetActiveInfo has just switched the level-up block on. This call switches it off
			// again and shows the description block, so an inactive weapon ends with only the
			// material view visible.
			SetNoActiveInfo(curCfg);
		}
        else
		{
			SetActiveInfo(curCfg, info, info.skillLv, nextCfg,info.weaponLv);
		}
        WeaponUpPanel.Update(info, curCfg);
		//武器及技能的显示

		UpdateInfo_jx (curCfg, info);
        UpdateRedPoint(RedPointType.WeaponImprove);
    }

	/// <summary>
	/// When called for an inactive weapon, nextCfg is null and weaponLv is 0, so both the level-up
	/// block and the max-level tip are hidden. When nextCfg is null for an active weapon, the
	/// current level is centered and marked as maximum. Otherwise the level moves left to make room
	/// for skillLv+1 and the costs.
	/// </summary>
	private void SetActiveInfo(Database.Cfgshenqi info, WeaponImproveManager.WeaponInfo weaponInfo, int skillLv, Database.Cfgshenqi nextCfg,int weaponLv)
	{
		SetObjActive (true);
		// 武器名字
		m_lblTitle.text = info.name;
        m_lblCurrLevel.text = TextManager.GetText_S(TextDef.A_11) + " " + skillLv +(((weaponLv > 0) && ( nextCfg== null))?"[00ff00](" + TextManager.GetText_S(TextDef.got_max_level) + ")[-]":"");
        m_goNextLevel.SetActive(nextCfg != null);
		if (nextCfg == null)
		{
			m_lblCurrLevel.transform.localPosition = new Vector3 (0, 5, 0);
			lvUpObj.SetActive(false);
            goMaxLevelTip.SetActive(weaponLv > 0);
		}
		else
		{
			lvUpObj.SetActive (true);
            goMaxLevelTip.SetActive(false);
			m_lblCurrLevel.transform.localPosition = new Vector3 (-90, 5, 0);
			m_lblNextLevel.text = TextManager.GetText_S(TextDef.A_11) + " " + (skillLv+1);
			int count = 0;
			// Reset before the cost rows are filled, so the flag reflects only this refresh. Items
			// are processed before money, so an item id takes precedence when both are flagged.
			materialNoEnoughId = 0;
			SetMaterial(transCost2, nextCfg.NeedItem, ref count, false); // 花费物品
			SetMaterial (transCost1, nextCfg.NeedMoney, ref count, true); // 花费金钱
		}

		// Stats are chosen by the player's career. The next-level array is passed only when a next
		// row exists, and ShowWeaponProps uses it only for active weapons.
		ShowWeaponProps(WeaponImproveManager.GetAttributeByCareer(info, (Career) ItemCheck.GetCareer), nextCfg == null? null : WeaponImproveManager.GetAttributeByCareer(nextCfg, (Career) ItemCheck.GetCareer), weaponLv);
        {
            Database.Cfgskill db = Database.Cfgskill.Get(WeaponImproveManager.getSkillIDFromSkillIDs(info.skill));
            if (db != null) {
                m_skillNameLab.text = db.SkillName;
                m_skillNameIcon.spriteName = "Skill_" + db.SkillIcon;
                m_skillDescLab.text = SkillPanelLogic.NewReplaceString(db.SkillInfo, db.SkillData, skillLv,0,true);
            } else {
                m_skillNameLab.text = string.Empty;;
                m_skillNameIcon.spriteName = "";
                m_skillDescLab.text = string.Empty;
            }

            // This runs on every refresh, so the handler is assigned rather than added. One click
            // opens the tips once.
            UIEventListener.Get(m_skillNameIcon.gameObject).onClick = OpenSkilltips;
            // The tips data carries next-level text and a title only while the skill's MaxLevel
            // allows skillLv+1. For example, MaxLevel 5 with skillLv 5 gives no next text, and the
            // last flag is set to true.
            if (db != null) {
                string currinfo = SkillPanelLogic.NewReplaceString(db.SkillInfo, db.SkillData, skillLv, 0, true);
                string nextinfo = null;
                SkillTipsInfo skilldata;
                if (db.MaxLevel >= (skillLv + 1)) {
                    nextinfo = SkillPanelLogic.NewReplaceString(db.SkillInfo, db.SkillData, skillLv + 1, 0, true);
                    string title = string.Format(TextManager.GetText_S(Locale.TextDef.godWeapon_nextlevel), info.name, skillLv + 1);
                    skilldata = new SkillTipsInfo(db, currinfo, nextinfo, title, false);
                } else {
                    skilldata = new SkillTipsInfo(db, currinfo, nextinfo, null, true);
                }
                UIEventListener.Get(m_skillNameIcon.gameObject).parameter = skilldata;
            }
        }
	}

	/// <summary>
	/// The id of the first cost entry for which UILabelTool.SetMaterial returned true; 0 means
	/// none. Any nonzero value sends the improve button to ItemJumpPanel instead of the server.
	/// </summary>
	int materialNoEnoughId;

	/// <summary>
	/// Every entry writes to the same label and icon under trs, so with several entries the last
	/// entry that has an item config is what stays on screen. Money entries pass a negated id to
	/// UILabelTool, for example id 2 becomes -2. They are also mapped through WealthType to an
	/// item, and that item's id is what gets recorded.
	/// </summary>
	private void SetMaterial(Transform trs, Materialcost[] materials, ref int count, bool isMoney)
	{
		if(materials == null)
			return;
		for (int i = 0; i < materials.Length; i++)
		{
			Cfgitem itemDb = null;
			UILabel lbl = trs.GetComponent<UILabel>();
			if (isMoney)
			{
				itemDb = Cfgitem.GetFromDict(ItemSet.GetWealthyItemId((WealthType)materials[i].id));
				if (UILabelTool.SetMaterial(lbl, -materials[i].id, materials[i].needNum) && materialNoEnoughId == 0 && itemDb != null)
					materialNoEnoughId = itemDb.id;
			}
			else
			{
				itemDb = Cfgitem.GetFromDict(materials[i].id);
				if (UILabelTool.SetMaterial(lbl, materials[i].id, materials[i].needNum) && materialNoEnoughId == 0)
					materialNoEnoughId = materials[i].id;
			}
			if (itemDb != null)
			{
				UISprite spriteIcon = trs.FindChild("Icon").GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Item, spriteIcon, itemDb.iconPath.ToString());
				// itemDb is declared inside the loop, so each closure captures its own entry.
				// Because the handler is assigned, the icon keeps only the last entry's tooltip.
				UIEventListener.Get(spriteIcon.gameObject).onClick = (_go) => {
					Singleton<BaseTips>.Instance.TipsPanelShow(itemDb,_go);
				};
				count += 1;
			}
		}
			
	}

	/// <summary>
	/// Reads the row one level above the config passed in, which for an inactive weapon is level 1.
	/// Only its first NeedItem entry is shown, as an icon, a quality background, a tooltip and an
	/// owned/needed count such as "3/10". The whole material block is hidden when there is no item
	/// entry or no item config.
	/// </summary>
	private void SetNoActiveInfo(Cfgshenqi info)
	{
        SetObjActive(false);
        bool show = false;
        Cfgshenqi db = Cfgshenqi.GetByIdAndLevel(info.id, info.level + 1);
        if (db.NeedItem != null && db.NeedItem.Length > 0)
        {
            Cfgitem item = Cfgitem.GetFromDict(db.NeedItem[0].id);
            if (item != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, m_materialIcon, item.iconPath.ToString());
                var number =  BackpackInfoManager.GetItemNum(0, db.NeedItem[0].id);
                m_materialNum.text = number + "/" + db.NeedItem[0].needNum;
                UIResourPath.SetQualityBgGrid(m_materialBg, item.quality);
                UIEventListener.Get(m_materialIcon.gameObject).onClick = (_go) => {
                    Singleton<BaseTips>.Instance.TipsPanelShow(item.id,_go);
                };
                m_tittleshowinfo.text = item.product;
                show = true;
            }
        }
        m_materialObj.SetActive(show);
    }

	/// <summary>
	/// true shows the level-up block and hides the description. false does the reverse. null hides
	/// both.
	/// </summary>
	private void SetObjActive(bool? isActive)
	{
		lvUpObj.SetActive (isActive.HasValue && isActive.Value);
		baseDescObj.SetActive (isActive.HasValue && !isActive.Value);
	}

	/// <summary>
	/// Fills at most four fixed rows under transPropRoot. Rows past props.Length, or whose property
	/// id has no CfgbattlePropInfo, are hidden. The comparison layout needs props2 and a weapon
	/// level above 0: Value1 moves to x 25 and Value2 shows props2 at the same index. Otherwise
	/// Value1 sits alone at x 165. props2 must therefore have an entry for every row shown.
	/// </summary>
	private void ShowWeaponProps(TProperty[] props, TProperty[] props2, int weaponLv)
	{
		if (props == null)
			return;
		for (int i = 0; i < 4; i ++)
		{
			Transform tfProp = transPropRoot.GetChild(i);
			if (i >= props.Length)
			{
				tfProp.gameObject.SetActive(false);
			}
			else
			{
				Database.CfgbattlePropInfo propData = Database.CfgbattlePropInfo.Get(props[i].id);
				if (propData == null)
				{
					tfProp.gameObject.SetActive(false);
				}
				else
				{
					tfProp.gameObject.SetActive(true);
					tfProp.FindChild("Name").GetComponent<UILabel>().text = propData.desc;
					Transform value1 = tfProp.FindChild("Value1");
					bool haveValue2 = props2 != null && weaponLv > 0;
					value1.localPosition = haveValue2? new Vector3(25, 0, 0): new Vector3(165, 0, 0);
					// Only Value1 is wrapped in m_jxPropsFormat, the format captured from the
					// skill props label in OnStart. Value2 shows the raw attribute text.
					value1.GetComponent<UILabel>().text = string.Format(m_jxPropsFormat,UIData.GetAttributrInfo(propData.display,props[i].value,props[i].calcType));
					Transform value2 = tfProp.FindChild("Value2");
                    if (haveValue2)
					{
						value2.gameObject.SetActive(true);
						tfProp.FindChild("Value2").GetComponent<UILabel>().text = UIData.GetAttributrInfo(propData.display, props2[i].value,props2[i].calcType);
					}
					else
					{
						value2.gameObject.SetActive(false);
					}
				}
			}
		}
	}
		

	private void OnClick_Close(GameObject go)
	{
        UIManager.Instance.CloseScene(this);
	}

	#region 模型部分WeaponModelPanel
	/// <summary>
	/// 初始化模型背景图片
	/// </summary>
	private void InitModelBg(string modelBg,UITexture UItexture)
	{
		WeaponImprovePanel tPanel = this;
        TextureLoader.AsyncLoadTexture(modelBg,
            (UnityEngine.Object retObject) =>
            {
                Texture2D texture = retObject as Texture2D;
                if (tPanel != null && UItexture != null && texture != null)
                {
                    UItexture.mainTexture = texture;
                    m_dynaUsedTextures.Add(texture);
				}
				else
				{
					TextureLoader.UnloadTexture(ref texture);
				}
				tPanel = null;
            },
            0);
	}

	/// <summary>
	/// A level of 0 means "current": it resets m_curLevel to the wake level and shows at least
	/// level 1. For example, a wake level of 0 gives m_curLevel 0 and displays the level-1 config.
	/// The name label replaces the level block whenever the wake level is below the shown config's
	/// startLevel.
	/// </summary>
	private void UpdateModel2(int level = 0)
	{
        int curLevel = Singleton<WeaponImproveManager>.Instance.GetWakeSkillLv();
        if (level == 0) {
            m_curLevel = curLevel;
        }
        int career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        int tLevel = (curLevel <= 0 ? 1:curLevel);

        Database.Cfgtransformspell.DataInfo curCfg = Database.Cfgtransformspell.GetDataByCareerAndLevel(career, (level > 0? level:tLevel));
        Database.Cfgtransformspell.DataInfo nextCfg = Database.Cfgtransformspell.GetDataByCareerAndLevel(career, m_curLevel + 1);
        Database.Cfgtransformspell dbb = Database.Cfgtransformspell.Get(m_curLevel - 4);
        Database.Cfgtransformspell dbs = Database.Cfgtransformspell.Get(m_curLevel + 4);
        if (curCfg == null)
			return;
        if (curLevel >= curCfg.startLevel) {
			m_Name.gameObject.SetActive (false);
			m_weaponLevel.gameObject.SetActive (true);
		}else{
			m_weaponLevel.gameObject.SetActive (false);
			m_Name.gameObject.SetActive (true);
			m_Name.text = string.Format(TextManager.GetText_S(TextDef.transformskill_text1),curCfg.startLevel);
		}

		string modelPath = curCfg.mainWeapon;
		// The old model is released before a new load starts. The load callback releases again, in
		// case another load finished in between, so only one model instance is held at a time.
		if (m_model2 != null)
		{
			m_model2.parent = null;
            GameAssetsLoader.Unload(ref m_model2);
		}
		if(ResourcesUtils.ExistAsset(modelPath,  AssetsUtils.m_extPrefab))
		{
			// Loading is asynchronous. The callback unloads any instance already stored before
			// storing the result.
			Res.ResManager.Instance.LoadAssetsFromPool(modelPath, GameObjectPool.rolePool, (trans, retPath, arr) => {
				if (trans != null)
				{
					if (m_model2 != null)
					{
						m_model2.parent = null;
						GameAssetsLoader.Unload(ref m_model2);
					}
					m_model2 = trans;
					OnModelLoaded2(m_model2);
				}
			});
		}
			
		// The effect is loaded only when the config names one and the "VFX/" prefab exists. The
		// old effect is always released first, so a config without an effect leaves none on
		// screen.
		string effectpath = string.Format("VFX/{0}",curCfg.vfx);
		if (m_modelFX2 != null)
		{
			m_modelFX2.parent = null;
            GameAssetsLoader.Unload(ref m_modelFX2);
		}
		if (!string.IsNullOrEmpty(curCfg.vfx) && ResourcesUtils.ExistAsset(effectpath, AssetsUtils.m_extPrefab))
		{
			Res.ResManager.Instance.LoadAssetsFromPool(effectpath, GameObjectPool.rolePool, (trans, retPath, arr) => {
				if (trans != null)
				{
					if (m_modelFX2 != null)
					{
						m_modelFX2.parent = null;
						GameAssetsLoader.Unload(ref m_modelFX2);
					}
					m_modelFX2 = trans;
					OnModelLoaded2(m_modelFX2);
				}
			});
		}
	}

	/// <summary>
	/// Places a loaded model or effect at the UI ModelPos anchor, converted into 3D camera space.
	/// Its Xffect components are pointed at the 3D UI camera so they render there. The scale comes
	/// from the config for the wake level (at least 1), not from the level browsed with the arrows.
	/// </summary>
	private void OnModelLoaded2(Transform trans)
	{
		if (trans != null)
		{
		Transform parent = offsetTrs.FindChild("Content2/Model/ModelPos");
		m_modelPos2 = UIHelps.GetPositionFromUICameraTo3DCamera(parent.position);
		Camera camera = UIManager.Instance.Camera3D;
			var xffs = trans.GetComponentsInChildren<Xft.XffectComponent>();
		for(int i = 0; i < xffs.Length; i ++)
		{
				if(xffs[i] != null)
			{
					xffs[i].MyCamera = camera;
			}
		}
			Cfgtransformspell.WeaponModleAdjustSP asp = new Cfgtransformspell.WeaponModleAdjustSP();
        int career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        int level = Singleton<WeaponImproveManager>.Instance.GetWakeSkillLv();

            Cfgtransformspell.DataInfo curCfg = Cfgtransformspell.GetDataByCareerAndLevel(career, (level <= 0 ? 1 : level));
            asp = curCfg.ASP;
            trans.parent = m_modelParent2;
			UnityUtils.SetLayerRecursively(trans, LayerUtils.UIRole);
			trans.localEulerAngles = new Vector3 (0, -28, 0);
			trans.localScale = asp.s;
			trans.position = m_modelPos2;
		}
    }

	/// <summary>
	/// The drag turns only the model, by the horizontal drag distance around local Z. The effect
	/// keeps its own spin.
	/// </summary>
	void OnDragModel(GameObject go, Vector2 delta)
	{
		if (m_model2 != null)
		{
			m_model2.transform.Rotate(0f, 0f, -delta.x);
		}
	}
	#endregion


	private enum WIPState
	{
		WIPS_QL,
		WIPS_JX,
		WIPX_Count,
	}

	WIPState m_state;
	Transform m_weaponLevel;

	/// <summary>
	/// There are three paths. A weapon at level 0 or below gets a confirmation dialog naming its
	/// first activation item, and confirming sends the level-up message. A nonzero
	/// materialNoEnoughId jumps to that item's source, with the two panels to return to. Otherwise
	/// the message is sent directly and the upgrade effect is replayed.
	/// </summary>
	private void OnClick_ImproveWeapon(GameObject go)
	{
		if(m_curShenQi == null)
			return;
		if(m_curShenQi.level <= 0)
		{
			Cfgshenqi nextCfg = Cfgshenqi.GetByIdAndLevel(m_curShenQi.id, m_curShenQi.level + 1);
			if (nextCfg == null)
				return;
			if (nextCfg.NeedItem[0] == null)
				return;
			Cfgitem item = Cfgitem.GetFromDict(nextCfg.NeedItem[0].id);
			if (item == null)
				return;
			Action action = () => {
				var netMsg = new U2GS_LevelUpGodWeapon();
				// The message field is a byte, so the weapon id is narrowed with a cast.
				netMsg.m_weaponID = (byte)m_curShenQi.id;
				Networker.Instance.SendMessage(netMsg);
			};
            ButtonInformation _yesCallback = new ButtonInformation();
            ButtonInformation _noCallback = new ButtonInformation();
            _yesCallback.buttonName = TextManager.GetText_S(Locale.TextDef.C_4);
            _yesCallback.buttonFunc = delegate()
            {
                action.Invoke();
            };
            _noCallback.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                            string.Format(TextManager.GetText_S(Locale.TextDef.godWeapon_toActive), nextCfg.NeedItem[0].needNum, GoodsValue.GetRGBColor(item.quality), item.name),
                            _yesCallback, _noCallback
                       );
			return;
		}
			
		if(materialNoEnoughId != 0)
		{
			ItemJumpPanel.ItemJump(materialNoEnoughId,new UIPanelName[]{UIPanelName.WeaponUpPanel,UIPanelName.WeaponImprovePanel});
			return;
		}

		var netMsg2 = new U2GS_LevelUpGodWeapon ();
		netMsg2.m_weaponID = (byte)m_curWeaponInfo.id;
		Networker.Instance.SendMessage(netMsg2);
        // The previous upgrade effect is unloaded by its stored id before the new one is played,
        // so rapid clicks do not stack effects.
        Singleton<VFXManager>.Instance.Unload(currVFXId);
        currVFXId = Singleton<VFXManager>.Instance.PlayAt("ui/vfx_25_82", new Vector3(-0.3f, -0.1f, 0f), LayerUtils.UITop, null, 1f, 0.4f, false, true);
	}

	/// <summary>
	/// The listener parameter is the weapon id that InitBtns set. Only the matching tab is
	/// highlighted, and the panel switches back to the base info content.
	/// </summary>
	private void OnClick_ChangeBtn(GameObject go){
        m_selectShowIndex = Convert.ToInt32(UIEventListener.Get (go).parameter);
		UpdateInfo (Singleton<WeaponImproveManager>.Instance.GetWeaponInfoById (m_selectShowIndex));
		for (int i = 1; i <= listGoItemSelected.Count; i ++) {
			listGoItemSelected [i - 1].SetActive (i == m_selectShowIndex);
		}
		changeInfo (true);
	}

	private void OnClick_Drag(GameObject go){
		changeInfo(false);
	}

	/// <summary>
	/// Exactly one of the two contents is visible: true shows base info, false shows the skill
	/// content.
	/// </summary>
	private void changeInfo(bool bol){
		if (bol) {
			m_contantAinfo.gameObject.SetActive (true);
			m_contantBinfo.gameObject.SetActive (false);
		} else {
			m_contantAinfo.gameObject.SetActive (false);
			m_contantBinfo.gameObject.SetActive (true);
		}
	}
	/// <summary>
	/// Id returned by VFXManager.PlayAt for the last upgrade effect. It starts at 0 and is unloaded
	/// on the next improve click.
	/// </summary>
	private uint currVFXId;

	#region 自然之力

	UITexture m_modelBg2;
	Transform m_model2;
	Transform m_modelFX2;
	Transform m_modelParent2;
	UnityEngine.Vector3 m_modelPos2 = UnityEngine.Vector3.zero;

	//技能
	UISprite m_jxSkillIcon;
	UILabel m_jxSkillName;
	UILabel m_Name;

	UILabel m_jxSkillDesc;
	UILabel m_jxSkillLevel;
	string m_jxSkillLevelFormat;
	//进度条
	Transform m_jxSkillBarTF;
	UISprite m_jxSkillBar;
	/// <summary>
	/// Bar width that represents a full experience bar. It is set once in OnStart.
	/// </summary>
	float m_jxSkillBarLength;
	UILabel m_jxSkillProgress;
	string m_jxSkillProgressFormat;
	//左边信息面板初始化
	UILabel m_tittleshowinfo;
	Transform m_jxProps;
	string m_jxPropsFormat;
	/// <summary>
	/// One wantprop format for each of the five skill property rows. Each is captured from its
	/// label on the first refresh.
	/// </summary>
	string[] m_jxWantPropFormats = new string[5];

	GameObject m_whenOpen;

	/// <summary>
	/// 跟新信息
	/// </summary>
	void UpdateInfo_jx(Cfgshenqi info,WeaponImproveManager.WeaponInfo weaponInfo)
	{
		WeaponImproveManager wim = Singleton<WeaponImproveManager>.Instance;

        if (wim.HasActiveGodWeapon()) {
			base.rootTransform.FindChild ("Anchor/Offset/Content2/Temp").gameObject.SetActive (false);
			Cfgtransformspell tmped = Cfgtransformspell.Get(m_curLevel-4);
		}

        int curLevel = wim.GetWakeSkillLv();
        //技能数据
        int career = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        Cfgtransformspell.DataInfo curCfg = Cfgtransformspell.GetDataByCareerAndLevel(career, curLevel);
        Cfgtransformspell.DataInfo nextCfg = Cfgtransformspell.GetDataByCareerAndLevel(career, curLevel + 1);
        //技能升级信息
        var SkillInfo = wim.GetActiveSkill();
        int skillExpLeft = SkillInfo.expLeft; //当前技能经验剩余
        float skillProgress = 0;

        if (nextCfg == null)
        {
            m_jxSkillBar.SetRect(m_jxSkillBarTF.localPosition.x, m_jxSkillBarTF.localPosition.y, m_jxSkillBarLength, m_jxSkillBar.localSize.y);
            m_jxSkillProgress.text = TextManager.GetText_S(TextDef.godWeapon_levelmax);
        }
        else
        {
            if (nextCfg.exp > 0)
                //经验条
                skillProgress = m_jxSkillBarLength * skillExpLeft / nextCfg.exp;
            m_jxSkillBar.gameObject.SetActive(skillProgress > 1f);
            m_jxSkillBar.SetRect(m_jxSkillBarTF.localPosition.x, m_jxSkillBarTF.localPosition.y, skillProgress, m_jxSkillBar.localSize.y);
            m_jxSkillProgress.text = string.Format(m_jxSkillProgressFormat, skillExpLeft, nextCfg.exp);
        }

        // At wake level 0 the skill section falls back to the level-1 config, hides the property
        // rows and shows the m_whenOpen label instead.
        if (curLevel == 0)
        {
            curCfg = Cfgtransformspell.GetDataByCareerAndLevel(career, 1);
			m_contantBinfo.FindChild ("Props").gameObject.SetActive (false);
			m_whenOpen.SetActive (true);
		}else{
			m_contantBinfo.FindChild ("Props").gameObject.SetActive (true);
			m_whenOpen.SetActive (false);

		}
			
        if (curCfg == null)
            return;
        // The stat data comes from a chain of lookups: skill, its first effect, that effect's
        // Param1 buff, then the growth row. If any link is 0 or missing, the method stops. Labels
        // written before that point keep their new text, and later ones keep their old text.
        int transformID = curCfg.transformId; //变身技能
        if (transformID == 0)
            return;
        Cfgskill sDb = Cfgskill.Get(transformID);
        if (sDb == null)
            return;
        m_jxSkillName.text = sDb.SkillName;
        m_jxSkillDesc.text = sDb.SkillInfo;

        m_jxSkillLevel.text = string.Format(m_jxSkillLevelFormat, curLevel);
        if (sDb.Effects == null)
            return;
        if (sDb.Effects.Length == 0)
            return;
        int effectID = 0;
        effectID = sDb.Effects[0];
        if (effectID == 0)
            return;
        Cfgskill_effect skill_effect = Cfgskill_effect.Get(effectID);
        if (skill_effect == null)
            return;
        int buffID = 0;
        buffID = skill_effect.Param1;
        if (buffID == 0)
            return;
        Cfgbuff buff = Cfgbuff.Get(buffID);
        if (buff == null)
            return;	
        //显示相应属性
        CfgIndexGrowth data = CfgIndexGrowth.Get(curLevel);
        if (data == null)
            return;

        //下一级属性
        CfgIndexGrowth data2 = null;
        SkillTipsInfo skilldata;
        // When a next level exists, its growth row is required too; without it the icon and the
        // property rows are not refreshed. At the last level, data2 stays null and the tips are
        // marked as the last level.
        if (nextCfg != null)
        {
            Cfgskill sDb2 = Cfgskill.Get(nextCfg.transformId);

            string title = string.Format(TextManager.GetText_S(TextDef.godWeapon_nextlevel), sDb.SkillName, curLevel + 1);
            skilldata = new SkillTipsInfo(sDb, sDb.SkillInfo, sDb2.SkillInfo, title, false);
            data2 = CfgIndexGrowth.Get(curLevel + 1);
            if (data2 == null)
                return;
        }
        else
        {
            skilldata = new SkillTipsInfo(sDb, sDb.SkillInfo, null, null, true);
        }
		UIResourPath.SetAllIcon(ResourceType.Skill, m_jxSkillIcon, sDb.SkillIcon.ToString ());
        UIEventListener.Get(m_jxSkillIcon.gameObject).onClick = OpenSkilltips;
        UIEventListener.Get(m_jxSkillIcon.gameObject).parameter = skilldata;

        List<int> ids1 = new List<int>();
        List<float> valueFs1 = new List<float>();

        List<int> indexs1 = new List<int>();
        //属性值
        for (int i = 0; i < buff.Property.Length; i++)
        {
            float[] buffproperty = buff.Property[i];
            ids1.Add((int)buffproperty[2]);
            valueFs1.Add(buffproperty[3]);
            indexs1.Add((int)buffproperty[4]);
        }

        List<int> IDsValueI1 = new List<int>();
        List<int> IDsValueI2 = new List<int>();
        // Shown value = round(growth column + base). A null data2 contributes 0 growth. The growth
        // fields convert implicitly to int, so halves come only from the base, and Math.Round
        // sends them to the even neighbor. For example, 25 + 10.5 gives 36, and 26 + 10.5 also
        // gives 36.
        for (int i = 0; i < ids1.Count; i++)
        {
            float combineValue = GetGrowthF(data, indexs1[i]);
            IDsValueI1.Add((int)Math.Round(combineValue + valueFs1[i]));
            combineValue = GetGrowthF(data2, indexs1[i]);
            IDsValueI2.Add((int)Math.Round(combineValue + valueFs1[i]));
        }
        // Every row is reset to hidden with only the arrow sprite on. A row is skipped when it is
        // past the buff's property count, when both its values are 0, or when its property id is
        // unknown.
        for (int i = 0; i < 5; i++)
        {
            Transform tr = m_jxProps.FindChild("Props" + i.ToString());
            var name = tr.FindChild("name").GetComponent<UILabel>();
            var prop = tr.FindChild("prop").GetComponent<UILabel>();
            var wantprop = tr.FindChild("wantprop").GetComponent<UILabel>();
            var bg = tr.FindChild("bg").GetComponent<UISprite>();
            var tri = tr.FindChild("Sprite").GetComponent<UISprite>();
            // The wantprop label's original text is kept as the format on the first refresh and
            // reused afterwards.
            if (m_jxWantPropFormats[i] == null)
                m_jxWantPropFormats[i] = wantprop.text;
            string defaultformat = m_jxWantPropFormats[i];

            name.gameObject.SetActive(false);
            prop.gameObject.SetActive(false);
            bg.gameObject.SetActive(false);
            tri.gameObject.SetActive(true);
            wantprop.gameObject.SetActive(false);
            if (i >= ids1.Count)
                continue;
            var allprop = IDsValueI1[i] == IDsValueI2[i] && IDsValueI1[i]==0;
            if (allprop)
                continue;
            CfgbattlePropInfo proinfo = CfgbattlePropInfo.Get(ids1[i]);
            if (proinfo == null)
                continue;
            name.text = proinfo.desc;
            // With a next level, the next value is green if it rises, red if it drops and plain if
            // equal. Without one, the current value moves into the wantprop label, the prop label
            // is blanked and the arrow is hidden.
            if (data2 != null)
            {
                if (IDsValueI2[i] > IDsValueI1[i])
                {
					prop.text = string.Format(m_jxPropsFormat,IDsValueI1[i]);
					wantprop.text = string.Format(defaultformat, string.Format("[00ff00]{0}[-]", IDsValueI2[i]));
                }
                else if (IDsValueI2[i] < IDsValueI1[i])
                {
					prop.text = string.Format(m_jxPropsFormat,IDsValueI1[i]);
					wantprop.text = string.Format(defaultformat, string.Format("[ff0000]{0}[-]", IDsValueI2[i]));
                }
                else
                {
					prop.text = string.Format(m_jxPropsFormat,IDsValueI1[i]) ;
					wantprop.text = string.Format(defaultformat,  IDsValueI2[i]);
                }
            }
            else
            {
                prop.text = "";
                wantprop.text = IDsValueI1[i] + "";
                tri.gameObject.SetActive(false);
            }
            name.gameObject.SetActive(true);
            prop.gameObject.SetActive(true);
            bg.gameObject.SetActive(true);
            wantprop.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reuses an already open SkillTipsPanel or opens a new one. It passes whatever SkillTipsInfo
    /// the clicked icon carries as its listener parameter, as set by SetActiveInfo or
    /// UpdateInfo_jx.
    /// </summary>
    void OpenSkilltips(GameObject go)
    {
        SkillTipsInfo data = UIEventListener.Get(go).parameter as SkillTipsInfo;
        SkillTipsPanel p = Common.UIManager.Instance.FindUISceneByType<SkillTipsPanel>();
        if (p == null)
        {
            p = SkillTipsPanel.Open();
        }
        p.SetTipsInfo(data);
    }

    /// <summary>
    /// Maps growth indexes 1 to 61 onto the Index1 to Index61 fields. A null row or any other index
    /// yields 0, so a buff with growth index 0 uses only its base value.
    /// </summary>
    static float GetGrowthF(CfgIndexGrowth data, int index)
    {
        if (data == null)
            return 0;
        switch (index)
        {
            case 1:
                return data.Index1;
            case 2:
                return data.Index2;
            case 3:
                return data.Index3;
            case 4:
                return data.Index4;
            case 5:
                return data.Index5;
            case 6:
                return data.Index6;
            case 7:
                return data.Index7;
            case 8:
                return data.Index8;
            case 9:
                return data.Index9;
            case 10:
                return data.Index10;
            case 11:
                return data.Index11;
            case 12:
                return data.Index12;
            case 13:
                return data.Index13;
            case 14:
                return data.Index14;
            case 15:
                return data.Index15;
            case 16:
                return data.Index16;
            case 17:
                return data.Index17;
            case 18:
                return data.Index18;
            case 19:
                return data.Index19;
            case 20:
                return data.Index20;
            case 21:
                return data.Index21;
            case 22:
                return data.Index22;
            case 23:
                return data.Index23;
            case 24:
                return data.Index24;
            case 25:
                return data.Index25;
            case 26:
                return data.Index26;
            case 27:
                return data.Index27;
            case 28:
                return data.Index28;
            case 29:
                return data.Index29;
            case 30:
                return data.Index30;
            case 31:
                return data.Index31;
            case 32:
                return data.Index32;
            case 33:
                return data.Index33;
            case 34:
                return data.Index34;
            case 35:
                return data.Index35;
            case 36:
                return data.Index36;
            case 37:
                return data.Index37;
            case 38:
                return data.Index38;
            case 39:
                return data.Index39;
            case 40:
                return data.Index40;
            case 41:
                return data.Index41;
            case 42:
                return data.Index42;
            case 43:
                return data.Index43;
            case 44:
                return data.Index44;
            case 45:
                return data.Index45;
            case 46:
                return data.Index46;
            case 47:
                return data.Index47;
            case 48:
                return data.Index48;
            case 49:
                return data.Index49;
            case 50:
                return data.Index50;
            case 51:
                return data.Index51;
            case 52:
                return data.Index52;
            case 53:
                return data.Index53;
            case 54:
                return data.Index54;
            case 55:
                return data.Index55;
            case 56:
                return data.Index56;
            case 57:
                return data.Index57;
            case 58:
                return data.Index58;
            case 59:
                return data.Index59;
            case 60:
                return data.Index60;
            case 61:
                return data.Index61;
        }
        return 0;

    }

    /// <summary>
    /// Same mapping as GetGrowthF, but returns the field as an int; a null row or an out-of-range
    /// index yields 0.
    /// </summary>
    static int GetGrowthI(CfgIndexGrowth data, int index)
    {
        if (data == null)
            return 0;
        switch (index)
        {
            case 1:
                return data.Index1;
            case 2:
                return data.Index2;
            case 3:
                return data.Index3;
            case 4:
                return data.Index4;
            case 5:
                return data.Index5;
            case 6:
                return data.Index6;
            case 7:
                return data.Index7;
            case 8:
                return data.Index8;
            case 9:
                return data.Index9;
            case 10:
                return data.Index10;
            case 11:
                return data.Index11;
            case 12:
                return data.Index12;
            case 13:
                return data.Index13;
            case 14:
                return data.Index14;
            case 15:
                return data.Index15;
            case 16:
                return data.Index16;
            case 17:
                return data.Index17;
            case 18:
                return data.Index18;
            case 19:
                return data.Index19;
            case 20:
                return data.Index20;
            case 21:
                return data.Index21;
            case 22:
                return data.Index22;
            case 23:
                return data.Index23;
            case 24:
                return data.Index24;
            case 25:
                return data.Index25;
            case 26:
                return data.Index26;
            case 27:
                return data.Index27;
            case 28:
                return data.Index28;
            case 29:
                return data.Index29;
            case 30:
                return data.Index30;
            case 31:
                return data.Index31;
            case 32:
                return data.Index32;
            case 33:
                return data.Index33;
            case 34:
                return data.Index34;
            case 35:
                return data.Index35;
            case 36:
                return data.Index36;
            case 37:
                return data.Index37;
            case 38:
                return data.Index38;
            case 39:
                return data.Index39;
            case 40:
                return data.Index40;
            case 41:
                return data.Index41;
            case 42:
                return data.Index42;
            case 43:
                return data.Index43;
            case 44:
                return data.Index44;
            case 45:
                return data.Index45;
            case 46:
                return data.Index46;
            case 47:
                return data.Index47;
            case 48:
                return data.Index48;
            case 49:
                return data.Index49;
            case 50:
                return data.Index50;
            case 51:
                return data.Index51;
            case 52:
                return data.Index52;
            case 53:
                return data.Index53;
            case 54:
                return data.Index54;
            case 55:
                return data.Index55;
            case 56:
                return data.Index56;
            case 57:
                return data.Index57;
            case 58:
                return data.Index58;
            case 59:
                return data.Index59;
            case 60:
                return data.Index60;
            case 61:
                return data.Index61;
        }
        return 0;
    }
    #endregion
}
