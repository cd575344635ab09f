/*
 * Lets the player choose which item qualities are auto-selected for resolving and whether
 * high-power equipment may be resolved, storing both choices in PlayerPrefs. On load it shows five
 * quality toggles, cloning the template row when fewer exist, and checks each one from a bit mask.
 * OK rebuilds the mask from the toggles, saves both settings, raises OnResolveChanged and closes
 * the panel. Open reactivates an existing instance or otherwise loads the prefab.
 */
using UnityEngine;
using Common;
using Database;

public class ResolveSettingPanel : UIScene
{
    public delegate void ResolveSettingChanged();
    /// <summary>
    /// Bit mask of qualities: when bit i is set, quality i is auto-selected.
    /// </summary>
    public const string AutoSelectQuality = "LocalSetting_AutoSelectQuality";
    /// <summary>
    /// 默认不分解，高功分解武器是否分解
    /// </summary>
    public const string ResolveHigthPowerEquip = "LocalSetting_ResolveHigthPowerEquip";

    private int m_select;
    private Transform m_qualityList;
    private GameObject m_qualityClone;
    private UIToggle m_higthPower;

    public ResolveSettingChanged OnResolveChanged;

    public static ResolveSettingPanel Open()
    {
        ResolveSettingPanel panel = UIManager.Instance.FindUISceneByType<ResolveSettingPanel>();
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ResolveSettingPanel>("UI/Panel/EquipExchange/ResolveSettingPanel", false);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        ResolveSettingPanel panel = UIManager.Instance.FindUISceneByType<ResolveSettingPanel>();
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        m_qualityList = _rootTransform.Find("QualityList");
        m_qualityClone = m_qualityList.Find("Item").gameObject;
        // The default 3 sets bits 0 and 1, so the two lowest qualities are selected when nothing
        // is stored.
        m_select = PlayerPrefs.GetInt(AutoSelectQuality, 3);
        Transform item = null;
        UILabel qualityLabel;
        for (int i = 0; i < 5; i++)
        {
            if (i < m_qualityList.childCount)
            {
                item = m_qualityList.GetChild(i);
            }
            else
            {
                // Missing rows are cloned from the template so that indexes 0 to 4 all exist.
                item = GameObject.Instantiate(m_qualityClone).transform;
                item.parent = m_qualityList;
                UnityUtils.Reset(item);
            }
            item.gameObject.SetActive(true);

            qualityLabel = item.Find("Text").GetComponent<UILabel>();
            qualityLabel.text = Goods.GoodsValue.GetQualityColorName(i);
            qualityLabel.color = Goods.GoodsValue.GetColor(i);

            // Example: mask 5 (binary 101) checks qualities 0 and 2.
            item.GetComponent<UIToggle>().value = (m_select & (1 << i)) > 0;
        }
        m_qualityList.GetComponent<UIGrid>().Reposition();

        // Stored as 1 for true. An absent key gives 0, so high-power equipment is not resolved by
        // default.
        bool hightPower = PlayerPrefs.GetInt(ResolveHigthPowerEquip, 0) == 1;
        m_higthPower = _rootTransform.Find("HightPower").GetComponent<UIToggle>();
        m_higthPower.value = hightPower;

        UIEventListener.Get(_rootTransform.Find("OK").gameObject).onClick += OnClick_OK;
        UIEventListener.Get(_rootTransform.Find("Cancel").gameObject).onClick += OnClick_Close;
        UIEventListener.Get(_rootTransform.Find("Close").gameObject).onClick += OnClick_Close;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    private void OnClick_OK(GameObject go)
    {
        Transform item = null;
        m_select = 0;
        // Loops over all children, so any rows beyond the fifth also add their bits.
        for (int i = 0; i < m_qualityList.childCount; i++)
        {
            item = m_qualityList.GetChild(i);
            if (item.GetComponent<UIToggle>().value)
            {
                m_select |= (1 << i);
            }
        }
        PlayerPrefs.SetInt(AutoSelectQuality, m_select);

        bool hightPower = m_higthPower.value;
        PlayerPrefs.SetInt(ResolveHigthPowerEquip, hightPower ? 1 : 0);

        if (OnResolveChanged != null)
        {
            OnResolveChanged();
        }
        // Close finds the panel through UIManager rather than using this instance.
        Close();
    }

    private void OnClick_Close(GameObject go)
    {
        Close();
    }
}
