using System;
using UnityEngine;
using Common;
using Database;
using UICommon;

/// <summary>
/// The tips of a furniture piece the player lacks: its name and description, up to three
/// buttons (make it, buy it, ...) and a "don't ask again today" toggle, which stores today's
/// date under furnitureStr so the home builder makes the piece directly for the rest of the day.
/// </summary>
public class FurnitureTips : UIScene
{
    /// <summary>PlayerPrefs key of the day the player chose not to be asked again.</summary>
    public const string furnitureStr = "FurnitureTipsNoAskDay";

    private FurnitureTipsModel m_model;

    public void SetInfo(FurnitureTipsModel model, ButtonInformation one, ButtonInformation two, ButtonInformation three)
    {
        m_model = model;
        if (rootTransform == null || model == null)
        {
            return;
        }
        Cfghome_furniture cfg = Cfghome_furniture.Get(model.id);
        SysPanelUtil.SetText(this, "Name", cfg == null ? string.Empty : cfg.name);
        SetButton("Btn1", one);
        SetButton("Btn2", two);
        SetButton("Btn3", three);
    }

    private void SetButton(string path, ButtonInformation info)
    {
        Transform btn = rootTransform.Find(path);
        if (btn == null)
        {
            return;
        }
        btn.gameObject.SetActive(info != null);
        if (info == null)
        {
            return;
        }
        SysPanelUtil.SetText(this, path + "/Label", info.buttonName);
        UIEventListener.Get(btn.gameObject).onClick = delegate (GameObject go)
        {
            if (info.buttonFunc != null) info.buttonFunc();
            if (info.buttonDelegate != null) info.buttonDelegate(go);
            Hide();
        };
    }

    private void Hide()
    {
        UIManager.Instance.CloseScene(this);
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "Bg", Hide);
        Transform noAsk = rootTransform.Find("NoAsk");
        if (noAsk != null)
        {
            UIEventListener.Get(noAsk.gameObject).onClick = delegate
            {
                PlayerPrefs.SetString(furnitureStr, GameTime.GetCurDateTime.ToString("d"));
            };
        }
        if (m_model != null)
        {
            SetInfo(m_model, null, null, null);
        }
    }
}
