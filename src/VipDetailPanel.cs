/*
 * Shows a detail popup for one VIP card config row: its title, background and icon textures, and
 * one row per effect id cloned from a hidden template. Open reuses an existing instance or opens a
 * new one, then calls SetData. Init is called both from SetData and from OnUIResLoaded, but it
 * draws only once resources have loaded and data has been set, so whichever of the two happens
 * last does the drawing.
 */
using System;
using System.Collections.Generic;
using UniScene;
using UnityEngine;
using Common;
using Locale;
using Welfare;
using Staminas;
using Network.Messages;
using Network;
using MyLog;
using Game;
using OperationActivity;
using Database;

public class VipDetailPanel : UIScene
{
    /// <summary>
    /// These four arrays are indexed by info.id - 50001, so config ids 50001 to 50003 map to
    /// entries 0 to 2.
    /// </summary>
    string[] vipNames = new string[]
    { "Base_Bg_64_2", "Base_Bg_65_2", "Base_Bg_66_2" };
    string[] iconName = new string[]
    { "Base_Bg_64_3", "Base_Bg_65_3", "Base_Bg_66_3" };
    string[] CrownName = new string[]
    { "Crown_0", "Crown_1", "Crown_2" };
    string[] BgName = new string[]
    { "Base_Bg_64_1", "Base_Bg_65_1", "Base_Bg_66_1" };

    Transform m_offset;
    UITexture m_icon;
    UITexture m_title;
    UILabel m_detail;
    Transform m_list;
    GameObject m_clone;
    GameObject m_closeBtn;
    Cfgvip_card_eco eco;
    bool setData = false;
    VFXffect m_btnVfx;
    /// <summary>
    /// A panel that is found again is only reactivated before the new data is applied.
    /// </summary>
    public static VipDetailPanel Open(Cfgvip_card_eco info)
    {
        VipDetailPanel panel = UIManager.Instance.FindUISceneByType<VipDetailPanel>(false);
        if (panel == null)
        {
           panel= UIManager.Instance.OpenScene<VipDetailPanel>("UI/Panel/WelfarePanel/VipDetailPanel", false, true);
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        panel.SetData(info);
        return panel;
    }

    public static void Close()
    {
        VipDetailPanel panel = UIManager.Instance.FindUISceneByType<VipDetailPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel, true);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        m_offset = _rootTransform.FindChild("Anchor/Offset");
        m_icon = m_offset.Find("Icon").GetComponent<UITexture>();
        m_title = m_offset.Find("Title").GetComponent<UITexture>();
        m_detail = m_offset.Find("Detail").GetComponent<UILabel>();
        m_list = m_offset.Find("List");
        m_clone = m_offset.Find("List/tmp").gameObject;
        m_closeBtn = m_offset.Find("ButtonClose").gameObject;

        //公共背景
        UITexture texture = m_offset.Find("BG2").GetComponent<UITexture>();
        _LoadTexture(texture, "Base_Bg_92");

        // Covers the case where SetData ran before the resources loaded; otherwise eco is null and
        // Init returns at once.
        Init(eco);

        LoadVFX(m_closeBtn.transform);
    }

    protected override void OnStart()
    {
        base.OnStart();
        m_detail.text = TextManager.GetText_S(TextDef.vip_card_detail);
        // The template row stays hidden; each clone is activated on its own.
        m_clone.SetActive(false);
        UIEventListener.Get(m_closeBtn).onClick = OnClick_Close;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }

    public void SetData(Cfgvip_card_eco info)
    {
        eco = info;
        // This flag, not eco alone, is one of the conditions Init checks before drawing.
        setData = true;
        Init(eco);
    }

    private void Init(Cfgvip_card_eco info)
    {
        if (info == null)
        {
            return;
        }
        // Drawing needs the loaded widgets and real data, and it must skip a panel that has
        // already been closed.
        if (!hasLoaded || !setData || hasClosed)
        {
            return;
        }
        // For example, id 50002 gives index 1, which selects title Base_Bg_65_2, background
        // Base_Bg_65_1, icon Base_Bg_65_3 and sprite Crown_1.
        int index = info.id - 50001;
        _LoadTexture(m_title, vipNames[index]);
        _LoadTexture(m_offset.Find("BG").GetComponent<UITexture>(), BgName[index]);
        _LoadTexture(m_icon, iconName[index]);

        // Each call removes earlier rows under the list before adding new ones.
        for (int c = m_list.childCount - 1; c >= 0; c--)
        {
            // The template child is skipped so later calls can clone it again.
            Transform child = m_list.GetChild(c);
            if (child.gameObject != m_clone)
            {
                NGUITools.Destroy(child.gameObject);
            }
        }
        for (int i = 0; i < info.vip_card_des.Length; i++)
        {
            int Did = info.vip_card_des[i];
            Cfgvip_card_effect effect = WelfareManager.Instance.GetVipCardEffect(Did);
            string message = "";
            if (effect == null)
            {
                return;
            }
            if (effect.is_num_show == 0)
            {
                message += effect.des;
            }
            else if (effect.is_num_show == 1)
            {
                message += string.Format(effect.des, effect.Param1);            
            }
            else
            {
                message += string.Format(effect.des, ((effect.Param1 - 1) * 100) + "%");
            }

            // Each row is cloned from the template under the list, activated, and given the effect
            // text and the crown sprite for this card.
            GameObject line = NGUITools.AddChild(m_list.gameObject, m_clone);
            line.SetActive(true);
            line.GetComponent<UILabel>().text = message;
            line.transform.FindChild("Icon").GetComponent<UISprite>().spriteName = CrownName[index];
        }
    }

    private void _LoadTexture(UITexture bgTexture, string path)
    {
        TextureLoader.AsyncLoadTexture("Textures/UI/" + path, delegate (UnityEngine.Object retObject)
        {
            Texture2D itemTex = retObject as Texture2D;
            if (bgTexture != null && itemTex != null)
            {
                bgTexture.mainTexture = itemTex;
                // Each texture applied is added to m_dynaUsedTextures.
                m_dynaUsedTextures.Add(itemTex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref itemTex);
            }
        }, 0);
    }

    private void LoadVFX(Transform trans)
    {
        // Puts the button effect on the close button. Any earlier m_btnVfx is unloaded first, and
        // the render queue is set against the UISprite on that same transform.
        VFXManager.Instance.LoadVFX<VFXffect>("VFX/ui/vfx_25_208", false, (vfx, arrobj) =>
        {
            //销毁vfx  卸载粒子特效，以防重复调用
            if (m_btnVfx != null)
            {
                VFXManager.Instance.Unload(m_btnVfx);
            }
            if (vfx != null && this != null)
            {
                vfx.transform.parent = arrobj[0] as Transform;
                vfx.transform.SetLayerRecursively((arrobj[0] as Transform).gameObject.layer);
                vfx.transform.localPosition = Vector3.zero;
                vfx.ResetScale();
                vfx.transform.localScale = 80 * Vector3.one;
                m_btnVfx = vfx;

                UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, (arrobj[0] as Transform).GetComponent<UISprite>());
            }
        }, trans);
    }

    private void OnClick_Close(GameObject go)
    {
        Close();
    }
}
