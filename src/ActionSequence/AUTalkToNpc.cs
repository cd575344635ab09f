/*
 * Sequence step that selects the first NPC in the world state with a given id. It writes that NPC
 * into the shared backboard as auto target, selected entity and selected object.
 */
using UnityEngine;
using System.Collections.Generic;
using PelnoTra;
using Database;

namespace ActionSequence
{
    public class AUTalkToNpc : ActionUnit
    {
        int mNpcID;

        public AUTalkToNpc(int npcID) 
        {
            mNpcID = npcID;
        }

        public override bool OnBegin()
        {
            List<PelnoTra.Npc> npcs = GameUtil.GetEntitiesFromWorldState<PelnoTra.Npc>();
            // Returning false here makes the master call OnEnd on the step and log an error.
            if (npcs == null) { return false; }
            if (npcs.Count == 0) { return false; }
            PelnoTra.Npc npc = npcs.Find((PelnoTra.Npc item) => { return item.id == mNpcID; });
            if (npc == null) { return false; }
            LPersistentData.backboard.Write_AutoMissTarget(npc.code);
            LPersistentData.backboard.Write_SelectedEntity(npc);
            LPersistentData.backboard.Write_ObjectSelected(npc);

            return true;
        }
    }
}
