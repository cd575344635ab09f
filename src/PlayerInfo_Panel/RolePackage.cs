/*
 * Shows the player's equipment, item, pet and material bags as four ItemStorage grids, and keeps
 * them in step with goods signals for full refreshes, single-slot updates, new-goods red points,
 * newly opened slots and item cooldowns. Awake subscribes to those signals and builds the grids,
 * InitEvent wires the buttons, and OnDestroy unsubscribes. The material grid also shows the
 * furniture bag, toggled by a button. A shared sort button uses a five-second cooldown per bag
 * type, read from BackpackInfoManager when a tab is chosen and cleared by a polling Update.
 * Opening the decompose or carry-store sub panel is reported to the owner through
 * OnSubPanelOpen_Closed.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Goods;
using Locale;
using Network;
using Database;
using Network.Messages;
using EventSystems;
using Logic;
using Shop;

namespace PlayerInfo_Panel
{
    public class RolePackage : MonoBehaviour
    {
        /// <summary>
        /// One grid per bag; m_material is reused for the furniture bag when m_curShowIsmaterial is
        /// false.
        /// </summary>
        private ItemStorage m_equip;
        private ItemStorage m_item;
        private ItemStorage m_pet;
        private ItemStorage m_material;

        /// <summary>
        /// Each red point is the "Prompt" child of a tab toggle and is only assigned in InitEvent.
        /// </summary>
        private GameObject m_equipRedPoint;
        private GameObject m_itemRedPoint;
        private GameObject m_petRedPoint;
        private GameObject m_materialRedPoint;
        private Transform m_toggles;

        /// <summary>
        /// True while the material grid shows the material bag, false while it shows furniture;
        /// starts true, so the first Furniture click switches to furniture.
        /// </summary>
        private bool m_curShowIsmaterial = true;

        /// <summary>
        /// Raised with true when a sub panel opens here, and relayed again by SubPanelClosed with
        /// whatever value the sub panel reports.
        /// </summary>
        public delegate void SubPanelOpen_ClosedCallBack( bool isOpen );
        public SubPanelOpen_ClosedCallBack OnSubPanelOpen_Closed;

        /// <summary>
        /// Bag type the sort button acts on; it follows the last tab clicked, with equipment as the
        /// default.
        /// </summary>
        private ContainerType curType = ContainerType.Item_Location_Equip_Bag;
        private UISprite m_sortBtnSpr;
        private UIScrollView equipScroll;
        private UIScrollView itemScroll;
        private UIScrollView petScroll;
        private UIScrollView materialScroll;

        /// <summary>
        /// lastUpdate throttles Update to about twice a second; sortTime holds the last sort time
        /// of curType as stored by BackpackInfoManager.
        /// </summary>
        private float lastUpdate = 0;
        private float sortTime = 0;
        /// <summary>
        /// True while the sort button is greyed because fewer than five seconds have passed since
        /// curType was last sorted.
        /// </summary>
        private bool isCd;

        /// <summary>
        /// Signal subscriptions are made first and undone in OnDestroy. Each grid is found under
        /// its package node, gets an ItemStorage component if none is there, and is initialised
        /// with the same layout arguments and its own container type.
        /// </summary>
        void Awake()
        {
            Sig.goods.slot_GoodsUpdateAll += OnGoodsUpdateAll;
            Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
            Sig.goods.slot_BagPrompt += OnGoodsPrompt;
            Sig.goods.slot_AddBagSlot += OnAddBagSlot;
            Sig.goods.slot_ItemCD += OnItemCd;

            m_toggles = transform.Find("Toggles");

            Transform item2_trans = transform.Find("EquipPackage/Panel/Sprite");
            m_equip = item2_trans.GetComponent<ItemStorage>();
            if (m_equip == null) m_equip = item2_trans.gameObject.AddComponent<ItemStorage>();
            m_equip.Init(5, 85, 85, ContainerType.Item_Location_Equip_Bag, ItemSet.DressShowPageType.UnDefine, false);

            item2_trans = transform.Find("ItemPackage/Panel/Sprite");
            m_item = item2_trans.GetComponent<ItemStorage>();
            if (m_item == null) m_item = item2_trans.gameObject.AddComponent<ItemStorage>();
            m_item.Init(5, 85, 85, ContainerType.Item_Location_Bag, ItemSet.DressShowPageType.UnDefine, false);

            item2_trans = transform.Find("PetPackage/Panel/Sprite");
            m_pet = item2_trans.GetComponent<ItemStorage>();
            if (m_pet == null) m_pet = item2_trans.gameObject.AddComponent<ItemStorage>();
            m_pet.Init(5, 85, 85, ContainerType.Item_Location_Pet_Bag, ItemSet.DressShowPageType.UnDefine, false);

            item2_trans = transform.Find("MaterialPackage/Panel/Sprite");
            m_material = item2_trans.GetComponent<ItemStorage>();
            if (m_material == null) m_material = item2_trans.gameObject.AddComponent<ItemStorage>();
            m_material.Init(5, 85, 85, ContainerType.Item_Location_Material_Bag, ItemSet.DressShowPageType.UnDefine, false);

            m_sortBtnSpr = transform.Find("Sort").GetComponent<UISprite>();

            equipScroll = transform.FindChild("EquipPackage/Panel").GetComponent<UIScrollView>();
            itemScroll = transform.FindChild("ItemPackage/Panel").GetComponent<UIScrollView>();
            petScroll = transform.FindChild("PetPackage/Panel").GetComponent<UIScrollView>();
            materialScroll = transform.FindChild("MaterialPackage/Panel").GetComponent<UIScrollView>();

            // InitEvent must run before the prompt calls below, because it assigns the red point
            // objects that OnGoodsPrompt switches on and off.
            InitEvent();

            // Shows each tab's red point from the manager's new-goods state; the literal codes are
            // matched against ContainerType values inside OnGoodsPrompt, so a code matching none
            // of its cases leaves every red point unchanged.
            OnGoodsPrompt(3, BackpackInfoManager.Instance.HaveNewGoods(ContainerType.Item_Location_Equip_Bag));
            OnGoodsPrompt(8, BackpackInfoManager.Instance.HaveNewGoods(ContainerType.Item_Location_Pet_Bag));
            OnGoodsPrompt(10, BackpackInfoManager.Instance.HaveNewGoods(ContainerType.Item_Location_Material_Bag));
            OnGoodsPrompt(1, BackpackInfoManager.Instance.HaveNewGoods(ContainerType.Item_Location_Bag));
        }

        /// <summary>
        /// Greys or whitens the sort button for the default equipment bag once the manager's stored
        /// sort time can be read.
        /// </summary>
        void Start()
        {
            SetSortButton(curType);
        }

        //初始化回调相应
        void InitEvent()
        {
            // Sort and Furniture handlers are added with +=, while the other buttons below use =,
            // which replaces any handler already on that object.
            UIEventListener.Get(transform.Find("Sort").gameObject).onClick += OnClick_Sort;

            UIEventListener.Get(transform.Find("EquipPackage/decompose").gameObject).onClick = (_go) =>
            {
                // Both sub-panel buttons do nothing when PanelTool.IsInCross reports true.
                if (PanelTool.IsInCross(true))
                {
                    return;
                }
                // Only the ResolvePanel reference from SinglePanelMgr is used here; when it is
                // null the owner is not notified and nothing is subscribed.
                ResolvePanel resolvePanel = SinglePanelMgr.Instance.ResolvePanel;
                if (resolvePanel != null)
                {
                    if( OnSubPanelOpen_Closed != null )
                    {
                        OnSubPanelOpen_Closed( true );
                    }

                    resolvePanel.OnOpen_Closed += SubPanelClosed;
                }
            };

            UIEventListener.Get(transform.Find("ItemPackage/carryStore").gameObject).onClick = (_go) =>
            {
                if (PanelTool.IsInCross(true))
                {
                    return;
                }
                // When the panel opens, the owner is told first, the close relay is hooked, and
                // then the shop's item list is requested for a fixed shop id.
                CarryStorePanel panel = CarryStorePanel.Open();
                if (panel != null)
                {
                    if (OnSubPanelOpen_Closed != null)
                    {
                        OnSubPanelOpen_Closed(true);
                    }
                    panel.OnOpen_Closed += SubPanelClosed;          
					ShopManager.Instance.LookInfoItemListAtShopID("nPC_Shop_ID");
                }
            };

            // Switches the material grid between the material and furniture bags. It re-points the
            // sort cooldown, resets and re-initialises the grid with the new container type,
            // refreshes every slot, and copies the Furniture button's matching label text into
            // both labels of the Material tab. For example, from the start state the flag becomes
            // false, the furniture bag loads and the text comes from "Check/Name".
            UIEventListener.Get(transform.Find("MaterialPackage/Furniture").gameObject).onClick += (_go) =>
                {
                    Transform furniture = transform.Find("MaterialPackage/Furniture");
                    Transform Toggle_Material = m_toggles.FindChild("Material");

                    m_curShowIsmaterial = !m_curShowIsmaterial;

                    if (m_material != null)
                    {
                        SetSortButton(m_curShowIsmaterial ? ContainerType.Item_Location_Material_Bag : ContainerType.Item_Location_Furniture_Bag);
                        m_material.ReSetInitMark();
                        m_material.Init(5, 85, 85, m_curShowIsmaterial ? ContainerType.Item_Location_Material_Bag : ContainerType.Item_Location_Furniture_Bag, ItemSet.DressShowPageType.UnDefine, false);
                        m_material.UpdateAll();
                        string name = furniture.Find(m_curShowIsmaterial ? "Name" : "Check/Name").GetComponent<UILabel>().text;
                        UILabel lab = Toggle_Material.Find("Name").GetComponent<UILabel>();
                        lab.text = name;
                        lab = Toggle_Material.Find("Check/Name").GetComponent<UILabel>();
                        lab.text = name;
                    }
                };

            GameObject go;
            go = m_toggles.FindChild("Material").gameObject;
            m_materialRedPoint = go.transform.Find("Prompt").gameObject;
            // Each tab click moves the sort button's cooldown to that tab's bag and scrolls its
            // grid back to the start; the Material tab picks material or furniture from the
            // current mode.
            UIEventListener.Get(go).onClick = (_go) => 
            {
                SetSortButton(m_curShowIsmaterial ? ContainerType.Item_Location_Material_Bag : ContainerType.Item_Location_Furniture_Bag);
                materialScroll.ResetPosition();
            };




            go = m_toggles.FindChild("Equipment").gameObject;
            m_equipRedPoint = go.transform.Find("Prompt").gameObject;
            UIEventListener.Get(go).onClick = (_go) => 
            {
                SetSortButton(ContainerType.Item_Location_Equip_Bag);
                equipScroll.ResetPosition();
            };

            go = m_toggles.FindChild("Item").gameObject;
            m_itemRedPoint = go.transform.Find("Prompt").gameObject;
            UIEventListener.Get(go).onClick = (_go) =>
            {
                SetSortButton(ContainerType.Item_Location_Bag);
                itemScroll.ResetPosition();
            };


            go = m_toggles.FindChild("Pet").gameObject;
            m_petRedPoint = go.transform.Find("Prompt").gameObject;
            UIEventListener.Get(go).onClick = (_go) =>
            {
                SetSortButton(ContainerType.Item_Location_Pet_Bag);
                petScroll.ResetPosition();
            };
        }

        /// <summary>
        /// Polls every 0.5 s and ungreys the sort button once five seconds have passed since
        /// sortTime. For example, a sort at t=100 stays grey until a check after t=105, such as
        /// t=105.3.
        /// </summary>
        void Update()
        {
            float nTime = Time.time;

            if (nTime - lastUpdate > 0.5f)
            {
                lastUpdate = nTime;

                if (nTime - sortTime > 5 && isCd)
                {
                    isCd = false;

                    m_sortBtnSpr.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Clears every bag's new-goods marks, and flags the package red point as changed, only
        /// when a BackpackInfoManager instance still exists.
        /// </summary>
        public void OnDestroy()
        {
            Sig.goods.slot_GoodsUpdateAll -= OnGoodsUpdateAll;
            Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
            Sig.goods.slot_BagPrompt -= OnGoodsPrompt;
            Sig.goods.slot_AddBagSlot -= OnAddBagSlot;
            Sig.goods.slot_ItemCD -= OnItemCd;

            if (BackpackInfoManager.Instance != null)
            {
                BackpackInfoManager.Instance.ClearAllNewList();
                RedPointManager.Instance.MarkRedPointChange(RedPointType.Package);
            }
        }

        /// <summary>
        /// Maps a bag type and slot index to that slot's object in its grid; furniture and any
        /// other type return null.
        /// </summary>
        public GameObject GetGameobjectById(ContainerType type, byte index)
        {
            switch (type)
            {
                case ContainerType.Item_Location_Bag:
                    return m_item.FindObjByIndex(index);

                case ContainerType.Item_Location_Equip_Bag:
                    return m_equip.FindObjByIndex(index);

                case ContainerType.Item_Location_Material_Bag:
                    return m_material.FindObjByIndex(index);

                case ContainerType.Item_Location_Pet_Bag:
                    return m_pet.FindObjByIndex(index);
            }

            return null;
        }

        /*-------------消息相关------------------*/
        //更新所有
        private void OnGoodsUpdateAll(byte bagType)
        {
            switch (bagType)
            {
                case (byte)ContainerType.Item_Location_Bag:
                    m_item.UpdateAll(false); break;
                case (byte)ContainerType.Item_Location_Furniture_Bag:
                    m_material.UpdateAll(false); break;
                case (byte)ContainerType.Item_Location_Equip_Bag:
                    m_equip.UpdateAll(false); break;
                case (byte)ContainerType.Item_Location_Pet_Bag:
                    m_pet.UpdateAll(false); break;
                case (byte)ContainerType.Item_Location_Material_Bag:
                    m_material.UpdateAll(false); break;
            }
        }

        //更新一个
        private void OnGoodsUpdateOne(byte bagType, byte sortId)
        {
            switch (bagType)
            {
                case (byte)ContainerType.Item_Location_Bag:
                    m_item.UpdateOne(sortId, false); break;
                case (byte)ContainerType.Item_Location_Furniture_Bag:
                    m_material.UpdateOne(sortId, false); break;
                case (byte)ContainerType.Item_Location_Equip_Bag:
                    m_equip.UpdateOne(sortId, false); break;
                // Force-sign position updates are handled by the equipment grid through
                // UpdateForceSign, not UpdateOne.
                case (byte)ContainerType.Item_Location_ForceSign_Position:
                    m_equip.UpdateForceSign(sortId); break;
                case (byte)ContainerType.Item_Location_Pet_Bag:
                    m_pet.UpdateOne(sortId, false); break;
                case (byte)ContainerType.Item_Location_Material_Bag:
                    m_material.UpdateOne(sortId, false); break;
            }
        }

        //背包的小红点提示
        private void OnGoodsPrompt(byte type, bool isPrompt)
        {
            switch (type)
            {
                case (byte)ContainerType.Item_Location_Bag:
                    m_itemRedPoint.SetActive(isPrompt); break;
                case (byte)ContainerType.Item_Location_Equip_Bag:
                    m_equipRedPoint.SetActive(isPrompt); break;
                case (byte)ContainerType.Item_Location_Pet_Bag:
                    m_petRedPoint.SetActive(isPrompt); break;
                case (byte)ContainerType.Item_Location_Material_Bag:
                    m_materialRedPoint.SetActive(isPrompt); break;
            }
        }

        //开启一个格子提示
        private void OnAddBagSlot(byte bagType, byte openNum)
        {
            switch (bagType)
            {
                case (byte)ContainerType.Item_Location_Bag:
                    m_item.AddLable(openNum); break;
                case (byte)ContainerType.Item_Location_Equip_Bag:
                    m_equip.AddLable(openNum); break;
                case (byte)ContainerType.Item_Location_Material_Bag:
                    m_material.AddLable(openNum); break;
                case (byte)ContainerType.Item_Location_Pet_Bag:
                    m_pet.AddLable(openNum); break;
            }
        }

        /// <summary>
        /// 使用物品更新CD
        /// </summary>
        /// <param name="itemType">写的物品的组CD</param>
        void OnItemCd(byte bagType, ushort itemType)
        {
            // Only item-bag cooldowns are handled. Every item in that bag is checked, items
            // without a config entry are skipped, and each slot whose config cdGroup equals the
            // given group gets the cooldown.
            if (bagType != (byte)ContainerType.Item_Location_Bag)
            {
                return;
            }
            List<GoodsInfoBase> list = BackpackInfoManager.Instance.GetBaseInfo(ContainerType.Item_Location_Bag);
            for (int i = 0; i < list.Count; i++)
            {
                Cfgitem item = Cfgitem.GetFromDict((int)list[i].m_id);
                if (item == null)
                {
                    continue;
                }
                if (item.cdGroup == itemType)
                {
                    m_item.SetItemCD(itemType, list[i].m_index);
                }
            }
        }

        /// <summary>
        /// Sets curType and loads its last sort time. More than five seconds since then gives a
        /// white, usable button; otherwise the button is grey and isCd is set so Update can clear
        /// it later.
        /// </summary>
        private void SetSortButton(ContainerType type)
        {
            curType = type;

            sortTime = BackpackInfoManager.Instance.GetBagSortTime(curType);

            if (Time.time - sortTime > 5)
            {
                isCd = false;

                m_sortBtnSpr.color = Color.white;
            }
            else
            {
                isCd = true;

                m_sortBtnSpr.color = Color.grey;
            }
        }

        /// <summary>
        /// Relays a sub panel's open or closed state to the owner, if one is listening.
        /// </summary>
        void SubPanelClosed( bool isOpen )
        {
            if( OnSubPanelOpen_Closed != null )
            {
                OnSubPanelOpen_Closed( isOpen );
            }
        }

        void OnClick_Sort( GameObject go )
        {
            // The new sort time is stored before SetSortButton so the button greys at once. Then
            // the sort request carries curType as a byte, and the bag sound plays. A click within
            // five seconds only shows a system prompt.
            if (Time.time - sortTime > 5)
            {
                BackpackInfoManager.Instance.SetBagSortTime(curType, Time.time);

                SetSortButton(curType);

                U2GS_SortItem oMsg = new U2GS_SortItem();
                oMsg.m_type = (byte)curType;
                Networker.Instance.SendMessage(oMsg);

                EventSound.play(EventSound.TEvent.OpenBag);
            }
            else
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.common_backpack_message4), null);
            }
        }
    }
}
