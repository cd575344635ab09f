using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class Message
    {

            public static object Parse(ref Message.Params p0, string p1, string p2) { return default(object); }
        public virtual void Read<T>() { }
        public static void SendParams(Message p0, Message.Params p1) { }
        public virtual void Write<T>(string p0) { }
        public UInt32 fromId;
        public object msgId;
        public int toId;
    }
}
