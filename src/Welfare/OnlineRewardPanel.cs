/*
 * Lists the online-time reward tiers, one row per config entry, shows the player's online minutes,
 * and lets the player claim tiers whose time has been reached. Each row is a clone of a hidden
 * template, named by its reward id. That name is the key used for sorting, for the claimed-bit
 * lookup and for the claim packet. Two attribute-change handlers are subscribed on load and
 * removed in OnPreDestroy. They refresh rows when the online minutes or the claimed bitmask
 * change, then re-sort so unclaimed tiers come before claimed ones.
 */
using System;
using UnityEngine;
using Game;
using Network;
using Network.Messages;
using Locale;
using Database;
using System.Collections.Generic;
using PelnoTra;
using Goods;
using UICommon;

namespace Welfare
{
    public class OnlineRewardPanel : UIScene
    {        
        /// <summary>
        /// All reward config rows, kept so UpdateOne can check each row's time threshold against
        /// m_curMinute.
        /// </summary>
        Cfgonline_reward[] keys = null;
        /// <summary>
        /// Only rows newly instantiated in DisplayList are added here, and SortItem repositions
        /// only these.
        /// </summary>
        List<Transform> listNode = new List<Transform>();
        /// <summary>
        /// Row height, taken from the template's BoxCollider; each row sits Y below the one above
        /// it.
        /// </summary>
        float Y = 0;
        /// <summary>
        /// Local y of the top row, computed in DisplayList from the panel's clip height.
        /// </summary>
        float firstY = 0;
        private GameObject m_curSelectedGift = null;
        private Transform m_list;//容器
        private Transform m_node;
        private UILabel m_curTime;
        /// <summary>
        /// Player's online minutes; stays 0 if persistent props are missing, which disables every
        /// tier with a positive time.
        /// </summary>
        private int m_curMinute;

        protected override void OnUIResLoaded()
        {
            m_list = rootTransform.Find("Rewards/List");
            // The template row is a child of the list itself, which is why child loops elsewhere
            // skip index 0.
            m_node = m_list.Find("Copy");
            m_node.gameObject.SetActive(false);
            
            m_curTime = rootTransform.Find("TitlePrompt").GetComponent<UILabel>();

            // Subscribed before the first read of props; both are removed in OnPreDestroy.
            Sig.property.slot_AttributeChange_int += AttributeChangeInt;
            Sig.property.slot_AttributeChange_UInt64 += AttributeChangeUInt64;

            if (PelnoTra.LPersistentData.props != null)
            {
                m_curMinute = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_OnLineTime);
            }

            m_curTime.text = string.Format(Locale.TextManager.GetText_S(TextDef.onlineRewardTime), m_curMinute);

            // DisplayList must run first because it fills listNode and sets Y and firstY for
            // SortItem.
            keys = Cfgonline_reward.GetAll();
            DisplayList(keys);
            SortItem();

        }
        
        void SortItem()
        {
            listNode.Sort(CompareInfo);
            for (int i = 0; i < listNode.Count; i++)
            {
                // After sorting, row i is placed at firstY - Y*i; with firstY 199.9 and Y 100,
                // rows land at 199.9, 99.9, -0.1.
                listNode[i].localPosition = new Vector3(listNode[i].localPosition.x, firstY - Y * i, 0); 
            }
        }

        int CompareInfo(Transform a, Transform b)
        {
            // Row names are the numeric reward ids assigned in DisplayList.
            int indexA = int.Parse(a.name);
            int indexB = int.Parse(b.name);
            bool isGetA = IsGet(indexA);
            bool isGetB = IsGet(indexB);
            if (isGetA == isGetB)
            {
                // Both rows have the same claimed state, so they are ordered by ascending id.
                if (indexA >= indexB)
                    return indexA == indexB ? 0 : 1;
                else
                    return -1;
            }
            // Exactly one row is claimed here, and the claimed one sorts after the unclaimed one.
            if (isGetB)
                return -1;
            return 1;
        }

