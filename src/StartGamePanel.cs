/*
 * Login start screen. When resources load it finds the widgets, loads the logo texture
 * asynchronously, writes the version labels, positions the start button and wires the notice,
 * manual-update and background-download controls. It then calls StartGameBtnHandler itself after
 * 0.1 s, so platform login begins without a click. The background-download choice is stored in
 * PlayerPrefs under EnableBGDownload as ENABLE or DISABLE. OnStart shows the checkbox only when
 * ResourcePatch.canUpdateToNextRes is true and syncs its tick mark with the stored value.
 */
using UnityEngine;
using Common;
using Common.CommonHelper;

public class StartGamePanel : UIScene
{
	public const string PLAYER_PREFS_ENABLE_BG_DOWNLOAD = "EnableBGDownload";
	public const int ENABLE = 1;
	public const int DISABLE = 0;

	private GameObject m_btnSwitchAccount = null;

	private GameObject m_startGameBtn = null;
	private GameObject m_gameResVersion_Label = null;
	private GameObject m_gameVersion_Label = null;
	private GameObject m_gameLog = null;
	private UITexture m_texLoginSun = null;
	private static bool isFirstOpen = true;
	public static float sunSpeed = 0.5f;

	private Transform m_anualUpdateBtn = null;
	private Transform m_setAutoBGDownloadCheckBox = null;
	private GameObject m_checkConfirmUI = null;
	private GameObject m_StartGamePanel_CenterAnchor_GameMark_GameObject = null;
	private Transform m_StartGamePanel_CenterAnchor_GameMark_Transform = null;
	private UISprite m_StartGamePanel_CenterAnchor_GameMark_UISprite = null;

	public static StartGamePanel Open()
	{
		StartGamePanel scene = UIManager.Instance.FindUISceneByType<StartGamePanel>();
        if (scene == null)
        {
            scene = UIManager.Instance.OpenScene<StartGamePanel>("UI/Panel/LoginProccessPanel/StartGamePanel");
        }
        else
        {
            scene.gameObject.SetActive(true);
        }
	
		return scene;
	}

	public static void Close()
	{
		StartGamePanel scene = UIManager.Instance.FindUISceneByType<StartGamePanel>();
		if(scene != null)
		{
			UIManager.Instance.CloseScene(scene);
		}
	}

	protected override void OnUIResLoaded()
	{
		m_gameLog = rootTransform.FindChild("CenterAnchor/GameLog").gameObject;

		if(m_gameLog != null)
		{
			UITexture Logotexture = m_gameLog.GetComponent<UITexture>();
			TextureLoader.AsyncLoadTexture("Textures/login/logo", delegate(UnityEngine.Object texture)
			{
				Texture2D t2d = texture as Texture2D;
				// A texture that arrives while the logo widget exists is recorded in
				// m_dynaUsedTextures and displayed. Otherwise it is unloaded right away.
				if(texture != null && Logotexture != null)
				{
					m_dynaUsedTextures.Add(t2d);
					Logotexture.mainTexture = t2d;
				}
				else
				{
					TextureLoader.UnloadTexture(ref t2d);
				}

			});
		}

		m_startGameBtn = rootTransform.FindChild("BottomAnchor/StartGameBtn").gameObject;
		m_gameResVersion_Label = rootTransform.FindChild("BottomRightAnchor/GameResVersion_Label").gameObject;
		m_gameVersion_Label = rootTransform.FindChild("BottomRightAnchor/GameVersion_Label").gameObject;
		// The manual update button is hidden here and again in OnStart.
		m_anualUpdateBtn = rootTransform.FindChild("BottomLeftAnchor/ManualUpdateBtn");
		if(m_anualUpdateBtn != null){
			m_anualUpdateBtn.gameObject.SetActive(false);
		}
		m_setAutoBGDownloadCheckBox = rootTransform.FindChild("checkboxanchor/setautoupdata");
		// This child is the tick mark that setCheckBoxUI shows or hides.
		m_checkConfirmUI = rootTransform.FindChild("checkboxanchor/setautoupdata/setautoupdata_OK").gameObject;
		Transform tempRootTransform = this.rootTransform;
		m_StartGamePanel_CenterAnchor_GameMark_Transform = tempRootTransform.FindChild("CenterAnchor/GameMark");
		if(m_StartGamePanel_CenterAnchor_GameMark_Transform != null)
		{
			m_StartGamePanel_CenterAnchor_GameMark_GameObject = m_StartGamePanel_CenterAnchor_GameMark_Transform.gameObject;
			m_StartGamePanel_CenterAnchor_GameMark_UISprite= m_StartGamePanel_CenterAnchor_GameMark_Transform.GetComponent<UISprite>();
		}

		InitPanelObj();
		InitPanelFunc();
		InitPanelFonts();

		Transform notice = rootTransform.FindChild("TopRight/Notice");
		if(notice != null)
		{
			UIEventListener.Get(notice.gameObject).onClick = delegate(GameObject gobject)
			{
				StartGameNoticePanel panel = StartGameNoticePanel.Open ();
				GameNoticeData.Instance.ReadDownLoadedLoginNoticeText(GameNoticeData.noticeMessage);
				string titlemsg=GameNoticeData.startGameNoticeMessage;
				panel.ShowContent (titlemsg);
			};
		}
		

		// The start button is also positioned by InitPanelObj. The placement only depends on
		// manualHeight, so this second call lands on the same position.
		InitBoxCollider();

		// Added with +=, alongside the timed automatic call below.
		UIEventListener.Get(m_startGameBtn).onClick += StartGameBtnHandler;

		PlatformInterface.LogMark(3);

		// Starts login automatically 0.1 s after load without waiting for the button.
		TimerUtil.SetTimeOut(0.1f , delegate { 
			StartGameBtnHandler(null);
		});
	}

