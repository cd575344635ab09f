/*
 * Shows a title made of an optional text label and an optional icon sprite. It sizes the unit
 * widget to fit whichever parts are present, positions them and then asks the HUD root to re-lay
 * out. Name, color and sprite name are cached so ResetSize can see the current state of both parts
 * after either setter runs.
 */
using UnityEngine;

namespace HUDSys
{
    class HUDUnitTitle : HUDUnit
    {
        string mTitleName;
        Color mTitleColor;
        string mSpriteName;
        UISprite mSprite;
        UILabel mLabel;
        UIWidget mUnitRoot;
        HUDUnitRoot mUnitObjectRoot;
        public HUDUnitTitle(HUDUnitScheme scheme,HUDUnitRoot mRoot):
            base(eHUDUnit.Title, scheme)
        {
            mUnitObjectRoot = mRoot;
			
			// The title starts hidden, and only SetString with non-empty text activates the unit
			// object.
			mHUDUnitObj.SetActive(false);
			
			mUnitRoot = mHUDUnitObj.GetComponent<UIWidget>();
			mSprite = mHUDUnitObj.transform.FindChild("pic").gameObject.GetComponent<UISprite>();
			mLabel = mHUDUnitObj.transform.FindChild("string").gameObject.GetComponent<UILabel>();
			
			mTitleName = "";
			mTitleColor = Color.white;
			mSpriteName = "";
		}
		
		public override bool SetString(string var, Color color)
		{
			mTitleName = var;
			mTitleColor = color;
			if(string.IsNullOrEmpty(var))
			{
				// Empty text hides the whole unit and the label, then re-composes the root without
				// calling ResetSize.
				mHUDUnitObj.SetActive(false);
				mLabel.gameObject.SetActive(false);
				mUnitObjectRoot.Composing();
				return false;
			}
			mHUDUnitObj.SetActive(true);
			mLabel.gameObject.SetActive(true);
			mLabel.text = var;
			mLabel.color = color;
			// The label is set to its natural pixel size first, so ResetSize reads its real width
			// and height.
			mLabel.MakePixelPerfect();
			ResetSize();
			return true;
		}
		
		public override bool SetSprite(string spriteName)
		{
			mSpriteName = spriteName;
			// An empty name hides only the icon and recomputes the size for the remaining text,
			// which also re-composes.
			if(string.IsNullOrEmpty(spriteName))
			{
				mSprite.gameObject.SetActive(false);
				ResetSize();
				return false;
			}
			mSprite.gameObject.SetActive(true);
			mSprite.spriteName = spriteName;
			mSprite.MakePixelPerfect();
			ResetSize();
			return true;
		}
		
		void ResetSize()
		{
			float totalWidth = 0;
			float totalHeight = 0;
			
			bool hasTitle = !string.IsNullOrEmpty(mTitleName);
			bool hasSprite = !string.IsNullOrEmpty(mSpriteName);
			if(hasTitle)
			{
				totalWidth = totalWidth + mLabel.width;
				totalHeight = mLabel.height;
			}
			if(hasSprite)
			{
				totalWidth = totalWidth + mSprite.width;
				// Width is the sum of both parts and height is the larger of the two. For example,
				// an 80x20 label and a 30x30 icon give a 110x30 widget, with the label at (55,15)
				// and the icon at (-55,15).
				totalHeight = totalHeight >mSprite.height ? totalHeight : mSprite.height;
			}
			mUnitRoot.width = (int)totalWidth;
			mUnitRoot.height = (int)totalHeight;
			if(hasTitle && !hasSprite)
			{
				mLabel.transform.localPosition = new Vector3(totalWidth /2 ,totalHeight /2,0); 
			}
			if(hasTitle && hasSprite)
			{
				mLabel.transform.localPosition = new Vector3(totalWidth /2,totalHeight /2,0);
				mSprite.transform.localPosition = new Vector3(-totalWidth/2,totalHeight /2,0);
			}
			
			if(hasSprite && !hasTitle)
			{
				// When there is only an icon, it is offset by half its own width.
				mSprite.transform.localPosition = new Vector3(-mSprite.width /2,totalHeight /2,0); 
			}
			
			// Every size change ends with a re-layout of the HUD root so sibling units shift to
			// fit.
			mUnitObjectRoot.Composing();
			
		}	
    }
}
