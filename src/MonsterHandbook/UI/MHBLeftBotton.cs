/*
 * Fills the lower-left info block of the monster handbook for one monster entry and wires up its
 * two buttons. RefrashInfo stores the monster config and asks IsUnLock for the player's unlocked
 * record. It then branches to RefrashLockInfo or RefrashUnLockInfo, and both of these first call
 * RefrashWDinfo for the area and description text. The locked branch shows the unlock reward and
 * grays out the attribute button, while the unlocked branch shows kill progress toward the extra
 * target and re-enables the button. The button handler reads mMonsterCfg, so it only acts after
 * RefrashInfo has run for some entry.
 */
using UnityEngine;
using PelnoTra;
using UniScene;
using Common;
using Data;
using Database;
using LuaInterface;
namespace MonsterHandbook.UI
{
    class MHBLeftBotton : MHBUIBase
    {
        /// <summary>
        /// Set by RefrashInfo and null until then, which makes IsUnLock return null and the
        /// attribute button do nothing.
        /// </summary>
        private Database.Cfgmonster mMonsterCfg;
        private UILabel mLabel;
        private GameObject mUnLockInfo;
        private UILabel mExtraTargetLabel;
        private GameObject mBtn;
        
        private UILabel mWhere;
        private UILabel mDetail;
        private GameObject mlockinfo;
        /// <summary>
        /// Child paths are resolved once here: if lockinfo, lockinfo/reward/unlockinfo, btn or
        /// camera is absent under node, FindChild yields null and reading its gameObject throws.
        /// </summary>
        public MHBLeftBotton(Transform node, Transform root)
            : base(node, root, eMHBUIType.LeftBotton)
        {
            mlockinfo = node.FindChild("lockinfo").gameObject;
            mWhere = GameUtil.GetComponent<UILabel>(node, "lockinfo/where/Label");
            mDetail = GameUtil.GetComponent<UILabel>(node, "lockinfo/detail/Label");
            mLabel = GameUtil.GetComponent<UILabel>(node, "lockinfo/reward");
            mUnLockInfo = node.FindChild("lockinfo/reward/unlockinfo").gameObject;
            mExtraTargetLabel = GameUtil.GetComponent<UILabel>(mUnLockInfo, "num");
            mBtn = node.FindChild("btn").gameObject;
            // Lets each label's box collider follow its text size as the area and detail text
            // change from entry to entry.
            mWhere.autoResizeBoxCollider = true;
            mDetail.autoResizeBoxCollider = true;
            // Opens the attribute area for the current monster only when IsUnLock finds an
            // unlocked record for it.
            UIEventListener.Get(mBtn.gameObject).onClick = delegate(GameObject sender)
            {
                Network.Messages.MonsterBook mb = IsUnLock();
                if (mb == null)
                {
                    return; ;
                }
                if (mManager.GetMonsterBook(mMonsterCfg.ID)!=null)
                {
                    GetUIArea<MHBAtt>().Show(mMonsterCfg);
                }
            };
            UIEventListener.Get(node.FindChild("camera").gameObject).onClick = delegate(GameObject sender)
            {
                CameraPanel.Open();
            };
        }
        public void RefrashInfo(Database.Cfgmonster_file cfg)
        {
            mMonsterCfg = Database.Cfgmonster.Get(cfg.monster_id);
            Network.Messages.MonsterBook mb =  IsUnLock();
            // unlock is true when there is no unlocked record, so the unlock-info block is shown
            // only for unlocked monsters.
            bool unlock = mb == null;
            mUnLockInfo.gameObject.SetActive(!unlock);
            mlockinfo.gameObject.SetActive(true);
            // Scrolls the info view back to its start, so an entry scrolled earlier does not leave
            // the new text offset.
            GameUtil.GetComponent<UIScrollView>(mRoot, "lockinfo").ResetPosition();
            if (mb == null)
            {
                
                RefrashLockInfo(cfg);
            }
            else
            {
                RefrashUnLockInfo(mb, cfg);
            }
        }
        private void RefrashWDinfo(Database.Cfgmonster_file cfg)
        {
            mWhere.text = cfg.monster_area;
            mDetail.text = "";
            // Any record for the monster, even one whose m_isUnlock is false, shows the full
            // description instead of an unlock hint.
            if (mManager.GetMonsterBook(cfg.monster_id) != null)
            {
                mDetail.text = cfg.monster_desc;
                return;
            }
            // unlock_way[0] picks the hint: 1 appends the unlock-by-camera text, 2 appends the
            // unlock-by-kill text with unlock_way[1] formatted in, and any other value leaves the
            // detail empty.
            if (cfg.unlock_way[0] == 1) //摄像机拍
            {
                mDetail.text += Locale.TextManager.GetText_S(Locale.TextDef.monster_unlockbycam);
            }
            if (cfg.unlock_way[0] == 2)//击杀某类怪获得
            {
                mDetail.text += string.Format(Locale.TextManager.GetText_S(Locale.TextDef.monster_unlockbykill), cfg.unlock_way[1]); 
            }
        }
        //{type,item,count}
        //reward:{type,texp},
        private void RefrashLockInfo(Database.Cfgmonster_file cfg)
        {
            RefrashWDinfo(cfg);
            // unlock_reward[0] picks the reward row: 1 shows experience with amount
            // unlock_reward[1]; 2 shows an item whose id comes from GetItemID(unlock_reward[1])
            // with amount unlock_reward[2], so {2, 5, 30} shows "+30" with that item's icon. Any
            // other type leaves both rows as the previous entry left them.
            if (cfg.unlock_reward[0] == 1) {
                GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Exp").gameObject.SetActive(true);
                GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Coin").gameObject.SetActive(false);
                GameUtil.GetComponent<UILabel>(mlockinfo, "reward/Exp/Exp/Label").text = "+" + cfg.unlock_reward[1];
            }
            if (cfg.unlock_reward[0] == 2){
                GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Exp").gameObject.SetActive(false);
                GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Coin").gameObject.SetActive(true);
                GameUtil.GetComponent<UILabel>(mlockinfo, "reward/Coin/Coin/Label").text = "+" + cfg.unlock_reward[2];
                GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Coin/Icon").spriteName = "item_" + Cfgitem.Get(GetItemID(cfg.unlock_reward[1])).iconPath;
            }
            
            mUnLockInfo.gameObject.SetActive(false);
            mLabel.enabled = true;

            // While the entry is locked the button takes no taps and is drawn gray;
            // RefrashUnLockInfo reverses both.
            mBtn.GetComponent<BoxCollider>().enabled = false;
            mBtn.GetComponent<UISpriteEx>().SetGray();

        }
        private void RefrashUnLockInfo(Network.Messages.MonsterBook mb,Database.Cfgmonster_file cfg)
        {
            RefrashWDinfo(cfg);
            string reward = "";
            // Bonus text is built only from a two-element extra_bonus whose first element resolves
            // to a battle prop, giving "desc+amount"; otherwise the reward label is set empty.
            if (cfg.extra_bonus != null && cfg.extra_bonus.Length == 2)
            {
                Database.CfgbattlePropInfo item = Database.CfgbattlePropInfo.Get(cfg.extra_bonus[0]);
                if (item != null)
                {
                    reward = string.Format("{0}+{1}", item.desc, cfg.extra_bonus[1]);
                }
            }
            GameUtil.GetComponent<UILabel>(mUnLockInfo, "where").text = cfg.monster_area;
            // Once kills reach extra_target, the target is passed in both count slots, so progress
            // shows capped at the target: with a target of 10 and 12 kills the arguments are 10
            // and 10 instead of 12 and 10.
            if (mb.m_kill >= cfg.extra_target)
            {
                mExtraTargetLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.monster_extra_get), cfg.extra_target, cfg.extra_target, cfg.monster_name);
            }
            else
            {
                mExtraTargetLabel.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.monster_extra), mb.m_kill, cfg.extra_target, cfg.monster_name);
            }

            GameUtil.GetComponent<UILabel>(mUnLockInfo, "Reward/Label").text = reward;

            GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Exp").gameObject.SetActive(false);
            GameUtil.GetComponent<UISprite>(mlockinfo, "reward/Coin").gameObject.SetActive(false);
            mLabel.enabled = false;

            mBtn.GetComponent<BoxCollider>().enabled = true;
            mBtn.GetComponent<UISpriteEx>().SetNormal();
            // AddMissingComponent adds the hover color and press scale behaviours only when
            // absent, so repeated refreshes do not stack them.
            NGUITools.AddMissingComponent<UIButtonColor>(mBtn.gameObject);
            NGUITools.AddMissingComponent<UIButtonScale>(mBtn.gameObject);
        }

        /// <summary>
        /// Returns the player's record for the current monster only when the monster config, a
        /// handbook record, the monster_file config and the unlocked flag are all present; any
        /// missing step returns null, which callers treat as locked.
        /// </summary>
        private Network.Messages.MonsterBook IsUnLock()
        {
            if (mMonsterCfg == null)
            {
                return null;
            }
            if (mManager.GetMonsterBook(mMonsterCfg.ID) == null)
            {
                return null;
            }
            Database.Cfgmonster_file cfg = Database.Cfgmonster_file.Get(mMonsterCfg.ID);
            if (cfg == null)
            {
                return null;
            }
            Network.Messages.MonsterBook mb = mManager.GetMonsterBook(mMonsterCfg.ID);
            if(mb==null)
            {
                return null;
            }
            if(!mb.m_isUnlock)
            {
                return null;
            }
            return mb;
        }
    }
}
