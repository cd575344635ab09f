using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using UniScene;
using UICommon;

namespace HUDSys
{
    public interface IHUDManager
    {

            void CombatMsg(object p0, Character p1, List<uint> p2, List<int> p3, int p4 = default(int), int p5 = default(int));
        void SetDialogueBox(Monster p0, string p1, int p2);
        void SetPliz(Monster p0, int p1, int p2);
        void SetTitle(Character p0, string p1, object p2, string p3);
        void TriggerRefrashHUDType();
    }
}
