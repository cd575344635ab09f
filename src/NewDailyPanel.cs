/*
 * Hosts the daily-activity window with three tabs: the daily list, the limited-time list and the
 * daily active panel. Each tab is loaded once from its prefab and instantiated under its own
 * parent. Open and OpenByConfId store the requested tab index and daily type in static fields,
 * then open or reactivate the scene. OnUIResLoaded reads those fields to set which toggle starts
 * checked and, for some activity types, to preselect a daily or switch to the limited tab. The
 * statics are reset and the red-point callback removed in OnPreDestroy.
 */
using UnityEngine;
using Common;
using Daily;
using Res;
using Database;

public class NewDailyPanel : MaximizeBasePanel 
{
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        dailyBtn = rootTransform.Find("PublicUI/TogglesOffset/Toggles/1").gameObject;
        dailyToggle = dailyBtn.GetComponent<UIToggle>();
        limitBtn = rootTransform.Find("PublicUI/TogglesOffset/Toggles/2").gameObject;
        limitToggle = limitBtn.GetComponent<UIToggle>();
        dailyactiveBtn = rootTransform.Find("PublicUI/TogglesOffset/Toggles/3").gameObject;
        activeToggle = dailyactiveBtn.GetComponent<UIToggle>();
 
        activeRedPoint = rootTransform.Find("PublicUI/TogglesOffset/Toggles/3/Prompt").gameObject;

        dailyListParent = rootTransform.Find("PanelOffset/daily");
        limitListParent = rootTransform.Find("PanelOffset/limit");
        dailyActiveParent = rootTransform.Find("PanelOffset/dailyActive");

        // Each sub-panel prefab is loaded synchronously the first time and kept in its Object
        // field. The instance's local position and scale are reset after parenting so it sits at
        // its parent's origin.
        if (dailyListPanel == null)
        {
            if (dailyListPanelObj == null)
            {
                dailyListPanelObj = ResManager.Instance.SyncLoadUIAsset<Object>("UI/Panel/DailyPanel/DailyList", null);
            }

            GameObject uiobj = Instantiate(dailyListPanelObj) as GameObject;
            uiobj.transform.parent = dailyListParent;
            uiobj.transform.localPosition = Vector3.zero;
            uiobj.transform.localScale = Vector3.one;
            dailyListPanel = UnityUtils.RequireComponent<DailyListPanel>(uiobj);
        }


        if (limitListPanel == null)
        {
            if (limitListPanelObj == null)
            {
                limitListPanelObj = ResManager.Instance.SyncLoadUIAsset<Object>("UI/Panel/DailyPanel/LimitList", null);
            }

            GameObject uiobj = Instantiate(limitListPanelObj) as GameObject;
            uiobj.transform.parent = limitListParent;
            uiobj.transform.localPosition = Vector3.zero;
            uiobj.transform.localScale = Vector3.one;
            limitListPanel = UnityUtils.RequireComponent<LimitDailyPanel>(uiobj);
        }


        if (dailyActivePanel == null)
        {
            if (dailyActiveObj == null)
            {
                dailyActiveObj = ResManager.Instance.SyncLoadUIAsset<Object>("UI/Panel/DailyPanel/DailyActive", null);
            }

            GameObject uiobj = Instantiate(dailyActiveObj) as GameObject;
            uiobj.transform.parent = dailyActiveParent;
            // The active panel is offset from its parent instead of sitting at the origin.
            uiobj.transform.localPosition = new Vector3(82,-26,0);
            uiobj.transform.localScale = Vector3.one;
            dailyActivePanel = UnityUtils.RequireComponent<DailyActivePanel>(uiobj);
        }

        //注册活动奖励红点，更新图标
        RedPointManager.Instance.AddRedPointUpdateUI(this.UpdateRedPoint, RedPointType.ActiveReward);
        // Called once right after registering so the prompt matches the current state before any
        // update arrives.
        UpdateRedPoint(RedPointType.ActiveReward);
        FristOpenPanel();
        
