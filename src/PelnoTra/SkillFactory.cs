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
    public static class SkillFactory
    {

            public static Skill Create(UInt32 p0, int p1) { return default(Skill); }
    }
}
