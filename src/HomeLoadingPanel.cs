/*
 * A loading screen that shows a randomly chosen background texture and a progress bar that fills
 * over about three seconds, then closes itself. Open reuses an existing instance or opens a new
 * one. OnUIResLoaded picks the background and caches the bar that OnUpdate advances.
 */
using UnityEngine;

public class HomeLoadingPanel : UIScene
{
	private string m_bgAtlasCommonPath="Textures/loading/Image_loading_";
	private UIProgressBar process;
	public static HomeLoadingPanel Open()
	{
		var ui = Common.UIManager.Instance.FindUISceneByType<HomeLoadingPanel>(false);
		if( ui == null)
		{
			ui = Common.UIManager.Instance.OpenScene<HomeLoadingPanel>( "UI/Panel/Home/HomeLoadingPanel" );
		}
		else
		{
			ui.gameObject.SetActive( true );
		}
		return ui;
	}

	public static void Close()
	{
		var ui = Common.UIManager.Instance.FindUISceneByType<HomeLoadingPanel>(false);
		if( ui != null )
		{
			Common.UIManager.Instance.CloseScene( ui );
		}
	}
	
	protected override void OnUIResLoaded ()
	{
		int maxBgCount = Database.Cfgglobalsetup.GetInt("loading_image_x");
		// Random.Range with int arguments excludes the upper bound, so the index is
		// 0..maxBgCount-1 and the file suffix is 1..maxBgCount. For example, a setting of 4 gives
		// suffixes 1 to 4.
		int randNum = Mathf.Clamp(Random.Range(0, maxBgCount), 0, maxBgCount-1);
		string bgPath = m_bgAtlasCommonPath + (randNum+1).ToString();
		LoadBGByPath(bgPath);
		process = rootTransform.Find("Bar").GetComponent<UIProgressBar>();
	}
	
	
	private void LoadBGByPath(string pathStr)
	{
		bool isLoaded = false;
		// isLoaded is only true here if the callback runs before AsyncLoadTexture returns.
		// Otherwise the default texture is shown now and replaced when the callback fires, unless
		// the panel has closed by then.
		TextureLoader.AsyncLoadTexture(pathStr, (uiobj) =>
		                          {
			if(hasClosed) return;
			isLoaded = true;
			var ta=uiobj as Texture2D;
			SetTexture(ta);
		}, 255);
		if(!isLoaded)
		{
			
			Texture2D textureobj = TextureLoader.SyncloadTexture("Default/Texture/defaultLoading");
			
			SetTexture(textureobj);	
		}
		
	}
	private void SetTexture(Texture2D tex, bool fixWidth = true)
	{
		if(tex == null)
			return;
		GameObject bgobj = rootTransform.FindChild("BG").gameObject;
		UITexture bgtexture = Common.UnityUtils.RequireComponent<UITexture>(bgobj);	
		bgtexture.mainTexture = tex;
		UIRoot makeupFixRoot = Common.UIManager.Instance.root.GetComponent<UIRoot>();
		float adjustment = 1f;
		if(makeupFixRoot != null)
		{
			// The extra 0.02 makes the background slightly larger than the screen. For example, an
			// adjustment of 1 on a 1280-wide screen gives 1305.
			adjustment = makeupFixRoot.pixelSizeAdjustment+0.02f;
		}
		if(fixWidth)
		{
			bgtexture.width = (int)(ScreenTool.width * adjustment);
		}
		else
		{
			bgtexture.height = (int)(ScreenTool.height * adjustment);
		}
	}
	
	float deltTime = 0;
	public override void OnUpdate ()
	{
		base.OnUpdate ();

		if(process.value >= 1f)
		{
			Common.UIManager.Instance.CloseScene(this);
			return;
		}
		// Dividing by 3 makes the value reach 1 after about three seconds. The next frame then
		// closes the scene.
		deltTime += Time.deltaTime/3;
		process.value = deltTime;
	}
}
