using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet skill level-up screen.
    /// </summary>
    public class RideablePetSkillUpPanel : UIScene
    {
    }
}
