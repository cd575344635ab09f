/*
 * Turns one packed config buffer into tables that can be queried. Initialize(string) loads the
 * global settings, reads the file's bytes and passes them to Initialize(byte[]). That method walks
 * the table blocks and hands each one to the fill delegate that IndexOf finds by name in s_tables.
 * The delegates are the static FillBinary and Clear methods of the table classes, so all loaded
 * state lives in static fields: baAll, global and each table's own index arrays. A row decoded
 * later is read from whatever buffer baAll holds at that moment, at the offsets recorded by the
 * last FillBinary. Clear resets every table, and a repeated Initialize calls it before reloading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Database
{
	/// <summary>
	/// Loads the config tables. Initialize reads the whole file config.bt into baAll and hands
	/// each table its part, in the fixed order of s_tables: the file is an int table count, then
	/// for each table its name (a string), an int block length and the block, which the table's
	/// FillBinary reads (row count, string block, key flag, key type, id and offset per row, row
	/// block). Tables keep offsets into baAll and decode their rows on first use, so baAll stays
	/// loaded. Also loads the global settings (global.txt beside config.bt) into global.
	/// assets/config/ holds the readable source of config.bt and the script that makes it.
	/// </summary>
	public class ConfigManager
	{
		/// <summary>
		/// Binds a table name, as it appears in the config file, to that table's loader and reset
		/// methods, so Initialize can dispatch by name without a switch over every table class.
		/// </summary>
		private struct TableEntry
		{
			/// <summary>
			/// Compared by exact string equality in IndexOf against the name read from the file;
			/// each table class supplies it through its fileName constant.
			/// </summary>
			public string name;
			/// <summary>
			/// The table's FillBinary. It receives baAll positioned at the first byte of that
			/// table's block, and it may move the position anywhere, because Initialize reseeks
			/// afterwards.
			/// </summary>
			public System.Action<ByteArray> fill;
			/// <summary>
			/// The table's Clear. For the shown tables this nulls the row cache and resets the
			/// decoded-row counter, so CacheAll returns false until the table is filled again.
			/// </summary>
			public System.Action clear;

			/// <summary>
			/// Stores the three values as given; none of the entries in s_tables pass null, and the
			/// loops here call fill and clear without checking.
			/// </summary>
			public TableEntry(string name, System.Action<ByteArray> fill, System.Action clear)
			{
				this.name = name;
				this.fill = fill;
				this.clear = clear;
			}
		}

		/// <summary>
		/// Looked up in the same directory as the config file passed to Initialize(string), not in
		/// the working directory.
		/// </summary>
		public const string GlobalFileName = "global.txt";

		/// <summary>
		/// The whole config.bt; the tables read their rows from it.
		/// </summary>
		public static ByteArray baAll;

		/// <summary>
		/// The global settings; null until Initialize.
		/// </summary>
		public static GlobalConfig global;

		/// <summary>
		/// Created on the first GetInstance call. The loaded data itself sits in static fields, so
		/// this object holds only the initialized flag and the last path.
		/// </summary>
		private static ConfigManager s_instance;

		/// <summary>
		/// True only after Initialize(byte[]) has walked every block without an exception; Clear
		/// and a failed load leave it false.
		/// </summary>
		private bool m_initialized;
		/// <summary>
		/// Set before the existence check, so path reports the last path tried even when that load
		/// failed.
		/// </summary>
		private string m_path;

		// The order of the tables in config.bt (assets/config/schema.txt lists the same order).
		private static readonly TableEntry[] s_tables = new TableEntry[]
		{
			new TableEntry(CfgAccessresources.fileName, CfgAccessresources.FillBinary, CfgAccessresources.Clear),
			new TableEntry(CfgAccessresources_exp.fileName, CfgAccessresources_exp.FillBinary, CfgAccessresources_exp.Clear),
			new TableEntry(CfgBubbleExpression.fileName, CfgBubbleExpression.FillBinary, CfgBubbleExpression.Clear),
			new TableEntry(CfgBuffAnnounce.fileName, CfgBuffAnnounce.FillBinary, CfgBuffAnnounce.Clear),
			new TableEntry(CfgChatCommon.fileName, CfgChatCommon.FillBinary, CfgChatCommon.Clear),
			new TableEntry(CfgDailyActive.fileName, CfgDailyActive.FillBinary, CfgDailyActive.Clear),
			new TableEntry(CfgDailyInterface.fileName, CfgDailyInterface.FillBinary, CfgDailyInterface.Clear),
			new TableEntry(CfgDailyrecharge.fileName, CfgDailyrecharge.FillBinary, CfgDailyrecharge.Clear),
			new TableEntry(CfgDailytask.fileName, CfgDailytask.FillBinary, CfgDailytask.Clear),
			new TableEntry(CfgEquipAffixes.fileName, CfgEquipAffixes.FillBinary, CfgEquipAffixes.Clear),
			new TableEntry(CfgEquipmentDisplay.fileName, CfgEquipmentDisplay.FillBinary, CfgEquipmentDisplay.Clear),
			new TableEntry(CfgEventSoundCfg.fileName, CfgEventSoundCfg.FillBinary, CfgEventSoundCfg.Clear),
			new TableEntry(CfgFloatingClue.fileName, CfgFloatingClue.FillBinary, CfgFloatingClue.Clear),
			new TableEntry(CfgFloatingPiece.fileName, CfgFloatingPiece.FillBinary, CfgFloatingPiece.Clear),
			new TableEntry(CfgImprovePower.fileName, CfgImprovePower.FillBinary, CfgImprovePower.Clear),
			new TableEntry(CfgIndexGrowth.fileName, CfgIndexGrowth.FillBinary, CfgIndexGrowth.Clear),
			new TableEntry(CfgItemTinker.fileName, CfgItemTinker.FillBinary, CfgItemTinker.Clear),
			new TableEntry(CfgMainmenu_FunctionOpen.fileName, CfgMainmenu_FunctionOpen.FillBinary, CfgMainmenu_FunctionOpen.Clear),
			new TableEntry(CfgMonthCard.fileName, CfgMonthCard.FillBinary, CfgMonthCard.Clear),
			new TableEntry(CfgMountSkin.fileName, CfgMountSkin.FillBinary, CfgMountSkin.Clear),
			new TableEntry(CfgPanelHelp.fileName, CfgPanelHelp.FillBinary, CfgPanelHelp.Clear),
			new TableEntry(CfgRechargeAccumulation.fileName, CfgRechargeAccumulation.FillBinary, CfgRechargeAccumulation.Clear),
			new TableEntry(CfgRechargeActivitie.fileName, CfgRechargeActivitie.FillBinary, CfgRechargeActivitie.Clear),
			new TableEntry(CfgRechargeFirst.fileName, CfgRechargeFirst.FillBinary, CfgRechargeFirst.Clear),
			new TableEntry(CfgRechargeFirstAD.fileName, CfgRechargeFirstAD.FillBinary, CfgRechargeFirstAD.Clear),
			new TableEntry(CfgTierBonus.fileName, CfgTierBonus.FillBinary, CfgTierBonus.Clear),
			new TableEntry(CfgUiSoundCfg.fileName, CfgUiSoundCfg.FillBinary, CfgUiSoundCfg.Clear),
			new TableEntry(CfgUniqTierProperty.fileName, CfgUniqTierProperty.FillBinary, CfgUniqTierProperty.Clear),
			new TableEntry(CfgVIP_expression.fileName, CfgVIP_expression.FillBinary, CfgVIP_expression.Clear),
			new TableEntry(CfgWelfare.fileName, CfgWelfare.FillBinary, CfgWelfare.Clear),
			new TableEntry(Cfgachievecollection.fileName, Cfgachievecollection.FillBinary, Cfgachievecollection.Clear),
			new TableEntry(Cfgachievement.fileName, Cfgachievement.FillBinary, Cfgachievement.Clear),
			new TableEntry(Cfgactivity.fileName, Cfgactivity.FillBinary, Cfgactivity.Clear),
			new TableEntry(Cfgalive.fileName, Cfgalive.FillBinary, Cfgalive.Clear),
			new TableEntry(Cfgalive_reward.fileName, Cfgalive_reward.FillBinary, Cfgalive_reward.Clear),
			new TableEntry(Cfgallplayerquestion.fileName, Cfgallplayerquestion.FillBinary, Cfgallplayerquestion.Clear),
			new TableEntry(Cfgangel_investment.fileName, Cfgangel_investment.FillBinary, Cfgangel_investment.Clear),
			new TableEntry(Cfganimation.fileName, Cfganimation.FillBinary, Cfganimation.Clear),
			new TableEntry(Cfgappointment.fileName, Cfgappointment.FillBinary, Cfgappointment.Clear),
			new TableEntry(Cfgappointment_reward.fileName, Cfgappointment_reward.FillBinary, Cfgappointment_reward.Clear),
			new TableEntry(Cfgbasic_head.fileName, Cfgbasic_head.FillBinary, Cfgbasic_head.Clear),
			new TableEntry(CfgbattlePropInfo.fileName, CfgbattlePropInfo.FillBinary, CfgbattlePropInfo.Clear),
			new TableEntry(Cfgbattlepower.fileName, Cfgbattlepower.FillBinary, Cfgbattlepower.Clear),
			new TableEntry(Cfgbuddy_dailytask.fileName, Cfgbuddy_dailytask.FillBinary, Cfgbuddy_dailytask.Clear),
			new TableEntry(Cfgbuff.fileName, Cfgbuff.FillBinary, Cfgbuff.Clear),
			new TableEntry(CfgbussyItemTree.fileName, CfgbussyItemTree.FillBinary, CfgbussyItemTree.Clear),
			new TableEntry(Cfgcamera_setting.fileName, Cfgcamera_setting.FillBinary, Cfgcamera_setting.Clear),
			new TableEntry(Cfgcamera_shake.fileName, Cfgcamera_shake.FillBinary, Cfgcamera_shake.Clear),
			new TableEntry(CfgcopymapScheduleCharacters.fileName, CfgcopymapScheduleCharacters.FillBinary, CfgcopymapScheduleCharacters.Clear),
			new TableEntry(CfgcopymapScheduleInit.fileName, CfgcopymapScheduleInit.FillBinary, CfgcopymapScheduleInit.Clear),
			new TableEntry(CfgcopymapScheduleSettle.fileName, CfgcopymapScheduleSettle.FillBinary, CfgcopymapScheduleSettle.Clear),
			new TableEntry(Cfgcost.fileName, Cfgcost.FillBinary, Cfgcost.Clear),
			new TableEntry(Cfgdailyinterface_index.fileName, Cfgdailyinterface_index.FillBinary, Cfgdailyinterface_index.Clear),
			new TableEntry(Cfgdarkness.fileName, Cfgdarkness.FillBinary, Cfgdarkness.Clear),
			new TableEntry(Cfgdivine.fileName, Cfgdivine.FillBinary, Cfgdivine.Clear),
			new TableEntry(Cfgdrop.fileName, Cfgdrop.FillBinary, Cfgdrop.Clear),
			new TableEntry(Cfgdungeonschallenge.fileName, Cfgdungeonschallenge.FillBinary, Cfgdungeonschallenge.Clear),
			new TableEntry(CfgequipIntenLevel.fileName, CfgequipIntenLevel.FillBinary, CfgequipIntenLevel.Clear),
			new TableEntry(CfgequipNewInten.fileName, CfgequipNewInten.FillBinary, CfgequipNewInten.Clear),
			new TableEntry(CfgequipRecastAdvance.fileName, CfgequipRecastAdvance.FillBinary, CfgequipRecastAdvance.Clear),
			new TableEntry(CfgequipRecastInit.fileName, CfgequipRecastInit.FillBinary, CfgequipRecastInit.Clear),
			new TableEntry(CfgequipWash.fileName, CfgequipWash.FillBinary, CfgequipWash.Clear),
			new TableEntry(Cfgequipment.fileName, Cfgequipment.FillBinary, Cfgequipment.Clear),
			new TableEntry(Cfgequipstar.fileName, Cfgequipstar.FillBinary, Cfgequipstar.Clear),
			new TableEntry(Cfgfashion.fileName, Cfgfashion.FillBinary, Cfgfashion.Clear),
			new TableEntry(CfgfashionCollection.fileName, CfgfashionCollection.FillBinary, CfgfashionCollection.Clear),
			new TableEntry(CfgfashionCollectionLevel.fileName, CfgfashionCollectionLevel.FillBinary, CfgfashionCollectionLevel.Clear),
			new TableEntry(CfgfightForce.fileName, CfgfightForce.FillBinary, CfgfightForce.Clear),
			new TableEntry(Cfgfind_res.fileName, Cfgfind_res.FillBinary, Cfgfind_res.Clear),
			new TableEntry(Cfggembox_info.fileName, Cfggembox_info.FillBinary, Cfggembox_info.Clear),
			new TableEntry(Cfggemproperty.fileName, Cfggemproperty.FillBinary, Cfggemproperty.Clear),
			new TableEntry(Cfgglobalsetup.fileName, Cfgglobalsetup.FillBinary, Cfgglobalsetup.Clear),
			new TableEntry(CfgguideAction.fileName, CfgguideAction.FillBinary, CfgguideAction.Clear),
			new TableEntry(Cfgguild.fileName, Cfgguild.FillBinary, Cfgguild.Clear),
			new TableEntry(CfgguildDonation_reward.fileName, CfgguildDonation_reward.FillBinary, CfgguildDonation_reward.Clear),
			new TableEntry(Cfgguild_boss.fileName, Cfgguild_boss.FillBinary, Cfgguild_boss.Clear),
			new TableEntry(Cfgguild_ride.fileName, Cfgguild_ride.FillBinary, Cfgguild_ride.Clear),
			new TableEntry(Cfgguildexchange.fileName, Cfgguildexchange.FillBinary, Cfgguildexchange.Clear),
			new TableEntry(Cfgguildshop.fileName, Cfgguildshop.FillBinary, Cfgguildshop.Clear),
			new TableEntry(Cfgguildsnowman.fileName, Cfgguildsnowman.FillBinary, Cfgguildsnowman.Clear),
			new TableEntry(Cfgguildsupplies.fileName, Cfgguildsupplies.FillBinary, Cfgguildsupplies.Clear),
			new TableEntry(Cfghome.fileName, Cfghome.FillBinary, Cfghome.Clear),
			new TableEntry(Cfghome_area.fileName, Cfghome_area.FillBinary, Cfghome_area.Clear),
			new TableEntry(Cfghome_furniture.fileName, Cfghome_furniture.FillBinary, Cfghome_furniture.Clear),
			new TableEntry(Cfghome_level.fileName, Cfghome_level.FillBinary, Cfghome_level.Clear),
			new TableEntry(Cfghome_plants.fileName, Cfghome_plants.FillBinary, Cfghome_plants.Clear),
			new TableEntry(Cfghome_sleep.fileName, Cfghome_sleep.FillBinary, Cfghome_sleep.Clear),
			new TableEntry(Cfghome_zoo.fileName, Cfghome_zoo.FillBinary, Cfghome_zoo.Clear),
			new TableEntry(Cfghome_zoofood.fileName, Cfghome_zoofood.FillBinary, Cfghome_zoofood.Clear),
			new TableEntry(Cfgidentity_area.fileName, Cfgidentity_area.FillBinary, Cfgidentity_area.Clear),
			new TableEntry(Cfgidentity_tag.fileName, Cfgidentity_tag.FillBinary, Cfgidentity_tag.Clear),
			new TableEntry(Cfgidentity_zodiac.fileName, Cfgidentity_zodiac.FillBinary, Cfgidentity_zodiac.Clear),
			new TableEntry(CfgindexFunction.fileName, CfgindexFunction.FillBinary, CfgindexFunction.Clear),
			new TableEntry(Cfgitem.fileName, Cfgitem.FillBinary, Cfgitem.Clear),
			new TableEntry(Cfgknighted_level.fileName, Cfgknighted_level.FillBinary, Cfgknighted_level.Clear),
			new TableEntry(Cfgkoreangift.fileName, Cfgkoreangift.FillBinary, Cfgkoreangift.Clear),
			new TableEntry(Cfglevel_reward.fileName, Cfglevel_reward.FillBinary, Cfglevel_reward.Clear),
			new TableEntry(Cfglifeskill.fileName, Cfglifeskill.FillBinary, Cfglifeskill.Clear),
			new TableEntry(Cfglifeskill_info.fileName, Cfglifeskill_info.FillBinary, Cfglifeskill_info.Clear),
			new TableEntry(Cfglottery_store.fileName, Cfglottery_store.FillBinary, Cfglottery_store.Clear),
			new TableEntry(CfgmainMenu.fileName, CfgmainMenu.FillBinary, CfgmainMenu.Clear),
			new TableEntry(Cfgmall.fileName, Cfgmall.FillBinary, Cfgmall.Clear),
			new TableEntry(CfgmapConvey.fileName, CfgmapConvey.FillBinary, CfgmapConvey.Clear),
			new TableEntry(Cfgmapsetting.fileName, Cfgmapsetting.FillBinary, Cfgmapsetting.Clear),
			new TableEntry(Cfgmonster.fileName, Cfgmonster.FillBinary, Cfgmonster.Clear),
			new TableEntry(Cfgmonster_file.fileName, Cfgmonster_file.FillBinary, Cfgmonster_file.Clear),
			new TableEntry(Cfgmonsterbox.fileName, Cfgmonsterbox.FillBinary, Cfgmonsterbox.Clear),
			new TableEntry(Cfgmonthly_signinaward.fileName, Cfgmonthly_signinaward.FillBinary, Cfgmonthly_signinaward.Clear),
			new TableEntry(Cfgmysterious_shop.fileName, Cfgmysterious_shop.FillBinary, Cfgmysterious_shop.Clear),
			new TableEntry(CfgneedForSpeedCollideRoadBox.fileName, CfgneedForSpeedCollideRoadBox.FillBinary, CfgneedForSpeedCollideRoadBox.Clear),
			new TableEntry(CfgneedForSpeedItem.fileName, CfgneedForSpeedItem.FillBinary, CfgneedForSpeedItem.Clear),
			new TableEntry(CfgneedForSpeedRandomAward.fileName, CfgneedForSpeedRandomAward.FillBinary, CfgneedForSpeedRandomAward.Clear),
			new TableEntry(CfgneedForSpeedRandomItem.fileName, CfgneedForSpeedRandomItem.FillBinary, CfgneedForSpeedRandomItem.Clear),
			new TableEntry(CfgneedForSpeedScoreLine.fileName, CfgneedForSpeedScoreLine.FillBinary, CfgneedForSpeedScoreLine.Clear),
			new TableEntry(CfgneedForSpeedWayPoint.fileName, CfgneedForSpeedWayPoint.FillBinary, CfgneedForSpeedWayPoint.Clear),
			new TableEntry(Cfgnewplayer_Story.fileName, Cfgnewplayer_Story.FillBinary, Cfgnewplayer_Story.Clear),
			new TableEntry(Cfgnpc.fileName, Cfgnpc.FillBinary, Cfgnpc.Clear),
			new TableEntry(Cfgnpcdancer.fileName, Cfgnpcdancer.FillBinary, Cfgnpcdancer.Clear),
			new TableEntry(Cfgobject.fileName, Cfgobject.FillBinary, Cfgobject.Clear),
			new TableEntry(Cfgoffstringingame.fileName, Cfgoffstringingame.FillBinary, Cfgoffstringingame.Clear),
			new TableEntry(Cfgonline_reward.fileName, Cfgonline_reward.FillBinary, Cfgonline_reward.Clear),
			new TableEntry(Cfgopenbag.fileName, Cfgopenbag.FillBinary, Cfgopenbag.Clear),
			new TableEntry(Cfgpet.fileName, Cfgpet.FillBinary, Cfgpet.Clear),
			new TableEntry(CfgpetEquipment.fileName, CfgpetEquipment.FillBinary, CfgpetEquipment.Clear),
			new TableEntry(CfgpetEquipmentLevel.fileName, CfgpetEquipmentLevel.FillBinary, CfgpetEquipmentLevel.Clear),
			new TableEntry(CfgpetLevelProperty.fileName, CfgpetLevelProperty.FillBinary, CfgpetLevelProperty.Clear),
			new TableEntry(CfgpetSkill.fileName, CfgpetSkill.FillBinary, CfgpetSkill.Clear),
			new TableEntry(Cfgpet_rebirth.fileName, Cfgpet_rebirth.FillBinary, Cfgpet_rebirth.Clear),
			new TableEntry(Cfgpet_skills_upgrading.fileName, Cfgpet_skills_upgrading.FillBinary, Cfgpet_skills_upgrading.Clear),
			new TableEntry(Cfgpet_star.fileName, Cfgpet_star.FillBinary, Cfgpet_star.Clear),
			new TableEntry(Cfgpet_stronger.fileName, Cfgpet_stronger.FillBinary, Cfgpet_stronger.Clear),
			new TableEntry(Cfgpet_territory_reward.fileName, Cfgpet_territory_reward.FillBinary, Cfgpet_territory_reward.Clear),
			new TableEntry(Cfgpet_territory_search.fileName, Cfgpet_territory_search.FillBinary, Cfgpet_territory_search.Clear),
			new TableEntry(Cfgpet_territory_time.fileName, Cfgpet_territory_time.FillBinary, Cfgpet_territory_time.Clear),
			new TableEntry(Cfgpetfairy_level.fileName, Cfgpetfairy_level.FillBinary, Cfgpetfairy_level.Clear),
			new TableEntry(CfgpetfightForce.fileName, CfgpetfightForce.FillBinary, CfgpetfightForce.Clear),
			new TableEntry(Cfgpetreborn.fileName, Cfgpetreborn.FillBinary, Cfgpetreborn.Clear),
			new TableEntry(Cfgplayer_desc.fileName, Cfgplayer_desc.FillBinary, Cfgplayer_desc.Clear),
			new TableEntry(Cfgprice.fileName, Cfgprice.FillBinary, Cfgprice.Clear),
			new TableEntry(Cfgquestion.fileName, Cfgquestion.FillBinary, Cfgquestion.Clear),
			new TableEntry(Cfgrace_chaosmode.fileName, Cfgrace_chaosmode.FillBinary, Cfgrace_chaosmode.Clear),
			new TableEntry(Cfgrace_item.fileName, Cfgrace_item.FillBinary, Cfgrace_item.Clear),
			new TableEntry(Cfgrace_waypoint.fileName, Cfgrace_waypoint.FillBinary, Cfgrace_waypoint.Clear),
			new TableEntry(Cfgrank.fileName, Cfgrank.FillBinary, Cfgrank.Clear),
			new TableEntry(Cfgride.fileName, Cfgride.FillBinary, Cfgride.Clear),
			new TableEntry(Cfgride_system.fileName, Cfgride_system.FillBinary, Cfgride_system.Clear),
			new TableEntry(Cfgrndname.fileName, Cfgrndname.FillBinary, Cfgrndname.Clear),
			new TableEntry(Cfgrune.fileName, Cfgrune.FillBinary, Cfgrune.Clear),
			new TableEntry(Cfgrune_level.fileName, Cfgrune_level.FillBinary, Cfgrune_level.Clear),
			new TableEntry(Cfgrune_smeltcost.fileName, Cfgrune_smeltcost.FillBinary, Cfgrune_smeltcost.Clear),
			new TableEntry(Cfgrune_suite.fileName, Cfgrune_suite.FillBinary, Cfgrune_suite.Clear),
			new TableEntry(Cfgserverstrings.fileName, Cfgserverstrings.FillBinary, Cfgserverstrings.Clear),
			new TableEntry(Cfgseven_day_aim.fileName, Cfgseven_day_aim.FillBinary, Cfgseven_day_aim.Clear),
			new TableEntry(Cfgshenqi.fileName, Cfgshenqi.FillBinary, Cfgshenqi.Clear),
			new TableEntry(Cfgsigninaward.fileName, Cfgsigninaward.FillBinary, Cfgsigninaward.Clear),
			new TableEntry(Cfgskill.fileName, Cfgskill.FillBinary, Cfgskill.Clear),
			new TableEntry(Cfgskill_effect.fileName, Cfgskill_effect.FillBinary, Cfgskill_effect.Clear),
			new TableEntry(Cfgsourceshop.fileName, Cfgsourceshop.FillBinary, Cfgsourceshop.Clear),
			new TableEntry(Cfgspecialinstance.fileName, Cfgspecialinstance.FillBinary, Cfgspecialinstance.Clear),
			new TableEntry(CfgspiritArea.fileName, CfgspiritArea.FillBinary, CfgspiritArea.Clear),
			new TableEntry(Cfgspouseskill.fileName, Cfgspouseskill.FillBinary, Cfgspouseskill.Clear),
			new TableEntry(Cfgstarmoonbox.fileName, Cfgstarmoonbox.FillBinary, Cfgstarmoonbox.Clear),
			new TableEntry(Cfgstrings.fileName, Cfgstrings.FillBinary, Cfgstrings.Clear),
			new TableEntry(Cfgstrref.fileName, Cfgstrref.FillBinary, Cfgstrref.Clear),
			new TableEntry(Cfgsweeping_drop.fileName, Cfgsweeping_drop.FillBinary, Cfgsweeping_drop.Clear),
			new TableEntry(CfgtalentExp.fileName, CfgtalentExp.FillBinary, CfgtalentExp.Clear),
			new TableEntry(CfgtalentProp.fileName, CfgtalentProp.FillBinary, CfgtalentProp.Clear),
			new TableEntry(Cfgtalktoplayer.fileName, Cfgtalktoplayer.FillBinary, Cfgtalktoplayer.Clear),
			new TableEntry(Cfgtarget.fileName, Cfgtarget.FillBinary, Cfgtarget.Clear),
			new TableEntry(Cfgtask.fileName, Cfgtask.FillBinary, Cfgtask.Clear),
			new TableEntry(Cfgtask_group.fileName, Cfgtask_group.FillBinary, Cfgtask_group.Clear),
			new TableEntry(Cfgtask_new.fileName, Cfgtask_new.FillBinary, Cfgtask_new.Clear),
			new TableEntry(Cfgtask_obj.fileName, Cfgtask_obj.FillBinary, Cfgtask_obj.Clear),
			new TableEntry(Cfgtask_other.fileName, Cfgtask_other.FillBinary, Cfgtask_other.Clear),
			new TableEntry(Cfgthirty_day_login_gift.fileName, Cfgthirty_day_login_gift.FillBinary, Cfgthirty_day_login_gift.Clear),
			new TableEntry(Cfgtitlesystem.fileName, Cfgtitlesystem.FillBinary, Cfgtitlesystem.Clear),
			new TableEntry(Cfgtransform.fileName, Cfgtransform.FillBinary, Cfgtransform.Clear),
			new TableEntry(Cfgtransformspell.fileName, Cfgtransformspell.FillBinary, Cfgtransformspell.Clear),
			new TableEntry(Cfgvip_card_eco.fileName, Cfgvip_card_eco.FillBinary, Cfgvip_card_eco.Clear),
			new TableEntry(Cfgvip_card_effect.fileName, Cfgvip_card_effect.FillBinary, Cfgvip_card_effect.Clear),
			new TableEntry(Cfgvip_power.fileName, Cfgvip_power.FillBinary, Cfgvip_power.Clear),
			new TableEntry(Cfgwarriortrial.fileName, Cfgwarriortrial.FillBinary, Cfgwarriortrial.Clear),
			new TableEntry(Cfgweddingring.fileName, Cfgweddingring.FillBinary, Cfgweddingring.Clear),
			new TableEntry(Cfgwildboss.fileName, Cfgwildboss.FillBinary, Cfgwildboss.Clear),
			new TableEntry(Cfgwing.fileName, Cfgwing.FillBinary, Cfgwing.Clear),
			new TableEntry(Cfgworldlevel_exp.fileName, Cfgworldlevel_exp.FillBinary, Cfgworldlevel_exp.Clear),
		};

		/// <summary>
		/// Lazily creates the single manager and returns the same object on every later call.
		/// </summary>
		public static ConfigManager GetInstance()
		{
			if (s_instance == null)
				s_instance = new ConfigManager();
			return s_instance;
		}

		/// <summary>
		/// Tells whether the last load finished; tables filled before an exception keep their state
		/// even though this stays false.
		/// </summary>
		public bool initialized { get { return m_initialized; } }

		public string path { get { return m_path; } }

		/// <summary>
		/// Reads the config file at path and fills every table; returns false (and logs) when the
		/// file is missing or broken. Reinitializing first clears what the tables cached.
		/// </summary>
		public bool Initialize(string path)
		{
			// Clearing first drops the rows decoded from the previous buffer, so no table keeps
			// row objects built from bytes that baAll is about to stop holding.
			if (m_initialized)
				Clear();
			m_path = path;

			// GetDirectoryName returns an empty string for a bare file name. For example, with
			// "config.bt" the settings are read from "./global.txt".
			string dir = Path.GetDirectoryName(path);
			// The global settings are loaded before the config file is checked, so global is
			// replaced even when this call returns false for a missing config file.
			global = GlobalConfig.Load(Path.Combine(string.IsNullOrEmpty(dir) ? "." : dir, GlobalFileName));

			// The existence check comes before ReadAllBytes, so a missing file is logged and
			// reported as false. Other read errors from ReadAllBytes are not caught here.
			if (!File.Exists(path))
			{
				Debug.LogError("ConfigManager: config file not found: " + path);
				return false;
			}
			// The byte overload does the table parsing and sets the initialized flag; this
			// overload only adds the path bookkeeping and the global settings.
			return Initialize(File.ReadAllBytes(path));
		}

		/// <summary>
		/// Fills every table from the bytes of a config file.
		/// </summary>
		public bool Initialize(byte[] bytes)
		{
			// baAll is replaced before parsing and keeps the new buffer even if parsing fails,
			// because every table's ReadRow later reads its rows back from this static field.
			baAll = new ByteArray(bytes);
			// Any exception from a table's FillBinary or from reading the headers ends the whole
			// load. The blocks already filled stay filled.
			try
			{
				// The table count comes from the file, not from s_tables; a mismatch is only
				// warned about after the loop.
				int count = baAll.Read_int();
				for (int i = 0; i < count; i++)
				{
					// Each block header is a name, then an int length; the name selects the entry
					// in s_tables and the length fixes where the next header starts.
					string name = baAll.Read_string();
					int length = baAll.Read_int();
					// Remembered so the loop can jump to start + length afterwards, however many
					// bytes fill consumed.
					int start = baAll.position;
					// Passes i as the expected index, so when the file order matches s_tables each
					// lookup is a single comparison.
					int index = IndexOf(name, i);
					// A name the client does not know is logged and its block is skipped through
					// the reseek below; loading goes on with the next table.
					if (index < 0)
						Debug.LogError("ConfigManager: unknown table " + name + " in the config file");
					else
					{
						// An out-of-order table is still filled at its own entry. The warning
						// points to a file built from a different table list than s_tables.
						if (index != i)
							Debug.LogWarning("ConfigManager: table " + name + " is out of order in the config file");
						// A zero-length block has no header to read, so the table's FillBinary is
						// not called and that table keeps whatever index it had before.
						if (length > 0)
							s_tables[index].fill(baAll);
					}
					// Reseeks past the whole block whether the table was known, empty or only
					// partly read. For example, a block starting at 100 with length 40 puts the
					// next name read at 140.
					baAll.position = start + length;
				}
				// Only a warning: tables missing from the file stay unfilled, and extra ones were
				// already skipped as unknown.
				if (count != s_tables.Length)
					Debug.LogWarning(string.Format("ConfigManager: the config file holds {0} tables, the client knows {1}", count, s_tables.Length));
			}
			catch (System.Exception e)
			{
				// The exception message is logged, and returning false leaves m_initialized unset.
				Debug.LogError("ConfigManager: broken config file: " + e.Message);
				return false;
			}
			// Reached only when every block was handled without throwing; unknown names and order
			// mismatches still count as success.
			m_initialized = true;
			return true;
		}

		/// <summary>
		/// Returns the entry index for name, or -1 when no entry has that name.
		/// </summary>
		private static int IndexOf(string name, int expected)
		{
			// Fast path for the usual case, where the i-th block in the file is the i-th entry.
			// The bounds check covers files that hold more tables than s_tables.
			if (expected < s_tables.Length && s_tables[expected].name == name)
				return expected;
			// Fallback linear scan. If two entries shared a name, the lower index would win, but
			// every entry in s_tables uses a distinct table class.
			for (int i = 0; i < s_tables.Length; i++)
			{
				if (s_tables[i].name == name)
					return i;
			}
			// Unknown name; Initialize logs it and skips the block.
			return -1;
		}

		/// <summary>
		/// Drops the rows every table has decoded.
		/// </summary>
		public void Clear()
		{
			// Calls every table's reset, including tables whose blocks were absent from the file,
			// so all tables drop their decoded rows together.
			for (int i = 0; i < s_tables.Length; i++)
				s_tables[i].clear();
			// After this, a caller must run Initialize again before expecting rows. CacheAll on a
			// cleared table returns false.
			m_initialized = false;
		}

		/// <summary>
		/// The table names in file order.
		/// </summary>
		public static string[] GetTableNames()
		{
			// A fresh array on each call, so callers can change it without altering s_tables; the
			// order is the order Initialize expects blocks to appear in.
			string[] names = new string[s_tables.Length];
			for (int i = 0; i < s_tables.Length; i++)
				names[i] = s_tables[i].name;
			return names;
		}
	}
}
