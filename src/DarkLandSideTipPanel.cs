/*
 * Side overlay that shows a countdown, the player's crystal count, a daily entry counter
 * "done/max", a waiting message and a pop-in "gained" notice. OnUIResLoaded fills the labels and
 * subscribes to attribute-change signals and to the daily-count message; OnPreDestroy removes
 * both. The countdown is kept locally: SetTime sets the remaining seconds and OnUpdate subtracts
 * frame time while DarkLandLogic.IsTiming holds. SetGetNumInfo shows the notice and
 * CloseGetNumInfo fades it out.
 */
using UnityEngine;
using Locale;
using Network;
using Network.Messages;
using PelnoTra;
using Game;

public class DarkLandSideTipPanel : UIScene
{
    /// <summary>
    /// Fade-out duration used by CloseGetNumInfo; the scale constant below is the pop-in duration
    /// used by SetGetNumInfo.
    /// </summary>
    private const float m_tweenAlphaTime = 0.2f;
    private const float m_tweenScaleTime = 0.3f;
    /// <summary>
    /// Background heights with and without the timer row; SetTimeAndNumVisual picks one.
    /// </summary>
    private const int m_timeVisualHeight = 200;
    private const int m_timeUnVisualHeight = 135;
    /// <summary>
    /// Starting scale of the notice pop-in, grown to full size.
    /// </summary>
    private Vector3 m_tweenScaleBegin = new Vector3(0.5f, 0.5f, 0.5f);

    private UILabel m_timeValue;
    private UILabel m_numValue;
    private UILabel m_getDesc;
    private TweenAlpha m_getDescAlpha;
    private TweenScale m_getDescScale;
    /// <summary>
    /// Remaining seconds, set by SetTime and reduced each frame by TimeUpdate.
    /// </summary>
    private float m_leftSeconds;

    private GameObject m_waitingPoint;
    private UILabel m_waitDesc;

    private UILabel m_getCount;
    /// <summary>
    /// Daily maximum read from the "dark_maximum" config; it is shown as the second number of the
    /// counter.
    /// </summary>
    private int m_GetCountMaxDay;
    /// <summary>
    /// Registration for the daily-count message, disposed in OnPreDestroy.
    /// </summary>
    private NetMessageReg m_msgReg;

    protected override void OnUIResLoaded()
    {
        Transform offset = rootTransform.Find("Anchor/Offset");
        offset.Find("InfoShowPoint/Time/Desc").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(TextDef.timeTip);
        offset.Find("InfoShowPoint/Num/Desc").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(TextDef.magicCrystalTip);
        m_timeValue = offset.Find("InfoShowPoint/Time/Value/Label").GetComponent<UILabel>();
        m_numValue = rootTransform.Find("Anchor1/GetCountDay/Label1").GetComponent<UILabel>();
        Transform transGetDesc = rootTransform.Find("Center_Anchor/Offset/GetDesc");
        m_waitingPoint = offset.Find("WaitingPoint").gameObject;
        m_waitDesc = m_waitingPoint.transform.Find("Desc").GetComponent<UILabel>();
        m_getDesc = transGetDesc.GetComponent<UILabel>();
        m_getDescAlpha = transGetDesc.GetComponent<TweenAlpha>();
        m_getDescScale = transGetDesc.GetComponent<TweenScale>();

        SetNumIcon();
        SetTimeAndNumVisual();
        InitWatingVisual();
        // The initial count comes from persistent properties; OnAttributeChangeInt keeps it
        // current afterwards.
        NumUpdate(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.MagicCrystal));
        Game.Sig.property.slot_AttributeChange_int += OnAttributeChangeInt;
        m_msgReg = new NetMessageReg(NetMessageReg.Bind<GS2U_SendPlayerDailyCountList>(OnNetMessage));

