/*
 * Builds two reward tables from global config: tiers with a start–end range ("darkness_gift") and
 * tiers with a single value ("darkness_basicgift"). Each tier's pack ID is resolved through the
 * item config's useParam1 and then through the drop table into a list of items. DisplayGift lays
 * these items out as clickable icons that open item tips. Tier rows are cloned from a template per
 * section once, from OnUIResLoaded. OnStart loads the background texture asynchronously.
 */
using System.Collections.Generic;
using UnityEngine;
using Locale;
using Network.Messages;
using Common;
using PelnoTra;
namespace DarkLand
{
    public class DarkLandRewardPanel : UIScene
    {
        private UnityEngine.Object m_itemNode;
        private GameObject m_curSelectedGift;
        /// <summary>
        /// Container and template row for the first section; the next pair serves the second
        /// section.
        /// </summary>
        private Transform m_list;
        private Transform m_node;
        private Transform m_listOther;
        private Transform m_nodeOther;

        private List<RewardNode> RewardList = new List<RewardNode>();
        private List<RewardNode> RewardListOther = new List<RewardNode>();

        /// <summary>
        /// One reward tier. End is only filled for the first section. RewardItemPackID starts as
        /// the config value and may be replaced by the item's useParam1 before drops are looked up.
        /// </summary>
        public class RewardNode
        {
            public int Start;
            public int End;
            public int RewardItemPackID;
            public List<PveItem> ItemInfo = new List<PveItem>();
        }


        public static DarkLandRewardPanel Open()
        {
            DarkLandRewardPanel uiScene =
                Common.UIManager.Instance.FindUISceneByType<DarkLandRewardPanel>(false);
            if (uiScene == null)
            {
                uiScene = Common.UIManager.Instance.OpenScene<DarkLandRewardPanel>(@"UI/Panel/DarkLand/DarkLandRewardPanel");
            }
            else
            {
                uiScene.gameObject.SetActive(true);
            }

            return uiScene;
        }

