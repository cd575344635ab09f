using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Red envelope screen.
/// </summary>
public class RedEnvelopePanel : UIScene
{
}
