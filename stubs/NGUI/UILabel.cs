// Stand-in for NGUI's UILabel: a widget showing text. It keeps the text and its style; with the
// ResizeFreely / ResizeHeight overflow it sizes itself to the printed text as NGUI does, using
// the plain measure of NGUIText (no real font here).
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public enum Crispness { Never, OnDesktop, Always }

	public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;

	[SerializeField] Font mTrueTypeFont;
	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] FontStyle mFontStyle = FontStyle.Normal;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] bool mEncoding = true;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] NGUIText.SymbolStyle mSymbols = NGUIText.SymbolStyle.Normal;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] bool mApplyGradient = false;
	[SerializeField] Color mGradientTop = Color.white;
	[SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;
	[SerializeField] bool mUseFloatSpacing = false;
	[SerializeField] float mFloatSpacingX = 0;
	[SerializeField] float mFloatSpacingY = 0;

	string mProcessedText = "";
	Vector2 mCalculatedSize = Vector2.zero;
	int mPrintedLines = 0;

	/// <summary>The text, markup included.</summary>
	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			mText = value ?? "";
			MarkAsChanged();
			ProcessAndRequest();
			if (autoResizeBoxCollider) ResizeCollider();
		}
	}

	public UIFont bitmapFont
	{
		get { return mFont; }
		set
		{
			if (mFont != value)
			{
				mFont = value;
				mTrueTypeFont = null;
				MarkAsChanged();
				ProcessAndRequest();
			}
		}
	}

	public Font trueTypeFont
	{
		get
		{
			if (mTrueTypeFont != null) return mTrueTypeFont;
			return mFont != null ? mFont.dynamicFont : null;
		}
		set
		{
			if (mTrueTypeFont != value)
			{
				mTrueTypeFont = value;
				mFont = null;
				MarkAsChanged();
				ProcessAndRequest();
			}
		}
	}

	public Object ambigiousFont
	{
		get { return mFont != null ? (Object)mFont : (Object)mTrueTypeFont; }
		set
		{
			UIFont bf = value as UIFont;
			if (bf != null) bitmapFont = bf;
			else trueTypeFont = value as Font;
		}
	}

	public int defaultFontSize { get { return mFont != null ? mFont.defaultSize : mFontSize; } }

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize != value)
			{
				mFontSize = value;
				MarkAsChanged();
				ProcessAndRequest();
			}
		}
	}

	public FontStyle fontStyle
	{
		get { return mFontStyle; }
		set { if (mFontStyle != value) { mFontStyle = value; MarkAsChanged(); ProcessAndRequest(); } }
	}

	public NGUIText.Alignment alignment
	{
		get { return mAlignment; }
		set { if (mAlignment != value) { mAlignment = value; MarkAsChanged(); } }
	}

	public bool applyGradient
	{
		get { return mApplyGradient; }
		set { if (mApplyGradient != value) { mApplyGradient = value; MarkAsChanged(); } }
	}

	public Color gradientTop
	{
		get { return mGradientTop; }
		set { if (mGradientTop != value) { mGradientTop = value; MarkAsChanged(); } }
	}

	public Color gradientBottom
	{
		get { return mGradientBottom; }
		set { if (mGradientBottom != value) { mGradientBottom = value; MarkAsChanged(); } }
	}

	public int spacingX
	{
		get { return mSpacingX; }
		set { if (mSpacingX != value) { mSpacingX = value; MarkAsChanged(); ProcessAndRequest(); } }
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set { if (mSpacingY != value) { mSpacingY = value; MarkAsChanged(); ProcessAndRequest(); } }
	}

	public bool useFloatSpacing
	{
		get { return mUseFloatSpacing; }
		set { if (mUseFloatSpacing != value) { mUseFloatSpacing = value; ProcessAndRequest(); } }
	}

	public float floatSpacingX
	{
		get { return mFloatSpacingX; }
		set { if (mFloatSpacingX != value) { mFloatSpacingX = value; ProcessAndRequest(); } }
	}

	public float floatSpacingY
	{
		get { return mFloatSpacingY; }
		set { if (mFloatSpacingY != value) { mFloatSpacingY = value; ProcessAndRequest(); } }
	}

	public float effectiveSpacingX { get { return mUseFloatSpacing ? mFloatSpacingX : mSpacingX; } }

	public float effectiveSpacingY { get { return mUseFloatSpacing ? mFloatSpacingY : mSpacingY; } }

	/// <summary>Whether [rrggbb] colour codes and other markup are honoured.</summary>
	public bool supportEncoding
	{
		get { return mEncoding; }
		set { if (mEncoding != value) { mEncoding = value; ProcessAndRequest(); } }
	}

	public NGUIText.SymbolStyle symbolStyle
	{
		get { return mSymbols; }
		set { if (mSymbols != value) { mSymbols = value; ProcessAndRequest(); } }
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set { if (mOverflow != value) { mOverflow = value; ProcessAndRequest(); } }
	}

	public bool multiLine
	{
		get { return mMaxLineCount != 1; }
		set { if ((mMaxLineCount != 1) != value) { mMaxLineCount = value ? 0 : 1; ProcessAndRequest(); } }
	}

	/// <summary>Maximum number of lines, 0 for no limit.</summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); ProcessAndRequest(); } }
	}

	public Effect effectStyle
	{
		get { return mEffectStyle; }
		set { if (mEffectStyle != value) { mEffectStyle = value; MarkAsChanged(); } }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { if (mEffectColor != value) { mEffectColor = value; if (mEffectStyle != Effect.None) MarkAsChanged(); } }
	}

	public Vector2 effectDistance
	{
		get { return mEffectDistance; }
		set { if (mEffectDistance != value) { mEffectDistance = value; MarkAsChanged(); } }
	}

	/// <summary>The text as it prints: markup removed when encoding is on, cut to the line limit.</summary>
	public string processedText
	{
		get
		{
			ProcessText();
			return mProcessedText;
		}
	}

	/// <summary>The size of the printed text.</summary>
	public Vector2 printedSize
	{
		get
		{
			ProcessText();
			return mCalculatedSize;
		}
	}

	void ProcessAndRequest()
	{
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
	}

	/// <summary>Measures the text and, for the resizing overflows, sizes the label to it.</summary>
	public void ProcessText()
	{
		// Unlike NGUI, no font is used here: the text is measured from its size and spacing alone,
		// and the ShrinkContent and ClampContent overflows neither shrink the font nor cut the
		// text as they do in NGUI.
		string shown = mEncoding ? NGUIText.StripSymbols(mText) : mText;
		int wrap = (mOverflow == Overflow.ResizeFreely || !multiLine) ? 0 : mWidth;
		mCalculatedSize = NGUIText.CalculatePrintedSize(shown, mFontSize, effectiveSpacingX, effectiveSpacingY, wrap, out mPrintedLines);
		if (mMaxLineCount > 0 && mPrintedLines > mMaxLineCount)
		{
			mPrintedLines = mMaxLineCount;
			mCalculatedSize.y = mMaxLineCount * mFontSize + (mMaxLineCount - 1) * effectiveSpacingY;
		}
		mProcessedText = shown;
		if (mOverflow == Overflow.ResizeFreely)
		{
			int w = Mathf.Max(Mathf.RoundToInt(mCalculatedSize.x), minWidth);
			int h = Mathf.Max(Mathf.RoundToInt(mCalculatedSize.y), minHeight);
			if ((w & 1) == 1) ++w;
			if ((h & 1) == 1) ++h;
			if (mWidth != w || mHeight != h) SetDimensions(w, h);
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			int h = Mathf.Max(Mathf.RoundToInt(mCalculatedSize.y), minHeight);
			if ((h & 1) == 1) ++h;
			if (mHeight != h) SetDimensions(mWidth, h);
		}
	}

	/// <summary>
	/// Empty in this stub; in NGUI it copies the label's font, size, spacing and style into
	/// NGUIText's shared settings before text is measured or printed.
	/// </summary>
	public void UpdateNGUIText() { }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ProcessText();
	}

	public void AssumeNaturalSize() { MakePixelPerfect(); }

	protected override void OnStart()
	{
		base.OnStart();
		ProcessAndRequest();
	}

	public override string ToString() { return mText; }
}
