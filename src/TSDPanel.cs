/*
 * Shows the dance-activity panel: four colored dance buttons whose icons come from a list of four
 * dance IDs, a quit button, an experience bar refreshed every second, and a guide effect placed on
 * the current dance's button. Static Open closes other panels, hides parts of the main panel and
 * initialises the instance. Close and OnPreDestroy restore the main panel. Button clicks go to the
 * TimelimitedSquareDancing singleton, which calls back into CurrentDance, LoadVfx and UnloadVfx to
 * move or remove the guide. GetRemainTime works out the seconds left in the activity from its
 * config record.
 */
using System;
using System.Collections.Generic;
using Common;
using Guild;
using UniScene;
using UnityEngine;

public class TSDPanel : UIScene
{
    public override UISceneType sceneType
    {
        get
        {
            return UISceneType.MAP_TIPS;
        }
    }

    /// <summary>
    /// Button transform whose local position the guide effect copies. CurrentDance sets it, and a
    /// null value makes the load callback discard the effect.
    /// </summary>
    UnityEngine.Transform mTarget;

    /// <summary>
    /// The guide effect currently shown. Each new load releases the previous one before storing
    /// itself, so the panel keeps at most one.
    /// </summary>
    VFXffect mGuide;

    /// <summary>
    /// Path that LoadVfx loads. CurrentDance switches it per dance type, and the starting value
    /// matches the one chosen for Yellow.
    /// </summary>
    string m_curEffectName = "VFX/ui/vfx_25_101";

    UIButton mGreenBtn;
    UIButton mYellowBtn;
    UIButton mRedBtn;
    UIButton mBlueBtn;

    UnityEngine.Transform mQuitBtn;

    UIProgressBar mBar;

