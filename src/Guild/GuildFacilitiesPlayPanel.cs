/*
 * Shows a leave button while the player uses a guild facility, hiding parts of the main panel and
 * forcing the UI mask off. Destroying the panel reverses both and closes any open camera panel.
 * Open and Close are static, so callers need no instance.
 */
using UnityEngine;
using Guild;
using Network.Messages;

namespace Guild {
public class GuildFacilitiesPlayPanel : UIScene {

	private GameObject leaveBtn;

	private static RidePlayerInfo fInfo;

	public static GuildFacilitiesPlayPanel Open(RidePlayerInfo info) {

		fInfo = info;

		GuildFacilitiesPlayPanel p = Common.UIManager.Instance.FindUISceneByType<GuildFacilitiesPlayPanel>();
		if (p == null)
		{
			p = Common.UIManager.Instance.OpenScene<GuildFacilitiesPlayPanel>("UI/Panel/Guild/GuildFacilitiesPlayPanel", false);
		}
		else
		{
			p.gameObject.SetActive(true);
		}
		return p;

	}

	public static void Close() {

		GuildFacilitiesPlayPanel p = Common.UIManager.Instance.FindUISceneByType<GuildFacilitiesPlayPanel>();
		if (p != null)
		{
			Common.UIManager.Instance.CloseScene(p);
		}

	}

	protected override void OnUIResLoaded()
	{
		MainPanel p;
		p = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
		if (p)
		{
			p.ShowMainByGuildFacilities(false);
		}
		// Reset to false in OnPreDestroy.
		UIMask.forceHide = true;
		leaveBtn = rootTransform.Find("right/leave").gameObject;
		// Leaving only sends RequestDownRideSet and does not close this panel itself.
		UIEventListener.Get(leaveBtn).onClick = delegate(GameObject o)
		{
			GuildManager.Instance.RequestDownRideSet(); ;
		};
	}

	void Init() {

	}

	private void Close( GameObject obj ) {
		Common.UIManager.Instance.CloseScene( this );
	}

	protected override void OnPreDestroy()
	{
		UIMask.forceHide = false;
		MainPanel p;
		p = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
		if (p)
		{
			p.ShowMainByGuildFacilities(true);
		}

		CameraPanel cameraP;
		cameraP = Common.UIManager.Instance.FindUISceneByType<CameraPanel>();
		if (cameraP)
		{
			CameraPanel.Close();
		}
	}

}

}
