using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class CtrCmd
    {

            public virtual object CreateReader() { return default(object); }
        public virtual object CreateWriter() { return default(object); }
        public ActionCmdId id;
    }
}
