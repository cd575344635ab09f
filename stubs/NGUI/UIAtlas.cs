// Stand-in for NGUI's UIAtlas: a named list of sprites over one texture. Atlases are art: an
// atlas that came as a blank placeholder has an empty sprite list, and then answers every
// sprite name with a blank sprite of that name (so the game's lookups go on as with the art).
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
	[SerializeField] float mPixelSize = 1f;
	[SerializeField] UIAtlas mReplacement;


	public Material spriteMaterial
	{
		get { return mReplacement != null ? mReplacement.spriteMaterial : material; }
		set
		{
			if (mReplacement != null) mReplacement.spriteMaterial = value;
			else material = value;
		}
	}

	public bool premultipliedAlpha { get { return false; } }

	public List<UISpriteData> spriteList
	{
		get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
		set
		{
			if (mReplacement != null) mReplacement.spriteList = value;
			else mSprites = value;
		}
	}

	public Texture texture
	{
		get
		{
			if (mReplacement != null) return mReplacement.texture;
			return material != null ? material.mainTexture : null;
		}
	}

	public float pixelSize
	{
		get { return mReplacement != null ? mReplacement.pixelSize : mPixelSize; }
		set
		{
			if (mReplacement != null) mReplacement.pixelSize = value;
			else mPixelSize = Mathf.Clamp(value, 0.25f, 4f);
		}
	}

	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = value != this ? value : null; }
	}

	/// <summary>The sprite of that name, or null; a placeholder atlas makes a blank one.</summary>
	public UISpriteData GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		for (int i = 0, imax = mSprites.Count; i < imax; ++i)
		{
			UISpriteData s = mSprites[i];
			if (s != null && s.name == name) return s;
		}
		if (mSprites.Count == 0)
		{
			UISpriteData blank = new UISpriteData();
			blank.name = name;
			mSprites.Add(blank);
			return blank;
		}
		return null;
	}

	public BetterList<string> GetListOfSprites()
	{
		if (mReplacement != null) return mReplacement.GetListOfSprites();
		BetterList<string> list = new BetterList<string>();
		for (int i = 0, imax = mSprites.Count; i < imax; ++i)
		{
			UISpriteData s = mSprites[i];
			if (s != null && !string.IsNullOrEmpty(s.name)) list.Add(s.name);
		}
		return list;
	}

	public BetterList<string> GetListOfSprites(string match)
	{
		BetterList<string> all = GetListOfSprites();
		if (string.IsNullOrEmpty(match)) return all;
		BetterList<string> list = new BetterList<string>();
		foreach (string s in all)
			if (s.IndexOf(match, System.StringComparison.OrdinalIgnoreCase) >= 0) list.Add(s);
		return list;
	}

	public void SortAlphabetically()
	{
		mSprites.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
	}

	public void MarkAsChanged() { }
}
