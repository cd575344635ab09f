using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// A mail with its detail.
/// </summary>
public class MailInfoEx
{
}
