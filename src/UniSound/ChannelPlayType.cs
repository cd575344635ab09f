using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniSound
{
    public enum ChannelPlayType
    {
            Once,
    }
}
