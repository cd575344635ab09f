using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet star-up result screen.
    /// </summary>
    public class MAndPUpStarPanel : UIScene
    {
    }
}
