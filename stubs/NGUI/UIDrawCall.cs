// Stand-in for NGUI's UIDrawCall: a batch of widgets sent to the GPU. Nothing is rendered here;
// it only keeps the values that code reads (render queue, clipping kind).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping : int
	{
		None = 0,
		TextureMask = 1,
		SoftClip = 3,
		ConstrainButDontClip = 4,
	}

	public int depthStart = int.MaxValue;
	public int depthEnd = int.MinValue;
	public UIPanel manager;
	public UIPanel panel;
	public Texture2D clipTexture;
	public bool alwaysOnScreen = false;
	public bool isDirty = false;

	int mRenderQueue = 3000;
	Material mMaterial;
	Texture mTexture;
	Shader mShader;

	public int renderQueue
	{
		get { return mRenderQueue; }
		set { mRenderQueue = value; }
	}

	public int sortingOrder { get; set; }

	public int finalRenderQueue { get { return mRenderQueue; } }

	public Material baseMaterial { get { return mMaterial; } set { mMaterial = value; } }

	public Material dynamicMaterial { get { return mMaterial; } }

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	public Shader shader { get { return mShader; } set { mShader = value; } }

	public int triangles { get { return 0; } }
}
