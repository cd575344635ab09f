/*
 * Panel that shows a single temporary skill button for a special instance event and closes itself
 * on the next map change. Open copies the event's fields into static fields before it finds or
 * opens the panel, and OnUIResLoaded then builds the button from them. The skill id travels on the
 * button's listener parameter to the click handler. The handler stores it so that OnPreDestroy can
 * reset that skill's cooldown.
 */
using UnityEngine;
using PelnoTra;
using Network.Messages;
using Base;
using Database;
using UniScene;
using Network;
using UI.Task;
using Common;
using Locale;

public class SpecificEventPanel : UIScene
{
    public static SpecificEventPanel Open(GS2U_SpecificEvent_Sync msg)
    {
        // These statics are shared by every instance and are set before the panel opens, because
        // InitSkill reads them when the resources load.
        m_initOrSettle = msg.m_initOrSettle;
        m_scheduleID = msg.m_scheduleID;
        m_eventID = msg.m_eventID;

        SpecificEventPanel mRoot = UIManager.Instance.FindUISceneByType<SpecificEventPanel>();
        if (mRoot == null)
        {
            mRoot = UIManager.Instance.OpenScene<SpecificEventPanel>("UI/Panel/SpecificEventPanel/SpecificEventPanel", false, true);
        }
        else
        {
            // An existing panel is only reactivated; nothing here applies the new event values to
            // its button.
            mRoot.gameObject.SetActive(true);
        }

        return mRoot;
    }

    public static void Close()
    {
        SpecificEventPanel mRoot = UIManager.Instance.FindUISceneByType<SpecificEventPanel>();
        if (mRoot != null)
        {
            UIManager.Instance.CloseScene(mRoot);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        anchorTrans = rootTransform.FindChild("UIAchor");
        UIAnchor anchor = anchorTrans.GetComponent<UIAnchor>();
        // The anchor component is turned off so that Update can place the anchor by hand.
        anchor.enabled = false;

        InitSkill();
        Game.Sig.scene.slot_ChangeMap += Scene_slot_ChangeMap;
    }

    void Update()
    {
        // Repeats each frame until it succeeds once: after it copies the main panel's BottomRight
        // position, the anchor reference is cleared and later frames do nothing.
        if (anchorTrans != null && UIManager.Instance.camera != null && UIManager.Instance.camera.enabled)
        {
            MainPanel mroot = UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mroot == null)
            {
                return;
            }

            Transform root = mroot._rootTransform.FindChild("BottomRight");

            if (root == null)
            {
                return;
            }
            anchorTrans.localPosition = root.localPosition;
            anchorTrans = null;
        }
    }

    protected override void OnPreDestroy()
    {
        Game.Sig.scene.slot_ChangeMap -= Scene_slot_ChangeMap;
        if (mEffect != null)
        {
            Singleton<VFXManager>.Instance.Unload(mEffect);
            mEffect = null;
        }

        // m_skillID is non-zero only after the button was clicked, and in that case the used
        // skill's cooldown is set back to zero.
        if (m_skillID != 0)
        {
            PelnoTra.Scene activeScene = WorldState.activeScene;
            if (activeScene != null)
            {
                LocalPlayer localPlayer = activeScene.GetLocalPlayer();
                if (localPlayer != null)
                {
                    localPlayer.skills.SetSkillNowCD(m_skillID, 0);
                }
            }
        }
    }

    /// <summary>
    /// Plays the tween forward to hide and in reverse to show. Only the weapon-skill event assigns
    /// m_skillTween, so for other events this does nothing.
    /// </summary>
    public void HidePanel(bool ishide)
    {
        if (m_skillTween != null)
        {
            if (ishide)
            {
                m_skillTween.PlayForward();
            }
            else
            {
                m_skillTween.PlayReverse();
            }
        }
    }

    #region 技能

