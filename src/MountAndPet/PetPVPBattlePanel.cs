/*
 * Opens the pet PvP battle screen once. Open starts the battle through PetActivityManager only
 * when no panel is open, then opens the scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// The pet PvP battle screen (UI/Panel/MountAndPet/PetPVPBattlePanel); the result screen
    /// closes it when the battle ends.
    /// </summary>
    public class PetPVPBattlePanel : UIScene
    {
        public const string ViewPath = "UI/Panel/MountAndPet/PetPVPBattlePanel";

        public static PetPVPBattlePanel Open()
        {
            PetPVPBattlePanel panel = UIManager.Instance.FindUISceneByType<PetPVPBattlePanel>(false);
            // A panel that is already open is returned as it is, so a second call does not start
            // another battle.
            if (panel != null)
                return panel;
            Singleton<PetActivityManager>.Instance.StartBattle(1);
            return UIManager.Instance.OpenScene<PetPVPBattlePanel>(ViewPath, true, false);
        }

        public static void Close()
        {
            PetPVPBattlePanel panel = UIManager.Instance.FindUISceneByType<PetPVPBattlePanel>(false);
            if (panel != null)
                UIManager.Instance.CloseScene(panel, true);
        }
    }
}
