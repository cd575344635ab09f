using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace MapElement
{
    public class WayPoint : MonoBehaviour
    {

            public object name;
    }
}
