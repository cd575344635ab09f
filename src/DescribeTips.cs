/*
 * Shows a small text tip. Once its UI resources load, it binds the MiniTips background, its label
 * and a clickable Bg sprite, and clicking Bg closes the scene. SetText fills the label and resizes
 * the background to fit.
 */
using UnityEngine;


public class DescribeTips : UIScene
{
    protected override void OnUIResLoaded()
    {
        m_describleBg = rootTransform.Find("Offset/MiniTips").GetComponent<UISprite>();
        m_Label = rootTransform.Find("Offset/MiniTips/Label").GetComponent<UILabel>();
        m_bg = rootTransform.Find("Offset/MiniTips/Bg").GetComponent<UISprite>();
        UIEventListener.Get(m_bg.gameObject).onClick += OnClick_Close;
    }

    private UISprite m_bg;
    private UISprite m_describleBg;
    private UILabel m_Label;

    private const int m_bgHeighter = 55;

    void SetHeight()
    {
        // The background is the label's height plus 55 of padding, so a 40-high label gives a
        // background of 95.
        m_describleBg.height = m_Label.height + m_bgHeighter;
    }

    public void SetText(string content)
    {
        // Null or empty text is ignored, which keeps the previous text and height.
        if (!string.IsNullOrEmpty(content))
        {
            m_Label.text = content;
            SetHeight();
        }
    }

    void OnClick_Close(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this);
    }
}
