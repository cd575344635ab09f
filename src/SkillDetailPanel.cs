/*
 * Shows a popup with one skill's name, level or unlock condition, description and icon, read from
 * the Cfgskill config. Open reuses an existing panel or loads the prefab, and OnOpen then fills
 * the labels. OnOpen places the popup beside the given object, or at screen centre when none is
 * given. Placement uses the background size that InitEvent reads once resources are loaded; while
 * that size is still 0, the popup is placed as if it had no size. Tapping the close button or the
 * background closes the scene.
 */
using Common;
using Database;
using UnityEngine;

class SkillDetailPanel : UIScene
{
    private int m_skillID;
    private int m_width;
    private int m_height;
    private string m_cond;

    /// <summary>
    /// A positive lv makes the description fill in level-specific values. A non-empty cond replaces
    /// the base-level text.
    /// </summary>
    public static SkillDetailPanel Open(int skillID, string cond, GameObject go, int lv = 0)
    {
        SkillDetailPanel menuPanel = UIManager.Instance.FindUISceneByType<SkillDetailPanel>(false);
        if (menuPanel == null)
        {
            menuPanel = UIManager.Instance.OpenScene<SkillDetailPanel>("UI/Panel/SkillPanel/SkillDetailPanel", true, true);
        }
        else
        {
            menuPanel.gameObject.SetActive(true);
        }
        menuPanel.OnOpen(skillID, cond, go, lv);
        return menuPanel;
    }

    public static void Close()
    {
        SkillDetailPanel menuPanel = UIManager.Instance.FindUISceneByType<SkillDetailPanel>(false);
        if (menuPanel != null)
        {
            menuPanel.OnClose(null);
        }
    }

    protected override void OnUIResLoaded()
    {
        InitEvent();
    }

    private void OnOpen(int skillID, string cond, GameObject go, int lv)
    {
        m_cond = cond;

        if (go != null)
        {
            // Dividing the background's pixel size by the UIRoot pixel adjustment gives its size
            // in screen pixels.
            float scale = UIRoot.GetPixelSizeAdjustment(rootGameObject);
            Vector3 radioOffset = UICamera.currentCamera.WorldToScreenPoint(go.transform.position);
            float sx = m_width / scale;
            float sy = m_height / scale;

            // On the right half of the screen the popup goes left of the anchor with an extra
            // 90-pixel gap; otherwise it goes to the right. Example at scale 1, screen width 1280,
            // sx 400: an anchor at x 1000 gives 1000 - 245 = 755, spanning 555 to 955. An anchor
            // at x 200 gives 400, spanning 200 to 600.
            if (radioOffset.x > ScreenTool.width / 2)
            {
                radioOffset.x = radioOffset.x - (sx + 90 / scale) * 0.5f;
            }				
            else
            { 
                radioOffset.x = radioOffset.x + sx * 0.5f;
            }

            radioOffset.y = radioOffset.y - sy * 0.5f;

            // These clamps keep the popup on screen. The right and top clamps run last, so they
            // win when the popup is larger than the screen.
            if (radioOffset.x - sx / 2 < 0)
            {
                radioOffset.x = sx / 2;
            }

            if (radioOffset.x + sx / 2 > ScreenTool.width)
            {
                radioOffset.x = ScreenTool.width - sx / 2;
            }

            if (radioOffset.y - sy / 2 < 0)
            {
                radioOffset.y = sy / 2;
            }

            if (radioOffset.y + sy / 2 > ScreenTool.height)
            {
                radioOffset.y = ScreenTool.height - sy / 2;
            }

            // The z value from WorldToScreenPoint is kept, so the popup lands back at the anchor's
            // depth.
            rootTransform.position = UICamera.currentCamera.ScreenToWorldPoint(radioOffset);
        }
        else
        {
            Vector3 radioOffset = new Vector3(ScreenTool.width * 0.5f, ScreenTool.height * 0.5f, 0.0f);
            rootTransform.position = UICamera.currentCamera.ScreenToWorldPoint(radioOffset);
        }

        m_skillID = skillID;
        // If the id has no config entry, the labels keep whatever the reused panel showed before.
        Cfgskill skillInfo = Cfgskill.Get(m_skillID);

        if (skillInfo != null)
        {
            Transform t = rootTransform.FindChild("Anchor/Name/Label");
            if (t)
            {
                UILabel label = t.GetComponent<UILabel>();
                if (label != null)
                {
                    label.text = skillInfo.SkillName;
                }
            }

            t = rootTransform.FindChild("Anchor/Level/Label");
            if (t)
            {
                UILabel label = t.GetComponent<UILabel>();
                if (label != null)
                {
                    if (string.IsNullOrEmpty(m_cond))
                    {
                        // Without a condition, the level label joins BaseLevel with two localized
                        // strings.
                        label.text = skillInfo.BaseLevel.ToString() + Locale.TextManager.GetText_S(Locale.TextDef.level) + Locale.TextManager.GetText_S(Locale.TextDef.skill_base_level);
                    }
                    else
                    {
                        label.text = m_cond;
                    }
                }
            }

            t = rootTransform.FindChild("Anchor/Desc/Label");
            if (t)
            {
                UILabel label = t.GetComponent<UILabel>();
                if (label != null)
                {
                    // Only this level path treats a SkillInfo of "0" as empty.
                    if (lv > 0)
                    {
                        label.text = SkillPanelLogic.NewReplaceString(skillInfo.SkillInfo == "0" ? "" : skillInfo.SkillInfo, skillInfo.SkillData, lv);
                    }                   
                    else
                    {
                        label.text = skillInfo.SkillInfo;
                    }
                }
            }

            t = rootTransform.FindChild("Anchor/Icon/Icon");
            if (t)
            {
                UISprite sprite = t.GetComponent<UISprite>();
                if (sprite != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, sprite, skillInfo.SkillIcon.ToString());
                }
            }
        }
    }

    private void InitEvent()
    {
        Transform t = rootTransform.FindChild("Anchor/Close");
        if (t)
        {
            UIEventListener uiEvent = UIEventListener.Get(t.gameObject);
            uiEvent.onClick += OnClose;
        }

        t = rootTransform.FindChild("Anchor/Background");
        if (t)
        {
            UIEventListener uiEvent = UIEventListener.Get(t.gameObject);
            uiEvent.onClick += OnClose;
            UISprite sprite = t.GetComponent<UISprite>();
            if (sprite)
            {
                m_width = sprite.width;
                m_height = sprite.height;
            }
        }
    }

    private void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }
}
