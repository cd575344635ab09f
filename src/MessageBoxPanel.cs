using Common;
using UnityEngine;

/// <summary>
/// The modal message box of MessageBoxManager: a text and up to two buttons. A click runs the
/// button's actions and, when the box was opened with isNeedClose, closes it so the next queued
/// box shows.
/// </summary>
public class MessageBoxPanel : UIScene
{
    public const string ResPath = "UI/Panel/MessageBoxPanel";

    private UILabel m_text;
    private UILabel m_buttonOneLabel;
    private UILabel m_buttonTwoLabel;
    private MessageBoxManager.BoxInfo m_info;

    /// <summary>
    /// The first (confirm) and second (cancel) buttons.
    /// </summary>
    public GameObject buttonOne;
    public GameObject buttonTwo;

    /// <summary>
    /// What the box shows, or null before SetInfo.
    /// </summary>
    public MessageBoxManager.BoxInfo info
    {
        get { return m_info; }
    }

    public string text
    {
        get { return m_info != null ? m_info.text : string.Empty; }
    }

    protected override void OnUIResLoaded()
    {
        m_text = GetChildComponent<UILabel>("Anchor/Offset/Label");
        Transform one = rootTransform.Find("Anchor/Offset/Button");
        Transform two = rootTransform.Find("Anchor/Offset/Button2");
        buttonOne = one != null ? one.gameObject : null;
        buttonTwo = two != null ? two.gameObject : null;
        if (buttonOne != null)
        {
            m_buttonOneLabel = GetChildComponent<UILabel>("Anchor/Offset/Button/Label");
            UIEventListener.Get(buttonOne).onClick = delegate (GameObject go) { OnButton(go, m_info != null ? m_info.buttonOne : null); };
        }
        if (buttonTwo != null)
        {
            m_buttonTwoLabel = GetChildComponent<UILabel>("Anchor/Offset/Button2/Label");
            UIEventListener.Get(buttonTwo).onClick = delegate (GameObject go) { OnButton(go, m_info != null ? m_info.buttonTwo : null); };
        }
        Apply();
    }

    /// <summary>
    /// Shows info: its text, and a button for each button information given (with none, one
    /// confirm button that only closes the box).
    /// </summary>
    public void SetInfo(MessageBoxManager.BoxInfo info)
    {
        m_info = info;
        Apply();
    }

    private void Apply()
    {
        if (m_info == null || !hasLoaded)
        {
            return;
        }
        if (m_text != null)
        {
            m_text.text = m_info.text;
        }
        bool hasOne = m_info.buttonOne != null || m_info.buttonTwo == null;
        if (buttonOne != null)
        {
            buttonOne.SetActive(hasOne);
            if (m_buttonOneLabel != null)
            {
                m_buttonOneLabel.text = m_info.buttonOne != null && !string.IsNullOrEmpty(m_info.buttonOne.buttonName)
                    ? m_info.buttonOne.buttonName
                    : Locale.TextManager.GetText_S(Locale.TextDef.C_4);
            }
        }
        if (buttonTwo != null)
        {
            buttonTwo.SetActive(m_info.buttonTwo != null);
            if (m_buttonTwoLabel != null && m_info.buttonTwo != null)
            {
                m_buttonTwoLabel.text = m_info.buttonTwo.buttonName;
            }
        }
    }

    private void OnButton(GameObject go, ButtonInformation button)
    {
        MessageBoxManager.BoxInfo clicked = m_info;
        if (button != null)
        {
            button.Invoke(go);
        }
        if (clicked != null && clicked.isNeedClose && m_info == clicked && !hasClosed)
        {
            Singleton<MessageBoxManager>.Instance.CloseMessageBox(true);
        }
    }
}