        m_getCount = rootTransform.Find("Anchor1/GetCountDay/Label").GetComponent<UILabel>();
        rootTransform.Find("Anchor1").GetComponent<UIAnchor>().uiCamera = Common.UIManager.Instance.camera;
        m_GetCountMaxDay = Database.Cfgglobalsetup.GetInt("dark_maximum");
        // The pair (6, 6) here must match the ID and type OnNetMessage looks for, or the initial
        // value and later updates would track different counters.
        m_getCount.text = string.Format("{0}/{1}", Singleton<Daily.DailyManager>.Instance.GetMapEnterCount(6, 6), m_GetCountMaxDay);
    }

    protected override void OnPreDestroy()
    {
        // Unsubscribing keeps the global signal from calling into a destroyed panel.
        Game.Sig.property.slot_AttributeChange_int -= OnAttributeChangeInt;
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }

    private void InitWatingVisual()
    {
        m_waitingPoint.SetActive(false);
    }

    private void SetNumIcon()
    {
        int iconID = ItemSet.GetWealthyItemId(WealthType.MagicCrystal);
        Database.Cfgitem item = Database.Cfgitem.GetFromDict(iconID);
        if (item != null)
        {
            UISprite uiSprite = rootTransform.Find("Anchor/Offset/InfoShowPoint/Num/pic").GetComponent<UISprite>();
            if (uiSprite != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, uiSprite, item.iconPath.ToString());
            }
        }     
    }

    /// <summary>
    /// Only the local player's MagicCrystal changes are shown, and the value is displayed as
    /// received.
    /// </summary>
    public void OnAttributeChangeInt(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        if (character.IsLocalPlayer() && type == RolebaseAttribute.MagicCrystal)
        {
            NumUpdate(value);
        }
    }

    /// <summary>
    /// IsTiming is read only once, at load. Without a timer the time row is hidden and the
    /// background shrinks from 200 to 135.
    /// </summary>
    private void SetTimeAndNumVisual()
    {
        Transform points = rootTransform.Find("Anchor/Offset/InfoShowPoint");
        UISprite bg = points.Find("Bg").GetComponent<UISprite>();
        Transform time = points.Find("Time");
        if (DarkLandLogic.IsTiming)
        {
            points.gameObject.SetActive(true);
            time.gameObject.SetActive(true);
            bg.height = m_timeVisualHeight;
        }
        else
        {
            points.gameObject.SetActive(true);
            time.gameObject.SetActive(false);
            bg.height = m_timeUnVisualHeight;
        }
    }

    /// <summary>
    /// The floor number is only formatted into the text when the waiting row is shown.
    /// </summary>
    public void SetWaitingState(bool isWaiting, int floor)
    {
        m_waitingPoint.SetActive(isWaiting);
        if (isWaiting && m_waitDesc != null)
        {
            m_waitDesc.text = string.Format(TextManager.GetText_S(TextDef.waitingToEnterFloor), floor);
        }
    }

    public override void OnUpdate()
    {
        TimeUpdate();
    }

    public void SetTime(float value)
    {
        m_leftSeconds = value;
    }

    /// <summary>
    /// 倒计时更新
    /// </summary>
    private void TimeUpdate()
    {
        // The remaining time is truncated to whole seconds before formatting, so 3725.6 seconds is
        // passed as 3725.
        if (DarkLandLogic.IsTiming)
        {
            int hour = 0, minute = 0, second = 0;
            m_leftSeconds -= UnityEngine.Time.deltaTime;
            GameTime.TransSecondsToTime((int)m_leftSeconds, out hour, out minute, out second);
            m_timeValue.text = string.Format(TextManager.GetText_S(TextDef.leftTimeToSecond), hour, minute, second);
        }
    }

    public void NumUpdate(int num)
    {
        m_numValue.text = num.ToString();
    }

    /// <summary>
    /// Empty names and negative counts are ignored. Turning off the alpha tween and forcing alpha
    /// to 1 cancels any fade started by CloseGetNumInfo, then the text scales from half size to
    /// full over 0.3 s.
    /// </summary>
    public void SetGetNumInfo(string name, int num)
    {
        if (!string.IsNullOrEmpty(name) && num >= 0)
        {
            m_getDesc.text = string.Format(TextManager.GetText_S(TextDef.killGetMagicCrystal), name, num);
            m_getDescScale.ResetToBeginning();
            m_getDescScale.from = m_tweenScaleBegin;
            m_getDescScale.to = Vector3.one;
            m_getDescScale.duration = m_tweenScaleTime;
            m_getDescScale.PlayForward();
            m_getDescAlpha.enabled = false;
            m_getDesc.alpha = 1.0f;
        }
    }

    /// <summary>
    /// Fades the notice from fully visible to invisible over 0.2 s; SetGetNumInfo restores its
    /// visibility.
    /// </summary>
    public void CloseGetNumInfo()
    {
        m_getDescAlpha.ResetToBeginning();
        m_getDescAlpha.from = 1.0f;
        m_getDescAlpha.to = 0.0f;
        m_getDescAlpha.duration = m_tweenAlphaTime;
        m_getDescAlpha.PlayForward();
    }

    /// <summary>
    /// Updates the counter from the first entry matching ID 6 and type 6 and ignores the rest.
    /// </summary>
    private void OnNetMessage(GS2U_SendPlayerDailyCountList iMsg)
    {
        if (iMsg != null && iMsg.m_playerDailyCountList != null)
        {
            for (int i = 0, imax = iMsg.m_playerDailyCountList.Count; i < imax; i++)
            {
                PlayerDailyCount info = iMsg.m_playerDailyCountList[i];
                if (info.m_dailyID == 6u && info.m_dailyType == 6u)
                {
                    m_getCount.text = string.Format("{0}/{1}", info.m_dailyValue, m_GetCountMaxDay);
                    break;
                }
            }
        }
    }
}
