/*
 * Keeps the picked ring in a static field, so Ring still reads it after the screen closes. Open
 * stores the ring first, then either returns the screen already open or opens a new one. When the
 * view loads, each ring button selects its ring, and the ring given to Open is marked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;

/// <summary>
/// The marriage proposal screen (UI/Panel/Marriage/ProposePanel): the player picks the ring to
/// propose with (NewMarriageManager.RingType; None until one is picked) and the friend to
/// propose to, from the friend list.
/// </summary>
public class ProposePanel : UIScene
{
    public const string ViewPath = "UI/Panel/Marriage/ProposePanel";

    private static NewMarriageManager.RingType s_ring;

    /// <summary>The ring picked.</summary>
    public static NewMarriageManager.RingType Ring { get { return s_ring; } }

    public static ProposePanel Open(NewMarriageManager.RingType ring)
    {
        s_ring = ring;
        ProposePanel panel = UIManager.Instance.FindUISceneByType<ProposePanel>(false);
        if (panel != null)
            return panel;
        return UIManager.Instance.OpenScene<ProposePanel>(ViewPath, true, false);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => CloseSelf();
        // Each ring except None is bound to a button named after the enum value under
        // Anchor/Rings.
        foreach (NewMarriageManager.RingType ring in Enum.GetValues(typeof(NewMarriageManager.RingType)))
        {
            if (ring == NewMarriageManager.RingType.None)
                continue;
            Transform btn = rootTransform.Find("Anchor/Rings/" + ring);
            if (btn == null)
                continue;
            // A copy per iteration, so each button picks its own ring.
            NewMarriageManager.RingType picked = ring;
            UIEventListener.Get(btn.gameObject).onClick = go => SelectRing(picked);
        }
        SelectRing(s_ring);
    }

    private void SelectRing(NewMarriageManager.RingType ring)
    {
        s_ring = ring;
        // Every ring value is visited, None included, so each mark other than the picked one is
        // turned off.
        foreach (NewMarriageManager.RingType r in Enum.GetValues(typeof(NewMarriageManager.RingType)))
        {
            Transform mark = rootTransform.Find("Anchor/Rings/" + r + "/Selected");
            if (mark != null)
                mark.gameObject.SetActive(r == ring);
        }
    }
}