        protected override void OnPreDestroy()
        {            
            listNode.Clear();

            // Destroys from the end down to index 1, keeping child 0, the template, and avoiding
            // index shifts while deleting.
            for (int i = m_list.childCount - 1; i > 0; i--)
            {
                GameObject.Destroy(m_list.GetChild(i).gameObject);
            }

            Sig.property.slot_AttributeChange_int -= AttributeChangeInt;
            Sig.property.slot_AttributeChange_UInt64 -= AttributeChangeUInt64;
        }

        private void AttributeChangeInt(Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            // Attribute signals are ignored unless they concern the local player.
            if (owner == null || !owner.IsLocalPlayer())
                return;

            switch (type)
            {
                case RolebaseAttribute.PriProp_OnLineTime:
                    {
                        // value is the new online-minute count; it is stored before UpdateOne
                        // runs, because UpdateOne compares against m_curMinute.
                        m_curTime.text = string.Format(Locale.TextManager.GetText_S(TextDef.onlineRewardTime), value);
                        m_curMinute = value;
                        for (int i = 1; i < m_list.childCount; i++)//childCount总数里面有一个是copy,下面循环默认没有包含下标为0的那个,所以在循环里面每次都加1
                        {
                            Transform child = m_list.GetChild(i);
                            if (child != null)
                            {
                                UpdateOne(child);
                            }
                        }
                        // Reports the online-reward type to WelfareManager with a 0 argument after
                        // every minute update.
                        WelfareManager.Instance.ChangeDailyInfo(WelfareType.OnlineReward, 0);
                        SortItem();
                    }
                    break;
                default:
                    break;
            }
        }

        private void AttributeChangeUInt64(Character owner, RolebaseAttribute type, ulong value)
        {
            if (owner == null || !owner.IsLocalPlayer())
                return;

            switch (type)
            {
                case RolebaseAttribute.PriProp_OnLineReward:
                    {
                        // Bit i-1 of value marks reward id i as claimed; value 5 (binary 101)
                        // refreshes rows 1 and 3. The loop covers ids 1 to 63.
                        ulong check = 1;
                        for (int i = 1; i < 64; i++) //用枚举记录在线奖励领取
                        {
                            if ((value & (check << (i - 1))) > 0)
                            {
                                // Rows are found by name, so a claimed id with no matching row is
                                // skipped.
                                Transform child = m_list.Find(i.ToString());
                                if (child != null)
                                {
                                    UpdateOne(child);
                                }
                            }
                        }
                        WelfareManager.Instance.ChangeDailyInfo(WelfareType.OnlineReward, 0);
                        SortItem();
                    }
                    break;
                default:
                    break;
            }
        }
        
