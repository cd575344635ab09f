/*
 * Shows a dialogue bubble whose visibility follows whether its label has text.
 */
using UnityEngine;

namespace HUDSys
{
    class HUDUnitDialogBox : HUDUnit
    {
        GameObject mDialogBoxRoot;
        UILabel mLabel;

        public HUDUnitDialogBox(HUDUnitScheme scheme):
            base(eHUDUnit.DialogBox,scheme)
        {
            mDialogBoxRoot = mHUDUnitObj;
            // The label is looked up once, at the path Dialogbox/Label under the unit object.
            mLabel = mHUDUnitObj.transform.FindChild("Dialogbox/Label").GetComponent<UILabel>();
        }
        public override bool SetString(string var)
        {
            if (mDialogBoxRoot == null)
            {
                return false;
            }
            if (mLabel == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(var))
            {
                mDialogBoxRoot.gameObject.SetActive(false);
            }
            else
            {
                mDialogBoxRoot.gameObject.SetActive(true);
            }
            // The text is written even when it is empty, so the Refrash check below stays
            // consistent with the last SetString call.
            mLabel.text = var;
            return true;
        }

        public override void Refrash()
        {
            base.Refrash();
            // Rechecks every refresh, hiding the bubble whenever the label text is null or empty.
            mDialogBoxRoot.gameObject.SetActive(!string.IsNullOrEmpty(mLabel.text));
        }
    }
}
