/*
 * Classifies maps from their Cfgmapsetting rows. Every kind check goes through Is, which needs a
 * non-null row whose type and subtype both equal the expected pair, so one subtype number can mean
 * different kinds under different map types. Each kind has a row overload that does the test and a
 * long-id overload that looks the row up with Cfgmapsetting.Get and forwards to it. Cross-server
 * status does not depend on type or subtype and comes only from the cross column.
 */
namespace Database
{
	/// <summary>
	/// Tells what kind of map a map is, from its Cfgmapsetting row: the play maps (type PlayMap,
	/// and the duel planes, type Planes) by their subtype (PlayMapKind); cross-server maps by their
	/// cross column. Every check takes the row or the map id; an unknown map is no kind.
	/// </summary>
	public static class MapUtil
	{
		/// <summary>Subtypes of the play maps (DialogueManager.IsArena reads the arena's, 18; 1 is a boss battle's map, TBattleType.WildBoss).</summary>
		public enum PlayMapKind
		{
			/// <summary>
			/// Values are the subtype numbers stored in the table, not positions, and the declared
			/// order does not follow them (Arena is 18, Homestead 31). Is compares them as ints, so
			/// two members sharing a value would make their checks identical, and a new kind needs
			/// the exact subtype number the table uses.
			/// </summary>
			None = 0,
			Arena = 18,
			Date = 2,
			BattleRoyale = 3,
			Race = 4,
			Homestead = 31,
			Sokoban = 6,
			PoolParty = 7,
			FindTreasure = 8,
			Wedding = 9,
			GuildPVPBattle = 10,
			DuelPlanes = 11,
			WorldGuard = 12,
			GuildGrab = 13,
			DarkLand = 14,
			BraveTrials = 15,
			GuildPVP = 16,
			ForDate = 17,
		}

		/// <summary>
		/// False for a null row; otherwise true only when both columns match: type 3 with subtype 9
		/// is a wedding, but type 2 with subtype 9 is not.
		/// </summary>
		private static bool Is(Cfgmapsetting map, TMapType type, PlayMapKind kind)
		{
			return map != null && map.type == (int)type && map.subtype == (int)kind;
		}

		public static bool MapIsInCross(Cfgmapsetting map)
		{
			// Any nonzero cross value counts, negative ones included.
			return map != null && map.cross != 0;
		}

		public static bool MapIsInCross(long mapId)
		{
			// mapId is narrowed to int for the lookup. In C#'s default unchecked context a value
			// beyond int range keeps only its low 32 bits, so it looks up a different id. All the
			// long overloads below do the same.
			return MapIsInCross(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsArena(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.Arena);
		}

		public static bool MapIsArena(long mapId)
		{
			return MapIsArena(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsDate(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.Date);
		}

		public static bool MapIsDate(long mapId)
		{
			return MapIsDate(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsBattleRoyale(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.BattleRoyale);
		}

		public static bool MapIsBattleRoyale(long mapId)
		{
			return MapIsBattleRoyale(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsRace(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.Race);
		}

		public static bool MapIsRace(long mapId)
		{
			return MapIsRace(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsHomestead(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.Homestead);
		}

		public static bool MapIsHomestead(long mapId)
		{
			return MapIsHomestead(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsSokoban(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.Sokoban);
		}

		public static bool MapIsSokoban(long mapId)
		{
			return MapIsSokoban(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsPoolParty(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.PoolParty);
		}

		public static bool MapIsPoolParty(long mapId)
		{
			return MapIsPoolParty(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsFindTreasure(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.FindTreasure);
		}

		public static bool MapIsFindTreasure(long mapId)
		{
			return MapIsFindTreasure(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsWedding(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.Wedding);
		}

		public static bool MapIsWedding(long mapId)
		{
			return MapIsWedding(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsGuildPVPBattle(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.GuildPVPBattle);
		}

		public static bool MapIsGuildPVPBattle(long mapId)
		{
			return MapIsGuildPVPBattle(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsDuelPlanes(Cfgmapsetting map)
		{
			// This is the only check made against the Planes type. A PlayMap row with subtype 11
			// is not a duel plane, and neither is a Planes row with any other subtype.
			return Is(map, TMapType.Planes, PlayMapKind.DuelPlanes);
		}

		public static bool MapIsDuelPlanes(long mapId)
		{
			return MapIsDuelPlanes(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsWorldGuard(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.WorldGuard);
		}

		public static bool MapIsWorldGuard(long mapId)
		{
			return MapIsWorldGuard(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsGuildGrab(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.GuildGrab);
		}

		public static bool MapIsGuildGrab(long mapId)
		{
			return MapIsGuildGrab(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsDarkLand(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.DarkLand);
		}

		public static bool MapIsDarkLand(long mapId)
		{
			return MapIsDarkLand(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsBraveTrials(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.BraveTrials);
		}

		public static bool MapIsBraveTrials(long mapId)
		{
			return MapIsBraveTrials(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsGuildPVP(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.GuildPVP);
		}

		public static bool MapIsGuildPVP(long mapId)
		{
			return MapIsGuildPVP(Cfgmapsetting.Get((int)mapId));
		}

		public static bool MapIsForDate(Cfgmapsetting map)
		{
			return Is(map, TMapType.PlayMap, PlayMapKind.ForDate);
		}

		public static bool MapIsForDate(long mapId)
		{
			return MapIsForDate(Cfgmapsetting.Get((int)mapId));
		}
	}
}
