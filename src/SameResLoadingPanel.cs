using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The black fade shown between maps that share their resources (UI/Panel/SameResLoadingPanel):
/// OpenWith fades its mask from one alpha to another over some seconds; Close removes it.
/// </summary>
public class SameResLoadingPanel : UIScene
{
    public const string ViewPath = "UI/Panel/SameResLoadingPanel";

    private static float s_from;
    private static float s_to;
    private static float s_duration;
    private static float s_startTime;

    private UIWidget m_mask;

    /// <summary>Fades the mask from one alpha to another over duration seconds.</summary>
    public static SameResLoadingPanel OpenWith(float fromAlpha, float toAlpha, float duration)
    {
        s_from = fromAlpha;
        s_to = toAlpha;
        s_duration = duration;
        s_startTime = Time.time;
        SameResLoadingPanel panel = UIManager.Instance.FindUISceneByType<SameResLoadingPanel>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<SameResLoadingPanel>(ViewPath, false, true);
    }

    public static void Close()
    {
        SameResLoadingPanel panel = UIManager.Instance.FindUISceneByType<SameResLoadingPanel>(false);
        if (panel != null)
            UIManager.Instance.CloseScene(panel, false);
    }

    /// <summary>The mask's alpha now.</summary>
    public static float CurrentAlpha
    {
        get
        {
            float t = s_duration <= 0f ? 1f : Mathf.Clamp01((Time.time - s_startTime) / s_duration);
            return Mathf.Lerp(s_from, s_to, t);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_mask = rootTransform.Find("Mask").GetComponent<UIWidget>();
        m_mask.alpha = CurrentAlpha;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_mask != null)
            m_mask.alpha = CurrentAlpha;
    }
}
