/*
 * Shows a family name as a bracketed label over a background sprite sized to the text, and hides
 * the unit when the name is empty. After each show or hide it asks the owning root to re-lay out,
 * and a scheme callback recolours the label whenever the colour scheme changes.
 */
using UnityEngine;

namespace HUDSys
{
	/// <summary>
	/// 家族
	/// </summary>
	class HUDUnitFamily : HUDUnit
	{
		UISprite mBack;
		UILabel mLabel;
		HUDUnitRoot mUnitObjectRoot;
		/// <summary>
		/// Scales the label colour into the outline colour: label colour (1, 0.5, 0) gives an
		/// effect colour of (0.3, 0.15, 0, 1).
		/// </summary>
		float mColorValue = 0.3f;

		public HUDUnitFamily(HUDUnitScheme scheme, HUDUnitRoot mRoot):
			base(eHUDUnit.Family, scheme)
		{
			//初始化: 关闭显示 + 获取组件
			mUnitObjectRoot = mRoot;
			mHUDUnitObj.SetActive(false);
			mLabel = mHUDUnitObj.GetComponentInChildren<UILabel>();
			// The background sprite is taken from the label's first child.
			mBack = mLabel.transform.GetChild(0).GetComponent<UISprite>();
			mBack.gameObject.SetActive(true);

			//校色方案更改回调赋值
			if(mScheme != null) 
			{
				// Assigning here replaces any callback already set on the scheme.
				mScheme.OnChangeAction = 
					()=>
					{
						mLabel.color = HUDConstVariable.HUDUnitColorLib[mScheme.UnityColor];
						mLabel.effectColor = new Color(mLabel.color.r * mColorValue, 
						                                mLabel.color.g * mColorValue, 
						                                mLabel.color.b * mColorValue, 
						                                1);
					};
			}
		}

		public override bool SetString (string var)
		{
			if(string.IsNullOrEmpty(var)) //不显示了
			{
				mHUDUnitObj.SetActive(false);
				mUnitObjectRoot.Composing();
				return false;
			}
			mHUDUnitObj.SetActive(true);
			mLabel.text = string.Format("<{0}>", var);
			mLabel.color = HUDConstVariable.HUDUnitColorLib[mScheme.UnityColor];
			mLabel.effectColor = new Color(	mLabel.color.r * mColorValue, 
			                                mLabel.color.g * mColorValue, 
			                                mLabel.color.b * mColorValue, 
			                                1);
			// Resizes the label before its width is read, so the background matches the new text.
			mLabel.MakePixelPerfect();
			
			// Widens the background by 30: a label width of 120 gives a background width of 150.
			mBack.width = mLabel.width + 30;
			
			mUnitObjectRoot.Composing();
			return true;
		}
	}
	
}
