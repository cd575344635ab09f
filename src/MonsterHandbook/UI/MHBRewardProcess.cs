/*
 * Lists every collection milestone of a map in a scrollable popup and marks reached ones in color.
 * Open counts rewarded monsters in the map's collection and destroys the rows left by the previous
 * opening. It then clones the row template once per monster_collect entry, repositions the grid
 * and resets the scroll view. Each row's text comes from the CreateText overloads, and rows that
 * are not yet reached get plain text with the whole label tinted gray.
 */
using System.Collections.Generic;
using Network;
using Network.Messages;

namespace MonsterHandbook.UI
{
    /// <summary>
    /// 奖励进度
    /// </summary>
    class MHBRewardProcess : MHBUIBase
    {
        private UnityEngine.GameObject mItemTem;
        private UIGrid mGrid;
        /// <summary>
        /// Rows cloned by the last Open, kept so the next Open can remove them.
        /// </summary>
        private Common.Collections.Generic.List<UnityEngine.GameObject> mItemList = new Common.Collections.Generic.List<UnityEngine.GameObject>();
        private UnityEngine.Transform mNode;
        public MHBRewardProcess(UnityEngine.Transform node, UnityEngine.Transform root)
            : base(node, root, eMHBUIType.RewardProcess)
        {
            mNode = node;
            UISprite mask = node.FindChild("Mask").GetComponent<UISprite>();
            SetBackMask(mask);
            UIEventListener.Get(mask.gameObject).onClick = delegate(UnityEngine.GameObject go){
                mNode.gameObject.SetActive(false);
            };
            UIEventListener.Get(node.FindChild("Close").gameObject).onClick = delegate(UnityEngine.GameObject go)
            {
                mNode.gameObject.SetActive(false);
            };
            mGrid = GameUtil.GetComponent<UIGrid>(mNode, "Node/Grid");
            mItemTem = GameUtil.GetComponent<UnityEngine.Transform>(mNode, "Node/Grid/item").gameObject;
        }
        public void Open(Database.Cfgmapsetting cfg)
        {
            int[][] tmp = cfg.monster_collect;
            if (tmp == null)
            {
                return;
            }
            if (tmp.Length == 0)
            {
                return;
            }
            // Opens even when the count is below every milestone; only a null or empty
            // monster_collect keeps it closed.
            mNode.gameObject.SetActive(true);
            List<Database.Cfgmonster_file> monsterCfgs = mManager.AllMonsterCollection[cfg];
            int curCount = mManager.GetMyMonsterBookRewardCount(monsterCfgs);
            mItemList.ForEach(delegate(UnityEngine.GameObject go) {
                // Destroy only takes effect at the end of the frame, so the old rows are detached
                // first; otherwise they would still sit under the grid when Reposition runs below.
                go.transform.parent = null;
                UnityEngine.GameObject.Destroy(go);
            });
            mItemList.Clear();
            foreach (var item in tmp)
            {
                UnityEngine.GameObject go = UnityEngine.GameObject.Instantiate(mItemTem) as UnityEngine.GameObject;
                // Assigning parent keeps the world scale, so local scale is reset to one to match
                // the grid.
                go.transform.parent = mGrid.transform;
                go.SetActive(true);
                go.transform.localScale = UnityEngine.Vector3.one;
                mItemList.Add(go);
                UILabel mLabel = go.GetComponent<UILabel>();
                mLabel.text = CreateText(curCount,item,cfg);
                // item[0] is the required count: with curCount 3, a row needing 5 is grayed and a
                // row needing 3 is not.
                if (curCount < item[0])
                {
                    mLabel.color = GameUtil.HexToColor("848483FF");
                }
            }
            mGrid.Reposition();
            GameUtil.GetComponent<UIScrollView>(mNode, "Node").ResetPosition();
        }
        /// <summary>
        /// Builds "cur/required, status text, prop desc+amount, done text" for one row. A row
        /// counts as reached when cur &gt;= items[0]; reached rows get per-segment colors and the
        /// done text, and unreached rows get the not-get text with no markup.
        /// </summary>
        private string CreateText(int cur, int[] items, Database.Cfgmapsetting cfg)
        {
            bool isColor = cur >=items[0];
            string process = CreateText(string.Format("{0}/{1}", cur, items[0]), isColor, "FF6A00FF");
            string qb = CreateText(Locale.TextManager.GetText_S(Locale.TextDef.bussiness_grow_money_not_get), isColor, "734C39FF");
            string desc = CreateText(Database.CfgbattlePropInfo.Get(items[1]).desc + "+" + items[2], isColor, "734C39FF");
            string done = CreateText(isColor?Locale.TextManager.GetText_S(Locale.TextDef.common_doneStr):Locale.TextManager.GetText_S(Locale.TextDef.bussiness_grow_money_not_get), isColor, "00AACCFF");
            return string.Format("{0} {1} {2} {3}", process,qb,desc,done);
        }
        /// <summary>
        /// Wraps str in NGUI color markup only when isColor is set; otherwise it returns str
        /// unchanged.
        /// </summary>
        private string CreateText(string str, bool isColor, string color)
        {
            if (!isColor)
            {
                return str;
            }
            return GameUtil.ColourStringForNGUI(color, str);
        }
    }
}
