/*
 * Base class for one on-screen guide step. UIAction turns a target BoxCollider into edge points,
 * corners, panel margins and size in the space of the guide root's parent, for subclasses to place
 * their UI. Close hides the root and fires the one-shot over callback. The constructor also
 * stretches an optional sibling WaitingPanel sprite to the panel size.
 */
using System;
using Common;
using GuideSys;

namespace GuideSys
{
    class GuideUIAction
    {
        protected Database.CfgguideAction mCfg;

        protected bool mIsStartAction = false;

        private CommonHelper.Clocks mWaitingClock;
        protected bool mIsWaiting = false;
        private UnityEngine.GameObject mWaitingUIObj = null;

        protected GUIDEACTION mGuideActionType;

        /// <summary>
        /// 指定action完成之后会马上执行
        /// 而GuideAction的mOnCompletedAction
        /// 则是所有动作都执行完才执行
        /// </summary>
        protected Action mOverAction = null;

        protected Action mMouseDownAction = null;

        protected GuideSysPanel mUIPanel;

        protected UnityEngine.GameObject mRoot;

        protected UnityEngine.Vector3 mTargetTop;
        protected UnityEngine.Vector3 mTargetLeft;
        protected UnityEngine.Vector3 mTargetRight;
        protected UnityEngine.Vector3 mTargetBottom;
        protected UnityEngine.Vector3 mTargetCenter;

        protected UnityEngine.Vector3 mTargetCornerLT;
        protected UnityEngine.Vector3 mTargetCornerLB;
        protected UnityEngine.Vector3 mTargetCornerRT;
        protected UnityEngine.Vector3 mTargetCornerRB;


        protected int mMarginTop;
        protected int mMarginLeft;
        protected int mMarginRight;
        protected int mMarginBottom;

        protected int mTargetWidth;
        protected int mTargetHeight;

        protected int mWidth;
        protected int mHeight;

        protected int mSelfWidth;
        protected int mSelfHeight;

        /// <summary>
        /// guideUI must have a parent. That parent is searched for a child named WaitingPanel,
        /// whose UISprite is resized to cover the panel.
        /// </summary>
        protected GuideUIAction(UnityEngine.GameObject guideUI, GuideSysPanel uipanel,Action overAction = null)
        {
            mRoot = guideUI;

            mUIPanel = uipanel;
            mWidth = mUIPanel.Width;
            mHeight = mUIPanel.Height;

            mOverAction = overAction;

            UnityEngine.Transform pParent = guideUI.transform.parent;
            UnityEngine.Transform pChild = pParent.FindChild("WaitingPanel");
            if (pChild != null)
            {
                UISprite ui = pChild.GetComponent<UISprite>();

                ui.width = uipanel.Width;
                ui.height = uipanel.Height;

                mWaitingUIObj = pChild.gameObject;
            }

        }

        /// <summary>
        /// Panel size is read again on every call. The collider centre goes to world space and then
        /// into mRoot's parent space. Size is scaled by localScale x and y (z unscaled), made
        /// positive, and z is flattened to 0; with no target everything is at the origin with zero
        /// size. Example: panel 1280x720, target centre (100,50), size 200x100: top 100, so
        /// mMarginTop 260, mMarginLeft 640, mMarginRight 440, mMarginBottom 360.
        /// </summary>
        public virtual void UIAction(
            UnityEngine.BoxCollider target, 
            string data, 
            float waitingTime, 
            Action overAction = null, 
            Database.CfgguideAction cfg = null)
        {
            if (mRoot == null)
                return;

            mWidth = mUIPanel.Width;
            mHeight = mUIPanel.Height;

            UnityEngine.Vector3 newLocalPos = UnityEngine.Vector3.zero;
            UnityEngine.Vector3 size = UnityEngine.Vector3.zero;

            if (target != null)
            {
                newLocalPos = target.transform.TransformPoint(target.center);//当前碰撞器的所在点位元
                size = target.size;
                size.x = size.x * target.transform.localScale.x;
                size.y = size.y * target.transform.localScale.y;

                newLocalPos = mRoot.transform.parent.InverseTransformPoint(newLocalPos);

                size.x = Math.Abs(size.x);
                size.y = Math.Abs(size.y);
                size.z = Math.Abs(size.z);
                newLocalPos.z = 0;
            }


            /*记录聚焦点位置信息*/
            mTargetTop = new UnityEngine.Vector3(newLocalPos.x, newLocalPos.y+size.y/2,newLocalPos.z);
            mTargetLeft = new UnityEngine.Vector3(newLocalPos.x - size.x / 2, newLocalPos.y, 0);
            mTargetRight = new UnityEngine.Vector3(newLocalPos.x + size.x / 2, newLocalPos.y, 0);
            mTargetBottom = new UnityEngine.Vector3(newLocalPos.x, newLocalPos.y - size.y / 2, newLocalPos.z);
            mTargetCenter = newLocalPos;

            mTargetCornerLT = new UnityEngine.Vector3(mTargetLeft.x, mTargetTop.y);
            mTargetCornerLB = new UnityEngine.Vector3(mTargetLeft.x, mTargetBottom.y);
            mTargetCornerRT = new UnityEngine.Vector3(mTargetRight.x, mTargetTop.y);
            mTargetCornerRB = new UnityEngine.Vector3(mTargetRight.x, mTargetBottom.y);


            // Margins are distances from each panel edge to the target edge, measured as if the
            // parent origin were the panel centre.
            mMarginTop = (int)(mHeight / 2 - mTargetTop.y);
            mMarginLeft = (int)(mWidth / 2 + mTargetLeft.x);
            mMarginRight = (int)(mWidth / 2 - mTargetRight.x);
            mMarginBottom = (int)(mHeight / 2 + mTargetBottom.y);

            mTargetWidth = (int)size.x;
            mTargetHeight = (int)size.y;

            mCfg = null;
            mIsStartAction = true;
        }

        /// <summary>
        /// mOverAction fires at most once because it is cleared after running, and the start flag
        /// drops so Refrash returns at once.
        /// </summary>
        public virtual void Close()
        {
            if (mRoot != null)
            {
                mRoot.SetActive(false);
            }

            if (mOverAction != null)
            {
                mOverAction();
            }

            mOverAction = null;
            mWaitingClock = null;

            mIsStartAction = false;
        }

        public virtual void Refrash()
        {
            if (!mIsStartAction)
                return;
        }

        public virtual void SetMouseDownAction(Action action)
        {
            mMouseDownAction = action;
        }

        public virtual void Release()
        {
        }

        public virtual void AnalyzeRes(string resControl)
        {

        }

        public bool IsWaiting
        {
            get { return mIsWaiting; }
        }

        public GUIDEACTION GuideActionType
        {
            get { return mGuideActionType; }
        }
    }
}
