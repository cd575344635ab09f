using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;
using Database;

namespace TaskSys
{
    public interface ITask
    {

            void RefrashNetInfo(taskInfo p0 = default(taskInfo));
        void SubmitTask();
        Cfgtask TaskLocalInfo();
        taskInfo TaskNetInfo();
        object TaskState();
    }
}
