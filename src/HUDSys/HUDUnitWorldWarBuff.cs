/*
 * Shows a buff level counter as "x" followed by the number, and hides it when the level is zero.
 * It re-composes the HUD root after either change.
 */
namespace HUDSys
{
    class HUDUnitWorldWarBuff : HUDUnit
    {
        UILabel mBuffNum;               //鼓舞等级数目
        HUDUnitRoot mHUDUnitRoot;       //鼓舞
        public HUDUnitWorldWarBuff(HUDUnitScheme scheme,HUDUnitRoot root)
            : base(eHUDUnit.WorldWarBuff,scheme)
        {
            mHUDUnitRoot = root;
            // Starts hidden until SetInt receives a non-zero value.
            mHUDUnitObj.SetActive(false);
            mBuffNum = mHUDUnitObj.transform.FindChild("BuffNum").gameObject.GetComponent<UILabel>();
        }
        public override bool SetInt(int var)
        {
            // Zero hides the counter; any other value shows it, e.g. 3 displays "x3". Both paths
            // re-compose the root and return true.
            if (var == 0)
            {
                mHUDUnitObj.SetActive(false);
                mHUDUnitRoot.Composing();
            }
            else
            {
                mHUDUnitObj.SetActive(true);
                mBuffNum.text = "x" + var;
                mHUDUnitRoot.Composing();
            }
            return true;
        }
    }
}
