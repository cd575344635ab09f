/*
 * Shows a closable overlay panel whose six fixed slots are filled with item grids built from the
 * shilianjiangli rows of the global setup table. OnUIResLoaded finds the close button and the
 * Item_0 to Item_5 slots, then SetItemList places one grid per usable row into the slot with the
 * same index.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarriorTrialRewardPanel : UIScene
{
    private GameObject m_ButtonClose;

    /// <summary>
    /// Number of Item_ slots looked up; it also caps how many reward rows are shown.
    /// </summary>
    private int itemLen = 6;
    private List<GameObject> m_itemList = new List<GameObject>();
    /// <summary>
    /// Reuses an open instance or loads the prefab as an overlay.
    /// </summary>
    public static WarriorTrialRewardPanel Open()
    {
        WarriorTrialRewardPanel scene = Common.UIManager.Instance.FindUISceneByType<WarriorTrialRewardPanel>();
        if (scene == null)
        {
            scene = Common.UIManager.Instance.OpenScene<WarriorTrialRewardPanel>("UI/Panel/BraveTrialsPanel/WarriorTrialRewardPanel", isOverlay: true);
        }
        else
        {
            scene.rootGameObject.SetActive(true);
        }
        return scene;
    }

    protected override void OnUIResLoaded()
    {
        m_ButtonClose = rootTransform.FindChild("Anchor/Offset/ButtonClose").gameObject;
        UIEventListener.Get(m_ButtonClose).onClick = btnCloseThisHandler;
        for (int i = 0; i < itemLen; i++)
        {
            m_itemList.Add(rootTransform.FindChild("Anchor/Offset/NormalMode/Tips/Item_" + i).gameObject);
        }
        SetItemList();
    }
    /// <summary>
    /// 填充物品列表
    /// </summary>
    void SetItemList()
    {
        var rewardRows = Database.Cfgglobalsetup.GetIntArray_2d("shilianjiangli");

        if (rewardRows != null)
        {
            // Row i goes to slot i; rows beyond the slots are ignored, and null rows or rows that
            // give no grid leave their slot empty.
            for (int i = 0; i < rewardRows.Length && i < m_itemList.Count; ++i)
            {
                if (rewardRows[i] != null)
                {
                    Transform itemTrans = m_itemList[i].transform;
                    // Only the third value of each row is used as the item id; ids of 30000 and up
                    // are never looked up, so those rows are skipped. Example: 20001 builds a
                    // grid, 40000 does not.
                    int id = rewardRows[i][2];
      
                    Database.Cfgitem item = null;
                    GoodGrid normalGrid = null;
                    bool isMaterial = (id < 30000);
                    if (isMaterial)
                    {
                        item = Database.Cfgitem.GetFromDict(id);
                    }
                    if (isMaterial && item != null)
                    {
                        normalGrid = GoodGrid.Create(item, 1);
                    }
                    if (normalGrid == null)
                    {
                        continue;
                    }
                    normalGrid.gameObject.name = id.ToString();

                    UISprite icon = normalGrid.transform.Find("Icon").GetComponent<UISprite>();
                    // Icon depth 3 over background depth 2 draws the icon above its frame.
                    icon.depth = 3;
                    Transform bg = normalGrid.transform.Find("BG");
                    UISprite bgs = bg.GetComponent<UISprite>();
                    bgs.depth = 2;

                    Transform itemTran = normalGrid.transform;//item
                    // Parenting and then resetting the local transform centres the grid in its
                    // slot; the layer is copied so the grid renders with the slot.
                    itemTran.parent = itemTrans;
                    itemTran.localPosition = Vector3.zero;
                    itemTran.localRotation = Quaternion.identity;
                    itemTran.localScale = Vector3.one;
                    normalGrid.gameObject.layer = itemTrans.gameObject.layer;
                }
            }
        }
    }

    private void btnCloseThisHandler(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this);    
    }

    protected override void OnPreDestroy()
    {   
        m_itemList.Clear();
        m_itemList = null;
    }
}
