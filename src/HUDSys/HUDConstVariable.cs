/*
 * Fixed HUD values shared across the system: lifetimes and ranges, a far-off sentinel position, a
 * colour table keyed by eHUDUnitColor, and the combat-message prefix tables. HUDBase returns the
 * sentinel position for missing entities, missing cameras and points behind the camera. Colour
 * lookups index the dictionary directly, so any eHUDUnitColor without an entry throws
 * KeyNotFoundException; the hex-based entries call HUDBase.ConvertColorFromHex while the static
 * fields initialise.
 */
using System.Collections.Generic;

namespace HUDSys
{
    using UnityEngine;

    //HUD常量统计
    static class HUDConstVariable
    {
        public const float HUDObjNormalLifeTime = 10;
        public const float HUDObjCombatStreamerLifeTime = 10;//ui特效生命周期
        public const float HUDStreamerLifeTime = 1;//ui特效生命周期
        public const float HUDHideRang = 30;//隐藏范围
        public const float HUDHideRangAngle = 60;
        public const float HUDDialogueRange = 20f;//当角色距离超过20米后，放弃任务，脱离交互关系

        public static Vector3 HUDHeapOffset = new Vector3(0, 1.5f, 0);
        //目标点位置
        public static Vector3 HUDObjectExcetionLocation = new Vector3(0, 100000, 0);

        //染色表
        public static Dictionary<eHUDUnitColor, Color> HUDUnitColorLib = new Dictionary<eHUDUnitColor, Color>() {
            { eHUDUnitColor.Red, new Color(1f, 0.23529412f, 0f, 1f) },
            { eHUDUnitColor.Blue, new Color(0f, 0f, 1f) },
            { eHUDUnitColor.Green, new Color(0f, 1f, 0.4f, 1f) },
            { eHUDUnitColor.Yellow, new Color(1f, 0.99215686f, 0.79607844f, 1f) },
            { eHUDUnitColor.Orange, new Color(0.8980392f, 0.4509804f, 0.12156863f, 1f) },
            { eHUDUnitColor.White, new Color(1f, 1f, 1f) },
            { eHUDUnitColor.NpcNameColor, new Color(1f, 0.7882353f, 0.19215687f, 1f) },
            { eHUDUnitColor.PetAttack, new Color(1f, 0.99215686f, 0.79607844f, 1f) },
            { eHUDUnitColor.Crit, new Color(1f, 0.87058824f, 0.42352942f, 1f) },
            { eHUDUnitColor.Dodge, new Color(1f, 0.23529412f, 0f, 1f) },
            { eHUDUnitColor.SunderArmor, new Color(1f, 0.87058824f, 0.42352942f, 1f) },

            { eHUDUnitColor.SelfNameColor, HUDBase.ConvertColorFromHex("29CAFFFF") },
            { eHUDUnitColor.LoverNameColor, HUDBase.ConvertColorFromHex("FF7AFFFF") },
            { eHUDUnitColor.FriendNameColor, HUDBase.ConvertColorFromHex("63FFF6FF") },
            { eHUDUnitColor.MemberNameColor, HUDBase.ConvertColorFromHex("E9C2A6FF") },
            { eHUDUnitColor.TeamerNameColor, HUDBase.ConvertColorFromHex("238E23FF") },
            { eHUDUnitColor.StrangerNameColor, HUDBase.ConvertColorFromHex("FFFFFFFF") },
            { eHUDUnitColor.CouldbeAttackNameColor, HUDBase.ConvertColorFromHex("E47833FF") },
            { eHUDUnitColor.EnemyNameColor, HUDBase.ConvertColorFromHex("FF3000FF") },
            { eHUDUnitColor.KillerNameColor, HUDBase.ConvertColorFromHex("FF3000FF") },
            { eHUDUnitColor.DeadNameColor, HUDBase.ConvertColorFromHex("A8A8A8FF") },
            { eHUDUnitColor.FamilyColor, HUDBase.ConvertColorFromHex("A6FF7AFF") },
        };

        /// <summary>
        /// Order is the precedence AnalyzeCombatMsg uses: the first entry whose bits overlap the
        /// attack type supplies the only prefix, so SunderArmor wins over Crit when both are set.
        /// </summary>
        public static List<eHUDCombatMsgType> HUDCombatMsgTypeLib = new List<eHUDCombatMsgType>() { eHUDCombatMsgType.Default, eHUDCombatMsgType.SunderArmor, eHUDCombatMsgType.Crit, eHUDCombatMsgType.Hit, eHUDCombatMsgType.Dodge };
        /// <summary>
        /// Single-character prefixes for combat text; Default and Hit add nothing, and entries
        /// absent from HUDCombatMsgTypeLib are reached only by direct lookup, such as the Pet key
        /// in AnalyzeCombatMsg.
        /// </summary>
        public static Dictionary<eHUDCombatMsgType, string> HUDCombatMsgTypeResLib = new Dictionary<eHUDCombatMsgType, string>() {
            { eHUDCombatMsgType.Default, "" },
            { eHUDCombatMsgType.SunderArmor, "d" },
            { eHUDCombatMsgType.Crit, "b" },
            { eHUDCombatMsgType.Hit, "" },
            { eHUDCombatMsgType.Dodge, "f" },
            { eHUDCombatMsgType.Recover, "a" },//因为被技能需要，所以加了这个
            { eHUDCombatMsgType.Pet, "e" },

            {eHUDCombatMsgType.Cure,"g"},
            {eHUDCombatMsgType.Miss,"h"},
            {eHUDCombatMsgType.Frozen,"i"},
            {eHUDCombatMsgType.Slow,"j"},
            {eHUDCombatMsgType.Speed,"k"},
            {eHUDCombatMsgType.NoMagic,"l"},
            {eHUDCombatMsgType.Bleed,"m"},
            {eHUDCombatMsgType.Fire,"n"},
            {eHUDCombatMsgType.Dizziness,"o"},
        };

        #region HUDManager scheme
        public static string HUDDefalutScheme = "HUDDefalutScheme";
        public static string HUDPveScheme = "HUDPveScheme";
        public static string HUDPvpScheme = "HUDPvpScheme";
        public static string HUDNativeScheme = "HUDPvpScheme";
        #endregion
    }
}
