/*
 * Declares the calls other systems make on the head-up displays: a combat message between a user
 * and a target entity, a character's dialogue box, pliz and title, and a refresh of HUD types.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using PelnoTra;

namespace HUDSys
{
    /// <summary>What other systems ask of the head-up displays (HUDManager.GetInstance).</summary>
    public interface IHUDManager
    {
        /// <summary>
        /// damageBack and index may be left out, defaulting to 0 and -1.
        /// </summary>
        void CombatMsg(Entity user, Entity target, List<uint> attackResult, List<int> damageHp, int damageBack = 0, int index = -1);
        void SetDialogueBox(Character character, string context, float time);
        void SetPliz(Character character, int plizID, float time);
        void SetTitle(Character character, string title, Color styleColor, string styleSprite);
        void TriggerRefrashHUDType();
    }
}
