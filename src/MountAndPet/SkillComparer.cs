using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

namespace MountAndPet
{
    /// <summary>
    /// Orders pet skills.
    /// </summary>
    public class SkillComparer
    {
    }
}
