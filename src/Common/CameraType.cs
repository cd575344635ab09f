namespace Common
{
	/// <summary>
	/// The extra cameras UIManager opens and closes on request (UI model views, effect and 3D UI
	/// cameras). CameraUI, CameraUITop and CameraMain name the fixed cameras.
	/// </summary>
	public enum CameraType
	{
		ALL_PANELS_BLUR_EFFECT_CAMERA = 0,
		Arena = 1,
		Argument = 2,
		CLOSET = 3,
		CREATE_PLAYER_UI = 4,
		CT_3D = 5,
		CT_CAMERA_EFFECT = 6,
		Camera3D = 7,
		CameraMain = 8,
		CameraUI = 9,
		CameraUITop = 10,
		Full3D = 11,
		GuildBGCamera = 12,
		Life = 13,
		Lottery = 14,
		MonsterHandbook = 15,
		NGUITeamRoom = 16,
		Normal = 17,
		RANK_CAMERA = 18,
		Role = 19,
		StarMoonRoleCameraType = 20,
		THIRTYDAY_CAMERA = 21,
		TalkCamera = 22,
		ThreeD = 23,
		UICamera = 24,
		UICamera3 = 25,
		UICamera_World = 26,
		UIModel_Role_Camera = 27,
		UIRole = 28,
		UI_Optimize = 29,
		WingCamera = 30,
		newAchieve = 31,
	}
}
