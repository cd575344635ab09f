using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Select change callback.
/// </summary>
public delegate void OnchangeSelect();
