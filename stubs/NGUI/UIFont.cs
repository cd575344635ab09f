// Stand-in for NGUI's UIFont: a font asset (bitmap glyphs from an atlas, or a dynamic font).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] Material mMat;
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] UIFont mReplacement;
	[SerializeField] Font mDynamicFont;
	[SerializeField] int mDynamicFontSize = 16;
	[SerializeField] FontStyle mDynamicFontStyle = FontStyle.Normal;
	[SerializeField] string mSpriteName;

	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = value != this ? value : null; }
	}

	public UIAtlas atlas
	{
		get { return mReplacement != null ? mReplacement.atlas : mAtlas; }
		set
		{
			if (mReplacement != null) mReplacement.atlas = value;
			else mAtlas = value;
		}
	}

	public Material material
	{
		get
		{
			if (mReplacement != null) return mReplacement.material;
			if (mAtlas != null) return mAtlas.spriteMaterial;
			// With no material set this stub gives null even for a dynamic font, where NGUI falls
			// back to the dynamic font's own material.
			return mMat;
		}
		set
		{
			if (mReplacement != null) mReplacement.material = value;
			else mMat = value;
		}
	}

	public Texture texture
	{
		get
		{
			Material mat = material;
			return mat != null ? mat.mainTexture : null;
		}
	}

	public string spriteName
	{
		get { return mReplacement != null ? mReplacement.spriteName : mSpriteName; }
		set
		{
			if (mReplacement != null) mReplacement.spriteName = value;
			else mSpriteName = value;
		}
	}

	public bool isDynamic { get { return mReplacement != null ? mReplacement.isDynamic : (mDynamicFont != null); } }

	public Font dynamicFont
	{
		get { return mReplacement != null ? mReplacement.dynamicFont : mDynamicFont; }
		set
		{
			if (mReplacement != null) mReplacement.dynamicFont = value;
			else mDynamicFont = value;
		}
	}

	public FontStyle dynamicFontStyle
	{
		get { return mReplacement != null ? mReplacement.dynamicFontStyle : mDynamicFontStyle; }
		set
		{
			if (mReplacement != null) mReplacement.dynamicFontStyle = value;
			else mDynamicFontStyle = value;
		}
	}

	/// <summary>The size the font prints at by default.</summary>
	public int defaultSize
	{
		// A bitmap font also reports the dynamic-font size field here, unlike NGUI, which gives
		// its glyph character size.
		get { return mReplacement != null ? mReplacement.defaultSize : mDynamicFontSize; }
		set
		{
			if (mReplacement != null) mReplacement.defaultSize = value;
			else mDynamicFontSize = value;
		}
	}

	public int size { get { return defaultSize; } set { defaultSize = value; } }
}
