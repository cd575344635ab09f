/*
 * Pops up a notice for a newly gained badge with its name, picture and completion percent, then
 * after five seconds flies into the main panel's achievement icon and closes. Open reuses or opens
 * the scene and calls OnOpen, which fills the widgets and restarts the close timer.
 * DelayCloseNoClick plays the fly-out tween and chains DelayCloseAfterTween, which closes the
 * scene. Clicking the badge opens the achievement panel on its badge tab instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 获得新的徽章提示窗
/// </summary>
public class NewBadgeItemPanel : UIScene
{
    private const int DisplayTime = 5;
    private const float TweenDuration = 0.5f;

    public int m_badgeId;
    
    private UILabel m_badgePercent;
    private UILabel m_badgeName;
    private UISprite m_badgeSp;
    private UISprite m_badgeBgSp;
    private Coroutine m_closeCoroutine;

    public static NewBadgeItemPanel Open(int index)
    {
        NewBadgeItemPanel s_instance = Common.UIManager.Instance.FindUISceneByType<NewBadgeItemPanel>(false);
        if (s_instance == null)
        {
            s_instance = Common.UIManager.Instance.OpenScene<NewBadgeItemPanel>("UI/Panel/AchievementPanel/NewBadgeItemPanel", false, true);
        }
        else
        {
            s_instance.gameObject.SetActive(true);
        }
        s_instance.OnOpen(index);
        return s_instance;
    }

    public static void Close()
    {
        NewBadgeItemPanel s_instance = Common.UIManager.Instance.FindUISceneByType<NewBadgeItemPanel>(false);
        if (s_instance != null)
        {
            Common.UIManager.Instance.CloseScene(s_instance, true);
        }
    }

    /// <summary>
    /// Open fills the pop-up as soon as its view is made, before the screen starts (OnStart), so
    /// its labels and sprites are found here as well.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        Transform badgeItemT = this.rootTransform.FindChild("Offset/BadgeItem");
        this.m_badgePercent = badgeItemT.FindChild("Percent").GetComponent<UILabel>();
        this.m_badgeName = badgeItemT.FindChild("Name").GetComponent<UILabel>();
        this.m_badgeSp = badgeItemT.FindChild("Badge").GetComponent<UISprite>();
        this.m_badgeBgSp = badgeItemT.FindChild("BadgeBg").GetComponent<UISprite>();
    }

    /// <summary>
    /// The widgets are looked up again here; the new part is the click handler on the whole badge
    /// item.
    /// </summary>
    protected override void  OnStart()
    {
        Transform offset = this.rootTransform.FindChild("Offset");

        Transform badgeItemT = offset.transform.FindChild("BadgeItem");
        this.m_badgePercent = badgeItemT.transform.FindChild("Percent").GetComponent<UILabel>();
        this.m_badgeName = badgeItemT.transform.FindChild("Name").GetComponent<UILabel>();
        this.m_badgeSp = badgeItemT.transform.FindChild("Badge").GetComponent<UISprite>();
        this.m_badgeBgSp = badgeItemT.transform.FindChild("BadgeBg").GetComponent<UISprite>();

        UIEventListener.Get(badgeItemT.gameObject).onClick += OnClickBadge;
    }

    private void OnOpen(int id)
    {
        this.m_badgeId = id;
        Database.Cfgachievecollection cfgAchiv = Database.Cfgachievecollection.Get(m_badgeId);
        AchievementManager.BadgeItem newBadgeItem = new AchievementManager.BadgeItem(cfgAchiv);

        // The percent is the owned count for the badge's map in m_dicBadge divided by the
        // collection's item count; a map with no entry counts as 0 owned.
        int totalCount = newBadgeItem.m_badgeInfo.GetItems().Count;
        List<uint> badgeIds = null;
        Singleton<AchievementManager>.Instance.m_dicBadge.TryGetValue(newBadgeItem.m_badgeInfo.map, out badgeIds);
        int count = 0;

        if(badgeIds != null)
        {
            count = badgeIds.Count;
        }

        // For example, 3 of 8 items gives 0.375, shown as 38 % after Ceil, and the background fill
        // becomes 0.625; Clamp01 keeps the fill between 0 and 1 even if the owned count exceeds
        // the total.
        float percent = (float)count / totalCount;
        this.m_badgePercent.text = AchievementPanel.BadgeDoneStr + Mathf.Ceil(percent * 100f).ToString() + " %";
        this.m_badgeName.text = newBadgeItem.m_badgeInfo.describe;
        
        this.m_badgeSp.spriteName = newBadgeItem.m_badgeInfo.pic;
        m_badgeSp.MakePixelPerfect();

        this.m_badgeBgSp.spriteName = newBadgeItem.m_badgeInfo.pic;
        m_badgeBgSp.MakePixelPerfect();
        this.m_badgeBgSp.fillAmount = Mathf.Clamp01(1f - percent);
        // When the panel is reopened while still showing, this stops the pending close and rewinds
        // and disables the fly-out tweens from the previous run, so the five-second timer starts
        // fresh.
        if (m_closeCoroutine != null)
        {
            Common.Root.coro.StopCoroutine(m_closeCoroutine);
        }
        TweenPosition oldTw = rootGameObject.GetComponent<TweenPosition>();
        if (oldTw != null)
        {
            oldTw.ResetToBeginning();
            oldTw.enabled = false;
        }
        TweenScale oldTwScale = rootGameObject.GetComponent<TweenScale>();
        if (oldTwScale != null)
        {
            oldTwScale.ResetToBeginning();
            oldTwScale.enabled = false;
        }
        m_closeCoroutine = Common.Root.coro.StartCoroutine(DelayCloseNoClick());
    }

    private void PlayTween()
    {
        TweenPosition tw = rootGameObject.GetComponent<TweenPosition>();
        if (tw == null)
        {
            tw = rootGameObject.AddComponent<TweenPosition>();
        }
        // The tween starts from the panel's current local position; if the icon isn't found, no
        // tween plays, but the close that follows still happens.
        tw.from = rootTransform.localPosition;

        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
        Transform badgeTr = mainPanel.TopRight.FindChild("ActivityOffset/Achievement");
        if (badgeTr != null && rootTransform != null)
        {
            // The target is turned into the parent's space, where the root's local position lives, before it is given to the tween.
            tw.to = rootTransform.parent != null ? rootTransform.parent.InverseTransformPoint(badgeTr.position) : badgeTr.position;

            tw.duration = TweenDuration;
            tw.ResetToBeginning();
            tw.PlayForward();

            TweenScale twScale = rootGameObject.GetComponent<TweenScale>();
            if (twScale == null)
            {
                twScale = rootGameObject.AddComponent<TweenScale>();
            }
            // The panel shrinks to a tenth of its size while it moves, over the same 0.5 s.
            twScale.to = new Vector3((float)0.1, (float)0.1, (float)0.1);
            twScale.duration = TweenDuration;
            twScale.ResetToBeginning();
            twScale.PlayForward();
        }
    }

    /// <summary>
    /// These coroutines run on Common.Root.coro, not on this panel, so they keep going after it is
    /// destroyed; the this != null check uses Unity's object equality to skip a destroyed panel.
    /// </summary>
    private IEnumerator DelayCloseNoClick()
    {
        yield return new UnityEngine.WaitForSeconds(DisplayTime);

        if (this != null)
        {
            PlayTween();
            m_closeCoroutine = Common.Root.coro.StartCoroutine(DelayCloseAfterTween());
        }
        yield break;
    }

    private IEnumerator DelayCloseAfterTween()
    {
        yield return new UnityEngine.WaitForSeconds(TweenDuration);

        if (this != null)
        {
            Common.UIManager.Instance.CloseScene(this, true);
        }
        yield break;
    }

    private void OnClickBadge(UnityEngine.GameObject go)
    {
        // The achievement panel is given the badge-type list and the badge toggle before this
        // notice closes.
        AchievementPanel panel = Singleton<SinglePanelMgr>.Instance.AchievementPanel;
        panel.m_achieveList = Singleton<AchievementManager>.Instance.GetOrdedSchedulesByType(AchievementType.Badge);
        panel.SetBeginToggle(AchievementPanel.AchiToggleType.Badge);

        Common.UIManager.Instance.CloseScene(this, true);

    }
}