    /// <summary>
    /// Builds or reuses the panel. Other panels are closed first, keeping only the listed types.
    /// Init runs last, so icons are applied on every call, including when an open panel is found
    /// and reused.
    /// </summary>
    public static TSDPanel Open(List<uint> danceIDList)
    {
        GuildManager.Instance.RideSetDown();
        ClosePanel();
        TSDPanel retPanel = UIManager.Instance.FindUISceneByType<TSDPanel>();
        if (retPanel == null)
        {
            retPanel = UIManager.Instance.OpenScene<TSDPanel>("UI/Panel/TimelimitedSquareDancing/TimelimitedSquareDancing", false, true);
        }
        CameraPanel cameraPanle = UIManager.Instance.FindUISceneByType<CameraPanel>();
        if (cameraPanle)
        {
            CameraPanel.Close();
        }
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByTSD(false);
        }
        retPanel.Init(danceIDList);
        return retPanel;
    }

    /// <summary>
    /// Closes every UI scene except the listed types. TSDPanel itself is on the list, so an open
    /// instance survives and Open reuses it.
    /// </summary>
    static void ClosePanel()
    {
        List<string> keepPanelNames = new List<string>();
        keepPanelNames.Add(typeof(MainPanel).Name);
        keepPanelNames.Add(typeof(GuideSys.GuideSysPanel).Name);
        keepPanelNames.Add(typeof(HUDSys.HUDPanel).Name);
        keepPanelNames.Add(typeof(LoadingPanel).Name);
        keepPanelNames.Add(typeof(TaskSys.TaskTipsPanel).Name);
        keepPanelNames.Add(typeof(ForceChangePanel).Name);
        keepPanelNames.Add(typeof(TeamFasterPanel).Name);
        keepPanelNames.Add(typeof(CopyHintPanel).Name);
        keepPanelNames.Add(typeof(TSDPanel).Name);
        UIManager.Instance.CloseAllSceneButTypeOf(keepPanelNames);
    }

    /// <summary>
    /// Restores the main panel whenever the panel is destroyed, not only through Close, so the
    /// elements hidden by Open come back.
    /// </summary>
    protected override void OnPreDestroy()
    {
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByTSD(true);
        }
    }

    public static void Close()
    {
        TSDPanel retPanel = UIManager.Instance.FindUISceneByType<TSDPanel>();
        if (retPanel != null)
        {
            UIManager.Instance.CloseScene(retPanel, true);

            MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mainPanel != null)
            {
                mainPanel.ShowMainPanelByTSD(true);
            }
        }
    }

    /// <summary>
    /// Finds widgets by fixed hierarchy paths, so renaming nodes in the prefab breaks these
    /// lookups. The four preloaded effects are exactly the ones CurrentDance can choose.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        mQuitBtn = _rootTransform.FindChild("Anchor/QuitBtn");
        mGreenBtn = _rootTransform.FindChild("Anchor/greenBtn").GetComponent<UIButton>();
        mYellowBtn = _rootTransform.FindChild("Anchor/yellowBtn").GetComponent<UIButton>();
        mRedBtn = _rootTransform.FindChild("Anchor/redBtn").GetComponent<UIButton>();
        mBlueBtn = _rootTransform.FindChild("Anchor/blueBtn").GetComponent<UIButton>();

        mBar = _rootTransform.FindChild("Anchor/Bar").GetComponent<UIProgressBar>();
        VFXManager.Instance.PreloadPrefab("ui/vfx_25_101", true, true);
        VFXManager.Instance.PreloadPrefab("ui/vfx_25_118", true, true);
        VFXManager.Instance.PreloadPrefab("ui/vfx_25_119", true, true);
        VFXManager.Instance.PreloadPrefab("ui/vfx_25_120", true, true);


        // Each button sends its own enum value. TimelimitedSquareDancing turns that value into an
        // index into the dance ID list, so the button order here must agree with the order Init
        // uses for the icons.
        UIEventListener.Get(mGreenBtn.gameObject).onClick = delegate(GameObject go) { TimelimitedSquareDancing.Instance.Dance(eDanceType.Green); };
        UIEventListener.Get(mYellowBtn.gameObject).onClick = delegate(GameObject go) { TimelimitedSquareDancing.Instance.Dance(eDanceType.Yellow); };
        UIEventListener.Get(mRedBtn.gameObject).onClick = delegate(GameObject go) { TimelimitedSquareDancing.Instance.Dance(eDanceType.Red); };
        UIEventListener.Get(mBlueBtn.gameObject).onClick = delegate(GameObject go) { TimelimitedSquareDancing.Instance.Dance(eDanceType.Blue); };

        UIEventListener.Get(mQuitBtn.gameObject).onClick = delegate(GameObject go) { TimelimitedSquareDancing.Instance.Quit(); };
    }

    /// <summary>
    /// Shows the activity countdown on the main panel using GetRemainTime. It then fills the bar
    /// once right away and again every second.
    /// </summary>
    protected override void OnStart()
    {
        uint remainTime = GetRemainTime();
        MainPanel mainPanel = UIManager.Instance.FindUISceneByType<MainPanel>();
        if(mainPanel)
        {
            mainPanel.SetMainPanelCountDown(true, WeaponMaterialManager.Instance.TransTimeFormat(remainTime), remainTime, true);
        }

        mBar.gameObject.SetActive(true);

        SetPrograss();

        // InvokeRepeating finds the method by its string name. Renaming SetPrograss without
        // changing this string stops the bar updates with no compile error.
        InvokeRepeating("SetPrograss",1f, 1f);
       
    }

    /// <summary>
    /// The rate getter also writes the experience text into the bar's label. For example, 3000 of
    /// 10000 exp gives 0.3. When the rate reaches 1, the label is overwritten with a fixed
    /// localized string.
    /// </summary>
    void SetPrograss()
    {
        
        float remainRate = TimelimitedSquareDancing.Instance.GetExpRate(mBar.transform.FindChild("Label").GetComponent<UILabel>());
        mBar.value = remainRate;
        if(remainRate >= 1)
        {
            mBar.transform.FindChild("Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.square_dancing_string_11);
        }
    }

    /// <summary>
    /// Null lists and lists whose length is not exactly four are ignored, and the icons stay as
    /// they were. Index 0 goes to green, 1 to yellow, 2 to red and 3 to blue.
    /// </summary>
    void Init(List<uint> idList)
    {
        if (idList == null) { return; }
        if (idList.Count != 4) { return; }

        SetBtnSprite(idList[0], mGreenBtn);
        SetBtnSprite(idList[1], mYellowBtn);
        SetBtnSprite(idList[2], mRedBtn);
        SetBtnSprite(idList[3], mBlueBtn);
    }


    /// <summary>
    /// Copies the icon from the bubble-expression config for this ID to the button's dance sprite.
    /// An unknown ID leaves the sprite unchanged.
    /// </summary>
    void SetBtnSprite(uint id, UIButton btn)
    {
        var record = Database.CfgBubbleExpression.Get((int)id);
        if (record != null)
        {
            btn.transform.FindChild("dance").GetComponent<UISprite>().spriteName = record.Icon;
        }
    }




    /// <summary>
    /// Selects the button and effect for the given dance, then loads the effect. A value that
    /// matches no case leaves mTarget null and keeps the previous effect name, so the loaded effect
    /// is released in the callback.
    /// </summary>
    public void CurrentDance(eDanceType dance)
    {
        Transform nodeTarget = null;
        switch (dance)
        {
            case eDanceType.Blue:
                nodeTarget = mBlueBtn.transform;
                m_curEffectName = "VFX/ui/vfx_25_119";
                break;
            case eDanceType.Red:
                nodeTarget = mRedBtn.transform;
                m_curEffectName = "VFX/ui/vfx_25_118";
                break;
            case eDanceType.Yellow:
                nodeTarget = mYellowBtn.transform;
                m_curEffectName = "VFX/ui/vfx_25_101";
                break;
            case eDanceType.Green:
                nodeTarget = mGreenBtn.transform;
                m_curEffectName = "VFX/ui/vfx_25_120";
                break;
        }

        mTarget = nodeTarget;

        LoadVfx();
    }


    /// <summary>
    /// Does nothing when no guide is loaded.
    /// </summary>
    public void UnloadVfx()
    {
        if (mGuide != null)
        {
            VFXManager.Instance.Unload(mGuide);
            mGuide = null;
        }
    }

    public void LoadVfx()
    {
        if (string.IsNullOrEmpty(m_curEffectName)) { return; }


        VFXManager.Instance.LoadVFX<VFXffect>(m_curEffectName, false, (VFXffect _vfx, object[] arrObj) => 
        {
            // A failed load returns null, and nothing changes.
            if (_vfx == null)
            {
                return;
            }

            // "this == null" is Unity's test for a destroyed component. If the panel, the quit
            // button or the target is gone when the effect arrives, the effect is unloaded rather
            // than kept.
            if (this == null || mQuitBtn == null || mTarget == null)
            {
                VFXManager.Instance.Unload(_vfx);
                return;
            }

            // Both QuitBtn and the four buttons sit under Anchor, so parenting the effect there
            // puts it in the buttons' local space. Copying the target's localPosition then places
            // it on that button.
            _vfx.transform.parent = mQuitBtn.transform.parent;
            _vfx.transform.localPosition = mTarget.localPosition;
            _vfx.transform.localScale = Vector3.one * 100;
            _vfx.ResetScale();
            Common.UnityUtils.SetLayerRecursively(_vfx.transform, LayerUtils.UI, true);
            // The old guide is released only after the new one is positioned, so back-to-back
            // loads end with the last arrival as the single guide.
            if (mGuide != null)
            {
                VFXManager.Instance.Unload(mGuide);
                mGuide = null;
            }
            mGuide = _vfx;
        });
    }


    /// <summary>
    /// 获取活动剩余时间
    /// </summary>
    /// <returns></returns>
    public uint GetRemainTime()
    {
        // Builds one end time per configured start. Each start takes today's date, with hour and
        // minute from columns 1 and 2, and then every stage duration (column 1, in seconds) is
        // added to it. The first end time not yet passed gives the result. For example, a 20:00
        // start with stages of 600 and 1200 seconds ends at 20:30, so at 20:10 the result is 1200.
        // If every end time has passed, the result is 0.
        DateTime now = GameTime.GetCurDateTime;

        //活动
        Database.Cfgactivity record = Database.Cfgactivity.Get(22);
        List<DateTime> dateList = new List<DateTime>();

        //开始时间
        for (int j = 0; j < record.starttime.Length; j++)
        {
            DateTime acStartTime = new DateTime(now.Year, now.Month, now.Day, record.starttime[j][1], record.starttime[j][2], 0);
            dateList.Add(acStartTime);
        }

        //阶段时间
        for (int j = 0; j < record.stage.Length; j++)
        {
            for (int k = 0; k < dateList.Count; k++)
            {
                dateList[k] = dateList[k].AddSeconds(record.stage[j][1]);
            }
        }

        for (int m = 0; m < dateList.Count; m++)
        {
            // Equal times count as not passed and give 0 seconds.
            int lResult = DateTime.Compare(now, dateList[m]);
            if (lResult <= 0)//当前时间小于活动时间结束 剩余时间就是结束时间对比当前时间
            {
                // The cast drops the fractional second.
                uint timeRemain = (uint)(dateList[m] - now).TotalSeconds;
                return timeRemain;
            }
        }

        return 0;
    }
}
