using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Pet PVP battle screen.
    /// </summary>
    public class PetPVPBattlePanel : UIScene
    {
    }
}
