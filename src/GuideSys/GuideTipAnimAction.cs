/*
 * Draws four corner sprites around a target's bounds as an animated frame. The constructor finds
 * the lt, lb, rt and rb sprites and sizes each one 32 by 32. AnalyzeRes reads scale and offset
 * settings from the resControl string. UIAction then places the corners around the target size and
 * center held by the base class, and points each corner's TweenPosition outward from where it was
 * placed.
 */
using Common;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
namespace GuideSys
{
    class GuideTipAnimAction : GuideUIAction
    {
        #region 额外的变量
        /// <summary>
        /// Corner scale and extra outward travel; AnalyzeRes resets them to 1 and 0 on every call
        /// before parsing.
        /// </summary>
        float mScaleValue = 1.0f;
        float mOffsetValue = 0;
        #endregion
        #region 组件变量
        UISprite mLT;
        UISprite mLB;
        UISprite mRT;
        UISprite mRB;
        #endregion

        public GuideTipAnimAction(GameObject tipAnim,GuideSysPanel uiPanel,System.Action overAction = null) : base(tipAnim, uiPanel, overAction)
        {
            this.mGuideActionType = GUIDEACTION.TipAnim;

            mLT = GameUtil.GetComponent<UISprite>(mRoot, "lt");
            mLB = GameUtil.GetComponent<UISprite>(mRoot, "lb");
            mRT = GameUtil.GetComponent<UISprite>(mRoot, "rt");
            mRB = GameUtil.GetComponent<UISprite>(mRoot, "rb");

            int size = 32;
            mLT.width = size;
            mLT.height = size;
            mLB.width = size;
            mLB.height = size;
            mRT.width = size;
            mRT.height = size;
            mRB.width = size;
            mRB.height = size;
        }

        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, System.Action overAction = null, Database.CfgguideAction cfg = null)
        {
            // The base call receives neither overAction nor cfg; cfg is stored separately below.
            base.UIAction(target, data, waitingTime);

            // Nothing is positioned unless the base has marked the action as started.
            if (mIsStartAction == false)
                return;

            if (mRoot == null || target == null)
                return;

            mCfg = cfg;

            // 往外的偏移位置
            float offset = -8f - mOffsetValue;
            // 长宽的偏移值
            int boxOffset = 15;

            // The box grows by 15 beyond the target; for example, a 100 by 50 target gives 115 by
            // 65 before any box_modification.
            int width = mTargetWidth + boxOffset;
            int height = mTargetHeight + boxOffset;

            // box_modification applies only when it has exactly two entries, width first, then
            // height.
            if (mCfg != null && mCfg.box_modification != null && mCfg.box_modification.Length == 2)
            {
                width = width + (int)mCfg.box_modification[0];
                height = height + (int)mCfg.box_modification[1];
            }

            Vector3 screen = mScaleValue * Vector3.one;
            mLT.transform.localScale = screen;
            mLB.transform.localScale = screen;
            mRT.transform.localScale = screen;
            mRB.transform.localScale = screen;

            // 位置设置
            mLT.transform.localPosition = new Vector3(-width / 2, height / 2, 0);
            // Halving uses int division, which truncates toward zero, so a 115 by 65 box puts the
            // corners at x ±57 and y ±32, for example LB at (-57, -32).
            mLB.transform.localPosition = new Vector3(-width / 2, -height / 2, 0);
            mRT.transform.localPosition = new Vector3(width / 2, height / 2, 0);
            mRB.transform.localPosition = new Vector3(width / 2, -height / 2, 0);

            // 设置中心位置
            if (mCfg != null && mCfg.box_offset != null && mCfg.box_offset.Length == 2)
            {
                // When box_offset has exactly two entries, it shifts the frame's center by x and
                // y.
                mRoot.transform.localPosition = new Vector3(mTargetCenter.x + mCfg.box_offset[0], mTargetCenter.y + mCfg.box_offset[1], mTargetCenter.z);
            }
            else
            {
                mRoot.transform.localPosition = mTargetCenter;
            }

            // offset is -8 minus mOffsetValue, so subtracting it lengthens each corner vector.
            // With an offset value of 0, LT at (-57, 32) has a length of about 65.4 and tweens
            // along the same direction to about 73.4, which is 8 units outward.
            mLT.GetComponent<TweenPosition>().to = (mLT.transform.localPosition.magnitude - offset) * mLT.transform.localPosition.normalized;
            // Both ends are in the corner's local space, so each tween runs from the placed corner
            // outward along the line from the frame center.
            mLT.GetComponent<TweenPosition>().from = mLT.transform.localPosition;
            mLB.GetComponent<TweenPosition>().to = (mLB.transform.localPosition.magnitude - offset) * mLB.transform.localPosition.normalized;
            mLB.GetComponent<TweenPosition>().from = mLB.transform.localPosition;
            mRT.GetComponent<TweenPosition>().to = (mRT.transform.localPosition.magnitude - offset) * mRT.transform.localPosition.normalized;
            mRT.GetComponent<TweenPosition>().from = mRT.transform.localPosition;
            mRB.GetComponent<TweenPosition>().to = (mRB.transform.localPosition.magnitude - offset) * mRB.transform.localPosition.normalized;
            mRB.GetComponent<TweenPosition>().from = mRB.transform.localPosition;

            // Shown only after all positions and tweens are set.
            mRoot.SetActive(true);
        }

        public override void AnalyzeRes(string resControl)
        {
            // Because the defaults are reset first, a null or empty string leaves scale 1 and
            // offset 0.
            mOffsetValue = 0;
            mScaleValue = 1;
            if (string.IsNullOrEmpty(resControl))
                return;
            // Entries are separated by || and empty pieces are dropped.
            List<string> res = new List<string>(resControl.Split(new string[] { "||" }, System.StringSplitOptions.RemoveEmptyEntries));
            foreach (var str in res)
            {
                // Only the first entry that starts with 4 is handled: the break after the switch
                // ends the loop even when the setting is neither scale nor offset.
                if (Regex.IsMatch(str, "^4"))
                {
                    string rep = Regex.Replace(str, "^4&", "");
                    string[] strs = rep.Split('&');
                    string setting = strs[0];
                    switch (setting)
                    {
                        // For example, 4&scale&1.5 gives rep scale&1.5, setting scale and
                        // mScaleValue 1.5; a value that is not a number makes float.Parse throw.
                        case "scale":
                            //动画缩放值
                            mScaleValue = float.Parse(Regex.Replace(str, "^4&scale&", ""), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "offset":
                            //动画偏移值
                            mOffsetValue = float.Parse(Regex.Replace(str, "^4&offset&", ""), System.Globalization.CultureInfo.InvariantCulture);
                            break;
                    }
                    break;
                }
            }
        }

        #region 私有方法
        public override void Refrash()
        {
            // Adds nothing beyond the base refresh, whether or not the action has started.
            base.Refrash();
            if (mIsStartAction == false)
            { /*如果还不存在动作,则不需要刷新任何信息*/
                return;
            }
        }
        #endregion
    }
}
