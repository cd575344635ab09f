/*
 * Extension methods that store and read an ActionCmdId in the integer id fields of ActionCmd and
 * CtrCmd. Helpers also copy a running command instance's registers into typed context objects for
 * the MoveTo and MoveNavTo commands.
 */
using UnityEngine;
using System.Collections.Generic;
using UniScene;

namespace PelnoTra
{
    public class ActionCmdContext_MoveTo
    {
        public Vector2 lastPosition;
        public int     blockFrameCount;
    }

    public class ActionCmdContext_MoveNavTo
    {
        public Vector2       startPosition;
        public Vector2       lastPosition;
        public int           blockFrameCount;
        public List<Vector2> targetList;
        public int           curTargetIndex = -1;
    }

    public static class ActionCmdEx
    {
        public static void SetId(this ActionCmd cmd, ActionCmdId id)
        {
            cmd.m_id = (int)id;
        }

        public static ActionCmdId GetId(this ActionCmd cmd)
        {
            return (ActionCmdId)cmd.m_id;
        }

        public static void SetId(this CtrCmd cmd, ActionCmdId id)
        {
            cmd.id = (int)id;
        }

        public static ActionCmdId GetId(this CtrCmd cmd)
        {
            return (ActionCmdId)cmd.id;
        }

        /// <summary>
        /// Returns null for any other command. Register 0 is read as the last position and register
        /// 1 as the blocked frame count, each with a zero default.
        /// </summary>
        public static ActionCmdContext_MoveTo GetDetail_MoveTo(ActionCmdInstance ci)
        {
            if (GetId(ci.m_cmd) != ActionCmdId.MoveTo)
            {
                return null;
            }

            ActionCmdContext_MoveTo context = new ActionCmdContext_MoveTo();
            ci.TryGetRegs<Vector2>(0, out context.lastPosition, default(Vector2));
            ci.TryGetRegs<int>(1, out context.blockFrameCount, 0);
            return context;
        }

        /// <summary>
        /// Register layout: 0 is the target index, 1 the start position, 2 the last position and 3
        /// the blocked frame count.
        /// </summary>
        public static ActionCmdContext_MoveNavTo GetDetail_MoveNavTo(ActionCmdInstance ci)
        {
            if (GetId(ci.m_cmd) != ActionCmdId.MoveNavTo)
            {
                return null;
            }

            ActionCmdContext_MoveNavTo context = new ActionCmdContext_MoveNavTo();
            // The target list comes from the command's user data and is null when that data is not
            // a List<Vector2>.
            context.targetList = ci.m_cmd.GetUserData() as List<Vector2>;
            // As an out argument this always overwrites the -1 initializer, so -1 only holds for
            // contexts built elsewhere.
            ci.TryGetRegs<int>(0, out context.curTargetIndex, 0);
            ci.TryGetRegs<Vector2>(1, out context.startPosition, default(Vector2));
            ci.TryGetRegs<Vector2>(2, out context.lastPosition, default(Vector2));
            ci.TryGetRegs<int>(3, out context.blockFrameCount, 0);
            return context;
        }
    }
}
