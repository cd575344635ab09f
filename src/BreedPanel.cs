using System;
using UnityEngine;
using Common;

/// <summary>
/// The pet farm of a home: the pet being raised in a farm furniture piece and the feedings left
/// (the pet foods in the bag), refreshed by HomeManager as the server answers; Feed opens the
/// pet food screen.
/// </summary>
public class BreedPanel : UIScene
{
    public const string ResPath = "UI/Panel/BreedPanel";

    private int m_food;
    private ulong m_itemUid;
    private int m_petID;

    /// <summary>Feedings left: one pet food is used by each feeding.</summary>
    public int m_foodCount
    {
        get { return m_food; }
        set
        {
            m_food = value;
            SysPanelUtil.SetText(this, "Food", string.Format(Locale.TextManager.GetText_S(Locale.TextDef.feed_lefttime), m_food));
        }
    }

    public static BreedPanel Open(ulong itemUid, int petID)
    {
        BreedPanel panel = SysPanelUtil.Open<BreedPanel>(ResPath);
        int count = 0;
        foreach (Database.Cfghome_zoofood food in Database.Cfghome_zoofood.GetAll())
        {
            count += Singleton<Goods.BackpackInfoManager>.Instance.GetItemCountInBag(food.give_item_id);
        }
        panel.m_foodCount = count;
        panel.UpdatePetData(itemUid, petID);
        return panel;
    }

    public static void Close()
    {
        SysPanelUtil.Close<BreedPanel>();
    }

    /// <summary>Shows the pet (by its pet id) raised in the farm piece itemUid.</summary>
    public void UpdatePetData(ulong itemUid, int petID)
    {
        m_itemUid = itemUid;
        m_petID = petID;
        Database.Cfgpet cfg = Database.Cfgpet.Get(petID);
        SysPanelUtil.SetText(this, "Pet", cfg == null ? string.Empty : cfg.PetName);
        m_foodCount = m_food;
        Transform empty = rootTransform == null ? null : rootTransform.Find("Empty");
        if (empty != null) empty.gameObject.SetActive(petID == 0);
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        SysPanelUtil.OnClick(this, "BtnFeed", delegate { BuyFoodPanel.OpenWith(m_petID); });
        UpdatePetData(m_itemUid, m_petID);
    }
}
