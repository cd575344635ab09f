/*
 * Decides whether opening one UI panel should close another, using a square boolean matrix indexed
 * [opening panel, existing panel] by UIPanelName values cast to int. Init builds the matrix and a
 * name-to-index lookup on the first query. It starts with every pair exclusive except a panel with
 * itself and the always-open panels, then applies rule helpers in order. Each later helper only
 * clears entries, so later rules add exemptions and never restore exclusion. A negative index,
 * such as the -1 returned for an unknown name, reports no exclusion.
 */
using System.Collections.Generic;

namespace Common
{
	public static class UIExclusionTable
	{
		/// <summary>
		/// Every UIPanelName value used in a rule must be below this count, or indexing the matrix
		/// throws.
		/// </summary>
		private const int PanelCount = 149;

		private static bool hasInit = false;
		private static bool[,] m_exlusionTable = new bool[PanelCount, PanelCount];
		private static Dictionary<string, int> m_UIPanelNameLut = new Dictionary<string, int>();
		/// <summary>
		/// Panels that opening another panel never closes and that close nothing when opened.
		/// </summary>
		private static UIPanelName[] m_awaysOpen = new UIPanelName[]
		{
			UIPanelName.MainPanel,
			UIPanelName.MainMenuPanel,
            UIPanelName.ForceChangePanel,
            UIPanelName.TaskTipsPanel,
            UIPanelName.TeamFasterPanel,
            UIPanelName.HUDPanel,
            UIPanelName.GuideSysPanel
		};

