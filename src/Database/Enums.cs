namespace Database
{
	/// <summary>Kind of a map (Cfgmapsetting.type).</summary>
	public enum TMapType
	{
		Map = 0,
		Copy = 1,
		Planes = 2,
		PlayMap = 3,
		City = 4,
	}

	/// <summary>Kind of a copy map (Cfgmapsetting.subtype when type is Copy).</summary>
	public enum TMapSubType
	{
		None = 0,
		StoryCopy = 1,
		HeroCopy = 2,
		SpaceHoles = 3,
		DevilWorld = 4,
		Boss = 5,
	}

	/// <summary>Kind of a planes map (Cfgmapsetting.subtype when type is Planes); a guild's, 4, shows the battle tip (CountDownPanel reads 4).</summary>
	public enum TPlanesType
	{
		None = 0,
		Space = 1,
		Guild = 4,
	}

	/// <summary>Sub kind of a planes map.</summary>
	public enum TPlanesSubType
	{
		None = 0,
		TestPlanes = 1,
	}

	/// <summary>Kind of battle a play map hosts (Cfgmapsetting.subtype when type is PlayMap): a boss battle's map, where its rank shows.</summary>
	public enum TBattleType
	{
		None = 0,
		WildBoss = 1,
	}

	/// <summary>Copy kinds (Cfgmapsetting.subtype) that the team screens group.</summary>
	public enum CopyType
	{
		CopyType_None = 0,
		CopyType_CircleMission = 6,
	}

	/// <summary>Difficulty of a circle mission copy (Cfgmapsetting.difficulty).</summary>
	public enum MissionType
	{
		MissionType_General = 1,
		MissionType_Hard = 2,
		MissionType_Hell = 3,
	}

	/// <summary>Use kinds of items (Cfgitem.use_type).</summary>
	public enum EnumUseItemType
	{
		None = 0,
		ExpBook = 3,
	}

	/// <summary>Which count of bought map entries is asked for.</summary>
	public enum EnterTimesType : ushort
	{
		NOW = 0,
		WILLRESULT = 1,
	}

	/// <summary>
	/// Rewards that are no bag item, as the item ids that stand for them in reward dictionaries
	/// (beside the wealth items of ItemSet.GetWealthyItemId: guild contribution is item 13 there too).
	/// </summary>
	public enum ResType
	{
		exp = 1,
		Contribution = 13,
		SpecialContribution = 14,
	}

	/// <summary>Constants of the task tables.</summary>
	public static class TaskConst
	{
		/// <summary>Target types of a task (Cfgtask_new target type column).</summary>
		public enum TaskType
		{
			None = 0,
			TargetType11 = 11,
			TargetType12 = 12,
			TargetType13 = 13,
			TargetType14 = 14,
			TargetType15 = 15,
			TargetType16 = 16,
			TargetType17 = 17,
			TargetType18 = 18,
			TargetType19 = 19,
		}
	}

	/// <summary>Kinds of award the client asks the server for (U2GS_RechargeGettingEvent.m_type).</summary>
	public enum E_AwardIdType
	{
		award_none = 0,
		award_feedback = 1,
	}
}
