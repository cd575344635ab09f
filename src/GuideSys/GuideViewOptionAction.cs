/*
 * Guide step that opens the settings view: once the base step has started and both a root and a
 * target exist, UIAction calls SetViewPanel.Open with this call's overAction, and Refrash adds
 * nothing to the base refresh.
 */
using Common;
using UnityEngine;
namespace GuideSys
{
    /// <summary>
    /// 特殊引导 设置界面 类 
    /// </summary>
    class GuideViewOptionAction : GuideUIAction
    {
        #region 额外的变量

        #endregion
        #region 组件变量

        #endregion

        #region 生命周期方法
        public GuideViewOptionAction(GameObject tipAnim, GuideSysPanel uiPanel, System.Action overAction = null) : base(tipAnim, uiPanel, overAction)
        {
            mGuideActionType = GUIDEACTION.SpecialGuide_ViewOption;
        }


        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, System.Action overAction = null, Database.CfgguideAction cfg = null)
        {
            // The base call receives no overAction, so the finish action goes only to
            // SetViewPanel.Open.
            base.UIAction(target, data, waitingTime);

            if (mIsStartAction == false)
                return;

            if (mRoot == null || target == null)
                return;

            // 打开设置界面
            SetViewPanel.Open(overAction);
        }


        #endregion
        #region 逻辑方法
        #region 回调方法

        #endregion
        #region 私有方法

        public override void Refrash()
        {
            base.Refrash();
            if (mIsStartAction == false)
            { /*如果还不存在动作,则不需要刷新任何信息*/
                return;
            }
        }
        #endregion
        #endregion
    }
}
