using System;
using UnityEngine;
using Goods;
using Database;

/// <summary>
/// The item buttons beside the skills: the potion button uses the first healing potion in the
/// bag (showing how many are left), and the hang-up button, shown only where the map allows
/// automatic fighting, turns it on or off.
/// </summary>
public class ItemUse : MonoBehaviour
{
    /// <summary>The use type of the potions the button uses.</summary>
    public const int PotionUseType = Goods.BackpackInfoManager.HealPotionUseType;

    private Transform m_potion;
    private Transform m_hangUp;

    private void Start()
    {
        m_potion = transform.Find("Potion");
        m_hangUp = transform.Find("HangUp");
        if (m_potion != null)
        {
            UIEventListener.Get(m_potion.gameObject).onClick = delegate { UsePotion(); };
        }
        if (m_hangUp != null)
        {
            // The hang-up button turns automatic fighting on or off (the skill pad beside it).
            UIEventListener.Get(m_hangUp.gameObject).onClick = delegate { transform.parent.GetComponent<ControlPadPanel>().BeginAutoAttack(); };
        }
        Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
        UpdatePotion();
        UpdateHangupEnable();
    }

    private void OnGoodsUpdateOne(byte bagType, byte sortId)
    {
        if (bagType == (byte)ContainerType.Item_Location_Bag)
        {
            UpdatePotion();
        }
    }

    private ItemInfo FindPotion()
    {
        foreach (GoodsInfoBase goods in Singleton<BackpackInfoManager>.Instance.GetBaseInfo(ContainerType.Item_Location_Bag))
        {
            ItemInfo item = goods as ItemInfo;
            Cfgitem cfg = item == null ? null : item.cfg;
            if (cfg != null && cfg.useType == PotionUseType && ItemCheck.CheckItem(cfg.level, cfg.usePlayerClass))
            {
                return item;
            }
        }
        return null;
    }

    private void UsePotion()
    {
        ItemInfo potion = FindPotion();
        if (potion != null)
        {
            BackpackInfoManager.SendPlayerUseItem(potion.m_uid, (int)potion.m_id, 1);
        }
    }

    private void UpdatePotion()
    {
        if (m_potion == null)
        {
            return;
        }
        ItemInfo potion = FindPotion();
        Transform numTrans = m_potion.Find("Num");
        UILabel label = numTrans == null ? null : numTrans.GetComponent<UILabel>();
        if (label != null)
        {
            label.text = potion == null ? "0" : BackpackInfoManager.GetItemNum(0, (int)potion.m_id).ToString();
        }
    }

    /// <summary>Shows the hang-up button only on maps that allow automatic fighting.</summary>
    public void UpdateHangupEnable()
    {
        if (m_hangUp == null)
        {
            return;
        }
        Cfgmapsetting map = WorldState.activeScene == null ? null : Cfgmapsetting.Get(WorldState.activeScene.mapId);
        m_hangUp.gameObject.SetActive(map != null && !MapUtil.MapIsArena(map) && !MapUtil.MapIsInCross(map));
    }

    /// <summary>Stops listening to the bag (the main screen is going away).</summary>
    public void Destroy()
    {
        Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
    }

    private void OnDestroy()
    {
        Destroy();
    }
}
