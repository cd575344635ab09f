/*
 * Drives a skill button's two radial overlays: the main cooldown on the "Foreground" sprite and a
 * wake countdown on "WakeSkillRemain", both in milliseconds because Update subtracts
 * Time.deltaTime * 1000. Callers set maxTime before isCD, and SkillWakeCDRemainTime before
 * IsWakeCD, because the setters and Update read those values. Skills that
 * ControlPadPanel.IsSpecialWeaponSkill reports as special keep their remaining time and stay in
 * cooldown until a caller turns isCD off.
 */
using UnityEngine;

public class SkillCDShow : MonoBehaviour
{
    double m_skillCDMaxTime;
    double m_skillCDRemainTime;
    UISprite m_sprite;
    bool m_isCD;

    UILabel cdLabel;

    //唤醒技能主冷却计时时间。
    private double m_skillWakeCDRemainTime;
    private double m_skillWakeCDRemainTimeMax;
    UISprite m_WakeSprite;
    bool m_isWakeCD;
    public bool isWakeSkillMainCD;
    public bool IsWakeCD
    {
        set { m_isWakeCD = value; }
        get { return m_isWakeCD; }
    }
    public double SkillWakeCDRemainTime
    {
        set
        {
            // Setting the remaining time also sets the maximum, so the next Update starts the fill
            // at 1. For example, 3000 gives a fill of 0.5 after 1.5 s. This does not start the
            // countdown; that waits for IsWakeCD to be set true.
            m_skillWakeCDRemainTime = value;
            m_skillWakeCDRemainTimeMax = value;
            if (m_WakeSprite == null)
            {
                Transform skillWakeCD = transform.FindChild("WakeSkillRemain");
                m_WakeSprite = skillWakeCD.GetComponent<UISprite>();
            }
            m_WakeSprite.fillAmount = 0;
        }
        get { return m_skillWakeCDRemainTime; }
    }

    public double skillCDRemainTime
    {
        set
        {
            if (!ControlPadPanel.IsSpecialWeaponSkill(skillID))
            {
                m_skillCDRemainTime = value;
            }
            if (m_skillCDRemainTime <= 0)
            {
                if (m_sprite == null)
                {
                    Transform skillCD = transform.FindChild("Foreground");
                    m_sprite = skillCD.GetComponent<UISprite>();
                }
                if (cdLabel != null)
                {
                    cdLabel.text = string.Empty;
                }
                m_sprite.fillAmount = 0;
            }

        }
        get { return m_skillCDRemainTime; }
    }

    public double maxTime
    {
        get { return m_skillCDMaxTime; }
        set { m_skillCDMaxTime = value; }
    }

    int skillID = 0;

    public int SkillID
    {
        set { skillID = value; }
    }

    public bool isCD
    {
        get { return m_isCD; }
        set
        {
            if (!value && !ControlPadPanel.IsSpecialWeaponSkill(skillID))
            {
                skillCDRemainTime = 0;
            }
            // When maxTime is zero or below, the flag is left unchanged, so a cooldown can only be
            // turned on after maxTime is set. The reset above still runs in that case.
            if (maxTime <= 0)
            {
                return;
            }
            m_isCD = value;
        }
    }
    void Awake()
    {
        Transform skillRemain = this.transform.FindChild("Label");
        cdLabel = skillRemain.GetComponent<UILabel>();

        Transform skillCD = this.transform.FindChild("Foreground");
        m_sprite = skillCD.GetComponent<UISprite>();
    }

    void Update()
    {
        //唤醒技能计时。
        if (m_isWakeCD)
        {
            // This runs even when the main cooldown is off. The ratio falls from 1, and the
            // countdown stops once it reaches 0.
            m_skillWakeCDRemainTime -= Time.deltaTime * 1000;
            m_WakeSprite.fillAmount = (float)(m_skillWakeCDRemainTime / m_skillWakeCDRemainTimeMax);
            if (m_WakeSprite.fillAmount <= 0)
                m_isWakeCD = false;
        }
        if (m_skillCDMaxTime <= 0)
        {
            return;
        }

        if (isCD)
        {
            ShowCDTime(m_skillCDRemainTime);
            m_skillCDRemainTime -= Time.deltaTime * 1000;
            m_sprite.fillAmount = (float)(m_skillCDRemainTime / maxTime);

            // The exact check works because NGUI clamps fillAmount to 0..1. For example, with 20
            // ms left, a 33 ms frame leaves -13, which reads back as 0.
            if (m_sprite.fillAmount == 0)
            {
                // Special skills stay in the cooldown state here, so this branch repeats every
                // frame until the caller clears it.
                if (!ControlPadPanel.IsSpecialWeaponSkill(skillID))
                {
                    m_skillCDRemainTime = 0;
                    isCD = false;
                }

                // The flag is cleared first so the block below does not unload the effect again
                // this frame. The unique button effect is then loaded, and the wake overlay is
                // shown full with its countdown stopped.
                if (isWakeSkillMainCD)
                {
                    isWakeSkillMainCD = false;
                    MainPanel mainPanel = SinglePanelMgr.Instance.TryGetMainPanel();
                    if (mainPanel != null && mainPanel.m_controlSkill != null)
                    {
                        mainPanel.m_controlSkill.LoadUniqueBtnVFX();
                        if (m_WakeSprite == null)
                        {
                            Transform skillWakeCD = transform.FindChild("WakeSkillRemain");
                            m_WakeSprite = skillWakeCD.GetComponent<UISprite>();
                        }
                        m_WakeSprite.fillAmount = 1;
                        m_isWakeCD = false;
                    }
                }
                ShowCDTime(-1);
            }
            // While the main cooldown still runs, the unique effect is unloaded every frame. The
            // wake overlay is also hidden unless its own countdown is active.
            if (isWakeSkillMainCD)
            {
                MainPanel mainPanel = SinglePanelMgr.Instance.TryGetMainPanel();
                if (mainPanel != null && mainPanel.m_controlSkill != null)
                {
                    mainPanel.m_controlSkill.UnloadUniqueBtnVFX();
                }
                if (!m_isWakeCD && m_sprite.fillAmount > 0)
                {
                    if (m_WakeSprite == null)
                    {
                        Transform skillWakeCD = transform.FindChild("WakeSkillRemain");
                        m_WakeSprite = skillWakeCD.GetComponent<UISprite>();
                    }
                    m_WakeSprite.fillAmount = 0;
                }
            }
        }
    }

    void ShowCDTime(double remainTime)
    {
    }
}
