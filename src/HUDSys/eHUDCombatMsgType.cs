/*
 * Lists the kinds of combat message the HUD tells apart: status effects such as frozen or slow,
 * placements to the user's left or right, and outcomes such as crit, dodge, miss or recover.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public enum eHUDCombatMsgType
    {
            Frozen,
            Slow,
            NoMagic,
            Dizziness,
            BuffEffect,
            OnUserLeft,
            OnUserRight,
            Default,
            SunderArmor,
            Crit,
            Hit,
            Dodge,
            Recover,
            Pet,
            Cure,
            Miss,
            Speed,
            Bleed,
            Fire,
            OnUserLeftForWrap,
            /// <summary>
            /// From here each outcome comes in a self-or-friend form and an enemy form, ending with
            /// the two plain combat forms.
            /// </summary>
            CriticalHitOnSelfOrFriend,
            FantasticHitOnSelfOrFriend,
            ValidHitOnSelfOrFriend,
            DodgeOnSelfOrFriend,
            RecoverOnSelfOrFriend,
            ComboEffectOnSelfOrFriend,
            CriticalHitOnEnemy,
            FantasticHitOnEnemy,
            ValidHitOnEnemy,
            DodgeOnEnemy,
            RecoverOnEnemy,
            ComboEffectOnEnemy,
            CombatOnSelfOrFriend,
            CombatOnEnemy,
    }
}
