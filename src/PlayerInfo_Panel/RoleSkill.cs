using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// Role skill page.
    /// </summary>
    public class RoleSkill : MonoBehaviour
    {
    }
}
