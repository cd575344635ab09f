/*
 * Drives a mana bar by setting the fill amount of a single sprite from a 0 to 1 value, and tints
 * that sprite.
 */
using UnityEngine;

namespace HUDSys
{
    class HUDUnitMpNormal : HUDUnit
    {
        UISprite mSprite;
        public HUDUnitMpNormal(HUDUnitScheme scheme)
            : base(eHUDUnit.MPNormal, scheme)
        {
            // The sprite is the child named MBar.
            mSprite = mHUDUnitObj.transform.FindChild("MBar").gameObject.GetComponent<UISprite>();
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
                // Values outside 0 to 1 are rejected and leave the fill unchanged, e.g. 1.2
                // returns false.
                return false;
            }
            // The fill amount directly sets the visible portion, e.g. 0.25 shows a quarter of the
            // bar.
            mSprite.fillAmount = var;
            return true;
        }

        public override bool SetColor(eHUDUnitColor color)
        {
            if (mSprite == null)
            {
                return false;
            }
            mSprite.color = HUDConstVariable.HUDUnitColorLib[color];
            return true;
        }
    }
}
