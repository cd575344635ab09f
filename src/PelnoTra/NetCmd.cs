using System;
using System.Collections.Generic;
using UniScene;

namespace PelnoTra
{
    /// <summary>Builds and reads movement commands and messages.</summary>
    public static class NetCmd
    {
        public static bool IsMovingAction(ActionCmd cmd)
        {
            if (cmd == null) return false;
            ActionCmdId id = (ActionCmdId)cmd.m_id;
            return id == ActionCmdId.Move || id == ActionCmdId.MoveTo || id == ActionCmdId.MoveNavTo || id == ActionCmdId.SimpleMove;
        }

        /// <summary>The path of a MoveTo/MoveNavTo action (its user data); usingCacheList tells whether the list is pooled.</summary>
        public static List<UnityEngine.Vector2> GetPathFromMoveToAction(ActionCmd cmd, out bool usingCacheList)
        {
            usingCacheList = false;
            List<UnityEngine.Vector2> path = cmd != null ? cmd.GetUserData() as List<UnityEngine.Vector2> : null;
            if (path != null) return path;
            usingCacheList = true;
            path = Path2dPool.sharedInstance.Alloc();
            if (cmd != null)
            {
                using (DataReader r = cmd.CreateReader())
                {
                    r.Read<UnityEngine.Vector2>();
                    path.Add(r.Read<UnityEngine.Vector2>());
                }
            }
            return path;
        }

        /// <summary>Tells the server that entity `code` stopped at `pos`.</summary>
        public static Network.Messages.U2GS_StopMove CreateMessage_StopMove(ulong code, UnityEngine.Vector2 pos)
        {
            Network.Messages.U2GS_StopMove msg = new Network.Messages.U2GS_StopMove();
            MessageFields.Set(msg, "m_code", code);
            MessageFields.Set(msg, "m_x", pos.x);
            MessageFields.Set(msg, "m_y", pos.y);
            return msg;
        }

        /// <summary>
        /// Makes entity `code` walk the path: a MoveNavTo action with the path is queued on its
        /// controller (the server follows the moves the client reports as it walks).
        /// </summary>
        public static void SendMessage_MoveTo(ulong code, List<UnityEngine.Vector2> path)
        {
            PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
            if (scene == null || path == null || path.Count == 0) return;
            Entity e = scene.FindEntity(code);
            if (e == null || e.actionCmdController == null) return;
            List<UnityEngine.Vector2> pts = new List<UnityEngine.Vector2>(path);
            ActionCmd cmd = new ActionCmd();
            cmd.m_id = (int)ActionCmdId.MoveNavTo;
            using (DataWriter w = cmd.CreateWriter())
            {
                w.Write(e.position2d);
                w.Write(pts[pts.Count - 1]);
                w.Write(0u);
            }
            cmd.SetUserData(pts);
            e.actionCmdController.Clear();
            e.actionCmdController.PushAction(cmd);
        }
    }

}
