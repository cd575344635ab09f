/*
 * Shows an unlock tip for one monster. The constructor caches the widgets and hides the node when
 * the mask or the Close button is clicked. Open shows the node and fills in the monster's name and
 * icon and a reward. The reward is shown as either experience or an item, chosen by the first
 * unlock_reward entry.
 */
using UnityEngine;
using MonsterHandbook.Model;
using Database;

namespace MonsterHandbook.UI
{
    class MHBUnlockTips : MHBUIBase
    {
        
        private GameObject mExpReward;
        private GameObject mCoinReward;
        private UISprite mIcon;
        private UILabel mName;
        private UILabel mReward;
        private Transform mNode;
        public MHBUnlockTips(Transform node, Transform root)
            : base(node, root, eMHBUIType.UnlockTips)
        {
            mNode = node;
            mReward = GameUtil.GetComponent<UILabel>(node, "Label");
            mIcon = GameUtil.GetComponent<UISprite>(node, "Sprite");
            var mask = GameUtil.GetComponent<UISprite>(node, "Mask");
            // The mask is registered as the background mask and also closes the tip when clicked.
            SetBackMask(mask);
            UIEventListener.Get(mask.gameObject).onClick = (go) =>
            {
                mNode.gameObject.SetActive(false);
            };
            UIEventListener.Get(mNode.FindChild("Close").gameObject).onClick=(go)=>
            {
                mNode.gameObject.SetActive(false);
            };
            mExpReward = mNode.FindChild("reward/Exp").gameObject;
            mCoinReward = mNode.FindChild("reward/Coin").gameObject;
            mName = GameUtil.GetComponent<UILabel>(mNode, "title");
        }

        public void Open(Cfgmonster_file cfg)
        {
            mNode.gameObject.SetActive(true);
            // This label always gets an "exp" suffix, whatever reward type the config gives.
            mReward.text = string.Format("{0}exp", GetUnlockRewardStr(cfg));
            mName.text = cfg.monster_name;
            mIcon.spriteName = "m_" + Database.Cfgmonster.Get(cfg.monster_id).Icon;
            Reward(cfg);
        }

        private void Reward(Cfgmonster_file cfg)
        {
            // unlock_reward layout: when [0] is 1, it is experience with the amount in [1]. When
            // [0] is 2, [1] goes through GetItemID to find the item and the amount is in [2]. For
            // example {2, 7, 50} shows "+50" with the icon of the item GetItemID(7) returns. Any
            // other type leaves both widgets as they were.
            if (cfg.unlock_reward[0] == 1)
            {
                mExpReward.gameObject.SetActive(true);
                mCoinReward.gameObject.SetActive(false);
                GameUtil.GetComponent<UILabel>(mExpReward,"Label").text = "+" + cfg.unlock_reward[1];
            }
            if (cfg.unlock_reward[0] == 2)
            {
                mExpReward.gameObject.SetActive(false);
                mCoinReward.gameObject.SetActive(true);
                GameUtil.GetComponent<UILabel>(mCoinReward, "Label").text = "+" + cfg.unlock_reward[2];
                GameUtil.GetComponent<UISprite>(mCoinReward, "Icon").spriteName = "item_" + Cfgitem.Get(GetItemID(cfg.unlock_reward[1])).iconPath;
            }
        }
    }

}
