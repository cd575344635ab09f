/*
 * Fills the attribute page with battle property rows, kill value, level and experience, and shows
 * a tooltip while a row or the kill value is held. Awake caches nodes, sets the kill value press
 * handler and fills the data once; OnEnable refills on later activations once hasLoaded is set.
 * Rows come from the CfgbattlePropInfo entries that pass IsBattleShow, sorted by sequence, and
 * each row reuses or clones a child of the list. OnPress records the pressed object, Update shows
 * the matching tooltip once the hold passes ShowTipsTime, and the release hides it. Background
 * textures load asynchronously in Start and are unloaded in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.ClientMsg;
using Database;
using Locale;
using Common;
using PelnoTra;

namespace PlayerInfo_Panel
{
    public class RoleAttribute : MonoBehaviour
    {
        /// <summary>
        /// Hold time in seconds before a tooltip shows; e.g. with a 0.016 s frame, the first Update
        /// after a press already passes it.
        /// </summary>
        private const float ShowTipsTime = 0.01f; //显示间隔时间

        private UITexture m_bg;
        private UITexture m_killBg;
        private Transform m_attributList;
        private UILabel m_killValue;
        private Color killValueRed = Color.red;
        /// <summary>
        /// Kill value color below the red name threshold, a grey of 76/255 on each channel.
        /// </summary>
        private Color killValueNormal = new Color((float)(76.0 / 255.0), (float)(76.0 / 255.0), (float)(76.0 / 255.0));
        /// <summary>
        /// Threshold from the evil_threshold global setting; a kill value at or above it turns red.
        /// </summary>
        private int m_redNameValue;
        private Transform m_exp;

        private GameObject m_itemDesc; // 属性介绍
        private GameObject m_killDesc; // 杀戮值介绍
        private UILabel m_killDescText;
        private UILabel m_killDescRuleText;
        /// <summary>
        /// Press state shared between OnPress and Update; the listener parameter of m_pressItem
        /// decides which tooltip shows.
        /// </summary>
        private bool m_isPress = false;
        private float m_pressTime = 0.0f;
        private GameObject m_pressItem;

        /// <summary>
        /// Lets OnEnable skip refilling before Awake has cached the nodes, since Awake does the
        /// first fill itself.
        /// </summary>
        private bool hasLoaded = false;
        private void Awake()
        {
            m_redNameValue = Cfgglobalsetup.GetInt("evil_threshold");
            m_bg = this.transform.Find("BG/Texture").GetComponent<UITexture>();
            m_killBg = this.transform.Find("BG/Kill").GetComponent<UITexture>();
            m_attributList = this.transform.Find("List");
            m_killValue = this.transform.Find("killValue/value").GetComponent<UILabel>();
            m_exp = this.transform.FindChild("exp");

            m_itemDesc = this.transform.Find("ItemDesc").gameObject;
            m_killDesc = this.transform.Find("KillDesc").gameObject;
            m_killDescText = m_killDesc.transform.Find("Desc").GetComponent<UILabel>();
            m_killDescRuleText = m_killDesc.transform.Find("RuleDesc").GetComponent<UILabel>();

            m_killDescText.text = TextManager.GetText_S(TextDef.kuangnu_tips_1);
            m_killDescRuleText.text = TextManager.GetText_S(TextDef.kuangnu_tips_2);

            InitEvent();
            InitData();

            hasLoaded = true;
        }

        private void OnEnable()
        {
            if (hasLoaded)
            {
                InitData();
            }
        }

        private void Start()
        {
            _LoadTexture(m_bg, "Textures/UI/Base_Bg_1");
            _LoadTexture(m_killBg, "Textures/UI/Base_Bg_5");
        }

        private void Update()
        {
            if (m_isPress)
            {
                m_pressTime += Time.deltaTime;
                // Shows the tooltip once and clears m_isPress so it is not rebuilt every frame;
                // the release then hides it.
                if (m_pressTime > ShowTipsTime)
                {
                    // Rows carry their CfgbattlePropInfo as the listener parameter. The kill value
                    // label gets none here, so a null cast result selects the kill tooltip.
                    CfgbattlePropInfo attributeInfo = UIEventListener.Get(m_pressItem).parameter as CfgbattlePropInfo;
                    if (attributeInfo != null)
                    {
                        UISprite icon = m_itemDesc.transform.Find("Icon").GetComponent<UISprite>();
                        icon.spriteName = "Attribute_" + attributeInfo.propertyId;
                        UILabel label = m_itemDesc.transform.Find("Name").GetComponent<UILabel>();
                        label.text = attributeInfo.desc;
                        UILabel desc = m_itemDesc.transform.Find("Desc").GetComponent<UILabel>();
                        desc.text = attributeInfo.minitips;
                        ShowItemDesc(true);
                    }
                    else
                    {
                        ShowKillDesc(true);
                    }
                    m_isPress = false;
                }
            }
        }

        private void InitEvent()
        {
            // Assigns the handler rather than adding it, so repeated calls keep a single handler.
            UIEventListener.Get(m_killValue.gameObject).onPress = OnPress;
        }

        /// <summary>
        /// Rebuilds rows in place, so each refill on enable reuses the existing children.
        /// </summary>
        private void InitData()
        {
            RolePropertyComponent _rolePropertyComponent = LPersistentData.props;
            if (_rolePropertyComponent != null)
            {
                List<CfgbattlePropInfo> list = new List<CfgbattlePropInfo>();
                int career = _rolePropertyComponent.GetBaseProp<int>(RolebaseAttribute.Career);
                CfgbattlePropInfo[] tmpAllInfo = CfgbattlePropInfo.GetAll();
                if (tmpAllInfo != null)
                {
                    for (int i = 0; i < tmpAllInfo.Length; ++i)
                    {
                        CfgbattlePropInfo temp = tmpAllInfo[i];
                        if (IsBattleShow(temp, career))
                        {
                            list.Add(temp);
                        }
                    }
                }
                // Sorts by ascending sequence; List.Sort is not stable, so rows with equal
                // sequences may come in any order.
                list.Sort(SortBattlePropInfo);
                for (int i = 0; i < list.Count; ++i)
                {
                    CfgbattlePropInfo temp = list[i];
                    LoadExtendAttributeItem(temp, _rolePropertyComponent, i, i == list.Count - 1);
                }
                // Lays out the grid again after rows are added or renamed.
                m_attributList.GetComponent<UIGrid>().Reposition();

                int killValue = _rolePropertyComponent.GetBaseProp<int>(RolebaseAttribute.PubProb_PlayerKillValue);
                m_killValue.text = killValue.ToString();
                m_killValue.color = killValue >= m_redNameValue ? killValueRed : killValueNormal;
                m_exp.GetComponent<UILabel>().text = string.Format("Lv.{0}", _rolePropertyComponent.GetBaseProp<int>(RolebaseAttribute.Level));
                // Exp values are read as int and turned into float so the slider gets a fraction,
                // e.g. 300/1200 gives 0.25.
                float currExp = _rolePropertyComponent.GetBaseProp<int>(RolebaseAttribute.Exp);
                float maxExp = _rolePropertyComponent.GetBaseProp<int>(RolebaseAttribute.MaxExp);
                m_exp.FindChild("slider").GetComponent<UISlider>().value = currExp / maxExp;
                m_exp.FindChild("value").GetComponent<UILabel>().text = string.Format("{0}/{1}", UIData.GetStrNum((ulong)currExp, 4), UIData.GetStrNum((ulong)maxExp, 4));
            }
        }

        /// <summary>
        /// Releases the textures that the asynchronous loads assigned.
        /// </summary>
        public void OnDestroy()
        {
            Texture2D retTexture = null;
            if (m_bg != null)
            {
                retTexture = m_bg.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref retTexture);
            }
            if (m_killBg != null)
            {
                retTexture = m_killBg.mainTexture as Texture2D;
                TextureLoader.UnloadTexture(ref retTexture);
            }
        }

        private void _LoadTexture(UITexture bgTexture, string path)
        {
            // When the callback runs after the UITexture is destroyed, or the result is not a
            // Texture2D, the loaded object is unloaded instead of assigned.
            TextureLoader.AsyncLoadTexture(path,
                delegate(UnityEngine.Object retObject)
                {
                    Texture2D retTexture = retObject as Texture2D;
                    if (bgTexture != null && retTexture != null)
                    {
                        bgTexture.mainTexture = retTexture;
                    }
                    else
                    {
                        TextureLoader.UnloadTexture(ref retTexture);
                    }
                }, 0);
        }

        /// <summary>
        /// A row is shown when RolePanelShow is 0 and Propclass is either 0 (every career) or equal
        /// to the raw career value; e.g. Propclass 2 shows only for career 2.
        /// </summary>
        private bool IsBattleShow(CfgbattlePropInfo value, int career)
        {
            bool ret = false;
            if (value != null && value.RolePanelShow == 0) //战斗属性显示
            {
                if (value.Propclass == 0 || value.Propclass == career) //普光职业区分
                {
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Orders rows by ascending sequence, e.g. 3 before 7; equal sequences return 0.
        /// </summary>
        private int SortBattlePropInfo(CfgbattlePropInfo a, CfgbattlePropInfo b)
        {
            if (a.sequence < b.sequence)
            {
                return -1;
            }
            else if (a.sequence > b.sequence)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The row at index reuses the existing child at that index, and any index beyond the child
        /// count clones child 0. The list therefore needs at least one template child.
        /// </summary>
        private void LoadExtendAttributeItem(CfgbattlePropInfo infoItem, RolePropertyComponent props, int index, bool isLastOne)
        {
            if (infoItem != null && props != null)
            {
                GameObject go = null;
                if (index < m_attributList.childCount)
                {
                    go = m_attributList.GetChild(index).gameObject;
                }
                else
                {
                    go = UnityEngine.Object.Instantiate(m_attributList.GetChild(0).gameObject);
                }

                if (go != null)
                {
                    Transform t = go.transform;
                    go.name = infoItem.propertyId.ToString();

                    t.parent = m_attributList;
                    UnityUtils.Reset(t);

                    UISprite icon = t.Find("Icon").GetComponent<UISprite>();
                    icon.spriteName = "Attribute_" + infoItem.propertyId;
                    UISpriteData spriteData = icon.GetAtlasSprite();
                    if (spriteData != null)
                    {
                        icon.width = spriteData.width;
                        icon.height = spriteData.height;
                    }

                    UILabel value = t.Find("Value").GetComponent<UILabel>();
                    // Reads the value by casting propertyId to AllBattleProp, so config ids must
                    // match that enum.
                    value.text = CalculationBattleValue(infoItem, props.GetBattleProp((AllBattleProp)infoItem.propertyId), props);

                    UILabel nameLabel = t.Find("Name").GetComponent<UILabel>();
                    nameLabel.text = infoItem.desc;

                    UIEventListener e = UIEventListener.Get(go);
                    e.parameter = infoItem;
                    // Stores the config as the listener parameter, which Update and OnPress read
                    // back to pick the item tooltip.
                    e.onPress = OnPress;
                }
            }
        }

        /// <summary>
        /// The HP recovery row is computed from several props; every other row formats its own
        /// value with its display setting.
        /// </summary>
        private string CalculationBattleValue(CfgbattlePropInfo info, float value, RolePropertyComponent props)
        {
            string str = string.Empty;
            if (info != null)
            {
                //生存回复
                if (info.propertyId == (int)AllBattleProp.FinalProp_HPRecover)
                {
                    str = CalculationLifeRecovery(props);
                }
                
                else
                {
                    str = UIData.GetAttributrInfo(info.display, value, false);
                }
            }
            return str;
        }

        /// <summary>
        /// 生存恢复
        /// </summary>
        private string CalculationLifeRecovery(RolePropertyComponent props)
        {
            if (props != null)
            {
                // Flat recovery plus Hppersec times PriProp_HP, formatted with display type 0,
                // e.g. 10 + 0.02 * 5000 = 110.
                return UIData.GetAttributrInfo(0, props.GetBattleProp(AllBattleProp.PriProp_HPRecover) + props.GetBattleProp(AllBattleProp.Hppersec) * props.GetBattleProp(AllBattleProp.PriProp_HP), false);
            }
            return string.Empty;
        }

        private void ShowItemDesc(bool show)
        {
            m_itemDesc.SetActive(show);
        }

        private void ShowKillDesc(bool show)
        {
            m_killDesc.SetActive(show);
        }

        /// <summary>
        /// A press starts the timing for Update. A release clears the item and hides the tooltip
        /// that matches the released object's parameter, even if it never showed.
        /// </summary>
        private void OnPress(GameObject go, bool isPress)
        {
            m_isPress = isPress;
            if (m_isPress)
            {
                m_pressTime = 0.0f;
                m_pressItem = go;
            }
            else
            {
                m_pressItem = null;
                if (UIEventListener.Get(go).parameter is CfgbattlePropInfo)
                {
                    ShowItemDesc(false);
                }
                else
                {
                    ShowKillDesc(false);
                }
            }
        }
    }
}
