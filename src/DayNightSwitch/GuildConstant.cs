using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;
using Common;

public static class GuildConstant
{

        public static object E_GuildMapDayOrNight;
    }
