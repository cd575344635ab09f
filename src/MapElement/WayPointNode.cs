using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace MapElement
{
    public class WayPointNode
    {

            public Vector3 forward;
        public object pos;
    }
}
