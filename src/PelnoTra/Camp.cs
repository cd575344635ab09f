/*
 * Five camps numbered 0 to 4 by declaration order, so CampMonsterEnemies is the default value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;

namespace PelnoTra
{
    public enum Camp
    {
            CampMonsterEnemies,
            CampPlayer,
            CampRedBattle,
            CampBlueBattle,
            CampMonsterFriendly,
    }
}
