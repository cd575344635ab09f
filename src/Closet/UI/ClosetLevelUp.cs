/*
 * Runs the closet level-up popup. On construction it shows the popup node, hides the center player
 * model, subscribes to the manager's level-up event and two property signals, and fills the level,
 * score and stat rows from the local player's properties. Later score and level changes reach
 * those handlers and all end up in RefrashScore and RefrashLevel, which call RefrashAction so the
 * owning panel can redraw its own summary. The level-up button asks the manager to level up only
 * when the cached score reaches the cached experience requirement. The close button and Release
 * both unsubscribe, guarded by needRemoveEvent so the handlers come off at most once.
 */
using UnityEngine;
using Database;
using Locale;

namespace Closet.UI
{
    /// <summary>
    /// Registered in the shared UI table under CpLevelUp, so building a new instance replaces any
    /// earlier one there.
    /// </summary>
    class ClosetLevelUp : ClosetUIBase
    {
        /// <summary>
        /// Latest closet score and the experience needed at the current level, cached by
        /// RefrashScore for the level-up button check.
        /// </summary>
        private int m_score = 0;
        private int m_exp = 0;
        /// <summary>
        /// True while the three subscriptions made in the constructor are active, and cleared once
        /// they are removed, so the close button and Release don't unsubscribe twice.
        /// </summary>
        private bool needRemoveEvent = false;
        /// <summary>
        /// Highest Level found in the fashion collection level table, or 0 if the table has no
        /// rows; set once by ComputeMaxLevel before any refresh reads it.
        /// </summary>
        private int mMaxLevel = 0;
        /// <summary>
        /// Invoked after every score or level refresh and on close; ClosetPanel sets it to its own
        /// RefrashScore.
        /// </summary>
        public System.Action RefrashAction;
        public ClosetLevelUp(Transform node, ClosetPanelCenter panelCenter, Transform root) :
            base(node, root, eClosetUIType.CpLevelUp)
        {
            // Must run before the refreshes at the end of the constructor, which compare against
            // mMaxLevel.
            ComputeMaxLevel();
            node.gameObject.SetActive(true);
            // Closing only hides the node and shows the player model again; the instance itself is
            // kept.
            UIEventListener.Get(node.FindChild("close").gameObject).onClick = (GameObject go) =>
            {
                node.gameObject.SetActive(false);
                panelCenter.ShowPlayer(true);
                if (RefrashAction != null)
                    RefrashAction();
                if (needRemoveEvent)
                {
                    mManager.CloseLevelUpEvent -= new Closet.Model.ClosetLevelUp(MManager_CloseLevelUpEvent);
                    Game.Sig.property.slot_AttributeChange_int -= new Game.SigDef.AttributeChange_int(Property_slot_AttributeChange_int);
                    Game.Sig.property.slot_BattleProp -= new Game.SigDef.BattleProp(Property_slot_BattleProp);
                    needRemoveEvent = false;
                }   

            };
            UIEventListener.Get(node.FindChild("levelup").gameObject).onClick = (GameObject go) =>
            {
            	// Uses the values cached by the latest RefrashScore: score 120 against exp 100
            	// sends the level-up request, while score 80 shows a prompt and plays a sound
            	// instead.
            	if (m_score >= m_exp)
                    mManager.LevelUp();
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.fashion_string_1)
                        , null, null, 0, MsgPriority.Low);
                    EventSound.play(22);
                }
            };
            // The mask sprite is stretched to the full UI screen size.
            UISprite mask = GameUtil.GetComponent<UISprite>(node, "Mask");
            if ( mask!= null)
            {
                mask.width = GameUtil.GetUIScreenWidth();
                mask.height = GameUtil.GetUIScreenHeight();
            }
            // The center model is hidden while the popup covers it.
            panelCenter.ShowPlayer(false);
            // These three subscriptions are paired with the removals in the close handler and in
            // Release.
            mManager.CloseLevelUpEvent += new Closet.Model.ClosetLevelUp(MManager_CloseLevelUpEvent);
            Game.Sig.property.slot_AttributeChange_int += new Game.SigDef.AttributeChange_int(Property_slot_AttributeChange_int);
            Game.Sig.property.slot_BattleProp += new Game.SigDef.BattleProp(Property_slot_BattleProp);
            needRemoveEvent = true;
            // Initial fill, level first and then score, both from the stored base props.
            RefrashLevel(mLP.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel));
            RefrashScore(mLP.props.GetBaseProp<int>(RolebaseAttribute.PriProp_ClosetScore));
        }
        /// <summary>
        /// Called from Dispose; it removes the subscriptions only if the close button has not
        /// already done so.
        /// </summary>
        protected override void Release()
        {
            if (needRemoveEvent)
            {
                mManager.CloseLevelUpEvent -= new Closet.Model.ClosetLevelUp(MManager_CloseLevelUpEvent);
                Game.Sig.property.slot_AttributeChange_int -= new Game.SigDef.AttributeChange_int(Property_slot_AttributeChange_int);
                Game.Sig.property.slot_BattleProp -= new Game.SigDef.BattleProp(Property_slot_BattleProp);
                needRemoveEvent = false;
            }
        }
        private void ComputeMaxLevel()
        {
            // Keeps the largest Level over all table rows; rows with levels 1, 2 and 5 give 5.
            foreach (var data in CfgfashionCollectionLevel.GetAll())
            {
                mMaxLevel = (mMaxLevel > data.Level) ? mMaxLevel : data.Level;
            }
        }
        private void MManager_CloseLevelUpEvent(uint level)
        {
            // The manager reports the new level, which is drawn straight away after the sound.
            EventSound.play(31);
            RefrashLevel(level);
        }
        private void Property_slot_AttributeChange_int(PelnoTra.Character owner, RolebaseAttribute type, int value, bool relativeValue)
        {
            // Changes for any character other than the local player are ignored.
            if (owner != mLP)
                return;
            if (type == RolebaseAttribute.PriProp_ClosetScore)
                RefrashScore(value);
            // A level change also refreshes the score, because the experience requirement is
            // looked up by level.
            if (type == RolebaseAttribute.PriProp_ClosetLevel)
            {
                RefrashLevel((uint)value);
                RefrashScore((int)mLP.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetScore));
            }
        }
        /// <summary>
        /// A change to any of the five battle stats shown in the rows redraws them, using the
        /// stored closet level.
        /// </summary>
        private void Property_slot_BattleProp(PelnoTra.Character owner, AllBattleProp type, float value)
        {
            if (type == AllBattleProp.PriProp_HP ||
                type == AllBattleProp.PriProp_PhysicalAttack ||
                type == AllBattleProp.PriProp_MagicAttack ||
                type == AllBattleProp.PriProp_PhysicalDefence ||
                type == AllBattleProp.PriProp_MagicDefence)
            {
                RefrashLevel(mLP.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel));
            }
        }
        /// <summary>
        /// Reads the stored level, clamps it to 0..mMaxLevel and takes that row's Exp as the
        /// requirement, or 0 if the row is absent. At or above the max level the score and button
        /// nodes are hidden and the tips node shown. The label reads score/exp, for example
        /// "120/100", and the button's listener is enabled only when score &gt;= exp.
        /// </summary>
        private void RefrashScore(int score)
        {
            int level = (int)mLP.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel);
            level = Mathf.Clamp(level, 0, mMaxLevel);
            if (level >= mMaxLevel)
            {
                mRoot.transform.Find("score").gameObject.SetActive(false);
                mRoot.transform.Find("levelup").gameObject.SetActive(false);
                mRoot.transform.Find("tips").gameObject.SetActive(true);
            }
            CfgfashionCollectionLevel cfg = CfgfashionCollectionLevel.Get(level);
            int exp = cfg != null ? cfg.Exp : 0;
            m_score = score;
            m_exp = exp;
            UILabel score_text = GameUtil.GetComponent<UILabel>(mRoot, "score/score");
            if (score_text != null)
                score_text.text = string.Format("{0}/{1}" , score , exp);
            if (mRoot != null)
                GameUtil.GetComponent<UIEventListener>(mRoot, "levelup").enabled = score >= exp;
            if (RefrashAction != null)
                RefrashAction();
        }
        /// <summary>
        /// Writes the level text, then shows a next-level preview unless the level equals
        /// mMaxLevel.
        /// </summary>
        private void RefrashLevel(uint level)
        {
            GameUtil.GetComponent<UILabel>(mRoot, "level").text = level.ToString() +TextManager.GetText_S(TextDef.level) ;
            if (mMaxLevel != level)
                ShowFuture();
            else
                ShowNow();
            if (RefrashAction != null)
                RefrashAction();
        }
        /// <summary>
        /// Shows the current stats as "before". When a next-level row exists, each "after" value is
        /// the current stat minus this level's bonus plus the next level's bonus. For example, HP
        /// 1000 with a bonus of 50 at level 3 and 80 at level 4 shows 1030. A missing current row
        /// counts as a bonus of 0.
        /// </summary>
        private void ShowFuture()
        {
            CfgfashionCollectionLevel cfgbegin = CfgfashionCollectionLevel.Get((int)mLP.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel));
            CfgfashionCollectionLevel cfg = CfgfashionCollectionLevel.Get((int)mLP.props.GetBaseProp<uint>(RolebaseAttribute.PriProp_ClosetLevel) + 1);
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemA/before").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_HP)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemB/before").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_PhysicalAttack)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemC/before").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_MagicAttack)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemD/before").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_PhysicalDefence)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemE/before").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_MagicDefence)).ToString();
            // Without a next-level row the "after" labels keep whatever text they already had.
            if (cfg != null)
            {
                GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemA/after").text = (int)(mLP.props.GetBattleProp(AllBattleProp.PriProp_HP) - 
                    GetCfgAtt(cfgbegin != null ? cfgbegin.Attribute : null , 135) + GetCfgAtt(cfg.Attribute , 135)) + "";
                GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemB/after").text = (int)(mLP.props.GetBattleProp(AllBattleProp.PriProp_PhysicalAttack) - 
                    GetCfgAtt(cfgbegin != null ? cfgbegin.Attribute : null , 136) + GetCfgAtt(cfg.Attribute , 136)) + "";
                GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemC/after").text = (int)(mLP.props.GetBattleProp(AllBattleProp.PriProp_MagicAttack) -
                    GetCfgAtt(cfgbegin != null ? cfgbegin.Attribute : null, 137) + GetCfgAtt(cfg.Attribute, 137)) + "";
                GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemD/after").text = (int)(mLP.props.GetBattleProp(AllBattleProp.PriProp_PhysicalDefence) - 
                    GetCfgAtt(cfgbegin != null ? cfgbegin.Attribute : null, 138) + GetCfgAtt(cfg.Attribute, 138)) + "";
                GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemE/after").text = (int)(mLP.props.GetBattleProp(AllBattleProp.PriProp_MagicDefence) - 
                    GetCfgAtt(cfgbegin != null ? cfgbegin.Attribute : null, 139) + GetCfgAtt(cfg.Attribute, 139)) + "";
            }
        }
        /// <summary>
        /// At max level there is no next level: the current stats go into the "after" labels, while
        /// the "before" labels, middle sprites and level-up button are hidden and the tips shown.
        /// </summary>
        private void ShowNow()
        {
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemA/after").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_HP)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemB/after").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_PhysicalAttack)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemC/after").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_MagicAttack)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemD/after").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_PhysicalDefence)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemE/after").text = ((int)mLP.props.GetBattleProp(AllBattleProp.PriProp_MagicDefence)).ToString();
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemA/before").gameObject.SetActive(false);
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemB/before").gameObject.SetActive(false);
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemC/before").gameObject.SetActive(false);
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemD/before").gameObject.SetActive(false);
            GameUtil.GetComponent<UILabel>(mRoot, "backB/ItemE/before").gameObject.SetActive(false);
            GameUtil.GetComponent<UISprite>(mRoot, "backB/ItemA/middle").gameObject.SetActive(false);
            GameUtil.GetComponent<UISprite>(mRoot, "backB/ItemB/middle").gameObject.SetActive(false);
            GameUtil.GetComponent<UISprite>(mRoot, "backB/ItemC/middle").gameObject.SetActive(false);
            GameUtil.GetComponent<UISprite>(mRoot, "backB/ItemD/middle").gameObject.SetActive(false);
            GameUtil.GetComponent<UISprite>(mRoot, "backB/ItemE/middle").gameObject.SetActive(false);
            mRoot.transform.Find("levelup").gameObject.SetActive(false);
            mRoot.transform.Find("tips").gameObject.SetActive(true);
        }
        /// <summary>
        /// Each data row is an [attribute id, value] pair. The value of the first row whose id
        /// matches is returned, or 0 for null, empty or no match; for example, {{136, 20}, {137,
        /// 15}} with attid 137 gives 15.
        /// </summary>
        private float GetCfgAtt(float[][]data, float attid)
        {
            //当前的属性值
            if (data == null)
                return 0;
            if (data.Length == 0)
                return 0;
            for (int i = 0; i < data.Length; ++i)
            {
                if (data[i][0] == attid)
                    return data[i][1];
            }
            return 0;
        }
    }
}
