// Stand-in for NGUI's UISpriteAnimation: plays the sprites of its sprite's atlas whose names
// start with namePrefix (or the list given with SetSprites), framesPerSecond, looping or once.
using System.Collections.Generic;
using UnityEngine;

public class UISpriteAnimation : MonoBehaviour
{
	[HideInInspector] [SerializeField] protected int mFPS = 30;
	[HideInInspector] [SerializeField] protected string mPrefix = "";
	[HideInInspector] [SerializeField] protected bool mLoop = true;
	protected int mLoopCount = 0;
	protected int mCycles = 0;
	[HideInInspector] [SerializeField] protected bool mSnap = true;

	protected UISprite mSprite;
	protected float mDelta = 0f;
	protected int mIndex = 0;
	protected bool mActive = true;
	protected List<string> mSpriteNames = new List<string>();
	protected bool mExplicitSprites = false;

	public int frames { get { return mSpriteNames.Count; } }

	public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

	public string namePrefix
	{
		get { return mPrefix; }
		set
		{
			if (mPrefix != value)
			{
				mPrefix = value;
				mExplicitSprites = false;
				RebuildSpriteList();
			}
		}
	}

	/// <summary>This copy's loop count: a positive count plays that many cycles and stops; zero or
	/// less loops for ever.</summary>
	public int loop { get { return mLoopCount; } set { mLoopCount = value; mLoop = value <= 0; mCycles = 0; } }

	/// <summary>Whether the animation loops for ever.</summary>
	public bool isLoop { get { return mLoop; } set { mLoop = value; mLoopCount = value ? 0 : 1; } }

	/// <summary>Whether each frame sizes the sprite to its pixel size.</summary>
	public bool snap { get { return mSnap; } set { mSnap = value; } }

	public bool isPlaying { get { return mActive; } }

	/// <summary>Plays these sprite names in order (this copy's addition to NGUI) from the first frame.</summary>
	public void SetSprites(List<string> spritesName)
	{
		mSpriteNames.Clear();
		if (spritesName != null) mSpriteNames.AddRange(spritesName);
		mExplicitSprites = true;
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mIndex = 0;
		mDelta = 0f;
		mActive = true;
		UpdateSprite();
	}

	protected virtual void Start() { RebuildSpriteList(); }

	protected virtual void Update()
	{
		if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && mFPS > 0)
		{
			mDelta += Time.deltaTime;
			float rate = 1f / mFPS;
			while (rate < mDelta)
			{
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				if (++mIndex >= mSpriteNames.Count)
				{
					mIndex = 0;
					mActive = mLoop || ++mCycles < mLoopCount;
				}
				if (mActive) UpdateSprite();
				else break;
			}
		}
	}

	void UpdateSprite()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (mSprite == null || mSpriteNames.Count == 0) return;
		if (mIndex >= mSpriteNames.Count) mIndex = 0;
		mSprite.spriteName = mSpriteNames[mIndex];
		if (mSnap) mSprite.MakePixelPerfect();
	}

	/// <summary>Lists the atlas sprites that start with the prefix, sorted by name.</summary>
	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		if (mExplicitSprites) return;
		mSpriteNames.Clear();
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UISpriteData> sprites = mSprite.atlas.spriteList;
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];
				if (string.IsNullOrEmpty(mPrefix) || sprite.name.StartsWith(mPrefix)) mSpriteNames.Add(sprite.name);
			}
			mSpriteNames.Sort(string.CompareOrdinal);
		}
	}

	public void Play() { mActive = true; }

	public void Pause() { mActive = false; }

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		UpdateSprite();
	}
}
