using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// Team invitation list screen.
/// </summary>
public class NewTeamInvitationPanel : UIScene
{
}
