/*
 * Pools combat-text styles so each floating number can reuse a style object instead of allocating
 * one. GetStreamerStyle hands out a pooled style whose MsgType equals the requested type, or
 * builds a new one; RecycleStreamerStyle clears a style and returns it to the pool. New styles are
 * chosen by stripping the direction flags, picking the self-or-friend, enemy or buff style class
 * with its colour, and falling back to the broad combat side when no specific case matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HUDSys
{
    class HUDStreamerStyleLib
    {
        UnityEngine.Color col_DB3100 = new Color( 0.85882354f, 0.19215687f, 0f );
        UnityEngine.Color col_FF5454 = new Color( 1f, 0.32941177f, 0.32941177f );
        UnityEngine.Color col_EDFF58 = new Color( 0.92941177f, 1f, 0.34509805f );
        UnityEngine.Color col_1BFF56 = new Color( 0.105882354f, 1f, 0.3372549f );
        UnityEngine.Color col_FFFFFF = new Color( 1f, 1f, 1f );
        UnityEngine.Color col_FFBE04 = new Color( 1f, 0.74509805f, 0.015686275f );

        /// <summary>
        /// The capacity of 100 is only the initial size; the pool grows as styles are recycled.
        /// </summary>
        List<HUDStreamerStyle> listUnusedStyle = new List<HUDStreamerStyle>( 100 );

        //构造
        private static HUDStreamerStyleLib mInstance;
        public static HUDStreamerStyleLib Instance
        {
            get
            {
                // Created lazily on first access.
                if (mInstance == null)
                {
                    mInstance = new HUDStreamerStyleLib();
                }
                return mInstance;
            }
        }
        public HUDStreamerStyleLib()
        {

        }

        //获取样式
        public HUDStreamerStyle GetStreamerStyle(eHUDCombatMsgType msgType)
        {
            for (int i = 0; i < listUnusedStyle.Count; ++i)
            {
                // The whole MsgType value is compared, so any difference in flags forces a new
                // style rather than reusing a close match.
                if (listUnusedStyle[i].MsgType == msgType)
                {
                    HUDStreamerStyle style = listUnusedStyle[i];
                    listUnusedStyle.RemoveAt( i );
                    return style;
                }
            }

            return CreateStreamerStyle(msgType);
        }

        public void RecycleStreamerStyle(HUDStreamerStyle style)
        {
            if (style == null)
                return;

            // Cleared before it rejoins the pool; a null style is ignored.
            style.Clear();
            listUnusedStyle.Add( style );
        }

        //区分类型
        private HUDStreamerStyle CreateStreamerStyle( eHUDCombatMsgType msgType )
        {
            HUDStreamerStyle style = null;

            //解析用户方向
            bool isLeft = (msgType & eHUDCombatMsgType.OnUserLeft) == eHUDCombatMsgType.OnUserLeft;
            //去除被解析的区分部分
            eHUDCombatMsgType realType = msgType & (~eHUDCombatMsgType.OnUserLeft);
            // With the OnUserLeft mask above, this strips both direction flags so the switch sees
            // only the kind of message; isLeft has already captured the OnUserLeft bit.
            realType &= ~eHUDCombatMsgType.OnUserLeftForWrap;

            if ((realType & eHUDCombatMsgType.BuffEffect) == eHUDCombatMsgType.BuffEffect)
            {
                // Any type carrying all BuffEffect bits collapses to plain BuffEffect, so every
                // buff variant gets the same style class.
                realType = eHUDCombatMsgType.BuffEffect;
            }

            switch (realType)
            {
                //------------------------------------------己方-----------------------------------
                //己方暴击
                case eHUDCombatMsgType.CriticalHitOnSelfOrFriend:
                    // Constructors still receive the original msgType with its direction flags;
                    // the float argument differs per case.
                    style = new HUDStreamerStyle_SelfOrFriend( isLeft, 0.8f, msgType );
                    style.SetNormalColor( col_DB3100 );
                    break;
                //粉碎防御
                case eHUDCombatMsgType.FantasticHitOnSelfOrFriend:
                    style = new HUDStreamerStyle_SelfOrFriend( isLeft, 1.2f, msgType );
                    style.SetNormalColor( col_DB3100 );
                    break;

                //己方普通攻击
                case eHUDCombatMsgType.ValidHitOnSelfOrFriend:
                    style = new HUDStreamerStyle_SelfOrFriend( isLeft, 1f, msgType );
                    style.SetNormalColor( col_FF5454 );
                    break;
                //己方攻击miss
                case eHUDCombatMsgType.DodgeOnSelfOrFriend:
                    style = new HUDStreamerStyle_SelfOrFriend( isLeft, 0.8f, msgType );
                    style.SetNormalColor( col_EDFF58 );
                    break;
                //己方回血
                case eHUDCombatMsgType.RecoverOnSelfOrFriend:
                case eHUDCombatMsgType.ComboEffectOnSelfOrFriend:
                    style = new HUDStreamerStyle_SelfOrFriend( isLeft, 0.8f, msgType );
                    style.SetNormalColor( col_1BFF56 );
                    break;

                //--------------------------------敌人部分----------------------------------
                //敌人暴击
                case eHUDCombatMsgType.CriticalHitOnEnemy:
                    style = new HUDStreamerStyle_Enemy( isLeft, 1f, msgType );
                    style.SetNormalColor( col_FFFFFF );
                    break;
                //粉碎防御
                case eHUDCombatMsgType.FantasticHitOnEnemy:
                    style = new HUDStreamerStyle_Enemy( isLeft, 1.4f, msgType );
                    style.SetNormalColor( col_FFBE04 );
                    break;

                //敌人普通攻击
                case eHUDCombatMsgType.ValidHitOnEnemy:
                    style = new HUDStreamerStyle_Enemy( isLeft, 1.2f, msgType );
                    style.SetNormalColor( col_FF5454 );
                    break;
                //敌人攻击miss
                case eHUDCombatMsgType.DodgeOnEnemy:
                    style = new HUDStreamerStyle_Enemy( isLeft, 1f, msgType );
                    style.SetNormalColor( col_EDFF58 );
                    break;
                //敌人加血
                case eHUDCombatMsgType.RecoverOnEnemy:
                case eHUDCombatMsgType.ComboEffectOnEnemy:
                    style = new HUDStreamerStyle_Enemy( isLeft, 1f, msgType );
                    style.SetNormalColor( col_1BFF56 );
                    break;

                case eHUDCombatMsgType.BuffEffect:
                    //需要Buff效果
                    style = new HUDStreamerStyle_BuffEffect( isLeft, msgType );
                    break;
                default:
                    break;
            }

            //不存在的样式
            if (style == null)
            {
                // Fallback by side: when realType has all CombatOnEnemy bits the enemy style wins
                // even if the self-or-friend bits also match, because that check runs second; with
                // neither, null is returned.
                if ((realType & eHUDCombatMsgType.CombatOnSelfOrFriend) == eHUDCombatMsgType.CombatOnSelfOrFriend)
                {
                    style = new HUDStreamerStyle_SelfOrFriend( isLeft, 0.8f, msgType );
                    style.SetNormalColor( col_DB3100 );
                }

                if ((realType & eHUDCombatMsgType.CombatOnEnemy) == eHUDCombatMsgType.CombatOnEnemy)
                {
                    style = new HUDStreamerStyle_Enemy( isLeft, 1f, msgType );
                    style.SetNormalColor( col_FFFFFF );
                }
            }

            return style;
        }
    }
}
