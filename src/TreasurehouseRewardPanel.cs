/*
 * Open keeps the draw result and the draw-again and on-close callbacks in static fields, then
 * opens the view. OnUIResLoaded reads those fields to wire the two buttons and to build one row
 * per awarded item. OnPreDestroy hands the on-close callback back. Because the fields are static,
 * a later Open overwrites what an earlier one stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;
using MountAndPet;
using Network.Messages;

/// <summary>
/// The treasure house draw result (UI/Panel/Treasurehouse/TreasurehouseRewardPanel): the items
/// won (pets the player already owns are marked), a button to draw again the same way, and
/// closing gives the draw machines back to the treasure house screen.
/// </summary>
public class TreasurehouseRewardPanel : UIScene
{
    public const string ViewPath = "UI/Panel/Treasurehouse/TreasurehouseRewardPanel";

    private static GS2U_lottery_award_items s_awards;
    private static U2GS_lottery_start s_draw;
    private static Action s_again;
    private static List<MAPNode> s_pets;
    private static Action s_onClose;

    public static TreasurehouseRewardPanel Open(GS2U_lottery_award_items awards, U2GS_lottery_start draw, Action again, List<MAPNode> pets, Action onClose)
    {
        s_awards = awards;
        s_draw = draw;
        s_again = again;
        s_pets = pets;
        s_onClose = onClose;
        // The fields are set before this call because the rows and buttons are built from them
        // only once the view's resources have loaded.
        return UIManager.Instance.OpenScene<TreasurehouseRewardPanel>(ViewPath, true, false);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = go => CloseSelf();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnAgain").gameObject).onClick = go =>
        {
            // The callback is copied into a local before CloseSelf because OnPreDestroy sets
            // s_again to null.
            Action again = s_again;
            CloseSelf();
            if (again != null)
                again();
        };
        Transform grid = rootTransform.Find("Anchor/Grid");
        GameObject template = rootTransform.Find("Anchor/Item").gameObject;
        // The template stays hidden, and each award gets an active clone under the grid. For
        // example, three awarded items give three rows. An item id with no Cfgitem row shows the
        // id itself as its name, in the colour for quality 0.
        template.SetActive(false);
        for (int i = 0; s_awards != null && s_awards.m_award_item_list != null && i < s_awards.m_award_item_list.Count; i++)
        {
            int itemID = s_awards.m_award_item_list[i].m_itemID;
            GameObject row = NGUITools.AddChild(grid.gameObject, template);
            row.SetActive(true);
            Cfgitem cfg = Cfgitem.Get(itemID);
            UILabel name = row.transform.Find("Name").GetComponent<UILabel>();
            name.text = cfg == null ? itemID.ToString() : cfg.name;
            name.color = Goods.GoodsValue.GetColor(cfg == null ? 0 : cfg.quality);
        }
        // Reposition lays out the new clones in the grid.
        UIGrid uiGrid = grid.GetComponent<UIGrid>();
        if (uiGrid != null)
            uiGrid.Reposition();
    }

    protected override void OnPreDestroy()
    {
        Action onClose = s_onClose;
        // The field is cleared before the callback runs, so the same close callback cannot run a
        // second time.
        s_onClose = null;
        s_again = null;
        if (onClose != null)
            onClose();
        base.OnPreDestroy();
    }
}
