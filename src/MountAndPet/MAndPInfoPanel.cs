using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet info helpers.
    /// </summary>
    public class MAndPInfoPanel
    {
    }
}
