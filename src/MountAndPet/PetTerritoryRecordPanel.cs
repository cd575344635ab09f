using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet territory record screen.
    /// </summary>
    public class PetTerritoryRecordPanel : UIScene
    {
    }
}
