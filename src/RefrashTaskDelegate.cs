using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Task refresh callback.
/// </summary>
public delegate void RefrashTaskDelegate();
