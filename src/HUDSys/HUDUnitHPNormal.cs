/*
 * Drives a health progress bar from a 0 to 1 value and tints the bar's fill sprite.
 */
using UnityEngine;

namespace HUDSys
{
    class HUDUnitHpNormal : HUDUnit
    {
        UISprite mSprite;
        private UIProgressBar mPBar;
        public HUDUnitHpNormal(HUDUnitScheme scheme)
            : base(eHUDUnit.HPNormal, scheme)
        {
            // The fill sprite is Back/Lifebar and the progress bar sits on Back.
            mSprite = mHUDUnitObj.transform.FindChild("Back/Lifebar").gameObject.GetComponent<UISprite>();
            mPBar = mHUDUnitObj.transform.FindChild("Back").gameObject.GetComponent<UIProgressBar>();
        }
        public override bool SetFloat(float var)
        {
            if (mSprite == null)
            {
                return false;
            }

            //检验
            if (var > 1 || var < 0)
            {
                // Values outside 0 to 1 are rejected and leave the bar unchanged.
                return false;
            }
            mPBar.value = var;
            return true;
        }

        public override bool SetColor(eHUDUnitColor color)
        {
            if (mSprite == null)
            {
                return false;
            }
            // Tints only the Lifebar sprite, not the progress bar's background.
            mSprite.color = HUDConstVariable.HUDUnitColorLib[color];
            return true;
        }
    }
}
