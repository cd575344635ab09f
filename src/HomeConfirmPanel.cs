/*
 * Shows a confirmation popup with a description, a list of conditions each marked as met or not,
 * and OK and Cancel buttons that report the choice through an optional callback. OpenWith stores
 * the text, lists and callback on the panel. If the UI is already loaded it redraws at once;
 * otherwise OnUIResLoaded draws the stored values when loading finishes. UpdateCondition reuses
 * the rows under SpLine, clones more when the list is longer, and hides any left over.
 */
using UnityEngine;
using Network;
using Network.Messages;
using System.Collections.Generic;
using Common;

//家具，种子装备确认界面
public class HomeConfirmPanel : UIScene {
    public delegate void CallbackDelegate(bool isOk);                       //回调委托
    UILabel lblDesc;                                                        //描述
    string strDesc;                                                         //描述
    Transform transItemRoot;                                                //物品父节点
    UISprite spTxtBg;
    List<string> listCondition;                                             //条件列表（购买或种植条件）
    List<bool> listConditionOk;                                             //条件列表（购买或种植条件）
    CallbackDelegate callback;                                              //点击ok的回调

    /// <summary>
    /// Reuses an existing panel by reactivating it, so a new call replaces the previous content and
    /// callback.
    /// </summary>
    public static HomeConfirmPanel Open() {
        HomeConfirmPanel panel = UIManager.Instance.FindUISceneByType<HomeConfirmPanel>(false);
        if (panel == null) {
            //新开窗口
            panel = UIManager.Instance.OpenScene<HomeConfirmPanel>("UI/Panel/Home/HomeConfirmPanel", true, true);
        } else {
            //已开启窗口
            panel.gameObject.SetActive(true);
        }

        return panel;
    }

    //打开自身
    public static HomeConfirmPanel OpenWith(string desc, List<string> _listCondition, List<bool> _listConditionOk, CallbackDelegate _callback = null) {
        HomeConfirmPanel panel = Open();
        panel.callback = _callback;
        panel.strDesc = desc;
        panel.listCondition = _listCondition;
        panel.listConditionOk = _listConditionOk;
        //重新设置条件列表
        if (panel.hasLoaded) {
            panel.lblDesc.text = panel.strDesc;
            panel.UpdateCondition();
        }
        return panel;
    }

    protected override void OnUIResLoaded() {

        UIEventListener.Get(rootTransform.Find("BtnOk").gameObject).onClick += BtnOkHandler;                     //确认按钮的点击
        UIEventListener.Get(rootTransform.Find("BtnNo").gameObject).onClick += BtnCancelHandler;                 //取消按钮的点击

        lblDesc = rootTransform.FindChild("LblDesc").GetComponent<UILabel>();
        spTxtBg = rootTransform.FindChild("SpTxtBg").GetComponent<UISprite>();
        transItemRoot = rootTransform.FindChild("SpLine");
        lblDesc.text = strDesc;                                                                                  //设置描述

        //设置条件列表
        UpdateCondition();
    }

    /// <summary>
    /// Row i is SpLine's child i; rows are filled in order and none are removed.
    /// </summary>
    void UpdateCondition() {
        if (listCondition == null) {
            return;
        }
        Transform tsItem = transItemRoot.FindChild("NeedItem");
        for (int i = 0; i < listCondition.Count; i++) {
            Debug.LogError(listCondition[i] + listConditionOk[i]);
            // Past the existing children, a new row is cloned from the row just handled and placed
            // 32 units lower; row 3 gets y = -116.
            if (i >= transItemRoot.childCount) {                                                  //克隆物体创建
                GameObject go = GameObject.Instantiate(tsItem.gameObject) as GameObject;
                tsItem = go.transform;
                tsItem.parent = transItemRoot;//需求列表parent，ParentTransform;
                tsItem.localScale = Vector3.one;
                tsItem.localPosition = new Vector3(-139, -32 * i - 20, 0);
            } else {
                tsItem = transItemRoot.GetChild(i);
            }
            tsItem.gameObject.SetActive(true);
            UILabel lblName = tsItem.FindChild("Lbl").GetComponent<UILabel>();
            lblName.text = listCondition[i];                                                      //设置需求描述
            tsItem.FindChild("SpOK").gameObject.SetActive(listConditionOk[i]);                      //设置是否满足需求
            tsItem.FindChild("SpNO").gameObject.SetActive(!listConditionOk[i]);                     //设置是否满足需求            
        }

        // Rows left over from a longer earlier list are hidden rather than destroyed, so later
        // calls can reuse them.
        for (int i = listCondition.Count; i < transItemRoot.childCount; i++) {
            transItemRoot.GetChild(i).gameObject.SetActive(false);
        }

        // The background grows 32 units per condition over a base of 160; three conditions give
        // 256.
        spTxtBg.height = listCondition.Count * 32 + 160;                                                        //调整蓝底尺寸
    }

    void BtnOkHandler(GameObject go) {
        // The callback is cleared after its one call, so a reopened panel with no new callback
        // reports nothing; only these two buttons ever invoke it.
        if (callback != null) {
            callback.Invoke(true);                                                                              //OK回调
            callback = null;
        }
        UIManager.Instance.CloseScene(this);
    }

    void BtnCancelHandler(GameObject go) {
        if (callback != null) {
            callback.Invoke(false);                                                                             //取消回调
            callback = null;
        }
        UIManager.Instance.CloseScene(this);
    }

}