        void DisplayList(Cfgonline_reward[] ary)
        {
            int i = 0;
            // Row height comes from the template collider; firstY is half the clip height minus
            // half a row, minus 0.1. A 500-high clip with Y 100 gives (500-100)/2 - 0.1 = 199.9.
            Y = m_node.GetComponent<BoxCollider>().size.y;
            firstY = ((m_list.GetComponent<UIPanel>().baseClipRegion.w - Y) / 2) - 0.1f;
            listNode.Clear();
            // A null array produces no rows; null entries are skipped without advancing i, so rows
            // stay contiguous.
            for (int index = 0; ary != null && index < ary.Length; index++)
            {
                Cfgonline_reward onlineReward = ary[index];
                if(onlineReward == null)
                    continue;
                // An existing child with this id name is reused instead of cloned, and is not
                // added to listNode.
                Transform node = m_list.Find(ary[index].id.ToString());
                if (node == null)
                {
                    GameObject tempGo = GameObject.Instantiate(m_node.gameObject);
                    node = tempGo.transform;
                    node.name = ary[index].id.ToString();
                    node.parent = m_list;
                    node.localScale = Vector3.one;
                    listNode.Add(node);
                }
                // Initial placement follows config order; SortItem later reorders by claimed
                // state.
                node.localPosition = new Vector3(m_node.localPosition.x,firstY - Y * i,0);
                node.gameObject.SetActive(true);

                // UpdateOne shows either the NotGet button or the Geted marker, based on the
                // claimed bit.
                UpdateOne(node);//显示是否可以领取                

                Transform buttonTran = node.Find("LeftInfo/NotGet");
                UISprite uiSp = buttonTran.GetComponent<UISprite>();
                // This runs after UpdateOne, so the button collider and tint set here depend only
                // on reached minutes until the next UpdateOne call.
                bool isOK = m_curMinute >= onlineReward.time;
                BoxCollider bCollider = buttonTran.GetComponent<BoxCollider>();
                if (bCollider != null)
                {
                    bCollider.enabled = isOK;
                }
                if(uiSp)
                {
                    uiSp.color = isOK ? Color.white : Color.gray;
                }
                
                node.Find("LeftInfo/Text").GetComponent<UILabel>().text = string.Format(TextManager.GetText_S(TextDef.onlineRewardTime1), onlineReward.time);//设置时间信息

                UIEventListener.Get(buttonTran.gameObject).onClick += (GameObject _go) =>
                {
                    GetPlayerOnlineReward packet = new GetPlayerOnlineReward();
                    // The reward id is read from the button's grandparent, the row, whose name is
                    // the id.
                    packet.m_timeID = uint.Parse(_go.transform.parent.parent.name);
                    Networker.Instance.SendMessage(packet);
                    // The reward items are shown right after the packet is sent, not in response
                    // to a server reply.
                    OtherItemShow(onlineReward);
                };

                //显示物品
                DisplayGift(node, onlineReward);                

                i++;
            }
        }
        //领取在线奖励显示物品
        void OtherItemShow(Cfgonline_reward info)
        {
            // Builds a display list from up to five reward slots; slots with id 0 are left out.
            if (info == null)
                return;

            List<ShowItemInfo> itemList = new List<ShowItemInfo>();
            if (info.item1 != 0)
            {
                ShowItemInfo item1 = new ShowItemInfo();
                item1.id = (uint)info.item1;
                // Counts are narrowed to ushort and binding is fixed at 0 for display.
                item1.num = (ushort)info.num1;
                item1.isBind = 0;
                int i1 = info.item1;
                // Ids below 30000 are looked up in the item table and others in the equipment
                // table; 20001 goes to Cfgitem and 30005 to Cfgequipment. Each found entry is also
                // passed to SpicalShowPanel.Show.
                if (i1 < 30000)
                {
                    Database.Cfgitem itemNode1 = Database.Cfgitem.GetFromDict(i1);
                    item1.quality = (byte)itemNode1.quality;
                    SpicalShowPanel.Show(itemNode1);
                }
                else
                {
                    Database.Cfgequipment itemEquNode1 = Database.Cfgequipment.GetFromDict(i1);
                    item1.quality = (byte)itemEquNode1.QualityType;
                    SpicalShowPanel.Show(itemEquNode1);
                }
                itemList.Add(item1);
            }

            if (info.item2 != 0)
            {
                ShowItemInfo item2 = new ShowItemInfo();
                item2.id = (uint)info.item2;
                item2.num = (ushort)info.num2;
                item2.isBind = 0;
                int i2 = info.item2;
                if (i2 < 30000)
                {
                    Database.Cfgitem itemNode2 = Database.Cfgitem.GetFromDict(i2);
                    item2.quality = (byte)itemNode2.quality;
                    SpicalShowPanel.Show(itemNode2);
                }
                else
                {
                    Database.Cfgequipment itemEquNode2 = Database.Cfgequipment.GetFromDict(i2);
                    item2.quality = (byte)itemEquNode2.QualityType;
                    SpicalShowPanel.Show(itemEquNode2);
                }
                itemList.Add(item2);
            }

            if (info.item3 != 0)
            {
                ShowItemInfo item3 = new ShowItemInfo();
                item3.id = (uint)info.item3;
                item3.num = (ushort)info.num3;
                item3.isBind = 0;
                int i3 = info.item3;
                if (i3 < 30000)
                {
                    Database.Cfgitem itemNode3 = Database.Cfgitem.GetFromDict(i3);
                    item3.quality = (byte)itemNode3.quality;
                    SpicalShowPanel.Show(itemNode3);
                }
                else
                {
                    Database.Cfgequipment itemEquNode3 = Database.Cfgequipment.GetFromDict(i3);
                    item3.quality = (byte)itemEquNode3.QualityType;
                    SpicalShowPanel.Show(itemEquNode3);
                }
                itemList.Add(item3);
            }

            if (info.item4 != 0)
            {
                ShowItemInfo item4 = new ShowItemInfo();
                item4.id = (uint)info.item4;
                item4.num = (ushort)info.num4;
                item4.isBind = 0;
                int i4 = info.item4;
                if (i4 < 30000)
                {
                    Database.Cfgitem itemNode4 = Database.Cfgitem.GetFromDict(i4);
                    item4.quality = (byte)itemNode4.quality;
                    SpicalShowPanel.Show(itemNode4);
                }
                else
                {
                    Database.Cfgequipment itemEquNode4 = Database.Cfgequipment.GetFromDict(i4);
                    item4.quality = (byte)itemEquNode4.QualityType;
                    SpicalShowPanel.Show(itemEquNode4);
                }
                itemList.Add(item4);
            }

            if (info.item5 != 0)
            {
                ShowItemInfo item5 = new ShowItemInfo();
                item5.id = (uint)info.item5;
                item5.num = (ushort)info.num5;
                item5.isBind = 0;
                int i5 = info.item5;
                if (i5 < 30000)
                {
                    Database.Cfgitem itemNode5 = Database.Cfgitem.GetFromDict(i5);
                    item5.quality = (byte)itemNode5.quality;
                    SpicalShowPanel.Show(itemNode5);
                }
                else
                {
                    Database.Cfgequipment itemEquNode5 = Database.Cfgequipment.GetFromDict(i5);
                    item5.quality = (byte)itemEquNode5.QualityType;
                    SpicalShowPanel.Show(itemEquNode5);
                }
                itemList.Add(item5);
            }

            if (itemList != null)
            {
                // itemList is always non-null here, so the ordinary show is always queued, even
                // when every slot was empty.
                SpicalShowPanel.ItemShowOrdinary(() => ItemShowPanel.OpenWithList(itemList, false));
            }
        }

