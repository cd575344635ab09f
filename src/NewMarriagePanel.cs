/*
 * Drives the marriage window, which has a couple page showing the player alone or with a partner,
 * a ring page for raising ring stars and stages, and a skill page for levelling shared skills with
 * closeness points. When the scene's resources finish loading, OnUIResLoaded looks up every widget
 * and subscribes to NewMarriageManager's closeness, skill and ring events. It then builds the
 * pages from the manager's marriage, ring and skill data, and builds the ring and skill pages only
 * when the marriage id is non-zero. Button handlers check closeness or bag item counts first and
 * then call the manager's request methods. The manager's events call UpdateCloseness,
 * UpdateCurrentSkill and UpdateRingPanel to refresh the labels. OnPreDestroy undoes the camera,
 * event and red-point registrations made on load.
 */
using System;
using System.Collections.Generic;
using Common;
using UnityEngine;
using Database;
using PelnoTra;
using UniScene;
using Network.Messages;
using UICommon;
using Network;
using Locale;
using Goods;
using Data;

/// <summary>
/// Panel scene with three pages under the "Anchor" node: couplePanel, ringPanel and skillPanel. The
/// "Option" toggles switch between them. Every widget field below is filled once in OnUIResLoaded
/// from fixed child paths, so renaming a node in the prefab breaks the matching Find call.
/// </summary>
public class NewMarriagePanel : UIScene
{
    /// <summary>
    /// The "Anchor" child of the scene root; every later lookup path is relative to it.
    /// </summary>
    private Transform mTrans;
    private GameObject close;
    private GameObject close2;
    private GameObject close3;
    private UIToggle ringToggle;
    private UIToggle skillToggle;

    private GameObject singlePanel;
    private GameObject couplePanel;

    /// <summary>
    /// Texture path for the couple page background; the skill and ring page backgrounds both use
    /// skillTexture instead.
    /// </summary>
    private string bgPath = "Textures/UI/Base_Bg_15";
    private string maleTexture = "Textures/UI/Base_Bg_22";  // 男
    private string femaleTexture = "Textures/UI/Base_Bg_21";  // 女

    private UITexture bgTexture;

    private UILabel singleName;
    private UISprite singleSex;
    private GameObject requestMarriageBtn;

    private UILabel wifeName;
    private UILabel husbandName;
    private UILabel marriageTime;
    private UILabel handInHandTime;
    private UILabel singleTip;
    private UILabel coupleTip;
    private UISprite sexSprite1;
    private UISprite sexSprite2;

    private string skillTexture = "Textures/UI/Base_Bg_14";
    private UITexture bgTexture2;

    private UISprite currentSkillIcon;
    private UILabel currentSkillLevel;
    private UILabel currentSkillName;
    private UILabel currentSkillMaxLevel;
    private UIProgressBar currentProgress;
    private UILabel currentProgressValue;

    private GameObject skillBtnTmp;
    private UIGrid skillGrid;
    private UIGrid currentSkillEffectGrid;
    private GameObject currentSkillEffectTmp;
    private UILabel currentSkillNextLimit;
    private UILabel skillUpOneTimeCost;
    private UILabel allCountInSkillPanel;
    private GameObject skillUpOneTimeBtn;
    private GameObject skillUpOneKeyBtn;

    private UITexture bgTexture3;

    private UILabel ringStage;
    private UILabel ringStar;
    private UILabel ringName;
    /// <summary>
    /// Star sprites found by child name "0", "1", ... under starParent, so the array index matches
    /// the star position.
    /// </summary>
    private UISprite[] starArr;
    private Transform starParent;
    private UIProgressBar ringProgress;
    private UILabel ringProgressValue;
    private UILabel ringOneTimeCost;
    private UILabel allCountInRingPanel;
    private GameObject ringOneTimeBtn;
    private GameObject ringOneKeyBtn;
    private GameObject ringUpStarObj;
    private GameObject ringUpStageObj;
    private GameObject ringUpStageBtn;
    private GameObject ringCostTmp;
    private UIGrid ringCostGrid;
    private GameObject ringPropTmp;
    private UIGrid ringPropGrid;
    private UILabel leftDesc;
    private UILabel rightDesc;
    private UILabel ringStageLimitLV;
    private Transform ringModel;
    private Transform ringPoint;
    /// <summary>
    /// World position in the 3D camera's space where the ring model is placed. InitRingPos computes
    /// it from ringPoint, and each newly loaded ring model is moved to it.
    /// </summary>
    private Vector3 ringPos = Vector3.zero;
    /// <summary>
    /// Sprite names swapped by UpdateRingStar: noStar for an unlit slot and haveStar for a lit one.
    /// </summary>
    private string noStar = "Heart_Bg";
    private string haveStar = "Heart";

    private GameObject femaleAndFemale;
    private GameObject maleAndMale;
    private GameObject maleAndFemale;
    private UITexture femaleAndFemale_left;
    private UITexture femaleAndFemale_right;
    private UITexture maleAndMale_left;
    private UITexture maleAndMale_right;
    private UITexture maleAndFemale_left;
    private UITexture maleAndFemale_right;


    private UITexture singleMaleTexture;
    private UITexture singleFemaleTexture;

    private UISprite singlePhoto;
    private UISprite coupleMyPhoto;
    private UISprite coupleOtherPhoto;

    private Transform ringRedPoint;
    private Transform ringUpgradeRedPoint;
    private Transform ringUpStageRedPoint;
    private Transform skillRedPoint;
    private Transform skillUpgradeRedPoint;

    /// <summary>
    /// Local reference to the manager's last ring sync. It is read at load and re-read in
    /// UpdateRingPanel, and the ring click handlers return early while it is null.
    /// </summary>
    private GS2U_MarriageRingUp_Sync ringInfo;
    /// <summary>
    /// Skill list taken from the manager at load; InitSkillPanel builds one button per entry.
    /// </summary>
    private List<SkillInfoForMarraige> skillInfo;


    /// <summary>
    /// Returns the existing NewMarriagePanel scene and reactivates its GameObject, or opens the
    /// prefab at the fixed resource path if no such scene is open yet. Either way the caller gets
    /// the instance back.
    /// </summary>
    public static NewMarriagePanel Open()
    {
        NewMarriagePanel newMarriagePanel = UIManager.Instance.FindUISceneByType<NewMarriagePanel>();
        if (newMarriagePanel == null)
        {
            newMarriagePanel = UIManager.Instance.OpenScene<NewMarriagePanel>("UI/Panel/NewMarriagePanel/NewMarriagePanel", true, true);
        }
        else
        {
            newMarriagePanel.gameObject.SetActive(true);
        }
        return newMarriagePanel;
    }

    /// <summary>
    /// Closes the open panel through UIManager; does nothing when no panel of this type is found.
    /// </summary>
    public static void Close()
    {
        NewMarriagePanel newMarriagePanel = UIManager.Instance.FindUISceneByType<NewMarriagePanel>();
        if (newMarriagePanel != null)
            UIManager.Instance.CloseScene(newMarriagePanel);
    }

