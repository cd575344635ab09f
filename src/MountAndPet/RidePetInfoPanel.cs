using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet detail screen.
    /// </summary>
    public class RidePetInfoPanel : UIScene
    {
    }
}
