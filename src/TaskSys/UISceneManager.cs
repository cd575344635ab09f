using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;
using PelnoTra;
using UniScene;

public static class UISceneManager
{

        public static object UISceneType;
    }
