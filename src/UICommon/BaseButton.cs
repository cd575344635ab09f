using Goods;

namespace UICommon
{
    /// <summary>
    /// Builds the buttons a tips panel shows for an item in a container slot: the caption of
    /// each action, for Use the request to use the item (for the star-moon box its screen), and
    /// with closeTips the closing of the tips after the click. The client's protocol has no request for the other slot actions,
    /// so their buttons only close the tips.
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
            ulong uid = goods.m_uid;
            int id = (int)goods.m_id;
            info.buttonFunc = delegate ()
            {
                if (type == UIButtonType.Use && id == 23000)
                {
                    // The star-moon box is opened on its own screen, with its keys.
                    global::SecretboxPanel.Open(goods);
                }
                else if (type == UIButtonType.Use)
                {
                    BackpackInfoManager.SendPlayerUseItem(uid, id, 1);
                }
                if (closeTips)
                {
                    global::Singleton<BaseTips>.Instance.CloseAllTips(ItemType.Count);
                }
            };
            return info;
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