        void UpdateOne(Transform node)
        {
            // Sets the claimed or unclaimed view for one row. Button collider and tint are updated
            // only when the row's config time has been reached.
            int index = int.Parse(node.name);
            bool isHas = IsGet(index);
            Transform btn = node.Find("LeftInfo/NotGet");
            Transform ingetted = node.Find("LeftInfo/Geted");
            ingetted.gameObject.SetActive(isHas);
            btn.gameObject.SetActive(!isHas);
            if (keys != null)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i].id.ToString() == node.name && keys[i].time <= m_curMinute)
                    {
                        BoxCollider bCollider = btn.GetComponent<BoxCollider>();
                        if (bCollider != null)
                        {
                            // A reached tier stays clickable and white only while unclaimed; a
                            // claimed one is disabled and gray.
                            bCollider.enabled = !isHas;
                        }

                        UISprite uiSp = btn.GetComponent<UISprite>();
                        if (uiSp)
                        {
                            uiSp.color = !isHas ? Color.white : Color.gray;
                        }                  
                    }
                }
            }
        }
        
        /// <summary>
        /// Sends the same claim packet as the row button's click handler, but without showing the
        /// reward items.
        /// </summary>
        void OnButton(GameObject go)
        {        //点领取
            GetPlayerOnlineReward packet = new GetPlayerOnlineReward();
            packet.m_timeID = uint.Parse(go.transform.parent.parent.name);
            Networker.Instance.SendMessage(packet);
        }

        bool IsGet(int id)
        {
            // Returns false when the id has no config or props are missing. Otherwise it tests bit
            // id-1 of the claimed mask, so id 3 with mask binary 100 returns true.
            bool ok = false;
            Cfgonline_reward reward = Cfgonline_reward.Get(id);
            if (reward != null && PelnoTra.LPersistentData.props != null)
            {
                //判断是否领取了
                ulong value = PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_OnLineReward);
                ulong check = 1;
                ok = ((value & (check << (id - 1))) != 0);
            }

            return ok;
        }

        void DisplayGift(Transform p, Database.Cfgonline_reward r)
        {
            // Fills the row's gift strip from the five config slots, reusing children named 0, 1,
            // 2 and so on by display position.
            Transform pNode = p.Find("List");

            List<PveItem> giftList = new List<PveItem>();
            PveItem gift1 = new PveItem();
            gift1.m_id = (short)r.item1;
            gift1.m_num = (short)r.num1;
            giftList.Add(gift1);

            PveItem gift2 = new PveItem();
            gift2.m_id = (short)r.item2;
            gift2.m_num = (short)r.num2;
            giftList.Add(gift2);

            PveItem gift3 = new PveItem();
            gift3.m_id = (short)r.item3;
            gift3.m_num = (short)r.num3;
            giftList.Add(gift3);

            PveItem gift4 = new PveItem();
            gift4.m_id = (short)r.item4;
            gift4.m_num = (short)r.num4;
            giftList.Add(gift4);

            PveItem gift5 = new PveItem();
            gift5.m_id = (short)r.item5;
            gift5.m_num = (short)r.num5;
            giftList.Add(gift5);

            int count = 0;
            for (int j = 0; j < giftList.Count; j++)
            {
                PveItem gift = giftList[j];
                // Slots whose id has no Cfgitem entry are skipped and do not take a position.
                Database.Cfgitem cfg = Database.Cfgitem.GetFromDict(gift.m_id);
                if (cfg != null)
                {
                    ItemInfo info = new ItemInfo();
                    info.isBind = true;
                    info.m_id = (uint)gift.m_id;
                    info.m_count = (uint)gift.m_num;
                    Transform tran = pNode.Find(count.ToString());
                    if (tran == null)
                    {
                        if (info.m_id < 30000)
                        {
                            tran = ItemSet.SetItem(pNode.gameObject, info, false).transform;
                        }
                        else
                        {
                            tran = ItemSet.SetItem(pNode.gameObject, info, false).transform;
                        }
                        tran.name = count.ToString();
                        tran.localScale = Vector3.one;
                    }
                    // Shown items are spaced 90 units apart, so the third one sits at x 180.
                    tran.localPosition = new Vector3(count * 90, 0, 0);

                    // The 85x85 collider makes the icon clickable for OnSelectedGift.
                    BoxCollider boxCollider = Common.UnityUtils.RequireComponent<BoxCollider>(tran.gameObject);
                    boxCollider.size = new Vector3(85, 85, 0.0f);

                    // The ItemInfo rides on the listener's parameter so OnSelectedGift can read
                    // the item id back.
                    UIEventListener.Get(tran.gameObject).parameter = info;
                    UIEventListener.Get(tran.gameObject).onClick += OnSelectedGift;
                    count++;
                }
            }

            // Children from index count upward are removed; with 3 items and 5 children, indices 4
            // and 3 are destroyed.
            for (int n = pNode.childCount - 1; n >= Math.Max(count, 0); n--) // 减去多余的item
            {
                GameObject.Destroy(pNode.GetChild(n).gameObject);             
            }
        }

        //选中礼包物品面板
        private void OnSelectedGift(GameObject go)
        {
            // Opens the item tip for the clicked gift's id, anchored to the clicked object.
            ItemInfo itemInfo = UIEventListener.Get(go).parameter as ItemInfo;
            if (itemInfo != null)
            {
                Singleton<BaseTips>.Instance.TipsPanelShow((int)itemInfo.m_id, go);
            }
        }

    }
}
