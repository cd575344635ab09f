/*
 * Shows a confirmation dialog for handing task items to an NPC. Open rejects a null or empty item
 * dictionary and stores the dictionary, task id and NPC code in static fields, because the
 * instance's load callback reads them through InitInfo and the hand-in handler. InitInfo clones a
 * template row for each configured entry and shows owned/required counts. Confirming sends a
 * single Handin request for the first entry and only when the bag holds enough, then closes the
 * dialog either way. OnPreDestroy clears the static state.
 */
using System.Collections.Generic;

using UnityEngine;
using UICommon;
using UniScene;
using Goods;

namespace TaskSys
{
    public class TaskHandinPanel : UIScene
    {
        #region socket
        /// <summary>
        /// Static request state shared between the static Open and the instance callbacks; it lives
        /// for one showing of the panel.
        /// </summary>
        static ushort mTaskID = 0;
        static ulong mNpcCode = 0;
        static Dictionary<int, int> mItemDic = null;
        #endregion
        public static TaskHandinPanel Open(Dictionary<int, int> itemDic, ushort taskID, ulong npcCode)
        {
            if (null == itemDic)
                return null;
            if (itemDic.Count == 0)
                return null;
            mItemDic = itemDic;
            mTaskID = taskID;
            mNpcCode = npcCode;
            TaskHandinPanel mScene = Common.UIManager.Instance.FindUISceneByType<TaskHandinPanel>();
            if (null == mScene)
            {
                // When an instance already exists it is returned as is, and its rows are not built
                // again.
                mScene = Common.UIManager.Instance.OpenScene<TaskHandinPanel>("UI/Panel/Task/TaskHandinPanel", true);
            }
            return mScene;
        }

        public static void Close()
        {
            TaskHandinPanel mScene = Common.UIManager.Instance.FindUISceneByType<TaskHandinPanel>();
            if (null != mScene)
            {
                Common.UIManager.Instance.CloseScene(mScene);
            }
        }

        public override UISceneType sceneType
        {
            get
            {
                return UISceneType.TOP;
            }
        }

        protected override void OnUIResLoaded()
        {
            base.OnUIResLoaded();

            // Assigns an empty handler to the close control.
            UIEventListener.Get(GameUtil.GetComponent<Transform>(rootGameObject, "close").gameObject).onClick = (obj) =>
            {
            };

            UIEventListener.Get(GameUtil.GetComponent<UISprite>(rootGameObject, "handinBtn").gameObject).onClick = (obj) =>
            {
                //点击交付按钮
                ITaskMangerInternal m = TaskManager.Instance;

                ushort id = 0;
                uint count = 0;
                // Reads only the first pair in the dictionary's enumeration order and breaks; any
                // further entries are shown in the list but not sent.
                foreach (KeyValuePair<int, int> pair in mItemDic)
                {
                    id = (ushort)pair.Key;
                    count = (uint)pair.Value;
                    break;
                }

                // Ids up to ITEM_EQUIP_START_TAG count as items and higher ids as equipment, which
                // picks the bag query to use; InitInfo uses the same split.
                bool isItem = id <= (ushort)ItemDefine.ITEM_EQUIP_START_TAG;
                int itemCount = isItem ? BackpackInfoManager.Instance.GetItemCountInBag((int)id) : BackpackInfoManager.Instance.GetEquipCountInBag((int)id);
                // If the bag holds too few, no request is sent, but the dialog still closes below.
                if (itemCount >= count)
                {
                    m.Handin(mTaskID, mNpcCode, id, count);
                }
                Close();
            };

            UIEventListener.Get(GameUtil.GetComponent<UISprite>(rootGameObject, "cancelBtn").gameObject).onClick = (go) =>
            {
                Close();
            };
            InitInfo();
        }

        protected override void OnPreDestroy()
        {
            base.OnPreDestroy();
            mTaskID = 0;
            mNpcCode = 0;
            mItemDic = null;
        }

        void InitInfo()
        {
            // Static state is already cleared after the panel is destroyed, so an instance with no
            // dictionary builds no rows.
            if (null == mItemDic)
                return;
            UILabel info = GameUtil.GetComponent<UILabel>(rootGameObject, "info");
            Transform goParent = GameUtil.GetComponent<Transform>(rootGameObject, "ItemList/Item");
            info.text = "";
            foreach (KeyValuePair<int, int> pair in mItemDic)
            {
                string name = "";
                int have = 1;
                bool isItem = true;
                // Entries with no config record are skipped and get no row.
                if (pair.Key > (int)ItemDefine.ITEM_EQUIP_START_TAG)
                {
                    var equipInfo = Database.Cfgequipment.Get(pair.Key);
                    if (equipInfo == null)
                        continue;
                    have = BackpackInfoManager.Instance.GetEquipCountInBag(pair.Key);
                    name = equipInfo.Name;
                    isItem = false;
                }
                else
                {
                    var itemInfo = Database.Cfgitem.Get(pair.Key);
                    if (itemInfo == null)
                        continue;
                    have = BackpackInfoManager.Instance.GetItemCountInBag(pair.Key);
                    name = itemInfo.name;
                    isItem = true;
                }


                // Clones the hidden template row into the same parent so that the UIGrid lays it
                // out; the template stays as the source for the next clone.
                GameObject itemObj = GameObject.Instantiate(goParent.gameObject) as GameObject;
                itemObj.transform.parent = goParent.parent;
                itemObj.transform.localScale = Vector3.one;
                itemObj.SetActive(true);
                GameObject icon = itemObj.transform.Find("Icon").gameObject;

                // Stores the id as a string on the icon so that ClickItem can recover it with
                // int.Parse.
                Common.UICustomDataHolder.Get(icon).data = pair.Key.ToString();
                UIEventListener.Get(icon).onClick = ClickItem;

                // Wraps only the owned count in colour: red when required exceeds owned, green
                // otherwise. With 3 owned and 5 required the label reads a red "3" followed by
                // "/5".
                string countStr = GameUtil.ColourStringForNGUI(pair.Value > have ? "ff0000" : "00ff00", "{0}");

                if (isItem)
                {
                    ItemSet.SetItem(icon, pair.Key, 1, false, false);
                }
                else
                {
                    ItemSet.SetEquip(icon, pair.Key);
                }
                GameUtil.GetComponent<UILabel>(itemObj, "Name").text = name;
                GameUtil.GetComponent<UILabel>(itemObj, "label").text = string.Format(countStr + "/{1}", have, pair.Value);

                // Entries are appended as "NAMExCOUNT" with nothing between them.
                info.text += string.Format("{0}x{1}", name, pair.Value);
            }
            // Re-lays out the grid after all clones are added so the rows are spaced.
            goParent.parent.GetComponent<UIGrid>().Reposition();
        }

        private void ClickItem(GameObject obj)
        {
            // The id comes from the string stored in InitInfo; items open the plain tips panel,
            // and equipment opens it with its quality only when the config record exists.
            int id = int.Parse((Common.UICustomDataHolder.Get(obj).data as string));
            if (id < (int)ItemDefine.ITEM_EQUIP_START_TAG)
            {
                BaseTips.Instance.TipsPanelShow(id, obj);
            }
            else
            {
                Database.Cfgequipment equipInfo = Database.Cfgequipment.Get(id);
                if (null != equipInfo)
                {

                    BaseTips.Instance.TipsPanelShow(id, equipInfo.QualityType, false, obj);
                }
            }
        }
    }
}
