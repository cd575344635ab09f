// 通用音效的播放接口

using System;
using UnityEngine;
using Database;
using Common;

/// <summary>
/// 通过playevent调用
/// </summary>
public static partial class EventSound {
    /// <summary>
    /// Each value is cast to int and used as the row id for CfgEventSoundCfg.Get, so it must match
    /// the event sound config. From LoginPalSound1 = 43 the values count up by one: the Pal sounds
    /// are 43 to 48, Loli 49 to 55, Wiz 56 to 63, Ass 64 to 70 and ui_message 71. Inserting a
    /// member shifts every later id.
    /// </summary>
    public enum TEvent {
        MissionFinish = 1,  // 副本胜利
        PhaseFinish = 2, // 过关
        Buy = 3, // 购买
        Sold = 4, // 售卖、出售
        UIClose = 5, // 关闭界面
        Error = 6, // 操作失败或者报错内容
        OpenBag = 7, // 打开背包音效
        NormalClick = 8, // 点击音效
        LevelUp = 9, // 宠物升级音效
        Transform = 10, // 变身
        Logo = 11, // logo滑出
        PlanesIn = 12, // 飞机滑入
        PlanesOut = 13, // 飞机滑出
        EquipImprove = 14, // 装备进阶
        ItemSelect = 15, // 选择玩法音效
        DiamondMerge = 16, // 宝石合成
        DiamondInlay = 17, // 宝石镶嵌
        GuildCreate = 18, // 公会创建
        /// <summary>
        /// Five to One must stay consecutive (19 to 23) for the Countdown_5 arithmetic; for n = 3
        /// it gives 19 + 5 - 3 = 21, which is Three.
        /// </summary>
        Five = 19, // 倒数数字五
        Four = 20, // 倒数数字四
        Three = 21, // 倒数数字三
        Two = 22, // 倒数数字二
        One = 23, // 倒数数字一
        CombatLose = 24, // 战斗结算失败
        CombatSccess = 25, // 战斗结算胜利
        CombatStart = 26, // 战斗开始
        CombatTimeIsOver = 27, // 战斗倒计时结束
        NewMail = 28, // 收到新邮件
        BagFill = 29, // 背包已经满了
        Introduce = 30, // 打开新手引导后
        StrengthNotEnough = 31, // 体力不足
        AttackSound = 32, // 战斗通用音效
        BeAttackSound = 33, // 受击通用音效
        TransformBack = 34, // 解除变身
        OpenShop = 35, //商城开启音效

        CloseShop = 36,//商城关闭音效
        GetNewMount = 37,//获得新坐骑
        MountUpStar = 38,//坐骑升星级
        CardCancel = 39,//取消选择牌
        CardClick = 40,//选择牌
        CardPage = 41,//牌页面飞入
        LoginCardBreak = 42,//牌碎裂
        LoginPalSound1 = 43,
        LoginPalSound2,
        LoginPalSound3,
        LoginPalSound4,
        LoginPalSound5,
        LoginPalSound6,
        LoginLoliSound1,
        LoginLoliSound2,
        LoginLoliSound3,
        LoginLoliSound4,
        LoginLoliSound5,
        LoginLoliSound6,
        LoginLoliSound7,
        LoginWizSound1,
        LoginWizSound2,
        LoginWizSound3,
        LoginWizSound4,
        LoginWizSound5,
        LoginWizSound6,
        LoginWizSound7,
        LoginWizSound8,
        LoginAssSound1,
        LoginAssSound2,
        LoginAssSound3,
        LoginAssSound4,
        LoginAssSound5,
        LoginAssSound6,
        LoginAssSound7,

        ui_message,

        // First of the countdown numbers (five to one), for playing Countdown_5 + 5 - n.
        Countdown_5 = Five,
    }

    // 注意跟 CfgUiSoundCfg 的type一致
    const int AttackSoundNum = 3;
    /// <summary>
    /// These counts bound the random variant suffix in GetAttackSoundPath and GetBeAttackSoundPath:
    /// attack paths end in 1 to 3, be-attack paths in 1 to 2.
    /// </summary>
    const int BeAttackSoundNum = 2;

    /// <summary>
    /// 通用战斗相关的只需要播放一个音效
    /// </summary>
    
