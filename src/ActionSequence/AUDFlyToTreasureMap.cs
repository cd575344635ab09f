/*
 * Sequence step that asks the server to move the player to a given map and finishes once that map
 * is active. OnBegin subscribes to the map-change signal before it sends the request. OnRefrash
 * then checks the active scene and the flag set by that signal, and OnEnd removes the
 * subscription.
 */
using UnityEngine;
using Network.Messages;
using Network;
using Database;
using PelnoTra;

namespace ActionSequence
{
    public class AUDFlyToTreasureMap : ActionUnit
    {
        bool mIsChange = false;
        NetMessageReg mMsgReger;
        uint mMapID;

        public AUDFlyToTreasureMap(uint mapId)
        {
            mMapID = mapId;
        }

        public override bool OnBegin()
        {
            Game.Sig.scene.slot_ChangeMap += OnEnterMap;
            U2GS_DigTransferMap msg = new U2GS_DigTransferMap();
            msg.m_mapId = mMapID;
            msg.m_waypointName = "StartPoint1";
            Networker.Instance.SendMessage(msg);

            // The request has already been sent and the handler subscribed when a missing map
            // config makes this return false; the master then calls OnEnd, which unsubscribes.
            Cfgmapsetting mapInfo = Cfgmapsetting.Get((int)mMapID);
            if (mapInfo == null)
            {
                return false;
            }
            return true;
        }

        public override bool OnRefrash()
        {
            PelnoTra.Scene scene = WorldState.activeScene;
            if (scene != null && scene.mapId == (int)mMapID)
            {
                return true;
            }
            else
            {
                return mIsChange;
            }
        }

        public override bool OnEnd()
        {
            Game.Sig.scene.slot_ChangeMap -= OnEnterMap;
            return base.OnEnd();
        }

        void OnEnterMap(Database.Cfgmapsetting mapInfo)
        {
            mIsChange = mapInfo.id == (long)mMapID;
        }//OnEnterMap
    }
}
