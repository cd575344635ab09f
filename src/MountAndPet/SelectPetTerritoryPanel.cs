using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet territory selection page.
    /// </summary>
    public class SelectPetTerritoryPanel : MonoBehaviour
    {
    }
}
