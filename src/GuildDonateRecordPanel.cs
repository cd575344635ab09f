/*
 * Lists the guild loop-task giving history held by GuildManager, one row per record with the other
 * player, the item, the direction and the elapsed time. UpdateUI reuses rows named by index under
 * the grid, clones the template only when a row is missing, and hides surplus rows. Each row
 * stores the other player's role ID, so OnPicDownloadHandler can swap a downloaded head picture
 * into matching rows; clicking an item opens its tips.
 */
using UnityEngine;
using System;
using Database;
using Network.Messages;
using Common;
using Friends;
using Vectrosity;
using PelnoTra;

public class GuildDonateRecordPanel : UIScene
{
	private GameObject tmp;
	private UIScrollView scrol;
	private UIGrid grid;
	
	private GameObject close;

	/// <summary>
	/// Localized labels and arrow sprites for rows where the local player sent or received the
	/// item.
	/// </summary>
	private string sendTip = "";
	private string getTip = "";

	private string sendSprite = "Arrow_2_1";
	private string getSprite = "Arrow_2_0";
	
	private Guild.GuildManager mgr;

	/// <summary>
	/// Local role ID, compared with each record's sender to decide the row's direction.
	/// </summary>
	private ulong mRoleID;

	protected override void OnUIResLoaded()
	{
		sendTip = Locale.TextManager.GetText_S(Locale.TextDef.guild_wishstrings_10);
		getTip = Locale.TextManager.GetText_S(Locale.TextDef.guild_wishstrings_11);

		mRoleID = LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
		mgr = Singleton<Guild.GuildManager>.Instance;

		tmp = this.rootTransform.Find("tmp").gameObject;
		close = this.rootTransform.Find("mask").gameObject;
		scrol = this.rootTransform.Find("panel").GetComponent<UIScrollView>();
		grid = this.rootTransform.Find("panel/grid").GetComponent<UIGrid>();

		UIEventListener.Get(close).onClick = ClosePanel;
		
		// Subscribed here and removed in OnPreDestroy, so downloads that finish while the panel
		// exists update its rows.
		RoleHeadPicManager.Instance.onPicDownload += OnPicDownloadHandler;
		
		UpdateUI();
	}
	
	protected override void OnPreDestroy()
  	{
		if (RoleHeadPicManager.Instance != null)
		{
			RoleHeadPicManager.Instance.onPicDownload -= OnPicDownloadHandler;
		}
	}

