using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The old team data: the local team, nearby teams and players, and the team operations.
/// </summary>
public class TeamManager : Singleton<TeamManager>
{
}
