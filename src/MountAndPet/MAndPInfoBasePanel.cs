using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Shared helpers of the pet info pages.
    /// </summary>
    public class MAndPInfoBasePanel
    {
    }
}
