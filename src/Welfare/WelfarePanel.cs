using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Welfare
{
    /// <summary>
    /// The old welfare screen.
    /// </summary>
    public class WelfarePanel : UIScene
    {
    }
}
