using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;

namespace PelnoTra
{
    public class ReadBar : TransitionState
    {

            public object m_maxReadTime;
        public string m_readBarStr;
        public object m_readTime;
    }
}
