/*
 * Shows a unit name label, with an outline at 30% of its color, in front of a background sprite.
 * The background is shown only when the scheme's data type is Player, and its width follows the
 * text.
 */
using UnityEngine;

namespace HUDSys
{
    class HUDUnitName : HUDUnit
    {
        UILabel mLabel;
        UISprite mBack;

        float mColorValue = 0.3f;
        public HUDUnitName(HUDUnitScheme scheme) : base(eHUDUnit.Name, scheme)
        {
            // Here the label is on the root object and the background is its first child, the
            // reverse of the boss-name layout.
            mLabel = mHUDUnitObj.GetComponent<UILabel>();
            mBack = mHUDUnitObj.transform.GetChild(0).GetComponent<UISprite>();
            mBack.gameObject.SetActive(true);
            if (mScheme != null)
            {
                // The scheme calls this when it changes, reapplying the label color and outline
                // from the scheme's color entry.
                mScheme.OnChangeAction = () =>
                {
                    mLabel.color = HUDConstVariable.HUDUnitColorLib[mScheme.UnityColor];
                    mLabel.effectColor = new Color(mLabel.color.r * mColorValue, mLabel.color.g * mColorValue, mLabel.color.b * mColorValue, 1f);
                };
                // Any data type other than Player hides the background.
                if (mScheme.HUDDataType != eHUDDataType.Player&&mBack!=null)
                {
                    mBack.gameObject.SetActive(false);
                }
            }
        }
        public override bool SetString(string var, Color color)
        {
            if (mLabel == null || mBack == null)
            {
                return false;
            }
            // An empty name hides the label, returns false and leaves the background as it was.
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
            // The background is padded to the label width plus 50, e.g. a 120-wide label gives a
            // 170-wide background.
            mBack.width = (int)mLabel.width + 50;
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
            mLabel.color = HUDConstVariable.HUDUnitColorLib[color];
            return true;
        }
    }
}