        // A requested daily type picks its tab from activitytype. Types 1 and 4 preselect it in
        // the daily list, type 2 switches the start tab to the limited list, and any other value
        // leaves the tab chosen by m_openIndex.
        if (m_dailyType != 0)
        {
            Cfgdailyinterface_index di = Cfgdailyinterface_index.Get(m_dailyType);
            if (di == null) {return;}
            //日常和敬请期待不分离活动id和di.id
            switch (di.activitytype)
            {
                case 1:
                case 4:
                    dailyListPanel.SetDailyType(m_dailyType);
                    break;
                case 2:
                    // Overrides the index set by Open and reruns FristOpenPanel so the limited
                    // toggle starts checked.
                    m_openIndex = 1;
                    FristOpenPanel();
                    break;
            }
        }
    }

    private void UpdateRedPoint(RedPointType type)
    {
        switch (type)
        {
            case RedPointType.ActiveReward://活动签到红点
                {
                    // Only ActiveReward is handled; the prompt on the third toggle follows its
                    // state.
                    activeRedPoint.gameObject.SetActive(RedPointManager.Instance.GetRedPointState(RedPointType.ActiveReward));
                }
                break;
        }
    }

    public static NewDailyPanel Open(int openIndex = 0, int dailyType = 0)
    {
        // A zero type keeps the previous value, which stays until OnPreDestroy resets it.
        if (dailyType != 0)
        {
            NewDailyPanel.m_dailyType = dailyType;
        }
        NewDailyPanel.m_openIndex = openIndex;
        // Cached before the scene opens; OnUIResLoaded looks configs up by id.
        Cfgdailyinterface_index.CacheAll();
        NewDailyPanel panel = UIManager.Instance.FindUISceneByType<NewDailyPanel>(true);
        if (panel == null)
            panel = UIManager.Instance.OpenScene<NewDailyPanel>("UI/Panel/DailyPanel/DailyPanel", true);  
        else
            panel.gameObject.SetActive(true);
        return panel;
    }

    public static NewDailyPanel OpenByConfId(int openIndex = 0)
    {
        Cfgdailyinterface_index.CacheAll();
        NewDailyPanel.m_openIndex = openIndex;
        NewDailyPanel panel = UIManager.Instance.FindUISceneByType<NewDailyPanel>(false);
        if (panel == null)
            panel = UIManager.Instance.OpenScene<NewDailyPanel>("UI/Panel/DailyPanel/DailyPanel", true);
        else
            panel.gameObject.SetActive(true);
        return panel;
    }

    public static void Close()
    {
        NewDailyPanel panel = UIManager.Instance.FindUISceneByType<NewDailyPanel>(false);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, true);
    }

    GameObject dailyBtn;
    GameObject limitBtn;
    GameObject dailyactiveBtn;

    Object dailyListPanelObj;
    public Transform dailyListParent;
    UIToggle dailyToggle;
    public DailyListPanel dailyListPanel;

    Object limitListPanelObj;
    Transform limitListParent;
    UIToggle limitToggle;
    public LimitDailyPanel limitListPanel;

    Object dailyActiveObj;
    Transform dailyActiveParent;
    UIToggle activeToggle;
    GameObject activeRedPoint;
    public DailyActivePanel dailyActivePanel;

    /// <summary>
    /// Tab to start on: 0 is daily, 1 is limited, 2 is active; other values fall back to daily.
    /// </summary>
    private static int m_openIndex = 0;
    /// <summary>
    /// Cfgdailyinterface_index id to preselect; 0 means none.
    /// </summary>
    private static int m_dailyType = 0;

    private void FristOpenPanel()
    {
        // Exactly one toggle starts checked; for example, 2 checks the active tab.
        switch (m_openIndex)
        {
            case 0:
                dailyToggle.startsActive = true;
                limitToggle.startsActive = false;
                activeToggle.startsActive = false;
                break;
            case 1:
                dailyToggle.startsActive = false;
                limitToggle.startsActive = true;
                activeToggle.startsActive = false;
                break;
            case 2:
                dailyToggle.startsActive = false;
                limitToggle.startsActive = false;
                activeToggle.startsActive = true;
                break;
            default:
                dailyToggle.startsActive = true;
                limitToggle.startsActive = false;
                activeToggle.startsActive = false;
                break;
        }
    }
    protected override void OnPreDestroy()
    {
        // Resets the statics so the next Open without arguments starts on the daily tab with
        // nothing preselected.
        NewDailyPanel.m_dailyType = 0;
        NewDailyPanel.m_openIndex = 0;
        base.OnPreDestroy();
        if (RedPointManager.Instance != null)
        {
            //取消活动红点的注册
            RedPointManager.Instance.RemoveRedPointUpdateUI(this.UpdateRedPoint, RedPointType.ActiveReward);
        }
    }
}