	/// <summary>
	/// Hides the panel rather than destroying it, so rows and the download subscription stay alive;
	/// the scroll position is reset for the next opening.
	/// </summary>
	public void ClosePanel(GameObject obj)
	{
		scrol.ResetPosition();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Rows are matched to history entries by their index name, so calling this again refreshes
	/// existing rows. Example: 3 records and 5 existing rows refresh rows 0 to 2 and hide rows 3
	/// and 4.
	/// </summary>
	public void UpdateUI()
	{
		Transform row = null;

		Transform parent = grid.transform;

		GuildLoopTaskGiveHistory2 info = null;
		bool isSend = false;

		GameObject isPiece = null;
		int quality = 0;
		string iconName = "";
		ResourceType resType = ResourceType.Item;
		Cfgitem csg;
		Cfgequipment csgEquip;
		
		for (int i = 0; i < mgr.loopTaskGetHistory.Count; i++)
		{
			info = mgr.loopTaskGetHistory[i];
			row = parent.Find(i.ToString());
			if (row == null)
			{
				row = NGUITools.AddChild(parent.gameObject,tmp).transform;
				row.name = i.ToString();
			}

			row.gameObject.SetActive(true);

			// When the sender is the local player the record is outgoing and the row shows the
			// target; otherwise it shows the sender.
			isSend = info.m_history.m_roleID == mRoleID;
			
			ulong roleID = isSend ? info.m_history.m_tarRoleID : info.m_history.m_roleID;
			
			// OnPicDownloadHandler matches downloads against this stored role ID.
			Common.UICustomDataHolder.Get(row.gameObject).data = roleID;
			
			InitHead(info.m_race, info.m_sex, info.m_career, info.m_head, roleID, row.Find("head/icon").GetComponent<UISprite>(), row.Find("head/Texture").GetComponent<UITexture>());
			
			row.Find("lv/value").GetComponent<UILabel>().text = info.m_level.ToString();
			row.Find("name").GetComponent<UILabel>().text = mgr.GetLoopTaskGetNameByID(roleID);

			isPiece = row.Find("item/piece").gameObject;

			quality = 0;
			iconName = "";
			resType = ResourceType.Item;

			//看Info.m_history.m_itemID < 30000 是道具还是装备
			if (info.m_history.m_itemID < 30000)
			{
				csg = Cfgitem.Get(info.m_history.m_itemID);
				quality = csg.quality;
				iconName = csg.iconPath.ToString();

				// The piece marker is shown only for items of type 28.
				isPiece.SetActive(csg.itemType == 28);
			}
			else
			{
				isPiece.SetActive(false);
				resType = ResourceType.Equip;
				csgEquip = Cfgequipment.Get(info.m_history.m_itemID);
				quality = csgEquip.QualityType;
				iconName = csgEquip.Icon.ToString();
			}

			// A new ItemInfo that carries only the ID is enough for ClickItem, which reads only
			// m_id.
			Goods.ItemInfo itemData = new Goods.ItemInfo();
			itemData.m_id = (uint)info.m_history.m_itemID;
			
			GameObject itemBtn = row.Find("item").gameObject;
			UICustomDataHolder.Get(itemBtn).data = itemData;
			
			UIEventListener.Get(itemBtn).onClick = ClickItem;
			// The frame sprite is chosen by quality; for example, quality 3 uses Gridbak_3.
			itemBtn.GetComponent<UISprite>().spriteName = "Gridbak_"+quality;
			
			UIResourPath.SetAllIcon(resType, row.Find("item/icon").GetComponent<UISprite>(), iconName.ToString());
			
			row.Find("opType").GetComponent<UILabel>().text = isSend ? sendTip : getTip;
			row.Find("opType/arrow").GetComponent<UISprite>().spriteName = isSend ? sendSprite : getSprite;
			
			// The record time is in seconds after GameTime.beginAt and is shown as
			// FriendsManager's relative tip.
			DateTime beginTime = GameTime.beginAt.AddSeconds(info.m_history.m_time);
			row.Find("time").GetComponent<UILabel>().text = FriendsManager.GetLastOnlineTip(beginTime);
			
		}

		// Surplus rows left from an earlier, longer history are hidden rather than destroyed.
		if (mgr.loopTaskGetHistory.Count < parent.childCount)
		{
			Transform itemT = null;

			for (int i = mgr.loopTaskGetHistory.Count; i < parent.childCount; i++)
			{
				itemT = parent.Find(i.ToString());
				if (itemT != null)
				{
					itemT.gameObject.SetActive(false);
				}
			}
		}

		grid.Reposition();
	}

	/// <summary>
	/// Uses the same 30000 split as UpdateUI: lower IDs open item tips by ID, and higher ones look
	/// up the equipment and pass its quality. A missing equipment entry shows nothing.
	/// </summary>
	void ClickItem(GameObject icon)
	{
		Goods.GoodsInfoBase goodsInfo = UICustomDataHolder.Get(icon).data as Goods.GoodsInfoBase;
		if (goodsInfo != null)
		{
			if (goodsInfo.m_id < 30000)
			{
				Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)goodsInfo.m_id, icon);
			}
			else
			{
				Cfgequipment equipInfo = Cfgequipment.Get((int)goodsInfo.m_id);
				if (equipInfo != null)
				{
					Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(equipInfo.ID, equipInfo.QualityType, false, icon);
				}
			}
		}
	}
	
	/// <summary>
	/// Scans rows by index name and compares each stored role ID, converted to text and parsed back
	/// to ulong, with the downloaded ID. Rows without data are skipped, and hidden rows are checked
	/// too.
	/// </summary>
	void OnPicDownloadHandler(ulong id)
	{
		string uid = "";
		ulong piID = 0;
		Transform row = null;
		for (int i = 0; i < grid.transform.childCount; i++)
		{
			row = grid.transform.Find(i.ToString());

			if (row == null) continue;

			uid = Convert.ToString(UICustomDataHolder.Get(row.gameObject).data);
			if (string.IsNullOrEmpty(uid)) continue;

			piID = ulong.Parse(uid);

			if (id == piID)
			{
				Texture2D tex = RoleHeadPicManager.Instance.GetRoleHeadPic(piID);
				UITexture headTex = row.Find("head/Texture").GetComponent<UITexture>();
				GameObject icon = row.FindChild("head/icon").gameObject;
				// Falls back to the class icon sprite when no texture is available.
				if (tex != null && headTex != null)
				{
					icon.SetActive(false);
					headTex.gameObject.SetActive(true);
					headTex.mainTexture = tex;
				}
				else
				{
					icon.SetActive(true);
					headTex.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Sets the class icon first so it is ready as a fallback, then prefers a cached downloaded
	/// picture; a later download reaches the row through OnPicDownloadHandler.
	/// </summary>
	void InitHead(int race, int sex, int career, int head, ulong roleID, UISprite icon, UITexture headTex)
	{
		PlayerCareer.SetHeadIcon(race, sex, career, head, icon);

		Texture2D tex = RoleHeadPicManager.Instance.GetRoleHeadPic(roleID);
		if (tex != null)
		{
			icon.gameObject.SetActive(false);
			headTex.gameObject.SetActive(true);
			headTex.mainTexture = tex;
		}
		else
		{
			icon.gameObject.SetActive(true);
			headTex.gameObject.SetActive(false);
		}
	}
}
