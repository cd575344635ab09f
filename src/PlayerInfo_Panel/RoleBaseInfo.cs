using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace PlayerInfo_Panel
{
    /// <summary>
    /// Role base info page.
    /// </summary>
    public class RoleBaseInfo : MonoBehaviour
    {
    }
}
