/*
 * Runs the right-hand closet panel: a grid of fashion tiles for one fashion type, a row of
 * duration toggles for the chosen tile, the cost and condition of buying it, and dress, undress
 * and unlock buttons. When the manager's selected type changes, a coroutine destroys the old
 * tiles, sorts that type's configs, moves the worn one to the front and builds one tile per frame.
 * It then selects either a pending open id or the current item. Turning a duration toggle on
 * resets mIsOK, and SetConsume and SetCondional each AND their result into it before
 * RefrashUnlockState uses it to enable the unlock button. Operate results from the manager update
 * tile badges and buttons, and Release removes both manager handlers.
 */
namespace Closet.UI {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    internal class ClosetPanelRight : ClosetUIBase {
        /// <summary>
        /// Per-frame callback run by Update. It is set only when an owned timed item has a timed
        /// toggle on, to refresh the remaining-time label, and it is cleared by OnSelectItem and
        /// RefrashUnlockState.
        /// </summary>
        private Action mRefrashTime;
        private Database.Cfgfashion mCurrentItem;
        /// <summary>
        /// Duration of the toggle last turned on, in days, with 0 meaning forever. The unlock click
        /// buys only if this value is one of the current item's timeLimit entries.
        /// </summary>
        private uint mCurItemTime;
        /// <summary>
        /// Handle of the running build coroutine, kept so that a new type change can stop it before
        /// starting another.
        /// </summary>
        private Coroutine mCoroutine;
        /// <summary>
        /// Last duration toggle created. While its local x is not 0, Update keeps flagging the time
        /// grid for repositioning.
        /// </summary>
        private GameObject mFirstTimeItem;
        private UILabel mTimeLabel;

        private List<UIToggle> mTimeItemList = new List<UIToggle>();

        /// <summary>
        /// One tile per config, rebuilt by the coroutine. OnSelectItem indexes it with the current
        /// item, so that item must have a tile.
        /// </summary>
        private Dictionary<Database.Cfgfashion, GameObject> mItemDic = new Dictionary<Database.Cfgfashion, GameObject>();

        private GameObject mUnlockLabel;
        private GameObject mBtnList;
        private GameObject mDressBtn;
        private GameObject mUndressBtn;
        private GameObject mUnlockBtn;

        private GameObject mContional;
        /// <summary>
        /// Highlight of the previously selected tile, hidden when another tile is selected.
        /// </summary>
        private GameObject mSelected;

        private UIGrid mTimeGrid;
        private Transform mTimeItem;
        private GameObject mTimeLimit;

        private UIGrid mItemGrid;

        /// <summary>
        /// Result of the last cost and condition checks. It starts true, is reset to true on each
        /// toggle, and gates both the buy call and the look of the unlock button.
        /// </summary>
        bool mIsOK = true;

        /// <summary>
        /// Localized templates filled in the constructor; STR_ADDPOINTS is used as a format string
        /// with the fashion point value.
        /// </summary>
        private string STR_ADDPOINTS = "";
        private string STR_DAY = "";
        private string STR_FOREVER = "";
        private string STR_CONSUME = "";

        private Transform mNode;

