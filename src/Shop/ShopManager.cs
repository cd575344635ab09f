/*
 * Keeps the client's copy of the mall goods list and connects shop requests sent to the server
 * with the replies that come back. QueryMallData and BuyRequest send a message and park the
 * caller's delegate, keyed by mall type or by goods db id. The matching reply handler registered
 * in Initialize later invokes that delegate and drops it. Mall-list and price-list replies both
 * end up in m_goodsList: relative m_lefttime values become absolute unscaled-time deadlines, the
 * list is sorted by sort number, an open shop panel is refreshed, and every pending data callback
 * fires once. Initialize must run before any reply can be handled, and Uninitialize disposes the
 * registration.
 */
namespace Shop
{
    using Common;
    using Network;
    using Network.Messages;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ShopManager : Singleton<Shop.ShopManager>
    {
        public sbyte BindDiamondType = 3;
        /// <summary>
        /// Pending QueryMallData callbacks per mall type. Repeated queries of one type are chained
        /// into one multicast delegate, and OnTrigerEvent clears them all after the next list
        /// arrives.
        /// </summary>
        private Dictionary<TMallType, OnGetMallDataCallback> m_callbacks = new Dictionary<TMallType, OnGetMallDataCallback>();
        /// <summary>
        /// Pending purchase callbacks per goods db id, chained the same way. The
        /// GS2U_MallBuyResult2 handler invokes the entry for the reply's db id once and then
        /// removes it.
        /// </summary>
        private Dictionary<uint, OnBuyMallResponce> m_buyResps = new Dictionary<uint, OnBuyMallResponce>();
        private ShopComparer m_com = new ShopComparer();
        /// <summary>
        /// Null until the first mall or price list arrives. ShopList and GetMallByItemID expose
        /// this same list instance.
        /// </summary>
        private List<MallInfo> m_goodsList;
        private NetMessageReg m_msgReg;
        /// <summary>
        /// Sent with each mall query. Initialize and ResetSeed set it to 0, and each mall-list
        /// reply overwrites it with the reply's seed.
        /// </summary>
        public int Seed;
        /// <summary>
        /// Seconds left on the mysterious shop as last reported. The next field holds the
        /// Time.time, truncated to whole seconds, at which that report arrived.
        /// </summary>
        public uint secretShopResidueTime;
        public uint lastGetResidueTime;
        /// <summary>
        /// Raised with the item list of a store-type-0 NPC store reply, before that list is sorted.
        /// </summary>
        public LookInfoItemListRecv OnItemListRecv;

        /// <summary>
        /// Does nothing for null info or a count below 1. The request message goes out only when
        /// m_mainmenu is 6 or 7, while the response delegate is stored under the db id for every
        /// accepted call.
        /// </summary>
        public void BuyRequest(MallInfo info, int num, WealthType costType, OnBuyMallResponce responce)
        {
            if ((info != null) && (num > 0))
            {
                if ((info.m_mainmenu == 6) || (info.m_mainmenu == 7))
                {
                    Network.Messages.U2GS_ItemBuyRequest2 msg = new Network.Messages.U2GS_ItemBuyRequest2 {
                        m_db_id = info.m_db_id,
                        m_itemid = info.m_itemid,
                        m_itemnum = num,
                        m_moneytype = (sbyte) costType
                    };
                    Networker.Instance.SendMessage(msg);
                }
                // Delegate.Combine chains a repeated purchase of the same db id onto the waiting
                // delegate, so a single reply calls both.
                if (this.m_buyResps.ContainsKey(info.m_db_id))
                {
                    this.m_buyResps[info.m_db_id] = (OnBuyMallResponce) Delegate.Combine(this.m_buyResps[info.m_db_id], responce);
                }
                else
                {
                    this.m_buyResps.Add(info.m_db_id, responce);
                }
            }
        }

        /// <summary>
        /// Binds one handler per reply type, with overload resolution picking the matching
        /// OnNetMessage. It then asks for the mysterious shop state, whose reply lands in the
        /// GS2U_MysteriousShop handler.
        /// </summary>
        public override void Initialize()
        {
            this.m_msgReg = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[] { NetMessageReg.Bind<GS2U_MallPriceList>(new Action<GS2U_MallPriceList>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_MallInfoList>(new Action<GS2U_MallInfoList>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_MallBuyResult>(new Action<GS2U_MallBuyResult>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_MysteriousShop>(new Action<GS2U_MysteriousShop>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_MallPriceList2>(new Action<GS2U_MallPriceList2>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_MallBuyResult2>(new Action<GS2U_MallBuyResult2>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_MallInfoList2>(new Action<GS2U_MallInfoList2>(this.OnNetMessage)), NetMessageReg.Bind<GS2U_LookInfoItemListAtNpcStore>(new Action<GS2U_LookInfoItemListAtNpcStore>(this.OnNetMessage)) });
            this.Seed = 0;
            U2GS_RequestMysteriousShop msg = new U2GS_RequestMysteriousShop();
            Networker.Instance.SendMessage(msg);
        }

        /// <summary>
        /// The uint is converted to float, so the difference can go negative. Example: 30 s left
        /// reported at Time.time 100 gives 30 - (131 - 100) = -1 at time 131, so the red point
        /// shows.
        /// </summary>
        public bool NeedShowSecretShopRedPoint()
        {
            return ((this.secretShopResidueTime - (Time.time - this.lastGetResidueTime)) < 0f);
        }

        /// <summary>
        /// Applies a confirmed count to the cached entry with the same db id. Only the first match
        /// is looked at, and only a positive m_leftcount is decremented and redrawn in an open
        /// NewShopPanel. A zero count or an absent cache does nothing.
        /// </summary>
        private void OnNetMessage(GS2U_MallBuyResult msg)
        {
            if ((this.m_goodsList != null) && (msg.m_buyCount != 0))
            {
                for (int i = 0; i < this.m_goodsList.Count; i++)
                {
                    MallInfo info = this.m_goodsList[i];
                    if (info.m_db_id != msg.m_db_id)
                    {
                        continue;
                    }
                    if (info.m_leftcount > 0)
                    {
                        info.m_leftcount -= msg.m_buyCount;
                        NewShopPanel panel = UIManager.Instance.FindUISceneByType<NewShopPanel>(false);
                        if (null == panel)
                        {
                            return;
                        }
                        panel.m_shopPanel.UpdateList(false);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Invokes and removes the pending buy callback for the reply's db id. Breaking right after
        /// Remove keeps the foreach from continuing over the modified dictionary. If the callback
        /// throws, the exception is logged and reported, and the entry is still removed.
        /// </summary>
        private void OnNetMessage(GS2U_MallBuyResult2 msg)
        {
            if (msg != null)
            {
                foreach (KeyValuePair<uint, OnBuyMallResponce> pair in this.m_buyResps)
                {
                    if (pair.Key == msg.m_db_id)
                    {
                        try
                        {
                            pair.Value(msg.m_db_id, msg.m_buyCount);
                        }
                        catch (Exception exception)
                        {
                            LogUploader.LogHandler("Exception", StackTraceUtility.ExtractStringFromException(exception), LogType.Exception);
                            CrashReporter.Report(LogType.Exception, StackTraceUtility.ExtractStringFromException(exception));
                        }
                        this.m_buyResps.Remove(msg.m_db_id);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Store type 0 closes the NPC dialogue panel, raises OnItemListRecv and may open the NPC
        /// store container. Store type 1 only sorts the list. Other store types are ignored.
        /// </summary>
        private void OnNetMessage(GS2U_LookInfoItemListAtNpcStore msg)
        {
            if ((msg != null) && (msg.m_item_list != null))
            {
                switch (msg.m_storeType)
                {
                    case 0:
                    {
                        // For the escort shop's NPC, the reply is dropped unless the server flag
                        // read under this key is true.
                        if ((Singleton<NPCShop>.Instance.m_npcId != EscortPanel.m_EscortShopNpcId) || Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673639u))
                        {
                            NewNpcDialoguePanel panel = Singleton<SinglePanelMgr>.Instance.GetNewNpcDialoguePanel();
                            if (panel != null)
                            {
                                panel.OnClosePanel(null);
                            }
                            List<LookInfoItem> itemList = msg.m_item_list;
                            if (this.OnItemListRecv != null)
                            {
                                this.OnItemListRecv(itemList);
                            }
                            // The container opens only while NPCShop holds a non-zero npc code and
                            // id. Its items are first sorted ascending by m_sortid.
                            if (((Singleton<NPCShop>.Instance.m_npcCode != 0L) && (Singleton<NPCShop>.Instance.m_npcId != 0)) && (itemList != null))
                            {
                                itemList.Sort((Comparison<LookInfoItem>) ((x, y) => (int) (x.m_sortid - y.m_sortid)));
                                NPCShopContainerPanel.Open();
                                NPCShopContainerPanel containerPanel = UIManager.Instance.FindUISceneByType<NPCShopContainerPanel>(false);
                                if (containerPanel != null)
                                {
                                    containerPanel.SetNpcShopPanelParams(Singleton<NPCShop>.Instance.m_npcId, Singleton<NPCShop>.Instance.m_npcCode, itemList);
                                }
                            }
                            break;
                        }
                        return;
                    }
                    case 1:
                    {
                        List<LookInfoItem> itemList = msg.m_item_list;
                        if (((Singleton<NPCShop>.Instance.m_npcCode != 0L) && (Singleton<NPCShop>.Instance.m_npcId != 0)) && (itemList != null))
                        {
                            itemList.Sort((Comparison<LookInfoItem>) ((x, y) => (int) (x.m_sortid - y.m_sortid)));
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The original and "2" variants of the mall-list reply both go through OnRecvMallList.
        /// </summary>
        private void OnNetMessage(GS2U_MallInfoList msg)
        {
            this.OnRecvMallList(msg.m_mallinfolist, msg.m_seed);
        }

        /// <summary>
        /// The original and "2" variants of the price-list reply both go through OnRecvPriceList.
        /// </summary>
        private void OnNetMessage(GS2U_MallPriceList msg)
        {
            this.OnRecvPriceList(msg.m_mallinfolist);
        }

        private void OnNetMessage(GS2U_MallInfoList2 msg)
        {
            this.OnRecvMallList(msg.m_mallinfolist, msg.m_seed);
        }

        private void OnNetMessage(GS2U_MallPriceList2 msg)
        {
            this.OnRecvPriceList(msg.m_mallinfolist);
        }

        /// <summary>
        /// Saves the remaining time and its arrival time for NeedShowSecretShopRedPoint. If a
        /// NewShopPanel is open, its secret shop section is refreshed with the message.
        /// </summary>
        private void OnNetMessage(GS2U_MysteriousShop msg)
        {
            this.lastGetResidueTime = (uint)Time.time;
            this.secretShopResidueTime = msg.m_residueTime;
            if (null != UIManager.Instance.FindUISceneByType<NewShopPanel>(false))
            {
                UIManager.Instance.FindUISceneByType<NewShopPanel>(false).m_SecretShop.UpdatePanel(msg);
            }
        }

        /// <summary>
        /// Replaces the cache and the seed outright, and a null list clears the cache. Each
        /// positive m_lefttime becomes an absolute deadline: 120 received at unscaled time 500.7
        /// becomes 620. The coin tab and the pending callbacks still run when the list is null.
        /// </summary>
        private void OnRecvMallList(List<MallInfo> list, int seed)
        {
            this.Seed = seed;
            this.m_goodsList = list;
            if (this.m_goodsList != null)
            {
                for (int i = 0; i < this.m_goodsList.Count; i++)
                {
                    MallInfo info = this.m_goodsList[i];
                    if (info.m_lefttime > 0)
                    {
                        info.m_lefttime = ((int) Time.unscaledTime) + info.m_lefttime;
                    }
                }
                this.m_goodsList.Sort(this.m_com);
            }
            this.OpenShopCoinTab();
            this.OnTrigerEvent();
        }

        /// <summary>
        /// Merges price data into the cache. With no cache, the incoming list becomes the cache.
        /// Otherwise each item replaces the cached entry with the same db id or is appended, and
        /// every incoming item gets the same deadline conversion as in OnRecvMallList. A null list
        /// does nothing, not even the callbacks.
        /// </summary>
        private void OnRecvPriceList(List<MallInfo> list)
        {
            if (list != null)
            {
                if (this.m_goodsList == null)
                {
                    this.m_goodsList = list;
                    for (int j = 0; j < this.m_goodsList.Count; j++)
                    {
                        MallInfo goods = this.m_goodsList[j];
                        if (goods.m_lefttime > 0)
                        {
                            goods.m_lefttime = ((int) Time.unscaledTime) + goods.m_lefttime;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        MallInfo item = list[i];
                        int index = 0;
                        // Linear search by db id. Leaving the loop with index equal to Count means
                        // no match was found, so the item is appended below.
                        while (index < this.m_goodsList.Count)
                        {
                            if (item.m_db_id == this.m_goodsList[index].m_db_id)
                            {
                                this.m_goodsList[index] = item;
                                break;
                            }
                            index++;
                        }
                        if (index >= this.m_goodsList.Count)
                        {
                            this.m_goodsList.Add(item);
                        }
                        if (item.m_lefttime > 0)
                        {
                            item.m_lefttime = ((int) Time.unscaledTime) + item.m_lefttime;
                        }
                    }
                }
                if (this.m_goodsList != null)
                {
                    this.m_goodsList.Sort(this.m_com);
                }
                this.OpenShopCoinTab();
                this.OnTrigerEvent();
            }
        }

        /// <summary>
        /// Growth and Push use the "2" request, and the other types use the original one, both
        /// carrying the current Seed. The callback is queued by type, and OnTrigerEvent fires it on
        /// the next list or price reply, whatever that reply's type.
        /// </summary>
        public void QueryMallData(TMallType type, OnGetMallDataCallback callback)
        {
            if ((type == TMallType.Growth) || (type == TMallType.Push))
            {
                U2GS_MallInfo2 msg = new U2GS_MallInfo2 {
                    m_seed = this.Seed
                };
                Networker.Instance.SendMessage(msg);
            }
            else
            {
                U2GS_MallInfo msg_byte = new U2GS_MallInfo {
                    m_seed = this.Seed
                };
                Networker.Instance.SendMessage(msg_byte);
            }
            if (this.m_callbacks.ContainsKey(type))
            {
                this.m_callbacks[type] = (OnGetMallDataCallback) Delegate.Combine(this.m_callbacks[type], callback);
            }
            else
            {
                this.m_callbacks.Add(type, callback);
            }
        }

        /// <summary>
        /// Switches an open NewShopPanel to its coin tab, and does nothing when no such panel is
        /// open.
        /// </summary>
        private void OpenShopCoinTab()
        {
            NewShopPanel panel = UIManager.Instance.FindUISceneByType<NewShopPanel>(false);
            if (panel != null)
            {
                panel.m_shopPanel.OpenCoinTab();
            }
        }

        public void ResetSeed()
        {
            this.Seed = 0;
        }

        /// <summary>
        /// Disposes the reply registration. Because the field is then nulled, a second call does
        /// nothing.
        /// </summary>
        public override void Uninitialize()
        {
            if (this.m_msgReg != null)
            {
                this.m_msgReg.Dispose();
                this.m_msgReg = null;
            }
        }

        /// <summary>
        /// Passes the current list, possibly null, to every queued callback. A failing callback is
        /// logged and reported without stopping the rest. Clearing afterwards makes each queued
        /// callback fire only once.
        /// </summary>
        private void OnTrigerEvent()
        {
            foreach (KeyValuePair<TMallType, OnGetMallDataCallback> pair in this.m_callbacks)
            {
                try
                {
                    pair.Value(this.m_goodsList);
                }
                catch (Exception exception)
                {
                    LogUploader.LogHandler("Exception", StackTraceUtility.ExtractStringFromException(exception), LogType.Exception);
                    CrashReporter.Report(LogType.Exception, StackTraceUtility.ExtractStringFromException(exception));
                }
            }
            this.m_callbacks.Clear();
        }

        public void LookInfoItemListAtShopID(string key)
        {
            // The list asked by shop id (the portable store's) belongs to no NPC: the NPC talked to
            // last opens no store of its own with it.
            Singleton<NPCShop>.Instance.Clear();
            // The shop id is read as an int from the global setup under the given key and cast to
            // ulong.
            U2GS_LookInfoItemListAtShopID msg = new U2GS_LookInfoItemListAtShopID {
                m_shopID = (ulong) Database.Cfgglobalsetup.GetInt(key)
            };
            Networker.Instance.SendMessage(msg);
        }

        /// <summary>
        /// Returns the first cached entry with this item id, or null when no entry matches or no
        /// list has arrived yet.
        /// </summary>
        public MallInfo GetMallByItemID(int id)
        {
            if (this.m_goodsList != null)
            {
                return this.m_goodsList.Find(info => info.m_itemid == id);
            }
            return null;
        }

        public List<MallInfo> ShopList
        {
            get
            {
                return this.m_goodsList;
            }
        }

        public delegate void LookInfoItemListRecv(List<LookInfoItem> itemList);

        public delegate void OnBuyMallResponce(uint dbid, uint num);

        public delegate void OnGetMallDataCallback(List<MallInfo> data);

        /// <summary>
        /// Sorts goods ascending by m_sortNumber, using the difference of the two numbers as the
        /// comparison result.
        /// </summary>
        private class ShopComparer : IComparer<MallInfo>
        {
            public int Compare(MallInfo x, MallInfo y)
            {
                return (x.m_sortNumber - y.m_sortNumber);
            }
        }
    }
}
