/*
 * Applies server-to-client messages about characters and players to the client scene: HP, battle
 * props, experience, level-ups, wealth and money, skills and slots, death, revival, and moving
 * into or out of plane maps. Most handlers look up the target by its code, or take the local
 * player. Each checks for nulls, writes the new values into the target's props, and then fires
 * change notifications, prompts, chat lines or analytics signals. The death handlers resolve the
 * killer name before passing the message to the entity. OnEnterOrExitPlanes sets up the UI and
 * builds a callback that prunes non-local entities when loading starts. It then reloads the scene
 * and finishes only when the reload succeeds.
 */
using System;
using System.Collections.Generic;
using Common;
using Database;
using HUDSys;
using Locale;
using Network;
using Network.Messages;
using UniScene;
using UnityEngine;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

namespace PelnoTra
{
	public partial class Scene : BaseScene
	{
		#region handle old message

		/// <summary>
		/// Only acts when the target is the local character; updates for any other character are
		/// ignored. The delta is the new HP minus the stored HP, taken before the overwrite. For
		/// example, a stored 300 and an incoming 450 give +150.
		/// </summary>
		private void OnNetMessage(GS2U_PlayerHp msg)
		{
			Character target = Find<Character>(msg.m_code);
			if (target != null && target.props != null)
			{
				if (target.IsLocal())
				{
					int curHp = target.props.GetBaseProp<int>(RolebaseAttribute.Hp);
					int deltaWilder = (int)(msg.m_hp - curHp);

					// If the stored HP is above the max-HP battle prop, the HP is overwritten and
					// emitted with int.MaxValue instead of the delta, and the percent is left as
					// it was. The level-up and revive handlers pass the same int.MaxValue after a
					// full reset.
					if (curHp > target.props.GetBattleProp(AllBattleProp.PriProp_HP))
					{
						target.props.SetBaseProp(RolebaseAttribute.Hp, (int)msg.m_hp);
						target.props.EmitHpMesg(int.MaxValue);
					}
					else
					{
						target.props.SetBaseProp(RolebaseAttribute.Hp, (int)msg.m_hp);

						target.props.EmitHpMesg(deltaWilder);
						// The percent scales HP by 100, so 450 of 900 HP stores 50. A
						// max HP of zero makes the float division give infinity or NaN before the
						// int cast.
						target.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)((msg.m_hp / (float)target.props.GetBattleProp(AllBattleProp.PriProp_HP)) * 100));
						// The fixed 200 argument is the same one used wherever HpPerecnt is set
						// outright instead of from a broadcast delta.
						target.props.EmitHpPerMesg(200);
					}

					// 飘字
					if (deltaWilder > 0)
					{
						// Only gains produce floating text; damage (a negative delta) shows
						// nothing here. A heal from 300 to 450 shows 150 as one impact-type entry.
						List<int> lst1 = new List<int>();
						lst1.Add(deltaWilder);

						List<uint> lst2 = new List<uint>();
						lst2.Add((uint)Defines.eDamageType.DAMAGE_TYPE_IMPACT);

						// Passes no source entity, plus parallel one-element lists: the damage
						// types and their values.
						HUDManager.GetInstance.CombatMsg(null, target, lst2, lst1, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Emits the change in percent before storing the new value, so listeners see the delta. A
		/// stored 80 and an incoming 50 emit -30.
		/// </summary>
		private void OnNetMessage(GS2U_BroadcastPlayerHpPC msg)
		{
			if (msg != null && entities != null)
			{
				Character target = Find<Character>(msg.m_code);

				if (target != null && target.props != null)
				{
					target.props.EmitHpPerMesg(msg.m_hpPC - target.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt));
					target.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)msg.m_hpPC);
				}
			}
		}

		/// <summary>
		/// Replaces the whole battle-prop set in one call, unlike the per-entry update below.
		/// </summary>
		private void OnNetMessage(GS2U_AllBattleProp msg)
		{
			if (msg != null && msg.m_battlePropInfo != null && entities != null)
			{
				Character target = Find<Character>(msg.m_code);

				if (target != null && target.props != null)
				{
					target.props.SetAllBattleProp(msg.m_battlePropInfo);
				}
			}
		}

		/// <summary>
		/// Each entry's index is cast straight to AllBattleProp and its value set. Props not listed
		/// in the message keep their current values.
		/// </summary>
		private void OnNetMessage(GS2U_BattlePropList msg)
		{
			if (msg != null && msg.m_battleProp != null && entities != null)
			{
				Character target = Find<Character>(msg.m_code);

				if (target != null && target.props != null)
				{
					for (int iter = 0; iter < msg.m_battleProp.Count; ++iter)
					{
						target.props.SetBattleProp((AllBattleProp)msg.m_battleProp[iter].m_index, msg.m_battleProp[iter].m_value);
					}
				}
			}
		}

