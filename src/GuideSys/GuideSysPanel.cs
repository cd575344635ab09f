/*
 * Runs the guide overlay: one UI scene that keeps one GuideUIAction per GUIDEACTION type and
 * drives these actions from guide config rows. Instance finds or opens the scene, and
 * OnUIResLoaded stores the Anchor and WaitingPanel children. Each IGuideUILayer.GuideUIAction call
 * creates any requested action that is missing, taking its view from under Anchor/UIAction, links
 * the actions, and then runs only the requested ones. The cache stays across guide steps:
 * GuideUIActionFinished and Refrash walk every entry, and OnPreDestroy releases them. Callers use
 * Show to toggle visibility and Wait to toggle the waiting overlay.
 */
using GuideSys;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;

namespace GuideSys
{
    class GuideSysPanel : UIScene, IGuideUILayer, IGuideUIToInternal
    {
        #region 组件变量
        #endregion

        #region 逻辑变量
        /// <summary>
        /// Parent of all action views; Show toggles this object, not the scene root.
        /// </summary>
        GameObject mAchor;//显示panel
        /// <summary>
        /// Waiting overlay; its activeSelf is the only state that GetIsWaiting reads.
        /// </summary>
        GameObject mWaitPanel;//Waitpanel

        /// <summary>
        /// Cache of created actions, with at most one per GUIDEACTION type, because an entry is
        /// only added after GetUIAction finds none of that type.
        /// </summary>
        List<GuideUIAction> mGuideUIActionList = new List<GuideUIAction>();

        /// <summary>
        /// Screen size scaled by UIRoot.pixelSizeAdjustment; the Width and Height getters recompute
        /// it on every read.
        /// </summary>
        int mWidth;
        int mHeight;
        #endregion

