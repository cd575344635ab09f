using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class Messenger
    {

            public virtual Message PostMessage(MessageId p0, float p1) { return default(Message); }
        public object sharedInstance;
    }
}
