using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public class GatherTaskExecuter : TaskExecuter
    {

    }
}
