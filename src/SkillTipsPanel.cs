/*
 * Shows a tips popup for a skill: its title, icon and current description, plus either an upgraded
 * description with its condition or a max-level notice. Callers build a SkillTipsInfo, call Open,
 * then call SetTipsInfo, which relies on the children that OnUIResLoaded caches. The popup closes
 * when its background or root is tapped, or on its own after ten seconds.
 */
using Common;
using Database;
using UnityEngine;
using Locale;

public class SkillTipsInfo
{
    public Cfgskill Skill1ID;

    public string desc1;

    public string nextCondition;

    public string desc2;

    public bool isMaxSkill;

    /// <summary>
    /// With the default arguments, a tip built from only desc1 counts as max level, so the tall
    /// layout with the max notice is shown.
    /// </summary>
    public SkillTipsInfo(Cfgskill Skill1ID, string desc1, string desc2 = null, string condition = null, bool isMaxSkill = true)
    {
        this.Skill1ID = Skill1ID;

        this.desc1 = desc1;

        this.desc2 = desc2;

        this.isMaxSkill = isMaxSkill;
        this.nextCondition = condition;

    }

}

public class SkillTipsPanel : UIScene
{
    private GameObject m_mask;
    private GameObject m_bigtips;
    private UISprite m_tipsBgSprite;
    private UILabel m_tipsLab;
    private UILabel m_nextSkillCondition;
    private UILabel m_maxSkillCondition;
    private Transform m_skill1;
    private Transform m_skill2;

    private Cfgskill m_skill1ID = new Cfgskill();
    /// <summary>
    /// Open only finds or opens the scene. It does not reactivate a hidden panel or set any
    /// content.
    /// </summary>
    public static SkillTipsPanel Open()
    {

        SkillTipsPanel skillTipsPanel = UIManager.Instance.FindUISceneByType<SkillTipsPanel>(false);
        if (skillTipsPanel == null)
        {
            skillTipsPanel = UIManager.Instance.OpenScene<SkillTipsPanel>("UI/Panel/SkillTipsPanel/SkillTipsPanel", true, true);
        }
        return skillTipsPanel;
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        Transform transOffset = rootTransform.FindChild("Offset");
        m_tipsBgSprite = transOffset.FindChild("bg").GetComponent<UISprite>();
        m_tipsLab = transOffset.FindChild("skillTitle").GetComponent<UILabel>();
        m_nextSkillCondition = transOffset.FindChild("bigtips/nextSkillCondition").GetComponent<UILabel>();
        m_maxSkillCondition = transOffset.FindChild("bigtips/maxSkillCondition").GetComponent<UILabel>();
        m_skill1 = transOffset.FindChild("Skill1");
        m_skill2 = transOffset.FindChild("bigtips/Skill2");
        m_bigtips = transOffset.FindChild("bigtips").gameObject;
        m_mask = rootTransform.FindChild("mask").gameObject;
    }

    /// <summary>
    /// Skill1ID must not be null, because the title reads its type and name.
    /// </summary>
    public void SetTipsInfo(SkillTipsInfo skilltips)
    {
        m_skill1ID = skilltips.Skill1ID;
        setskilltittle(skilltips.Skill1ID);
        SetSkillInfo(skilltips.Skill1ID, m_skill1);
        //当前技能的信息
        UILabel thisSkillData = m_skill1.FindChild("skillDescribe").GetComponent<UILabel>();
        thisSkillData.text = skilltips.desc1;
        if (skilltips.desc2 != null)
        {
            // The second slot shows the same skill's icon next to the upgraded description.
            SetSkillInfo(skilltips.Skill1ID, m_skill2);
            //提升后的技能信息
            UILabel nextSkillData = m_skill2.FindChild("skillDescribe").GetComponent<UILabel>();
            m_nextSkillCondition.text = skilltips.nextCondition;
            nextSkillData.text = skilltips.desc2;
        }
        else
        {
            m_skill2.gameObject.SetActive(false);
        }
        //最大技能
        if (skilltips.isMaxSkill == true)
        {
            // The max flag overrides the desc2 branch above. It decides again whether the second
            // slot is visible and which condition label is shown.
            m_maxSkillCondition.gameObject.SetActive(true);
            m_nextSkillCondition.gameObject.SetActive(false);
            m_skill2.gameObject.SetActive(false);
        }
        else
        {
            m_maxSkillCondition.gameObject.SetActive(false);
            m_nextSkillCondition.gameObject.SetActive(true);
            m_skill2.gameObject.SetActive(true);
        }

        // Only a non-max tip without desc2 gets the compact 180-high background with the bigtips
        // section hidden; both other cases get the 333-high layout. The BoxCollider is resized
        // along with the sprite so taps cover the whole background.
        if ((skilltips.desc2 == null) && (skilltips.isMaxSkill == false))
        {
            m_bigtips.SetActive(false);
            m_tipsBgSprite.height = 180;
            BoxCollider boxColider = m_tipsBgSprite.gameObject.GetComponent<BoxCollider>();
            boxColider.center = new Vector3(0f, -90f, 0f);
            boxColider.size = new Vector3(360f, 180f, 0f);
        }
        else
        {
            m_bigtips.SetActive(true);
            m_tipsBgSprite.height = 333;
            BoxCollider boxColider = m_tipsBgSprite.gameObject.GetComponent<BoxCollider>();
            boxColider.center = new Vector3(0f, -170f, 0f);
            boxColider.size = new Vector3(360f, 333f, 0f);
        }
    }

    private void setskilltittle(Cfgskill skill)
    {
        string format = "【{0}】{1}";
        // A nonzero SkillType gets the active label and zero gets the passive one. The format
        // variable is reused to hold the result.
        if (skill.SkillType != 0)
            format = string.Format(format, TextManager.GetText_S(TextDef.skill_active_show), skill.SkillName);
        else
            format = string.Format(format, TextManager.GetText_S(TextDef.skill_passive_show), skill.SkillName);
        m_tipsLab.text = format;
    }

    private void SetSkillInfo(Cfgskill Skill, Transform trans)
    {
        // A null skill leaves the icon as it was.
        if (Skill != null)
        {
            UISprite skillIcon = trans.FindChild("skillSlot/skillIcon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, skillIcon, Skill.SkillIcon.ToString());
        }
    }

    private void Close(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }

    private void Start()
    {
        UIEventListener.Get(m_tipsBgSprite.gameObject).onClick += Close;
        UIEventListener.Get(rootTransform.gameObject).onClick += Close;

        StartCoroutine(ClosePanel());
    }

    /// <summary>
    /// The panel closes after ten seconds even without a tap. WaitForSeconds uses scaled time, so a
    /// time scale of 0 keeps the popup open.
    /// </summary>
    System.Collections.IEnumerator ClosePanel()
    {
        //防止没有关闭，还是自动关闭
        yield return new WaitForSeconds(10);
        Close(gameObject);
    }

    void Update()
    {
        
    }
}
