/*
 * Shows a popup with the player's collection progress for one map and the reward tied to that
 * exact count. Open reads the map's monster_collect rows and counts unlocked monsters in the map's
 * collection. It opens only if some row's first value equals that count, and the mask and close
 * button both just hide the node.
 */
using System;
using System.Collections.Generic;

namespace MonsterHandbook.UI
{
    /// <summary>
    /// 怪物图鉴集齐奖励的单个进度
    /// </summary>
    class MHBProcess : MHBUIBase
    {
        private UILabel mWhere;
        private UILabel mProcess;
        private UILabel mReward;
        private UnityEngine.Transform mNode;
        public MHBProcess(UnityEngine.Transform node, UnityEngine.Transform root)
            : base(node, root, eMHBUIType.Process)
        {
            mNode = node;
            mWhere = GameUtil.GetComponent<UILabel>(mNode, "where");
            mProcess = GameUtil.GetComponent<UILabel>(mNode, "process");
            mReward = GameUtil.GetComponent<UILabel>(mNode, "reward/Label");
            UISprite mask = node.FindChild("Mask").GetComponent<UISprite>();
            SetBackMask(mask);
            UIEventListener.Get(mask.gameObject).onClick = delegate(UnityEngine.GameObject go) {
                mNode.gameObject.SetActive(false);
            };
            UIEventListener.Get(node.FindChild("Close").gameObject).onClick = delegate(UnityEngine.GameObject go)
            {
                mNode.gameObject.SetActive(false);
            };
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

            List<Database.Cfgmonster_file> monsterCfgs = mManager.AllMonsterCollection[cfg];
            int curCount = mManager.GetMyMonsterBookUnlockCount(monsterCfgs);
            int[] current = null;
            // Rows are {count, propId, amount}, and the last row whose count equals curCount wins.
            // With milestones at 5 and 10 and 5 unlocked, the first row is shown; with 7 unlocked,
            // none matches and the popup stays closed.
            foreach (var item in tmp)
            {
                if (item[0] == curCount)
                {
                    current = item;
                }
            }

            if (current == null)
            {
                return;
            }
            mNode.gameObject.SetActive(true);
            mWhere.text = cfg.show_name;
            // Shows unlocked over total for the map, for example "5/12" when 12 monsters belong to
            // it.
            mProcess.text = string.Format("{0}/{1}", curCount, monsterCfgs.Count);
            mReward.text = Database.CfgbattlePropInfo.Get(current[1]).desc + "+" + current[2];
        }
    }
}
