using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet territory rob page.
    /// </summary>
    public class PetTerritoryRobPanel : MonoBehaviour
    {
    }
}
