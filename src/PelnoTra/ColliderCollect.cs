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
    public class ColliderCollect : MonoBehaviour
    {

            public virtual void SetInfo(ColliderCollect.CollectInfo p0) { }
    }
}
