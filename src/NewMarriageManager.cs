using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Marriage: the local player's marriage, ring and couple skills, and the marriage requests.
/// </summary>
public class NewMarriageManager : Singleton<NewMarriageManager>
{
}
