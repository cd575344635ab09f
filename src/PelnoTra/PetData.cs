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
    public class PetData
    {

            public int code;
        public object data;
        public object skin;
        public object trans;
    }
}
