using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniSound
{
    public static class SoundBank
    {

            public static void CheckAndUnloadBufferClip() { }
        public static object _loader;
    }
}
