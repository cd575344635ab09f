using System;
using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    public class FSM<T> : FSMState<T>
    {

    }
}
