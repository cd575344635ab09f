/*
 * Shows a tip panel for one monster. Open reactivates an MHBTipPanel scene that the UI manager
 * already holds, or else loads it from its prefab path, and Close closes whichever instance the
 * manager finds. OnUIResLoaded caches the child widgets under "Anchor/Offset", OnStart makes the
 * button call Close, and SetPanel fills those widgets from monster config by id. SetPanel reads
 * the cached fields, so it has to run after the resources have loaded.
 */
using UnityEngine;
using Database;

public class MHBTipPanel : UIScene
{
    private Transform m_offset;
    private GameObject m_background;
    private GameObject m_button;
    private UILabel m_buttonText;
    private UISprite m_MosnterLevel;
    private GameObject m_mask;
    private UILabel m_informationTitle;
    private UILabel m_informationDescribe;
    private UILabel m_informationReward;
    private UISprite m_head;

    public static MHBTipPanel Open()
    {
        // An existing instance is reused and reactivated, so a second scene of this type is not
        // opened.
        var scene = Common.UIManager.Instance.FindUISceneByType<MHBTipPanel>(false);
        if (scene == null)
        {
            scene = Common.UIManager.Instance.OpenScene<MHBTipPanel>("UI/Panel/MonsterHandbook/MHBTipPanel", false, true);
        }
        else
        {
            scene.gameObject.SetActive(true);
        }
        return scene;
    }

    public static void Close()
    {
        // Nothing happens when no instance is found, so calling Close twice is harmless.
        var scene = Common.UIManager.Instance.FindUISceneByType<MHBTipPanel>(false);
        if (scene != null)
            Common.UIManager.Instance.CloseScene(scene, true);
    }

    /// <summary>
    /// res资源加载完后回调，拿到UI节点
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        // Every later lookup is relative to this Offset transform, and a missing child path throws
        // when .gameObject or GetComponent is read.
        m_offset = this.rootGameObject.transform.FindChild("Anchor/Offset");

        m_background = m_offset.FindChild("Background").gameObject;
        m_button = m_offset.FindChild("ButtonOne").gameObject;
        m_head = m_offset.FindChild("Head").GetComponent<UISprite>();

        m_buttonText = m_button.transform.FindChild("Text").GetComponent<UILabel>();
        m_MosnterLevel = m_offset.FindChild("Head/Level").GetComponent<UISprite>();
        m_informationTitle = m_offset.FindChild("InformationText/Title").GetComponent<UILabel>();
        m_informationDescribe = m_offset.FindChild("InformationText/Decribe").GetComponent<UILabel>();
        m_informationReward = m_offset.FindChild("InformationText/Reward").GetComponent<UILabel>();
        m_mask = m_offset.FindChild("Mask").gameObject;
    }
    protected override void OnStart()
    {

        // The single button closes the whole scene through the static Close, not by hiding itself.
        UIEventListener.Get(m_button).onClick += OnClick_Close;
        base.OnStart();
    }
    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    public void SetPanel(int monsterId)
    {
        m_informationTitle.text = Locale.TextManager.GetText_S(Locale.TextDef.monster_extra_reach);
        Cfgmonster_file cfg = Cfgmonster_file.Get(monsterId);
        Cfgmonster monsterCfg = Cfgmonster.Get(monsterId);
        // The localized template receives extra_target twice and then the monster name, so it can
        // refer to them as {0}, {1} and {2}.
        m_informationDescribe.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.monster_extra), cfg.extra_target, cfg.extra_target, cfg.monster_name);
        string describeReward = "";
        // A reward line is shown only when extra_bonus has exactly two entries: a battle prop id
        // and an amount. For example {5, 20} gives "<desc of prop 5>+20". In every other case,
        // including an unknown prop id, the reward label is set to an empty string.
        if (cfg.extra_bonus != null && cfg.extra_bonus.Length == 2)
        {
            CfgbattlePropInfo bpCfg = CfgbattlePropInfo.Get(cfg.extra_bonus[0]);
            if (bpCfg != null)
            {
                describeReward = string.Format("{0}+{1}", bpCfg.desc, cfg.extra_bonus[1]);
            }

        }

        // The level badge sprite is chosen by using the monster's MonsterType as an index into
        // ms_monsterType_picName.
        m_MosnterLevel.spriteName = WorldMap.ms_monsterType_picName[monsterCfg.MonsterType];
        m_informationReward.text = describeReward;
        // The head sprite name is "m_" followed by the config Icon, the same naming the handbook
        // list uses.
        m_head.spriteName = "m_" + Cfgmonster.Get(monsterId).Icon;
    }


    void OnClick_Close(GameObject go)
    {
        Close();
    }
}
