using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// Shown when a floating stone piece is completed (UI/Panel/FloatingStone/StoneCombinePanel):
/// the piece joins its stone; the screen shows how many pieces of the stone are complete and
/// lets the player claim the piece reward (FloatingStoneManager.RequestFloatingAward).
/// </summary>
public class StoneCombinePanel : UIScene
{
    public const string ViewPath = "UI/Panel/FloatingStone/StoneCombinePanel";

    private static int s_piece;
    private static int s_stone;

    public static StoneCombinePanel Open(int pieceID, int stoneID)
    {
        s_piece = pieceID;
        s_stone = stoneID;
        StoneCombinePanel panel = UIManager.Instance.FindUISceneByType<StoneCombinePanel>(false);
        if (panel != null)
        {
            panel.Show();
            return panel;
        }
        return UIManager.Instance.OpenScene<StoneCombinePanel>(ViewPath, true, false);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => CloseSelf();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnAward").gameObject).onClick = go =>
        {
            Singleton<FloatingStoneManager>.Instance.RequestFloatingAward(s_piece);
            CloseSelf();
        };
        Show();
    }

    private void Show()
    {
        FloatingStoneManager mgr = Singleton<FloatingStoneManager>.Instance;
        rootTransform.Find("Anchor/Progress").GetComponent<UILabel>().text =
            mgr.GetCompletPieceCountByStone(s_stone) + "/" + mgr.GetPieceCountByStone(s_stone);
    }
}
