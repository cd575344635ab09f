/*
 * Shows a boss name label over a background sprite whose width grows with the text. The label is
 * tinted from the scheme's color entry and given an outline at 30% of that color. The scheme's
 * change callback reapplies both colors whenever the scheme changes.
 */
using UnityEngine;

namespace HUDSys
{
    class HUDUnitBossName : HUDUnit
    {
        UILabel mLabel;
        UISprite mBack;

        float mColorValue = 0.3f;
        public HUDUnitBossName(HUDUnitScheme scheme)
            : base(eHUDUnit.BossName, scheme)
        {
            // The root object carries the background sprite, and its first child carries the
            // label.
            mBack = mHUDUnitObj.GetComponent<UISprite>();
            mLabel = mHUDUnitObj.transform.GetChild(0).GetComponent<UILabel>();
            mBack.gameObject.SetActive(true);
            if (mScheme != null)
            {
                mScheme.OnChangeAction = () =>
                {
                    mLabel.color = HUDConstVariable.HUDUnitColorLib[mScheme.UnityColor];
                    // The outline is the label color scaled by mColorValue with full alpha, e.g.
                    // red (1,0,0) becomes (0.3,0,0,1).
                    mLabel.effectColor = new Color(mLabel.color.r * mColorValue, mLabel.color.g * mColorValue, mLabel.color.b * mColorValue, 1f);
                };
            }
        }
        public override bool SetString(string var, Color color)
        {
            if (mLabel == null || mBack == null)
            {
                return false;
            }
            // An empty name hides only the label and leaves the background visible.
            if (string.IsNullOrEmpty(var))
            {
                mLabel.gameObject.SetActive(false);
                return false;
            }
            else
            {
                mLabel.gameObject.SetActive(true);
            }
            mLabel.text = var;
            // The label color comes from mScheme.UnityColor through HUDUnitColorLib.
            mLabel.color = HUDConstVariable.HUDUnitColorLib[mScheme.UnityColor];
            // The background is padded to the label width plus 197, e.g. a 100-wide label gives a
            // 297-wide background.
            mBack.width = (int)mLabel.width + 197;
            //描边
            mLabel.effectColor = new Color(mLabel.color.r * mColorValue, mLabel.color.g * mColorValue, mLabel.color.b * mColorValue, 1f);
            return true;
        }

        public override bool SetColor(eHUDUnitColor color)
        {
            if (mLabel == null)
            {
                return false;
            }
            // Only the label color changes here; the outline keeps its earlier color until
            // SetString or the scheme callback runs again.
            mLabel.color = HUDConstVariable.HUDUnitColorLib[color];
            return true;
        }
    }
}
