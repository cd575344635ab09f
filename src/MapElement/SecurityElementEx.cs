using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace MapElement
{
    public static class SecurityElementEx
    {

            public static void SetAttribute(SecurityElement p0, string p1, string p2) { }
    }
}
