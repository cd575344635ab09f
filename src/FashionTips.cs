using Common;
using UnityEngine;

/// <summary>
/// Tips of a fashion item: its name and remaining time, placed beside the clicked object.
/// BaseTips opens it; a click on its full-screen collider closes it.
/// </summary>
public class FashionTips : UIScene
{
    private Fashion.FashionData m_data;
    private int m_career;
    private Transform m_offset;
    private UIWidget m_background;

    public Fashion.FashionData data
    {
        get { return m_data; }
    }

    public int career
    {
        get { return m_career; }
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.Popup; }
    }

    protected override void OnUIResLoaded()
    {
        m_offset = rootTransform.Find("Anchor/Offset");
        m_background = GetChildComponent<UIWidget>("Anchor/Offset/Background");
        UIEventListener.Get(gameObject).onClick = delegate (GameObject go) { UIManager.Instance.CloseScene(this); };
    }

    /// <summary>
    /// Shows data (for the given career's look) next to posObj.
    /// </summary>
    public void SetInfo(GameObject posObj, int career, Fashion.FashionData data)
    {
        m_career = career;
        m_data = data;
        if (!hasLoaded || data == null)
        {
            return;
        }
        UILabel name = GetChildComponent<UILabel>("Anchor/Offset/Name");
        if (name != null)
        {
            name.text = data.fashionName;
        }
        UILabel time = GetChildComponent<UILabel>("Anchor/Offset/Time");
        if (time != null)
        {
            time.text = data.Time.ToString();
        }
        if (m_offset != null && m_background != null)
        {
            TipsSet.SetPos(posObj, m_offset, m_background);
        }
    }
}