    // 技能
    public const int Skill_ChargeSoundTag = 1;
    /// <summary>
    /// Each SoundTag constant names a category, and the Max constant after it is a count; the two
    /// kinds share one number range, so equal values such as 2 here and in Skill_ActionSoundTag are
    /// unrelated.
    /// </summary>
    public const int Skill_MaxChargeSound = 2; // 蓄力音效里面有几个音效以事实为准
    public const int Skill_ActionSoundTag = 2;
    public const int Skill_MaxActionSound = 3;
    public const int Skill_PrepareSoundTag = 3;
    public const int Skill_MaxPrepareSound = 3;
    public const int Skill_MissileSoundTag = 4;
    public const int Skill_MaxMissileSound = 3;
    public const int Skill_BeAtkSoundTag = 5;
    public const int Skill_MaxBeAtkSound = 3;
    public const int Skill_AbsorbSoundTag = 6; // 吸收
    public const int Skill_MaxAbsorbSound = 3;

    // 人物
    public const int Player_AttackVoiceTag = 10;
    public const int Player_BeAttackSoundTag = 11;


    /// <summary>
    /// 播放表描述不同音效
    /// </summary>
    /// <param name="soundName"></param>
    public static void play(string soundName) {
        Game.Sig.UI.emit_PlaySound(soundName);
    }

    public static void play(int type) {
        // This overload reads the UI sound table rather than the event table, and an unknown type
        // or an empty sound name plays nothing.
        CfgUiSoundCfg cfg = CfgUiSoundCfg.Get(type);
        if (cfg != null && !string.IsNullOrEmpty(cfg.sound)) {
            play(cfg.sound);
        }
    }

    /// <summary>
    /// 播放公共的，一对一的资源
    /// </summary>
    /// <param name="evt"></param>
    public static void play(TEvent evt, bool isLoginResetPath = false) {
        CfgEventSoundCfg cfg = CfgEventSoundCfg.Get((int)evt);
        if (cfg != null) {
            // The config row must still exist for the reset case, which emits an empty sound name
            // instead of the configured path.
            if(isLoginResetPath == true) {
                Game.Sig.UI.emit_PlaySound("");
            }
            else {
                Game.Sig.UI.emit_PlaySound(cfg.sound);
            }
        }
    }

    public static string GetAttackSoundPath(int career) {
        CfgEventSoundCfg cfg = CfgEventSoundCfg.Get((int)TEvent.AttackSound);
        if (cfg != null) {
            var sb = StringUtils.newStringBuilder;
            sb.Append(cfg.sound);
            sb.Append(career.ToString());
            // Random.Range with int arguments excludes the maximum, hence the + 1; with sound
            // "atk", career 2 and a roll of 3 the path is "atk23".
            sb.Append(UnityEngine.Random.Range(1, AttackSoundNum + 1));
            return sb.ToString();
        }
        return string.Empty;
    }

    public static string GetBeAttackSoundPath(int career) {
        // Same layout as the attack path, with a variant of 1 or 2; a missing config row gives an
        // empty string.
        CfgEventSoundCfg cfg = CfgEventSoundCfg.Get((int)TEvent.BeAttackSound);
        if (cfg != null) {
            var sb = StringUtils.newStringBuilder;
            sb.Append(cfg.sound);
            sb.Append(career.ToString());
            sb.Append(UnityEngine.Random.Range(1, BeAttackSoundNum + 1));
            return sb.ToString();
        }
        return string.Empty;
    }

    /// <summary>
    /// 播放带有职业选项的
    /// </summary>
    /// <param name="evt"></param>
    /// <param name="career"></param>
    public static void Play(TEvent evt, int career, bool isLoginResetPath = false) {
        // Unlike the other builders, no random variant is appended. With isLoginResetPath true the
        // path is built but nothing is emitted, whereas play(TEvent) emits an empty name in that
        // case.
        CfgEventSoundCfg cfg = CfgEventSoundCfg.Get((int)evt);
        if (cfg != null) {
            var sb = StringUtils.newStringBuilder;
            sb.Append(cfg.sound);
            sb.Append(career.ToString());
            if (isLoginResetPath == false) {
                Game.Sig.UI.emit_PlaySound(sb.ToString());
            }
        }
    }
}
