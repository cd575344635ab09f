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
    public static class EntityFSMDefine
    {

            public static object Entity_ST_CombatStand;
        public static object Entity_ST_Courage_CountDown;
        public static object Entity_ST_Dead;
        public static bool Entity_ST_Disarm;
        public static bool Entity_ST_Floating;
        public static object Entity_ST_IsStealth;
        public static bool Entity_ST_PKProtect;
        public static bool Entity_ST_Scale;
        public static bool Entity_ST_Silence;
        public static bool Entity_ST_Soaring;
        public static object Entity_ST_Stun;
        public static bool Entity_ST_safetyZone;
    }
}