	protected override void OnStart()
	{
		base.OnStart ();
		if (m_anualUpdateBtn != null) {
			m_anualUpdateBtn.gameObject.SetActive (false);
		}

		if (m_setAutoBGDownloadCheckBox != null) {
			m_setAutoBGDownloadCheckBox.gameObject.SetActive(ResourcePatch.canUpdateToNextRes() == true);
		}
		// DISABLE is the default when the key has never been written, so the tick starts hidden.
		setCheckBoxUI (PlayerPrefs.GetInt(PLAYER_PREFS_ENABLE_BG_DOWNLOAD, DISABLE));
	}

	public override void OnUpdate()
	{

	}

	private void InitPanelObj()
	{
		InitBoxCollider();

		// 游戏主版本号
		string gameResVersion = "GV " + LocalVersion.Instance.resVersion;
		WriteLabel(m_gameResVersion_Label, gameResVersion);

		// 游戏版本号
		string gameVersion = "CV " + LocalVersion.Instance.appVersion;
		WriteLabel(m_gameVersion_Label, gameVersion);
	}
	private static UIEventListener.VoidDelegate cbk;
	private void btnSwitchAccountHandler(GameObject go)
	{
		PlatformInterface.Logout();
	}

	private void InitPanelFunc()
	{
		if (m_anualUpdateBtn != null) {
			// Clearing onClick before adding the handler means repeated calls never stack
			// duplicate handlers.
			UIEventListener.Get(m_anualUpdateBtn.gameObject).onClick = null;
			UIEventListener.Get(m_anualUpdateBtn.gameObject).onClick += ResourcePatch.checkWhetherCanUpdateToNextRes;
		}
		if (m_setAutoBGDownloadCheckBox != null) {
			UIEventListener.Get(m_setAutoBGDownloadCheckBox.gameObject).onClick = null;
			UIEventListener.Get(m_setAutoBGDownloadCheckBox.gameObject).onClick += setAutoBGDownloadRes;
		}
	}

	/// <summary>
	/// 选项后台更新 
	/// </summary>
	/// <param name="go"></param>
	public void setAutoBGDownloadRes(GameObject go) 
	{
		// A toggle: a stored 0 becomes 1, and any other value becomes 0. It is saved before the
		// tick is updated.
		int currentStatus = PlayerPrefs.GetInt(PLAYER_PREFS_ENABLE_BG_DOWNLOAD, DISABLE);
		if (currentStatus == DISABLE) {
			currentStatus = ENABLE;
		} else {
			currentStatus = DISABLE;
		}
		PlayerPrefs.SetInt(PLAYER_PREFS_ENABLE_BG_DOWNLOAD, currentStatus);
		setCheckBoxUI (currentStatus);
	}

	/// <summary>
	/// 初始化界面上的文字
	/// </summary>
	private void InitPanelFonts()
	{
		if (m_anualUpdateBtn != null)
			UIHelps.WriteLabel(m_anualUpdateBtn.gameObject, "ManualUpdate_Label", global::Locale.TextManager.GetText_S(global::Locale.TextDef.manualupdate_update));
	}

	private void InitBoxCollider()
	{
		// The button is placed at 20% of the root's manualHeight above centre, for example 720
		// gives y = 144.
		float manualHeight = UIManager.Instance.root.GetComponent<UIRoot>().manualHeight;
		float activeScale = UIHelps.activeScale;

		if(m_startGameBtn != null)
		{
			float temY = manualHeight * 0.2f;
			m_startGameBtn.transform.localPosition = new Vector3(0F, temY, 0F);
		}
	}

	private void setCheckBoxUI(int value) {
		if (this.m_checkConfirmUI == null) {
			return;
		}		
		// The tick is visible only for ENABLE. Any other value, including unexpected ones, hides
		// it.
		m_checkConfirmUI.SetActive (value == ENABLE);
	}

	private void StartGameBtnHandler(GameObject go)
	{
		// Starts the platform login, then releases the login logic data.
		GameLoginModule.DoPlatFormLogin ();	
		Singleton<LoginLogic>.Instance.ReleaseData ();
		PlatformInterface.LogMark (4);
	}

	void ClosePanel( GameObject go )
	{
		UIManager.Instance.CloseScene( this );
	}

	void WriteLabel(GameObject go, string text)
	{
		UIHelps.WriteLabel(go, text);
	}
}
