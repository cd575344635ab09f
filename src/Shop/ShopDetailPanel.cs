using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Shop
{
    /// <summary>
    /// Shop item detail screen.
    /// </summary>
    public class ShopDetailPanel : UIScene
    {
    }
}
