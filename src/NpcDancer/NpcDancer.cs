/*
 * Wraps one Npc and drives it as a dancer: a looping dance or idle animation, plus speech bubbles
 * and expressions shown through the HUD manager.
 */
using System;

using PelnoTra;
using HUDSys;
using Res;
using UnityEngine;

namespace NpcDancer
{
    class NpcDancer 
    {
        private Npc mHost;

        public NpcDancer(Npc npc)
        {
            // Construction rejects null, so mHost is set from the start.
            if (npc == null) throw new ArgumentNullException();
            mHost = npc;
        }

        public void Dance(string danceName,bool needAddClip)
        {
            if (mHost != null && mHost.animation != null)
            {
                // Attaches the named clip to the host's animation before Play asks for it by that
                // name.
                Singleton<AnimationClipManager>.Instance.AttachClip(mHost.animation.m_animation, danceName, 0, 0, null);
                mHost.animation.Play(danceName, WrapMode.Loop, true, 0.2f, 1f, 0f);
            }
            // The dance line is shown even when the host has no animation.
            Talk("Everybody~！！！");
        }

        public void Rest()
        {
            if (mHost != null && mHost.animation != null)
            {
                mHost.animation.Play("idle", WrapMode.Loop, true, 0.2f, 1f, 0f);
            }
            Expression(6);
        }

        public void Talk(string context)
        {
            if (mHost != null)
                HUDManager.GetInstance.SetDialogueBox(mHost, context, 3);
        }

        public void Expression(int pliz)
        {
            if (mHost != null)
                HUDManager.GetInstance.SetPliz(mHost, pliz, 3);
        }

        public Npc Host
        {
            get
            {
                return mHost;
            }
        }
    }
}
