using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniScene
{
    /// <summary>
    /// Slots are named child objects (bones or markers, "slot_xxx") of a model that parts and
    /// effects are attached to. FindSlotTransform looks a slot up anywhere under a root.
    /// </summary>
    public static class SlotTool
    {
        public enum Slot
        {
            ROOT,
            Body,
            BodyDefault,
            HUD,
            FRONT,
            Hat,
            HatPoint,
            Hips,
            Mouse,
            Shoulder,
            Weapon,
            Wing,
            LeftFoot,
            RightFoot,
            GoddessShape,
            VFXPetRebornHit,
            Effect_Absorb_HP,
            p_m_mount,
            body,
            foots,
            leftHand,
            rightHand,
            weapon,
        }

        /// <summary>The object name of a slot: "slot_" and the slot's name in lower case (ROOT: the root itself).</summary>
        public static string GetSlotName(Slot slot)
        {
            if (slot == Slot.ROOT || (int)slot < 0)
                return string.Empty;
            return "slot_" + slot.ToString().ToLowerInvariant();
        }

        public static Transform FindSlotTransform(Transform root, Slot slot, Transform defaultTrans = null)
        {
            if ((int)slot < 0)
                return defaultTrans;
            if (slot == Slot.ROOT)
                return root != null ? root : defaultTrans;
            return FindSlotTransform(root, GetSlotName(slot), defaultTrans);
        }

        /// <summary>The child named `slotName` anywhere under `root`, or `defaultTrans`.</summary>
        public static Transform FindSlotTransform(Transform root, string slotName, Transform defaultTrans = null)
        {
            if (root == null)
                return defaultTrans;
            if (string.IsNullOrEmpty(slotName))
                return root;
            Transform t = FindDeep(root, slotName);
            return t != null ? t : defaultTrans;
        }

        public static Transform GetSlotTransform(Transform root, Slot slot, Transform defaultTrans = null)
        {
            return FindSlotTransform(root, slot, defaultTrans);
        }

        public static Transform GetSlotTransform(Transform root, string slotName, Transform defaultTrans = null)
        {
            return FindSlotTransform(root, slotName, defaultTrans);
        }

        static Transform FindDeep(Transform t, string name)
        {
            if (t.name == name)
                return t;
            for (int i = 0; i < t.childCount; ++i)
            {
                Transform r = FindDeep(t.GetChild(i), name);
                if (r != null)
                    return r;
            }
            return null;
        }
    }
}
