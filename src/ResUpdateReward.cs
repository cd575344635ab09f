/*
 * Shows the rewards for downloading resource updates and lets the player claim them. The latest
 * server message is kept in the static s_data, so the static queries Getable and IsAllGeted and
 * the instance UI all read the same list. OnRecvInfo replaces that list, redraws the open welfare
 * panel's instance and reports to WelfareManager. Progress comes from LocalVersion.pkgLevel, where
 * 99 counts as 3, the maximum. A claim button sends the reward count to the server when the level
 * allows it, and otherwise starts a resource update check.
 */
using UnityEngine;
using Common;
using Network.Messages;
using Welfare;
using System;
using System.Collections.Generic;
using Network;
using UICommon;
using Locale;
using Database;
using ItemCfg = Database.Cfgitem;
using static GameSetting;

public class ResUpdateReward : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance and the static helpers; null until the first OnRecvInfo.
	/// </summary>
	public static GS2U_GetRewardUpdateResource s_data = null;

	UILabel m_current;
	Transform m_update;
	Transform m_curDesc;

	/// <summary>
	/// True when any entry is still unclaimed; false when s_data or its list is null or empty.
	/// </summary>
	public static bool Getable()
	{
		if (s_data != null && s_data.m_resultList != null)
		{
			for (int i = 0; i < s_data.m_resultList.Count; i++)
			{
				if (s_data.m_resultList[i].m_flag == false)
				{
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// True unless some entry is unclaimed, so it is also true when there is no data or the list is
	/// empty.
	/// </summary>
	public static bool IsAllGeted()
	{
		bool _back = true;
		if (s_data != null && s_data.m_resultList != null)
		{
			for (int i = 0; i < s_data.m_resultList.Count; i++)
			{
				_back = _back && s_data.m_resultList[i].m_flag;
			}
		}
		return _back;
	}

	public static void OnRecvInfo(GS2U_GetRewardUpdateResource msg)
	{
		s_data = msg;

		if (s_data != null && s_data.m_resultList != null)
		{
			// Orders by m_count ascending, e.g. counts 2,1 become 1,2; UpdateUI later re-sorts
			// this same list with unclaimed entries first.
			s_data.m_resultList.Sort((a, b) =>
			{
				if (a.m_count > b.m_count)
				{
					return 1;
				}
				else if (a.m_count == b.m_count)
				{
					return 0;
				}
				else
				{
					return -1;
				}
			});
		}

		// Only an open panel's instance is redrawn; otherwise the data waits in s_data until Awake
		// draws it.
		WelfarePanel _panel = UIManager.Instance.FindUISceneByType<WelfarePanel>();
		ResUpdateReward _item = _panel == null ? null : _panel.resUpdateReward;
		if (_item != null)
		{
			_item.UpdateUI();
		}

		Singleton<Welfare.WelfareManager>.Instance.ChangeDailyInfo(Welfare.WelfareType.ResUpdate, 0);
	}

	void Awake()
	{
		Transform _cur = transform.FindChild("Cur");
		m_current = _cur == null ? null : _cur.GetComponent<UILabel>();
		m_curDesc = transform.FindChild("CurDesc");
		m_update = transform.FindChild("Update");
		if (m_update)
		{
			UIEventListener.Get(m_update.gameObject).onClick = OnClickUpdate;
		}

		// Draws from whatever s_data already holds, so a panel opened after the message arrived is
		// filled at once.
		UpdateUI();
	}

	void Start()
	{
		     // The background texture is set on Bgbak of the instance found through
		     // TryWelfarePanel and registered with that panel; if no instance is found, the
		     // texture is unloaded.
		     TextureLoader.AsyncLoadTexture("Textures/UI/QianDao_bak", (retObject) =>
     {
       Texture2D _texure = retObject as Texture2D;
       WelfarePanel _panel = SinglePanelMgr.sharedInstance.TryWelfarePanel();
       ResUpdateReward _item = _panel == null ? null : _panel.resUpdateReward;
       if (_item != null)
       {
         Transform _textureBg = _item.transform.FindChild("Bgbak");
         UITexture _bgTexture = _textureBg == null ? null : _textureBg.GetComponent<UITexture>();
         if (_bgTexture != null && _texure != null)
         {
           _bgTexture.mainTexture = _texure;
         }
         _panel.AddDynaUsedTextures(_texure);
       }
       else
       {
         TextureLoader.UnloadTexture(ref _texure);
       }
     });
	}

	void OnDestroy() {}

	public void UpdateUI()
	{
		if (s_data != null && s_data.m_resultList != null)
		{
			// Sorting in place reorders the shared s_data list, and later readers see that order
			// too.
			s_data.m_resultList.Sort(CompareInfo);
			SetupUI();
		}
	}

	/// <summary>
	/// Unclaimed entries sort before claimed ones, and lower m_count comes first within each group:
	/// (2, unclaimed), (1, claimed), (1, unclaimed) become (1, unclaimed), (2, unclaimed), (1,
	/// claimed).
	/// </summary>
	int CompareInfo(RewardUpdateResource a, RewardUpdateResource b)
	{
		if (a.m_flag == b.m_flag)
		{
			if (a.m_count > b.m_count)
			{
				return 1;
			}
			if (a.m_count == b.m_count)
			{
				return 0;
			}
			return -1;
		}
		else
		{
			if (a.m_flag == false)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		}
	}

	bool IsPanelExist()
	{
		WelfarePanel _panel = UIManager.Instance.FindUISceneByType<WelfarePanel>();
		if (_panel != null)
		{
			return true;
		}
		return false;
	}

	void SetupUI()
	{
		bool _can = CanUpdate();
		if (m_update)
		{
			m_update.gameObject.SetActive(_can);
		}
		if (m_current)
		{
			// Level 2 gives GetDescription(1), the text formatted with the word for one, while
			// level 1 or 0 gives the none text. At 3 or more the Update button hides and the
			// finished text shows.
			m_current.text = _can ? GetDescription(GetCurrentUpdated() - 1) : TextManager.GetText_S(TextDef.reward_for_res_update_finish);
		}
		Transform _parent = transform.FindChild("List/Grid");
		UIGrid _grid = _parent == null ? null : _parent.GetComponent<UIGrid>();
		// The first row is the clone template, so List/Grid must keep at least one child.
		Transform _pre = _parent == null ? null : _parent.GetChild(0);
		GameObject _preGo = _pre == null ? null : _pre.gameObject;
		if (_grid)
		{
			for (int i = 0; i < _parent.childCount; i++)
			{
				_parent.GetChild(i).gameObject.SetActive(false);
			}
			for (int i = 0; i < s_data.m_resultList.Count; i++)
			{
				GameObject _go = null;
				if (i < _parent.childCount)
				{
					_go = _parent.GetChild(i).gameObject;
				}
				else
				{
					_go = NGUITools.AddChild(_parent.gameObject, _preGo);
				}
				_go.SetActive(true);
				SetupRewards(_go, s_data.m_resultList[i]);
			}

			UIScrollView _scrollView = _parent.parent.GetComponent<UIScrollView>();
			if (_grid)
			{
				_grid.repositionNow = true;
			}
			if (_scrollView)
			{
				_scrollView.ResetPosition();
			}
		}
	}

	/// <summary>
	/// Only 1 and 2 have words; any other count falls back to the none text.
	/// </summary>
	string GetDescription(int count)
	{
		if (count >= 1 && count <= 2)
		{
			string[] _counts = new string[2] { TextManager.GetText_S(TextDef.one), TextManager.GetText_S(TextDef.two) };
			string _text = TextManager.GetText_S(TextDef.reward_for_res_update_count);
			_text = string.Format(_text, _counts[count - 1]);
			return _text;
		}
		return TextManager.GetText_S(TextDef.reward_for_res_update_none);
	}

	void SetupRewards(GameObject go, RewardUpdateResource config)
	{
		bool _flag = config.m_flag;
		if (go != null && config != null)
		{
			Transform _name = go.transform.FindChild("Name");
			UILabel _nameObj = _name == null ? null : _name.GetComponent<UILabel>();
			if (_nameObj)
			{
				string[] _counts = new string[2] { TextManager.GetText_S(TextDef.one), TextManager.GetText_S(TextDef.two) };
				// Names exist only for counts 1 and 2; any other count gets an empty label.
				if (config.m_count > 0 && config.m_count < 3)
				{
					string _text = TextManager.GetText_S(TextDef.reward_for_res_update_name);
					_text = string.Format(_text, _counts[config.m_count - 1]);
					_nameObj.text = _text;
				}
				else
				{
					_nameObj.text = "";
				}
			}

			_name = go.transform.FindChild("Get");
			UIEventListener _get = _name == null ? null : UIEventListener.Get(_name.gameObject);
			if (_get)
			{
				BoxCollider _getBox = _name.GetComponent<BoxCollider>();
				if (_getBox)
				{
					_getBox.isTrigger = true;
				}
				// The count is stored on the listener for OnClickGet to read back.
				_get.parameter = config.m_count;
				_get.onClick = OnClickGet;
				// A claimed row hides Get and shows its sibling Geted marker instead.
				SetButtonGet(_name, _flag);
			}

			_name = go.transform.FindChild("List/Grid");
			if (_name != null && config.m_rewardList != null)
			{
				for (int i = 0; i < config.m_rewardList.Count; i++)
				{
					SetupGrid(_name, i, config.m_rewardList[i].m_itemid, config.m_rewardList[i].m_number, false);
				}
				// Slots beyond this entry's reward count are hidden, so a reused row does not keep
				// items from a longer earlier list.
				for (int i = config.m_rewardList.Count; i < _name.childCount; i++)
				{
					_name.GetChild(i).gameObject.SetActive(false);
				}

				UIGrid _grid = _name.GetComponent<UIGrid>();
				UIScrollView _scroll = _name.parent.GetComponent<UIScrollView>();
				if (_grid)
				{
					_grid.repositionNow = true;
				}
				if (_scroll)
				{
					_scroll.ResetPosition();
				}
			}
		}
	}

	/// <summary>
	/// Reuses the slot at idx and reactivates it, since SetupRewards hides unused slots; otherwise
	/// creates a GoodGrid under parent. Returns false only for a null parent.
	/// </summary>
	bool SetupGrid(Transform parent, int idx, int id, int param, bool effect)
	{
		if (parent == null)
		{
			return false;
		}
		Database.Cfgitem _config = Database.Cfgitem.GetFromDict(id);
		GoodGrid _grid = null;
		if (parent.childCount > idx)
		{
			_grid = parent.GetChild(idx).GetComponent<GoodGrid>();
			_grid.gameObject.SetActive(true);
			_grid.Set(_config, param);
			_grid.gameObject.name = id.ToString();
		}
		else
		{
			_grid = GoodGrid.Create(_config, param);
			_grid.gameObject.name = id.ToString();
			Transform gridTransform = _grid.transform;
			gridTransform.parent = parent.transform;
			gridTransform.localPosition = Vector3.zero;
			gridTransform.localRotation = Quaternion.identity;
			gridTransform.localScale = Vector3.one;

			_grid.gameObject.layer = parent.gameObject.layer;
		}
		_grid.SetEffect(effect ? "UI/Skin/ItemEffect" : "");
		return true;
	}

	void SetButtonGet(Transform trans, bool isgeted)
	{
		if (trans)
		{
			trans.gameObject.SetActive(!isgeted);
			Transform getedSprite = trans.parent.FindChild("Geted");
			if (getedSprite)
			{
				getedSprite.gameObject.SetActive(isgeted);
			}
		}
	}

	bool CanUpdate()
	{
		// Fewer than three updates applied means another update is still available.
		return GetCurrentUpdated() < 3;
	}

	int GetCurrentUpdated()
	{
		// Level 99 is returned as 3, the maximum; other levels pass through unchanged.
		int _level = Singleton<LocalVersion>.Instance.pkgLevel;
		ULogFile.sharedInstance.Log("GetCurrentUpdated:" + _level);
		if (_level == 99)
		{
			return 3;
		}
		return _level;
	}

	/// <summary>
	/// A count is claimable when pkgLevel is at least count + 1: level 2 allows count 1 but not
	/// count 2, and 99 allows any count.
	/// </summary>
	bool CanGet(int resUpdateCount)
	{
		bool _can = false;
		int _current = Singleton<LocalVersion>.Instance.pkgLevel;
		if (_current == 99)
		{
			_can = true;
		}
		else
		{
			_can = (resUpdateCount + 1) <= _current;
		}
		ULogFile.sharedInstance.Log(_can + " CanGet: " + _current);
		return _can;
	}

	void OnClickGet(GameObject go)
	{
		UIEventListener _trans = go.GetComponent<UIEventListener>();
		if (_trans)
		{
			byte _count = (byte)_trans.parameter;
			// When the level is too low, the click falls through to the update check instead of
			// sending a claim.
			bool _can = CanGet(_count);
			if (_can)
			{
				U2GS_GetUpdateReward _msg = new U2GS_GetUpdateReward();
				_msg.m_count = _count;
				Networker.Instance.SendMessage(_msg);
			}
			else
			{
				OnClickUpdate(go);
			}
		}
	}

	void OnClickUpdate(GameObject go)
	{
		// The resource patch check runs only when the server setting IsAppUpgrade reads false.
		bool isAppUpgrade = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((uint)EnumIndexedServerData.IsAppUpgrade);
		if (!isAppUpgrade)
		{
			ResourcePatch.checkWhetherCanUpdateToNextRes(go);
		}
	}

}
