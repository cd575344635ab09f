/*
 * Shows one purchase tile per pay entry, from a static list that Open deduplicates by item before
 * it creates or reactivates the panel. Each tile is tied to a RechargeMoney operation activity by
 * item name; tiles without a match are hidden, and matched ones show the activity's title, picture
 * and price, plus a bonus coin count while the player's claim count is below the activity's limit.
 * The panel rebuilds its tiles when player business info arrives, and the gift-list reply from
 * RechargeData redraws each tile in place. A tile click checks a server flag and hands its entry
 * to RechargeData.Pay.
 */
using UnityEngine;
using Common;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Network.Handler;
using Network.Messages;
using Locale;
using OperationActivity;
using PelnoTra;
using UniScene;
internal class RechargePanel : MaximizeBasePanel
{
	/// <summary>
	/// Static so Open can store the type and list before the panel's resources load; OnUIResLoaded
	/// reads them for the first build.
	/// </summary>
	private static TRechargeType mRechargeType = TRechargeType.cash;
	private static List<TPayData> mData = new List<TPayData>();

	public static RechargePanel Open(TRechargeType rechargeType = TRechargeType.cash, List<TPayData> payData = null)
	{
		// The same server flag gates paying in RCItem; when false a prompt is shown and null
		// returned, leaving the stored type and list unchanged.
		bool isSureToSetlocation = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673665u);
		if(isSureToSetlocation == false)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,Locale.TextManager.GetText_S(Locale.TextDef.personality_noPicFunc),null,null,0,MsgPriority.Low,true,true);
			return null;
		}

		mRechargeType = rechargeType;
		List<TPayData> payDataNoRepetition = new List<TPayData>();
		// Keeps the first entry per item name, e.g. items a, b, a give a, b; a null payData yields
		// an empty list that replaces the stored one.
		for (int i = 0; payData != null && i < payData.Count; i++) 
		{
			TPayData paydata = payData [i];
			TPayData have = payDataNoRepetition.Find((TPayData _a) => {
				if (_a.item.Equals(paydata.item)) {
					return true;
				}
				return false;
			});
			if (have == null) {
				payDataNoRepetition.Add (paydata);
			}
		}
		mData = payDataNoRepetition;
		// A newly opened scene builds its tiles in OnUIResLoaded from the static fields set above.
		RechargePanel pscene = UIManager.Instance.FindUISceneByType<RechargePanel>(true);
		if (pscene == null)
		{
			pscene = UIManager.Instance.OpenScene<RechargePanel>("UI/Panel/Shop/Recharge", true, true);
		}
		else
		{
			// An existing panel is reactivated; its items are rebuilt when new pay data is given.
			pscene.rootGameObject.SetActive(true);
			if (payData != null)
				pscene.ShowRechargeItems(mRechargeType, mData);
		}
		return pscene;
	}

	public override UISceneType sceneType
	{
		get { return UISceneType.Secondary; }
	}

	List<RCItem> m_items = new List<RCItem>();

	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();
		// The reply raises OnPlayerBusinessInfoBack, and the handler added below rebuilds tiles
		// with current claim counts.
		Singleton<OperationActivityManager>.Instance.RequestBusinessInfo(OperationActivity.OperationActivityType.RechargeMoney);
		GameObject closebtn = _rootTransform.FindChild("PublicUI/TopLeft/Close").gameObject;
		UIEventListener.Get(closebtn).onClick += OnClickClose;
		UITexture bg = _rootTransform.FindChild("PanelOffset/Bg").GetComponent<UITexture>();
		LoadTexture(bg,"Textures/UI/Base_Bg_76");
		ShowRechargeItems(mRechargeType, mData);
		
		// The matching removal is in OnClose.
		Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += updateInfoList;
	}

	void updateInfoList( OperationActivityType type , GS2U_BusinessPlayerInfo info)
	{
		// Rebuilds from the list stored by the last OnGetRCList; before any build it is null and
		// the call does nothing.
		OnGetRCList(m_rcData);
	}

	List<TPayData> m_rcData = null;

	/// <summary>
	/// Destroys the current tiles and clones the template once per entry, four per row at 235 units
	/// across and 347 down; e.g. index 5 goes to (235, -347).
	/// </summary>
	void OnGetRCList(List<TPayData> rcData)
	{
		// Returning on null keeps the existing tiles, so a null list never clears the panel.
		if (rootTransform == null || rcData == null)
			return;

		m_rcData = rcData;
		if (m_items != null)
		{
			for (int i = m_items.Count - 1; i >= 0; i--)
			{
				if (m_items[i].gameObject != null)
					UnityEngine.Object.Destroy(m_items[i].gameObject);
			}
		}
		m_items.Clear();
		Transform rc_list_grid = rootTransform.FindChild("PanelOffset/List/Grid");
		GameObject rc_item_clone = rootTransform.FindChild("PanelOffset/ItemClone").gameObject;
		if (rc_list_grid != null && m_rcData != null)
		{
			for (int i = 0; i < m_rcData.Count; i++ )
			{
				GameObject clone = null;
				clone = NGUITools.AddChild(rc_list_grid.gameObject, rc_item_clone);
				clone.AddComponent<RCItem>();
				clone.transform.localPosition = new Vector3(235 * (i % 4), -347 * (int)(i/4), 0);
				RCItem item = clone.GetComponent<RCItem>();
				item.SetupUI(m_rcData[i] , i);
				m_items.Add(item);
			}
			// The scroll view is looked up on the grid's parent and reset to its start position
			// after the rebuild.
			UIScrollView p = rc_list_grid.parent.GetComponent<UIScrollView>();
			if (p)
			{
				p.ResetPosition();
			}
		}

		m_selectRC = null;
	}

	void OnClose()
	{
		Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= updateInfoList;
		UIManager.Instance.CloseScene(this, true);
	}

	void OnClickClose(GameObject go)
	{
		OnClose();
	}

	#region 界面UI
	//RC list
	RCItem m_selectRC = null;
	#endregion

	void LoadTexture(UITexture bgTexture, string path)
	{
		// When the panel's texture is gone by the time the load finishes, or the result is not a
		// Texture2D, the loaded object is unloaded instead of kept.
		TextureLoader.AsyncLoadTexture(path, (retObject) =>
		{
			var newtexture = retObject as Texture2D;
			if (bgTexture != null && newtexture != null)
			{
				bgTexture.mainTexture = newtexture;
			}
			else
			{
				TextureLoader.UnloadTexture(ref newtexture);
			}

		}, 0);
	}

	/// <summary>
	/// The message itself is not read; each tile is redrawn from its stored entry and its index.
	/// </summary>
	public void OnGetRechargeHasGiftIDList(GS2U_RequestRechargeHasGiftIDListAck msg)
	{
		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].SetupUI(m_items[i].data, i);
		}
	}

	#region 充值列表与界面

	private void ShowRechargeItems(TRechargeType type, List<TPayData> rcData)
	{
		OnGetRCList(rcData);
	}
	#endregion

	#region 充值列表条目内部类
	private class RCItem : MonoBehaviour
	{
		private TPayData m_data;
		private OperationActivityInfo m_BuinessInfo;
		private GS2U_BusinessPlayerInfo m_playerbuinessInfo;
		public TPayData data { get { return m_data; } }
		/// <summary>
		/// Picked by tile index; indexes past the end use the last path.
		/// </summary>
		string[] m_vfxPathList = { "ui/vfx_25_181_1", "ui/vfx_25_181_2", "ui/vfx_25_181_3", "ui/vfx_25_181_4", "ui/vfx_25_181_5", "ui/vfx_25_181_6", "ui/vfx_25_181_7", "ui/vfx_25_181_8" };

		VFXffect vfxEffect;
		/// <summary>
		/// When RechargeMoney activities exist, binds the tile to the activity whose platform item
		/// id's second '/'-separated segment equals the entry's item, e.g. "x/gem_10" gives
		/// "gem_10"; with no activity list the tile stays visible and is drawn only if an earlier
		/// call bound an activity.
		/// </summary>
		public void SetupUI(TPayData data, int vfxindex)
		{
			m_data = data;
			if (Singleton<OperationActivityManager>.Instance.GetDataByType( OperationActivityType.RechargeMoney ) != null)
			{
				List<OperationActivityInfo> list = Singleton<OperationActivityManager>.Instance.GetDataByType( OperationActivityType.RechargeMoney );
				for (int i = 0; i < list.Count; i++ )
				{
					string[] temparray = list[i].business.m_platformItemID.Split('/');
					string GooglePayItemName = list[i].business.m_platformItemID;
					GooglePayItemName = temparray[1];
					// Match requires an equal item name, and a later matching entry overwrites an earlier one.
					if(GooglePayItemName.Equals(data.item))
					{
						m_BuinessInfo = list[i];
					}
				}

				// m_BuinessInfo is not reset per call, so on a redraw an earlier match stays bound
				// even when none matches now.
				if (m_BuinessInfo == null)
				{
					gameObject.SetActive( false );
					return;
				}

			}

			m_playerbuinessInfo = Singleton<OperationActivityManager>.Instance.GetPlayerInfoByType( OperationActivityType.RechargeMoney );


			if (m_data != null && m_BuinessInfo != null)
			{
				UILabel title = transform.FindChild("Title").GetComponent<UILabel>();
				title.text = m_BuinessInfo.business.m_name;
				UITexture icon = transform.FindChild("IconTex").GetComponent<UITexture>();
				GameObject ReiceImage = transform.FindChild("Give").gameObject;
				ReiceImage.gameObject.SetActive( false );
				UILabel giveUI = transform.FindChild("Give/Give").GetComponent<UILabel>();
				UILabel cashUI = transform.FindChild("Diammond").GetComponent<UILabel>();
				UILabel BtnTextUI = transform.FindChild("BuyBtn/Label").GetComponent<UILabel>();
				GameObject rcButton = transform.Find("BuyBtn").gameObject;
				UIEventListener.Get(rcButton).onClick = OnClickRecharge;
				if (BtnTextUI)
				{
					string time = RechargeData.GetCashFlag() + m_data.discount_price;
					// Without player business info the claim count stays 9999, which hides the
					// bonus unless the activity's limit is higher; with info but no record for
					// this activity it is 0.
					int number = 9999;
					if (m_playerbuinessInfo != null)
					{
						if (m_playerbuinessInfo.m_claimNum != null)
						{
							ActivityNum activitynum = m_playerbuinessInfo.m_claimNum.Find( _a => {
							if (_a.m_id == m_BuinessInfo.business.m_id)
							{
								return true;
							}
							return false;
							} );
							if (activitynum != null)
							{
								number = ( int )activitynum.m_claimNum;
							}
							else
							{
								number = 0;
							}
						}
						else
						{
							number = 0;
						}
					}

					// Example: limit 1 with 0 claims shows the bonus coin badge; 1 claim hides it.
					if (number < ( long )m_BuinessInfo.business.m_claimNum)
					{
						ReiceImage.gameObject.SetActive( true );
						giveUI.text = m_BuinessInfo.business.m_rewardCoinNum.ToString();
					}
					BtnTextUI.text = time;
				}
				// Only the first '|'-separated path is used for the icon; type 1 loads it from a
				// local file, any other type from the recharge texture folder.
				string[] picPath = m_BuinessInfo.business.m_pic.Split( '|' );
				LoadTexture(icon, "Textures/Recharge/" + m_BuinessInfo.business.m_pic);
				if (m_BuinessInfo.business.m_picType == 1)
				{
					StartCoroutine( LoadLocalTexture(icon, picPath[0]) );
				}
				else
				{
					LoadTexture( icon, "Textures/Recharge/" + picPath[0] );
				}
				if (cashUI)
				{
					cashUI.text = m_data.amount.ToString();
				}

				if (vfxindex >= m_vfxPathList.Length)
				{
					vfxindex = m_vfxPathList.Length - 1;
				}
				LoadVFX(m_vfxPathList[vfxindex], transform.FindChild("vfx"), LayerUtils.UITop);

			}
		}

		void OnClickRecharge(GameObject go)
		{
			// Checked again at click time, so a change to the flag after opening still blocks
			// payment.
			bool isSureToSetlocation = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool( 1673665u );
			if (isSureToSetlocation == false)
			{
				Singleton<SinglePanelMgr>.Instance.MessagePanel( MsgType.SystemPrompt, Locale.TextManager.GetText_S( Locale.TextDef.personality_noPicFunc ), null, null, 0, MsgPriority.Low, true, true );
				return;
			}
			if (m_data != null)
			{
				RechargeData.Pay(m_data);
			}
		}

		void LoadVFX(string path,Transform parent, int Layer)
		{
			// Loads only when no effect is attached yet, so redraws keep the existing effect.
			if (vfxEffect == null)
			{
				Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>(path,
					true,
					(vfx_halo, arrObj) =>
					{
						if (vfx_halo == null)
							return;

						// Unloads the loaded effect when this item was destroyed before the load
						// finished.
						if (this == null)
						{
							Singleton<VFXManager>.Instance.Unload(vfx_halo);
							return;
						}

						//先释放旧的VFX
						if (vfxEffect != null)
						{
							Singleton<VFXManager>.Instance.Unload(vfxEffect);
							vfxEffect = null;
						}
						UnityUtils.SetLayerRecursively(vfx_halo.transform, Layer, true);
						vfx_halo.transform.SetParent(arrObj[0] as Transform);
						vfx_halo.transform.localPosition = Vector3.zero;
						vfx_halo.transform.localScale = Vector3.one * 10;
						vfxEffect = vfx_halo;
					},
					parent);
			}
		}

		public IEnumerator LoadLocalTexture(UITexture mTexture , string filePath)
		{
			// Builds a file URL from the raw path and waits for the load; if the tile's texture is
			// gone by then, the loaded texture is destroyed.
			WWW www = new WWW(("file://" + filePath));
			yield return www;
			
			if(mTexture != null)
			{
				mTexture.mainTexture = www.texture;
			}
			else
			{
				Destroy(www.texture);
			}
		}

		void OnDestroy()
		{
			// Skips the release when the VFX manager instance is already null.
			if (vfxEffect != null && Singleton<VFXManager>.Instance != null)
			{
				Singleton<VFXManager>.Instance.Unload(vfxEffect);
			}
		}

		/// <summary>
		/// Same rule as the panel's loader: a texture that cannot be applied is unloaded.
		/// </summary>
		void LoadTexture(UITexture bgTexture, string path)
		{
			TextureLoader.AsyncLoadTexture(path, (retObject) =>
			{
				var newtexture = retObject as Texture2D;
				if (bgTexture != null && newtexture != null)
				{
					bgTexture.mainTexture = newtexture;
				}
				else
				{
					TextureLoader.UnloadTexture(ref newtexture);
				}

			}, 0);
		}

	}
	#endregion
}