    #region UI面板相关
    /// <summary>
    /// 面板加载资源完毕
    /// </summary>
    protected override void OnUIResLoaded()
    {
        // Setup order matters. Widgets are found first, then the manager events are subscribed and
        // its data copied. Then marrigaeInfo is forced non-null so the many later m_id and
        // m_closeness reads cannot hit a null, and the pages are built. Red points are registered
        // and refreshed last, once for each type, so their initial state shows without waiting for
        // a change.
        mTrans = this.rootTransform.Find("Anchor");
        close = mTrans.Find("couplePanel/ButtonClose").gameObject;
        close2 = mTrans.Find("ringPanel/ButtonClose").gameObject;
        close3 = mTrans.Find("skillPanel/ButtonClose").gameObject;
        // The three page close buttons share one handler that closes the whole scene.
        UIEventListener.Get(close).onClick =
            UIEventListener.Get(close2).onClick =
            UIEventListener.Get(close3).onClick = CloseScene;
        singlePanel = mTrans.Find("couplePanel/right/single").gameObject;
        requestMarriageBtn = mTrans.Find("couplePanel/right/single/proposeBtn").gameObject;
        UIEventListener.Get(requestMarriageBtn).onClick = ClickRequestMarriage;

        couplePanel = mTrans.Find("couplePanel/right/couple").gameObject;

        bgTexture = mTrans.Find("couplePanel/background").GetComponent<UITexture>();

        singleName = mTrans.Find("couplePanel/right/single/name").GetComponent<UILabel>();
        singleSex = mTrans.Find("couplePanel/right/single/sex").GetComponent<UISprite>();

        wifeName = mTrans.Find("couplePanel/right/couple/wife/name").GetComponent<UILabel>();
        husbandName = mTrans.Find("couplePanel/right/couple/husband/name").GetComponent<UILabel>();
        sexSprite1 = mTrans.Find("couplePanel/right/couple/wife/sex").GetComponent<UISprite>();
        sexSprite2 = mTrans.Find("couplePanel/right/couple/husband/sex").GetComponent<UISprite>();
        marriageTime = mTrans.Find("couplePanel/right/couple/proposeTime/value").GetComponent<UILabel>();
        handInHandTime = mTrans.Find("couplePanel/right/couple/togetherTime/value").GetComponent<UILabel>();

        ringToggle = mTrans.Find("Option/ring").GetComponent<UIToggle>();
        skillToggle = mTrans.Find("Option/skill").GetComponent<UIToggle>();
        // Both tab toggles also get a click listener. ClickRingAndSkill uses it to explain why the
        // tabs do nothing before marriage.
        UIEventListener.Get(ringToggle.gameObject).onClick = ClickRingAndSkill;
        UIEventListener.Get(skillToggle.gameObject).onClick = ClickRingAndSkill;
        singleTip = mTrans.Find("couplePanel/right/single/tips/tip").GetComponent<UILabel>();
        coupleTip = mTrans.Find("couplePanel/right/couple/tips/tip").GetComponent<UILabel>();

        bgTexture2 = mTrans.Find("skillPanel/background").GetComponent<UITexture>();
        currentSkillIcon = mTrans.Find("skillPanel/right/info/skill/icon").GetComponent<UISprite>();
        currentSkillLevel = mTrans.Find("skillPanel/right/info/skill/currentLv").GetComponent<UILabel>();
        currentSkillName = mTrans.Find("skillPanel/right/info/skill/name").GetComponent<UILabel>();
        currentSkillMaxLevel = mTrans.Find("skillPanel/right/info/skill/maxLv").GetComponent<UILabel>();
        currentProgress = mTrans.Find("skillPanel/right/info/skill/progress").GetComponent<UIProgressBar>();
        currentProgressValue = mTrans.Find("skillPanel/right/info/skill/progress/value").GetComponent<UILabel>();

        skillBtnTmp = mTrans.Find("skillPanel/left/tmp").gameObject;
        skillGrid = mTrans.Find("skillPanel/left/panel/grid").GetComponent<UIGrid>();
        currentSkillEffectGrid = mTrans.Find("skillPanel/right/info/desc/effect/panel/grid").GetComponent<UIGrid>();
        currentSkillEffectTmp = mTrans.Find("skillPanel/right/info/desc/effect/tmp").gameObject;
        currentSkillNextLimit = mTrans.Find("skillPanel/right/info/desc/levelLimit/desc").GetComponent<UILabel>();
        skillUpOneTimeCost = mTrans.Find("skillPanel/right/cost/oneTime/count").GetComponent<UILabel>();
        allCountInSkillPanel = mTrans.Find("skillPanel/right/cost/allCount/count").GetComponent<UILabel>();
        skillUpOneTimeBtn = mTrans.Find("skillPanel/right/updateBtn").gameObject;
        skillUpOneKeyBtn = mTrans.Find("skillPanel/right/onekeyUpdateBtn").gameObject;
        UIEventListener.Get(skillUpOneTimeBtn).onClick = ClickSkillUp;
        UIEventListener.Get(skillUpOneKeyBtn).onClick = ClickSkillUp;

        bgTexture3 = mTrans.Find("ringPanel/background").GetComponent<UITexture>();

        ringStage = mTrans.Find("ringPanel/left/stage/stageValue").GetComponent<UILabel>();
        ringStar = mTrans.Find("ringPanel/left/stage/star/starValue").GetComponent<UILabel>();
        ringName = mTrans.Find("ringPanel/left/ringName").GetComponent<UILabel>();
        starParent = mTrans.Find("ringPanel/left/currentStar/stars");
        // Sized from the child count, so adding star sprites in the prefab raises how many stars
        // UpdateRingStar can show; the children must be named by index.
        starArr = new UISprite[starParent.childCount];
        for (int i = 0; i < starArr.Length; i++)
        {
            starArr[i] = starParent.Find(i.ToString()).GetComponent<UISprite>();
        }
        ringProgress = mTrans.Find("ringPanel/left/currentStar/progress").GetComponent<UIProgressBar>();
        ringProgressValue = mTrans.Find("ringPanel/left/currentStar/progress/value").GetComponent<UILabel>();


        ringOneTimeCost = mTrans.Find("ringPanel/right/upStar/cost/oneTime/count").GetComponent<UILabel>();
        allCountInRingPanel = mTrans.Find("ringPanel/right/upStar/cost/allCount/count").GetComponent<UILabel>();
        ringOneTimeBtn = mTrans.Find("ringPanel/right/upStar/updateBtn").gameObject;
        UIEventListener.Get(ringOneTimeBtn).onClick = ClickRingUpStar;
        ringOneKeyBtn = mTrans.Find("ringPanel/right/upStar/onekeyUpdateBtn").gameObject;
        UIEventListener.Get(ringOneKeyBtn).onClick = ClickRingUpStar;

        ringUpStarObj = mTrans.Find("ringPanel/right/upStar").gameObject;
        ringUpStageObj = mTrans.Find("ringPanel/right/upStage").gameObject;
        ringUpStageBtn = mTrans.Find("ringPanel/right/upStage/upStageBtn").gameObject;
        UIEventListener.Get(ringUpStageBtn).onClick = ClickRingUpStage;
        ringCostTmp = mTrans.Find("ringPanel/right/upStage/itemTmp").gameObject;
        ringCostGrid = mTrans.Find("ringPanel/right/upStage/cost/grid").GetComponent<UIGrid>();
        ringPropTmp = mTrans.Find("ringPanel/right/props/tmp").gameObject;
        ringPropGrid = mTrans.Find("ringPanel/right/props/panel/grid").GetComponent<UIGrid>();
        leftDesc = mTrans.Find("ringPanel/left/des").GetComponent<UILabel>();
        rightDesc = mTrans.Find("ringPanel/right/props/des").GetComponent<UILabel>();
        ringStageLimitLV = mTrans.Find("ringPanel/right/upStage/desc").GetComponent<UILabel>();
        ringPoint = mTrans.Find("ringPanel/left/model/pos");

        femaleAndFemale = mTrans.Find("couplePanel/left/femaleAndFemale").gameObject;
        maleAndMale = mTrans.Find("couplePanel/left/maleAndMale").gameObject;
        maleAndFemale = mTrans.Find("couplePanel/left/maleAndFemale").gameObject;
        femaleAndFemale_left = mTrans.Find("couplePanel/left/femaleAndFemale/left").GetComponent<UITexture>();
        femaleAndFemale_right = mTrans.Find("couplePanel/left/femaleAndFemale/right").GetComponent<UITexture>();
        maleAndMale_left = mTrans.Find("couplePanel/left/maleAndMale/left").GetComponent<UITexture>();
        maleAndMale_right = mTrans.Find("couplePanel/left/maleAndMale/right").GetComponent<UITexture>();
        maleAndFemale_left = mTrans.Find("couplePanel/left/maleAndFemale/left").GetComponent<UITexture>();
        maleAndFemale_right = mTrans.Find("couplePanel/left/maleAndFemale/right").GetComponent<UITexture>();

        singleMaleTexture = mTrans.Find("couplePanel/left/singleMale").GetComponent<UITexture>();
        singleFemaleTexture = mTrans.Find("couplePanel/left/singleFemale").GetComponent<UITexture>();

        singlePhoto = mTrans.Find("couplePanel/right/single/photo").GetComponent<UISprite>();
        coupleMyPhoto = mTrans.Find("couplePanel/right/couple/husband/photo").GetComponent<UISprite>();
        coupleOtherPhoto = mTrans.Find("couplePanel/right/couple/wife/photo").GetComponent<UISprite>();

        ringRedPoint = mTrans.Find("Option/ring/point");
        ringUpgradeRedPoint = mTrans.Find("ringPanel/right/upStar/updateBtn/point");
        ringUpStageRedPoint = mTrans.Find("ringPanel/right/upStage/upStageBtn/point");
        skillRedPoint = mTrans.Find("Option/skill/point");
        skillUpgradeRedPoint = mTrans.Find("skillPanel/right/updateBtn/point");

        // These three handlers are removed again in OnPreDestroy; subscribing here without that
        // removal would leave the manager calling into a destroyed panel.
        NewMarriageManager.Instance.onUpdateCloseness += UpdateCloseness;
        NewMarriageManager.Instance.onUpdateCurrentSkill += UpdateCurrentSkill;
        NewMarriageManager.Instance.onUpateRing += UpdateRingPanel;

        ringInfo = NewMarriageManager.Instance.ringInfo;
        skillInfo = NewMarriageManager.Instance.skillInfo;

        // Creates an empty sync object when none has arrived yet. The empty object's m_id of zero
        // puts the panel in the single state.
        if (NewMarriageManager.Instance.marrigaeInfo == null)
        {
            NewMarriageManager.Instance.marrigaeInfo = new GS2U_MarriageBaseInfo_Sync();
        }
        // A marriage id of 0 means unmarried, so the ring and skill tabs are disabled until
        // UpdateAfterMarried turns them back on.
        ringToggle.enabled = NewMarriageManager.Instance.marrigaeInfo.m_id != 0;
        skillToggle.enabled = NewMarriageManager.Instance.marrigaeInfo.m_id != 0;

        InitBgTexture(bgPath, bgTexture);
        InitBgTexture(skillTexture, bgTexture2);
        InitBgTexture(skillTexture, bgTexture3);

        // The 3D camera renders the ring model; OnPreDestroy closes it again.
        UIManager.Instance.OpenCamera(CameraType.ThreeD);

        /* 初始化UI */
        InitMarriagePanel();
        // Ring and skill pages have no data to show for a single player, so they are only built
        // once a marriage exists.
        if (NewMarriageManager.Instance.marrigaeInfo.m_id != 0)
        {
            InitSkillPanel();
            InitRingPanel();
        }

        // UpdateRedPoint is called by RedPointManager whenever either marriage red point type
        // changes state.
        RedPointManager.Instance.AddRedPointUpdateUI(UpdateRedPoint,
            new RedPointType[] { RedPointType.MarriageRingUpgrade,
            RedPointType.MarriageSkillUpgrade});
        UpdateRedPoint(RedPointType.MarriageRingUpgrade);
        UpdateRedPoint(RedPointType.MarriageSkillUpgrade);

    }

