using System;
using UnityEngine;
using Common;

/// <summary>
/// The pet farm of a home: the pet being raised in a farm furniture piece and the feedings left
/// today, refreshed by HomeManager as the server answers.
/// </summary>
public class BreedPanel : UIScene
{
    public const string ResPath = "UI/Panel/BreedPanel";

    /// <summary>Feedings left today.</summary>
    public int m_foodCount;
    private ulong m_itemUid;
    private int m_petID;

    public static BreedPanel Open(ulong itemUid, int petID, int foodCount)
    {
        BreedPanel panel = SysPanelUtil.Open<BreedPanel>(ResPath);
        panel.m_foodCount = foodCount;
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
        SysPanelUtil.SetText(this, "Food", m_foodCount.ToString());
        Transform empty = rootTransform == null ? null : rootTransform.Find("Empty");
        if (empty != null) empty.gameObject.SetActive(petID == 0);
    }

    protected override void OnUIResLoaded()
    {
        SysPanelUtil.OnClick(this, "BtnClose", Close);
        UpdatePetData(m_itemUid, m_petID);
    }
}
