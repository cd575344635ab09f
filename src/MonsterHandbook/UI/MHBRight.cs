/*
 * Builds the right-hand list of the monster handbook: the monsters of each collection in
 * mManager.AllMonsterCollection, grouped under a header that shows a reward count. A popup either
 * shows every collection or filters to one. Choosing an option stores its index and runs
 * RefrashNode as a coroutine. The coroutine destroys the old nodes, clears the lookup dictionaries
 * and rebuilds, yielding between steps so the work is spread over frames. The dictionaries let the
 * manager's UnLockEvent and CanUnLockEvent handlers update single items and header counts without
 * a rebuild. Selecting an item refreshes the two left-side areas and moves the highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MonsterHandbook.Model;
using Database;

namespace MonsterHandbook.UI
{
    class MHBRight : MHBUIBase
    {
        /// <summary>
        /// Header format: collection name, count from GetMyMonsterBookRewardCount, and total
        /// monsters, for example "Forest(3/10)".
        /// </summary>
        private readonly string STR_HEAD = "{0}({1}/{2})";
        private readonly string STR_WHOLEMAP = Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.orphans_strings_17);

        /// <summary>
        /// 0 means all collections. A value n above 0 means the nth collection in enumeration
        /// order, which lines up with the popup because its item 0 is the whole-map entry.
        /// </summary>
        private int mCurrentIndex = 0;
        /// <summary>
        /// Header labels per collection, kept so the counts can be rewritten after an unlock.
        /// </summary>
        private Dictionary<Cfgmapsetting, UILabel>  mNodeHeadDic = new Dictionary<Cfgmapsetting, UILabel>();
        /// <summary>
        /// Built items keyed by config object for the unlock handler. Add throws if the same config
        /// appears twice in one rebuild.
        /// </summary>
        private Dictionary<Cfgmonster_file, GameObject> mNodeDic = new Dictionary<Cfgmonster_file, GameObject>();
        /// <summary>
        /// Built items keyed by monster id for the can-unlock handler.
        /// </summary>
        private Dictionary<int, GameObject> mTransNode = new Dictionary<int, GameObject>();
        private PopupList mPopupList = null;
        private UILabel mPopupListSelectLabel = null;
        private GameObject mSelectItem = null;
        private GameObject mChildNode = null;
        private GameObject mNodeTem = null;
        private Transform mNodeParent = null;
        /// <summary>
        /// Tint given to the icons of monsters that have no book entry; MManager_CanUnLockEvent
        /// sets the color back to white.
        /// </summary>
        private Color mTintColor = new Color(233.0f / 255.0f, 186.0f / 255.0f, 133.0f / 255.0f);
        /// <summary>
        /// Every collection node instantiated by the last rebuild, destroyed at the start of the
        /// next one.
        /// </summary>
        private List<GameObject> mNodeList = new List<GameObject>();
        public MHBRight(Transform node, Transform root)
            : base(node, root, eMHBUIType.Right)
        {
            mNodeParent = GameUtil.GetComponent<Transform>(node, "AllMonsterBook");
            mNodeTem = node.FindChild("AllMonsterBook/Node").gameObject;
            mPopupList = node.FindChild("Plot/Name/Bg").gameObject.AddComponent<PopupList>();
            mPopupListSelectLabel = GameUtil.GetComponent<UILabel>(node, "Plot/Name/Bg/SelectedSceneName");
            PopupList();
            // Release removes both handlers so they stop touching this area's widgets.
            mManager.UnLockEvent += MManager_UnLockEvent;
            mManager.CanUnLockEvent += MManager_CanUnLockEvent;
            mManager.GetNewMap();
        }

        protected override void Release()
        {
            base.Release();
            mManager.UnLockEvent -= MManager_UnLockEvent;
            mManager.CanUnLockEvent -= MManager_CanUnLockEvent;
        }


        IEnumerator RefrashNode()
        {
            bool bfirst = true;
            Transform lastLocationItem = null;
            UIGrid lastGrid = null;
            // The scroll view is reset so the rebuilt content starts from its initial position.
            mNodeParent.GetComponent<UIScrollView>().ResetPosition();
            foreach (var node in mNodeList)
            {
                UnityEngine.Object.Destroy(node);
            }
            mNodeList.Clear();

            if (mChildNode != null)
            {
                UnityEngine.Object.Destroy(mChildNode);
            }
            mNodeDic.Clear();
            mNodeHeadDic.Clear();
            mTransNode.Clear();
            int index = 0;
            foreach (var data in mManager.AllMonsterCollection)
            {
                // Filtering: index counts the collections and only the one matching mCurrentIndex
                // is built. For example, with mCurrentIndex 2 the first collection is skipped, the
                // second is built, and the loop then breaks further down.
                if (mCurrentIndex != 0)
                {
                    index++;
                    if (index != mCurrentIndex)
                    {
                        continue;
                    }

                }
                var node = UnityEngine.Object.Instantiate<GameObject>(mNodeTem);
                mNodeList.Add(node);
                node.transform.SetParent(mNodeParent.transform);
                node.SetActive(true);
                node.transform.localScale = Vector3.one;
                mChildNode = node;
                // The first node takes the template's position. Each later node is placed 100
                // units below the last item of the previous grid, with that item's position
                // converted into mNodeParent's local space.
                if (lastLocationItem == null)
                {
                    node.transform.localPosition = mNodeTem.transform.localPosition;
                }
                else if (lastGrid != null)
                {
                    // The item is copied to a local because lastLocationItem keeps changing after
                    // this closure is created.
                    var prevItem = lastLocationItem;
                    Action act = () =>
                    {
                        var pos = mNodeParent.transform.worldToLocalMatrix.MultiplyPoint(prevItem.parent.TransformPoint(prevItem.localPosition));
                        node.transform.localPosition = new Vector3(mNodeTem.transform.localPosition.x, pos.y - 100f, 0);
                    };
                    act();
                    // The placement reruns whenever the previous grid repositions, so this node
                    // stays below it as that grid changes.
                    lastGrid.onReposition = act.Invoke;
                }
                var heaeTitleLab = GameUtil.GetComponent<UILabel>(node, "NodeHead/Label");
                heaeTitleLab.text = string.Format(STR_HEAD, data.Key.show_name, mManager.GetMyMonsterBookRewardCount(data.Value), data.Value.Count);
                mNodeHeadDic.Add(data.Key, heaeTitleLab);

                UIEventListener.Get(node.transform.FindChild("NodeHead/btn").gameObject).onClick = (go) =>
                {
                    GetUIArea<MHBRewardProcess>().Open(data.Key);
                };
                // Yielding here lets the header appear before its items are built.
                yield return true;
                var grid = GameUtil.GetComponent<UIGrid>(node, "NodeBody");
                var temItem = node.transform.FindChild("NodeBody/item").gameObject;
                foreach (var monsterFile in data.Value)
                {
                    var go = UnityEngine.Object.Instantiate<GameObject>(temItem);
                    go.transform.SetParent(grid.transform);
                    go.SetActive(true);
                    go.transform.localScale = Vector3.one;
                    mNodeDic.Add(monsterFile, go);
                    var cfg = Database.Cfgmonster.Get(monsterFile.monster_id);
                    var logo = GameUtil.GetComponent<UISpriteEx>(go, "logo");
                    // "Monster_0" is used for MonsterType 0 and "Monster_2" for any other type.
                    logo.spriteName = "Monster_" + ((cfg.MonsterType == 0) ? 0 : 2);
                    var icon = GameUtil.GetComponent<UISpriteEx>(go, "icon");
                    icon.spriteName = "m_" + Database.Cfgmonster.Get(monsterFile.monster_id).Icon;
                    var book = mManager.GetMonsterBook(monsterFile.monster_id);
                    if (book == null)
                    {
                        icon.TintColor(mTintColor);
                    }
                    var add = GameUtil.GetComponent<UISprite>(go, "add");
                    // The add button shows only when a book exists and is not yet unlocked; it
                    // stays hidden when there is no book.
                    var isLock = (book == null ? false : !book.m_isUnlock);
                    add.gameObject.SetActive(isLock);
                    // The unlock itself is requested from the manager; the widgets change only
                    // when UnLockEvent arrives.
                    UIEventListener.Get(add.gameObject).onClick = (sender) =>
                     {
                     GetUIArea<MHBUnlockTips>().Open(monsterFile);
                         mManager.UnLock(monsterFile.monster_id);
                     };
                    UIEventListener.Get(go.transform.FindChild("btn").gameObject).onClick = (sender) =>
                    {
                        OnSelectItem(monsterFile, go);
                    };
                if (mManager.GetMonsterBook(monsterFile.monster_id) != null)
                    {
                    go.transform.FindChild("unlock").gameObject.SetActive(mManager.GetMonsterBook(monsterFile.monster_id).m_isReward);
                    }
                    // Repositioning after each item keeps lastLocationItem's position current for
                    // placing the next collection node.
                    grid.Reposition();
                    lastLocationItem = go.transform;
                    mTransNode.Add(monsterFile.monster_id, go);
                    // The first item built after each rebuild is selected, so the left areas show
                    // a monster.
                    if (bfirst)
                    {
                        OnSelectItem(monsterFile, go);
                        bfirst = !bfirst;
                    }
                    yield return true;
                }
                lastGrid = grid;
                if (mCurrentIndex != 0)
                {
                    if (index == mCurrentIndex)
                    {
                        break;
                    }
                }
            }
            yield return true;
        }

        private void OnSelectItem(Cfgmonster_file cfg, GameObject item)
        {
            GetUIArea<MHBLeftUpward>().RefrashInfo(cfg);
            GetUIArea<MHBLeftBotton>().RefrashInfo(cfg);
            // Only one "select" highlight is visible at a time; the previous one is turned off
            // first.
            if (mSelectItem != null)
            {
                mSelectItem.SetActive(false);
            }
            mSelectItem = item.transform.FindChild("select").gameObject;
            mSelectItem.SetActive(true);
        }

        private void MManager_UnLockEvent(int id)
        {
            var cfg = Cfgmonster_file.Get(id);
            if (cfg == null)
            {
                return;
            }
            // This monster's item may be missing from the current, possibly filtered, list.
            GameObject item;
            if (mNodeDic.TryGetValue(cfg, out item) && item != null)
            {
                OnSelectItem(cfg, item);
                var add = GameUtil.GetComponent<UISprite>(item, "add");
                add.gameObject.SetActive(false);
            }

            // Every header is recounted, because the unlocked monster's collection is not looked
            // up here.
            foreach (var head in mNodeHeadDic)
            {
                var mapset = mManager.GetMonsterCollect(head.Key);
                head.Value.text = string.Format(STR_HEAD, head.Key.show_name, mManager.GetMyMonsterBookRewardCount(mapset), mapset.Count);
            }
        }

        private void MManager_CanUnLockEvent(int id)
        {
            // Ids without a built item, such as monsters filtered out by the popup, are ignored.
            if (mTransNode.ContainsKey(id))
            {
                var item = mTransNode[id];
                var icon = GameUtil.GetComponent<UISpriteEx>(item, "icon");
                icon.SetNormal();
                icon.color = Color.white;
                var add = GameUtil.GetComponent<UISprite>(item, "add");
                add.gameObject.SetActive(true);
            }
        }

        private void PopupList()
        {
            mPopupList.expanding = global::PopupList.Expanding.Down;
            mPopupList.offset = 13;
            mPopupList.items = new List<string>();
            mPopupList.items.Clear();
            // The whole-map entry goes first so popup indexes match the mCurrentIndex convention.
            mPopupList.items.Add(STR_WHOLEMAP);
            foreach (var item in mManager.AllMonsterCollection)
            {
                mPopupList.items.Add(item.Key.show_name);
            }
            mPopupList.changed += (index, option) =>
            {
                mCurrentIndex = index;
                mPopupListSelectLabel.text = mPopupList.items[mCurrentIndex];
                // Each change starts a full rebuild through AsynCoroutine under the key
                // "MHBRight".
                AsynCoroutine("MHBRight", RefrashNode());
            };
            mPopupList.SetOptions(mPopupList.items, global::PopupList.Expanding.Down, null, 0, true);
            mPopupList.value = 0;
            Transform popupListButton = mRoot.transform.FindChild("Plot/Name/Btn");
            // The separate Btn child opens the popup's options.
            UIEventListener.Get(popupListButton.gameObject).onClick = mPopupList.OnOption;
        }
    }

}
