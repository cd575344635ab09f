/*
 * Shows a rune tooltip. OnUIResLoaded caches the widgets, hides the Attribute/Info row template
 * and wires the close and action buttons. SetInfo fills the header from the Cfgrune entry and the
 * RuneInfo, moves EquipForce below the description and rebuilds the attribute list. panelY is a
 * positive downward offset shared by SetInfo, ShowSuiteInfo and SetInfoValue: each header or
 * cloned row is placed at -panelY and panelY then grows past it, and its final value sizes the
 * background. The action buttons forward to an open RunePanel using the stored runeUID and then
 * close the tooltip.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using Goods;
using Database;
using Network.Messages;
using Rune;

public class RuneTips : UIScene
{
    private const float SPACE = 1f;

    UISprite spBg;
    UILabel lblName;
    UILabel lblType;
    UILabel lblLevel;
    UILabel lblTime;
    UILabel lblForce;
    UILabel lblDesc;
    UISprite spIcon;
    UISprite spQuality;
    GameObject goLock;
    GameObject goIsDress;

    Transform transAttribute;
    Transform transTxtBasePage;
    Transform transTxtRandomPage;
    Transform transTxtSuitePage;

    Transform transEquipForce;
    Transform transBtnXQ;
    Transform transBtnXX;
    Transform transBtnMelt;
    Transform transBtnCast;

    GameObject goInfoPrefab;
    UILabel lblInfoName;
    UILabel lblInfoValue;
    UISprite spInfoSign;

    /// <summary>
    /// Rows cloned for the current rune; they are destroyed and the list cleared at the start of
    /// each SetInfo.
    /// </summary>
    List<GameObject> listGoAttInfoClone = new List<GameObject>();

    float panelY;
    ulong runeUID;
    /// <summary>
    /// Prefab position of EquipForce, captured once so each SetInfo offsets from it instead of from
    /// the last placement.
    /// </summary>
    Vector3 equipForcePos;

    protected override void OnUIResLoaded()
    {
        Transform rootTrans = rootTransform;
        spBg = rootTrans.FindChild("Background").GetComponent<UISprite>();
        lblName = rootTrans.FindChild("Top/Name").GetComponent<UILabel>();
        lblType = rootTrans.FindChild("Top/Type").GetComponent<UILabel>();
        lblLevel = rootTrans.FindChild("Top/Level").GetComponent<UILabel>();
        lblTime = rootTrans.FindChild("Top/Time").GetComponent<UILabel>();
        lblForce = rootTrans.FindChild("EquipForce/Force").GetComponent<UILabel>();
        lblDesc = rootTrans.FindChild("Desc").GetComponent<UILabel>();
        spIcon = rootTrans.FindChild("Top/ItemPic").GetComponent<UISprite>();
        spQuality = rootTrans.FindChild("Top/ItemPic/SpQuality").GetComponent<UISprite>();
        goLock = rootTrans.FindChild("Top/Lock").gameObject;
        goIsDress = rootTrans.FindChild("Top/IsDress").gameObject;

        transAttribute = rootTrans.FindChild("Attribute");
        transTxtBasePage = rootTrans.FindChild("Attribute/TxtBasePage");
        transTxtBasePage.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.tips_baseAttribute);
        transTxtRandomPage = rootTrans.FindChild("Attribute/TxtRandomPage");
        transTxtRandomPage.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.randomattribute);
        transTxtSuitePage = rootTrans.FindChild("Attribute/TxtSuitePage");
        transTxtSuitePage.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.tips_suitAttribute);
        transEquipForce = rootTrans.FindChild("EquipForce");
        equipForcePos = transEquipForce.localPosition;
        goInfoPrefab = rootTrans.FindChild("Attribute/Info").gameObject;
        // The template stays inactive; SetInfoValue writes into its labels and then clones it.
        goInfoPrefab.SetActive(false);
        lblInfoName = rootTrans.FindChild("Attribute/Info").GetComponent<UILabel>();
        lblInfoValue = rootTrans.FindChild("Attribute/Info/Value").GetComponent<UILabel>();
        spInfoSign = rootTrans.FindChild("Attribute/Info/Sign").GetComponent<UISprite>();

        transBtnXQ = rootTrans.FindChild("BtnXQ");
        transBtnXX = rootTrans.FindChild("BtnXX");
        transBtnMelt = rootTrans.FindChild("BtnMelt");
        transBtnCast = rootTrans.FindChild("BtnCast");

        UIEventListener.Get(rootTrans.Find("ButtonClose").gameObject).onClick += OnClose;
        UIEventListener.Get(transBtnXQ.gameObject).onClick += OnBtnXQClick;
        UIEventListener.Get(transBtnXX.gameObject).onClick += OnBtnXXClick;
        UIEventListener.Get(transBtnMelt.gameObject).onClick += OnBtnMeltClick;
        UIEventListener.Get(transBtnCast.gameObject).onClick += OnBtnCastClick;

        // A click on the root object itself also closes the tooltip.
        UIEventListener.Get(rootGameObject).onClick += OnClose;
    }

    public void SetInfo(GameObject clickObj, RuneInfo ri, bool showBtn, int showXQ = 0)
    {
        // showXQ 1 shows only the XQ button, 2 only XX, and any other value neither; Melt and Cast
        // are shown together by showBtn.
        transBtnXQ.gameObject.SetActive(showXQ == 1);
        transBtnXX.gameObject.SetActive(showXQ == 2);
        transBtnMelt.gameObject.SetActive(showBtn);
        transBtnCast.gameObject.SetActive(showBtn);

        // Kept for the button handlers, which act on this rune after SetInfo returns.
        runeUID = ri.m_runeUID;

        Cfgrune tableRune = Cfgrune.Get((int)ri.m_runeID);
        Color tipsNameColor = GoodsValue.GetTipsNameColor(tableRune.quality);

        lblName.text = tableRune.Name;
        lblName.color = tipsNameColor;
        lblType.text = RuneManager.GetRuneSubTypeTex(tableRune.Subtype);
        lblLevel.text = ri.m_level.ToString();
        UIResourPath.SetAllIcon(ResourceType.Rune, spIcon, tableRune.Icon.ToString());
        // Quality 0 clears the frame sprite; any other quality gets its frame from UIResourPath.
        if (tableRune.quality == 0)
        {
            spQuality.spriteName = "";
        }
        else
        {
            UIResourPath.SetQualityBgGrid(spQuality, tableRune.quality);
        }

        goLock.SetActive(ri.m_isBind);
        // A non-zero m_pos marks the rune as worn.
        goIsDress.SetActive(ri.m_pos != 0);
        lblDesc.text = tableRune.Description;
        // The description height is added to panelY before panelY is reset below. Only this value
        // affects where EquipForce is placed.
        panelY = 0;
        if (!string.IsNullOrEmpty(lblDesc.text))
        {
            panelY += lblDesc.height;
        }


        lblForce.text = RuneManager.Instance.GetRuneInfoPower(ri).ToString();

        Vector3 v3Tmp = equipForcePos;
        // E.g. a 40-high description puts EquipForce 40 units below its prefab position; an empty
        // one leaves it there.
        transEquipForce.localPosition = new Vector3(v3Tmp.x, v3Tmp.y - panelY, v3Tmp.z);

        // Clears the rows of an earlier SetInfo call so they do not stack under the new ones.
        for (int i = 0; i < listGoAttInfoClone.Count; i++)
        {
            DestroyImmediate(listGoAttInfoClone[i]);
        }
        listGoAttInfoClone.Clear();

        // Rows restart at the base header's y plus 25, and base rows are always listed under that
        // header.
        panelY = transTxtBasePage.localPosition.y + 25f;
        if (ri.m_baseProps != null)
        {
            for (int i = 0; i < ri.m_baseProps.Count; i++)
            {
                // Each base prop is looked up in CfgbattlePropInfo for its label and display, and
                // its value is formatted with the flag set when m_calcType is 1.
                CfgbattlePropInfo prop = CfgbattlePropInfo.Get(ri.m_baseProps[i].m_prop);
                string strData = UIData.GetAttributrInfo(prop.display, ri.m_baseProps[i].m_value,
                    ri.m_baseProps[i].m_calcType == 1);

                SetInfoValue(prop.desc, strData, Color.white, false);
            }
            // An extra 5-unit gap follows the base rows, only when base props exist.
            panelY += 5;
        }

        v3Tmp = transTxtRandomPage.localPosition;
        // The random header is placed at the current offset and shown whenever m_randProps is
        // non-null, even for an empty list; its rows start 25 below it.
        transTxtRandomPage.localPosition = new Vector3(v3Tmp.x, -panelY, v3Tmp.z);
        if (ri.m_randProps != null)
        {
            transTxtRandomPage.gameObject.SetActive(true);
            panelY += 25f;
            for (int i = 0; i < ri.m_randProps.Count; i++)
            {
                CfgbattlePropInfo prop = CfgbattlePropInfo.Get(ri.m_randProps[i].m_prop.m_prop);
                string strData = UIData.GetAttributrInfo(prop.display, ri.m_randProps[i].m_prop.m_value,
                    ri.m_randProps[i].m_prop.m_calcType == 1);

                SetInfoValue(prop.desc, strData, Color.white, false);
            }
        }
        else
        {
            transTxtRandomPage.gameObject.SetActive(false);
        }

        // Suite rows follow the random block and advance panelY further.
        ShowSuiteInfo(tableRune, ri);

        // Subtracting Attribute's own y turns the offset into root space; e.g. panelY 200 with
        // Attribute at y -50 gives 250 and a background height of 260.
        panelY -= transAttribute.localPosition.y;
        spBg.height = (int)panelY + 10;

        TipsSet.SetPos(clickObj, rootTransform, spBg, null);

        BoxCollider coll = GetComponent<BoxCollider>();
        // When this collider sits on an unscaled, unrotated root, the negated position keeps its
        // center on the parent's origin wherever SetPos moved the tooltip.
        coll.center = -rootTransform.localPosition;
    }

    /// <summary>
    /// Lists the suite sets of the rune's property_suite_id: for each entry a green count row built
    /// from num, then one white row per property triple read as prop id, value and calc type; with
    /// no entries the suite header is hidden and panelY is unchanged.
    /// </summary>
    void ShowSuiteInfo(Cfgrune r, RuneInfo ri)
    {
        List<Cfgrune_suite> l = Cfgrune_suite.GetById(r.property_suite_id);
        if (l == null || l.Count == 0)
        {
            transTxtSuitePage.gameObject.SetActive(false);
            return;
        }

        // The 5-unit gap is added only after a random block, matching the gap after the base
        // block.
        if (ri.m_randProps != null)
        {
            panelY += 5;
        }

        Vector3 v3Tmp = transTxtSuitePage.localPosition;
        transTxtSuitePage.localPosition = new Vector3(v3Tmp.x, -panelY, v3Tmp.z);
        transTxtSuitePage.gameObject.SetActive(true);
        panelY += 25f;

        for (int i = 0; i < l.Count; i++)
        {
            SetInfoValue(string.Format("{0}件", l[i].num.ToString()), "", Color.green, false);
            for (int j = 0; j < l[i].property.Length; j++)
            {
                CfgbattlePropInfo prop = CfgbattlePropInfo.Get(l[i].property[j][0]);
                string strData = UIData.GetAttributrInfo(prop.display, l[i].property[j][1],
                    l[i].property[j][2] == 1);

                SetInfoValue(prop.desc, strData, Color.white, false);
            }
        }
    }

    /// <summary>
    /// Writes text and color into the template labels before cloning, so the clone carries them;
    /// the sign uses Tg when isRecast is set, else abi_point. panelY then grows by the name label's
    /// height plus 1, so a 20-high label moves the next row 21 down.
    /// </summary>
    void SetInfoValue(string name, string value, Color color, bool isRecast)
    {
        lblInfoName.text = name;
        lblInfoName.color = color;
        lblInfoValue.text = value;
        lblInfoValue.color = color;
        UIResourPath.SetAllSprite(ResourceType.Public, spInfoSign, isRecast ? "Tg" : "abi_point");

        GameObject goAtti = NGUITools.AddChild(transAttribute.gameObject, goInfoPrefab);
        listGoAttInfoClone.Add(goAtti);
        goAtti.SetActive(true);
        goAtti.transform.localPosition = new Vector3(0, -panelY, 0);

        panelY += lblInfoName.height + 1;
    }

    void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this, true);
    }

    /// <summary>
    /// Each action handler forwards to the RunePanel when one is found and closes the tooltip
    /// either way.
    /// </summary>
    void OnBtnXQClick(GameObject go)
    {
        RunePanel runePanel = UIManager.Instance.FindUISceneByType<RunePanel>(false);
        if (runePanel)
        {
            runePanel.BtnXQHandler(go);
        }
        OnClose(null);
    }

    void OnBtnXXClick(GameObject go)
    {
        RunePanel runePanel = UIManager.Instance.FindUISceneByType<RunePanel>(false);
        if (runePanel)
        {
            runePanel.BtnXXHandler(go);
        }
        OnClose(null);
    }

    void OnBtnMeltClick(GameObject go)
    {
        RunePanel runePanel = UIManager.Instance.FindUISceneByType<RunePanel>(false);
        if (runePanel)
        {
            // Melt is requested as mode 2 with the stored rune UID.
            runePanel.SwitchToMeltOrCast(2, runeUID);
        }
        OnClose(null);
    }

    void OnBtnCastClick(GameObject go)
    {
        // Casting re-reads the rune by UID; with no rune or no random props it shows the
        // rune_noRandProp prompt and closes without reaching the panel, and otherwise mode 3 is
        // requested.
        RuneInfo ri = RuneManager.Instance.GetRuneInfo(runeUID);
        if (ri == null || ri.m_randProps == null)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.rune_noRandProp), null, null, 0, MsgPriority.Low, true, true);
            OnClose(null);
            return;
        }

        RunePanel runePanel = UIManager.Instance.FindUISceneByType<RunePanel>(false);
        if (runePanel)
        {
            runePanel.SwitchToMeltOrCast(3, runeUID);
        }
        OnClose(null);
    }
}
