using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// One property (type and value).
    /// </summary>
    public class PropsDefine
    {
    }
}
