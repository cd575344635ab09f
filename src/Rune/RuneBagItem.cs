using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Rune
{
    /// <summary>
    /// One rune bag cell.
    /// </summary>
    public class RuneBagItem : MonoBehaviour
    {
    }
}
