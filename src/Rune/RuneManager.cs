using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Rune
{
    /// <summary>
    /// Runes of the local player and its pets: bag, embedded runes, and the rune requests.
    /// </summary>
    public class RuneManager : Singleton<RuneManager>
    {
    }
}
