/*
 * Shows a single waiting overlay with a looping sprite animation and a rotating pointer. Open
 * reuses the panel if one already exists and loads it otherwise. Close shuts the panel found by
 * type. SetParameters starts a timeout clock, and OnUpdate polls that clock each frame. When the
 * clock runs out, OnUpdate runs the optional callback and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using Common.CommonHelper;

public class WaitingPanel : UIScene
{
	/// <summary>
	/// 打开界面
	/// </summary>
	public static WaitingPanel Open()
	{
		// Reactivates an existing panel rather than opening a second copy.
		WaitingPanel panel = UIManager.Instance.FindUISceneByType<WaitingPanel>(false);
		if (panel == null)
			panel = UIManager.Instance.OpenScene<WaitingPanel>("UI/Panel/WaitingPanel/WaitingPanel", false, true);
		else
			panel.gameObject.SetActive(true);

		return panel;
	}

	/// <summary>
	/// 关闭界面
	/// </summary>
	public static void Close()
	{
		WaitingPanel panel = UIManager.Instance.FindUISceneByType<WaitingPanel>(false);
		if (panel != null)
			UIManager.Instance.CloseScene(panel, true);
	}

    private GameObject m_background;

    private GameObject m_centerAnchor;

    private Clocks m_timeOutClock;
    private OnTimeout m_onTimeout = null;

    private UISpriteAnimation m_slimeAnimation = null;
    private TweenRotation m_pointRotation = null;

    /// <summary>
    /// Frame names the slime animation cycles through, in this order.
    /// </summary>
    List<string> spriteArray = new List<string>(){ "1", "2", "3", "4", "5", "6", "7" };

	protected override void OnUIResLoaded()
	{
		//得到需要使用的组件
		m_centerAnchor = rootTransform.FindChild("Anchor").gameObject;
        // SetMask relies on this reference, so it must not be called before the resources have
        // loaded.
        m_background = rootGameObject.transform.FindChild("Anchor/Offset/Background").gameObject;
    }

	protected override void OnStart()
	{
		base.OnStart();

		InitPanelObjects();
	}

	/// <summary>
	/// 每帧调用
	/// </summary>
	public override void OnUpdate()
	{
		float deltaTime = Time.deltaTime;

		//计时器及其回調
		if (m_timeOutClock != null && m_timeOutClock.OverTime())
		{
            if (m_onTimeout != null)
            {
                m_onTimeout();
                // Clearing the callback makes it run at most once, even if OnUpdate runs again
                // before the close finishes.
                m_onTimeout = null;
            }

			// Closes the panel through the static lookup by type rather than closing this instance
			// directly.
			WaitingPanel.Close();
		}
	}

	/// <summary>
	/// 设置參數
	/// </summary>
	public void SetParameters(float time = 10f, OnTimeout onTimeout = null)
	{
		float clocksTime = time;
		m_timeOutClock = new Clocks(clocksTime, true, null, null);
		m_timeOutClock.SetAlarm();

		m_onTimeout = onTimeout;
	}

	/// <summary>
	/// 设置遮罩
	/// </summary>
	public void SetMask(bool needMask)
	{
		m_background.SetActive(needMask);
	}

	#region UI显示相關
	/// <summary>
	/// 面板上的物體初始化
	/// </summary>
	private void InitPanelObjects()
	{
        InitAnime();
    }

	/// <summary>
	/// 初始化動畫
	/// </summary>
    private void InitAnime()
    {
		// The animation and rotation are only set up when the anchor was found at load time.
		if (m_centerAnchor != null)
		{
			m_slimeAnimation = rootTransform.Find("Anchor/Offset/Icon").GetComponent<UISpriteAnimation>();
	        if(m_slimeAnimation != null)
	        {
	            m_slimeAnimation.SetSprites(spriteArray);
	            m_slimeAnimation.isLoop = true;
	            // At 12 frames per second, the seven frames take just over half a second per loop.
	            m_slimeAnimation.framesPerSecond = 12;
	            m_slimeAnimation.Play();
	        }

	        m_pointRotation = rootTransform.Find("Anchor/Offset/Circle/Point").GetComponent<TweenRotation>();
	        if(m_pointRotation != null)
	            m_pointRotation.Play (true);
		}
    }

    #endregion
}
