using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Fashion type change callback.
/// </summary>
public delegate void SelectFashionTypeChange();
