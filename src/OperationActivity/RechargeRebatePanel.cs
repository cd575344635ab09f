/*
 * Shows the reward tiers of one recharge activity, either cumulative recharge or recharge rebate,
 * in a Unity NGUI panel. Initialize takes the tiers for a type from OperationActivityManager and
 * loads the title textures. It also shows the time range, then sorts each tier into CanGet,
 * CannotGet or Getted through the static GetActivityState and draws one row per tier, reusing
 * child nodes. The player info lives in a static field read by GetActivityState, so every instance
 * shares it. While the panel is enabled, player-info updates from the manager re-run the sorting
 * and drawing. Each texture target remembers its latest request, so only that request's result is
 * applied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Network;
using Network.Messages;
using Common;
using Goods;
using Database;
using UICommon;

namespace OperationActivity
{
    public class RechargeRebatePanel : MonoBehaviour {
        UITexture m_titleBG;
        UITexture m_title;
        UILabel m_time;
        Transform m_list;
        Transform m_node;
        Transform m_itemNode;
        GameObject m_RechargeBtn;

        /// <summary>
        /// Static, so all panels share it. Initialize and OnPlayerInfoChange set it, and
        /// GetActivityState and EveryNodeShow read it.
        /// </summary>
        public static GS2U_BusinessPlayerInfo m_curPlayerInfo;

        /// <summary>
        /// Null when the manager had no data for the type. Initialize then stops early, and
        /// OnPlayerInfoChange ignores updates.
        /// </summary>
        List<OperationActivityInfo> m_curInfoList = new List<OperationActivityInfo>();
        public OperationActivityType m_curType = OperationActivityType.CumulativeRecharge;
        
        /// <summary>
        /// These three lists are rebuilt by each DivideInfo call and read by MainListShow.
        /// </summary>
        List<OperationActivityInfo> m_curCannotGetList;
        List<OperationActivityInfo> m_curCanGetList;
        List<OperationActivityInfo> m_curGettedList;

        /// <summary>
        /// Index 0 is used for CumulativeRecharge and index 1 for any other type.
        /// </summary>
        string[] textureName = { "Tittle_1", "Tittle_2" };

        /// <summary>
        /// Holds the latest path or URL requested per target. A finished load is applied only if it
        /// still matches.
        /// </summary>
        Dictionary<UITexture, string> m_texturePath = new Dictionary<UITexture, string>();
        /// <summary>
        /// Textures created from local files that this panel owns. Loader textures never enter this
        /// set, so ApplyTexture does not destroy them.
        /// </summary>
        HashSet<Texture> m_localTextures = new HashSet<Texture>();
        
        public enum ActivityState
        {
            CannotGet = 0,
            CanGet = 1,
            Getted = 2,
        }

        /// <summary>
        /// Finds children by fixed paths, so a renamed child makes Find return null and the chained
        /// GetComponent throws.
        /// </summary>
        void Awake()
        {
            m_titleBG = transform.Find("TitleBG").GetComponent<UITexture>();
            m_title = transform.Find("TitleBG/Title").GetComponent<UITexture>();
            m_time = m_titleBG.transform.Find("Time").GetComponent<UILabel>();
            m_RechargeBtn = transform.Find("RechargeBtn").gameObject;
            m_list = transform.Find("Rewards/List");
            m_node = m_list.Find("Copy");
            m_itemNode = m_node.Find("List/tmp");
            // Clones of an inactive template start inactive, which is why EveryNodeShow and
            // AddItemList call SetActive(true) on them.
            m_node.gameObject.SetActive(false);
            m_itemNode.gameObject.SetActive(false);
            // Subscribed once here rather than in OnEnable, so it stays for the object's lifetime.
            UIEventListener.Get(m_RechargeBtn).onClick += OnRecharge;
            
        }

        void OnEnable()
        {
            // Subscribing only while enabled means a hidden panel misses updates until Initialize
            // runs again.
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack += OnPlayerInfoChange;
        }

        void OnDisable()
        {
            Singleton<OperationActivityManager>.Instance.OnPlayerBusinessInfoBack -= OnPlayerInfoChange;
        }

        public void Initialize(OperationActivityType type, GS2U_BusinessPlayerInfo list)
        {
            // Existing rows are hidden first, so a null lookup leaves an empty panel with
            // m_curPlayerInfo unchanged.
            PanelTool.HideAllChild(m_list);
            m_curType = type;

            m_curInfoList = Singleton<OperationActivityManager>.Instance.GetDataByType(type);
            if (m_curInfoList == null)
                return;
            m_curPlayerInfo = list;

            // For example, CumulativeRecharge requests "Textures/Recharge/Tittle_1", and any other
            // type requests "Tittle_2".
            string texture2d = type == OperationActivityType.CumulativeRecharge ? textureName[0] : textureName[1];
            LoadTexture(m_titleBG, "Textures/Recharge/Title_0");
            LoadTexture(m_title, "Textures/Recharge/" + texture2d);
            // Pictures and times come only from the first tier. m_pic splits on '|' into a title
            // part then a background part.
            string[] textures = m_curInfoList[0].business.m_pic.Split('|');
            // When m_picType is 1 the two parts are file paths read from local disk. Otherwise
            // they are names under Textures/Recharge. In both cases these requests are started
            // after the default title's, so the later request wins whichever finishes last.
            if (m_curInfoList[0].business.m_picType == 1)
            {
                StartCoroutine(LoadLocalTexture(m_title, textures[0]));
                StartCoroutine(LoadLocalTexture(m_titleBG, textures[1]));
            }
            else
            {
                LoadTexture(m_title, "Textures/Recharge/" + textures[0]);
                LoadTexture(m_titleBG, "Textures/Recharge/" + textures[1]);
            }

            // Times are second offsets from GameTime.beginAt. For example, 3600 means one hour
            // after it.
            DateTime startTime = GameTime.beginAt.AddSeconds(m_curInfoList[0].business.m_startTime);
            DateTime endTime = GameTime.beginAt.AddSeconds(m_curInfoList[0].business.m_endTime);
            // The localized prefix gets month as {0} and day as {1}. Hour and minute are appended
            // as two digits, so 9:05 becomes "09:05".
            string start = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.friend_14) + "{2:D2}:{3:D2}", startTime.Month, startTime.Day, startTime.Hour, startTime.Minute);
            string end = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.friend_14) + "{2:D2}:{3:D2}", endTime.Month, endTime.Day, endTime.Hour, endTime.Minute);
            m_time.gameObject.SetActive(true);
            m_time.text = start + "~" + end;
            // Red for cumulative recharge, blue for other types.
            m_time.color = type == OperationActivityType.CumulativeRecharge ? new Color(1, 0.137f, 0.137f) : new Color(0, 0.502f, 1);

            Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673665u);
            m_RechargeBtn.gameObject.SetActive(false);

            // DivideInfo must run first because MainListShow reads the three lists it builds.
            DivideInfo();
            MainListShow();
        }
        
        /// <summary>
        /// The URL is recorded before the yield, so a later request for the same target replaces
        /// this one while it waits.
        /// </summary>
        public IEnumerator LoadLocalTexture(UITexture mTexture, string filePath)
        {
            string url = "file://" + filePath;
            m_texturePath[mTexture] = url;
            WWW www = new WWW(url);
            yield return www;
            // The texture is read before Dispose releases the request.
            Texture2D tex = www.texture;
            www.Dispose();
            string latest;
            // The texture is applied only if the target still exists and this is its latest
            // request. Otherwise the downloaded texture is destroyed so it does not leak.
            if (mTexture != null && m_texturePath.TryGetValue(mTexture, out latest) && latest == url)
            {
                m_localTextures.Add(tex);
                ApplyTexture(mTexture, tex);
            }
            else
                UnityEngine.Object.Destroy(tex);
        }

        /// <summary>
        /// Removing the old texture from m_localTextures gates the Destroy. Each local texture is
        /// therefore destroyed once, and loader textures are left alone.
        /// </summary>
        private void ApplyTexture(UITexture target, Texture2D tex)
        {
            Texture old = target.mainTexture;
            target.mainTexture = tex;
            if (old != null && old != tex && m_localTextures.Remove(old))
                UnityEngine.Object.Destroy(old);
        }

        private void LoadTexture(UITexture bgTexture, string path)
        {
            // Recorded before the async call, so the callback can tell whether it is still the
            // latest request.
            m_texturePath[bgTexture] = path;
            TextureLoader.AsyncLoadTexture(path, delegate (UnityEngine.Object retObject)
            {
                Texture2D tmpTex = retObject as Texture2D;
                string latest;
                // A loaded texture that cannot be applied, because the target is gone or the asset
                // is not a Texture2D, or a newer request replaced it, is unloaded rather than kept.
                if (bgTexture != null && tmpTex != null && m_texturePath.TryGetValue(bgTexture, out latest) && latest == path)
                {
                    ApplyTexture(bgTexture, tmpTex);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tmpTex);
                }
            }, AssetLoadPriority.Middle);
        }

        /// <summary>
        /// Checks claim first, for any type. If the player's claim count for this tier id reaches
        /// m_claimNum, the result is Getted. If the id has no record, the count is 0, so a tier
        /// with m_claimNum 0 is Getted.
        /// </summary>
        public static ActivityState GetActivityState(Business curBusiness, OperationActivityType type)
        {
            if (m_curPlayerInfo == null)
                return ActivityState.CannotGet;
            
            {
                uint costValue = 0;
                if (m_curPlayerInfo.m_claimNum != null)
                {
                    // If several entries share the id, the last one wins.
                    m_curPlayerInfo.m_claimNum.ForEach(delegate (ActivityNum go)
                    {
                        if (go.m_id == curBusiness.m_id)
                        {
                            costValue = go.m_claimNum;
                        }
                    });
                }
                if (costValue >= curBusiness.m_claimNum)
                {
                    return ActivityState.Getted;
                }
            }

            if (type == OperationActivityType.CumulativeRecharge)
            {
                // Compares total recharged gold. For example, 500 against a tier of 300 gives
                // CanGet, and 200 gives CannotGet.
                if (m_curPlayerInfo.m_claimGold >= curBusiness.m_claimGold)
                {
                    return ActivityState.CanGet;
                }
                else
                {
                    return ActivityState.CannotGet;
                }
            }
            else if (type == OperationActivityType.RechargeRebate)
            {
                {
                    uint costValue = 0;
                    // Looks up consumption for the tier's coin type, with the last match winning.
                    // If there is no match, the value is 0 and only a zero threshold passes.
                    if (m_curPlayerInfo.m_claimConsume != null)
                    {
                        m_curPlayerInfo.m_claimConsume.ForEach(delegate (CoinConsume go)
                        {
                            if (go.m_coinType == curBusiness.m_claimConsumeType)
                            {
                                costValue = go.m_value;
                            }
                        });
                    }
                    if (costValue >= curBusiness.m_claimConsume)
                    {
                        return ActivityState.CanGet;
                    }
                }
                return ActivityState.CannotGet;
            }

            // Any other activity type counts as CannotGet.
            return ActivityState.CannotGet;
        }

        private void DivideInfo()
        {
            // New lists are made each call, so entries from an earlier update do not remain.
            m_curCanGetList = new List<OperationActivityInfo>();
            m_curCannotGetList = new List<OperationActivityInfo>();
            m_curGettedList = new List<OperationActivityInfo>();
            
            m_curInfoList.ForEach(delegate (OperationActivityInfo info)
            {
                ActivityState state = GetActivityState(info.business, m_curType);
                switch (state)
                {
                    case ActivityState.CanGet:
                        m_curCanGetList.Add(info);
                        break;
                    case ActivityState.CannotGet:
                        m_curCannotGetList.Add(info);
                        break;
                    case ActivityState.Getted:
                        m_curGettedList.Add(info);
                        break;
                }
            });

            m_curCanGetList.Sort(SortInfo);

            m_curCannotGetList.Sort(SortInfo);

            m_curGettedList.Sort(SortInfo);
        }

        private int SortInfo(OperationActivityInfo r1, OperationActivityInfo r2)
        {
            // Orders tiers by ascending business id within each state.
            return (int)(r1.business.m_id - r2.business.m_id);
        }

        /// <summary>
        /// listId is the row's position across all three state lists. It picks the row node and its
        /// background stripe.
        /// </summary>
        private void EveryNodeShow(OperationActivityInfo curInfo, int listId, ActivityState state)
        {
            Business curBusiness = curInfo.business;
            uint id = curBusiness.m_id;
            List<Item> itemList = curInfo.itemList;
            GameObject node = null;

            // Row n uses child n+1, so child 0 is never reused. For example, listId 0 uses child
            // 1, and a new row is cloned from the template only when that child does not exist.
            if ((listId + 1) < m_list.childCount)
            {
                node = m_list.GetChild(listId + 1).gameObject;
            }
            else
            {
                node = NGUITools.AddChild(m_list.gameObject, m_node.gameObject);
            }
            node.SetActive(true);
            // Showing BG on odd rows gives alternating stripes.
            node.transform.Find("BG").gameObject.SetActive(listId % 2 == 1);
            if (m_curType == OperationActivityType.CumulativeRecharge)
            {
                string progressText = "(" + m_curPlayerInfo.m_claimGold + "/" + curBusiness.m_claimGold + ")";
                // m_des is a format string taking the target as {0} and progress as {1}, for
                // example "(200/500)".
                node.transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text = string.Format(curBusiness.m_des, curBusiness.m_claimGold, progressText);
            }
            else if (m_curType == OperationActivityType.RechargeRebate)
            {
                string progressText;
                {
                    uint value = 0;
                    if (m_curPlayerInfo.m_claimConsume != null)
                    {
                        m_curPlayerInfo.m_claimConsume.ForEach(delegate (CoinConsume go)
                        {
                            if (go.m_coinType == curBusiness.m_claimConsumeType)
                            {
                                value = go.m_value;
                            }
                        });
                    }
                    progressText = "(" + value + "/" + curBusiness.m_claimConsume + ")";
                }
                node.transform.Find("LeftInfo/Describe").GetComponent<UILabel>().text = string.Format(curBusiness.m_des, curBusiness.m_claimConsume, progressText);
            }
            GameObject list = node.transform.Find("List").gameObject;
            // Item nodes are hidden, then reused at child i+1 or cloned. Items that AddItemList
            // skips leave their node hidden.
            PanelTool.HideAllChild(list.transform);
            for (int i = 0; i < itemList.Count; i++)
            {
                if (i + 1 < list.transform.childCount)
                {
                    AddItemList(list, itemList[i].itemId, itemList[i].itemNum, list.transform.GetChild(i + 1));
                }
                else
                {
                    AddItemList(list, itemList[i].itemId, itemList[i].itemNum);
                }
            }
            ResetGridOrScrollView(list.transform);
            // By what the code shows, the NotGet object is the claim button, shown only for
            // CanGet. The CanGet object is what is shown for CannotGet.
            UIButtonDefine canGetBtn = node.transform.Find("LeftInfo/NotGet").GetComponent<UIButtonDefine>();
            GameObject canGet = node.transform.Find("LeftInfo/CanGet").gameObject;
            GameObject hasGet = node.transform.Find("LeftInfo/Geted").gameObject;
            switch (state)
            {
                case ActivityState.CanGet:
                    hasGet.SetActive(false);
                    canGet.SetActive(false);
                    canGetBtn.gameObject.SetActive(true);
                    // The tier id rides on the listener so ClickGet can send it back.
                    UIEventListener.Get(canGetBtn.gameObject).parameter = id;
                    // Assigned with = rather than +=, so reused rows do not stack handlers.
                    UIEventListener.Get(canGetBtn.gameObject).onClick = ClickGet;
                    break;
                case ActivityState.CannotGet:
                    hasGet.SetActive(false);
                    canGet.SetActive(true);
                    canGetBtn.gameObject.SetActive(false);
                    break;
                case ActivityState.Getted:
                    hasGet.SetActive(true);
                    canGet.SetActive(false);
                    canGetBtn.gameObject.SetActive(false);
                    break;
            }
        }

        private void AddItemList(GameObject list, int itemId, int itemNum, Transform node = null)
        {
            // Zero id or count, or an id missing from Cfgitem, adds nothing.
            if (itemId == 0 || itemNum == 0)
                return;
            Database.Cfgitem item = Cfgitem.Get(itemId);
            if (item == null)
                return;
            Transform itemNode = node == null ? NGUITools.AddChild(list, m_itemNode.gameObject).transform : node;
            itemNode.gameObject.SetActive(true);
            UISprite icon = itemNode.Find("icon").GetComponent<UISprite>();
            UILabel countLabel = itemNode.Find("num").GetComponent<UILabel>();
            countLabel.text = itemNum.ToString();
            UIResourPath.SetAllIcon(ResourceType.Item, icon, item.iconPath.ToString());
            UISprite iconBg = itemNode.Find("iconBg").GetComponent<UISprite>();
            UIResourPath.SetQualityBgGrid(iconBg, item.quality);
            // Only the id is set. ClickItem reads this back to open the item tips.
            Goods.ItemInfo itemInfo = new Goods.ItemInfo();
            itemInfo.m_id = (uint)item.id;
            UICustomDataHolder.Get(iconBg.gameObject).data = itemInfo;
            UIEventListener.Get(iconBg.gameObject).onClick = ClickItem;
        }

        private void MainListShow()
        {
            // Rows are drawn in the order CanGet, CannotGet, Getted, with listId running on across
            // the three lists.
            int listId = 0;
            for (int i = 0; i < m_curCanGetList.Count; i++)
            {
                EveryNodeShow(m_curCanGetList[i], listId, ActivityState.CanGet);
                listId++;
            }
            for (int i = 0; i < m_curCannotGetList.Count; i++)
            {
                EveryNodeShow(m_curCannotGetList[i], listId, ActivityState.CannotGet);
                listId++;
            }
            for (int i = 0; i < m_curGettedList.Count; i++)
            {
                EveryNodeShow(m_curGettedList[i], listId, ActivityState.Getted);
                listId++;
            }

            ResetGridOrScrollView(m_list);
        }

        /// <summary>
        /// Either component may be missing, and each one present is refreshed.
        /// </summary>
        private void ResetGridOrScrollView(Transform list)
        {
            if (list == null)
            {
                return;
            }
            UIGrid grid = list.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }
            UIScrollView scrollView = list.GetComponent<UIScrollView>();
            if (scrollView != null)
            {
                scrollView.ResetPosition();
            }
        }

        void ClickItem(GameObject obj)
        {
            GoodsInfoBase goodInfo = UICustomDataHolder.Get(obj).data as GoodsInfoBase;
            if (goodInfo != null)
            {
                Singleton<BaseTips>.Instance.TipsPanelShow((int)goodInfo.m_id, obj, true, null, null, null, true);
            }
        }

        void OnRecharge(GameObject go)
        {
            RechargeData.RequstBuy("", TRechargeType.cash, true);
        }

        void ClickGet(GameObject obj)
        {
            // The parameter was stored as a uint tier id in EveryNodeShow and is unboxed here.
            if (UIEventListener.Get(obj) == null)
            {
                return;
            }
            Singleton<OperationActivityManager>.Instance.RequestGetGift((uint)UIEventListener.Get(obj).parameter);
        }

        void OnPlayerInfoChange(OperationActivityType type, GS2U_BusinessPlayerInfo info)
        {
            // Updates for other types, or before data has loaded, are ignored. A refresh redraws
            // over existing rows without hiding them first.
            if (type == m_curType && m_curInfoList != null)
            {
                m_curPlayerInfo = info;
                DivideInfo();
                MainListShow();
            }
        }
    }
}
