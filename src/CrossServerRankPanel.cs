using System;
using UnityEngine;
using Common;

/// <summary>
/// The cross-server ranking as the NPC's menu offers it: the ranking itself is the arena rank
/// screen, which opens when the server answers the rank request.
/// </summary>
public class CrossServerRankPanel : UIScene
{
    public static void OpenCrossServerRankPanel()
    {
        ArenaRankPanel.OpenCrossArenaRankPanel();
    }
}
