/*
 * Open either reactivates the panel the UI manager already holds or opens it from ResPath, then
 * stores race, sex and career and calls Refresh. The view may still be loading at that point, so
 * Refresh does nothing until hasLoaded is set. OnUIResLoaded calls Refresh again, so values given
 * to Open before the load still reach the name label and the icon.
 */
using Common;
using UnityEngine;

/// <summary>
/// Shows, during role creation, the career chosen and its career icon, with the race and sex
/// of the role being made; closed by its close button.
/// </summary>
public class TransferCareersPanel : UIScene
{
    public const string ResPath = "UI/Panel/TransferCareersPanel";

    private int m_race;
    private int m_sex;
    private int m_career;

    public int race { get { return m_race; } }
    public int sex { get { return m_sex; } }
    public int career { get { return m_career; } }

    public static TransferCareersPanel Open(int race, int sex, int career)
    {
        TransferCareersPanel panel = UIManager.Instance.FindUISceneByType<TransferCareersPanel>(true);
        if (panel == null)
        {
            // Only reached when no instance exists, so repeated Open calls keep one panel and just
            // replace its values.
            panel = UIManager.Instance.OpenScene<TransferCareersPanel>(ResPath, true, true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        if (panel != null)
        {
            panel.m_race = race;
            panel.m_sex = sex;
            panel.m_career = career;
            panel.Refresh();
        }
        return panel;
    }

    public static void Close()
    {
        TransferCareersPanel panel = UIManager.Instance.FindUISceneByType<TransferCareersPanel>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        Transform close = rootTransform.Find("Anchor/BtnClose");
        if (close != null)
        {
            // The button calls the static Close, which looks the panel up again through the UI
            // manager instead of using this instance.
            UIEventListener.Get(close.gameObject).onClick = delegate (GameObject go) { Close(); };
        }
        Refresh();
    }

    private void Refresh()
    {
        // Before the resources load, the child lookups would find nothing.
        if (!hasLoaded)
        {
            return;
        }
        UILabel name = GetChildComponent<UILabel>("Anchor/CareerName");
        if (name != null)
        {
            name.text = PlayerCareer.GetCareerName(m_career);
        }
        UISprite icon = GetChildComponent<UISprite>("Anchor/CareerIcon");
        if (icon != null)
        {
            icon.spriteName = PlayerCareer.GetCareerIcon(m_career, true);
        }
    }
}
