/*
 * Builds the left-hand column of fashion-type buttons in the closet UI and keeps their sprites and
 * red-point markers in step with the closet manager. The constructor clones one button per key of
 * the manager's fashion data, in ascending enum order. It wires each click to the manager's type
 * selection and subscribes to the manager's selection-change and operation-result events, which
 * Release unsubscribes. Clicks and ChangeSelectType only ask the manager to select; restyling
 * happens when the selection-change event calls back into Select. mItemHeap maps each type to its
 * button and is the lookup both event handlers rely on.
 */
namespace Closet.UI
{
    using System;
    using System.Collections.Generic;
    using Closet.Model;
    using UnityEngine;

    internal class ClosetPanelLeft : ClosetUIBase
    {
        /// <summary>
        /// 管理器接口
        /// </summary>
        private IClosetInternal mManagerIns = null;

        /// <summary>
        /// 重置按钮的label
        /// </summary>
        private GameObject mReset = null;
        /// <summary>
        /// 服装选择按钮列表
        /// </summary>
        private Dictionary<eFashionType, GameObject> mItemHeap = new Dictionary<eFashionType, GameObject>();
        /// <summary>
        /// 服装选择按钮模板
        /// </summary>
        private GameObject mItemTem = null;
        /// <summary>
        /// 服装按钮列表
        /// </summary>
        private UIGrid mItemGrid = null;

        /// <summary>
        /// 节点
        /// </summary>
        private Transform mNode = null;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="node"></param>
        /// <param name="root"></param>
        public ClosetPanelLeft(Transform node, Transform root)
            : base(node, root, eClosetUIType.CpLeft)
        {
            mNode = node;
            mItemGrid = node.FindChild("ItemGrid").GetComponent<UIGrid>();
            mItemTem = node.FindChild("ItemGrid/Item").gameObject;
            mReset = node.FindChild("reset").gameObject;

            mManagerIns = ClosetManager.Instance;
            var types = mManagerIns.AllFasionData;

            if (types != null)
            {
                // Keys are copied into a list so they can be sorted; the comparer returns 1 when a
                // >= b and -1 otherwise, giving ascending enum order.
                var lst = new List<eFashionType>(types.Keys);
                lst.Sort((a, b) => a >= b ? 1 : -1);

                mItemHeap.Clear();
                foreach (var type in lst)
                {
                    AddItem(type);
                }
                // Reposition lays the clones out inside the grid; AddItem only zeroes their
                // position, so this call is what places them.
                mItemGrid.Reposition();
                // Asks the manager to select the type already held in mManager.CurSelectType.
                mManagerIns.SelectFashionType(mManager.CurSelectType);
                // The template is hidden only after every clone is made; each clone is activated
                // in AddItem, so only the cloned buttons remain visible.
                mItemTem.SetActive(false);
            }

            // The reset button does no work here and hands off to the center panel's Reset.
            UIEventListener.Get(mReset).onClick = (go) =>
            {
                GetUIArea<ClosetPanelCenter>().Reset();
            };

            //监听事件
            mManager.FashionOperateResultEvent += MManager_FashionOperateResultEvent;
            mManager.SelectFashionTypeChangeEvent += MManager_SelectFashionTypeChangeEvent;            
        }

        /// <summary>
        /// 释放
        /// </summary>
        protected override void Release()
        {            
            //取消监听事件
            mManager.FashionOperateResultEvent -= MManager_FashionOperateResultEvent;
            // Both handlers are removed here because the manager's events hold references to them
            // and would keep calling into this panel after release.
            mManager.SelectFashionTypeChangeEvent -= MManager_SelectFashionTypeChangeEvent;
        }
        /// <summary>
        /// 添加一个类型元素
        /// </summary>
        /// <param name="type"></param>
        private void AddItem(eFashionType type)
        {
            var itemObj = UnityEngine.Object.Instantiate(mItemTem) as GameObject;
            itemObj.SetActive(true);
            itemObj.transform.SetParent(mItemGrid.transform);
            // SetParent keeps the world transform by default, so the scale is reset to one under
            // the grid.
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.position = Vector3.zero;
            var listener = UIEventListener.Get(itemObj);
            // The lambda captures this call's type, so each button selects its own type.
            listener.onClick = (go) =>
            {
                mManagerIns.SelectFashionType(type);
            };
            // Select runs before the item is stored in mItemHeap, so this item cannot match the
            // current-selection entry yet. It is restyled with the other buttons before Select
            // sets its own final sprite.
            Select(type, itemObj);
            // Add throws on a duplicate key; the types come from dictionary keys, so each arrives
            // once.
            mItemHeap.Add(type, itemObj);
        }

