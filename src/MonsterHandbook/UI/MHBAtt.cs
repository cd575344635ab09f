/*
 * Shows a popup listing a monster config's stats. The constructor registers the view as the Att
 * area, finds the grid and its template row, and stretches a back mask across the screen so that a
 * click outside the popup hides it. Show clears the rows left from the previous call, adds one
 * cloned row per stat and asks the grid to lay them out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MonsterHandbook.UI
{
    internal class MHBAtt : MHBUIBase
    {
        private UIGrid mGrid;

        private GameObject mItem;

        private Transform mNode;

        private List<GameObject> mItemList = new List<GameObject>();

        public MHBAtt(Transform node, Transform root)
            :base(node, root, eMHBUIType.Att)
        {
            mNode = node;
            mGrid = GameUtil.GetComponent<UIGrid>(node, "back/grid");
            mItem = mGrid.transform.FindChild("item").gameObject;

            {
                // The mask is sized to the whole UI screen and centred, and its collider follows
                // that size, so it catches clicks all around the popup.
                UISprite sprite = GameUtil.GetComponent<UISprite>(node, "back/mask");
                sprite.width = GameUtil.GetUIScreenWidth();
                sprite.height = GameUtil.GetUIScreenHeight();
                sprite.transform.localPosition = Vector3.zero;

                sprite.autoResizeBoxCollider = true;
                UIEventListener listener = UIEventListener.Get(sprite.gameObject);
                listener.onClick = (go) =>
                {
                    mNode.gameObject.SetActive(false);
                };
            }
        }

        public void Show(Database.Cfgmonster cfg)
        {
            // A null config leaves the popup as it was, neither shown nor refreshed.
            if (cfg == null)
                return;
            mNode.gameObject.SetActive(true);
            foreach (var item in mItemList)
            {
                GameObject.Destroy(item);
            }
            mItemList.Clear();
            AddItem("HP", cfg.MaxHP);
            AddItem(Locale.TextManager.GetText_S(Locale.TextDef.A_11), cfg.Level);
            AddItem(Locale.TextManager.GetText_S(Locale.TextDef.C_8), cfg.PhysicalAttack);
            AddItem(Locale.TextManager.GetText_S(Locale.TextDef.mhb_attr_AP), cfg.MagicAttack);
            AddItem(Locale.TextManager.GetText_S(Locale.TextDef.mhb_attr_physicdefend), cfg.PhysicalDefence);
            AddItem(Locale.TextManager.GetText_S(Locale.TextDef.mhb_attr_magicdefend), cfg.MagicDefence);
            mGrid.enabled = true;
            // Without this, the new rows would stay where they were cloned instead of being
            // arranged in the grid.
            mGrid.repositionNow = true;
        }

        private void AddItem(string name,object value)
        {
            GameObject item = GameObject.Instantiate(mItem);
            // SetParent keeps the world transform by default, so the scale is reset to one below
            // to undo any change from the new parent.
            item.transform.SetParent(mGrid.transform);
            item.gameObject.SetActive(true);
            item.transform.localScale = Vector3.one;
            GameUtil.GetComponent<UILabel>(item, "name").text = name;
            GameUtil.GetComponent<UILabel>(item, "value").text = value.ToString();
            mItemList.Add(item);
        }
    }
}
