/*
 * Drives a daily sign-in panel and its cumulative sign-in reward rows from two packed integer role
 * properties. OnUIResLoaded finds the widgets and builds today's item icons. It then builds one
 * row per monthly config entry, decodes the sign-in and reward properties into button and row
 * state, and sorts the rows. Clicks send U2GS_SignIn or U2GS_AccuReward and open an item popup
 * right away. The panel rebuilds itself when the local player's attribute-change signal fires; it
 * subscribes in OnUIResLoaded and unsubscribes in OnPreDestroy.
 */
using Database;
using Goods;
using Network;
using Network.Messages;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welfare
{
	public class NewEveryDayPanel : UIScene
	{
		/// <summary>
		/// Handles into one cloned reward row; the constructor needs the row to have children named
		/// Amount, List, Get and Geted.
		/// </summary>
		private class RewardInfo
		{
			public Transform trs;

			public GameObject obj;

			public UILabel amountLab;

			public Transform goodsParentTrs;

			public GameObject getButtonObj;

			public GameObject getedLabelObj;

			/// <summary>
			/// Cumulative day count from the config entry; also the key of this row in rewardInfos.
			/// </summary>
			public int day;

			/// <summary>
			/// Mirrors the row's claim bit, set in SetSignRewardState and read by CompareInfo when
			/// sorting.
			/// </summary>
			public bool geted;

			public RewardInfo(GameObject obj)
			{
				this.obj = obj;
				this.trs = obj.transform;
				this.amountLab = this.trs.FindChild("Amount").GetComponent<UILabel>();
				this.goodsParentTrs = this.trs.FindChild("List");
				this.getButtonObj = this.trs.FindChild("Get").gameObject;
				this.getedLabelObj = this.trs.FindChild("Geted").gameObject;
			}
		}

		public enum SignState
		{
			CanSign,
			ReplenishSign,
			None
		}

		/// <summary>
		/// Decides what the sign button does in its click handler; SetSignInfo recomputes it from
		/// the property value.
		/// </summary>
		private NewEveryDayPanel.SignState signState = NewEveryDayPanel.SignState.None;

		private int signAllDays;

		private int canSignDays;

		private UILabel m_signInfoLab;

		private GameObject m_checkedLab;

		private GameObject m_checkButton;

		private UISprite m_checkButtonSpr;

		private UILabel m_checkButtonLab;

		/// <summary>
		/// Rows keyed by required total days. InitSignOtherReward replaces entries by key and never
		/// clears the dictionary.
		/// </summary>
		private Dictionary<int, NewEveryDayPanel.RewardInfo> rewardInfos = new Dictionary<int, NewEveryDayPanel.RewardInfo>();

		/// <summary>
		/// Rows in display order, rearranged by SortAwardItem; InitSignOtherReward destroys and
		/// rebuilds them on each call.
		/// </summary>
		private List<NewEveryDayPanel.RewardInfo> listRewardInfo = new List<NewEveryDayPanel.RewardInfo>();

		/// <summary>
		/// Today's items, filled by InitSignReward and shown by SignItemShow after a sign-in
		/// request is sent.
		/// </summary>
		private List<ShowItemInfo> signItemList = new List<ShowItemInfo>();

		/// <summary>
		/// Decodes the packed value as three six-bit fields: bits 12–17 hold a stored day, bits
		/// 6–11 the signed total and bits 0–5 a low field. A stored day of zero yields no missed
		/// days and so None. Example: value 4288 (stored day 1, total 3, low 0) on day 5 gives
		/// 5-1+1-3 = 2, so the state is CanSign and 1 is reported; with nonzero low bits it would
		/// be ReplenishSign with 2.
		/// </summary>
		public static NewEveryDayPanel.SignState GetSignState(int value, out int signAllDays, out int canSignDays)
		{
			NewEveryDayPanel.SignState result = NewEveryDayPanel.SignState.None;
			int day = GameTime.GetCurDateTime.Day;
			int storedDay = value >> 12 & 63;
			signAllDays = (value >> 6 & 63);
			canSignDays = ((storedDay == 0) ? 0 : (day - storedDay + 1 - signAllDays));
			if ((value & 63) == 0 && canSignDays > 0)
			{
				result = NewEveryDayPanel.SignState.CanSign;
				// In CanSign, today's day is not counted among the remaining days, and the result
				// is clamped at zero.
				canSignDays--;
				canSignDays = ((canSignDays < 0) ? 0 : canSignDays);
			}
			else if (canSignDays > 0)
			{
				result = NewEveryDayPanel.SignState.ReplenishSign;
			}
			else
			{
				result = NewEveryDayPanel.SignState.None;
			}
			return result;
		}

		protected override void OnUIResLoaded()
		{
			// The widget lookups must run before the Init calls below, because SetSignInfo writes
			// to these fields.
			this.m_signInfoLab = this.rootTransform.FindChild("TittleInfo/SignInfo").GetComponent<UILabel>();
			this.m_checkedLab = this.rootTransform.FindChild("SignEd").gameObject;
			this.m_checkButton = this.rootTransform.FindChild("SignButton").gameObject;
			this.m_checkButtonLab = this.m_checkButton.transform.FindChild("Label").GetComponent<UILabel>();
			this.m_checkButtonSpr = this.m_checkButton.transform.FindChild("Background").GetComponent<UISprite>();
			this.InitSignReward();
			// Rows have to exist before InitAllSignInfo, because SetSignReward indexes
			// listRewardInfo and rewardInfos by the rows built here.
			this.InitSignOtherReward();
			this.InitAllSignInfo();
			this.SortAwardItem();
			UIEventListener checkListener = UIEventListener.Get(this.m_checkButton);
			checkListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(checkListener.onClick, new UIEventListener.VoidDelegate(delegate(GameObject _go)
			{
				// The popup opens as soon as the request is sent; it does not wait for a server
				// reply.
				if (this.signState == NewEveryDayPanel.SignState.CanSign)
				{
					Networker.Instance.SendMessage(new U2GS_SignIn());
					this.SignItemShow();
				}
				else if (this.signState == NewEveryDayPanel.SignState.ReplenishSign)
				{
					ButtonInformation buttonInformation = new ButtonInformation();
					buttonInformation.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
					buttonInformation.buttonFunc = delegate
					{
						PelnoTra.LocalPlayer localPlayer = WorldState.activeScene.GetLocalPlayer();
						// Falls back to a cost of 10 when the "signInCost" key is absent. The same
						// lookup feeds the confirmation text below.
						int cost = GoodsValue.GetInt("signInCost", 10);
						int diamond = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
						int bindDiamond = localPlayer.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);
						// Each diamond balance is compared with the cost on its own; the two are
						// never added together. With cost 10, diamond 6 and bind diamond 7, the
						// request is not sent.
						if (cost <= diamond || cost <= bindDiamond)
						{
							Networker.Instance.SendMessage(new U2GS_SignIn());
							this.SignItemShow();
						}
						else
						{
							string prompt = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
							prompt = string.Format(prompt, cost);
							Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, prompt, null, null, 0, MsgPriority.Low, true, true);
						}
					};
					ButtonInformation buttonInformation2 = new ButtonInformation();
					buttonInformation2.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.checkIn_rewardCost), GoodsValue.GetInt("signInCost", 10)), buttonInformation, buttonInformation2, 0, MsgPriority.Low, true, true);
				}
			}));
			// Removed again in OnPreDestroy. A new delegate for the same method and target
			// compares equal, so the removal matches this subscription.
			Game.Sig.property.slot_AttributeChange_int += new Game.SigDef.AttributeChange_int(this.AttributeChangeInt);
		}

		protected override void OnPreDestroy()
		{
			Game.Sig.property.slot_AttributeChange_int -= new Game.SigDef.AttributeChange_int(this.AttributeChangeInt);
		}

		/// <summary>
		/// Acts only on changes to the local player. A sign-in change redraws the button, items and
		/// rows and reapplies the stored reward bits. A reward change only rebuilds and re-marks
		/// the rows.
		/// </summary>
		private void AttributeChangeInt(PelnoTra.Character owner, RolebaseAttribute type, int value, bool relativeValue)
		{
			if (owner != null && owner.IsLocalPlayer())
			{
				switch (type)
				{
				case RolebaseAttribute.PriProp_DailySignIn:
					this.SetSignInfo(value);
					this.InitSignReward();
					this.InitSignOtherReward();
					this.SetSignReward(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_DailySignInReward));
					this.SortAwardItem();
					return;
				case RolebaseAttribute.PriProp_DailySignInReward:
					this.InitSignOtherReward();
					this.SetSignReward(value);
					this.SortAwardItem();
					return;
				}
			}
		}

		private void SortAwardItem()
		{
			// Unclaimed rows come first; within each group the smaller day comes first. Each row
			// then goes 120 units below the one before it, so index 2 sits at y = -240.
			this.listRewardInfo.Sort(new Comparison<NewEveryDayPanel.RewardInfo>(this.CompareInfo));
			for (int i = 0; i < this.listRewardInfo.Count; i++)
			{
				NewEveryDayPanel.RewardInfo rewardInfo = this.listRewardInfo[i];
				rewardInfo.trs.localPosition = new Vector3(0f, (float)(-120 * i));
			}
		}

		/// <summary>
		/// Returns -1, 0 or 1: a is put first when b is claimed and a is not, or when
		/// both match and a has the smaller day.
		/// </summary>
		private int CompareInfo(NewEveryDayPanel.RewardInfo a, NewEveryDayPanel.RewardInfo b)
		{
			int result;
			if (a.geted == b.geted)
			{
				if (a.day >= b.day)
				{
					result = (a.day > b.day) ? 1 : 0;
				}
				else
				{
					result = -1;
				}
			}
			else if (b.geted)
			{
				result = -1;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Maps Checked to 1 and UnCheck to 2; any other state gives 3.
		/// </summary>
		private int GetCheckStateNum(CheckState type)
		{
			int result;
			if (type != CheckState.UnCheck)
			{
				if (type != CheckState.Checked)
				{
					result = 3;
				}
				else
				{
					result = 1;
				}
			}
			else
			{
				result = 2;
			}
			return result;
		}

		private void InitAllSignInfo()
		{
			// Applies nothing when the persistent property component is null, which leaves the
			// button in its scene state.
			PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
			if (props != null)
			{
				this.SetSignInfo(props.GetBaseProp<int>(RolebaseAttribute.PriProp_DailySignIn));
				this.SetSignReward(props.GetBaseProp<int>(RolebaseAttribute.PriProp_DailySignInReward));
			}
		}

		private void SetSignInfo(int value)
		{
			// Writes the decoded day counts straight into the fields shown in the info label
			// below.
			this.signState = NewEveryDayPanel.GetSignState(value, out this.signAllDays, out this.canSignDays);
			switch (this.signState)
			{
			case NewEveryDayPanel.SignState.CanSign:
				this.m_checkButton.SetActive(true);
				this.m_checkedLab.SetActive(false);
				this.m_checkButtonSpr.color = Color.white;
				this.m_checkButtonLab.text = Locale.TextManager.GetText_S(Locale.TextDef.checkIn_everyBtn);
				break;
			case NewEveryDayPanel.SignState.ReplenishSign:
				this.m_checkButton.SetActive(true);
				this.m_checkedLab.SetActive(false);
				this.m_checkButtonSpr.color = Color.white;
				this.m_checkButtonLab.text = Locale.TextManager.GetText_S(Locale.TextDef.checkIn_replenishSign);
				break;
			// None: the button is hidden and the signed-in label is shown.
			default:
				this.m_checkButton.SetActive(false);
				this.m_checkedLab.SetActive(true);
				this.m_checkButtonSpr.color = Color.gray;
				this.m_checkButtonLab.text = Locale.TextManager.GetText_S(Locale.TextDef.checkIn_replenishSign);
				break;
			}
			this.m_signInfoLab.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.checkIn_signInfo), this.signAllDays, this.canSignDays);
		}

		private void SetSignReward(int value)
		{
			// Walks the current month's entries by index, pairing entry i with listRewardInfo[i],
			// so the row list must be at least as long as the month list.
			List<Cfgmonthly_signinaward> byMonth = Cfgmonthly_signinaward.GetByMonth(GameTime.GetCurDateTime.Month);
			if (byMonth != null)
			{
				for (int i = 0; i < byMonth.Count; i++)
				{
					Cfgmonthly_signinaward cfgmonthly_signinaward = byMonth[i];
					if (cfgmonthly_signinaward != null)
					{
						this.SetSignRewardState(value, cfgmonthly_signinaward.total);
						this.listRewardInfo[i].geted = this.rewardInfos[cfgmonthly_signinaward.total].geted;
					}
				}
			}
		}

		/// <summary>
		/// Bit days-1 of value marks a claimed reward: for days = 7, value 64 sets bit 6, so the
		/// row shows Geted and hides Get. A days value of zero or less is ignored. The key must
		/// already be in rewardInfos, because the dictionary indexer throws for a missing key.
		/// </summary>
		private void SetSignRewardState(int value, int days)
		{
			if (days > 0)
			{
				bool claimed = ((value >> days - 1 & 1) == 1) ? true : false;
				NewEveryDayPanel.RewardInfo rewardInfo = this.rewardInfos[days];
				if (rewardInfo != null)
				{
					rewardInfo.getedLabelObj.SetActive(claimed);
					rewardInfo.getButtonObj.SetActive(!claimed);
					this.rewardInfos[days].geted = claimed;
				}
			}
		}

		/// <summary>
		/// Uses entry 0 of the manager's check-in info and returns without changes when that entry
		/// or its item list is null.
		/// </summary>
		private void InitSignReward()
		{
			List<SignItem> list = null;
			int todayEntry = 0;
			if (Singleton<WelfareManager>.Instance.m_checkInInfo != null && Singleton<WelfareManager>.Instance.m_checkInInfo[todayEntry] != null)
			{
				list = Singleton<WelfareManager>.Instance.m_checkInInfo[todayEntry].m_itemList;
				if (list == null)
				{
					return;
				}
			}
			else
			{
				return;
			}
			this.signItemList.Clear();
			GameObject goodsObj = this.rootTransform.FindChild("SignReward/Goods").gameObject;
			int shownCount = 0;
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					// Icons are spaced 90 units apart. The slot counter grows only when an icon is
					// created, so failed icons leave no gaps, but the item is still added to the
					// popup list.
					GameObject itemIcon = ItemSet.SetTipsItem(goodsObj, list[i].m_itemID, list[i].m_itemNumber, false, true, false);
					if (itemIcon != null)
					{
						itemIcon.transform.localPosition = new Vector3((float)(shownCount * 90), 0f);
						shownCount++;
					}
					ShowItemInfo showItemInfo = new ShowItemInfo();
					showItemInfo.id = (uint)list[i].m_itemID;
					showItemInfo.num = (ushort)list[i].m_itemNumber;
					showItemInfo.isBind = 0;
					int itemID = list[i].m_itemID;
					// IDs below 30000 get their quality from the item table; all others from the
					// equipment table.
					if (itemID < 30000)
					{
						Cfgitem itemCfg = Cfgitem.GetFromDict(itemID);
						showItemInfo.quality = (byte)itemCfg.quality;
					}
					else
					{
						Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemID);
						showItemInfo.quality = (byte)equipCfg.QualityType;
					}
					this.signItemList.Add(showItemInfo);
				}
			}
		}

		private void InitSignOtherReward()
		{
			GameObject rewardList = this.rootTransform.FindChild("SignOtherReward").gameObject;
			GameObject rewardTemplate = rewardList.transform.FindChild("Reward").gameObject;
			// The template row is hidden by a zero scale and then cloned once per config entry.
			rewardTemplate.transform.localScale = Vector3.zero;
			PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
			if (props != null)
			{
				int baseProp = props.GetBaseProp<int>(RolebaseAttribute.PriProp_DailySignIn);
				// Refreshes only the day counts, which canClaim and the click handler compare
				// against; signState is left unchanged.
				NewEveryDayPanel.GetSignState(baseProp, out this.signAllDays, out this.canSignDays);
			}
			List<Cfgmonthly_signinaward> byMonth = Cfgmonthly_signinaward.GetByMonth(GameTime.GetCurDateTime.Month);
			if (byMonth != null)
			{
				// Bubble sort, ascending by total. Pairs with a null entry are not swapped.
				for (int i = 0; i < byMonth.Count - 1; i++)
				{
					for (int j = 0; j < byMonth.Count - i - 1; j++)
					{
						if (byMonth[j] != null && byMonth[j + 1] != null && byMonth[j].total > byMonth[j + 1].total)
						{
							Cfgmonthly_signinaward value = byMonth[j];
							byMonth[j] = byMonth[j + 1];
							byMonth[j + 1] = value;
						}
					}
				}
				for (int k = 0; k < this.listRewardInfo.Count; k++)
				{
					UnityEngine.Object.Destroy(this.listRewardInfo[k].obj);
				}
				this.listRewardInfo.Clear();
				for (int l = 0; l < byMonth.Count; l++)
				{
					Cfgmonthly_signinaward info = byMonth[l];
					if (info != null)
					{
						GameObject rewardRow = NGUITools.AddChild(rewardList, rewardTemplate);
						if (rewardRow != null)
						{
							int itemIndex = 0;
							NewEveryDayPanel.RewardInfo rewardInfo = new NewEveryDayPanel.RewardInfo(rewardRow);
							rewardInfo.day = info.total;
							this.rewardInfos[info.total] = rewardInfo;
							this.listRewardInfo.Add(rewardInfo);
							rewardInfo.amountLab.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.checkIn_rewardDays), info.total.ToString());
							UIEventListener getListener = UIEventListener.Get(rewardInfo.getButtonObj);
							// The Get button is enabled and white only once the signed total
							// reaches the row's required days; otherwise it is gray and its
							// collider is off.
							bool canClaim = (this.signAllDays >= info.total) ? true : false;
							BoxCollider getButtonCollider = rewardInfo.getButtonObj.GetComponent<BoxCollider>();
							UISprite getButtonSprite = rewardInfo.getButtonObj.GetComponent<UISprite>();
							if (getButtonCollider != null)
							{
								getButtonCollider.enabled = canClaim;
							}
							if (getButtonSprite)
							{
								getButtonSprite.color = (canClaim ? Color.white : Color.gray);
							}
							// The required days are stored as a byte on the listener, and the
							// click handler reads them back from the clicked object.
							getListener.parameter = (byte)info.total;
							getListener.onClick = (UIEventListener.VoidDelegate)Delegate.Combine(getListener.onClick, new UIEventListener.VoidDelegate(delegate(GameObject _go)
							{
								byte total = (byte)UIEventListener.Get(_go).parameter;
								// Rechecks against the current signed total. Example: total 7 with
								// 4 days signed shows the prompt with 3 days remaining.
								if (total <= this.signAllDays)
								{
									Networker.Instance.SendMessage(new U2GS_AccuReward
									{
										m_id = total
									});
									this.OtherItemShow(info);
								}
								else
								{
									Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.checkIn_rewardPrompt), total - this.signAllDays), null, null, 0, MsgPriority.Low, true, true);
								}
							}));
							// Up to five reward slots share one running index, so the created
							// icons sit 90 units apart without gaps.
							this.AddItems(rewardInfo.goodsParentTrs, info.item1, info.num1, info.tpye1, ref itemIndex);
							this.AddItems(rewardInfo.goodsParentTrs, info.item2, info.num2, info.tpye2, ref itemIndex);
							this.AddItems(rewardInfo.goodsParentTrs, info.item3, info.num3, info.tpye3, ref itemIndex);
							this.AddItems(rewardInfo.goodsParentTrs, info.item4, info.num4, info.tpye4, ref itemIndex);
							this.AddItems(rewardInfo.goodsParentTrs, info.item5, info.num5, info.tpye5, ref itemIndex);
						}
					}
				}
			}
			this.SortAwardItem();
			// Resets the scroll view after the rows have been rebuilt and re-sorted.
			rewardList.GetComponent<UIScrollView>().ResetPosition();
		}

		private void AddItems(Transform parent, int itemId, int itemNum, int effect, ref int index)
		{
			// Slots with a non-positive ID or count are skipped and take no position.
			if (itemId > 0 && itemNum > 0)
			{
				GameObject itemIcon = ItemSet.SetTipsItem(parent.gameObject, itemId, (uint)itemNum, false, true, false);
				if (itemIcon != null)
				{
					itemIcon.transform.localPosition = new Vector3((float)(90 * index), 0f);
					index++;
				}
			}
		}

		private void SignItemShow()
		{
			if (this.signItemList != null)
			{
				ItemShowPanel.OpenWithList(this.signItemList, false, 0f, true);
			}
		}

		/// <summary>
		/// Builds the popup list from the five slots, skipping IDs of zero. Counts are cast to
		/// ushort and quality comes from the item or equipment table, split at 30000 as in
		/// InitSignReward.
		/// </summary>
		private void OtherItemShow(Cfgmonthly_signinaward info)
		{
			if (info == null)
			{
				return;
			}
			List<ShowItemInfo> list = new List<ShowItemInfo>();
			if (info.item1 != 0)
			{
				ShowItemInfo showItemInfo = new ShowItemInfo();
				showItemInfo.id = (uint)info.item1;
				showItemInfo.num = (ushort)info.num1;
				showItemInfo.isBind = 0;
				int itemId = info.item1;
				if (itemId < 30000)
				{
					Cfgitem itemCfg = Cfgitem.GetFromDict(itemId);
					showItemInfo.quality = (byte)itemCfg.quality;
				}
				else
				{
					Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemId);
					showItemInfo.quality = (byte)equipCfg.QualityType;
				}
				list.Add(showItemInfo);
			}
			if (info.item2 != 0)
			{
				ShowItemInfo showItemInfo = new ShowItemInfo();
				showItemInfo.id = (uint)info.item2;
				showItemInfo.num = (ushort)info.num2;
				showItemInfo.isBind = 0;
				int itemId = info.item2;
				if (itemId < 30000)
				{
					Cfgitem itemCfg = Cfgitem.GetFromDict(itemId);
					showItemInfo.quality = (byte)itemCfg.quality;
				}
				else
				{
					Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemId);
					showItemInfo.quality = (byte)equipCfg.QualityType;
				}
				list.Add(showItemInfo);
			}
			if (info.item3 != 0)
			{
				ShowItemInfo showItemInfo = new ShowItemInfo();
				showItemInfo.id = (uint)info.item3;
				showItemInfo.num = (ushort)info.num3;
				showItemInfo.isBind = 0;
				int itemId = info.item3;
				if (itemId < 30000)
				{
					Cfgitem itemCfg = Cfgitem.GetFromDict(itemId);
					showItemInfo.quality = (byte)itemCfg.quality;
				}
				else
				{
					Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemId);
					showItemInfo.quality = (byte)equipCfg.QualityType;
				}
				list.Add(showItemInfo);
			}
			if (info.item4 != 0)
			{
				ShowItemInfo showItemInfo = new ShowItemInfo();
				showItemInfo.id = (uint)info.item4;
				showItemInfo.num = (ushort)info.num4;
				showItemInfo.isBind = 0;
				int itemId = info.item4;
				if (itemId < 30000)
				{
					Cfgitem itemCfg = Cfgitem.GetFromDict(itemId);
					showItemInfo.quality = (byte)itemCfg.quality;
				}
				else
				{
					Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemId);
					showItemInfo.quality = (byte)equipCfg.QualityType;
				}
				list.Add(showItemInfo);
			}
			if (info.item5 != 0)
			{
				ShowItemInfo showItemInfo = new ShowItemInfo();
				showItemInfo.id = (uint)info.item5;
				showItemInfo.num = (ushort)info.num5;
				showItemInfo.isBind = 0;
				int itemId = info.item5;
				if (itemId < 30000)
				{
					Cfgitem itemCfg = Cfgitem.GetFromDict(itemId);
					showItemInfo.quality = (byte)itemCfg.quality;
				}
				else
				{
					Cfgequipment equipCfg = Cfgequipment.GetFromDict(itemId);
					showItemInfo.quality = (byte)equipCfg.QualityType;
				}
				list.Add(showItemInfo);
			}
			if (list != null)
			{
				ItemShowPanel.OpenWithList(list, false, 0f, true);
			}
		}
	}
}
