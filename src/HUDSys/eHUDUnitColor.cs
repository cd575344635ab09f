/*
 * Names the colours HUD parts use: plain colours first, then colours for combat text (pet attack,
 * crit, dodge, sunder armor), then name colours by relation, down to dead names and the family
 * colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public enum eHUDUnitColor
    {
            Red,
            Blue,
            Green,
            Yellow,
            Orange,
            White,
            NpcNameColor,
            PetAttack,
            Crit,
            Dodge,
            SunderArmor,
            SelfNameColor,
            LoverNameColor,
            FriendNameColor,
            MemberNameColor,
            TeamerNameColor,
            StrangerNameColor,
            CouldbeAttackNameColor,
            EnemyNameColor,
            KillerNameColor,
            DeadNameColor,
            FamilyColor,
    }
}
