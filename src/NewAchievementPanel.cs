/*
 * Shows a new-achievement banner that fades in, spins two background suns and closes itself about
 * three seconds later, after a fade-out. OnUIResLoaded opens a dedicated camera, starts the
 * fade-in, loads an effect asynchronously and fills the labels; OnPreDestroy releases the effect
 * and closes that camera. m_achi must be set before OnStartData fills the point and name labels.
 */
using UnityEngine;

public class NewAchievementPanel : UIScene
{
    const int DelayCloseTime = 3;

    float m_time;

    bool m_closeScheduled;

    public AchievementManager.AchieveItem m_achi;

    private UnityEngine.GameObject m_sunOne;
    private UnityEngine.GameObject m_sunTwo;

    const float sunSpeed = 20f;

    TweenAlpha tweenalpha;

    VFXBase vfx;
    Transform offset;

    protected override void OnUIResLoaded()
    {
        Common.UIManager.Instance.OpenCamera(Common.CameraType.newAchieve);
        tweenalpha = rootTransform.FindChild("Anchor/Offset").GetComponent<TweenAlpha>(); 
        tweenalpha.ResetToBeginning();
        tweenalpha.PlayForward();
        offset = rootTransform.FindChild("Anchor/Offset");

        m_sunOne = offset.FindChild("Bg/Sun1").gameObject;
        m_sunTwo = offset.FindChild("Bg/Sun0").gameObject;

        // The effect arrives later, so the callback unloads it if the panel has already closed,
        // and it replaces any effect already held so only one stays attached.
        Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_103", false, (_vfx, arrObj) =>
               {
                   if (_vfx == null)
                       return;

                   if (hasClosed)
                   {
                       Singleton<UniScene.VFXManager>.Instance.Unload(_vfx);
                       return;
                   }

                   if (vfx != null)
                       Singleton<UniScene.VFXManager>.Instance.Unload(vfx);

                   vfx = _vfx;
                   vfx.transform.parent = offset;
                   _vfx.transform.localPosition = new Vector3(0, 0.25f, 0);
                   _vfx.transform.localScale = new Vector3(200, 200, 200);
               }, offset.FindChild("Bg").gameObject.transform);

        this.OnStartData();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();

        if (vfx != null)
            Singleton<UniScene.VFXManager>.Instance.Unload(vfx);
        vfx = null;

        if (Common.UIManager.Instance != null)
        {
            Common.UIManager.Instance.CloseCamera(Common.CameraType.newAchieve);
        }
    }

    /// <summary>
    /// Does nothing before the view is loaded or after it has closed, and leaves the labels as they
    /// are when m_achi is null.
    /// </summary>
    public void OnStartData()
    {
        if (!this.hasLoaded || this.hasClosed)
        {
            return;
        }

        if (this.m_achi != null)
        {
            this.rootTransform.FindChild("Anchor/Offset/Menu/Point").GetComponent<UILabel>().text = m_achi.m_point.ToString();
            this.rootTransform.FindChild("Anchor/Offset/ach_nameStr").GetComponent<UILabel>().text = this.m_achi.m_name;
        }
    }



    /// <summary>
    /// The suns turn in opposite directions at 20 degrees per second; in a 0.02 s frame each moves
    /// 0.4 degrees.
    /// </summary>
    private void ChangeSun(float time)
    {
        if (m_sunOne != null && m_sunTwo != null)
        {
            m_sunOne.transform.localEulerAngles += new UnityEngine.Vector3(0, 0, time * sunSpeed);
            m_sunTwo.transform.localEulerAngles -= new UnityEngine.Vector3(0, 0, time * sunSpeed);
        }
    }

    public override void OnUpdate()
    {
        TimerUtil.Callback tc = null;

        m_time += UnityEngine.Time.deltaTime;

        // Once m_time passes 3s, the reverse fade is played and the close is scheduled a single time.
        if (m_time > DelayCloseTime && !m_closeScheduled)
        {
            m_closeScheduled = true;
            tweenalpha.PlayReverse();
            // The close waits for the tween's duration so the reverse fade can finish before the
            // scene closes.
            float duration = tweenalpha.duration;
            if (tc == null)
                tc = () =>
                {

                    Common.UIManager.Instance.CloseScene(this, true);
                };
            TimerUtil.SetTimeOut(duration, tc);
        }

        ChangeSun(UnityEngine.Time.deltaTime);
    }
}
