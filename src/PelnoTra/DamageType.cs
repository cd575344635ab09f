/*
 * Three damage kinds, implicitly 0 to 2, so Damage is the default value.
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
    public enum DamageType
    {
            Damage,
            AddSelfHp,
            AddSelfHpRate,
    }
}
