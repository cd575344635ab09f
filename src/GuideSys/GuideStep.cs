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
    /// A step set off by a screen (whose triggerParam_UI names that screen) points at the path
    /// of "Target=..." in resControl. The step waits for its target to show (the main screen comes
    /// a moment after the map) and finishes when the player clicks it (or at once without a
    /// target); a step the player was shown is then saved as done (GuideSysManager.SaveCurrentGuideID).
    /// A step shown is saved as the step under way (SaveCurrentDoingID), which the next entry queues
    /// again; a step left unfollowed (or unshown) lets its screen's next opening queue it again.
    /// </summary>
    public class GuideAction
    {
        readonly Database.CfgguideAction mCfg;
        readonly List<GUIDEACTION> mTypes = new List<GUIDEACTION>();
        GameObject mTarget;
        bool mStarted;
        bool mFinished;
        UIEventListener.VoidDelegate mOldClick;
        string mTargetPath;
        float mWaitUntil = -1f;

        /// <summary>Seconds a step waits for its target to show before it is left out.</summary>
        public const float TargetWaitSeconds = 10f;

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
                    if (eq >= 0 && name.Trim().Equals("Target", StringComparison.OrdinalIgnoreCase))
                        mTargetPath = part.Substring(eq + 1).Trim();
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
            if (!string.IsNullOrEmpty(mTargetPath)) return mTargetPath;
            return mCfg != null ? mCfg.triggerParam_UI : null;
        }

        /// <summary>Starts the step: finds the target and shows the overlay on it. While the
        /// target is not there the step waits (Refrash tries again), and after TargetWaitSeconds
        /// it ends unshown, as does a step saved as done since it was queued.</summary>
        public void DoAction()
        {
            if (mStarted || mFinished || mCfg == null) return;
            if (IsSavedAsDone())
            {
                OnFinished();
                return;
            }
            string path = TargetPath();
            mTarget = string.IsNullOrEmpty(path) ? null : GameObject.Find(path);
            if (mTarget == null && !string.IsNullOrEmpty(path))
            {
                if (mWaitUntil < 0f)
                    mWaitUntil = Time.time + TargetWaitSeconds;
                else if (Time.time > mWaitUntil)
                    OnFinished();
                return;
            }
            mStarted = true;
            ((GuideSysManager)GuideSysManager.GetInstance()).SaveCurrentDoingID(mCfg.id);
            BoxCollider box = mTarget != null ? mTarget.GetComponent<BoxCollider>() : null;
            IGuideUILayer layer = GuideSysPanel.Instance();
            if (layer != null)
            {
                layer.Show(true);
                layer.GuideUIAction(box, mTypes, mCfg, waitingTime, () => OnFinished(true),
                    mCfg.is_Speacial != 0 ? eGuideSpecialLocation.Center : eGuideSpecialLocation.None);
            }
            if (mTarget != null)
            {
                UIEventListener l = UIEventListener.Get(mTarget);
                mOldClick = l.onClick;
                l.onClick = go =>
                {
                    if (mOldClick != null) mOldClick(go);
                    OnFinished(true);
                };
            }
        }

        /// <summary>Ends the step; done (the player followed it) saves it as the last step done. A step
        /// of a screen's first opening that ends not done frees that opening (GuideSysManager
        /// UI_slot_OpenUI's key), so the screen's next opening queues it again.</summary>
        void OnFinished(bool done = false)
        {
            if (mFinished) return;
            mFinished = true;
            if (done && mStarted)
                ((GuideSysManager)GuideSysManager.GetInstance()).SaveCurrentGuideID(mCfg.id);
            else if (!done && !IsSavedAsDone() && mCfg.trigger == (int)eGuideTriggerType.FirstOpenUI && GameUtil.GetLocalPlayer() != null)
                PlayerPrefs.DeleteKey(GameUtil.GetLocalPlayer().GetProp_RoleID() + "_GuideType_FirstOpenUI_" + mCfg.triggerParam_UI);
            if (mTarget != null)
            {
                UIEventListener l = mTarget.GetComponent<UIEventListener>();
                if (l != null) l.onClick = mOldClick;
            }
            IGuideUILayer layer = GuideSysPanel.Instance();
            if (layer != null)
                layer.GuideUIActionFinished();
        }

        /// <summary>Whether the step is saved as done (the last step done, 35007, is not below it), as
        /// GuideSysManager.GuideMainRule reads it; a special step never is.</summary>
        bool IsSavedAsDone()
        {
            uint last;
            return mCfg.is_Speacial == 0 && Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)35007, out last)
                && (int)last >= mCfg.id;
        }

        /// <summary>Ends the step for the next one (a step shown counts as done).</summary>
        public void ForceFinishCurAction()
        {
            OnFinished(true);
        }

        /// <summary>Per frame: a step waiting for its target tries again; a step whose target went
        /// away ends (not done).</summary>
        public void Refrash()
        {
            if (!mStarted && !mFinished)
                DoAction();
            else if (mStarted && !mFinished && !CheckTargetValidity())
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
