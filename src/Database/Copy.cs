using System.Collections.Generic;

namespace Database
{
	/// <summary>
	/// The copies (dungeon maps: Cfgmapsetting rows of type Copy) and the player's copy state:
	/// action points, bought action times, best scores, and the copy the player is in.
	/// InitCopyConfig builds the lookups once the tables are loaded.
	/// </summary>
	public static class Copy
	{
		/// <summary>What unlocks a copy.</summary>
		public enum TCondition
		{
			Level = 1,
			Item = 2,
			Task = 3,
		}

		/// <summary>One unlock condition of a copy (unlock_condition: [cond, param, difficulty]).</summary>
		public class Condition
		{
			public TCondition m_cond;
			public int m_param;
			public int m_difficulty;
		}

		/// <summary>A copy: its map row, unlock conditions and the player's best score.</summary>
		public class CopyData
		{
			public Cfgmapsetting m_map;
			public List<Condition> m_conds = new List<Condition>();
			public int m_highestScore;
			public float m_highScoreTime;
			public float m_lastReqTime;
		}

		/// <summary>The player's action points; -1 until the server tells them.</summary>
		public static int actionPoint = -1;

		/// <summary>How many times the player bought action points today.</summary>
		public static int buyTimes;

		/// <summary>The copy the player is in (0 outside), and its timers as the server sent them.</summary>
		public static int inMapId;
		public static double inMapWaitTime;
		public static double inMapDestroyTime;

		private static Dictionary<int, CopyData> s_copies;
		private static Dictionary<int, List<CopyData>> s_groups;
		private static Cfgmapsetting[] s_source;

		/// <summary>The copies by copy group (Instance_group): a group is one copy at its difficulties.</summary>
		public static Dictionary<int, List<CopyData>> CopyGroup
		{
			get
			{
				Init();
				return s_groups;
			}
		}

		/// <summary>Builds the copy lookups from Cfgmapsetting (again, forgetting the best scores).</summary>
		public static void InitCopyConfig()
		{
			s_copies = null;
			Init();
		}

		private static void Init()
		{
			Cfgmapsetting[] all = Cfgmapsetting.GetAll();
			// Built again when the map table was loaded again (a new row array).
			if (s_copies != null && s_source == all)
				return;
			s_source = all;
			s_copies = new Dictionary<int, CopyData>();
			s_groups = new Dictionary<int, List<CopyData>>();
			if (all == null)
				return;
			for (int i = 0; i < all.Length; i++)
			{
				Cfgmapsetting map = all[i];
				if (map == null || map.type != (int)TMapType.Copy)
					continue;
				CopyData data = new CopyData();
				data.m_map = map;
				if (map.unlock_condition != null)
				{
					for (int j = 0; j < map.unlock_condition.Length; j++)
					{
						int[] c = map.unlock_condition[j];
						if (c.Length < 2)
							continue;
						Condition cond = new Condition();
						cond.m_cond = (TCondition)c[0];
						cond.m_param = c[1];
						cond.m_difficulty = c.Length > 2 ? c[2] : map.difficulty;
						data.m_conds.Add(cond);
					}
				}
				s_copies[map.id] = data;
				List<CopyData> list;
				if (!s_groups.TryGetValue(map.Instance_group, out list))
					s_groups[map.Instance_group] = list = new List<CopyData>();
				list.Add(data);
			}
		}

		public static CopyData GetCopy(int mapId)
		{
			Init();
			CopyData data;
			return s_copies.TryGetValue(mapId, out data) ? data : null;
		}

		/// <summary>The copy groups of a kind (subtype): Instance_group to its copies; null when the
		/// kind has no copy.</summary>
		public static Dictionary<int, List<CopyData>> difficultys(int subtype)
		{
			Init();
			Dictionary<int, List<CopyData>> dict = null;
			foreach (KeyValuePair<int, List<CopyData>> group in s_groups)
			{
				for (int i = 0; i < group.Value.Count; i++)
				{
					if (group.Value[i].m_map.subtype != subtype)
						continue;
					if (dict == null)
						dict = new Dictionary<int, List<CopyData>>();
					List<CopyData> list;
					if (!dict.TryGetValue(group.Key, out list))
						dict[group.Key] = list = new List<CopyData>();
					list.Add(group.Value[i]);
				}
			}
			return dict;
		}

		/// <summary>True when the copy group holds a copy of the kind subtype.</summary>
		public static bool IsMapInGroup(int group, int subtype)
		{
			Init();
			List<CopyData> list;
			if (!s_groups.TryGetValue(group, out list))
				return false;
			for (int i = 0; i < list.Count; i++)
				if (list[i].m_map.subtype == subtype)
					return true;
			return false;
		}

		/// <summary>The copies of a copy group (Instance_group), by difficulty.</summary>
		public static List<CopyData> GetCopyDiffs(int instanceGroup)
		{
			Init();
			List<CopyData> list;
			list = s_groups.TryGetValue(instanceGroup, out list) ? new List<CopyData>(list) : new List<CopyData>();
			list.Sort((a, b) => a.m_map.difficulty.CompareTo(b.m_map.difficulty));
			return list;
		}

		/// <summary>The ranked copies of an instance group, keyed 1, 2, ... in rank order.</summary>
		public static Dictionary<int, CopyData> InstanceGroup_RankCopy(int instanceGroup)
		{
			List<CopyData> list = new List<CopyData>();
			foreach (CopyData data in GetCopyDiffs(instanceGroup))
				if (data.m_map.rank > 0)
					list.Add(data);
			list.Sort((a, b) => a.m_map.rank.CompareTo(b.m_map.rank));
			Dictionary<int, CopyData> dict = new Dictionary<int, CopyData>();
			for (int i = 0; i < list.Count; i++)
				dict[i + 1] = list[i];
			return dict;
		}

		/// <summary>InstanceGroup_RankCopy of every instance group that has ranked copies.</summary>
		public static Dictionary<int, Dictionary<int, CopyData>> InstanceGroup_RankCopyDic()
		{
			Init();
			Dictionary<int, Dictionary<int, CopyData>> dict = new Dictionary<int, Dictionary<int, CopyData>>();
			foreach (CopyData data in s_copies.Values)
			{
				int group = data.m_map.Instance_group;
				if (data.m_map.rank > 0 && !dict.ContainsKey(group))
					dict[group] = InstanceGroup_RankCopy(group);
			}
			return dict;
		}

		/// <summary>The copy of rank rank (1 = first) of an instance group; null past the last.</summary>
		public static CopyData GetInstanceGroupRank(int instanceGroup, int rank)
		{
			CopyData data;
			return InstanceGroup_RankCopy(instanceGroup).TryGetValue(rank, out data) ? data : null;
		}

		public static void SetCopyHightScore(int mapId, int score, float time)
		{
			CopyData data = GetCopy(mapId);
			if (data == null)
				return;
			data.m_highestScore = score;
			data.m_highScoreTime = time;
		}

		/// <summary>Forgets every best score (a new login).</summary>
		public static void ResetScore()
		{
			Init();
			foreach (CopyData data in s_copies.Values)
			{
				data.m_highestScore = 0;
				data.m_highScoreTime = 0f;
				data.m_lastReqTime = 0f;
			}
		}

		/// <summary>Records the copy the player entered (0 when leaving) and its timers.</summary>
		public static void SetInMap(int mapId, double waitTime, double destroyTime)
		{
			inMapId = mapId;
			inMapWaitTime = waitTime;
			inMapDestroyTime = destroyTime;
		}
	}
}
