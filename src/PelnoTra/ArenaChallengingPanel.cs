using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;
using PelnoTra;

public class ArenaChallengingPanel : UIScene
{

        public static void ForceToStartBattle(object p0) { }
        public static void InitDelegate() { }
        public static void SetArenaChallengingPanelCountDown(object p0) { }
        public virtual void SetSubPanelBattleEndPanelShow(bool p0, GS2U_Ladder1v1BattleEnd p1) { }
    }