    void InitSkill()
    {
        LocalPlayer local = GameUtil.GetLocalPlayer();
        if (local == null)
        {
            return;
        }

        uint skillID = 0;
        // When m_initOrSettle is false, no config is read and the skill id stays 0.
        if (m_initOrSettle)
        {
            CfgcopymapScheduleInit copymapScheduleInit = CfgcopymapScheduleInit.Get((int)m_scheduleID);
            int local_career = (int)local.GetProp_Career();
            if (copymapScheduleInit != null)
            {
                if (m_eventID == (int)GameDefine_Globe.SPECIFIC_EVENT.USE_TEMP_WEAPON_SKILL)
                {
                    // eventParam1 rows are read as career and skill id pairs, and the last row
                    // whose first value equals the player's career wins. Rows {1, 101} and {2,
                    // 202} with career 2 give skill 202.
                    for (int p = 0; p < copymapScheduleInit.eventParam1.Length; p++)
                    {
                        if (copymapScheduleInit.eventParam1[p][0] == local_career)
                        {
                            skillID = (uint)copymapScheduleInit.eventParam1[p][1];
                        }
                    }
                    mBtn = rootTransform.FindChild("UIAchor/WeaponSkill/Button").gameObject;
                    m_skillTween = rootTransform.FindChild("UIAchor/WeaponSkill").GetComponent<TweenPosition>();
                }
                else if (m_eventID == (int)GameDefine_Globe.SPECIFIC_EVENT.USE_TEMP_GODDESS_SKILL)
                {
                    // The goddess event takes the first value of the first row as the skill id,
                    // whatever the player's career.
                    skillID = (uint)copymapScheduleInit.eventParam1[0][0];
                    mBtn = rootTransform.FindChild("UIAchor/Skill_Goddess/Button").gameObject;
                }
            }
        }
        
        mBtn.transform.parent.gameObject.SetActive(true);
        UIEventListener btnListener = UIEventListener.Get(mBtn);
        // The skill id is carried on the listener so that OnClick_UseSkill can read it back from
        // the clicked object.
        btnListener.parameter = skillID;

        mMask = mBtn.transform.FindChild("Foreground").GetComponent<UISprite>();
        mIcon = mBtn.transform.FindChild("Background").GetComponent<UISprite>();
        mLock = mBtn.transform.FindChild("Lock").gameObject;

        // The lock covers the button when the __EquipmentIDBegin property is 0 or the skill icon
        // is not shown. Clicking the lock shows the matching text, and the no-weapon text is
        // checked first.
        bool noWeapon = local.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin) == 0;
        bool noCareerWeapon = !local.skills.getShowSkillIcon;

        //显示技能
        mLock.SetActive(noWeapon || noCareerWeapon);
        UIEventListener.Get(mLock).onClick += (GameObject _go) =>
        {
            string contenttext = "";
            if (noWeapon)
            {
                contenttext = TextManager.GetText_S(Locale.TextDef.skill_weapon_limit2);
            }
            else if (noCareerWeapon)
            {
                contenttext = TextManager.GetText_S(Locale.TextDef.skill_weapon_limit);
            }
            //弹出装备武器提示
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, contenttext);
        };
        
        SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillID);
        UIResourPath.SetAllIcon(ResourceType.Skill, mIcon, skillProto.m_baseData.SkillIcon.ToString());
        UIResourPath.SetAllIcon(ResourceType.Skill, mMask, skillProto.m_baseData.SkillIcon.ToString());

        btnListener.onClick += OnClick_UseSkill;

        // An effect left from an earlier call is unloaded before a new one is requested.
        if (mEffect != null)
        {
            Singleton<VFXManager>.Instance.Unload(mEffect);
            mEffect = null;
        }

        // Once loading completes, the effect is parented under the button, moved to the button's
        // layer and scaled by 12.
        VFXManager.Instance.LoadVFX<VFXffect>("ui/vfx_25_93", true, (vfx, orr) =>
        {
            if (vfx != null)
            {
                mEffect = vfx;
                Common.UnityUtils.SetLayerRecursively(mEffect.transform, mBtn.layer, true);
                mEffect.transform.parent = mBtn.transform;
                Common.UnityUtils.Reset(mEffect.transform);

                mEffect.transform.localScale = Vector3.one * 12f;
                mEffect.ResetScale();
            }
        }, mBtn.transform);
    }

    void OnClick_UseSkill(GameObject go)
    {
        UIEventListener btnListener = UIEventListener.Get(go);
        m_skillID = (uint)btnListener.parameter;
        LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
        local.skills.UseSkill(m_skillID);

        mMask.GetComponent<UISprite>().fillAmount = 1;
        // Clearing onClick drops every handler, so the button triggers the skill only once per
        // panel.
        btnListener.onClick = null;

        if (mEffect != null)
        {
            Singleton<VFXManager>.Instance.Unload(mEffect);
            mEffect = null;
        }

        if (m_eventID == (uint)GameDefine_Globe.SPECIFIC_EVENT.USE_TEMP_GODDESS_SKILL)
        {
            GameUtil.SwitchToAutoAttack();
        }
    }

    void Scene_slot_ChangeMap(Database.Cfgmapsetting map)
    {
        LocalPlayer local = GameUtil.GetLocalPlayer();
        if (local == null)
        {
            return;
        }

        // On a map change, the weapon event writes preWeaponSkillLevel back to the wake skill
        // level property before the panel closes.
        if (m_eventID == (int)GameDefine_Globe.SPECIFIC_EVENT.USE_TEMP_WEAPON_SKILL)
        {
            local.props.SetBaseProp<int>(RolebaseAttribute.PubProp_WakeSkillLv, preWeaponSkillLevel);
        }
        Close();
    }

    #endregion

    private Transform anchorTrans;
    private int preWeaponSkillLevel;
    private bool mIsActivePretendSkill;
    private static bool m_initOrSettle = true;
    private static uint m_scheduleID = 0;
    private static uint m_eventID = 0;
    private string mEquipName = "";
    private VFXBase mEffect;

    private UISprite mMask;
    private UISprite mIcon;
    private GameObject mLock;
    private GameObject mBtn;

    private TweenPosition m_skillTween = null;
    private uint m_skillID = 0;
}