		/// <summary>
		/// Always stores the current experience. The prompt is throttled through the scene fields
		/// expLastTime and expLastNum.
		/// </summary>
		private void OnNetMessage(GS2U_PlayerAddExp msg)
		{
			if (msg != null && entities != null)
			{
				LocalPlayer player = GetLocalPlayer();

				// 增加经验
				if (player != null && player.props != null)
				{
					player.props.SetBaseProp(RolebaseAttribute.Exp, (int)msg.m_curExp);

					// Shows the prompt when fewer than 10 prompts are cached, or when the gain is
					// positive and either the one-second window has passed or the amount differs
					// from the last one. A gain of +50 at t=10 sets the window to 11. A second +50
					// at t=10.5 is then dropped if 10 or more prompts are cached, while +60 would
					// still show.
					if (SimpleChatPanel.GetPromptCacheNum < 10 || (msg.m_addExp > 0 && (expLastTime < Time.time || expLastNum != msg.m_addExp)))
					{
						expLastTime = Time.time + 1.0f;
						expLastNum = msg.m_addExp;
						SimpleChatPanel.GoodsPrompt(ResourceType.Public, "ExpIcon", string.Empty, 0, msg.m_addExp, msg.m_addPercent);
					}
				}
			}
		}

		/// <summary>
		/// The local branch handles the rating prompt, sound, HP refill, experience, chat and
		/// platform event. Remote players only get a full HP percent. The level is stored for both.
		/// </summary>
		private void OnNetMessage(GS2U_PlayerLevelUp msg)
		{
			if (msg != null && entities != null)
			{
				Player player = Find<Player>(msg.m_code);

				if (player != null && player.props != null)
				{
					if (player.IsLocal())
					{
						string playerName = player.props.GetBaseProp<string>(RolebaseAttribute.Name);
						#region 点赞送礼
						//点赞送礼
						int level_limit = 10;
						// The starting value of 10 is overwritten at once by the config value, and
						// is then forced to 100 when the tutorial flag bit is set.
						level_limit = Cfgglobalsetup.GetInt("awardGiveMarkLevel");
						bool isOpenLike = Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673635u);
						//  TutorialFlags
						uint maskVal = 0;
						Singleton<GameSettingData>.Instance.TryGetServerDataFromDict((ushort)ByteArray.ET_ServerCmd.TutorialFunction, out maskVal);
						if ((maskVal & (uint)GameSettingData.TutorialFlags.AwardLvlLimit) != 0)
						{
							//点赞等级限制
							level_limit = 100;
						}
						// The flag is stored in PlayerPrefs under the player's name, defaulting to
						// PlayerNotLike. It is set to IsShowRating before the panel opens, so each
						// name sees the prompt at most once on this device.
						int playerLike = PlayerPrefs.GetInt(playerName, (int)PlayerLikeStatus.PlayerNotLike);
						if (playerLike == (int)PlayerLikeStatus.PlayerNotLike && (int)msg.m_level >= level_limit)
						{
							if (isOpenLike)
							{
								PlayerPrefs.SetInt(playerName, (int)PlayerLikeStatus.IsShowRating);

								ButtonInformation button1 = new ButtonInformation();
								button1.buttonName = Locale.TextManager.GetText_S(TextDef.C_4);
								button1.buttonFunc = null;
								// Confirming sends the feedback award event with grade 0.
								button1.buttonDelegate = (go) =>
								{
									U2GS_RechargeGettingEvent urge = new U2GS_RechargeGettingEvent();

									urge.m_type = (uint)Database.E_AwardIdType.award_feedback;

									urge.m_grade = 0;   //0 - 点赞  1 - 差评

									Networker.Instance.SendMessage(urge);
								};

								// The second button has no callback set and only labels the
								// panel's other choice.
								ButtonInformation button2 = new ButtonInformation();
								button2.buttonName = Locale.TextManager.GetText_S(TextDef.D_4);

								SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(TextDef.goRatingTips), button1, button2, 200, MsgPriority.Low, true, true);
							}
						}
						#endregion
						EventSound.play(EventSound.TEvent.LevelUp, false);

						// A level-up refills HP to the current max-HP battle prop.
						float hp = player.props.GetBattleProp(AllBattleProp.PriProp_HP);

						player.props.SetBaseProp(RolebaseAttribute.Hp, (int)hp);
						player.props.EmitHpMesg(int.MaxValue);

						// Experience and its cap come from the message, because the level-up
						// resets both.
						player.props.SetBaseProp(RolebaseAttribute.Exp, (int)msg.m_curExp);
						player.props.SetBaseProp(RolebaseAttribute.MaxExp, (int)msg.m_maxExp);

						SimpleChatPanel.GoodsPrompt(ResourceType.Public, "ExpIcon", string.Empty, 0, (int)msg.m_addExp, (int)msg.m_addPercent);

						String levelUpChatText = String.Format(TextManager.GetText_S(TextDef.H_4), msg.m_level);
						Singleton<ChatManager>.Instance.SystemMsg(levelUpChatText);

						#region CustomEvent cs 玩家等级上升
						// Reports the new level together with the server name, role id, name,
						// gold, guild, vip, time and diamonds. Each value falls back to "0" or an
						// empty string when props is null.
						PlatformInterface.RoleLevelUpEvent(
							(int)msg.m_level,
							PlayerSetting.GetPlayerSettings_str(GamePlayerSettings.ServerName),
							(player.props != null) ? (player.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID)).ToString() : "0",
							(player.props != null) ? (player.props.GetBaseProp<string>(RolebaseAttribute.Name)) : "",
							Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.name,
							(player.props != null) ? (player.props.GetBaseProp<int>(RolebaseAttribute.Gold)).ToString() : "0",
							(player.props != null) ? player.props.GetBaseProp<string>(RolebaseAttribute.GuildName) : "",
							(player.props != null) ? (player.props.GetBaseProp<int>(RolebaseAttribute.Vip)).ToString() : "0",
							"0", GameTime.GetCurTime.ToString(), (player.props != null) ? player.props.GetBaseProp<int>(RolebaseAttribute.Diamond).ToString() : "0");
						#endregion
					}
					else
					{
						// Remote players get no HP data in this message, so their percent is shown
						// as full.
						player.props.SetBaseProp(RolebaseAttribute.HpPerecnt, 100);
						player.props.EmitHpPerMesg(200);
					}