        /// <summary>
        /// Scans the drop table in order and appends every row whose dropId matches and whose
        /// dropType is not 2, using min as the count. Once a match has been added, the first
        /// non-matching row ends the scan, so the matching rows are expected to be contiguous. For
        /// rows with ids [5, 7, 7, 9] and itemID 7, both 7s are added and the scan stops at 9. If
        /// the only matches have type 2, nothing is added and the scan runs to the end.
        /// </summary>
        public static void GetDropItemInfo(ref List<PveItem> itemInfo, int itemID)
        {
            var data = Database.Cfgdrop.GetAll();
            bool find = false;
            for (int i = 0; i < data.Length; i++)
            {
                Database.Cfgdrop info = data[i];
                if (info.dropId == itemID)
                {
                    if (info.dropType != 2)
                    {
                        find = true;
                        PveItem item = new PveItem();
                        item.m_id = (short)info.dataId;
                        item.m_num = (short)info.min;
                        itemInfo.Add(item);
                    }
                }
                else
                {
                    if (find)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lookups must finish before the two display calls, which use m_node, m_list and their
        /// "Other" counterparts.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            UIEventListener.Get(rootTransform.Find(@"Anchor/ButtonClose").gameObject).onClick = OnClose;
            m_list = rootTransform.Find("Anchor/Reward1/List");
            m_node = rootTransform.Find("Anchor/Reward1/0");

            m_listOther = rootTransform.Find("Anchor/Reward2/List");
            m_nodeOther = rootTransform.Find("Anchor/Reward2/0");

            m_itemNode = Res.ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>("UI/Panel/PlayerInfoPanel/GoodsNode", null);
            (m_itemNode as GameObject).AddComponent<GoodsNodeInfo>();
            DisplayReward1List();
            DisplayReward2List();
        }

        /// <summary>
        /// Destroys the item icons inside each tier row and then the row itself. The loops stop
        /// before child index 0, so the first child of each list is not destroyed here.
        /// </summary>
        protected override void OnPreDestroy()
        {
            for (int i = m_list.childCount - 1; i > 0; i--)
            {
                Transform child = m_list.GetChild(i);
                Transform Items = child.Find("Items");
                for (int n = Items.childCount - 1; n >= 0; n--)
                {
                    Destroy(Items.GetChild(n).gameObject);
                }
                Destroy(child.gameObject);
            }

            for (int i = m_listOther.childCount - 1; i > 0; i--)
            {
                Transform child = m_listOther.GetChild(i);
                Transform Items = child.Find("Items");
                for (int n = Items.childCount - 1; n >= 0; n--)
                {
                    Destroy(Items.GetChild(n).gameObject);
                }
                Destroy(child.gameObject);
            }
        }

       /// <summary>
       /// The callback can run after the panel is gone. `this != null` uses Unity's
       /// destroyed-object check, and in that case the loaded texture is unloaded instead of being
       /// kept.
       /// </summary>
       protected override void OnStart()
       {
           base.OnStart();
           TextureLoader.AsyncLoadTexture(
               "Textures/UI/Mount_bak",
               (UnityEngine.Object  retObject) =>
               {
                   Texture2D objTexture = retObject as Texture2D;
                   if (objTexture != null)
                   {
                       if (m_dynaUsedTextures != null && this != null && rootTransform != null)
                       {
                           m_dynaUsedTextures.Add(objTexture);

                           Transform textureTransform = rootTransform.FindChild("Anchor/Static/Texture");
                           if (textureTransform != null)
                           {
                               UITexture uiTexture = textureTransform.GetComponent<UITexture>();
                               if (uiTexture != null)
                               {
                                   uiTexture.mainTexture = objTexture;
                               }
                           }
                       }
                       else
                       {
                           TextureLoader.UnloadTexture(ref objTexture);
                       }
                   }
               });
       }

        private void OnClose(GameObject go)
        {
            Common.UIManager.Instance.CloseScene(this);
        }

        /// <summary>
        /// Creates an icon per item with a config entry; items without one are skipped and consume
        /// no position. The remaining loop destroys the list's children from position index onward.
        /// </summary>
        private void DisplayGift(List<PveItem> items, Transform list)
        {
            int index = 0;
            for (int i = 0; i < items.Count; i++)
            {
                PveItem item = items[i];
                Database.Cfgitem info = Database.Cfgitem.GetFromDict(item.m_id);
                if (info != null)
                {
                    Goods.ItemInfo itemInfo = new Goods.ItemInfo();
                    itemInfo.isBind = false;
                    itemInfo.m_id = (uint)item.m_id;
                    itemInfo.m_count = (uint)item.m_num;

                    Transform trans = null;

                    GameObject itemGo = null;
                    if (item.m_id < 30000)
                    {
                        itemGo = ItemSet.SetItem(list.gameObject, itemInfo, false);
                    }
                    else
                    {
                        itemGo = ItemSet.SetItem(list.gameObject, itemInfo, false);
                    }
                    trans = itemGo.transform;

                    trans.name = index.ToString();
                    trans.parent = list;
                    trans.localScale = Vector3.one;
                    // Icons are spaced 85 units apart, so the third placed icon (index 2) sits at
                    // x = 170.
                    trans.localPosition = new Vector3(index * 85, 0, 0);
                    var collider = itemGo.RequireComponent<BoxCollider>();
                    collider.size = new Vector3(85, 85, 0);

                    // The item info is stored on the icon so OnSelectedGift can read it back from
                    // the clicked object.
                    UICustomDataHolder.Get(trans.gameObject).data = itemInfo;

                    UIEventListener.Get(trans.gameObject).onClick = OnSelectedGift;
                    index++;
                }
            }

            for (int i = list.childCount - 1, max = System.Math.Max(index, 0); i >= max; --i)
            {
                GameObject.Destroy(list.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Opens the item tip for the clicked icon, using the info stored by DisplayGift.
        /// </summary>
        private void OnSelectedGift(GameObject go)
        {
            Goods.ItemInfo info = UICustomDataHolder.Get(go).data as Goods.ItemInfo;
            if (info != null)
            {
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)info.m_id, go);
            }

        }
        /// <summary>
        /// Rows need at least three ints (start, end, pack ID); shorter or null rows are skipped. A
        /// row such as [1, 10, pack] produces a label formatted with 1 and 10.
        /// </summary>
        private void DisplayReward1List()
        {
            //显示第一部分
            RewardList.Clear();
            int[][] rewards = Database.Cfgglobalsetup.GetIntArray_2d("darkness_gift");
            if (rewards != null)
            {
                for (int i = 0, iMx = rewards.Length; i < iMx; ++i)
                {
                    if (rewards[i] != null && rewards[i].Length >= 3)
                    {
                        RewardNode node = new RewardNode();
                        node.Start = rewards[i][0];
                        node.End = rewards[i][1];
                        node.RewardItemPackID = rewards[i][2];

                        Database.Cfgitem cfgitem = Database.Cfgitem.GetFromDict(node.RewardItemPackID);
                        if (cfgitem != null)
                        {
                            node.RewardItemPackID = cfgitem.useParam1;
                        }

                        GetDropItemInfo(ref node.ItemInfo, node.RewardItemPackID);
                        RewardList.Add(node);
                    }
                }
            }

            int index = 0;

            // The template is hidden, and each clone is explicitly activated below.
            m_node.gameObject.SetActive(false);
            for (int i = 0; i < RewardList.Count; i++)
            {
                RewardNode node = RewardList[i];
                Transform trans = null;
                // A new row is cloned for every tier with no reuse, so this method is meant to run
                // once per panel instance, as it does from OnUIResLoaded.
                GameObject itemGo = UnityEngine.GameObject.Instantiate(m_node.gameObject) as GameObject;
                trans = itemGo.transform;

                trans.name = index.ToString();
                trans.parent = m_list;
                trans.localScale = Vector3.one;
                trans.gameObject.SetActive(true);
                trans.Find("Name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(TextDef.darkLandRankDes), node.Start, node.End);
                DisplayGift(node.ItemInfo, trans.Find("Items"));
                ++index;
            }
            // The grid is optional; without it the rows keep their cloned positions.
            UIGrid grid = m_list.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }

        }
        /// <summary>
        /// Same flow as the first section, but rows need only two ints (value, pack ID) and the
        /// label is formatted with Start alone.
        /// </summary>
        private void DisplayReward2List()
        {
            //显示第二部分
            RewardListOther.Clear();
            int[][] rewards = Database.Cfgglobalsetup.GetIntArray_2d("darkness_basicgift");
            if (rewards != null)
            {
                if (rewards != null)
                {
                    for (int i = 0, iMx = rewards.Length; i < iMx; ++i)
                    {
                        if (rewards[i] != null && rewards[i].Length >= 2)
                        {
                            RewardNode node = new RewardNode();
                            node.Start = rewards[i][0];
                            node.RewardItemPackID = rewards[i][1];

                            Database.Cfgitem cfgitem = Database.Cfgitem.GetFromDict(node.RewardItemPackID);
                            if (cfgitem != null)
                            {
                                node.RewardItemPackID = cfgitem.useParam1;
                            }

                            GetDropItemInfo(ref node.ItemInfo, node.RewardItemPackID);
                            RewardListOther.Add(node);
                        }
                    }
                }
            }

            int index = 0;

            m_nodeOther.gameObject.SetActive(false);
            for (int i = 0; i < RewardListOther.Count; i++)
            {
                RewardNode node = RewardListOther[i];
                Transform trans = null;
                GameObject itemGo = UnityEngine.GameObject.Instantiate(m_nodeOther.gameObject) as GameObject;
                trans = itemGo.transform;

                trans.name = index.ToString();
                trans.parent = m_listOther;
                trans.localScale = Vector3.one;
                trans.gameObject.SetActive(true);
                trans.Find("Name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(TextDef.darkLandReward), node.Start);
                DisplayGift(node.ItemInfo, trans.Find("Items"));
                ++index;
            }
            UIGrid grid = m_listOther.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }

        }
    }
}
