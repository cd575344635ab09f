using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using Common;
using UICommon;

namespace UniScene
{
    public class EntityInitInfo
    {

            public object m_code;
        public int m_id;
    }
}