					player.props.SetBaseProp(RolebaseAttribute.Level, (int)msg.m_level);
				}

				// Runs after props may have been skipped. It is guarded by IsLocalPlayer, and the
				// player is cast to LocalPlayer for the extend-data submit. The equipment check
				// uses the message's level.
				if ((player != null) && player.IsLocalPlayer())
				{
					GameSettingData.SubmitExtendData_Level(player as LocalPlayer, false);
					Goods.BackpackInfoManager.Instance.CheckCanDressEquip(msg.m_level);
				}
			}
        }

		private void OnNetMessage(global::Network.Messages.GS2U_PlayerBlood msg)
		{
            
        }
							   
		/// <summary>
		/// The switch maps the wealth type to a base attribute, and optionally to a prompt label
		/// and an analytics name. A type not listed leaves rbAtr at Count, and the read and write
		/// after the switch still use that attribute.
		/// </summary>
		private void OnNetMessage(GS2U_PlayerChangedWealth msg)
		{
			if (msg != null && entities != null)
			{
				LocalPlayer player = GetLocalPlayer();

				if (player != null && player.props != null)
				{
					RolebaseAttribute rbAtr = RolebaseAttribute.Count;
					string sPromgetNameInfo = null;
					string eventName = null;
					switch ((WealthType)msg.m_type)
					{
						case WealthType.Gold:
							{
								rbAtr = RolebaseAttribute.Gold;
								sPromgetNameInfo = TextManager.GetText_S(TextDef.role_gold);
								eventName = Locale.TextManager.GetText_S(TextDef.role_gold);
							}
							break;
						case WealthType.BindGold:
							{
								rbAtr = RolebaseAttribute.BindGold;
								sPromgetNameInfo = TextManager.GetText_S(TextDef.role_BindGold);
							}
							break;
						case WealthType.Diamond:
							{
								rbAtr = RolebaseAttribute.Diamond;
								sPromgetNameInfo = TextManager.GetText_S(TextDef.role_diamond);
								eventName = Locale.TextManager.GetText_S(TextDef.role_diamond);
							}
							break;
						case WealthType.Prestige:
							{
								rbAtr = RolebaseAttribute.Prestige;
							}
							break;
						case WealthType.Honor:
							{
								rbAtr = RolebaseAttribute.Honor;
							}
							break;
						case WealthType.BindDiamond:
							{
								rbAtr = RolebaseAttribute.BindDiamond;
								sPromgetNameInfo = TextManager.GetText_S(TextDef.consumetype_103);
							}
							break;
						case WealthType.PurpleEssence:
							{
								rbAtr = RolebaseAttribute.PurpleEssence;
							}
							break;
						case WealthType.GoldenEssence:
							{
								rbAtr = RolebaseAttribute.GoldenEssence;
							}
							break;
						case WealthType.Exploit:
							{
								rbAtr = RolebaseAttribute.PripProp_PlayerExploit;
							}
							break;
						case WealthType.Integral:
							{
								rbAtr = RolebaseAttribute.Integral;
								sPromgetNameInfo = TextManager.GetText_S(TextDef.prompt_getIntegral);
							}
							break;
						case WealthType.MagicCrystal:
							{
								rbAtr = RolebaseAttribute.MagicCrystal;
								Cfgitem cfgitem = Cfgitem.GetFromDict(ItemSet.GetWealthyItemId(WealthType.MagicCrystal));
								int dt = (int)(msg.m_wealth - player.props.GetBaseProp<int>(rbAtr));
								if (dt > 0)
								{
									SimpleChatPanel.GoodsPrompt(cfgitem, dt);
								}
							}
							break;
						case WealthType.GuildContribution:
							{
								rbAtr = RolebaseAttribute.GuildContribute;

								// Guild contribution prompts with its own icon and the gained
								// amount. It also mirrors the new total into the guild manager's
								// selfContribute.
								int oldValue = player.props.GetBaseProp<int>(RolebaseAttribute.GuildContribute);
								if (msg.m_wealth > oldValue)
								{
									SimpleChatPanel.GoodsPrompt(
										ResourceType.Public,
										"ArmySign_contribute",
										RoleDefine.GetNameOfWealthyType(12),
										0,
										(int)(msg.m_wealth - oldValue),
										0
										);
								}

								Singleton<Guild.GuildManager>.Instance.selfContribute = msg.m_wealth;
							}
							break;
						case WealthType.GroupBuyFreezeDiamond:
							{
								rbAtr = RolebaseAttribute.GroupBuyFreezeDiamond;
							}
							break;
						default:
							break;
					}

					// The old value is captured before the write so the prompt and signals can use
					// the change.
					uint cacheVal = (uint)(player.props.GetBaseProp<int>(rbAtr));

					player.props.SetBaseProp(rbAtr, (int)msg.m_wealth);

					// 飘字
					if (sPromgetNameInfo != null)
					{
						// Only increases are prompted. A stored 100 and an incoming 250 show 150.
						if (msg.m_wealth > cacheVal)
						{
							SimpleChatPanel.GoodsPrompt(sPromgetNameInfo, (int)(msg.m_wealth - cacheVal));
						}

						if (rbAtr == RolebaseAttribute.Diamond)
						{
							// The diamond signal gets the signed change, so spending passes a
							// negative amount along with the server's reason.
							Game.Sig.GameAnalysis.emit_DiamondChanged.Invoke(player, rbAtr, (int)(msg.m_wealth - cacheVal), msg.m_reason);
						}

						// Gold and diamond are the only cases that set eventName. The suffix is
						// "increase" when the value grew; an unchanged or smaller value counts as
						// a decrease.
						if (rbAtr == RolebaseAttribute.Gold || rbAtr == RolebaseAttribute.Diamond)
						{
							if (msg.m_wealth > cacheVal)
							{
								eventName = eventName + "_" + Locale.TextManager.GetText_S(TextDef.equip_refining_increase);
							}
							else
							{
								eventName = eventName + "_" + Locale.TextManager.GetText_S(TextDef.common_decrease);
							}
							Dictionary<string, object> dict = new Dictionary<string, object>();
							// The JSON body is a single entry keyed by the reason code, holding
							// the signed change.
							dict.Add(msg.m_reason.ToString(), (int)(msg.m_wealth - cacheVal));
							string jsonStr = JsonFx.Json.JsonWriter.Serialize(dict);
							Game.Sig.CustomEvent.emit_Currency_Statistics.Invoke(eventName, jsonStr);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies batched money totals to any player found by code, not only the local one. Each
		/// money type is mapped through RoleDefine and written directly, with no prompts or
		/// signals.
		/// </summary>
		private void OnNetMessage(GS2U_MoneyChanges msg)
		{
			if (msg.m_changes != null)
			{
				int count = msg.m_changes.Count;
				for (int i = 0; i < count; ++i)
				{
					MoneyChanges moneyChanges = msg.m_changes[i];
					if (moneyChanges.m_moneys != null && moneyChanges.m_moneys.Count > 0)
					{
						Player target = Find<Player>(moneyChanges.m_code);
						if (target != null)
						{
							int cnt = moneyChanges.m_moneys.Count;
							for (int j = 0; j < cnt; ++j)
							{
								MoneyInit money = moneyChanges.m_moneys[j];
								RolebaseAttribute rbAtr = RoleDefine.GetRoleBaseAtrByWealthy((WealthType)money.m_moneyType);
								target.props.SetBaseProp(rbAtr, (int)money.m_value);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Updates the level on the shared skill prototype from SkillManager, not on a single
		/// player.
		/// </summary>
		private void OnNetMessage(GS2U_SkillInfo msg)
		{
			if (msg != null)
			{
				SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(msg.m_id);
				if (skillProto != null)
				{
					skillProto.m_level = msg.m_level;
				}
			}
		}

		/// <summary>
		/// Triggers the skill for the character given by the message, passing 0 as the last
		/// argument.
		/// </summary>
		private void OnNetMessage(GS2U_CallSkill msg)
		{
			if (msg != null)
			{
				Character player = Find<Character>(msg.m_userCode);
				if (player != null)
				{
					if (msg != null)
					{
						CombatUtil.SendTriggerSkill(player, msg.m_skillId, 0ul);
					}
				}
			}
		}

		/// <summary>
		/// Sets the local player's current cooldown for the skill to the server value.
		/// </summary>
		private void OnNetMessage(GS2U_ReduceCD msg)
		{
			if (entities != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null)
				{
					player.skills.SetSkillNowCD(msg.m_skillId, msg.m_cd);
				}
			}
		}

		private void OnNetMessage(GS2U_UpgradeSkill_Result msg)
		{
			if (msg.m_resultCode == (uint)ErrorCodes.Error_Success && entities != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null)
				{
					if (player.skills != null)
					{
					}
				}
			}
		}

		/// <summary>
		/// Marks the skill as open at the given level in the local player's skill data.
		/// </summary>
		private void OnNetMessage(GS2U_OpenSkill msg)
		{
			if (entities != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null)
				{
					player.skills.SetSkillInfo(msg.m_skillId, true, msg.m_level);
				}
			}
		}

		/// <summary>
		/// Routes the opened slot by its type. Types other than active, passive and transform are
		/// ignored.
		/// </summary>
		private void OnNetMessage(GS2U_OpenSlot msg)
		{
			if (entities != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null)
				{
					if (msg.m_openSlot.m_type == (int)ChangeSlotType.CS_ACTIVE)
					{
						player.skills.AddActiveOpenSlot(msg.m_openSlot.m_slot);
					}
					else if (msg.m_openSlot.m_type == (int)ChangeSlotType.CS_PASSIVE)
					{
						player.skills.AddPassiveOpenSlot(msg.m_openSlot.m_slot);
					}
					else if (msg.m_openSlot.m_type == (int)ChangeSlotType.CS_TRANSFORM)
					{
						player.skills.AddTransformOpenSlot(msg.m_openSlot.m_slot);
					}
				}
			}
		}

		/// <summary>
		/// Same routing as the single-slot handler, applied to each entry in order.
		/// </summary>
		private void OnNetMessage(GS2U_OpenSlotList msg)
		{
			if (entities != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null)
				{
					if (msg.m_slotList != null)
					{
						for (int i = 0; i < msg.m_slotList.Count; ++i)
						{
							if (msg.m_slotList[i].m_type == (int)ChangeSlotType.CS_ACTIVE)
							{
								player.skills.AddActiveOpenSlot(msg.m_slotList[i].m_slot);
							}
							else if (msg.m_slotList[i].m_type == (int)ChangeSlotType.CS_PASSIVE)
							{
								player.skills.AddPassiveOpenSlot(msg.m_slotList[i].m_slot);
							}
							else if (msg.m_slotList[i].m_type == (int)ChangeSlotType.CS_TRANSFORM)
							{
								player.skills.AddTransformOpenSlot(msg.m_slotList[i].m_slot);
							}
						}
					}
				}
			}
		}

		private void OnNetMessage(GS2U_PassiveSkillSlotInfoList msg)
		{
			if (entities != null && msg != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null && player.skills != null)
				{
					player.skills.SetPassiveInfos(msg.m_skillSlotList);
				}
			}
		}

		private void OnNetMessage(GS2U_InitiativeSkillSlotInfoList msg)
		{
			if (entities != null && msg != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null && player.skills != null)
				{
					player.skills.SetInitiativeInfos(msg.m_skillSlotList);
				}
			}
		}

		private void OnNetMessage(GS2U_TransformSkillSlotInfoList msg)
		{
			if (entities != null)
			{
				LocalPlayer player = entities.localPlayer as LocalPlayer;
				if (player != null && player.skills != null)
				{
					player.skills.SetTransformSkillInfo(msg.m_skillSlotList);
				}
			}
		}

		/// <summary>
		/// Only change types 0 and 1 are applied; any higher type is dropped.
		/// </summary>
		private void OnNetMessage(GS2U_ChangeSkillSlotResult msg)
		{
			if (msg != null && msg.m_changeType < 2)
			{
				if (entities != null)
				{
					LocalPlayer player = entities.localPlayer as LocalPlayer;
					if (player != null && player.skills != null)
					{
						player.skills.SetSkillSlot(msg.m_changeType, msg.m_newSkillInfo, msg.m_oldIndex, msg.m_skillType);
					}
				}
			}
		}

		/// <summary>
		/// Called when the server reports an entity code as invalid. Carriers run their dead
		/// response at once. For a monster or pet with no cached dead message, a GS2U_Dead with no
		/// killer is built and marked fake. It is stored in deadCaches with the current time and
		/// the entity's lifeIndex.
		/// </summary>
		public void OnNetMessage_ErrorCode_InvalidCode(ulong code)
		{
			Entity entity = entities.Find(code);
			if (entity != null)
			{
				if (typeof(Carrier).IsInstanceOfType(entity))
				{
					Carrier target = entity as Carrier;
					if (target != null)
					{
						target.OnDeadResponse();
					}
				}
				else if (typeof(Monster).IsInstanceOfType(entity) ||
						typeof(Pet).IsInstanceOfType(entity))
				{
					CacheDeadMsg cacheDeadMsg = GetCacheDeadMsg(code, false);
					if (cacheDeadMsg == null)
					{
						cacheDeadMsg = new CacheDeadMsg();
						cacheDeadMsg.MarkFake();

						Character target = entity as Character;
						cacheDeadMsg.m_msg = new GS2U_Dead();
						cacheDeadMsg.m_msg.m_killerName = string.Empty;
						cacheDeadMsg.m_msg.m_killerCode = 0;
						cacheDeadMsg.m_msg.m_deadActorCode = code;
						cacheDeadMsg.m_timestamp = Time.time;
						cacheDeadMsg.m_lifeIndex = target.lifeIndex;

						deadCaches.AddLast(cacheDeadMsg);
					}

				}
			}
		}

		/// <summary>
		/// The killer name is localized first. A monster id then replaces it with the monster's
		/// ShowName. Otherwise, a server-string id that resolves to a row replaces it with the
		/// fixed A_4 text; the row itself is not used.
		/// </summary>
		private void OnNetMessage(GS2U_ForceDeadNow msg)
		{
			msg.m_killerName = Database.Cfgserverstrings.Localize(msg.m_killerName);

			if (msg.m_monsterID != 0)
			{
				Database.Cfgmonster cfgmonster = Database.Cfgmonster.Get(msg.m_monsterID);
				if (cfgmonster != null)
				{
					msg.m_killerName = cfgmonster.ShowName;
				}
			}
			else if (msg.m_serverstringsID != 0)
			{
				Database.Cfgserverstrings cfgServerString = Database.Cfgserverstrings.Get((int)msg.m_serverstringsID);
				if (cfgServerString != null)
				{
					msg.m_killerName = Locale.TextManager.Instance.GetText((int)Enum.Parse(typeof(Locale.TextDef), "A_4"));
				}
			}

			Character entity = Find<Character>(msg.m_deadActorCode);
			if (entity != null)
			{
				// Pets sleep, with the flag true only for system pets. Monsters that do not play a
				// dead action also sleep. Every other character takes the forced-death path.
				Pet petEntity = (entity as Pet);
				Monster monsterEntity = (entity as Monster);
				if (petEntity != null)
				{
					petEntity.OnHandleSleep(msg, petEntity.petType == PetType.SystemPet);
				}
				else if (monsterEntity != null && !monsterEntity.m_playDeadAction)
				{
					monsterEntity.OnHandleSleep(msg, true);
				}
				else
				{
					entity.OnHandleForceDead(msg);
				}
			}

			// The message is returned to the factory here, so nothing may use it after this call.
			MessageFactory.RecycleMessage(msg);
		}

		private void OnNetMessage(GS2U_AttackSpeed msg)
		{
			Character target = Find<Character>(msg.m_code);
			if (target != null && target.props != null)
			{
				target.props.SetBattleProp(AllBattleProp.Attackspeed, msg.m_speed);
			}
		}

		/// <summary>
		/// Resolves the killer name the same way as ForceDeadNow. Unlike that handler, this message
		/// is not recycled.
		/// </summary>
		private void OnNetMessage(GS2U_Dead msg)
		{
			msg.m_killerName = Database.Cfgserverstrings.Localize(msg.m_killerName);

			if (msg.m_monsterID != 0)
			{
				Database.Cfgmonster cfgmonster = Database.Cfgmonster.Get(msg.m_monsterID);
				if (cfgmonster != null)
				{
					msg.m_killerName = cfgmonster.ShowName;
				}
			}
			else if (msg.m_serverstringsID != 0)
			{
				Database.Cfgserverstrings cfgServerString = Database.Cfgserverstrings.Get((int)msg.m_serverstringsID);
				if (cfgServerString != null)
				{
					msg.m_killerName = Locale.TextManager.Instance.GetText((int)Enum.Parse(typeof(Locale.TextDef), "A_4"));
				}
			}

			Character entity = Find<Character>(msg.m_deadActorCode);
			if (entity != null)
			{
				// Death is handled before the goddess shape is removed, and the removal needs
				// props.
				entity.OnHandleDeadMessage(msg);

				if (entity.props != null)
				{
					entity.UninstallGoddessShape();
				}
			}

			// These checks run even when no entity matches the code.
			Singleton<MountAndPet.MAndPManager>.Instance.PetBattleCheck(msg.m_deadActorCode, true);
			Singleton<Daily.DailyManager>.Instance.CheckIsWildBossBelongTo(msg.m_deadActorCode);
		}

		/// <summary>
		/// Revives a player from a broadcast. The life index is raised and the state machine is
		/// moved to normal life and updated once with zero time. The HP percent is restored and the
		/// player is placed on the ground at the message's position.
		/// </summary>
		private void OnNetMessage(GS2U_BroadcastPlayerRevive msg)
		{
			if (msg != null && entities != null)
			{
				Player target = Find<Player>(msg.m_code);
				if (target != null)
				{
					target.IncreaseLifeIndex();

					if (target.fsm != null)
					{
						target.fsm.TransTo((uint)Defines.EMasterState.ST_NORMAL_LIFE, null);
						target.fsm.Update(0.0f);
					}

					if (target.props != null)
					{
						target.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)msg.m_hpPC);
						target.props.EmitHpPerMesg(200);
						target.ReinstallGoddessShpae();
					}

					if (target.transform != null)
					{
						target.RayCastToGroundXOZ(new Vector2(msg.m_x, msg.m_y));
                    }

                    Game.Sig.player.emit_PlayerRevived.Invoke(target);
                }
			}
		}

		/// <summary>
		/// Revives the local player. The gray screen is cleared and the controller's pending
		/// actions and blackboard are reset before the state change.
		/// </summary>
		private void OnNetMessage(GS2U_PlayerRevive msg)
		{
			LocalPlayer player = GetLocalPlayer();
			if (player != null)
			{
				player.IncreaseLifeIndex();

				gfxController.EnableGrayScreen(false);

				PlayerController par = player.actionCmdController as PlayerController;
				if (par != null)
				{
					par.StopAction();
					par.Clear();
					par.blackboard.EraseAll();
				}

				if (player.fsm != null)
				{
					player.fsm.TransTo((uint)Defines.EMasterState.ST_NORMAL_LIFE, null);
					player.fsm.Update(0.0f);
				}

				if (player.props != null)
				{
					// Max HP is set before the percent is worked out. For example, cur 300 and max
					// 1200 store 25.
					player.props.SetBattleProp(AllBattleProp.PriProp_HP, msg.m_maxHp);
					player.props.SetBaseProp(RolebaseAttribute.Hp, (int)msg.m_curHp);
					player.props.EmitHpMesg(int.MaxValue);
					player.props.SetBaseProp(RolebaseAttribute.HpPerecnt, (int)((msg.m_curHp / (float)msg.m_maxHp) * 100));
					player.props.EmitHpPerMesg(200);
					player.props.SetBaseProp(RolebaseAttribute.Sp, (int)msg.m_curPower);

					// Revival also clears the top hatred object and restores the goddess shape.
					player.props.ClearTopHatredObject();
					player.ReinstallGoddessShpae();
				}

				if (player.transform != null)
				{
					#region handle platpos
					player.RayCastToGroundXOZ(new Vector2(msg.m_x, msg.m_y));
					#endregion
				}

                Game.Sig.player.emit_PlayerRevived.Invoke(player);

				Singleton<MessageBoxManager>.Instance.CloseDeadBox();

				//如果在世界守卫中，打开购买buff界面
				if (MapUtil.MapIsWorldGuard(PelnoTra.WorldState.activeScene.mapId))
				{
					PelnoTra.BuyBuffPanel.Open();
				}
			}

			// Runs even when there is no local player.
			Singleton<MessageBoxManager>.Instance.ClosePanel();
		}

		/// <summary>
		/// Passed as the loading-start callback when entering a plane. Every non-local entity is
		/// pruned: carriers run their dead response and all others are removed by code.
		/// </summary>
		private void HackEntitesBeforeEnterPlanes(Cfgmapsetting newMapInfo)
		{
			List<Entity> lst = entities.GetAll(true);
			if (lst.Count > 0)
			{
				for (int iter = 0; iter < lst.Count; ++iter)
				{
					Entity entity = lst[iter];
					if (!entity.IsLocal())
					{
						if (typeof(Carrier).IsInstanceOfType(entity))
						{
							Character target = entity as Character;
							if (target != null)
							{
								target.OnDeadResponse();
							}
						}
						else
						{
							entities.Remove(entity.code);
						}
					}
				}
			}
		}

		/// <summary>
		/// The same pruning as on entry, run when leaving a plane.
		/// </summary>
		private void HackEntitesBeforeExitPlanes(Cfgmapsetting newMapInfo)
		{
			List<Entity> lst = entities.GetAll(true);
			if (lst.Count > 0)
			{
				for (int iter = 0; iter < lst.Count; ++iter)
				{
					Entity entity = lst[iter];
					if (!entity.IsLocal())
					{
						if (typeof(Carrier).IsInstanceOfType(entity))
						{
							Character target = entity as Character;
							target.OnDeadResponse();
						}
						else
						{
							entities.Remove(entity.code);
						}
					}
				}
			}
		}

		/// <summary>
		/// mapInfo is the destination map and thisMapInfo is the current one; entering means the
		/// destination is a plane. The pruning callback runs when Reload starts loading, not right
		/// away. Returns Reload's result.
		/// </summary>
		private bool OnEnterOrExitPlanes(Database.Cfgmapsetting mapInfo, Database.Cfgmapsetting thisMapInfo, float x, float z)
		{
			bool isEnterPlane = (mapInfo.GetMapType() == Database.TMapType.Planes);
			System.Action onLoadingStartCB = null;

			if (isEnterPlane)
			{
				// Pre enter planes process defer cache
				onLoadingStartCB = delegate
				{
					HackEntitesBeforeEnterPlanes(mapInfo);
				};

				Game.Sig.mission.emit_EnterPlanesInstance.Invoke();

				if (LPersistentData.localPlayer != null)
				{
					LocalPlayer player = LPersistentData.localPlayer;
					// Entering a plane ends any locked position. Leaving restores the lock flag
					// from the game settings.
					LPersistentData.backboard.TerminateLockedPos(true);

					// 策划要求，15级以下的玩家进入副本打点统计
					if (player != null && player.props != null && player.props.GetBaseProp<int>(RolebaseAttribute.Level) <= 15)
					{
						// Entry marks use the destination id plus 100000. Exit marks, further
						// down, use the current map's id plus 200000.
						PlatformInterface.LogMark((int)mapInfo.id + 100000);
					}
				}

				if (mapInfo.guidmonsterAndgroundPosition == 1)
				{
					CopyHintPanel.Open();
				}
				
			}
			else
			{
				SpecificEventPanel.Close();

				// On type 0 destinations the task tips and the team panel are shown; on any other
				// type both are hidden.
				if (mapInfo.type == 0)
				{
					TaskSys.TaskTipsPanel taskTipsPanel = TaskSys.TaskTipsPanel.Open();
					taskTipsPanel.mRootTP.gameObject.SetActive(true);

					TeamFasterPanel teamTp = TeamFasterPanel.Open();

					if (teamTp != null)
					{
						teamTp.IsShow(true);
					}
				}
				else
				{
					TaskSys.TaskTipsPanel taskTipsPanel = TaskSys.TaskTipsPanel.Open();
					taskTipsPanel.mRootTP.gameObject.SetActive(false);

					TeamFasterPanel teamTp = TeamFasterPanel.Open();

					if (teamTp != null)
					{
						teamTp.IsShow(false);
					}
				}

				// Post enter planes process defer cache
				onLoadingStartCB = delegate
				{
					HackEntitesBeforeExitPlanes(mapInfo);
				};

				if (LPersistentData.localPlayer != null)
				{
					LocalPlayer player = LPersistentData.localPlayer;

					LPersistentData.backboard.Write_LockedPositionFlag(GameSettingData.Instance.GetLockPositionFlag());

					// 策划要求，15级以下的玩家进入副本打点统计
					if (player != null && player.props != null && player.props.GetBaseProp<int>(RolebaseAttribute.Level) <= 15)
					{
						PlatformInterface.LogMark((int)thisMapInfo.id + 200000);
					}
				}

				// Leaving a plane closes any open copy hint panel.
				CopyHintPanel copyTcp = Common.UIManager.Instance.FindUISceneByType<CopyHintPanel>(false) as CopyHintPanel;
				if (copyTcp)
					Common.UIManager.Instance.CloseScene(copyTcp, true);
			}

			// 加速移除被屏蔽玩家
			m_defferRemoveCache.ClearAll(PostHandle_GS2U_BroadcastDisapear);

			// The steps that follow run only if the reload succeeded.
			bool res = Reload((uint)mapInfo.id, mapInfo.name, mapInfo.GetLevelName(), onLoadingStartCB, mapInfo.GetPathGridSuffix(), mapInfo.GetMapInfoSuffix());
            if (res)
			{
				if (!isEnterPlane)
				{
					Scene scene = PelnoTra.WorldState.activeScene;
					if(scene != null)
						scene.AddRippleEffect(false);
					CopyProcessPanel.Close();

					// After leaving a plane, the local controller's blackboard is cleared.
					var pc = GetLocalPlayerController() as PlayerController;
					PlayerBT.Blackboard bb = pc.blackboard;
					bb.EraseAll();
				}
				else
				{
					Scene scene = WorldState.activeScene;
					if (scene != null)
						scene.AddRippleEffect(true);
					// Entering a plane tells the server that the plot dialogue has ended.
					U2GS_PlotDialogueEnd end = new U2GS_PlotDialogueEnd();
					Networker.Instance.SendMessage(end);
				}
			}

            return res;
        }
		#endregion
	}
}
