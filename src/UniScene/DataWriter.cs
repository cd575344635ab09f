using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class DataWriter : System.IDisposable
    {

            public virtual void Write<T>(bool p0) { }
    }
}