    /// <summary>
    /// 结婚后初始化
    /// </summary>
    public void UpdateAfterMarried()
    {
        // Called from outside after a wedding. It rebuilds the couple page and builds the ring and
        // skill pages, enables the tabs, and resets the together-time label to 0 days, 0 hours, 0
        // minutes. It does nothing while m_id is still 0.
        if (NewMarriageManager.Instance.marrigaeInfo.m_id != 0)
        {
            InitCouplePanel();
            InitSkillPanel();
            InitRingPanel();
            ringToggle.enabled = true;
            skillToggle.enabled = true;

            handInHandTime.text = GetTogtherTime(0);
        }
    }

    private void UpdateRedPoint(RedPointType type)
    {
        // Red dots are shown or hidden by scaling them to one or zero. One ring state drives three
        // dots: the ring tab, the upgrade button and the up-stage button. One skill state drives
        // two dots.
        switch (type)
        {
            case RedPointType.MarriageRingUpgrade:
                ringUpStageRedPoint.localScale = ringUpgradeRedPoint.localScale = ringRedPoint.localScale =
                    RedPointManager.Instance.GetRedPointState(type) ? Vector3.one : Vector3.zero;
                break;
            case RedPointType.MarriageSkillUpgrade:
                skillRedPoint.localScale = skillUpgradeRedPoint.localScale = RedPointManager.Instance.GetRedPointState(type) ? Vector3.one : Vector3.zero;
                break;
        }
    }

    /// <summary>
    /// 技能升级按钮点击事件
    /// </summary>
    /// <param name="upBtn"></param>
    private void ClickSkillUp(GameObject upBtn)
    {
        // Handles both skill upgrade buttons. It looks up the selected skill's current config from
        // its group id and exp. It refuses, with a prompt, when the required intimacy exceeds
        // current closeness. Otherwise it asks the manager to spend closeness on the skill's
        // group.
        if (currentSelectSkill == null)
            return;

        // Sounds play only for buttons that carry a UIButtonDefine component.
        bool isEffect = upBtn.GetComponent<UIButtonDefine>() != null;

        float temp = 0;
        Cfgspouseskill skillCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndExp((int)currentSelectSkill.m_id, (int)currentSelectSkill.m_exp, ref temp);
        if (skillCfg.intimacy > NewMarriageManager.Instance.marrigaeInfo.m_closeness)
        {
            if (isEffect)
            {
                EventSound.play(EventSound.SoundEvents.Btn_Can_Not_Click);
            }
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.marriage_nointimacy), null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        // The single upgrade button spends exactly one level's intimacy cost. The one-key button
        // offers the player's whole closeness. With cost 50 and closeness 180, the requests are 50
        // and 180 respectively.
        if (upBtn == skillUpOneTimeBtn)
        {
            NewMarriageManager.Instance.RequestSkillUp((uint)skillCfg.intimacy, (uint)skillCfg.group);
        }
        else
        {
            NewMarriageManager.Instance.RequestSkillUp(NewMarriageManager.Instance.marrigaeInfo.m_closeness, (uint)skillCfg.group);
        }

        if (isEffect)
        {
            EventSound.play(EventSound.SoundEvents.Click_Effect);
        }
    }

