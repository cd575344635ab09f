/*
 * Plays an unlock presentation for one card. Open stores the Cfgtransform in the static
 * curCardCfg, and 0.1 seconds after the resources load, UnlockGoddess starts loading a background
 * texture and a VFX, both chosen from the card id. Tapping the mask unloads the effect, sends
 * U2GS_UnlockCard, closes the panel, restarts the guide and opens TransformPanel on the same card.
 * The timeout is removed on destroy so it cannot fire afterwards.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class GoddessUnlockShowPanel : UIScene
{
    /// <summary>
    /// Static so that Open can pass the config to the instance created by OpenScene; the mask
    /// handler also reads it.
    /// </summary>
    static Database.Cfgtransform curCardCfg;

    GameObject mask;
    UITexture unlockGoddessBg;
    VFXffect effect;
    Transform vfxRoot;

    TweenAlpha tweenAlpha;
    TweenScale tweenScale;
    bool result;
    /// <summary>
    /// Handle of the delayed UnlockGoddess call, removed in OnPreDestroy.
    /// </summary>
    int timeID;

    static public GoddessUnlockShowPanel Open(Database.Cfgtransform cfg)
    {
        curCardCfg = cfg;
        var panel = Common.UIManager.Instance.FindUISceneByType<GoddessUnlockShowPanel>(false);
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<GoddessUnlockShowPanel>("UI/Panel/Transform/GoddessUnlockShowPanel", true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    protected override void OnUIResLoaded()
    {
        InitComponent();
        BindListener();
        // The callback also checks the panel with Unity's null test before starting the loads.
        timeID = TimerUtil.SetTimeOut(0.1f, () => { if (this != null)UnlockGoddess(); });
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        TimerUtil.RemoveTimeOut(timeID);
    }

    void InitComponent()
    {
        mask = rootTransform.FindChild("Offset/mask").gameObject;
        unlockGoddessBg = rootTransform.FindChild("Offset/goddessPanel/goddessBg").gameObject.GetComponent<UITexture>();
        vfxRoot = rootTransform.FindChild("Offset/vfxPanel").gameObject.GetComponent<Transform>();
        tweenAlpha =unlockGoddessBg.GetComponent<TweenAlpha>();
        tweenScale = unlockGoddessBg.GetComponent<TweenScale>();
    }

    /// <summary>
    /// Folds the card id into 1 to 4: 5 gives 1, 8 gives 4 and 0 also gives 4; a negative id leaves
    /// a negative remainder and takes the default branch. GetUnlockVFV uses the same folding.
    /// </summary>
    string GetTexBgRes(int currCardId)
    {
        currCardId = currCardId % 4 == 0 ? 4 : currCardId % 4;
        switch (currCardId)
        {
            case 1:
                return "Luna_Kind1";
            case 2:
                return "Luna_War1";
            case 3:
                return "Luna_Wisdom1";
            default:
                return "Luna_Night1";
        }
    }

    string GetUnlockVFV(int currCardId)
    {
        currCardId = currCardId % 4 == 0 ? 4 : currCardId % 4;
        switch (currCardId)
        {
            case 1:
                return "ui/vfx_25_76";
            case 2:
                return "ui/vfx_25_77";
            case 3:
                return "ui/vfx_25_78";
            default:
                return "ui/vfx_25_79";
        }
    }

    void BindListener()
    {
        // The effect is unloaded and the message sent before Close; the guide restart and
        // TransformPanel.Open run after the panel is closed.
        UIEventListener.Get(mask).onClick = (GameObject go) =>
        {
            if (effect != null)
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(effect);
                effect = null;
            }
            Network.Messages.U2GS_UnlockCard msg = new Network.Messages.U2GS_UnlockCard();
            msg.m_cardID = (byte)curCardCfg.CardID;
            Network.Networker.Instance.SendMessage(msg);
            Close();

            GuideSys.GuideSysManager.GetInstance().ReStart(this);

            TransformPanel.Open(true, curCardCfg.CardID);

        };
    }

    void UnlockGoddess()
    {
        // The fade and scale tweens play only when a Texture2D arrives and both tweens exist; the
        // texture is kept in m_dynaUsedTextures.
        TextureLoader.AsyncLoadTexture("Textures/UI/" + GetTexBgRes(curCardCfg.CardID), new System.Action<UnityEngine.Object>(retObject =>
        {
            Texture2D htex2d = retObject as Texture2D;
            if (htex2d != null)
            {
                if (unlockGoddessBg != null)
                    unlockGoddessBg.mainTexture = htex2d;

                m_dynaUsedTextures.Add(htex2d);

                if (tweenScale != null && tweenAlpha != null )
                {
                    tweenScale.PlayForward();
                    tweenAlpha.PlayForward();
                }
            }
            else
            {
                TextureLoader.UnloadTexture(ref htex2d);
            }
        }));
        // The effect is unloaded rather than attached when this panel is no longer found or no
        // parent array is passed back. Otherwise it is parented to arrObj[0] at 100 times scale on
        // the UITop layer and kept in effect for the mask handler.
        Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>(GetUnlockVFV(curCardCfg.CardID), true, (vfx_halo, arrObj) =>
        {
            if (vfx_halo == null)
                return;

            var go = Common.UIManager.Instance.FindUISceneByType<GoddessUnlockShowPanel>(false);
            if (go == null)
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(vfx_halo);
                return;
            }

            if (arrObj == null)
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(vfx_halo);
                return;
            }
            Common.UnityUtils.SetLayerRecursively(vfx_halo.transform, UniScene.LayerUtils.UITop, true);
            vfx_halo.transform.SetParent((Transform)arrObj[0]);
            vfx_halo.transform.localPosition = Vector3.zero;
            vfx_halo.transform.localScale = Vector3.one * 100.0f;
            effect = vfx_halo;
        }, vfxRoot);
    }

    /// <summary>
    /// Does nothing when no such panel is open.
    /// </summary>
    public static void Close()
    {
        var panel = Common.UIManager.Instance.FindUISceneByType<GoddessUnlockShowPanel>(false);
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel, true);
        }
    }
}
