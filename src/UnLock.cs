using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Unlock callback.
/// </summary>
public delegate void UnLock();