    /// <summary>
    /// 当未结婚，点击技能切换和戒指
    /// </summary>
    /// <param name="obj"></param>
    private void ClickRingAndSkill(GameObject obj)
    {
        // Only shows the "opening condition" prompt when the player is unmarried; once married it
        // does nothing and the toggle switches pages normally.
        if (NewMarriageManager.Instance.marrigaeInfo == null)
            return;

        if (NewMarriageManager.Instance.marrigaeInfo.m_id == 0)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.marriage_opencondition), null, null, 0, MsgPriority.Low, true, true);
        }
    }
    #endregion

    #region 技能面板

    /// <summary>
    /// 技能面板初始化
    /// </summary>
    private void InitSkillPanel()
    {
        // Instantiates one button per skill from skillBtnTmp into skillGrid and sets its icon,
        // name and level text. Each button is named by the skill id so UpdateSkillBtn can find it
        // later. Skills whose config lookup returns null get no button.
        if (skillInfo == null)
            return;

        GameObject btn = null;
        Transform trans = null;
        SkillInfoForMarraige skill = null;
        Cfgskill skillCfg = null;
        Cfgspouseskill marriageSkillCfg = null;
        for (int i = 0; i < skillInfo.Count; i++)
        {
            skill = skillInfo[i];
            float timeStamp = 0;
            // timeStamp is filled through the ref argument. Here only the returned level config is
            // used; the progress display reads the value elsewhere.
            marriageSkillCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndExp((int)skill.m_id, (int)skill.m_exp, ref timeStamp);
            if (marriageSkillCfg != null)
            {
                skillCfg = Cfgskill.Get(marriageSkillCfg.skillid);

                btn = NGUITools.AddChild(skillGrid.gameObject, skillBtnTmp);
                btn.SetActive(true);
                trans = btn.transform;
                trans.name = skill.m_id.ToString();
                trans.Find("icon").GetComponent<UISprite>().spriteName = "Skill_" + skillCfg.SkillIcon;
                trans.Find("name").GetComponent<UILabel>().text = marriageSkillCfg.name;
                trans.Find("lv").GetComponent<UILabel>().text = marriageSkillCfg.skilllevel + TextManager.GetText_S(TextDef.level);
                GameObject bg = trans.Find("Background").gameObject;
                UIEventListener.Get(bg).onClick = ClickSkillBtn;
                // The skill info is stored on the button's Background object; ClickSkillBtn and
                // UpdateCurrentSkill read and replace it there.
                UICustomDataHolder.Get(bg).data = skill;

                // Auto-selects the first list entry so the right-hand detail view is populated on
                // open. This only happens if the first entry produced a button.
                if (i == 0)
                {
                    ClickSkillBtn(bg);
                }
            }
        }
        // Children were added this frame, so the grid is flagged to lay them out on its next
        // update.
        skillGrid.repositionNow = true;
        // The closeness total shown on the skill page is set once here; UpdateCloseness does not
        // change this label.
        allCountInSkillPanel.text = NewMarriageManager.Instance.marrigaeInfo.m_closeness.ToString();
    }

    /// <summary>
    /// 更新技能按钮
    /// </summary>
    /// <param name="skill"></param>
    private void UpdateSkillBtn(SkillInfoForMarraige skill)
    {
        // Refreshes an existing skill button after a level-up. It recomputes the config from the
        // new exp and rewrites the icon, name, level and stored skill data. If no child carries
        // the skill id as its name, nothing is changed.
        float timeStamp = 0;
        Cfgspouseskill marriageSkillCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndExp((int)skill.m_id, (int)skill.m_exp, ref timeStamp);
        Cfgskill skillCfg = Cfgskill.Get(marriageSkillCfg.skillid);
        Transform trans = skillGrid.transform.Find(skill.m_id.ToString());
        if (trans != null)
        {
            trans.Find("icon").GetComponent<UISprite>().spriteName = "Skill_" + skillCfg.SkillIcon;
            GameObject bg = trans.Find("Background").gameObject;
            UICustomDataHolder.Get(bg).data = skill;
            trans.Find("name").GetComponent<UILabel>().text = marriageSkillCfg.name;
            trans.Find("lv").GetComponent<UILabel>().text = marriageSkillCfg.skilllevel + TextManager.GetText_S(TextDef.level);
        }
    }

    /// <summary>
    /// The Background object of the selected skill button; ClickSkillBtn uses it to move the
    /// "select" highlight and ignore repeated clicks.
    /// </summary>
    private GameObject currentSelectSkillBtn;
    private SkillInfoForMarraige currentSelectSkill;

    /// <summary>
    /// 点击技能按钮
    /// </summary>
    /// <param name="skillBtn"></param>
    private void ClickSkillBtn(GameObject skillBtn)
    {
        // A click on the already selected button is ignored. Otherwise the "select" highlight, a
        // sibling of the Background under the button root, moves from the old button to the new
        // one. The skill stored on the button then fills the detail view.
        if (skillBtn == currentSelectSkillBtn)
            return;

        if (currentSelectSkillBtn != null)
        {
            currentSelectSkillBtn.transform.parent.Find("select").gameObject.SetActive(false);
        }

        currentSelectSkillBtn = skillBtn;

        currentSelectSkillBtn.transform.parent.Find("select").gameObject.SetActive(true);

        currentSelectSkill = UICustomDataHolder.Get(skillBtn).data as SkillInfoForMarraige;

        UpdateCurrentSelectSkill(currentSelectSkill);
    }

    /// <summary>
    /// 更新经验条
    /// </summary>
    /// <param name="skill"></param>
    private void UpdateExpProgress(SkillInfoForMarraige skill)
    {
        // Refreshes only the exp bar and its label. UpdateCurrentSkill uses it when exp changed
        // without a level-up, so the rest of the detail view stays as it was.
        if (skill == null)
            return;
        float timeStamp = 0;
        Cfgspouseskill marriageSkillCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndExp((int)skill.m_id, (int)skill.m_exp, ref timeStamp);
        Cfgskill skillCfg = Cfgskill.Get(marriageSkillCfg.skillid);

        Cfgspouseskill nextCfg = null;
        // At the group's max level the bar is full and both labels show the E_9 text. There is no
        // next config to compare against.
        if (marriageSkillCfg.skilllevel == NewMarriageManager.Instance.GetSkillMaxLevel(marriageSkillCfg.group))
        {
            currentProgress.value = 1;
            currentSkillNextLimit.text = currentProgressValue.text = TextManager.GetText_S(TextDef.E_9);
        }
        else
        {
            nextCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndLevel(marriageSkillCfg.group, marriageSkillCfg.skilllevel + 1);
            // The bar is the ref value from GetSkillByGroupIDAndExp over the next level's exp. A
            // ref value of 30 and a next-level exp of 120 give 0.25 and the label "30/120".
            currentProgress.value = timeStamp / nextCfg.exp;
            currentProgressValue.text = timeStamp + "/" + nextCfg.exp;
        }
    }

    /// <summary>
    /// 更新当前选中的技能
    /// </summary>
    /// <param name="skill"></param>
    private void UpdateCurrentSelectSkill(SkillInfoForMarraige skill)
    {
        // Fills the right-hand skill details: icon, level, name, the max-level label, the exp bar,
        // the next level's player-level requirement, the effect rows and the cost label. Null
        // input leaves the view unchanged.
        if (skill == null)
            return;
        float timeStamp = 0;
        Cfgspouseskill marriageSkillCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndExp((int)skill.m_id, (int)skill.m_exp, ref timeStamp);
        Cfgskill skillCfg = Cfgskill.Get(marriageSkillCfg.skillid);

        currentSkillIcon.spriteName = "Skill_" + skillCfg.SkillIcon;
        currentSkillLevel.text = marriageSkillCfg.skilllevel + TextManager.GetText_S(TextDef.level);
        currentSkillName.text = marriageSkillCfg.name;
        // The max-level label is filled from the ring total level rather than from the skill
        // config. UpdateRingPanel rewrites it the same way after ring changes.
        currentSkillMaxLevel.text = NewMarriageManager.Instance.GetRingTotalLevel() + TextManager.GetText_S(TextDef.level);

        Cfgspouseskill nextCfg = null;
        if (marriageSkillCfg.skilllevel == NewMarriageManager.Instance.GetSkillMaxLevel(marriageSkillCfg.group))
        {
            currentProgress.value = 1;
            currentSkillNextLimit.text = currentProgressValue.text = TextManager.GetText_S(TextDef.E_9);
        }
        else
        {
            nextCfg = NewMarriageManager.Instance.GetSkillByGroupIDAndLevel(marriageSkillCfg.group, marriageSkillCfg.skilllevel + 1);
            currentProgress.value = timeStamp / nextCfg.exp;
            currentProgressValue.text = timeStamp + "/" + nextCfg.exp;
            // The required level is drawn in green when the player's level meets it and in red
            // otherwise, using colour tags inside the label text.
            string temp = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level) >= nextCfg.level ? "[00FF00]" + nextCfg.level + "[-]" :
                "[FF0000]" + nextCfg.level + "[-]";
            currentSkillNextLimit.text = string.Format(TextManager.GetText_S(TextDef.marriage_level), temp);
        }

        UpdateSkillEffect(marriageSkillCfg, nextCfg);

        // Written as "intimacy/closeness". UpdateCloseness splits on '/' and replaces only the
        // right-hand part, so this format must be kept.
        skillUpOneTimeCost.text = marriageSkillCfg.intimacy + "/" + NewMarriageManager.Instance.marrigaeInfo.m_closeness;
    }

    /// <summary>
    /// 更新技能属性面板
    /// </summary>
    /// <param name="cur"></param>
    /// <param name="next"></param>
    private void UpdateSkillEffect(Cfgspouseskill cur, Cfgspouseskill next)
    {
        // Rebuilds the effect rows from scratch. It removes old rows and then adds one row for
        // each property in the current config's career property dictionary. Each row shows the
        // current value and, when a next level exists, the next value in green with an arrow.
        var props = LPersistentData.props;
        int career = props.GetBaseProp<int>(RolebaseAttribute.Career);

        for (int i = 0; i < currentSkillEffectGrid.transform.childCount; i++)
        {
            // Destroy is deferred until the end of the frame, so childCount stays stable while
            // this loop walks the old rows.
            Destroy(currentSkillEffectGrid.transform.GetChild(i).gameObject);
        }

        Dictionary<int, float[]> currentProp = cur.GetPropsByCareer();
        // A null next config means max level. The arrow and next-value text are then hidden and
        // blank for every row.
        Dictionary<int, float[]> nextProp = next != null ? next.GetPropsByCareer() : null;

        var it = currentProp.GetEnumerator();
        CfgbattlePropInfo propInfo = null;
        UILabel label = null;
        GameObject arrow = null;
        UILabel curPropValue = null;
        UILabel nextPropValue = null;
        bool nextIsNull = false;
        float vTemp = 0;
        Transform tempTrans;
        while (it.MoveNext())
        {
            tempTrans = NGUITools.AddChild(currentSkillEffectGrid.gameObject, currentSkillEffectTmp).transform;
            tempTrans.gameObject.SetActive(true);
            label = tempTrans.Find("label").GetComponent<UILabel>();
            curPropValue = tempTrans.Find("cur").GetComponent<UILabel>();
            nextPropValue = tempTrans.Find("next").GetComponent<UILabel>();
            arrow = tempTrans.Find("arrow").gameObject;
            propInfo = CfgbattlePropInfo.Get(it.Current.Key);

            nextIsNull = next == null;

            arrow.SetActive(!nextIsNull);
            label.text = propInfo.desc + TextManager.GetText_S(TextDef.equip_refining_increase) + ":";
            float.TryParse(CalculationBattleValue(propInfo, props.GetBattleProp((AllBattleProp)(propInfo.propertyId)), props), out vTemp);
            curPropValue.text = it.Current.Value[0].ToString();
            nextPropValue.text = "";
            if (next != null)
            {
                // The next value is looked up by the same property key in the next level's
                // dictionary and shown rounded to a whole number.
                nextPropValue.text = "[00FF00]" + nextProp[it.Current.Key][0].ToString("0") + "[-]";
            }
        }

        currentSkillEffectGrid.repositionNow = true;
    }

    /// <summary>
    /// 升级或学习新技能
    /// </summary>
    /// <param name="isUpgradeSkill"></param>
    /// <param name="skill"></param>
    private void UpdateCurrentSkill(bool isUpgradeSkill, SkillInfoForMarraige skill)
    {
        // Event handler for a skill change reported by the manager. The new info is written onto
        // the currently selected button, so it is treated as belonging to the selected skill. A
        // level-up refreshes the detail view and the list button. Exp alone moves only the
        // progress bar.
        UICustomDataHolder.Get(currentSelectSkillBtn).data = skill;
        currentSelectSkill = skill;
        if (isUpgradeSkill)
        {
            UpdateCurrentSelectSkill(skill);
            UpdateSkillBtn(skill);
        }
        else
        {
            UpdateExpProgress(skill);
        }
    }
    #endregion

    #region 共用

    /// <summary>
    /// Updates both cost labels in place by keeping the part before '/' and appending the new
    /// closeness. For example, "50/120" with closeness 90 becomes "50/90". A label without '/'
    /// keeps its whole text and gains "/90".
    /// </summary>
    private void UpdateCloseness(uint closeness)
    {
        skillUpOneTimeCost.text = skillUpOneTimeCost.text.Split('/')[0] + "/" + closeness;
        ringOneTimeCost.text = ringOneTimeCost.text.Split('/')[0] + "/" + closeness;
    }

    /// <summary>
    /// 战力显示处理
    /// </summary>
    /// <param name="info"></param>
    /// <param name="value"></param>
    private string CalculationBattleValue(CfgbattlePropInfo info, float value, RolePropertyComponent props)
    {
        // Formats a battle property value for display through UIData using the property's display
        // type. Property id 147 is routed through CalculationLifeRecovery, which ignores value. A
        // null info gives an empty string.
        string temp = string.Empty;
        if (info != null)
        {
            if (info.propertyId == 147)
            {
                temp = CalculationLifeRecovery(props);
            }
            else
            {
                temp = UIData.GetAttributrInfo(info.display, value);
            }
        }
        return temp;
    }

    // 基础生命恢复
    private string CalculationLifeRecovery(RolePropertyComponent props)
    {
        // Adds the flat HP-recover stat to the per-second percentage times max HP and formats the
        // result with display type 0. A null props object gives an empty string.
        if (props != null)
        {
            return
            UIData.GetAttributrInfo(0, props.GetBattleProp(AllBattleProp.PriProp_HPRecover) +
                                   props.GetBattleProp(AllBattleProp.Hppersec) * props.GetBattleProp(AllBattleProp.PriProp_HP));
        }
        return string.Empty;
    }

    #endregion

    #region 周边界面

    /// <summary>
    /// 初始化戒指界面
    /// </summary>
    private void InitRingPanel()
    {
        // Computes the model anchor first, so later ring events can place a model even when this
        // first pass returns early. It then resolves the ring config from the synced stage and
        // level and fills every ring widget from it. It stops when there is no ring data or no
        // matching config.
        InitRingPos();

        if (ringInfo == null)
            return;
       
        Cfgweddingring cfgRing = NewMarriageManager.Instance.GetRingCfg(ringInfo.m_topNew, ringInfo.m_lvNew);
        if (cfgRing == null)
            return;

        // Both descriptions embed the same global ratio as a percentage; a setup value of 0.2 is
        // shown as 20.
        leftDesc.text = string.Format(TextManager.GetText_S(TextDef.marriage_fereringscale), Cfgglobalsetup.GetFloat("marriage_ferescale") * 100);
        rightDesc.text = string.Format(TextManager.GetText_S(TextDef.common_FashionPanel_Message2), Cfgglobalsetup.GetFloat("marriage_ferescale") * 100);

        allCountInRingPanel.text = NewMarriageManager.Instance.marrigaeInfo.m_closeness.ToString();

        UpdateRingStar(cfgRing.level, cfgRing.stage);
        UpdateRingProps(cfgRing);
        UpdateRingCost(cfgRing);
        UpdateRingModel(cfgRing);
        // Progress is drawn last because it may hide the up-star and up-stage sections that
        // UpdateRingCost just showed.
        UpdateRingProgress(ringInfo.m_expNew, cfgRing);
    }

    private void InitRingPos()
    {
        // Converts the UI anchor's position into the 3D camera's space, so a model rendered by the
        // 3D camera lines up with the UI slot.
        ringPos = CommonHelper.UIHelps.GetPositionFromUICameraTo3DCamera(ringPoint.position);
    }

    /// <summary>
    /// 更新模型
    /// </summary>
    /// <param name="cfgRing"></param>
    private void UpdateRingModel(Cfgweddingring cfgRing)
    {
        // Swaps the ring model. It unloads the current one at once, then loads the config's prefab
        // from the role pool if the asset exists. If the asset is missing, the slot is left empty.
        if (ringModel != null)
        {
            ringModel.parent = null;
            GameAssetsLoader.Unload(ref ringModel);
        }
        string path = cfgRing.model;
        if (ResourcesUtils.ExistAsset(path, AssetsUtils.m_extPrefab))
        {
            Res.ResManager.Instance.LoadAssetsFromPool(path, GameObjectPool.rolePool,
                (trans, retPath, arr) =>
                {
                    if (trans != null)
                    {
                        // Unity's overloaded null check is true once the panel is destroyed. The
                        // loaded instance is then handed back instead of being parented to a dead
                        // UI.
                        if (this == null)
                        {
                            GameAssetsLoader.Unload(ref trans);
                            return;
                        }
                        // Another load may have finished first, so any model already in place is
                        // unloaded before the new one takes its slot.
                        if (ringModel != null)
                        {
                            ringModel.parent = null;
                            GameAssetsLoader.Unload(ref ringModel);
                        }
                        trans.parent = ringPoint.parent;
                        // The scale, position, rotation and UIRole layer are set on every load,
                        // because pooled instances may carry transforms from earlier use.
                        trans.localScale = new Vector3(100, 100, 100);
                        trans.position = ringPos;
                        trans.localRotation = Quaternion.Euler(new Vector3(60, -170, -10));
                        NGUITools.SetLayer(trans.gameObject, LayerUtils.UIRole);

                        ringModel = trans;
                    }
                });
        }
    }

    /// <summary>
    /// 更新戒指面板
    /// </summary>
    /// <param name="msg"></param>
    private void UpdateRingPanel(GS2U_MarriageRingUp_Sync msg)
    {
        // Ring sync handler. The config is looked up from the message's stage and level, while exp
        // is read from the manager's ringInfo, which is re-read here. It redraws stars,
        // properties, cost, model and progress. The skill max-level label is refreshed too,
        // because it shows the ring total level.
        if (msg == null)
            return;

        ringInfo = NewMarriageManager.Instance.ringInfo;

        Cfgweddingring cfgRing = NewMarriageManager.Instance.GetRingCfg(msg.m_topNew, msg.m_lvNew);
        if (cfgRing == null)
            return;

        UpdateRingStar(cfgRing.level, cfgRing.stage);
        UpdateRingProps(cfgRing);
        UpdateRingCost(cfgRing);
        UpdateRingModel(cfgRing);
        UpdateRingProgress(ringInfo.m_expNew, cfgRing);

        currentSkillMaxLevel.text = NewMarriageManager.Instance.GetRingTotalLevel() + TextManager.GetText_S(TextDef.level);
    }

    /// <summary>
    /// 更新戒指星级
    /// </summary>
    /// <param name="star"></param>
    /// <param name="stage"></param>
    private void UpdateRingStar(int star, int stage)
    {
        // Resets every star to unlit and then lights the first star entries. With five sprites and
        // star 3, slots 0-2 use Heart and slots 3-4 use Heart_Bg. star must not exceed the number
        // of star sprites.
        ringStar.text = star.ToString();
        ringStage.text = stage.ToString();
        for (int i = 0; i < starArr.Length; i++)
        {
            starArr[i].spriteName = noStar;
        }
        for (int j = 0; j < star; j++)
        {
            starArr[j].spriteName = haveStar;
        }
    }

    /// <summary>
    /// 更新戒指升阶经验
    /// </summary>
    /// <param name="exp"></param>
    /// <param name="cfgRing"></param>
    private void UpdateRingProgress(int exp, Cfgweddingring cfgRing)
    {
        // Shows the ring name and the exp progress inside the current level. The final config row
        // whose exp has reached the total needed is drawn as maxed, with both upgrade sections
        // hidden.
        ringName.text = cfgRing.name;

        uint totalExp = NewMarriageManager.Instance.GetCurrentTotalExp(cfgRing.stage, cfgRing.level);
        if (cfgRing.id == Cfgweddingring.rowCount && exp >= totalExp)
        {
            ringProgress.value = 1;
            ringProgressValue.text = TextManager.GetText_S(TextDef.E_9);
            ringUpStarObj.SetActive(false);
            ringUpStageObj.SetActive(false);
        }
        else
        {
            float temp = exp;
            // Subtracts the exp cost of each level in the current stage, from level 1 up to the
            // current level, stopping at the first one the remainder cannot cover. With costs 100,
            // 100, 150, current level 3 and exp 250, this subtracts 100 and 100 and stops at 150,
            // leaving 50.
            for (int i = cfgRing.level, count = 1; count <= i; count++)
            {
                Cfgweddingring ring = NewMarriageManager.Instance.GetRingCfg((uint)cfgRing.stage, (uint)count);
                if (temp - ring.exp < 0)
                    break;
                else
                {
                    temp -= ring.exp;
                }
            }

            // The remainder is shown against the current config's exp; 50 against 150 fills a
            // third of the bar and reads "50/150".
            ringProgress.value = temp / cfgRing.exp;
            ringProgressValue.text = temp + "/" + cfgRing.exp;
        }
    }

    /// <summary>
    /// 更新右边属性加成面板
    /// </summary>
    /// <param name="cfgRing"></param>
    private void UpdateRingProps(Cfgweddingring cfgRing)
    {
        // Builds the property list with the gain each entry will get at the next step. The next
        // config is the first level of the next stage when the manager reports an up-stage is due,
        // otherwise the next level in this stage. No next config is fetched when the ring is
        // maxed.
        bool isMax = cfgRing.id == Cfgweddingring.rowCount && ringInfo.m_expNew >= cfgRing.exp;
        int[][] proposArr = cfgRing.Property;
        int propId = 0;
        int value = 0;
        Transform trans = null;
        CfgbattlePropInfo config = null;

        Cfgweddingring nextConfig = null;
        if (!isMax)
        {
            if (NewMarriageManager.Instance.IsRingUpStage((uint)cfgRing.stage, (uint)cfgRing.level, ringInfo.m_expNew))
            {
                nextConfig = NewMarriageManager.Instance.GetRingCfg((uint)(cfgRing.stage + 1), 1);
            }
            else
            {
                nextConfig = NewMarriageManager.Instance.GetRingCfg((uint)(cfgRing.stage), (uint)(cfgRing.level + 1));
            }
        }

        for (int i = 0; i < proposArr.Length; i++)
        {
            propId = proposArr[i][0];
            value = proposArr[i][1];

            // Rows are reused by name, where the name is the row index, and created from
            // ringPropTmp only when missing. Repeated refreshes therefore don't pile up duplicate
            // rows.
            trans = ringPropGrid.transform.Find(i.ToString());
            if (trans == null)
            {
                trans = NGUITools.AddChild(ringPropGrid.gameObject, ringPropTmp).transform;
                trans.name = i.ToString();
            }
            trans.gameObject.SetActive(true);
            config = CfgbattlePropInfo.Get(propId);
            trans.Find("label").GetComponent<UILabel>().text = config.desc + " " + value;

            Transform nextTrans = trans.Find("next");
            if (!isMax && nextConfig != null)
            {
                nextTrans.gameObject.SetActive(true);
                // The gain is the next config's value at the same array position minus the current
                // value. For example, 15 next against 10 now shows 5.
                nextTrans.Find("label").GetComponent<UILabel>().text = (nextConfig.Property[i][1] - value).ToString();
            }
            else
            {
                nextTrans.gameObject.SetActive(false);
            }
        }

        int curSiblingIndex = proposArr.Length;

        //下一等级属性
        if (!isMax && nextConfig != null)
        {
            // Adds rows for properties that exist only in the next config. A property counts as
            // new when no current entry shares its id, which shows as index reaching
            // proposArr.Length. For example, current ids {1, 2} and next ids {1, 2, 3} add one row
            // named "2" showing 0 with a gain equal to property 3's full value.
            int[][] nextProposArr = nextConfig.Property;
            int index = 0;
            for (int i = 0; i < nextProposArr.Length; i++)
            {
                index = 0;
                for (int j = 0; j < proposArr.Length; j++)
                {
                    if (nextProposArr[i][0] == proposArr[j][0])
                    {
                        break;
                    }
                    else if (nextProposArr[i][0] != proposArr[j][0])
                    {
                        index++;
                    }
                }

                if (index == proposArr.Length)
                {
                    propId = nextProposArr[i][0];
                    value = 0;

                    trans = ringPropGrid.transform.Find(curSiblingIndex.ToString());
                    if (trans == null)
                    {
                        trans = NGUITools.AddChild(ringPropGrid.gameObject, ringPropTmp).transform;
                        trans.name = curSiblingIndex.ToString();
                    }
                    trans.gameObject.SetActive(true);
                    config = CfgbattlePropInfo.Get(propId);
                    trans.Find("label").GetComponent<UILabel>().text = config.desc + " " + value;

                    Transform nextTrans = trans.Find("next");
                    nextTrans.gameObject.SetActive(true);
                    nextTrans.Find("label").GetComponent<UILabel>().text = nextProposArr[i][1].ToString();

                    curSiblingIndex++;
                }
            }
        }

        // Rows left over from an earlier, longer list are hidden rather than destroyed, so they
        // can be reused by name later.
        if (curSiblingIndex < ringPropGrid.transform.childCount)
        {
            for (int i = curSiblingIndex; i < ringPropGrid.transform.childCount; i++)
            {
                trans = ringPropGrid.transform.Find(i.ToString());
                if (trans)
                    trans.gameObject.SetActive(false);
            }
        }
        // Reposition runs right away, unlike the repositionNow flag, because rows may have been
        // shown or hidden in this same call.
        ringPropGrid.Reposition();
    }

    /// <summary>
    /// Chooses between the two cost sections. When the manager reports an up-stage is due, it shows
    /// the player-level requirement in green or red and the item costs. Otherwise it shows the
    /// star-up closeness cost in the "intimacy/closeness" format that UpdateCloseness depends on.
    /// </summary>
    private void UpdateRingCost(Cfgweddingring cfgRing)
    {
        if (NewMarriageManager.Instance.IsRingUpStage((uint)cfgRing.stage, (uint)cfgRing.level, ringInfo.m_expNew))
        {
            ringUpStarObj.SetActive(false);
            ringUpStageObj.SetActive(true);

            int playerLV = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
            string tempStr = playerLV >= cfgRing.levelLimit ?
                "[00FF00]" + cfgRing.levelLimit + "[-]" : "[FF0000]" + cfgRing.levelLimit + "[-]";
            ringStageLimitLV.text = tempStr;

            UpdateRingUpStageCost(cfgRing);
        }
        else
        {
            ringUpStarObj.SetActive(true);
            ringUpStageObj.SetActive(false);

            ringOneTimeCost.text = cfgRing.intimacy + "/" + NewMarriageManager.Instance.marrigaeInfo.m_closeness;
        }
    }

    /// <summary>
    /// Rebuilds the item cost rows from break_itemID, where each pair holds an item id and a count.
    /// Each row shows the bag count over the needed count, green when there are enough items, plus
    /// the item's icon. Items with no Cfgitem entry get an empty row without a click handler.
    /// </summary>
    private void UpdateRingUpStageCost(Cfgweddingring cfgRing)
    {
        for (int i = 0; i < ringCostGrid.transform.childCount; i++)
        {
            Destroy(ringCostGrid.transform.GetChild(i).gameObject);
        }

        if (cfgRing.break_itemID != null)
        {
            Transform trans = null;
            int itemId = 0;
            int costCount = 0;
            int bagCount = 0;
            Cfgitem cfgItem = null;
            for (int i = 0; i < cfgRing.break_itemID.Length; i++)
            {
                itemId = cfgRing.break_itemID[i][0];
                costCount = cfgRing.break_itemID[i][1];
                trans = NGUITools.AddChild(ringCostGrid.gameObject, ringCostTmp).transform;
                trans.gameObject.SetActive(true);
                cfgItem = Cfgitem.Get(itemId);
                if (cfgItem != null)
                {
                    bagCount = BackpackInfoManager.Instance.GetItemCountInBag(itemId);
                    trans.Find("Num").GetComponent<UILabel>().text = bagCount >= costCount ? "[00FF00]" + bagCount + "/" + costCount + "[-]" :
                        "[FF0000]" + bagCount + "/" + costCount + "[-]";
                    UIResourPath.SetAllIcon(ResourceType.Item, trans.Find("Icon").GetComponent<UISprite>(), cfgItem.iconPath.ToString());
                    // Only qualities 0 through 5 get a quality frame; other values leave the
                    // template's default frame.
                    if (cfgItem.quality >= 0 && cfgItem.quality <= 5)
                    {
                        UIResourPath.SetQualityBgGrid(trans.Find("QualityBg").GetComponent<UISprite>(), cfgItem.quality);
                    }

                    // The item config is stored on the row so ClickItem can show its tips.
                    UICustomDataHolder.Get(trans.gameObject).data = cfgItem;
                    UIEventListener.Get(trans.gameObject).onClick = ClickItem;
                }
            }
            ringCostGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Opens the item tips panel for the item config stored on the clicked cost row; rows without
    /// one are ignored.
    /// </summary>
    private void ClickItem(GameObject itemIcon)
    {
        Cfgitem cfgItem = UICustomDataHolder.Get(itemIcon).data as Cfgitem;

        if (cfgItem != null)
        {
            BaseTips.Instance.TipsPanelShow(cfgItem.id, itemIcon, true, null, null, null, true);
        }
    }

    /// <summary>
    /// Handles both star-up buttons. It needs ring data and a matching config, and closeness at
    /// least equal to the config's intimacy cost. Otherwise it prompts and returns. The single
    /// button requests exactly that cost and the one-key button requests all current closeness.
    /// </summary>
    private void ClickRingUpStar(GameObject upBtn)
    {
        if (ringInfo == null)
            return;
        bool isEffect = upBtn.GetComponent<UIButtonDefine>() != null;
        Cfgweddingring cfgRing = NewMarriageManager.Instance.GetRingCfg(ringInfo.m_topNew, ringInfo.m_lvNew);
        if (cfgRing == null)
            return;

        if (NewMarriageManager.Instance.marrigaeInfo.m_closeness < cfgRing.intimacy)
        {
            if (isEffect)
            {
                EventSound.play(EventSound.SoundEvents.Btn_Can_Not_Click);
            }
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.marriage_nointimacy), null, null, 0, MsgPriority.Low, true, true);
            return;
        }

        if (upBtn == ringOneTimeBtn)
        {
            NewMarriageManager.Instance.RequestRingUp((uint)cfgRing.intimacy);
        }
        else
        {
            NewMarriageManager.Instance.RequestRingUp(NewMarriageManager.Instance.marrigaeInfo.m_closeness);
        }

        if (isEffect)
        {
            EventSound.play(EventSound.SoundEvents.Click_Effect);
        }
    }

    /// <summary>
    /// Checks each break item in order. At the first item with too few in the bag, it opens the
    /// item jump panel for that item and stops, with NewMarriagePanel passed as the panel to return
    /// to. The up-stage request is sent only when every item suffices, and it passes 0 instead of a
    /// closeness amount.
    /// </summary>
    private void ClickRingUpStage(GameObject upBtn)
    {
        if (ringInfo == null)
            return;

        bool isEffect = upBtn.GetComponent<UIButtonDefine>() != null;
        Cfgweddingring cfgRing = NewMarriageManager.Instance.GetRingCfg(ringInfo.m_topNew, ringInfo.m_lvNew);
        if (cfgRing == null)
            return;

        if (cfgRing.break_itemID == null)
            return;

        int itemId = 0;
        int costCount = 0;
        int bagCount = 0;
        for (int i = 0; i < cfgRing.break_itemID.Length; i++)
        {
            itemId = cfgRing.break_itemID[i][0];
            costCount = cfgRing.break_itemID[i][1];
            bagCount = BackpackInfoManager.Instance.GetItemCountInBag(itemId);
            if (bagCount < costCount)
            {
                if (isEffect)
                {
                    EventSound.play(EventSound.SoundEvents.Btn_Can_Not_Click);
                }
                ItemJumpPanel.ItemJump(itemId, new UIPanelName[] { UIPanelName.NewMarriagePanel });
                return;
            }
        }

        NewMarriageManager.Instance.RequestRingUp(0);

        if (isEffect)
        {
            EventSound.play(EventSound.SoundEvents.Click_Effect);
        }
    }

    #endregion

    #region 单身和情侣面板

    /// <summary>
    /// Chooses the single or couple layout from the marriage id; 0 means no marriage.
    /// </summary>
    private void InitMarriagePanel()
    {
        if (NewMarriageManager.Instance.marrigaeInfo.m_id == 0)
        {
            InitSinglePanel();
        }
        else
        {
            InitCouplePanel();
        }
    }

    /// <summary>
    /// Fills the single layout from the local player's name and sex, then shows that layout and
    /// hides the couple one. The matching single portrait texture is loaded last.
    /// </summary>
    private void InitSinglePanel()
    {
        int sex = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);

        singleTip.text = TextManager.GetText_S(TextDef.marriage_single);
        singleName.text = LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name);
        singleSex.spriteName = PlayerCareer.GetSexIcon(sex);

        singlePhoto.spriteName = GetPhotoSpriteName(sex);
        singlePhoto.MakePixelPerfect();

        couplePanel.SetActive(false);
        singlePanel.SetActive(true);
        InitSingleTexture();
    }

    /// <summary>
    /// Sex 0 maps to the female portrait and every other value to the male one; the texture choices
    /// in this class use the same 0-means-female mapping.
    /// </summary>
    private string GetPhotoSpriteName(int sex)
    {
        if (sex == 0)
        {
            return "Female_Head";
        }
        return "Male_Head";
    }

    /// <summary>
    /// Fills the couple layout. The local player always goes in the husband slot and the partner
    /// from marrigaeInfo in the wife slot, whatever their sexes. The wedding date is
    /// GameTime.beginAt plus m_weddingDay seconds. The together time is the current game time minus
    /// m_weddingDay.
    /// </summary>
    private void InitCouplePanel()
    {
        coupleTip.text = TextManager.GetText_S(TextDef.characters_countdown1);
        int sex = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);
        husbandName.text = LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name);
        wifeName.text = NewMarriageManager.Instance.marrigaeInfo.m_name;

        sexSprite2.spriteName = PlayerCareer.GetSexIcon(sex);
        sexSprite1.spriteName = PlayerCareer.GetSexIcon(NewMarriageManager.Instance.marrigaeInfo.m_sex);

        coupleMyPhoto.spriteName = GetPhotoSpriteName(sex);
        coupleMyPhoto.MakePixelPerfect();

        coupleOtherPhoto.spriteName = GetPhotoSpriteName(NewMarriageManager.Instance.marrigaeInfo.m_sex);
        coupleOtherPhoto.MakePixelPerfect();

        System.DateTime beginTime = GameTime.beginAt.AddSeconds(NewMarriageManager.Instance.marrigaeInfo.m_weddingDay);
        // m_weddingDay is treated as seconds on the same clock as GameTime.GetCurTime, so the
        // difference is the elapsed time since the wedding.
        uint nowStamp = (uint)GameTime.GetCurTime - NewMarriageManager.Instance.marrigaeInfo.m_weddingDay;
        handInHandTime.text = GetTogtherTime(nowStamp);
        marriageTime.text = string.Format(TextManager.GetText_S(TextDef.marriage_marrytime), beginTime.Year, beginTime.Month, beginTime.Day);

        couplePanel.SetActive(true);
        singlePanel.SetActive(false);
        InitCoupleTexture();
    }

    /// <summary>
    /// Hides the single portraits and shows one of three pair layouts. Partners of different sex
    /// use the male/female pair. Two players of sex 0 use the female pair. Any other same-sex value
    /// uses the male textures, but the male pair is shown only for sex 1.
    /// </summary>
    private void InitCoupleTexture()
    {
        singleMaleTexture.gameObject.SetActive(false);
        singleFemaleTexture.gameObject.SetActive(false);

        int sex = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);
        bool isHetero = NewMarriageManager.Instance.marrigaeInfo.m_sex != sex;

        if (isHetero)
        {
            maleAndFemale.SetActive(true);
            femaleAndFemale.SetActive(false);
            maleAndMale.SetActive(false);

            InitBgTexture(maleTexture, maleAndFemale_left);
            InitBgTexture(femaleTexture, maleAndFemale_right);
        }
        else
        {
            maleAndFemale.SetActive(false);
            femaleAndFemale.SetActive(sex == 0);
            maleAndMale.SetActive(sex == 1);

            if (sex == 0)
            {
                InitBgTexture(femaleTexture, femaleAndFemale_left);
                InitBgTexture(femaleTexture, femaleAndFemale_right);
            }
            else
            {
                InitBgTexture(maleTexture, maleAndMale_left);
                InitBgTexture(maleTexture, maleAndMale_right);
            }
        }
    }

    /// <summary>
    /// Hides all pair layouts and shows the single portrait that matches the player's sex, loading
    /// its texture; sex 0 uses the female one.
    /// </summary>
    private void InitSingleTexture()
    {
        maleAndFemale.SetActive(false);
        femaleAndFemale.SetActive(false);
        maleAndMale.SetActive(false);

        int sex = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);

        if (sex == 0)
        {
            singleMaleTexture.gameObject.SetActive(false);
            singleFemaleTexture.gameObject.SetActive(true);
            InitBgTexture(femaleTexture, singleFemaleTexture);
        }
        else
        {
            singleMaleTexture.gameObject.SetActive(true);
            singleFemaleTexture.gameObject.SetActive(false);
            InitBgTexture(maleTexture, singleMaleTexture);
        }
    }

    /// <summary>
    /// 获取成婚总时间
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private string GetTogtherTime(uint time)
    {
        // Splits seconds into whole days, hours and minutes and drops the leftover seconds. For
        // example, 90061 gives 1 day, then 3661 remaining gives 1 hour, then 61 gives 1 minute.
        uint day = time / 86400;
        time %= 86400;
        uint hour = time / 3600;
        time %= 3600;
        uint minute = time / 60;
        return string.Format(TextManager.GetText_S(TextDef.marriage_handtime), day, hour, minute);
    }

    /// <summary>
    /// Opens the proposal panel with no ring type preselected.
    /// </summary>
    private void ClickRequestMarriage(GameObject obj)
    {
        ProposePanel.Open(NewMarriageManager.RingType.None);
    }

    #endregion

    #region 共用
    /// <summary>
    /// 关闭场景
    /// </summary>
    /// <param name="obj"></param>
    void CloseScene(GameObject obj) 
	{
        // Shared handler for the three close buttons; closing goes through UIManager so
        // OnPreDestroy cleanup runs.
        UIManager.Instance.CloseScene(this);
    }

    /// <summary>
    /// Cleanup undoes what OnUIResLoaded and the model loader set up: the ring model, the 3D
    /// camera, the three manager events and the red-point callback. Each manager is null-checked
    /// because it may already be gone when the scene is torn down.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (ringModel != null)
        {
            ringModel.parent = null;
            GameAssetsLoader.Unload(ref ringModel);
        }

        if (UIManager.Instance != null)
            UIManager.Instance.CloseCamera(CameraType.ThreeD);
        if (NewMarriageManager.Instance != null)
        {
            NewMarriageManager.Instance.onUpdateCloseness -= UpdateCloseness;
            NewMarriageManager.Instance.onUpdateCurrentSkill -= UpdateCurrentSkill;
            NewMarriageManager.Instance.onUpateRing -= UpdateRingPanel;
        }
        if (RedPointManager.Instance != null)
        {
            RedPointManager.Instance.RemoveRedPointUpdateUI(UpdateRedPoint, new RedPointType[] { RedPointType.MarriageRingUpgrade, RedPointType.MarriageSkillUpgrade});
        }
    }
    #endregion

    /// <summary>
    /// 初始化背景贴图
    /// </summary>
    private void InitBgTexture(string bgPath, UITexture uiTexture)
    {
        // Loads a texture asynchronously and assigns it when both the widget and texture exist. A
        // texture that arrives after the panel is destroyed is unloaded instead. Otherwise it is
        // added to the inherited m_dynaUsedTextures list, so the base scene can track textures
        // loaded while it is alive.
        TextureLoader.AsyncLoadTexture(bgPath, retObject =>
        {
            Texture2D texture = retObject as Texture2D;
            if (this == null)
            {
                TextureLoader.UnloadTexture(ref texture);
                return;
            }
            if (uiTexture != null && texture != null)
            {
                uiTexture.mainTexture = texture;
            }

            this.m_dynaUsedTextures.Add(texture);
        });
    }
}
