/*
 * Shows a five-second countdown after the king war ends and then makes the player leave the copy
 * map. The end time is set once, when resources load, from unscaled time truncated to whole
 * seconds, and OnUpdate recomputes the remaining seconds every frame. Either reaching zero or
 * pressing the sure button goes through ClosePanel, which sends the leave message and closes the
 * scene.
 */
using UnityEngine;
using Common;

public class KingWarWorldOverPanel : UIScene 
{
    private GameObject m_normalMode;
    private GameObject m_sureButton;
    private UILabel m_normalCountDown;

    //放在5s后消失的计数
    private int m_curCount;
    private int m_endTime;

    public static KingWarWorldOverPanel  Open()
    {
        KingWarWorldOverPanel  p = UIManager.Instance.FindUISceneByType< KingWarWorldOverPanel>();

        if (null == p)
        {
            p = UIManager.Instance.OpenScene<KingWarWorldOverPanel>("UI/Panel/KingWarWorld/KingWarWorldOverPanel", false, true);
        }
        else
        {
            p.rootGameObject.SetActive(true);
        }

        return p;
    }

    protected override void OnUIResLoaded()
    {
        SetTime();
        m_normalMode = rootTransform.Find("Anchor/Offset/NormalMode").gameObject;
        m_sureButton = rootTransform.Find("Anchor/Offset/NormalMode/SureButton").gameObject;
        m_normalCountDown = rootTransform.Find("Anchor/Offset/NormalMode/CountDown").GetComponent<UILabel>();

        UIEventListener.Get(m_sureButton).onClick += OnCloseHandler;
    }

    private void SetTime()
    {
        int addSec = 5;
        SetEndTime(addSec);
    }

    private void SetEndTime(int addEndTime)
    {

        int curTime = (int)Time.unscaledTime;

        m_endTime = curTime;

        m_endTime += addEndTime;
    }

    public override void OnUpdate()
    {
        CountDown();
    }

    /// <summary>
    /// Whole-second arithmetic shortens the first interval. Loading at 12.7 s sets the end to 17,
    /// so 5 is shown until 13.0, and the panel closes at 17.0, about 4.3 s after loading.
    /// </summary>
    private void CountDown()
    {
        int curTime = (int)Time.unscaledTime;
        m_curCount = m_endTime - curTime;
        if (m_curCount <= 0)
        {
            m_curCount = 0;
            ClosePanel();
        }
        if (m_normalCountDown != null)
        {
            m_normalCountDown.text = m_curCount.ToString();
        }
    }

    public void OnCloseHandler(GameObject go)
    {
        ClosePanel();
    }

	public void ClosePanel()
    {
        Network.Messages.U2GS_LeaveCopyMap req = new Network.Messages.U2GS_LeaveCopyMap();
        Network.Networker.Instance.SendMessage(req);

        UIManager.Instance.CloseScene(this, true);
    }
}
