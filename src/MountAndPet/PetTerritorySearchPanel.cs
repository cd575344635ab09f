using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet territory search page.
    /// </summary>
    public class PetTerritorySearchPanel : MonoBehaviour
    {
    }
}
