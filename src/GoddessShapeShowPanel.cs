/*
 * Shows up to three 3D forms of one card side by side from a WakeInfo, and lets the player switch
 * to an unlocked form or unlock a new one. Open stores the info in the static mInfo before opening
 * or reactivating the panel. OnUIResLoaded binds the drag areas, runs Init with model loading and
 * zeroes TransformPanel's model scale. Init can be called again with new info to refresh labels
 * and buttons without reloading models, and the static Close restores TransformPanel's scale to
 * one.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class GoddessShapeShowPanel:UIScene {

    /// <summary>
    /// Slot arrays indexed 0 to 2; slot i shows the Cfgtransform row with state i + 1.
    /// </summary>
    Transform[] modelsParent=new Transform[3];
    Transform[] models=new Transform[3];
    Animation[] anims=new Animation[3];
    Vector3[] modelPos = new Vector3[3]{new Vector3(0, -130, 1000), new Vector3(0, -130, 1000), new Vector3(0, -130, 1000)};
    /// <summary>
    /// Static so that Open can hand the info to the instance before its resources load;
    /// ClickChangeBtn and ClickActiveBtn also compare against it.
    /// </summary>
    static Network.Messages.WakeInfo mInfo;
    GameObject mask;
    static UIEventListener.VoidDelegate dei;

    static public GoddessShapeShowPanel Open(Network.Messages.WakeInfo info)
    {
        mInfo = info;
        var panel = Common.UIManager.Instance.FindUISceneByType<GoddessShapeShowPanel>(false);
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<GoddessShapeShowPanel>("UI/Panel/Transform/GoddessShapeShowPanel", false);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    protected override void OnUIResLoaded() {
        InitComponent();
        BindListener();
        Init(mInfo,true);
        //to set tab 4's ModelRoot scale to 0
        TransformPanel panel = null;
        panel = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
        if (panel)
        {
            panel.SetModelScale(Vector3.zero);
        }
	}

    void InitComponent()
    {
        mask = rootTransform.FindChild("Offset/mask").gameObject;
        modelsParent[0] = rootTransform.FindChild("Offset/ModelDragArea_1");
        modelsParent[1] = rootTransform.FindChild("Offset/ModelDragArea_2");
        modelsParent[2] = rootTransform.FindChild("Offset/ModelDragArea_3");
    }

    void BindListener()
    {
        UIEventListener.Get(mask).onClick = (GameObject go) => { Close(); };
        for (int i = 0; i < modelsParent.Length; i++)
            UIEventListener.Get(modelsParent[i].gameObject).onDrag = OnDrag_whirl;
    }

    /// <summary>
    /// Each drag area turns only its own model around the y axis by the horizontal drag; a slot
    /// whose model has not loaded yet is ignored.
    /// </summary>
    void OnDrag_whirl(GameObject go, Vector2 delta)
    {
        if (go == modelsParent[0].gameObject && models[0] != null) models[0].Rotate(0, -delta.x, 0);
        else if(go == modelsParent[1].gameObject && models[1] != null)models[1].Rotate(0, -delta.x, 0);
        if (go == modelsParent[2].gameObject && models[2] != null) models[2].Rotate(0, -delta.x, 0);
    }
    /// <summary>
    /// Maps 1 to 3 to Roman numerals for the lock label; any other number gives an empty string.
    /// </summary>
    string GetNumStr(int num)
    {
        string roman = "";
        switch (num)
        {
            case 1:
                roman = "I";
                break;
            case 2:
                roman = "II";
                break;
            case 3:
                roman = "III";
                break;
            default: break;
        }
        return roman;
    }
    /// <summary>
    /// Both click handlers skip the form that is already current; they send the card id and the
    /// button's stateMax, each cast to byte.
    /// </summary>
    void ClickChangeBtn(GameObject btn)
    {
        var cfg = Common.UICustomDataHolder.Get(btn).data as Database.Cfgtransform;
        if (cfg == null) return;
        if (mInfo.m_curState == cfg.stateMax) return;
        Network.Messages.U2GS_ChangeState msg = new Network.Messages.U2GS_ChangeState();
        msg.m_cardID = (byte)cfg.CardID;
        msg.m_state = (byte)cfg.stateMax;
        Network.Networker.Instance.SendMessage(msg);
    }
    void ClickActiveBtn(GameObject btn)
    {
        var cfg = Common.UICustomDataHolder.Get(btn).data as Database.Cfgtransform;
        if (cfg == null) return;
        if (mInfo.m_curState == cfg.stateMax) return;
        Network.Messages.U2GS_UnlockState msg = new Network.Messages.U2GS_UnlockState();
        msg.m_cardID = (byte)cfg.CardID;
        msg.m_state = (byte)cfg.stateMax;
        Network.Networker.Instance.SendMessage(msg);
    }
    /// <summary>
    /// A slot with no config row is left as it is. The model path uses Model[stateMax - 1], so
    /// stateMax must be at least 1 and within Model. Example: level 30, cfg.Level 20,
    /// unlockStateMax 1 and stateMax 2 give canActive false and isCanUnLock true, so only activeBtn
    /// shows and the label is hidden; below level 20 both flags are false and the lock label shows.
    /// </summary>
    public void Init(Network.Messages.WakeInfo info, bool isLoadModel = false)
    {
        mInfo = info;
        if (mInfo == null) return;
        for (int i = 0; i < modelsParent.Length; i++)
        {
            var cfg = Database.Cfgtransform.Get(mInfo.m_cardID, i + 1);
            if (cfg != null)
            {
                if (isLoadModel)
                {
                    //加载当前形象
                    string path = "Prefab/role/monster/" + cfg.Model[cfg.stateMax - 1];
                    // "\\\\" is two backslash characters, so each doubled backslash in the
                    // configured path becomes one slash.
                    path = path.Replace("\\\\", "/");
                    LoadModel(i, path);
                }
                bool isNow = mInfo.m_curState == cfg.stateMax ? true : false;
                bool canActive = (mInfo.m_level >= cfg.Level && mInfo.m_unlockStateMax >= cfg.stateMax) ? true : false;
                bool isCanUnLock = (mInfo.m_level >= cfg.Level && mInfo.m_unlockStateMax < cfg.stateMax) ? true : false;
                
                var stateLable = modelsParent[i].Find("state").GetComponent<UILabel>();
                stateLable.text = isNow ? "当前形态" : string.Format("女神{0}级解锁形态{1}", cfg.Level, GetNumStr(cfg.stateMax));
             
                // The label shows for the current form or for a form still locked by level;
                // whenever a change or unlock button is offered, the label is hidden.
                stateLable.gameObject.SetActive(isNow || (!isCanUnLock && !canActive));
                stateLable.gameObject.transform.Find("group_now").gameObject.SetActive(isNow);
                stateLable.gameObject.transform.Find("group_lock").gameObject.SetActive(!isNow);

                GameObject changeBtn = modelsParent[i].Find("changeBtn").gameObject;
                // canActive and isCanUnLock differ in their unlockStateMax test, so at most one of
                // the two buttons is visible.
                changeBtn.SetActive(isNow ? false : canActive);
                Common.UICustomDataHolder.Get(changeBtn).data = cfg;
                UIEventListener.Get(changeBtn).onClick = ClickChangeBtn;

                GameObject activeBtn = modelsParent[i].Find("activeBtn").gameObject;
                activeBtn.SetActive(isNow ? false : isCanUnLock);
                Common.UICustomDataHolder.Get(activeBtn).data = cfg;
                UIEventListener.Get(activeBtn).onClick = ClickActiveBtn;
            }
        }
       
    }
    /// <summary>
    /// The callback checks the panel with Unity's overloaded null test; if the panel was destroyed
    /// during the load, the loaded model is unloaded instead of attached.
    /// </summary>
    void LoadModel(int index, string path)
    {
        UniScene.GameAssetsLoader.LoadModelFromFileAsync(path, (objHandler) =>
        {
            if (!objHandler) return;
            if (this != null)
            {
                models[index] = objHandler;
                models[index].parent = modelsParent[index];
                Common.UnityUtils.SetLayerRecursively(models[index], UniScene.LayerUtils.UIRole, true);
                models[index].localScale = Vector3.one * 40;
                models[index].localPosition = modelPos[index];
                models[index].localRotation = Quaternion.Euler(0, 177, 0);
                anims[index] = models[index].GetComponent<Animation>();
                PlayModelIdle(index);
            }
            else
                UniScene.GameAssetsLoader.Unload(ref objHandler);
        });
    }

    /// <summary>
    /// Models without an Animation component get no idle animation.
    /// </summary>
    void PlayModelIdle(int index)
    {
        if (anims[index] != null)
        {
            anims[index].Play("idle");
            anims[index]["idle"].wrapMode = WrapMode.Loop;
        }
    }

    /// <summary>
    /// Restores TransformPanel's model scale even when this panel was not found.
    /// </summary>
    public static void Close()
    {
        var panel = Common.UIManager.Instance.FindUISceneByType<GoddessShapeShowPanel>(false);
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel, true);
        }
        TransformPanel tp = null;
        tp = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
        if (tp)
        {
            tp.SetModelScale(Vector3.one);
        }
    }
}
