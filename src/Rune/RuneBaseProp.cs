using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Rune
{
    /// <summary>
    /// A rune base property.
    /// </summary>
    public class RuneBaseProp
    {
    }
}
