using System;
using Common;
using UnityEngine;

/// <summary>
/// The equipment resolve (salvage) screen opened over the role's bag. OnOpen_Closed tells the
/// owner screen when it opens (true) and closes (false).
/// </summary>
public class ResolvePanel : UIScene
{
    public event Action<bool> OnOpen_Closed;

    protected override void OnUIResLoaded()
    {
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
        {
            UIEventListener.Get(close.gameObject).onClick = delegate (GameObject go) { UIManager.Instance.CloseScene(this); };
        }
        // The auto-resolve filter (which qualities are picked for resolving).
        Transform setting = rootTransform.Find("Anchor/Setting");
        if (setting != null)
        {
            UIEventListener.Get(setting.gameObject).onClick = delegate (GameObject go) { ResolveSettingPanel.Open(); };
        }
    }

    protected override void OnStart()
    {
        if (OnOpen_Closed != null)
        {
            OnOpen_Closed(true);
        }
    }

    protected override void OnPreDestroy()
    {
        if (OnOpen_Closed != null)
        {
            OnOpen_Closed(false);
        }
        OnOpen_Closed = null;
    }
}