        /// <summary>
        /// Looks up child nodes by fixed paths, so the prefab must contain all of them. Dress and
        /// undress share OnClick, which tells them apart by object name. The two manager
        /// subscriptions made here are removed in Release.
        /// </summary>
        public ClosetPanelRight(Transform node, Transform root) : base(node, root, eClosetUIType.CpRight) {
            STR_ADDPOINTS = Locale.TextManager.Instance.GetText(Locale.TextDef.closet_addscore1);
            STR_DAY = Locale.TextManager.Instance.GetText(Locale.TextDef.closet_day);
            STR_FOREVER = Locale.TextManager.Instance.GetText(Locale.TextDef.buff_eternal);
            STR_CONSUME = Locale.TextManager.Instance.GetText(Locale.TextDef.closet_consume);

            this.mNode = node;
			this.mItemGrid = node.FindChild("Panel/ItemGrid").GetComponent<UIGrid>();
			this.mTimeGrid = node.FindChild("TimeLimit/Grid").GetComponent<UIGrid>();
			this.mTimeItem = node.FindChild("TimeLimit/Grid/Item");
			this.mTimeLimit = node.FindChild("TimeLimit").gameObject;
			this.mUnlockLabel = node.FindChild("Unlocklabel").gameObject;
			this.mBtnList = node.FindChild("Btn").gameObject;
			this.mDressBtn = node.FindChild("Btn/Dress").gameObject;
			this.mUndressBtn = node.FindChild("Btn/Undress").gameObject;
			this.mContional = node.FindChild("Conditional").gameObject;
			this.mUnlockBtn = node.FindChild("UnLock").gameObject;
			this.mTimeLabel = GameUtil.GetComponent<UILabel>(this.mNode, "Time");

			UIEventListener.Get(this.mDressBtn).onClick = this.OnClick;
			UIEventListener.Get(this.mUndressBtn).onClick = this.OnClick;
			// Buys only when a current item exists, the chosen duration appears in its timeLimit
			// list and the last checks passed. A duration that is not in the list does nothing.
			UIEventListener.Get(node.FindChild("UnLock").gameObject).onClick = delegate(GameObject go) {
				if (this.mCurrentItem != null) {
					foreach (int timeLimit in this.mCurrentItem.timeLimit) {
						if (this.mCurItemTime == timeLimit) {
							if (this.mIsOK) {
								this.mManager.BuyFashion(this.mCurrentItem, this.mCurItemTime);
							}
							break;
						}
					}
				}
			};
            // 增加对_SelectFashionType的监听
            mManager.SelectFashionTypeChangeEvent += RefrashGrid;

            mManager.FashionOperateResultEvent += MManager_FashionOperateResultEvent;
		}

        /// <summary>
        /// Removes the two handlers added in the constructor, so the manager no longer calls into
        /// this panel.
        /// </summary>
        protected override void Release() {
            mManager.FashionOperateResultEvent -= MManager_FashionOperateResultEvent;

            mManager.SelectFashionTypeChangeEvent -= RefrashGrid;
        }