        #region 初始方法
        /// <summary>
        /// Reuses an existing panel and reactivates its GameObject in case it was hidden; the
        /// prefab is opened from resources only when no panel is found. Either way the scene is
        /// returned as the layer interface.
        /// </summary>
        public static IGuideUILayer Instance()
        {
            GuideSysPanel panel = UIManager.Instance.FindUISceneByType<GuideSysPanel>(false);
            if (panel == null)
                panel = UIManager.Instance.OpenScene<GuideSysPanel>("UI/Panel/Guide/GuideSysPanel", false);
            else
            {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }

        protected override void OnUIResLoaded()
        {
            // 重置分辨率
            UIRoot uiroot = UIManager.Instance.root.GetComponent<UIRoot>();
            mHeight = (int)(uiroot.pixelSizeAdjustment * ScreenTool.height);
            mWidth = (int)(uiroot.pixelSizeAdjustment * ScreenTool.width);

            // Show falls back to a lookup on transform if this field is still null.
            mAchor = rootTransform.FindChild("Anchor").gameObject;

            // Wait and GetIsWaiting use this field directly, so OnUIResLoaded must have run before
            // either is called.
            mWaitPanel = rootTransform.FindChild("WaitingPanel").gameObject;

        }

        protected override void OnStart()
        {
            // The true argument includes inactive children, so action views that are enabled later
            // are already on the UITop layer.
            Transform[] trans = gameObject.GetComponentsInChildren<Transform>(true);
            if(trans!=null)
            {
                foreach (var item in trans)
                {
                    item.gameObject.layer = LayerUtils.UITop;
                }
            }
        }

        protected override void OnPreDestroy()
        {
            if (mGuideUIActionList.Count > 0)
            {
                for (int i = 0; i < mGuideUIActionList.Count; i++)
                {
                    if (mGuideUIActionList[i] != null)
                    {
                        // Releases each cached action and skips null slots.
                        mGuideUIActionList[i].Release();
                    }
                }
            }
        }
        #endregion

        #region 逻辑实现
        /// <summary>
        /// A null or empty list means no type was requested, so the result is false.
        /// </summary>
        private bool HavedType(GUIDEACTION type,List<GUIDEACTION> allType)
        {
            if(allType == null)
            {
                return false;
            }
            if (allType.Count == 0)
                return false;
            return allType.Contains(type);
        }

        /// <summary>
        /// Linear scan of the cache that returns true at the first entry of that type.
        /// </summary>
        private bool HavedUIAction(GUIDEACTION type)
        {
            if (mGuideUIActionList.Count == 0)
                return false;
            for (int i = 0; i < mGuideUIActionList.Count; i++)
            {
                if (mGuideUIActionList[i].GuideActionType == type)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the cached action of the type, or null; callers take null as the cue to
        /// construct one.
        /// </summary>
        private GuideUIAction GetUIAction(GUIDEACTION type)
        {
            if (mGuideUIActionList.Count == 0)
                return null;
            for (int i = 0; i < mGuideUIActionList.Count; i++)
            {
                if (mGuideUIActionList[i].GuideActionType == type)
                    return mGuideUIActionList[i];
            }
            return null;
        }
        #endregion

        #region 接口实现
        #region IGuideUILayer
        /// <summary>
        /// Each requested type is created on first use and reused after that. Mask is handled first
        /// so that its close callback exists when later actions are built in the same call.
        /// </summary>
        void IGuideUILayer.GuideUIAction(BoxCollider target, List<GUIDEACTION> type, Database.CfgguideAction cfg, float waitingTime, Action finishAction, eGuideSpecialLocation special)
        {
            //设置显示层
            if (gameObject.layer == LayerUtils.UI)
            {
                // Switches only when the panel is still on the plain UI layer, then relayers every
                // child recursively the same way OnStart does.
                gameObject.layer = LayerUtils.UITop;
                Transform[] trans = gameObject.GetComponentsInChildren<Transform>(true);
                if (trans != null)
                {
                    foreach (var item in trans)
                    {
                        item.gameObject.layer = LayerUtils.UITop;
                    }
                }
            }
            #region 获取引导表信息
            string content = cfg.content;
            string resControl = cfg.resControl;
            #endregion

            // Stays null unless Mask is requested. Constructors receive the value it holds at
            // creation, so a cached action keeps the callback from the call that created it.
            Action finishcallBack = null;
            if (HavedType(GUIDEACTION.Mask, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.Mask);
                if (action == null)
                {
                    action = new GuideMaskingAction(rootTransform.FindChild("Anchor/UIAction/Masking").gameObject, this);                    
                    this.mGuideUIActionList.Add(action);
                }
                finishcallBack=new Action(() =>
                {
                    action.Close();
                });
                // Mask reparses resControl whether it is new or reused.
                action.AnalyzeRes(resControl);
            }

            if (HavedType(GUIDEACTION.DialogBox, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.DialogBox);
                // DialogBox is built without a target check and is never given AnalyzeRes here.
                if (action == null) {action = new GuideDiaBoxAction(rootTransform.FindChild("Anchor/UIAction/DialogBox").gameObject, this, finishcallBack);
                    this.mGuideUIActionList.Add(action);
                }
            }
            if (HavedType(GUIDEACTION.SpecialDialogBox, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.SpecialDialogBox);
                // This type and the next three are constructed only when a target collider exists;
                // with a null target and no cached instance, the type does not run.
                if (action == null&&target!=null)
                {
                    action = new GuideSpecDiaBoxAction(rootTransform.FindChild("Anchor/UIAction/SpecialDialogBox").gameObject, this, finishcallBack);
                    this.mGuideUIActionList.Add(action);
                }
            }
            if (HavedType(GUIDEACTION.MenuFunctionOpen, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.MenuFunctionOpen);
                if (action==null&&target!=null) {
                    // On creation resControl goes to the constructor; a reused instance parses it
                    // through AnalyzeRes instead.
                    action = new GuideFunctionOpenAction(rootTransform.FindChild("Anchor/UIAction/MenuOpen").gameObject, this, finishcallBack, resControl);
                    this.mGuideUIActionList.Add(action);
                }
                else if (action != null)
                {
                    action.AnalyzeRes(resControl);
                }
            }
            if (HavedType(GUIDEACTION.TipAnim, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.TipAnim);
                if (action == null && target != null)
                {
                    // This constructor takes no resControl, so a new instance runs this step with
                    // its default scale 1 and offset 0; only a reused instance calls AnalyzeRes.
                    action = new GuideTipAnimAction(rootTransform.FindChild("Anchor/UIAction/TipAnim").gameObject, this, finishcallBack);
                    this.mGuideUIActionList.Add(action);
                }
                else if (action!=null)
                {
                    action.AnalyzeRes(resControl);
                }
            }
            if(HavedType(GUIDEACTION.FuncUnLockAnim,type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.FuncUnLockAnim);
                if (action == null && target != null)
                {
                    action=new GuideFuncUnLockAnimAction(rootTransform.FindChild("Anchor/UIAction/UnLockFunction").gameObject,this, finishcallBack, resControl);
                    this.mGuideUIActionList.Add(action);
                }
                else if(action!=null)
                {
                    action.AnalyzeRes(resControl);
                }

            }
            if (HavedType(GUIDEACTION.ArrowTip, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.ArrowTip);
                // ArrowTip, Cutline, ViewOption and FingerTip are created even when the target is
                // null.
                if (action == null)
                {
                    action = new GuideArrowTipAction(rootTransform.FindChild("Anchor/UIAction/ArrowTip").gameObject, this, finishcallBack, resControl);
                    this.mGuideUIActionList.Add(action);
                }
                else
                {
                    action.AnalyzeRes(resControl);
                }
            }
            if (HavedType(GUIDEACTION.Cutline,type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.Cutline);
                if(action==null)
                {
                    action = new GuideCutlineAction(rootTransform.FindChild("Anchor/UIAction/Cutline").gameObject, this, finishcallBack);
                    this.mGuideUIActionList.Add(action);
                }
                else
                {
                    action.AnalyzeRes(resControl);
                }
            }
            if (HavedType(GUIDEACTION.SpecialGuide_ViewOption, type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.SpecialGuide_ViewOption);
                if (action == null)
                {
                    action = new GuideViewOptionAction(rootTransform.FindChild("Anchor/UIAction/ViewOption").gameObject, this, finishcallBack);
                    this.mGuideUIActionList.Add(action);
                }
                else
                {
                    action.AnalyzeRes(resControl);
                }
            }
            if(HavedType(GUIDEACTION.FingerTip,type))
            {
                GuideUIAction action = GetUIAction(GUIDEACTION.FingerTip);
                if (action == null)
                {
                    action = new GuideFingerTipAction(rootTransform.FindChild("Anchor/UIAction/FingerTip").gameObject, this, finishcallBack);
                    this.mGuideUIActionList.Add(action);
                }
                else
                {
                    action.AnalyzeRes(resControl);
                }
            }

            // Runs only the cached actions whose type is in this request, in the order they were
            // first added; the other actions keep their previous state.
            if (mGuideUIActionList.Count > 0)
            {
                for (int i = 0; i < mGuideUIActionList.Count; i++)
                {
                    if (mGuideUIActionList[i] != null && HavedType(mGuideUIActionList[i].GuideActionType, type))
                    {
                        //动作之间的链接
                        UIActionLink(mGuideUIActionList[i], type);

                        //特殊情况处理
                        if (mGuideUIActionList[i].GuideActionType == GUIDEACTION.SpecialDialogBox)
                        {
                            // SpecialDialogBox is the only type cast to its concrete class here,
                            // so that it receives the special location before UIAction runs.
                            GuideSpecDiaBoxAction ga = (GuideSpecDiaBoxAction)mGuideUIActionList[i];
                            ga.GuideSpecialLocation = special;
                        }

                        // Every run action gets the same target, content text, wait time, finish
                        // action and config row.
                        mGuideUIActionList[i].UIAction(target, content, waitingTime, finishAction, cfg);
                    }
                }
            }
        }

        /// <summary>
        /// Closes every cached action but keeps it in the list so later steps can reuse it.
        /// </summary>
        void IGuideUILayer.GuideUIActionFinished()
        {
            if (mGuideUIActionList.Count == 0)
                return;
            for (int i = 0; i < mGuideUIActionList.Count; i++)
            {
                mGuideUIActionList[i].Close();
            }
        }

        bool IGuideUILayer.GuideUIActionIsWaiting()
        {
            // Always reports false, whatever the state of the waiting panel.
            return false;
        }

        bool IGuideUILayer.Show(bool isShow)
        {
            // When the scene root is already destroyed, clears the manager's layer reference and
            // returns false.
            if (rootGameObject == null)
            {/*如果已经被销毁*/
                GuideSysManager.GetInstanceInner().SetGuideUILayer(null);
                return false; ;
            }
            if (mAchor == null)
            {
                // Falls back to looking up Anchor when OnUIResLoaded has not set it.
                mAchor = transform.FindChild("Anchor").gameObject;
            }
            if (mAchor != null)
            {
                mAchor.SetActive(isShow);
            }
            return true;
        }

        void IGuideUILayer.Refrash()
        {
            if (mGuideUIActionList.Count > 0)
            {
                for (int i = 0; i < mGuideUIActionList.Count; i++)
                {
                    if (mGuideUIActionList[i] != null)
                    {
                        mGuideUIActionList[i].Refrash();
                    }
                }
            }
        }

        void IGuideUILayer.Wait(bool value)
        {
            mWaitPanel.SetActive(value);
        }

        bool IGuideUILayer.GetIsWaiting()
        {
            return mWaitPanel.activeSelf;
        }

        /// <summary>
        /// Closes whichever GuideSysPanel the UI manager finds and does nothing when none exists.
        /// </summary>
        void IGuideUILayer.Close()
        {
            GuideSysPanel panel = UIManager.Instance.FindUISceneByType<GuideSysPanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel);
        }


        #endregion
        #region IGuideUIToInternal

        /// <summary>
        /// Hands out a List&lt;T&gt;.Enumerator over the live cache; adding actions while a caller
        /// enumerates makes its next MoveNext throw.
        /// </summary>
        List<GuideUIAction>.Enumerator IGuideUIToInternal.GetUIAction()
        {
            return mGuideUIActionList.GetEnumerator();
        }
        #endregion
        #endregion

        #region 私有方法

        /// <summary>
        /// Only an ArrowTip links: every cached Mask that is also in this request gets the arrow's
        /// Twinkle as its mouse-down action.
        /// </summary>
        private void UIActionLink(GuideUIAction guideAction, List<GUIDEACTION> types)
        {
            if (guideAction.GuideActionType == GUIDEACTION.ArrowTip)
            {
                for (int i = 0; i < mGuideUIActionList.Count; i++)
                {
                    if (mGuideUIActionList[i] != null && HavedType(mGuideUIActionList[i].GuideActionType, types) && mGuideUIActionList[i].GuideActionType == GUIDEACTION.Mask)
                    {
                        GuideArrowTipAction arrow = (GuideArrowTipAction)guideAction;
                        mGuideUIActionList[i].SetMouseDownAction(arrow.Twinkle);
                    }
                }
            }
        }
        #endregion

        #region 属性public  set get
        public int Width
        {
            get { 
                // 重置分辨率
                UIRoot uiroot = UIManager.Instance.root.GetComponent<UIRoot>();
                // Recomputed on every read; for example, pixelSizeAdjustment 0.5 and a ScreenTool
                // width of 1920 give 960, and the int cast drops any fraction.
                mWidth = (int)(uiroot.pixelSizeAdjustment * ScreenTool.width);
               return mWidth;
           }
        }
        public int Height
        {
            get {
                // 重置分辨率
                UIRoot uiroot = UIManager.Instance.root.GetComponent<UIRoot>();
                mHeight = (int)(uiroot.pixelSizeAdjustment * ScreenTool.height);
                return mHeight;
            }
        }
        #endregion
    }
}
