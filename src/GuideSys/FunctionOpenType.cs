/*
 * Names the kinds of function opening; only one kind is declared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Common;

namespace GuideSys
{
    public enum FunctionOpenType
    {
            FunctionOpenType_Transerfer,
    }
}
