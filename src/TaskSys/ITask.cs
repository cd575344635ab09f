/*
 * What one task offers: its network and config info, its state, refreshing from a taskInfo,
 * submitting, and RotateObjectToLP.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Database;
using Network.Messages;

namespace TaskSys
{
    public interface ITask
    {
        taskInfo TaskNetInfo();
        Cfgtask TaskLocalInfo();
        void RefrashNetInfo(taskInfo netInfo = null);
        eTaskState TaskState();
        void SubmitTask();
        void RotateObjectToLP();
    }
}
