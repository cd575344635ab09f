using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet territory battle result screen.
    /// </summary>
    public class PetTerritoryResultPanel : UIScene
    {
    }
}
