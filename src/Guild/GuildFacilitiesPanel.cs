/*
 * Lets the player pick one of the all, other or self options for placing a guild ride facility
 * from a goods item, and defines two small data holders. Open keeps the item in a static field and
 * shows or reactivates the panel. The confirm button checks the ride distance with GuildManager,
 * then sends the item's unique ID with the chosen mode and closes.
 */
using UnityEngine;
using Guild;

namespace Guild {
	/// <summary>
	/// Stores a ride player message together with a saved position and a numeric code.
	/// </summary>
	public class RideRoleInfo {

		public Network.Messages.RidePlayerInfo rr;
		public Vector3 oldPos;
		public ulong code;

		public RideRoleInfo(Network.Messages.RidePlayerInfo r, Vector3 op, ulong co) {
			rr = r;
			oldPos = op;
			code = co;
		}
	}

	public class FacilitiesInfo {

		public int id;
		public int level;
		public Database.Cfgguild_ride ride;

		/// <summary>
		/// The ride config is resolved at construction through GuildManager, so the manager must be
		/// ready before this runs.
		/// </summary>
		public FacilitiesInfo(int _id, int _level) {
			id = _id;
			level = _level;
			ride = Singleton<GuildManager>.Instance.GetRideByIDAndLevel(id, level);
		}
	}

	public class GuildFacilitiesPanel : UIScene {

		public const int GodID = 30026;
		private  GuildManager mgr;

		private GameObject okBtn;
		private GameObject cancelBtn;

		private GameObject selectAllBtn;
		private GameObject selectOtherBtn;
		private GameObject selectSelfBtn;


		/// <summary>
		/// This is static so that Open can set it before the panel instance exists; it is read when
		/// confirming.
		/// </summary>
		private static Goods.GoodsInfoBase rideItem;
		private GameObject currentSelect;

		/// <summary>
		/// Reactivates an existing instance instead of opening a second one.
		/// </summary>
		public static GuildFacilitiesPanel Open(Goods.GoodsInfoBase _info) {
			rideItem = _info;

			GuildFacilitiesPanel p = Common.UIManager.Instance.FindUISceneByType<GuildFacilitiesPanel>();
			if (p == null)
			{
				p = Common.UIManager.Instance.OpenScene<GuildFacilitiesPanel>("UI/Panel/Guild/GuildFacilitiesPanel", true);
			}
			else
			{
				p.gameObject.SetActive(true);
			}
			return p;
		}

		#region UIBase methods

		protected override void OnUIResLoaded()
		{
			mgr = GuildManager.Instance;

			okBtn = rootTransform.Find( "ButtonOne" ).gameObject;
			cancelBtn = rootTransform.Find( "ButtonTwo" ).gameObject;
			selectAllBtn = rootTransform.Find ("InformationText/all/bg").gameObject;
			// The all option starts out selected.
			currentSelect = selectAllBtn;
			selectOtherBtn = rootTransform.Find ("InformationText/other/bg").gameObject;
			selectSelfBtn = rootTransform.Find ("InformationText/self/bg").gameObject;

			UIEventListener.Get( cancelBtn ).onClick += Close;
			UIEventListener.Get( okBtn ).onClick += SetFacilities;
			UIEventListener.Get (selectAllBtn).onClick += SelcetObject;
			UIEventListener.Get( selectOtherBtn ).onClick += SelcetObject;
			UIEventListener.Get( selectSelfBtn ).onClick += SelcetObject;
		}

		private void SetFacilities( GameObject obj ) {
			if ( rideItem == null ) return;
			Database.Cfgride cfg = Database.Cfgride.Get ((int)rideItem.m_id);
			// When the distance check fails, the panel closes and a low-priority prompt is shown,
			// and no request is sent.
			if (cfg != null && !GuildManager.Instance.CanBuildSet (cfg.ride_distance)) {
				Common.UIManager.Instance.CloseScene (this);

				Singleton<SinglePanelMgr>.Instance
					.MessagePanel (MsgType.SystemPrompt, Locale.TextManager.GetText_S (Locale.TextDef.ride_distance), null, null, 0, MsgPriority.Low);
				return;
			}
			byte change = 0;


			// Mode passed to RequestUseRideSet: 1 for all, 2 for other, and 3 for self or any
			// other selection.
			if (currentSelect == selectAllBtn) 
			{
				change = 1;
			} 
			else if (currentSelect == selectOtherBtn)
			{
				change = 2;
			} 
			else 
			{
				change = 3;
			}

			GuildManager.Instance.RequestUseRideSet( rideItem.m_uid,change);
			Common.UIManager.Instance.CloseScene( this );
		}

		private void Close( GameObject obj ) {
			Common.UIManager.Instance.CloseScene( this );
		}

		/// <summary>
		/// Turns on the new row's select marker before clearing the old one; a click on the
		/// selected row is ignored.
		/// </summary>
		void SelcetObject( GameObject clickedRow)
		{
			if (clickedRow == currentSelect) return;

			clickedRow.transform.parent.Find("select").gameObject.SetActive(true);
			if (currentSelect != null) currentSelect.transform.parent.Find("select").gameObject.SetActive(false);
			currentSelect = clickedRow;

		}

		protected override void OnPreDestroy()
		{

		}

		#endregion
	}
}
