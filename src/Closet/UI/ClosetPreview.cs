/*
 * Builds the closet's preview screen: a left list of fashion sets and, for the selected set, a
 * right list of its pieces. It also fills labels with that set's attribute bonus, suit points and
 * optional special bonus, and shows the combined bonus of all owned sets separately. The
 * constructor starts a coroutine that fills the left list one entry per frame and auto-selects the
 * first entry. Selecting an entry restarts a second coroutine that fills the right list the same
 * way, and dresses the center model in the set. Close stops both coroutines, destroys every
 * spawned entry and re-shows the LevelUp node that construction hid; mManager, mClosetPanel,
 * mCareer and GetUIArea come from ClosetUIBase.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using Locale;
using Database;
using Closet.Model;

namespace Closet.UI
{
    /// <summary>
    /// Closet左侧 -- 预览界面
    /// </summary>
    class ClosetPreview : ClosetUIBase
    {
        /// <summary>
        /// Root of the total-bonus display; its "Label" child receives the sum computed in
        /// CollectAllWholeSetInfo.
        /// </summary>
        private GameObject mWholeAtt;
        private UILabel mAContent;
        private UILabel mBContent;
        private UILabel mCContent;
        /// <summary>
        /// Highlight child of the currently selected left entry, hidden again when another entry is
        /// picked so only one shows at a time.
        /// </summary>
        private GameObject mSelected;
        /// <summary>
        /// Highlight child of the selected right-hand piece, kept to the same one-at-a-time rule by
        /// SelectRight.
        /// </summary>
        private GameObject mSelectedRight;
        /// <summary>
        /// Template for right-hand piece entries; AddRightItem clones it under mItemGrid.
        /// </summary>
        private GameObject mItemTem;
        private UIGrid mItemGrid;
        /// <summary>
        /// Template for left-hand set entries; AddItem clones it under mGrid.
        /// </summary>
        private GameObject mItem;
        private UIGrid mGrid;
        /// <summary>
        /// Spawned left entries, destroyed when the list is rebuilt and on Close.
        /// </summary>
        private List<GameObject> mItemList = new List<GameObject>();
        /// <summary>
        /// Spawned right entries for the selected set, destroyed when another set is selected and
        /// on Close.
        /// </summary>
        private List<GameObject> mItemListPriview = new List<GameObject>();
        private Transform mNode;
        /// <summary>
        /// Coroutine building the left list, kept so Close can stop it part-way.
        /// </summary>
        private Coroutine mCoroutine;
        /// <summary>
        /// Coroutine building the right list; Select stops it before starting a new one so two
        /// fills never interleave.
        /// </summary>
        private Coroutine mCoroutineItem;
        private string STR_POINTSCORE = "";
        private string STR_BASEATTGOT = "";
        private string STR_SpecialATTGOT = "";
        private string STR_GOT = "";
        private string STR_DOSTH_GET = "";
        /// <summary>
        /// Invoked by Close with false.
        /// </summary>
        public Action<bool> CloseAction;

        public ClosetPreview(Transform node, Transform root)
            : base(node, root, eClosetUIType.CpPreview)
        {
            STR_POINTSCORE = Singleton<TextManager>.Instance.GetText(TextDef.closet_addscore2);
            STR_BASEATTGOT = Singleton<TextManager>.Instance.GetText(TextDef.closet_baseattgot);
            STR_GOT = Singleton<TextManager>.Instance.GetText(TextDef.closet_got);
            STR_DOSTH_GET = Singleton<TextManager>.Instance.GetText(TextDef.closet_dosth_get);
            mManager = ClosetManager.Instance;
            mNode = node;
            mNode.gameObject.SetActive(true);
            mItem = mNode.FindChild("CollectionList/Item").gameObject;
            mGrid = GameUtil.GetComponent<UIGrid>(mNode, "CollectionList");
            mItemGrid = GameUtil.GetComponent<UIGrid>(mNode, "ItemList");
            mItemTem = mNode.FindChild("ItemList/Item").gameObject;
            mAContent = GameUtil.GetComponent<UILabel>(mNode, "Label/A/content");
            mBContent = GameUtil.GetComponent<UILabel>(mNode, "Label/B/content");
            mWholeAtt = mNode.FindChild("WholeAtt").gameObject;
            // The backdrop sprite is stretched to the full UI screen size when present.
            var _back = GameUtil.GetComponent<UISprite>(node, "Back");
            if (_back != null)
            {
                _back.width = GameUtil.GetUIScreenWidth();
                _back.height = GameUtil.GetUIScreenHeight();
            }
            var closeBtn = GameUtil.GetComponent<Transform>(node, "Return/ReturnBtn");
            UIEventListener.Get(closeBtn.gameObject).onClick = go => 
            {
                Close();
            };
            if(mCoroutine != null) 
                Common.Root.coro.StopCoroutine(mCoroutine);
            // Entries are added over several frames, so the list and its first selection are not
            // ready when the constructor returns.
            mCoroutine = Common.Root.coro.StartCoroutine(this.RefrashSetList());
            CollectAllWholeSetInfo();
            mWholeAtt.SetActive(true);

            // Hidden while the preview is open; Close sets it active again.
            mClosetPanel.transform.FindChild("AnchorCenter/LevelUp").gameObject.SetActive(false);
        }

        //关闭预览界面
        public void Close()
        {
            mClosetPanel.transform.FindChild("AnchorCenter/LevelUp").gameObject.SetActive(true);
            mNode.gameObject.SetActive(false);
            if (CloseAction != null)
                CloseAction(false);
            // Both coroutines are stopped before their entries are destroyed so neither keeps
            // adding to a list being cleared.
            if (mCoroutine != null)
                Common.Root.coro.StopCoroutine(mCoroutine);
            if (mCoroutineItem != null)
                Common.Root.coro.StopCoroutine(mCoroutineItem);
            foreach (GameObject item in mItemList)
            {
                GameObject.Destroy(item);
            }
            mItemList.Clear();
            foreach (GameObject item in mItemListPriview)
            {
                GameObject.Destroy(item);
            }
            mItemListPriview.Clear();
        }

        //刷新左侧套装集合列表
        private IEnumerator RefrashSetList()
        {
            foreach (GameObject item in mItemList)
            {
                GameObject.Destroy(item);
            }
            mItemList.Clear();
            // Waiting one frame lets the deferred Destroy calls take effect before new entries are
            // added to the grid.
            yield return true;
            bool isFirst = true;
            var collList = new List<CfgfashionCollection>(mManager.AllFasionSetData.Keys);
            // Sorts sets by how many of their pieces the player owns, most first: a set with 3
            // owned pieces compared with one with 1 returns -1 and comes first. Equal counts
            // return 0, and List.Sort is unstable, so ties keep no guaranteed order.
            collList.Sort((itemA, itemB) =>
            {
                int _sumA = 0, _sumB = 0;
                mManager.AllFasionSetData[itemA].ForEach(data =>
                {
                    if (mManager.MyFasionData.ContainsKey(data))
                        ++_sumA;
                });
                mManager.AllFasionSetData[itemB].ForEach(data =>
                {
                    if (mManager.MyFasionData.ContainsKey(data))
                        ++_sumB;
                });
                if (_sumA == _sumB)
                {
                    return 0;
                }
                else if (_sumA < _sumB)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            });
            // One entry per frame; the grid is repositioned after each addition and only the first
            // entry is selected automatically.
            foreach (CfgfashionCollection itemCfg in collList)
            {
                var _item = AddItem(itemCfg);
                mGrid.Reposition();
                if (isFirst)
                {
                    Select(itemCfg, _item);
                    isFirst = !isFirst;
                }
                yield return true;
            }
        }

        //添加左侧套装集合
        private GameObject AddItem(CfgfashionCollection set)
        {
            GameObject item = GameObject.Instantiate(mItem) as GameObject;
            item.transform.SetParent(mGrid.transform);
            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.GetComponentInChildren<UILabel>().text = set.name;
            // The click handler captures this set and entry, so each button selects its own set.
            item.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate()
            {
                Select(set, item);
            }));
            mItemList.Add(item);
            return item;
        }

        //选择左侧套装集合
        private void Select(CfgfashionCollection set, GameObject item)
        {
            // A fill still running for the previous set is stopped and its pieces destroyed at
            // once, so they are gone before the new fill starts adding.
            if (mCoroutineItem != null)
            {
                Common.Root.coro.StopCoroutine(mCoroutineItem);
                foreach (GameObject piece in mItemListPriview)
                {
                    GameObject.DestroyImmediate(piece);
                }
            }
            mCoroutineItem = Common.Root.coro.StartCoroutine(this.RefrashItemList(mManager.AllFasionSetData[set]));
            var idList = new List<int>();
            // The piece ids go to the center area, which dresses the preview character in the
            // whole set.
            mManager.AllFasionSetData[set].ForEach(cfg => idList.Add(cfg.Id));

            //预览模式下面的人物实装
            GetUIArea<ClosetPanelCenter>().SetFashion(idList.ToArray());

            if (mSelected != null)
                mSelected.gameObject.SetActive(false);
            mSelected = item.transform.FindChild("Selected").gameObject;
            mSelected.SetActive(true);
            // GetAttadd returns a percentage, shown with one decimal in label A.
            var _att = GetAttadd(set);
            var _special = set.Extra_gain;
            mAContent.text = string.Format(STR_BASEATTGOT, _att.ToString("0.0"));
            mBContent.text = string.Format(STR_POINTSCORE, set.suitPoint);
            // Label C is shown only when the set has an extra gain; otherwise it is hidden and the
            // method ends.
            if (_special == null || _special.Length == 0)
            {
                mNode.FindChild("Label/C").gameObject.SetActive(false);
                return;
            }
            mNode.FindChild("Label/C").gameObject.SetActive(true);
            mCContent = GameUtil.GetComponent<UILabel>(mNode, "Label/C/content");
            STR_SpecialATTGOT = Singleton<TextManager>.Instance.GetText(TextDef.closet_Special);
            // Only the first row of Extra_gain is read: element 0 is the battle property id,
            // element 1 its value, element 2 a flag for how the value is shown.
            var _propCfg = CfgbattlePropInfo.Get((int)_special[0][0]);
            if (_propCfg != null)
            {
                string _prop;
                // A flag of 0 shows the value as a whole number, so 120 becomes "120"; any other
                // flag shows it times 100 as a percentage, so 0.05 becomes "5.0%".
                if (_special[0][2] == 0)
                {
                    _prop = ((int)_special[0][1]).ToString();
                    mCContent.text = string.Format(STR_SpecialATTGOT, _propCfg.desc, _prop);
                    return;
                }
                mCContent.text = string.Format(STR_SpecialATTGOT, _propCfg.desc, (_special[0][1] * 100).ToString("0.0") + "%");
            }
        }

        //刷新右侧套装属性列表
        private IEnumerator RefrashItemList(List<Cfgfashion> itemList)
        {
            foreach (GameObject item in mItemListPriview)
            {
                GameObject.Destroy(item);
            }
            mItemListPriview.Clear();
            yield return true;
            // ResetPosition on this scroll view after each addition keeps the view aligned as the
            // list grows.
            var scrollView = mItemGrid.GetComponent<UIScrollView>();
            bool isFirst = true;
            // As on the left, pieces are added one per frame and only the first one added is
            // highlighted.
            foreach (Cfgfashion cfg in itemList)
            {
                GameObject rightItem = AddRightItem(cfg);
                mItemListPriview.Add(rightItem);
                mItemGrid.Reposition();
                scrollView.ResetPosition();
                if (isFirst)
                {
                    SelectRight(rightItem);
                    isFirst = !isFirst;
                }
                yield return true;
            }
        }

        //添加右侧项
        private GameObject AddRightItem(Cfgfashion cfg)
        {
            // Icon holds one entry per career in the order Warrior, Magician, Bravo; any other
            // career keeps index 0.
            int _icon = cfg.Icon[0];
            switch (mCareer)
            {
                case Career.Warrior:
                    _icon = cfg.Icon[0];
                    break;
                case Career.Magician:
                    _icon = cfg.Icon[1];
                    break;
                case Career.Bravo:
                    _icon = cfg.Icon[2];
                    break;
            }
            // A piece counts as locked when the player does not own it.
            var isLock = !mManager.MyFasionData.ContainsKey(cfg);
            GameObject item = GameObject.Instantiate(mItemTem) as GameObject;
            item.SetActive(true);
            item.transform.SetParent(mItemGrid.transform);
            item.transform.localScale = Vector3.one;

            UIResourPath.SetAllIcon(ResourceType.Item, GameUtil.GetComponent<UISprite>(item, "Icon"), _icon.ToString());
            var _label = GameUtil.GetComponent<UILabel>(item, "label");
            // Owned pieces get the "got" text wrapped in an NGUI colour tag; locked ones get the
            // acquire text, tinted grey below.
            _label.text = isLock ? STR_DOSTH_GET : "[6fbf00]" + STR_GOT + "[-]";
            if (isLock)
            {
                _label.color = Color.grey;
            }
            // Clicking the label of a locked piece closes the preview and switches the closet to
            // that piece's fashion type via its SubType; clicking an owned piece's label does
            // nothing.
            UIEventListener.Get(_label.gameObject).onClick = go =>
            {
                if (isLock)
                {
                    Close();
                    mManager.SelectFashionType((eFashionType)cfg.SubType);
                }
            };

            var _nameLabel = GameUtil.GetComponent<UILabel>(item, "Name");
            _nameLabel.text = cfg.fashion;
            // Locked names turn grey; owned names keep the template colour.
            _nameLabel.color = isLock ? Color.grey : _nameLabel.color;

            UIEventListener.Get(item.transform.FindChild("Btn").gameObject).onClick = delegate(GameObject go)
            {
                SelectRight(item);
            };
            return item;
        }

        //选择右侧属性列表
        private void SelectRight(GameObject item)
        {
            if (mSelectedRight != null)
                mSelectedRight.gameObject.SetActive(false);
            mSelectedRight = item.transform.FindChild("Selected").gameObject;
            mSelectedRight.SetActive(true);
        }

        //总加成
        private void CollectAllWholeSetInfo()
        {
            // Adds up the percentage bonus of each set that HavedThis reports as owned; owned sets
            // worth 2.5 and 1.0 show "3.5".
            float att = 0;
            foreach (KeyValuePair<Database.CfgfashionCollection, List<Database.Cfgfashion>> item in mManager.AllFasionSetData)
            {
                if (mManager.HavedThis(item.Key))
                {
                    att += GetAttadd(item.Key);
                }
            }
            GameUtil.GetComponent<UILabel>(mWholeAtt, "Label").text = string.Format(STR_BASEATTGOT, att.ToString("0.0"));
        }

        //获取基础属性加成
        private float GetAttadd(CfgfashionCollection set)
        {
            // Each career reads its own table from the set: Warrior uses Paladin, Magician uses
            // Wizard, Bravo uses Assassin.
            float[][] aa = null;
            switch (mCareer)
            {
                case Career.Warrior:
                    aa = set.Paladin;
                    break;
                case Career.Magician:
                    aa = set.Wizard;
                    break;
                case Career.Bravo:
                    aa = set.Assassin;
                    break;
            }
            // Only element [0][1] is used, times 100, so 0.025 becomes 2.5; careers outside the
            // switch or a null table give 0.
            if (aa != null)
            {
                return aa[0][1] * 100;
            }
            return 0;
        }
    }
}
