// Stand-in for NGUI's UITexture: a widget showing one texture (uvRect is the part shown).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
	[SerializeField] Texture mTexture;
	[SerializeField] Shader mShader;
	[SerializeField] Vector4 mBorder = Vector4.zero;
	[SerializeField] bool mFixedAspect = false;

	Material mMat;

	public override Texture mainTexture
	{
		get
		{
			if (mTexture != null) return mTexture;
			if (mMat != null) return mMat.mainTexture;
			return null;
		}
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	public override Material material
	{
		get { return mMat; }
		set
		{
			if (mMat != value)
			{
				mMat = value;
				mShader = null;
				MarkAsChanged();
			}
		}
	}

	public override Shader shader
	{
		get
		{
			if (mMat != null) return mMat.shader;
			// With no material and no shader set, this stub gives null, whereas NGUI's UITexture
			// falls back to finding its default shader.
			return mShader;
		}
		set
		{
			if (mShader != value)
			{
				mShader = value;
				MarkAsChanged();
			}
		}
	}

	/// <summary>The part of the texture shown, in 0-1 UV coordinates.</summary>
	public Rect uvRect
	{
		get { return mRect; }
		set
		{
			if (mRect != value)
			{
				mRect = value;
				MarkAsChanged();
			}
		}
	}

	public override Vector4 border
	{
		get { return mBorder; }
		set
		{
			if (mBorder != value)
			{
				mBorder = value;
				MarkAsChanged();
			}
		}
	}

	public bool fixedAspect
	{
		get { return mFixedAspect; }
		set { if (mFixedAspect != value) { mFixedAspect = value; MarkAsChanged(); } }
	}

	/// <summary>Sizes the widget to the texture's pixel size.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mType == Type.Tiled) return;
		Texture tex = mainTexture;
		if (tex == null) return;
		if (mType == Type.Simple || mType == Type.Filled || !hasBorder)
		{
			int w = Mathf.RoundToInt(tex.width * mRect.width);
			int h = Mathf.RoundToInt(tex.height * mRect.height);
			if ((w & 1) == 1) ++w;
			if ((h & 1) == 1) ++h;
			width = w;
			height = h;
		}
	}
}
