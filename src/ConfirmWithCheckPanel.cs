/*
 * Shows a confirmation dialog with a checkbox and hands the checkbox state to the caller's
 * callbacks. Open stores the callbacks and texts through Init. If the prefab has not loaded yet,
 * Init only records them, and OnUIResLoaded calls Init again with the stored values once the
 * widgets exist. A null or empty title, button or tip text falls back to the text the prefab label
 * starts with.
 */
using Common;
using UnityEngine;

/// <summary>
/// ConfirmWithCheckPanel.cs     
/// </summary>
public class ConfirmWithCheckPanel : UIScene
{
	/// <summary>
	/// Every callback shares this signature, and check carries the checkbox state.
	/// </summary>
	public delegate void Func(bool check = false);
	Func m_okFun;
	Func m_cancelFun;
	Func m_switchFun;

	string m_contentText = "";
	string m_titleText = "";
	string m_okBtn = "";
	string m_cancelBtn = "";
	string m_tipText = "";
	
	Transform m_offset;
	GameObject m_close;
	UILabel m_content;
	UILabel m_title;
	UIToggle m_toggle;
	UILabel m_tip;
	GameObject m_okBtnObj;
	UILabel m_okBtnText;
	GameObject m_cancelBtnObj;
	UILabel m_cancelBtnText;

	bool m_setData = false;

	string m_defaultTitle = "";
	string m_defaultOkBtn = "";
	string m_defaultCancelBtn = "";
	string m_defaultTip = "";

	/// <summary>
	/// 全静态方法 打开本界面面板
	/// okFun：确定按钮委托 
	/// cancelFun：取消按钮委托 
	/// switchFun:勾选框委托
	/// content：内容文本（必填）
	/// title：标题文本（为空则默认标题）
	/// okBtn：确定按钮文本（为空则默认文本）
	/// cancelBtn：取消按钮文本（为空则默认文本）
	/// switchTxt:勾选框文本（为空则默认文本）
	/// </summary>
	public static ConfirmWithCheckPanel Open(string content,Func switchFun=null,Func okFun = null ,Func cancelFun = null, string title = null,string okBtn = null,string cancelBtn = null,string switchTxt = null)
    {
        // A null content opens nothing and returns null. An already open panel is reused, and its
        // callbacks and texts are replaced.
        if (content == null)
            return null;

		ConfirmWithCheckPanel scene = Common.UIManager.Instance.FindUISceneByType<ConfirmWithCheckPanel>();
        if (scene == null)
        {
            scene = Common.UIManager.Instance.OpenScene<ConfirmWithCheckPanel>("UI/Panel/PlayerInfoPanel/ConfirmWithCheckPanel");
        }
        else
            scene.gameObject.SetActive(true);

		scene.Init (okFun,cancelFun,switchFun,content,title,okBtn,cancelBtn,switchTxt);
        return scene;
    }

	/// <summary>
	/// Closing goes through the UI manager and does nothing when no panel is found.
	/// </summary>
	public static void Close()
    {
		ConfirmWithCheckPanel scene = Common.UIManager.Instance.FindUISceneByType<ConfirmWithCheckPanel>();
        if (scene != null)
        {
            Common.UIManager.Instance.CloseScene(scene);
        }
    }

    protected override void OnUIResLoaded()
    {
		base.OnUIResLoaded ();

		m_offset = _rootTransform.FindChild ("Anchor/Offset");

		m_close = m_offset.Find ("Close").gameObject;
		m_title = m_offset.Find ("Title").GetComponent<UILabel> ();
		m_content = m_offset.Find ("Text").GetComponent<UILabel> ();
		m_toggle = m_offset.Find ("Switch").GetComponent<UIToggle> ();
		m_tip = m_offset.Find ("Tip").GetComponent<UILabel> ();
		
		m_okBtnText = m_offset.Find ("OK/Text").GetComponent<UILabel> ();
		m_cancelBtnText = m_offset.Find ("Cancel/Text").GetComponent<UILabel> ();

		m_okBtnObj = m_offset.Find ("OK").gameObject;
		m_cancelBtnObj = m_offset.Find ("Cancel").gameObject;

		// Defaults are captured from the prefab labels before Init writes to them; otherwise the
		// first custom text would become the fallback.
		m_defaultTitle = m_title.text;
		m_defaultOkBtn = m_okBtnText.text;
		m_defaultCancelBtn = m_cancelBtnText.text;
		m_defaultTip = m_tip.text;

		Init (m_okFun,m_cancelFun,m_switchFun,m_contentText,m_titleText,m_okBtn,m_cancelBtn,m_tipText);
    }
    
    protected override void OnStart()
    {
        base.OnStart();

		//按钮
		EventDelegate.Add (m_toggle.onChange,new EventDelegate(OnToggleChange));
		// Plain assignment leaves each button with only this one click handler.
		UIEventListener.Get(m_okBtnObj).onClick = OnClick_OK;
		UIEventListener.Get(m_cancelBtnObj).onClick = OnClick_Cancel;
		UIEventListener.Get(m_close).onClick = OnClick_Close;
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }
	
	//初始化数据
	private void Init(Func okFun,Func cancelFun,Func switchFun,string content,string title,string okBtn,string cancelBtn,string switchTxt)
	{
		m_okFun = okFun;
		m_cancelFun = cancelFun;
		m_switchFun = switchFun;

		m_contentText = content;
		m_titleText = title;
		m_okBtn = okBtn;
		m_cancelBtn = cancelBtn;
		m_tipText = switchTxt;

		// Before loading, or after the panel has closed, only the fields are updated;
		// OnUIResLoaded fills the labels later.
		if (!this.hasLoaded || this.hasClosed)
			return;

		m_content.text = m_contentText;
		
		m_title.text = string.IsNullOrEmpty (m_titleText) ? m_defaultTitle : m_titleText;

		m_okBtnText.text = string.IsNullOrEmpty(m_okBtn) ? m_defaultOkBtn : m_okBtn;

		m_cancelBtnText.text = string.IsNullOrEmpty(m_cancelBtn) ? m_defaultCancelBtn : m_cancelBtn;
		
		m_tip.text = string.IsNullOrEmpty (m_tipText) ? m_defaultTip : m_tipText;
	}

    /// <summary>
    /// 关闭窗口
    /// </summary>
	void OnClick_Close(GameObject go)
    {
        Close();
    } 
    
    /// <summary>
    /// 点击确定按钮
    /// </summary>
    void OnClick_OK(GameObject go)
    {
		// The toggle state is read before Close; the callback runs after Close so it may reopen the panel.
		Func okFun = m_okFun;
		bool check = m_toggle.value;

		Close();

		if(okFun != null)
			okFun(check);
    }

    /// <summary>
    /// 点击取消按钮
    /// </summary>
    void OnClick_Cancel(GameObject go)
    {
		// Unlike OK, the cancel callback runs while the panel is still open and reads the toggle
		// directly, and Close follows it.
		if(m_cancelFun != null)
			m_cancelFun(m_toggle.value);

		Close();
    }

	/// <summary>
	/// 勾选框状态变化
	/// </summary>
	void OnToggleChange()
	{
		// Runs on every toggle change and passes the new state.
		if(m_switchFun != null)
			m_switchFun(m_toggle.value);
	}
}
