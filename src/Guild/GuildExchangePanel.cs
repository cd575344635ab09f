/*
 * Builds the guild skill exchange list, with one row per exchange ID, and a detail pane for the
 * selected row, using level tables and the player's per-skill levels from GuildManager. InitSkill
 * clones a hidden template for each ID and stores in the row's bg object the config entry for the
 * next level to buy, or the current one at max. ClickObj and ShowDetail turn that entry and the
 * one below it into level text, property gains, cost and lock state. ClickUpgrade requests the
 * stored entry's level, and UpdateSkill later refreshes the row and pane and plays an effect.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using Database;

namespace Guild
{
	/// <summary>
	/// 公会技能兑换
	/// 将对公会技能的操作统一到面板上
	/// </summary>
	public class GuildExchangePanel : UIScene
	{
		private Transform transListRoot;
		private UIScrollView scrollView;
		/// <summary>
		/// Hidden row template; InitSkill clones it under grid and activates each clone.
		/// </summary>
		private GameObject item;
		private UIGrid grid;

		/// <summary>
		/// Detail pane widgets, refilled by ShowDetail each time a row is shown.
		/// </summary>
		private UISprite descIcon;
		private UILabel descName;
		private UILabel descLv;
		private UILabel descSkill;
		private GameObject descMaxLv;
		private UILabel descNextSkill;
		private UILabel descCost;

		/// <summary>
		/// ShowDetail greys this button and disables its collider at max level or when the level
		/// requirement is unmet.
		/// </summary>
		private GameObject exchangeBtn;
		/// <summary>
		/// Shown in place of the cost when the player's learn level is above the current level.
		/// </summary>
		private UILabel levelDesc;

		/// <summary>
		/// 当前选中 skill
		/// </summary>
		private GameObject currentItem;

		/// <summary>
		/// ID , Level, obj
		/// </summary>
		private Dictionary<uint, Dictionary<uint, Database.Cfgguildexchange>> allExchanges;

		/// <summary>
		/// 技能升级特效
		/// </summary>
		private uint vfxID = 0;

		/// <summary>
		/// Widgets are looked up by fixed child paths, so Find returns null for a renamed node and
		/// the following GetComponent call throws.
		/// </summary>
		protected override void OnUIResLoaded ()
		{
			transListRoot = rootTransform.Find("List/List");
			scrollView = transListRoot.GetComponent<UIScrollView>();
			item = rootTransform.Find("List/Item").gameObject;
			grid = rootTransform.Find("List/List/grid").GetComponent<UIGrid>();

			descIcon = rootTransform.Find("desc/item/icon").GetComponent<UISprite>();
			descName = rootTransform.Find("desc/name").GetComponent<UILabel>();
			descLv = rootTransform.Find("desc/lv/label").GetComponent<UILabel>();
			descSkill = rootTransform.Find("desc/desc").GetComponent<UILabel>();
			descMaxLv = rootTransform.Find("desc/maxLv").gameObject;
			descNextSkill = rootTransform.Find("desc/nextDesc").GetComponent<UILabel>();
			descCost = rootTransform.Find("desc/cost").GetComponent<UILabel>();
			exchangeBtn = rootTransform.Find("btn").gameObject;
			UIEventListener.Get(exchangeBtn).onClick = ClickUpgrade;
			levelDesc = rootTransform.Find("desc/levelDesc").GetComponent<UILabel>();

			// The table must be set before InitSkill, which iterates it to build the rows.
			allExchanges = Singleton<GuildManager>.Instance.AllGuildExchange;
			InitSkill();
		}

		/// <summary>
		/// For each exchange ID it picks the entry to show: with a level record, the next level's
		/// entry, or the current one when the table has no next level; with no record, the level 1
		/// entry. Example: validLevel 2 in a table whose highest key is 5 gives the level 3 entry;
		/// validLevel 5 gives the level 5 entry with isMax true.
		/// </summary>
		private void InitSkill()
		{
			Transform trans = null;
			UISprite sp = null;

			Cfgguildexchange d = null;
			uint validLevel = 0;
 			bool isMax = false;
			int index = 0;
			foreach (KeyValuePair<uint, Dictionary<uint, Cfgguildexchange>> kv in allExchanges)
			{
				isMax = false;

				validLevel = 0;
				d = null;
				if (Singleton<GuildManager>.Instance.guildExchangeInfo.ContainsKey(kv.Key))
				{
					validLevel = Singleton<GuildManager>.Instance.guildExchangeInfo[kv.Key].validLevel;
					// isMax is true when the table has no entry one level above the known level.
					isMax = !kv.Value.ContainsKey(validLevel + 1);
					d = isMax ? kv.Value[validLevel] : kv.Value[validLevel+1];

				}
				else
				{
					// Without a level record the skill is treated as unlearned; a table lacking
					// key 1 makes this indexer throw KeyNotFoundException.
					d = kv.Value[1];
				}

				trans = NGUITools.AddChild(grid.gameObject, item).transform;
				// The row is named after the exchange ID so that UpdateSkill can find it with
				// grid.transform.Find.
				trans.name = d.id.ToString();
				trans.gameObject.SetActive(true);
				trans.Find("name").GetComponent<UILabel>().text = d.name;
				sp = trans.Find("item/icon").GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Skill, sp, d.icon.ToString());

				SetSkillBtnState(trans, d, isMax);

				GameObject go = trans.Find("bg").gameObject;

				// ClickObj and ClickUpgrade read this stored entry later, and UpdateSkill replaces
				// it after each upgrade.
				UICustomDataHolder.Get(go).data = d;
				UIEventListener.Get(go).onClick = ClickObj;
				// Selecting the first row fills the detail pane on open; which row is first
				// follows dictionary enumeration order.
				if (index == 0)
				{
					ClickObj(go);
				}
				index++;
			}
			// Asks the grid to lay out the newly added rows.
			grid.repositionNow = true;
		}

		/// <summary>
		/// Moves the select marker, a sibling of the clicked bg under the same row, then works out
		/// the level pair for ShowDetail. The stored entry is the next level to buy, so the entry
		/// one level below it is the current level; at max level the stored entry is passed as
		/// both. Example: 6 entries give maxLv 5, and a stored level 3 entry with validLevel 2
		/// passes level 2 as current and level 3 as next, showing 2/5.
		/// </summary>
		private void ClickObj(GameObject clickedRow)
		{
			// A repeated click on the selected row does nothing.
			if (currentItem == clickedRow) return;
			if (currentItem != null) currentItem.transform.parent.Find("select").gameObject.SetActive(false);
			currentItem = clickedRow;
			currentItem.transform.parent.Find("select").gameObject.SetActive(true);

			Cfgguildexchange info = UICustomDataHolder.Get(clickedRow).data as Cfgguildexchange;
			uint validLv = 0;
			if (Singleton<GuildManager>.Instance.guildExchangeInfo.ContainsKey((uint)info.id))
			{
				validLv = Singleton<GuildManager>.Instance.guildExchangeInfo[(uint)info.id].validLevel;
			}
			UICustomDataHolder.Get(currentItem).data = info;


			Dictionary<uint, Cfgguildexchange> levelTable = allExchanges[(uint)info.id];

			Cfgguildexchange nextInfo = null;

			// Level keys are assumed to start at 0, so the highest level is one less than the
			// entry count.
			int maxLv = levelTable.Count - 1;

			if (maxLv == validLv) nextInfo = info;
			else nextInfo = levelTable[(uint)(info.level-1)];

			ShowDetail(nextInfo, maxLv, info);
		}

		/// <summary>
		/// Here info is the current-level entry and nextInfo the entry to buy; when both have the
		/// same level the max state is shown. The button, requirement text and cost are reset to
		/// the enabled state first, because the pane is reused across rows.
		/// </summary>
		private void ShowDetail(Cfgguildexchange info, int maxLv, Cfgguildexchange nextInfo)
		{
			levelDesc.gameObject.SetActive(false);
			exchangeBtn.GetComponent<UISprite>().color = UnityEngine.Color.white;
			exchangeBtn.GetComponent<UnityEngine.BoxCollider>().enabled = true;
			descCost.gameObject.SetActive(true);

			// learnLevel stays 0 when GuildManager has no record for this ID.
			uint learnLevel = 0;
			if (Singleton<GuildManager>.Instance.guildExchangeInfo.ContainsKey((uint)info.id))
			{
				learnLevel = Singleton<GuildManager>.Instance.guildExchangeInfo[(uint)info.id].learnLevel;
			}
			
			UIResourPath.SetAllIcon(ResourceType.Skill, descIcon, info.icon.ToString());
			descName.text = info.name;
			descSkill.text = info.describe;
			// Shows the current and highest level, for example 2/5.
			descLv.text = info.level + "/" + maxLv;

			//如果nextInfo。level == info.level 说明已达最大技能等级
			if ( nextInfo.level == info.level)
			{
				descMaxLv.SetActive(true);
				descNextSkill.gameObject.SetActive(false);
				exchangeBtn.GetComponent<UISprite>().color = UnityEngine.Color.grey;
				exchangeBtn.GetComponent<UnityEngine.BoxCollider>().enabled = false;
				descCost.text = "";
			}
			else
			{
				descMaxLv.SetActive(false);
				descNextSkill.gameObject.SetActive(true);

				descNextSkill.text = "";
				descCost.text = "0";
				if (nextInfo == null)
				{
					return;
				}
				descCost.text = nextInfo.cost.ToString();

				string tempStr = "";

				// In each property row, index 1 holds a property ID and index 2 its value. The
				// gain shown is the next level's value minus the current level's value for the
				// same ID, or the full value when the current level lacks that ID. Example: next
				// 30 and current 20 for one ID show +10.
				int[][] curProReward = info.property;
				int[][] nextProReward = nextInfo.property;
				for (int i = 0; i < nextProReward.Length; i++)
				{
					int id = nextProReward[i][1];
					int curAddProValue = nextProReward[i][2];
					
					string propName = Database.CfgbattlePropInfo.Get(id).desc;

					if (curProReward.Length > 0)
					{
						for (int j = 0; j < curProReward.Length; j++)
						{
							if (id == curProReward[j][1])
							{
								curAddProValue -= curProReward[j][2];
								break;
							}
						}
					}

					tempStr = tempStr + propName + " +" + curAddProValue + " ";
				}
				descNextSkill.text = tempStr;

				// When the learn level is above the current level, the cost is replaced by a
				// message giving the learn level and the guild level the next entry needs, and the
				// button is disabled.
				if (learnLevel > info.level)
				{
					descCost.gameObject.SetActive(false);
					levelDesc.gameObject.SetActive(true);
					levelDesc.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guild_exchange_levelrequire), learnLevel, nextInfo.guildlevel);
					exchangeBtn.GetComponent<UISprite>().color = UnityEngine.Color.grey;
					exchangeBtn.GetComponent<UnityEngine.BoxCollider>().enabled = false;
				}
				
			}
		}

		/// <summary>
		/// 成功后更新当前技能
		/// </summary>
		/// <param name="id"></param>
		/// <param name="level"></param>
		public void UpdateSkill(uint id, uint level)
		{
			// The effect plays first, even when no row for id is found.
			ShowImproveVfx();

			Cfgguildexchange curInfo = null;
			Cfgguildexchange nextInfo = null;

			allExchanges[id].TryGetValue(level, out curInfo);

			Transform trans = null;
			trans = grid.transform.Find(id.ToString());

			Cfgguildexchange curSkillInfo = null;
			Cfgguildexchange nextSkillInfo = null;

			// Here level is the level just reached. The row should now show level + 1, or level
			// itself when no higher entry exists, and that case also marks the skill as maxed.
			allExchanges[id].TryGetValue(level + 1, out nextSkillInfo);
			allExchanges[id].TryGetValue(level, out curSkillInfo);
			bool isMax = nextSkillInfo == null;

			if (isMax)
			{
				allExchanges[id].TryGetValue(level, out nextSkillInfo);
			}
			// The row is refreshed only when both the row and the entry for the reached level
			// exist.
			if (trans != null && curSkillInfo != null)
			{
				var go = trans.Find("bg").gameObject;
				// The bg now stores the next entry, so a later ClickUpgrade requests that level.
				UICustomDataHolder.Get(go).data = nextSkillInfo;
				// currentItem is overwritten too when the upgraded skill is the selected one.
				if (currentItem == go) UICustomDataHolder.Get(currentItem).data = nextSkillInfo;
				trans.Find("cost").GetComponent<UILabel>().text = nextSkillInfo.cost.ToString();
				trans.Find("name").GetComponent<UILabel>().text = nextSkillInfo.name;
				UISprite icon = trans.Find("item/icon").GetComponent<UISprite>();
				UIResourPath.SetAllIcon(ResourceType.Skill, icon, nextSkillInfo.icon.ToString());

				SetSkillBtnState(trans, nextSkillInfo, isMax);
				// The highest level uses the same count-minus-one rule as ClickObj.
				int maxLevel = allExchanges[id].Count - 1;

				// Only the selected row redraws the pane; at max both arguments are the same
				// entry, which ShowDetail treats as the max state.
				if (currentItem == go) ShowDetail(curSkillInfo, maxLevel, nextSkillInfo);
			}
			// Refreshes the contribution display of the guild shop panel when that panel is open.
			GuildShopPanel panel = Common.UIManager.Instance.FindUISceneByType<GuildShopPanel>();
			if (panel)
			{
				panel.UpdateContribute();
			}
		}

		/// <summary>
		/// 显示升级特效
		/// </summary>
		public void ShowImproveVfx()
		{
			// Unloads the previous effect before playing another, so only the latest effect ID is
			// held; 0 means none has been played.
			if (vfxID != 0)
			{
				UniScene.VFXManager.Instance.Unload(vfxID);
			}
			// Plays at the detail icon's position on the top UI layer and keeps the returned ID
			// for the next call.
			vfxID = UniScene.VFXManager.Instance.PlayAt("ui/vfx_25_84", descIcon.transform.position, UniScene.LayerUtils.UITop, null, 1f, 0.5f);
		}

		/// <summary>
		/// Sets a row's cost or lock label. The cost shows when the guild level meets the entry's
		/// requirement; otherwise a lock text names the required guild level. A level 0 entry is
		/// swapped for the level 1 entry first, so unlearned skills show the first purchase. At max
		/// the cost is hidden, while the lock label keeps the state set above.
		/// </summary>
		private void SetSkillBtnState(UnityEngine.Transform tran, Cfgguildexchange skill, bool isMax)
		{
			UnityEngine.GameObject uiLockObject = tran.Find("lockTips").gameObject;
			UILabel lbSkillCost = tran.Find("cost").GetComponent<UILabel>();

			if (skill.level == 0)
			{
				skill = allExchanges[(uint)skill.id][1];
			}

			if (skill.guildlevel <= Singleton<GuildManager>.Instance.guildLevel)
			{
				uiLockObject.SetActive(false);
				lbSkillCost.gameObject.SetActive(true);
				lbSkillCost.text = skill.cost.ToString();
			}
			else
			{
				lbSkillCost.gameObject.SetActive(false);
				uiLockObject.SetActive(true);
				uiLockObject.GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guild_clear_level), skill.guildlevel);
			}
			if (isMax)
			{
				lbSkillCost.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Refuses at max, with sound 22 and a prompt, using the max marker that ShowDetail sets.
		/// Otherwise it requests the level of the selected row's stored entry, mapping level 0 to
		/// 1.
		/// </summary>
		private void ClickUpgrade(UnityEngine.GameObject obj)
		{
			if (descMaxLv.activeSelf)
			{
				EventSound.play(22);
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.transform_levelmax));
				return;
			}

			if (currentItem == null) return;
			Cfgguildexchange info = UICustomDataHolder.Get(currentItem).data as Cfgguildexchange;
			if (info == null) { EventSound.play(22); return; }

			uint level = (uint)(info.level == 0 ? 1 : info.level);
			Singleton<GuildManager>.Instance.RequestGuildExchange((uint)info.id, level);
		}

	}

	
	/// <summary>
	/// 初始化后公会技能信息 
	/// </summary>
	public class GuildSkillLevel
	{
		/// <summary>
		/// 安装技能等级
		/// 
		/// 可以为零
		/// </summary>
		public uint validLevel;

		/// <summary>
		/// 玩家购买技能等级
		/// </summary>
		public uint learnLevel;

		public GuildSkillLevel(uint valid, uint learn)
		{
			this.validLevel = valid;
			this.learnLevel = learn;
		}
	}



}
