/*
 * Types SkillProtoClient.m_targetSearchType; the constructor built from Cfgskill never sets it, so
 * a proto keeps OwnerPetSelf (0).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Common;
using UICommon;
using Database;
using Network.Messages;

namespace PelnoTra
{
    public enum TargetSearchType
    {
            /// <summary>
            /// Values follow declaration order from 0 here to LockTypeChange at 16, so inserting a
            /// member renumbers every later one.
            /// </summary>
            OwnerPetSelf,
            HostSearch,
            SelfCentEllipe,
            TriangleSelf,
            TriangleParner,
            IRectangleSelf,
            EllipsePartner,
            TeamSearch,
            FriendSearch,
            MainTargetSearch,
            YRectangleParner,
            IRectangleParner,
            XRectangleSelf,
            FieldOpen,
            Direction,
            Locked,
            LockTypeChange,
    }
}
