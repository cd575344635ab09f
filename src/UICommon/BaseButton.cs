using Goods;
using Locale;
using Network;
using Network.Messages;

namespace UICommon
{
    /// <summary>
    /// Builds the buttons a tips panel shows for an item in a container slot: the caption of
    /// each action and what it does, and with closeTips the closing of the tips after the click.
    /// Use asks to use the item (the star-moon box opens its screen); Dress and Discharge move a
    /// piece between the equipment bag and the worn equipment, MoveIn and MoveOut between a bag
    /// and its storage (MoveGoods, as a career change takes the weapon off); Strengthen opens the
    /// equipment's intensify page on the piece's slot; PetCompose hatches the fragment's pet
    /// (U2GS_RawPet). The client has no request for the other actions (TakeBack, Remove,
    /// Recover, Compose...), so their buttons only close the tips.
    /// </summary>
    public class BaseButton : global::Singleton<BaseButton>
    {
        /// <summary>
        /// The button of type for goods in container, or null for UIButtonType.None. closeTips
        /// closes the tips panel after the action.
        /// </summary>
        public ButtonInformation GetUIButton(UIButtonType type, ContainerType container, GoodsInfoBase goods, bool closeTips)
        {
            if (type == UIButtonType.None || goods == null)
            {
                return null;
            }
            ButtonInformation info = new ButtonInformation();
            info.type = type;
            info.buttonName = Caption(type);
            ulong uid = goods.m_uid;
            int id = (int)goods.m_id;
            info.buttonFunc = delegate ()
            {
                ContainerType target = MoveTarget(type, container);
                if (type == UIButtonType.Use && id == 23000)
                {
                    // The star-moon box is opened on its own screen, with its keys.
                    global::SecretboxPanel.Open(goods);
                }
                else if (type == UIButtonType.Use)
                {
                    BackpackInfoManager.SendPlayerUseItem(uid, id, 1);
                }
                else if (type == UIButtonType.Strengthen)
                {
                    // The page opens on the piece's slot: its cell in the page's equipment list is
                    // tapped as the player picks a part there (a cell already picked is left so, as
                    // a second tap opens its tips).
                    PlayerInfo_Panel.PlayerInfoPanel panel = PlayerInfo_Panel.PlayerInfoPanel.Open(PlayerInfo_Panel.PlayerInfoPanel.PageType.Intensify, PlayerInfo_Panel.RoleIntensify.IntensifyPage.Refining);
                    Database.Cfgequipment cfg = Database.Cfgequipment.GetFromDict(id);
                    PlayerInfo_Panel.RoleIntensify page = panel == null || cfg == null ? null : panel.GetComponentInChildren<PlayerInfo_Panel.RoleIntensify>(true);
                    global::ItemStorage list = page == null ? null : page.transform.Find("Equipment/List").GetComponent<global::ItemStorage>();
                    UnityEngine.GameObject cell = list == null ? null : list.FindObjByIndex((byte)cfg.Type);
                    if (cell != null && list.ClickObj != cell)
                    {
                        list.SetClickObj(cell);
                    }
                }
                else if (type == UIButtonType.PetCompose)
                {
                    // The fragment's pet is hatched as the pet screen's Hatch does.
                    U2GS_RawPet msg = new U2GS_RawPet();
                    msg.m_petID = (ushort)Database.Cfgpet.GetPet(id).PetID;
                    Networker.Instance.SendMessage(msg);
                }
                else if (target != ContainerType.Item_Location_Package)
                {
                    MoveGoods msg = new MoveGoods();
                    msg.m_itemUID = uid;
                    msg.m_source = (int)container;
                    msg.m_target = (int)target;
                    Networker.Instance.SendMessage(msg);
                }
                if (closeTips)
                {
                    global::Singleton<BaseTips>.Instance.CloseAllTips(ItemType.Count);
                }
            };
            return info;
        }

        /// <summary>The caption of a button, in the game's words (the action's name when it has none).</summary>
        private static string Caption(UIButtonType type)
        {
            switch (type)
            {
                case UIButtonType.Use: return TextManager.GetText_S(TextDef.goods_use);
                case UIButtonType.Dress: return TextManager.GetText_S(TextDef.G_8);
                case UIButtonType.Discharge: return TextManager.GetText_S(TextDef.fashion_down);
                case UIButtonType.Strengthen: return TextManager.GetText_S(TextDef.tips_strengthen);
                case UIButtonType.MoveIn: return TextManager.GetText_S(TextDef.put);
                case UIButtonType.MoveOut: return TextManager.GetText_S(TextDef.tips_takeOut);
                case UIButtonType.TakeBack: return TextManager.GetText_S(TextDef.tips_takeBack);
                case UIButtonType.Lock: return TextManager.GetText_S(TextDef.tips_lock);
                case UIButtonType.PetCompose: return TextManager.GetText_S(TextDef.tips_hatch);
                default: return type.ToString();
            }
        }

        /// <summary>
        /// Where a move action takes goods from container: the worn equipment for Dress, the
        /// equipment bag for Discharge, a bag's storage for MoveIn and back for MoveOut; Package
        /// when the action moves nothing.
        /// </summary>
        private static ContainerType MoveTarget(UIButtonType type, ContainerType container)
        {
            switch (type)
            {
                case UIButtonType.Dress: return ContainerType.Item_Location_Dress;
                case UIButtonType.Discharge: return ContainerType.Item_Location_Equip_Bag;
                case UIButtonType.MoveIn:
                    switch (container)
                    {
                        case ContainerType.Item_Location_Bag: return ContainerType.Item_Location_Storage;
                        case ContainerType.Item_Location_Equip_Bag: return ContainerType.Item_Location_Equip_Storage;
                        case ContainerType.Item_Location_Pet_Bag: return ContainerType.Item_Location_Pet_Storage;
                        case ContainerType.Item_Location_Material_Bag: return ContainerType.Item_Location_Material_Storage;
                    }
                    break;
                case UIButtonType.MoveOut:
                    switch (container)
                    {
                        case ContainerType.Item_Location_Storage: return ContainerType.Item_Location_Bag;
                        case ContainerType.Item_Location_Equip_Storage: return ContainerType.Item_Location_Equip_Bag;
                        case ContainerType.Item_Location_Pet_Storage: return ContainerType.Item_Location_Pet_Bag;
                        case ContainerType.Item_Location_Material_Storage: return ContainerType.Item_Location_Material_Bag;
                    }
                    break;
            }
            return ContainerType.Item_Location_Package;
        }
    }
}

/// <summary>
/// What the furniture tips panel shows: the furniture's config id and the object clicked.
/// </summary>
public class FurnitureTipsModel
{
    public int id;
    public UnityEngine.GameObject clickObj;
}