        public override void Update() {
            if (mRefrashTime != null)
                mRefrashTime();

            // A new toggle is placed at local position zero, so a nonzero x here means the grid
            // has moved it, and repositioning is requested again every frame while that holds.
            if (mFirstTimeItem != null && mFirstTimeItem.transform.localPosition.x != 0)
                mTimeGrid.repositionNow = true;
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void RefrashGrid(Model.eFashionType type) {
            // Stops the previous build first, so two coroutines never add tiles to mItemDic
            // together; Dictionary.Add would throw on a second tile for the same config.
            if (mCoroutine != null) {
                Common.Root.coro.StopCoroutine(mCoroutine);
            }
            mCoroutine = Common.Root.coro.StartCoroutine(Closet.UI.ClosetPanelRight.RefrashGrid_Coro(this, type));
        }

        /// <summary>
        /// Static, so it receives the panel explicitly. It yields after each tile, spreading
        /// creation over frames, and finishes by selecting an item and optionally scrolling to it.
        /// </summary>
        static IEnumerator RefrashGrid_Coro(ClosetPanelRight _this, Model.eFashionType type) {
            if (_this.mRoot == null) {
                yield return true;
            }
            // Destroys the previous type's tiles and clears the map before yielding a frame, so
            // the grid is empty when building starts.
            if (_this.mItemDic != null) {
                // 删除子项
                foreach (var child in _this.mItemDic) {
                    GameObject.Destroy(child.Value);
                }
                _this.mItemDic.Clear();
            }
            yield return true;
            // Re-reads the local player and its base career on each build, so CreateFashionItem
            // picks the icon for the current career.
            _this.mLP = GameUtil.GetLocalPlayer();
            int career = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.Career);
            _this.mCareer = (Career)Database.Cfgplayer_desc.GetBaseCareer(career);
            if (_this.mNode == null) {
                _this.mNode = _this.mRoot.transform;
            }
			_this.mItemGrid = _this.mNode.FindChild("Panel/ItemGrid").GetComponent<UIGrid>();
			UIScrollView mScrollView = _this.mItemGrid.transform.parent.GetComponent<UIScrollView>();
            bool first = true;
            // Sorts the manager's list in place, so the order stored in AllFasionData for this
            // type changes too.
            List<Database.Cfgfashion> items = _this.mManager.AllFasionData[type];
            // Owned configs come first, sorted by quality high to low and then by ascending id.
            // Unowned but activatable configs follow with the same order, and unowned,
            // non-activatable configs come last, sorted by quality low to high and then by id.
            // Example: two owned items of equal quality with ids 5 and 2 give 5 - 2 = 3, so id 2
            // goes first.
            items.Sort(delegate(Database.Cfgfashion a, Database.Cfgfashion b) {
                bool aHas = _this.mManager.MyFasionData.ContainsKey(a);
                bool bHas = _this.mManager.MyFasionData.ContainsKey(b);
                // 你有我没有
                if (aHas && !bHas) {
                    return -1;
                }
                // 我有你没有
                if (!aHas && bHas) {
                    return 1;
                }
                // 你有我也有
                if (aHas && bHas) {
                    // 按品质高低排序
                    if (b.Quality > a.Quality) {
                        return 1;
                    }
                    else if (b.Quality == a.Quality) {
                        // 按id排序
                        return a.Id - b.Id;
                    }
                    else {
                        return -1;
                    }
                }
                // 你没有我也没有
                else {
                    bool aCan = _this.mManager.FashionActivate(a);
                    bool bCan = _this.mManager.FashionActivate(b);
                    // 你可解锁我不可解锁
                    if (aCan && !bCan) {
                        return -1;
                    }
                    // 你不可解锁我可解锁
                    else if (!aCan && bCan) {
                        return 1;
                    }
                    // 你可解锁我可解锁
                    else if (aCan && bCan) {
                        // 按品质高低排序
                        if (b.Quality > a.Quality) {
                            return 1;
                        }
                        else if (b.Quality == a.Quality) {
                            // 按id排序
                            return a.Id - b.Id;
                        }
                        else {
                            return -1;
                        }
                    }
                    // 你不可解锁我也不可解锁
                    else {
                        // 按品质高低排序
                        if (b.Quality < a.Quality) {
                            return 1;
                        }
                        else if (b.Quality == a.Quality) {
                            // 按id排序
                            return a.Id - b.Id;
                        }
                        else {
                            return -1;
                        }
                    }
                }
            });
            // 展示装扮
            int fashionClothesID = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.FashionClothes);
            int fashionHeadID = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.FashionHead);
            int fashionExpressionID = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.FashionExpression);
            int fashionMajorHandID = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.FashionMajorHand);
            int fashionSpiritID = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.FashionSpirit);
            int fashionWingID = _this.mLP.props.GetBaseProp<int>(RolebaseAttribute.FashionWing);
            // Only the first item's subtype is read to pick which worn slot to compare. A subtype
            // outside the switch leaves fashionCurID at 0.
            Model.eFashionType firstFashionType = (Model.eFashionType)items[0].SubType;
            int fashionCurID = 0;
            switch (firstFashionType) {
                case Model.eFashionType.Back:
                    fashionCurID = fashionWingID;
                    break;
                case Model.eFashionType.Breastplate:
                    fashionCurID = fashionClothesID;
                    break;
                case Model.eFashionType.Emoticon:
                    fashionCurID = fashionExpressionID;
                    break;
                case Model.eFashionType.Hand:
                    fashionCurID = fashionMajorHandID;
                    break;
                case Model.eFashionType.Helmat:
                    fashionCurID = fashionHeadID;
                    break;
                case Model.eFashionType.Spirit:
                    fashionCurID = fashionSpiritID;
                    break;
            }
            // Moves the worn config to the front, ahead of the sort order, so it becomes the first
            // tile and the default current item.
            var curFashionItem = items.Find(cfg => cfg.Id == fashionCurID);
            if (curFashionItem != null) {
                items.Remove(curFashionItem);
                items.Insert(0, curFashionItem);
            }

            Database.Cfgfashion selectCfg = null;
            float angle = 0;
            for (int i = 0; i < items.Count; i++) {
                Database.Cfgfashion cfgfashion = items[i];
                // A pending open id is matched here and then reset to 0, so it is used for only
                // one build.
                if (_this.m_opneItemId != 0 && cfgfashion.Id == _this.m_opneItemId) {
                    selectCfg = cfgfashion;
                    _this.m_opneItemId = 0;
                    // Scroll fraction from the index. With 10 items and a match at index 5 it
                    // gives 6 / 10 = 0.6, and indexes 0 to 2 give 0, which means no scroll.
                    angle = i < 3 ? 0 : (float)(i+1) / items.Count;
                }
                if (_this.AddItem(cfgfashion)) {
                    // Only the first tile added becomes mCurrentItem. Each tile added also
                    // repositions the grid and resets the scroll view.
                    if (first) {
                        _this.mCurrentItem = cfgfashion;
                        first = !first;
                    }
                    _this.mItemGrid.Reposition();
                    mScrollView.ResetPosition();
                }
                yield return true;
            }
            // With no pending match selectCfg is null, so the first tile, already in mCurrentItem,
            // is selected and AddCheckedList is skipped.
            _this.OnSelectItem(selectCfg);
            if (angle != 0) {
                mScrollView.SetDragAmount(0, angle, false);
            }
            yield break;
        }

        /// <summary>
        /// 添加子项
        /// </summary>
        protected GameObject CreateFashionItem(Database.Cfgfashion cfg, Transform parent, Action onClick) {
            int icon = cfg.Icon[0];
            switch (mCareer) {
                case Career.Warrior:
                    icon = cfg.Icon[0];
                    break;
                case Career.Magician:
                    icon = cfg.Icon[1];
                    break;
                case Career.Bravo:
                    icon = cfg.Icon[2];
                    break;
            }
            bool lockStatus = !mManager.MyFasionData.ContainsKey(cfg);
            GameObject go = GameObject.Instantiate(mFashionItemTem) as GameObject;
            go.SetActive(true);
            go.transform.SetParent(parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            var icon_UISprite = GameUtil.GetComponent<UISpriteEx>(go, "Icon");
            UIResourPath.SetAllIcon(ResourceType.Item, icon_UISprite, icon.ToString());
            var quality_UISprite = GameUtil.GetComponent<UISprite>(go, "QualityBg");
            UIResourPath.SetQualityBgGrid(quality_UISprite, cfg.Quality);
            go.transform.FindChild("Lock").gameObject.SetActive(lockStatus);
            var name_UILabel = GameUtil.GetComponent<UILabel>(go, "Name");
            name_UILabel.text = cfg.fashion;
            name_UILabel.color = Goods.GoodsValue.GetColor(cfg.Quality);
            name_UILabel.effectColor = Goods.GoodsValue.GetEffectColor(cfg.Quality);
            UIEventListener.Get(go.transform.FindChild("Btn").gameObject).onClick = (go2) => {
                if (onClick != null) {
                    onClick();
                }
            };
            bool hasTime = false;
            if (!lockStatus) {
                // An owned value of 0 is treated as permanent, so no Limit badge is shown for it.
                uint act = mManager.MyFasionData[cfg];
                hasTime = act != 0;
            }
            // 判断是否可激活
            else if (!mManager.FashionActivate(cfg)) {
                // 置灰
                icon_UISprite.color = Color.gray;
                quality_UISprite.color = Color.gray;
            }
            go.transform.FindChild("Limit").gameObject.SetActive(hasTime);
            go.transform.FindChild("RedPoint").gameObject.SetActive(mManager.FashionActivate(cfg, true));
            return go;
        }

        /// <summary>
        /// Returns false only when no tile was made. Dictionary.Add throws if the config already
        /// has a tile, which the clearing at the start of each build prevents.
        /// </summary>
        private bool AddItem(Database.Cfgfashion cfg) {
            GameObject next = CreateFashionItem(cfg, mItemGrid.transform, () => OnSelectItem(cfg));
            if (next == null) {
                return false;
            }
            mItemDic.Add(cfg, next);
            return true;
        }

		/// <summary>
		/// A null cfg reselects the current item, as the build does. The cost and condition labels
		/// are hidden here and reappear only when a duration toggle turns on.
		/// </summary>
		private void OnSelectItem(Database.Cfgfashion cfg = null) {
			UILabel consumeTitleLabel = GameUtil.GetComponent<UILabel>(this.mNode, "Conditional/Consume");
			consumeTitleLabel.gameObject.SetActive(false);
			UILabel conditionalLabel = GameUtil.GetComponent<UILabel>(this.mNode, "Conditional/Conditinal");
			conditionalLabel.gameObject.SetActive(false);
			this.mTimeLimit.SetActive(true);
			if (cfg != null) {
				this.mCurrentItem = cfg;
			}
			if (this.mCurrentItem == null) {
				return;
			}
			// Clears the time callback and hides the timer and unlock button until a toggle
			// decides their state.
			this.mRefrashTime = null;
			this.mTimeLabel.gameObject.SetActive(false);
			this.mUnlockBtn.SetActive(false);
			this.RefrashDressBtn(this.mCurrentItem);
			this.mBtnList.SetActive(this.mManager.MyFasionData.ContainsKey(this.mCurrentItem));
			int[] timelImitArr = this.mCurrentItem.timeLimit;
			List<int> timelImit = timelImitArr != null ? new List<int>(timelImitArr) : null;
			// The duration toggles are rebuilt only when timeLimit has entries; otherwise the
			// previous toggles stay.
			if (timelImit != null && timelImit.Count > 0) {
				this.mTimeItemList.ForEach(delegate(UIToggle t) {
					UnityEngine.Object.Destroy(t.gameObject);
				});
				this.mTimeItemList.Clear();
				// Ascending sort, so a list such as 30, 0, 7 becomes 0, 7, 30 and the forever
				// option comes first.
				timelImit.Sort((int a, int b) => { return a > b ? 1 : -1; });
				foreach (int time in timelImit) {
					var data = time;
					var timeItem = GameObject.Instantiate(this.mTimeItem.gameObject) as GameObject;
					timeItem.transform.SetParent(this.mTimeGrid.transform);
					timeItem.SetActive(true);
					timeItem.transform.localScale = Vector3.one;
					timeItem.transform.localPosition = Vector3.zero;
					var timeItemSprite = timeItem.GetComponent<UISprite>();
					timeItemSprite.width = 50;
					timeItemSprite.height = 50;
					timeItemSprite.ResizeCollider();
					UILabel label = GameUtil.GetComponent<UILabel>(timeItem, "Label");
					// A value of 0 shows the forever text; any other value shows the number
					// followed by the day text, for example 7 plus the day suffix.
					label.text = (data == 0 ? this.STR_FOREVER : data + this.STR_DAY);
					UILabel reward = GameUtil.GetComponent<UILabel>(timeItem, "reward");
					// The reward line is shown only for the forever option, and only when the item
					// has fashion points to add.
					reward.gameObject.SetActive(data == 0);
					if (this.mCurrentItem.fashionPoint > 0) {
						reward.text = string.Format(this.STR_ADDPOINTS, this.mCurrentItem.fashionPoint);
					}
					else {
						reward.gameObject.SetActive(false);
					}
					UIToggle toggle = timeItem.GetComponent<UIToggle>();
					// A shared NGUI toggle group makes the duration toggles mutually exclusive.
					toggle.group = 123;
					toggle.onChange.Add(new EventDelegate(delegate() {
						// The order here matters: mIsOK is reset to true first, then the cost and
						// condition checks AND into it, and only after that does
						// RefrashUnlockState read it.
						if (toggle.value) {
							this.mCurItemTime = (uint)data;
							this.mIsOK = true;
							this.SetConsume(data == 0);
							this.SetCondional();
							this.RefrashUnlockState(data == 0);
						}
					}));
					this.mTimeItemList.Add(toggle);
					this.mFirstTimeItem = timeItem;
				}
				// Repositions now and again four frames later, and Update keeps asking while the
				// last toggle is off zero.
				this.mTimeGrid.repositionNow = true;
				TimerUtil.AddFramesAction(delegate {
					this.mTimeGrid.repositionNow = true;
				}, 4);
			}

			if (this.mSelected != null) {
				this.mSelected.SetActive(false);
			}
			// Indexes mItemDic directly, so the current item needs a tile here or a
			// KeyNotFoundException is thrown.
			this.mSelected = this.mItemDic[this.mCurrentItem].transform.FindChild("Selected").gameObject;
			this.mSelected.SetActive(true);
			this.mItemDic[this.mCurrentItem].transform.FindChild("RedPoint").gameObject.SetActive(false);
			// Only an explicit selection marks the item as checked; the null call at the end of a
			// build does not.
			if (cfg != null) {
				this.mManager.AddCheckedList(cfg);
			}
			// Previews the current item on the center panel.
			this.GetUIArea<ClosetPanelCenter>().SetFashion(new int[] { this.mCurrentItem.Id });
		}

		/// <summary>
		/// Cost arrays are read as item id then count, and only the first pair is shown, in the
		/// list's first child. Example: a cost of 5 of an item with 3 in the bag sets isOk to
		/// false. An empty array leaves isOk true.
		/// </summary>
		private void SetConsume(bool isForever) {
			UILabel consumeTitleLabel = GameUtil.GetComponent<UILabel>(this.mNode, "Conditional/Consume");
			consumeTitleLabel.gameObject.SetActive(true);
			consumeTitleLabel.text = "";
			UIToggle toggleSprite = GameUtil.GetComponent<UIToggle>(consumeTitleLabel.gameObject, "Sprite");
			toggleSprite.gameObject.SetActive(false);
			GameObject goodGoodsList = consumeTitleLabel.transform.Find("List").gameObject;
			GameObject goodItemTmp = goodGoodsList.transform.Find("tmp").gameObject;
			goodItemTmp.SetActive(false);
			// Hides every child first; AddItemList then reactivates the first child when the cost
			// is valid.
			PanelTool.HideAllChild(goodGoodsList.transform);
			bool isOk = true;
			var consumeList = isForever ? this.mCurrentItem.costItemForever : this.mCurrentItem.costItem;
			if (consumeList.Length > 0)
			{
				this.AddItemList(goodGoodsList, goodItemTmp, consumeList[0], consumeList[1], goodGoodsList.transform.GetChild(0));
				var count = Goods.BackpackInfoManager.Instance.GetItemCountInBag(consumeList[0]);
				isOk = count >= consumeList[1];
			}
			this.mIsOK &= isOk;
		}

		/// <summary>
		/// Does nothing for a zero id, a zero count or an unknown item. It fills the given node, or
		/// adds a new child from the template when node is null, and stores the item id on the icon
		/// background for ClickItem.
		/// </summary>
		private void AddItemList(GameObject list, GameObject itemNode, int itemId, int itemNum, Transform node = null) {
			if (itemId == 0 || itemNum == 0) {
				return;
			}
			Database.Cfgitem cfg = Database.Cfgitem.Get(itemId);
			if (cfg == null) {
				return;
			}
			Transform child = node == null ? NGUITools.AddChild(list, itemNode).transform : node;
			child.gameObject.SetActive(true);
			UISprite icon = child.Find("icon").GetComponent<UISprite>();
			UILabel numLabel = child.Find("num").GetComponent<UILabel>();
			UILabelTool.SetMaterial(numLabel, itemId, itemNum);
			UIResourPath.SetAllIcon(ResourceType.Item, icon, cfg.iconPath.ToString());
			UISprite iconBg = child.Find("iconBg").GetComponent<UISprite>();
			UIResourPath.SetQualityBgGrid(iconBg, cfg.quality);
			Goods.ItemInfo config = new Goods.ItemInfo();
			config.m_id = (uint)cfg.id;
			Common.UICustomDataHolder.Get(iconBg.gameObject).data = config;
			UIEventListener.Get(iconBg.gameObject).onClick = this.ClickItem;
		}
		/// <summary>
		/// Reads back the item info stored by AddItemList and shows its tips; objects without that
		/// data are ignored.
		/// </summary>
		private void ClickItem(GameObject clickedIcon) {
			Goods.GoodsInfoBase info = Common.UICustomDataHolder.Get(clickedIcon).data as Goods.GoodsInfoBase;
			if (info != null) {
				Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)info.m_id, clickedIcon, true);
			}
		}

		/// <summary>
		/// Repositions a grid and resets a scroll view when the given transform has them; a null
		/// transform does nothing.
		/// </summary>
		private void ResetGridOrScrollView(Transform list) {
			if (list == null) {
				return;
			}
			UIGrid grid = list.GetComponent<UIGrid>();
			if (grid != null) {
				grid.Reposition();
			}
			UIScrollView scrollView = list.GetComponent<UIScrollView>();
			if (scrollView != null) {
				scrollView.ResetPosition();
			}
		}

		/// <summary>
		/// Reads the condition only when there is exactly one entry with two or three values. Codes
		/// 1 and 2 compare the max refine or star level with condition[1]; codes 3 and 4 compare a
		/// quality count with condition[2]. Progress is clamped, so a requirement of 10 with 12
		/// shows 10/10. Other shapes or codes leave empty text, a true result and a green color.
		/// </summary>
		private void SetCondional() {
			string mark = "{0}/{1}";

			UILabel conditionalLabel = GameUtil.GetComponent<UILabel>(this.mNode, "Conditional/Conditinal");
			UILabel Label = GameUtil.GetComponent<UILabel>(this.mNode, "Conditional/Conditinal/Label");
			conditionalLabel.text = "";
			Label.text = "";
			conditionalLabel.gameObject.SetActive(true);

			bool isOk = true;
            var conditions = mCurrentItem.condition;
            if (conditions != null && conditions.Length == 1) {
                if (conditions[0].Length == 3 || conditions[0].Length == 2) {
                    var condition = conditions[0];
                    switch (condition[0]) {
                        case 1:    // 精炼
                        case 2:    // 升星
                            int refineLevel = condition[0] == 1 ? DataUtil.EquipRefineMaxLevel() : DataUtil.EquipStarMaxLevel();
                            conditionalLabel.text = string.Format(Locale.TextManager.Instance.GetText(condition[0] == 1
                                ? Locale.TextDef.equip_refine_lv : Locale.TextDef.equip_star_lv), condition[1]);
                            Label.text = string.Format(mark, Mathf.Clamp(refineLevel, 0, condition[1]), condition[1]);
                            isOk = refineLevel >= condition[1];
                            break;
                        case 3:    // 装备品质
                        case 4:    // 宠物品质
                            int qualiaty = condition[0] == 3 ? DataUtil.EquipQuliaty(condition[1]) : DataUtil.PetQuliaty(condition[1]);
                            conditionalLabel.text = string.Format(Locale.TextManager.Instance.GetText(condition[0] == 3
                                ? Locale.TextDef.equip_color_num : Locale.TextDef.pet_color_num), condition[2], GameUtil.QualityStr((uint)condition[1]));
                            Label.text = string.Format(mark, Mathf.Clamp(qualiaty, 0, condition[2]), condition[2]);
                            isOk = qualiaty >= condition[2];
                            break;
                    }
                }
            }

			conditionalLabel.color = isOk ? Color.green : Color.red;
			Label.color = isOk ? Color.green : Color.red;

			this.mIsOK &= isOk;
		}
        // 刷新装备状态
        private void RefrashUnlockState(bool isForever) {
            mRefrashTime = null;
            if (mCurrentItem != null) {
                var isUnlock = mManager.MyFasionData.ContainsKey(mCurrentItem);
                mUnlockBtn.SetActive(!isUnlock);
                mUnlockBtn.transform.GetComponent<UISprite>().color = mIsOK ? Color.white : Color.grey;
                mUnlockBtn.transform.GetComponent<UIButtonScale>().enabled = mIsOK;
                mUnlockLabel.SetActive(isUnlock);
                mBtnList.SetActive(isUnlock);

                RefrashDressBtn(mCurrentItem);
                mContional.SetActive(!isUnlock);
                mTimeLabel.gameObject.SetActive(false);
                if (isUnlock) {
                    if (mManager.MyFasionData[mCurrentItem] == 0) {
                        mTimeLimit.SetActive(false);
                    }
                    else {
                        if (isForever) {
                            mUnlockBtn.SetActive(isUnlock);
                            mUnlockBtn.transform.GetComponent<UISprite>().color = mIsOK ? Color.white : Color.grey;
                            mUnlockBtn.transform.GetComponent<UIButtonScale>().enabled = mIsOK;
                            mUnlockLabel.SetActive(!isUnlock);
                            mBtnList.SetActive(!isUnlock);

                            RefrashDressBtn(mCurrentItem);
                            mContional.SetActive(isUnlock);
                        }
                        else {
                            mUnlockLabel.SetActive(false);
                            mTimeLabel.gameObject.SetActive(true);
                            mBtnList.SetActive(true);

                            RefrashDressBtn(mCurrentItem);
                            // 要添加持续时间
                            mRefrashTime = () => {
                                mTimeLabel.text = mManager.GetTime(mCurrentItem);
                            };
                        }
                    }
                }
            }
        }
        // 刷新穿戴状态
        private void RefrashDressBtn(Database.Cfgfashion cfg) {
            var startCfg = mManager.GetStartFashion((Model.eFashionType)cfg.SubType);
            if (startCfg != null) {
                mDressBtn.SetActive(startCfg.Id != cfg.Id);
                mUndressBtn.SetActive(startCfg.Id == cfg.Id);
            }
            else {
                mDressBtn.SetActive(true);
                mUndressBtn.SetActive(false);
            }
            UIEventListener.Get(mDressBtn).parameter = cfg;
            UIEventListener.Get(mUndressBtn).parameter = cfg;
        }

        /// <summary>
        /// Dispatches on the object names Dress and Undress; a missing parameter casts to null and
        /// returns early.
        /// </summary>
        private void OnClick(GameObject go) {
            var cfg = (Database.Cfgfashion)UIEventListener.Get(go).parameter;
            if (cfg == null) {
                return;
            }
            switch (go.name) {
                case "Dress":       // 穿戴
                    mManager.Operate(Model.eFashionOperate.Dress, cfg);
                    break;
                case "Undress":     // 卸下
                    mManager.Operate(Model.eFashionOperate.Undress, cfg);
                    break;
            }
        }

        /// <summary>
        /// Reselects the current item, which rebuilds its duration toggles and marks it checked.
        /// </summary>
        public void RefrashUI() {
            OnSelectItem(mCurrentItem);
        }

        /// <summary>
        /// Ignores null messages and unknown ids. MyFasionData is indexed directly, so the result
        /// must be for a config it contains, and a stored value of 0 counts as forever.
        /// </summary>
        private void MManager_FashionOperateResultEvent(Network.Messages.GS2U_FashionResult msg) {
            if (msg == null) {
                return;
            }
            var cfg = Database.Cfgfashion.Get((int)msg.m_fashionID);
            if (cfg == null) {
                return;
            }
            RefrashUnlockState(mManager.MyFasionData[cfg] == 0);
            // Only type 0 updates the tile badges; other types stop after the button refresh.
            if (msg.m_type != 0) {
                return;
            }
            if (mItemDic.ContainsKey(cfg)) {
                var go = mItemDic[cfg];
                go.transform.FindChild("Lock").gameObject.SetActive(false);
                go.transform.FindChild("RedPoint").gameObject.SetActive(false);
                go.transform.FindChild("Limit").gameObject.SetActive(msg.m_value != 0);
                var icon_UISprite = GameUtil.GetComponent<UISpriteEx>(go, "Icon");
                icon_UISprite.color = Color.white;
            }
            // Every tile's red point is recomputed, since one result can change which other items
            // can be activated.
            foreach (var item in mItemDic) {
                item.Value.transform.FindChild("RedPoint").gameObject.SetActive(mManager.FashionActivate(item.Key, true));
            }
        }

        /// <summary>
        /// Pending id to select when tiles are built; the build coroutine consumes it and resets it
        /// to 0.
        /// </summary>
        private int m_opneItemId = 0;
        /// <summary>
        /// Ignores 0. It selects the tile at once if it exists, otherwise it keeps the id for the
        /// next build.
        /// </summary>
        public void SetOpenItem(int itemId) {
            if (itemId == 0) {
                return;
            }
            // Until its tile is built, the id is kept. The build coroutine selects it, scrolls to
            // it and resets it to 0.
            if (mItemDic.Count == 0) {
                m_opneItemId = itemId;
                return;
            }
            foreach(var key in mItemDic.Keys) {
                if (key.Id == itemId) {
                    OnSelectItem(key);
                    return;
                }
            }
            // The id is not among the current tiles, for example when it belongs to another type,
            // so it is kept for the next build.
            m_opneItemId = itemId;
        }
    }
}