		/// <summary>
		/// Returns the matrix index for a panel's enum name, or -1 when the name was not registered
		/// by Init.
		/// </summary>
		public static int GetPanelTypeID(string type)
		{
			UIExclusionTable.Init();
			int result;
			if (!UIExclusionTable.m_UIPanelNameLut.TryGetValue(type, out result))
			{
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Open is the panel being opened and exist the one already shown; true means exist should
		/// close. The matrix is not symmetric, so argument order matters.
		/// </summary>
		public static bool IsPanelExclusionary(int Open, int exist)
		{
			UIExclusionTable.Init();
			return Open >= 0 && exist >= 0 && UIExclusionTable.m_exlusionTable[Open, exist];
		}

		/// <summary>
		/// Overwrites every entry: [i, j] becomes true unless j equals i or j is listed. With
		/// {MainPanel} listed, [X, MainPanel] and [X, X] are false and [X, Y] is true.
		/// </summary>
		private static void CloseAllWhenOpenAllExcept(params UIPanelName[] exceptTypes)
		{
			for (int i = 0; i < PanelCount; i++)
			{
				for (int j = 0; j < PanelCount; j++)
				{
					bool isOther = j != i;
					bool isExcepted = false;
					for (int k = 0; k < exceptTypes.Length; k++)
					{
						if ((int)exceptTypes[k] == j)
						{
							isExcepted = true;
							break;
						}
					}
					UIExclusionTable.m_exlusionTable[i, j] = ((!isExcepted) ? isOther : false);
				}
			}
		}

		/// <summary>
		/// Row edit: opening type no longer closes any listed panel; only the iteration where i
		/// equals type does any work.
		/// </summary>
		private static void WhenOpenTypeDontClose(UIPanelName type, params UIPanelName[] exceptTypes)
		{
			for (int i = 0; i < PanelCount; i++)
			{
				if (i == (int)type)
				{
					for (int j = 0; j < exceptTypes.Length; j++)
					{
						UIExclusionTable.m_exlusionTable[(int)type, (int)exceptTypes[j]] = false;
					}
				}
			}
		}

		/// <summary>
		/// Column edit that mirrors WhenOpenTypeDontClose: opening any listed panel no longer
		/// closes type.
		/// </summary>
		private static void DontCloseWhenOpenType(UIPanelName type, params UIPanelName[] exceptTypes)
		{
			for (int i = 0; i < PanelCount; i++)
			{
				if (i == (int)type)
				{
					for (int j = 0; j < exceptTypes.Length; j++)
					{
						UIExclusionTable.m_exlusionTable[(int)exceptTypes[j], (int)type] = false;
					}
				}
			}
		}

		/// <summary>
		/// Clears whole rows, so opening a listed panel closes nothing.
		/// </summary>
		private static void WhenOpenTypeDontCloseAll(params UIPanelName[] types)
		{
			for (int i = 0; i < types.Length; i++)
			{
				for (int j = 0; j < PanelCount; j++)
				{
					UIExclusionTable.m_exlusionTable[(int)types[i], j] = false;
				}
			}
		}

		/// <summary>
		/// Clears whole columns, so a listed panel is never closed by opening another.
		/// </summary>
		private static void WhenOpenAllDontClose(params UIPanelName[] types)
		{
			for (int i = 0; i < PanelCount; i++)
			{
				for (int j = 0; j < types.Length; j++)
				{
					UIExclusionTable.m_exlusionTable[i, (int)types[j]] = false;
				}
			}
		}

		/// <summary>
		/// Runs once. The order matters because the first helper overwrites the whole matrix and
		/// each later step only clears entries.
		/// </summary>
		private static void Init()
		{
			if (UIExclusionTable.hasInit)
			{
				return;
			}
			UIExclusionTable.hasInit = true;
			for (int i = 0; i < PanelCount; i++)
			{
				string key = ((UIPanelName)i).ToString();
				UIExclusionTable.m_UIPanelNameLut.Add(key, i);
			}
			UIExclusionTable.CloseAllWhenOpenAllExcept(UIExclusionTable.m_awaysOpen);
			// Together with the previous line, this leaves the always-open panels with no
			// exclusion in either direction.
			UIExclusionTable.WhenOpenTypeDontCloseAll(UIExclusionTable.m_awaysOpen);
			UIPanelName[] npcShowPanels = new UIPanelName[]
			{
				UIPanelName.NpcShowOnePanel,
				UIPanelName.NpcShowTwoPanel
			};
			// Opening any of these panels keeps both NPC show panels open.
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.BlockedGuidePanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.AchievementPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.NewNpcDialoguePanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.CopyResultPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.BraveTrialsPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.BattleRankPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.CrossServerExploitPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.ArenaPreparePanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.ArenaInfoPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.ArenaResultPanel, npcShowPanels);
			UIExclusionTable.WhenOpenTypeDontClose(UIPanelName.FriendGiftPanel, new UIPanelName[]
			{
				UIPanelName.AllPeopleAnswerPanel,
				UIPanelName.NewTeamPanel,
				UIPanelName.RankPanel,
				UIPanelName.NewFriendsPanel,
				UIPanelName.MyGuildMemberPanel,
				UIPanelName.MyGuildPanel
			});
			// Here the listed panels are the ones opened: opening GetRewardPanel no longer closes
			// TaskPanel.
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.TaskPanel, new UIPanelName[]
			{
				UIPanelName.GetRewardPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.PlayerInfoPanel, new UIPanelName[]
			{
				UIPanelName.ResolvePanel,
				UIPanelName.CarryStorePanel,
				UIPanelName.ChatPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.NewFriendsPanel, new UIPanelName[]
			{
				UIPanelName.ApplyFriendPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.RidePetPanel, new UIPanelName[]
			{
				UIPanelName.RidePetInfoPanel,
				UIPanelName.PetUpProps,
				UIPanelName.MAndPUpStarPanel,
				UIPanelName.MAndPRebornPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.RidePetInfoPanel, new UIPanelName[]
			{
				UIPanelName.PetUpProps,
				UIPanelName.MAndPUpStarPanel,
				UIPanelName.MAndPRebornPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.NewTeamPanel, new UIPanelName[]
			{
				UIPanelName.NewTeamRecommendPanel,
				UIPanelName.NewTeamInfoPanel,
				UIPanelName.ChatPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.MyGuildPanel, new UIPanelName[]
			{
				UIPanelName.GuildGodPanel,
				UIPanelName.MyGuildMemberPanel,
				UIPanelName.GuildShopPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.NewMarriagePanel, new UIPanelName[]
			{
				UIPanelName.ProposePanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.FurnitureInteractionPanel, new UIPanelName[]
			{
				UIPanelName.MyRoomPanel,
				UIPanelName.OtherRoomPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.MyRoomPanel, new UIPanelName[]
			{
				UIPanelName.ChatPanel,
				UIPanelName.NewTeamRecommendPanel,
				UIPanelName.FurnitureInteractionPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.OtherRoomPanel, new UIPanelName[]
			{
				UIPanelName.ChatPanel,
				UIPanelName.NewTeamRecommendPanel,
				UIPanelName.FurnitureInteractionPanel
			});
			UIExclusionTable.DontCloseWhenOpenType(UIPanelName.TSDPanel, new UIPanelName[]
			{
				UIPanelName.ChatPanel
			});
			// Tip, help and item display panels close nothing when opened.
			UIExclusionTable.WhenOpenTypeDontCloseAll(new UIPanelName[]
			{
				UIPanelName.ItemJumpPanel,
				UIPanelName.ItemShowPanel,
				UIPanelName.ItemTips,
				UIPanelName.EquipTips,
				UIPanelName.HelpPanel,
				UIPanelName.FurnitureTips
			});
			UIExclusionTable.WhenOpenTypeDontCloseAll(new UIPanelName[]
			{
				UIPanelName.MainMenuPanel
			});
			// Only the first NPC show panel gets a cleared row; the second keeps its exclusions.
			UIExclusionTable.WhenOpenTypeDontCloseAll(new UIPanelName[]
			{
				UIPanelName.NpcShowOnePanel
			});
			// No panel's opening closes RevivalPanel.
			UIExclusionTable.WhenOpenAllDontClose(new UIPanelName[]
			{
				UIPanelName.RevivalPanel
			});
		}
	}
}
