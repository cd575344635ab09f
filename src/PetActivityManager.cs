using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Pet round battles (PVE / PVP) state.
/// </summary>
public class PetActivityManager : Singleton<PetActivityManager>
{
}
