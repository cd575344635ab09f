using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuideSys
{
    /// <summary>Where a special guide step puts its dialogue.</summary>
    public enum eGuideSpecialLocation
    {
        None,
        Left,
        Right,
        Center,
    }

    /// <summary>
    /// One guide step (a row of the guide table): it points at a UI target and shows the step's
    /// actions (mask, dialogue, arrow...). The target is the object at the path triggerParam_UI;
    /// the actions are the GUIDEACTION names listed in resControl ("Mask;DialogBox;ArrowTip").
    /// The step finishes when the player clicks the target (or at once without a target).
    /// </summary>
    public class GuideAction
    {
        readonly Database.CfgguideAction mCfg;
        readonly List<GUIDEACTION> mTypes = new List<GUIDEACTION>();
        GameObject mTarget;
        bool mStarted;
        bool mFinished;
        UIEventListener.VoidDelegate mOldClick;

        /// <summary>Seconds the overlay waits before it can be skipped.</summary>
        public float waitingTime = 0f;

        public GuideAction(Database.CfgguideAction cfg)
        {
            mCfg = cfg;
            string res = cfg != null ? cfg.resControl : null;
            if (!string.IsNullOrEmpty(res))
            {
                foreach (string part in res.Split(';', ','))
                {
                    string name = part;
                    int eq = name.IndexOf('=');
                    if (eq >= 0) name = name.Substring(0, eq);
                    GUIDEACTION t;
                    if (Enum.TryParse(name.Trim(), true, out t) && !mTypes.Contains(t))
                        mTypes.Add(t);
                }
            }
            if (mTypes.Count == 0)
                mTypes.Add(GUIDEACTION.DialogBox);
        }

        public Database.CfgguideAction CfgGuideAction { get { return mCfg; } }
        public bool IsStarted { get { return mStarted; } }
        public List<GUIDEACTION> types { get { return mTypes; } }

        public bool IsFinished() { return mFinished; }

        /// <summary>Whether the target is still there and shown.</summary>
        public bool CheckTargetValidity()
        {
            if (!mStarted || string.IsNullOrEmpty(TargetPath())) return true;
            return mTarget != null && mTarget.activeInHierarchy;
        }

        string TargetPath()
        {
            return mCfg != null ? mCfg.triggerParam_UI : null;
        }

        /// <summary>Starts the step: finds the target and shows the overlay on it.</summary>
        public void DoAction()
        {
            if (mStarted || mCfg == null) return;
            mStarted = true;
            string path = TargetPath();
            mTarget = string.IsNullOrEmpty(path) ? null : GameObject.Find(path);
            BoxCollider box = mTarget != null ? mTarget.GetComponent<BoxCollider>() : null;
            IGuideUILayer layer = GuideSysPanel.Instance();
            if (layer != null)
            {
                layer.Show(true);
                layer.GuideUIAction(box, mTypes, mCfg, waitingTime, OnFinished,
                    mCfg.is_Speacial != 0 ? eGuideSpecialLocation.Center : eGuideSpecialLocation.None);
            }
            if (mTarget != null)
            {
                UIEventListener l = UIEventListener.Get(mTarget);
                mOldClick = l.onClick;
                l.onClick = go =>
                {
                    if (mOldClick != null) mOldClick(go);
                    OnFinished();
                };
            }
            else if (!string.IsNullOrEmpty(path))
            {
                // The target is not open: the step cannot be shown.
                OnFinished();
            }
        }

        void OnFinished()
        {
            if (mFinished) return;
            mFinished = true;
            if (mTarget != null)
            {
                UIEventListener l = mTarget.GetComponent<UIEventListener>();
                if (l != null) l.onClick = mOldClick;
            }
            IGuideUILayer layer = GuideSysPanel.Instance();
            if (layer != null)
                layer.GuideUIActionFinished();
        }

        public void ForceFinishCurAction()
        {
            OnFinished();
        }

        /// <summary>Per frame: a step whose target went away ends.</summary>
        public void Refrash()
        {
            if (mStarted && !mFinished && !CheckTargetValidity())
                OnFinished();
        }

        /// <summary>Shows the overlay again (after the screens changed).</summary>
        public void RefrashUI()
        {
            IGuideUILayer layer = GuideSysPanel.Instance();
            if (layer != null && mStarted && !mFinished)
                layer.Refrash();
        }
    }
}
