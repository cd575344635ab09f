/*
 * Each class here is a guide overlay that a guide step shows on its UI target. Each constructor
 * sets mGuideActionType, and each UIAction override calls the base UIAction first. The override
 * then does its own work only if mIsStartAction is set and mRoot exists. Positioning uses the
 * target and margin values the base fills in (mTargetCenter, mTargetLeft, mTargetTop and the
 * rest). GuideResAction adds a key/value table parsed from a resControl string, which the
 * menu-open, unlock, arrow, cutline and finger actions inherit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GuideSys
{
    /// <summary>Darkens the screen around the target; a press on the mask outside the target calls the mouse-down action.</summary>
    class GuideMaskingAction : GuideUIAction
    {
        public GuideMaskingAction(GameObject root, GuideSysPanel panel, Action overAction = null) : base(root, panel, overAction)
        {
            mGuideActionType = GUIDEACTION.Mask;
            // Assigning onClick replaces any handler already on the root, so a press on the mask
            // runs only mMouseDownAction, and does nothing while that is null.
            UIEventListener.Get(root).onClick = go => { if (mMouseDownAction != null) mMouseDownAction(); };
        }

        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, Action overAction = null, Database.CfgguideAction cfg = null)
        {
            base.UIAction(target, data, waitingTime, overAction, cfg);
            if (!mIsStartAction || mRoot == null) return;
            mRoot.SetActive(true);
            // The child named Hole is moved onto the target's centre and sized to it; without a
            // Hole child the mask is shown with no opening.
            Transform hole = mRoot.transform.Find("Hole");
            if (hole != null)
            {
                hole.localPosition = mTargetCenter;
                // Math.Max keeps each scale at least 1, so a 0 by 40 target still gives a 1 by 40
                // hole instead of a zero scale.
                hole.localScale = new Vector3(Math.Max(1, mTargetWidth), Math.Max(1, mTargetHeight), 1);
            }
        }
    }

    /// <summary>A dialogue box next to the target with the step's text.</summary>
    class GuideDiaBoxAction : GuideUIAction
    {
        protected UILabel mLabel;

        public GuideDiaBoxAction(GameObject root, GuideSysPanel panel, Action overAction = null) : base(root, panel, overAction)
        {
            mGuideActionType = GUIDEACTION.DialogBox;
            Transform l = root.transform.Find("Label");
            // A child named Label is preferred; otherwise the first UILabel on the root or its
            // children is used, and mLabel stays null if there is none.
            mLabel = l != null ? l.GetComponent<UILabel>() : root.GetComponentInChildren<UILabel>();
        }

        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, Action overAction = null, Database.CfgguideAction cfg = null)
        {
            base.UIAction(target, data, waitingTime, overAction, cfg);
            if (!mIsStartAction || mRoot == null) return;
            mCfg = cfg;
            mRoot.SetActive(true);
            // Null data clears the label, so the text of an earlier step never stays on screen.
            if (mLabel != null)
                mLabel.text = data ?? string.Empty;
            // Placed on the side of the target with the most room.
            float x = mMarginLeft > mMarginRight ? mTargetLeft.x - mSelfWidth / 2 : mTargetRight.x + mSelfWidth / 2;
            // With mMarginLeft 300 and mMarginRight 100, x is mTargetLeft.x minus half of
            // mSelfWidth, putting the box left of the target; the y always follows the target's
            // centre.
            mRoot.transform.localPosition = new Vector3(x, mTargetCenter.y, 0);
        }
    }

    /// <summary>The dialogue box of special steps (a fixed place on screen).</summary>
    class GuideSpecDiaBoxAction : GuideDiaBoxAction
    {
        /// <summary>Where the box goes (None: beside the target).</summary>
        public eGuideSpecialLocation GuideSpecialLocation;

        public GuideSpecDiaBoxAction(GameObject root, GuideSysPanel panel, Action overAction = null) : base(root, panel, overAction)
        {
            // The base constructor has already set DialogBox; this later assignment makes the type
            // SpecialDialogBox.
            mGuideActionType = GUIDEACTION.SpecialDialogBox;
        }

        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, Action overAction = null, Database.CfgguideAction cfg = null)
        {
            base.UIAction(target, data, waitingTime, overAction, cfg);
            if (mRoot == null || !mIsStartAction) return;
            // The dialogue has already been placed beside the target by the base call; this switch
            // then moves it to a fixed spot, and None keeps the beside-target place.
            switch (GuideSpecialLocation)
            {
                // Left and Right sit a quarter of mWidth from the centre, for example -200 or 200
                // when mWidth is 800.
                case eGuideSpecialLocation.Left: mRoot.transform.localPosition = new Vector3(-mWidth / 4, 0, 0); break;
                case eGuideSpecialLocation.Right: mRoot.transform.localPosition = new Vector3(mWidth / 4, 0, 0); break;
                case eGuideSpecialLocation.Center: mRoot.transform.localPosition = Vector3.zero; break;
            }
        }
    }

    /// <summary>Base of actions configured by a resource string ("key=value;..."): resControl.</summary>
    class GuideResAction : GuideUIAction
    {
        /// <summary>
        /// Holds the keys and values of resControl; AnalyzeRes refills it on each call.
        /// </summary>
        protected readonly Dictionary<string, string> mRes = new Dictionary<string, string>();

        protected GuideResAction(GameObject root, GuideSysPanel panel, Action overAction, string resControl) : base(root, panel, overAction)
        {
            // Parsing in the constructor lets Res answer before any UIAction runs.
            AnalyzeRes(resControl);
        }

        public override void AnalyzeRes(string resControl)
        {
            base.AnalyzeRes(resControl);
            // Clearing first keeps keys from an earlier string from lingering; a null or empty
            // string leaves the table empty.
            mRes.Clear();
            if (string.IsNullOrEmpty(resControl)) return;
            foreach (string part in resControl.Split(';'))
            {
                int eq = part.IndexOf('=');
                // Needing eq > 0 rejects an empty key, so a part such as "=x" goes to the else
                // branch and is stored whole as the key "=x" with an empty value. A repeated key
                // overwrites the earlier one. For example, "Icon=a; Fly" gives Icon mapped to "a"
                // and Fly mapped to an empty string.
                if (eq > 0)
                    mRes[part.Substring(0, eq).Trim()] = part.Substring(eq + 1).Trim();
                else if (part.Trim().Length > 0)
                    mRes[part.Trim()] = string.Empty;
            }
        }

        /// <summary>
        /// Returns def only when the key is absent; a key written without '=' gives an empty
        /// string, not def.
        /// </summary>
        protected string Res(string key, string def = "")
        {
            string v;
            return mRes.TryGetValue(key, out v) ? v : def;
        }

        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, Action overAction = null, Database.CfgguideAction cfg = null)
        {
            base.UIAction(target, data, waitingTime, overAction, cfg);
            if (!mIsStartAction || mRoot == null) return;
            mCfg = cfg;
            mRoot.SetActive(true);
            // Every resource action starts centred on the target; subclasses move it afterwards if
            // they need another place.
            mRoot.transform.localPosition = mTargetCenter;
        }
    }

    /// <summary>Shows a newly opened menu function (its icon flies to the menu).</summary>
    class GuideFunctionOpenAction : GuideResAction
    {
        public GuideFunctionOpenAction(GameObject root, GuideSysPanel panel, Action overAction = null, string resControl = "") : base(root, panel, overAction, resControl)
        {
            mGuideActionType = GUIDEACTION.MenuFunctionOpen;
        }
    }

    /// <summary>The unlock animation of a function.</summary>
    class GuideFuncUnLockAnimAction : GuideResAction
    {
        public GuideFuncUnLockAnimAction(GameObject root, GuideSysPanel panel, Action overAction = null, string resControl = "") : base(root, panel, overAction, resControl)
        {
            mGuideActionType = GUIDEACTION.FuncUnLockAnim;
        }
    }

    /// <summary>An arrow pointing at the target; Twinkle makes it flash (the player pressed elsewhere).</summary>
    class GuideArrowTipAction : GuideResAction
    {
        /// <summary>
        /// Counts Twinkle calls over the action's life; nothing in this class resets it.
        /// </summary>
        int mTwinkles;

        public GuideArrowTipAction(GameObject root, GuideSysPanel panel, Action overAction = null, string resControl = "") : base(root, panel, overAction, resControl)
        {
            mGuideActionType = GUIDEACTION.ArrowTip;
        }

        public int twinkles { get { return mTwinkles; } }

        public override void UIAction(BoxCollider target, string data = "", float waitingTime = 0, Action overAction = null, Database.CfgguideAction cfg = null)
        {
            base.UIAction(target, data, waitingTime, overAction, cfg);
            // Runs after the base call has centred the root, so the arrow ends on the target's top
            // point.
            if (mIsStartAction && mRoot != null)
                mRoot.transform.localPosition = mTargetTop;
        }

        public void Twinkle()
        {
            ++mTwinkles;
            // Each call begins an alpha tween on the root towards 0.3 over 0.2 seconds, and the
            // count rises by one.
            TweenAlpha.Begin(mRoot, 0.2f, 0.3f);
        }
    }

    /// <summary>A line drawn around the target.</summary>
    class GuideCutlineAction : GuideResAction
    {
        /// <summary>
        /// Built with an empty resource string, so mRes starts empty and Res returns each caller's
        /// default.
        /// </summary>
        public GuideCutlineAction(GameObject root, GuideSysPanel panel, Action overAction = null) : base(root, panel, overAction, string.Empty)
        {
            mGuideActionType = GUIDEACTION.Cutline;
        }
    }

    /// <summary>A finger that taps the target.</summary>
    class GuideFingerTipAction : GuideResAction
    {
        /// <summary>
        /// Also built with an empty resource string; the finger sits on the target's centre, as
        /// GuideResAction places it.
        /// </summary>
        public GuideFingerTipAction(GameObject root, GuideSysPanel panel, Action overAction = null) : base(root, panel, overAction, string.Empty)
        {
            mGuideActionType = GUIDEACTION.FingerTip;
        }
    }
}
