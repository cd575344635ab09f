/*
 * Shows three VIP card slots, filling each from config rows 50001 to 50003, the player's stored
 * expiry attributes and the VipCard operation activity list, and wires a Detail and a Buy button
 * per slot. The layout is built once after resources load. OnStart subscribes to attribute changes
 * so that each change rebuilds every slot and refreshes some other open panels. OnPreDestroy
 * unsubscribes and unloads the per-slot effects held in two three-entry arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OperationActivity;
using Locale;
using Common;
using Welfare;
using UniScene;
using Database;

public class VipCard : UIScene
{
    private UITexture m_title;
    /// <summary>
    /// Expiry attribute per slot, in the same order as m_vipState; CheckLeftTime reads vipTime[i]
    /// for slot i.
    /// </summary>
    private RolebaseAttribute[] vipTime = new RolebaseAttribute[]{RolebaseAttribute.PriProp_Vip1,RolebaseAttribute.PriProp_Vip2,RolebaseAttribute.PriProp_Vip3};
    /// <summary>
    /// Name text per slot, in the same index order as vipTime.
    /// </summary>
    private TextDef[] vipNames = new TextDef[]{TextDef.vip_card1_name,TextDef.vip_card2_name,TextDef.vip_card3_name};
    private GameObject[] m_vipState;
    /// <summary>
    /// Hex colour inserted into an NGUI colour tag in the Name label when the card is active;
    /// defaultColor is used when it is not.
    /// </summary>
    private string activiceColor = "F6E833";
    private string defaultColor = "A6A6A6";
    /// <summary>
    /// Filled by InitVipState; OnClick_Buy searches it for the clicked card's id and does nothing
    /// while it is null.
    /// </summary>
    private List<OperationActivityInfo> m_businessInfo;

    /// <summary>
    /// Buy button effect per slot: LoadVFX replaces an entry and OnPreDestroy unloads whatever
    /// remains.
    /// </summary>
    private VFXffect[] m_vipvfx = new VFXffect[3];
    /// <summary>
    /// Title effect per slot, kept only while that card is active.
    /// </summary>
    private VFXffect[] m_vipvTitleVfx = new VFXffect[3];
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        // The slot objects must be found before InitVipState runs, because it indexes m_vipState.
        m_title = rootTransform.Find("Title").GetComponent<UITexture>();
        LoadTexture(m_title, "Textures/UI/Base_Bg_68");


        // Children Vip1, Vip2 and Vip3 map to slot indices 0, 1 and 2.
        m_vipState = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            m_vipState[i] = rootTransform.Find("Vip" + (i + 1)).gameObject;
        }
        InitVipState();
    }
    protected override void OnStart()
    {
        base.OnStart();

        // Paired with the removal in OnPreDestroy; a C# event keeps the delegate until it is
        // removed, so without that removal rebuilds would still be triggered for this scene.
        Game.Sig.property.slot_AttributeChange_UInt64 += CharacterAttributeChanged;
    }


    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        // Only non-null entries are unloaded; an entry is null when its effect never loaded or was
        // cleared because the card expired.
        for (int i = 0; i < m_vipvTitleVfx.Length; i++)
        {
            if (m_vipvTitleVfx[i] != null)
            {
                VFXManager.Instance.Unload(m_vipvTitleVfx[i]);
            }
        }

        for (int i = 0; i < m_vipvfx.Length; i++)
        {
            if (m_vipvfx[i] != null)
            {
                VFXManager.Instance.Unload(m_vipvfx[i]);
            }
        }
        Game.Sig.property.slot_AttributeChange_UInt64 -= CharacterAttributeChanged;
    }

    //加载纹理方法
    private void LoadTexture(UITexture bgTexture, string path)
    {
        // The texture arrives in the callback. If the target widget is gone or the result is not a
        // Texture2D, the loaded object is unloaded rather than kept.
        TextureLoader.AsyncLoadTexture(path, delegate (UnityEngine.Object retObject)
        {
            Texture2D itemTex = retObject as Texture2D;
            if (bgTexture != null && itemTex != null)
            {
                bgTexture.mainTexture = itemTex;
            }
            else
            {
                TextureLoader.UnloadTexture(ref itemTex);
            }
        }, 0);
    }

    private void InitVipState()
    {
        // Re-read on every rebuild, so a purchase uses the current activity list.
        m_businessInfo = OperationActivityManager.Instance.GetDataByType(OperationActivityType.VipCard);

        for (int i = 0; i < 3; i++)
        {
            GameObject go = m_vipState[i];

            UITexture bg = go.transform.Find("BG").GetComponent<UITexture>();
            // Slot i picks Base_Bg_(64+i): slot 0 loads Base_Bg_64 for the background and
            // Base_Bg_64_3 for the icon.
            LoadTexture(bg, "Textures/UI/Base_Bg_" + (64 + i));

            UITexture icon = go.transform.Find("Icon").GetComponent<UITexture>();
            LoadTexture(icon, "Textures/UI/Base_Bg_" + (64 + i) + "_3");

            // Slot i reads config row i + 50001, so slot 2 reads row 50003.
            int templateId = i + 50001;
            Cfgvip_card_eco eco = Cfgvip_card_eco.Get(templateId);

            int left = 0;
            // left is only meaningful when available is true; otherwise the label shows the card's
            // duration eco.day instead.
            bool available = CheckLeftTime(i, out left);
            string stateColor = available ? activiceColor : defaultColor;
            // The Name label joins the grey card name and the coloured status text with NGUI
            // colour tags, each closed with [-].
            string isAvailable = available ? string.Format(TextManager.GetText_S(TextDef.vip_card_using), left) : string.Format(TextManager.GetText_S(TextDef.vip_card_day_effect), eco.day);

            //卡名    
            go.transform.Find("Name").GetComponent<UILabel>().text = "[A6A6A6]" + TextManager.GetText_S(vipNames[i]) +"[-]["+ stateColor + "]" + isAvailable + "[-]";

            go.transform.Find("Tips").GetComponent<UILabel>().text =string.Format(TextManager.GetText_S(TextDef.vip_card_worth),eco.price);
            //卡描述

            for (int j = 0; j < 3; j++)
            {
                // All three info labels are written each time. A label gets empty text when the
                // card has fewer effect ids than its index or the effect lookup returns null, so
                // text from an earlier rebuild never lingers.
                string message = "";
                if (eco.vip_card_des.Length > j)
                {
                    Cfgvip_card_effect effect = WelfareManager.Instance.GetVipCardEffect(eco.vip_card_des[j]);
                    if (effect != null)
                    {
                        // is_num_show picks the format: 0 shows des as is, 1 inserts Param1, and
                        // any other value inserts (Param1 - 1) * 100 with a percent sign, so a
                        // Param1 of 2 shows "100%".
                        if (effect.is_num_show == 0)
                        {
                            message = effect.des;
                        }
                        else if (effect.is_num_show == 1)
                        {
                            message = string.Format(effect.des, effect.Param1);
                        }
                        else
                        {
                            message = string.Format(effect.des, ((effect.Param1 - 1) * 100) + "%");
                        }
                        go.transform.Find("Info/lab" + j).GetComponent<UILabel>().text = message;
                    }
                    else
                    {
                        go.transform.Find("Info/lab" + j).GetComponent<UILabel>().text = message;
                    }
                }
                else//加个占位置的文本
                {
                    go.transform.Find("Info/lab" + j).GetComponent<UILabel>().text = message;
                }
            }


            go.transform.Find("Detail/label").GetComponent<UILabel>().text = TextManager.GetText_S(TextDef.vip_card_detail);
            // The config row is stored on the button's listener, so the click handlers recover
            // which card was clicked from the button itself.
            UIEventListener.Get(go.transform.Find("Detail").gameObject).parameter = eco;
            UIEventListener.Get(go.transform.Find("Detail").gameObject).onClick = OnClick_Detatil;
            go.transform.Find("Buy/label").GetComponent<UILabel>().text =string.Format(TextManager.GetText_S (TextDef.vip_card_buy),eco.rmb);

            UIEventListener.Get(go.transform.Find("Buy").gameObject).parameter = eco;
            UIEventListener.Get(go.transform.Find("Buy").gameObject).onClick = OnClick_Buy;

            //按钮特效
            LoadVFX("VFX/ui/vfx_25_208", go.transform.Find("Buy/VFX"), go.transform.Find("Buy/bg").GetComponent<UISprite>(), i);
      
            // The title effect follows the current state: it is loaded while the card is active,
            // and unloaded and cleared when it is not. The buy effect is reloaded on every
            // rebuild, and LoadVFX replaces the slot's earlier one.
            if (available)
            {
                LoadTitleVFX("VFX/ui/vfx_25_210", go.transform.Find("VFXTrans"), go.transform.Find("BG").GetComponent<UITexture>(), i);
            }
            else if (m_vipvTitleVfx[i] != null)
            {
                VFXManager.Instance.Unload(m_vipvTitleVfx[i]);
                m_vipvTitleVfx[i] = null;
            }
        }
    }

    private void LoadVFX(string vfxpath,Transform trans,UISprite spri,int index)
    {
        // The transform, sprite and slot index are passed as trailing arguments and read back in
        // the callback as arrobj[0], arrobj[1] and arrobj[2]. The callback first unloads the
        // slot's previous effect, so repeated rebuilds do not stack effects. If this scene has
        // been destroyed, which Unity's null comparison on this detects, the new effect is
        // unloaded instead of attached.
        VFXManager.Instance.LoadVFX<VFXffect>(vfxpath, false, (vfx, arrobj) =>
        {
            //销毁vfx  卸载粒子特效，以防重复调用
            if (m_vipvfx[(int)arrobj[2]] != null)
            {
                VFXManager.Instance.Unload(m_vipvfx[(int)arrobj[2]]);
            }
            if (vfx != null && this != null)
            {
                vfx.transform.parent = arrobj[0] as Transform;
                vfx.transform.SetLayerRecursively((arrobj[0] as Transform).gameObject.layer);
                vfx.transform.localPosition = Vector3.zero;
                vfx.ResetScale();
                // The uniform scale of 80 is applied after ResetScale, so it replaces whatever
                // scale the effect arrived with.
                vfx.transform.localScale = 80 * Vector3.one;
                m_vipvfx[(int)arrobj[2]] = vfx;

                UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, arrobj[1] as UISprite);
            }
            else if (vfx != null)
            {
                VFXManager.Instance.Unload(vfx);
            }
        }, trans, spri, index);
    }

    /// <summary>
    /// Works like LoadVFX, but it fills m_vipvTitleVfx and orders the render queue against the
    /// slot's BG texture instead of a sprite.
    /// </summary>
    private void LoadTitleVFX(string vfxpath, Transform trans, UITexture spri, int index)
    {
        VFXManager.Instance.LoadVFX<VFXffect>(vfxpath, false, (vfx, arrobj) =>
        {
            //销毁vfx  卸载粒子特效，以防重复调用
            if (m_vipvTitleVfx[(int)arrobj[2]] != null)
            {
                VFXManager.Instance.Unload(m_vipvTitleVfx[(int)arrobj[2]]);
            }
            if (vfx != null && this != null)
            {
                vfx.transform.parent = arrobj[0] as Transform;
                vfx.transform.SetLayerRecursively((arrobj[0] as Transform).gameObject.layer);
                vfx.transform.localPosition = Vector3.zero;
                vfx.ResetScale();
                vfx.transform.localScale = 80 * Vector3.one;
                m_vipvTitleVfx[(int)arrobj[2]] = vfx;

                UIVFXRenderQueue.SetUIVFXRenderQueue(vfx, arrobj[1] as UITexture);
            }
            else if (vfx != null)
            {
                VFXManager.Instance.Unload(vfx);
            }
        }, trans, spri, index);
    }

    private bool CheckLeftTime(int type,out int leftDay)
    {
        leftDay = 0;
        // The expiry is stored as a ulong and read as a long; zero means no card was ever set, and
        // the method returns false.
        var endT = (long)PelnoTra.LPersistentData.props.GetBaseProp<ulong>(vipTime[type]);
        if (endT > 0)
        {
            long serverTime = (long)GameTime.GetCurServeTime;
            long left = endT - serverTime;
            if (left <= 0)
            {
                return false;
            }
            else
            {
                // left / 86400 is integer division on a long, so the result is truncated before
                // FloorToInt. For example, left 200000 gives 2, and any positive left below 86400
                // still returns true with 0.
                leftDay = Mathf.FloorToInt(left / 86400);
                return true;
            }
        }

        return false;
    }

    private void OnClick_Detatil(GameObject go)
    {
        Cfgvip_card_eco info = (Cfgvip_card_eco)(UIEventListener.Get(go).parameter);
        VipDetailPanel.Open(info);
    }

    private void OnClick_Buy(GameObject go)
    {
        // The parameter was set in InitVipState.
        Cfgvip_card_eco info = (Cfgvip_card_eco)(UIEventListener.Get(go).parameter);

        if (m_businessInfo == null)
        {
            return;
        }
        Network.Messages.Business business = null;
        // The match is made by the business m_id against the config row id. The first match wins,
        // and with no match no buy request is sent.
        for (int i = 0; i < m_businessInfo.Count; i++)
        {
            if ((long)m_businessInfo[i].business.m_id == info.id)
            {
                business = m_businessInfo[i].business;
                break;
            }
        }

        if (business != null)
        {
            OperationActivityManager.Instance.RequstBuy(business);
        }
    }


    //逻辑处理
    private void CharacterAttributeChanged(PelnoTra.Character character, RolebaseAttribute type, ulong value)
    {
        // Rebuilds every slot on any attribute change, whatever its type or value. It then
        // refreshes the daily, shop and treasure-house panels, but only those the lookup finds.
        InitVipState();
        NewDailyPanel panel = UIManager.Instance.FindUISceneByType<NewDailyPanel>(false);
        if (panel && panel.dailyListPanel != null)
        {
            panel.dailyListPanel.UpdateList();
        }
        NewShopPanel shopPanel = UIManager.Instance.FindUISceneByType<NewShopPanel>(false);
        if (shopPanel && shopPanel.m_SecretShop != null)
        {
            shopPanel.m_SecretShop.UpdateManualRefresh();
        }

        TreasurehousePanel treasurePanel = UIManager.Instance.FindUISceneByType<TreasurehousePanel>(false);
        if(treasurePanel)
        {
            treasurePanel.UpdateVipCard(true);
        }
    }
}
