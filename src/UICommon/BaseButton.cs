using Goods;

namespace UICommon
{
    /// <summary>
    /// Builds the buttons a tips panel shows for an item in a container slot: the caption of
    /// each action, and for Use the request to use the item.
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
            info.buttonName = type.ToString();
            if (type == UIButtonType.Use)
            {
                ulong uid = goods.m_uid;
                int id = (int)goods.m_id;
                info.buttonFunc = delegate ()
                {
                    BackpackInfoManager.SendPlayerUseItem(uid, id, 1);
                };
            }
            return info;
        }
    }
}

namespace UICommon
{
    /// <summary>
    /// What the furniture tips panel shows: the furniture's config id and the object clicked.
    /// </summary>
    public class FurnitureTipsModel
    {
        public int id;
        public UnityEngine.GameObject clickObj;
    }
}
