using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public enum EntityState
    {
            _Begin,
            Death,
            Dance,
            Jump,
            Transfer,
            UseFurniture,
            Dead,
            DigTreasure,
            Idle,
            Interact,
            MountAsPassenger,
            UseableObj,
            OutControl,
            Cast,
            AnimPlay,
            Dash,
            UseItem,
            Rest,
            TransBuff,
            DirectSkill,
            SimpleMove,
            Prepare,
            UseSkill,
            Spell,
            UseLifeSkill,
            Undefined,
            BeAttacked,
            ComboCheck,
            Move,
            Sit,
            FlyTo,
            SimpleDead,
            SimpleBeAttacked,
            LifeSkill,
            Trap,
            Stagger,
            MoveStop,
            Attack,
            Skill,
            Invalid,
            Riding,
    }
}
