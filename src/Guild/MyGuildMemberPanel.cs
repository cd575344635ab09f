using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace Guild
{
    /// <summary>
    /// Guild member list screen.
    /// </summary>
    public class MyGuildMemberPanel : UIScene
    {
    }
}