        /// <summary>
        /// 根据类型和状态获取按钮sprite名字
        /// </summary>
        /// <param name="type"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        private string GetSpriteName(eFashionType type, eLabelState state)
        {
            // Any type not handled by the switch keeps the base name "error".
            string name = "error";
            switch (type)
            {
                case eFashionType.Back:
                    {
                        name = "Wing";
                    }
                    break;
                case eFashionType.Breastplate:
                    {
                        name = "cloth";
                    }
                    break;
                case eFashionType.Emoticon:
                    {
                        name = "expression";
                    }
                    break;
                case eFashionType.Hand:
                    {
                        name = "Weapon";
                    }
                    break;
                case eFashionType.Helmat:
                    {
                        name = "head";
                    }
                    break;
                case eFashionType.Spirit:
                    {
                        name = "elf";
                    }
                    break;
            }

            // The result is the base name, an underscore and the numeric value of the state; if a
            // state's value were 2, Helmat would give "head_2".
            return string.Format("{0}_{1}", name, (int)state);
        }
        /// <summary>
        /// 根据状态获取按钮背景sprite名字
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        private string GetSpriteName(eLabelState state)
        {
            // Only Selected gives Bg_lab_1; every other state gives Bg_lab_0.
            return string.Format("Bg_lab_{0}", state == eLabelState.Selected ? 1 : 0);
        }
        /// <summary>
        /// 选中一个服装类型按钮
        /// </summary>
        /// <param name="type">1-帽子 2-翅膀 3-衣服 4-武器 5-表情 6-精灵</param>
        /// <param name="item">相关按钮</param>
        private void Select(eFashionType type, GameObject item)
        {
            var label = item.GetComponentInChildren<UILabel>();
            var sprite = item.GetComponent<UISprite>();
            var LabelSprite = GameUtil.GetComponent<UISprite>(item, "Sprite");
            var btn = item.GetComponent<UIButton>();
            // Starts this item at the unlocked sprite and background; LabelSprite's name is then
            // copied to the other buttons' backgrounds in the loop below.
            sprite.spriteName = GetSpriteName(type, eLabelState.UnLock);
            LabelSprite.spriteName = GetSpriteName(eLabelState.UnLock);
            // Collects the UIButtons under the grid, including this item, which is already
            // parented there.
            var btns = mItemGrid.GetComponentsInChildren<UIButton>();

            if (btns != null)
            {
                foreach (var b in btns)
                {
                    // Skips only the button stored for mManager.CurSelectType; every other button
                    // gets its unselected look.
                    if (!(mItemHeap.ContainsKey(mManager.CurSelectType) && mItemHeap[mManager.CurSelectType] == b.gameObject))
                    {
                        // Rewrites the trailing digit of the normal sprite name to 1, so "cloth_0"
                        // becomes "cloth_1"; a name without a trailing digit is left as is.
                        b.normalSprite = System.Text.RegularExpressions.Regex.Replace(b.normalSprite, @"\d$", 1.ToString());
                        b.GetComponent<UISprite>().spriteName = b.normalSprite;

                        var labelBg = GameUtil.GetComponent<UISprite>(b.gameObject, "Sprite");
                        labelBg.spriteName = LabelSprite.spriteName;
                    }
                }
            }
            // This item gets the Selected state only when its type equals mManager.CurSelectType,
            // otherwise UnLock.
            sprite.spriteName = GetSpriteName(type, type == mManager.CurSelectType ? eLabelState.Selected : eLabelState.UnLock);
            LabelSprite.spriteName = GetSpriteName(type == mManager.CurSelectType ? eLabelState.Selected : eLabelState.UnLock);
            // Storing the name as normalSprite makes the button show it in its normal state and
            // gives later calls a trailing digit to rewrite.
            btn.normalSprite = sprite.spriteName;
            // The red point is shown when FashionActivate(type, true) returns true.
            item.transform.FindChild("RedPoint").gameObject.SetActive(mManager.FashionActivate(type, true));

            sprite.SetDirty();            
        }

        /// <summary>
        /// 服装操作回应
        /// </summary>
        /// <param name="msg">null-初始化 m_type == 0-操作成功</param>
        private void MManager_FashionOperateResultEvent(Network.Messages.GS2U_FashionResult msg)
        {
            // A null message means initialisation, so every button's red point is refreshed.
            if (msg == null)
            {
                //初始化
                foreach (var d in mItemHeap)
                {
                    d.Value.transform.FindChild("RedPoint").gameObject.SetActive(mManager.FashionActivate(d.Key, true));
                }
                return;
            }

            // Only a message with m_type 0 (success) goes on to update a marker.
            if (msg.m_type != 0)
            {
                return;
            }

            var fashion = Database.Cfgfashion.Get((int)msg.m_fashionID);
            if (fashion == null)
            {
                return;
            }

            // The config's SubType is read as the fashion type; the mItemHeap indexer throws
            // KeyNotFoundException if that type has no button.
            var type = (eFashionType)fashion.SubType;

            mItemHeap[type].transform.FindChild("RedPoint").gameObject.SetActive(mManager.FashionActivate(type, true));
        }

        /// <summary>
        /// 被选中类型发生改变
        /// </summary>
        /// <param name="type"></param>
        private void MManager_SelectFashionTypeChangeEvent(eFashionType type)
        {            
            // The indexer throws KeyNotFoundException if the manager reports a type that has no
            // button.
            Select(type, mItemHeap[type]);
        }

        /// <summary>
        /// 改变选中类型
        /// </summary>
        /// <param name="type"></param>
        public void ChangeSelectType(eFashionType type)
        {
            // Goes through the manager rather than calling Select, so the restyling comes back
            // through the selection-change event.
            mManagerIns.SelectFashionType(type);
        }
    }
}
