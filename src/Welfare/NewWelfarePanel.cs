using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Welfare
{
    /// <summary>
    /// The welfare screen.
    /// </summary>
    public class NewWelfarePanel : UIScene
    {
    }
}
