using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet property growth.
    /// </summary>
    public class UpPropsNode
    {
    }
}
