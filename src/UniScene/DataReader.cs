using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class DataReader : System.IDisposable
    {

            public virtual T Read<T>() { return default(T); }
    }
}
