using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public enum eHUDDataType
    {
            Player,
            Undefine,
            BossName,
            MonsterName,
            NPC,
            Pet,
            Killer,
            Self,
            Hatelist,
            Friend,
            Enemy,
            Lover,
            Stranger,
    }
}
