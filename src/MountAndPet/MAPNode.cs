using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// One pet (mount and pet) of the local player.
    /// </summary>
    public class MAPNode
    {
    }
}
