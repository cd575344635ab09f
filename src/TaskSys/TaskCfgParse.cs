/*
 * Turns a task's description template into display text by filling numbered placeholders from the
 * task config. DescParse replaces {0} with the task map's display name when that map exists, then
 * fills {1} and {2} by task sub-type from target_conf or target_conf_params. Hand-in tasks use two
 * helpers that read target_conf as (item id, count) pairs to build a quality-coloured label and a
 * list of item names.
 */
using System;
using Common.ResourceManager;
using Database;
using Goods;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace TaskSys
{
    class TaskCfgParse
    {
        #region public API
        public static string DescParse(Cfgtask cfg, string inDesc)
        {
            eTaskSubType subType = (eTaskSubType)cfg.sub_type;
            // A placeholder with no matching config stays in the text as written; for example, {1}
            // remains when the monster id has no config.
            string result = inDesc;

            Cfgmapsetting mapSetting = Cfgmapsetting.Get(cfg.maps);
            if (mapSetting != null)
            {
                result = result.Replace("{0}", mapSetting.show_name);
            }
            switch (subType)
            {
                case eTaskSubType.KillMonster:
                    // Sub-types that read target_conf[0] or target_conf_params[0] need those
                    // arrays to have an entry, and Collect and Gather also read target_conf[1] as
                    // the count.
                    Cfgmonster cfgmosnter = Cfgmonster.Get(cfg.target_conf[0]);
                    if (cfgmosnter != null)
                        result = result.Replace("{1}", cfgmosnter.ShowName);
                    break;
                case eTaskSubType.Dialogue:
                    Cfgnpc npc = Cfgnpc.Get(cfg.target_conf_params[0]);
                    if (npc != null)
                        result = result.Replace("{1}", npc.name);
                    break;
                case eTaskSubType.Collect:
                    // Collect and Gather fill the same slots. For target_conf [id, 5] and the text
                    // "Collect {1} {2}", {1} becomes 5 and {2} becomes the item's name.
                    result = result.Replace("{1}", cfg.target_conf[1].ToString());//道具数量
                    Cfgitem item = Cfgitem.Get(cfg.target_conf[0]);//收集道具名称
                    if (item != null)
                        result = result.Replace("{2}", item.name);
                    break;
                case eTaskSubType.Gather:
                    Cfgitem gatherItem = Cfgitem.Get(cfg.target_conf[0]);//收集道具名称
                    if (gatherItem != null)
                        result = result.Replace("{2}", gatherItem.name);
                    result = result.Replace("{1}", cfg.target_conf[1].ToString());
                    break;
                case eTaskSubType.UseItem:
                    Cfgitem usedItem = Cfgitem.Get(cfg.target_conf[0]);
                    if (usedItem != null)
                        result = result.Replace("{1}", usedItem.name);
                    break;
                case eTaskSubType.DoSth:
                    Cfgitem targetItem = Cfgitem.Get(cfg.target_conf[0]);
                    if (targetItem != null)
                        result = result.Replace("{1}", targetItem.name);
                    break;
                case eTaskSubType.HandIn:
                    // Both label parts share one colour taken from the hand-in quality: {1} shows
                    // the quality name and {2} the item names.
                    int nQuality = GetHandinItemQuality(cfg);
                    string rgbStr = GoodsValue.GetRGBColor(nQuality);
                    result = result.Replace("{1}", GameUtil.ColourStringForNGUI(rgbStr, GoodsValue.GetQualityColorName(nQuality)));
                    result = result.Replace("{2}", GameUtil.ColourStringForNGUI(rgbStr, GetHandinItemName(cfg)));
                    break;
                case eTaskSubType.GameLevel://挑战模式
                    break;
                case eTaskSubType.RealTimeFight://修为任务
                    break;
                default:
                    break;
            }
            return result;
        }
        private static string GetHandinItemName(Cfgtask cfg)
        {
            string result = "";
            int[] target_confs = cfg.target_conf;
            // Only a non-empty, even-length array is read; an odd length, such as three entries,
            // gives an empty name.
            if (target_confs.Length > 0 && target_confs.Length % 2 == 0)
            {
                Dictionary<int, int> dicTypeId = new Dictionary<int, int>();
                for (int i = 0; i < target_confs.Length; i += 2)
                {
                    // Dictionary.Add throws ArgumentException when the same item id appears twice
                    // in target_conf.
                    dicTypeId.Add(target_confs[i], target_confs[i + 1]);
                    // Ids up to ITEM_EQUIP_START_TAG are looked up as items, and larger ones as
                    // equipment.
                    if (target_confs[i] <= (int)ItemDefine.ITEM_EQUIP_START_TAG)
                    {
                        Cfgitem taskAwardItem = Cfgitem.Get(target_confs[i]);
                        if (taskAwardItem != null)
                            result += taskAwardItem.name + "，";
                    }
                    else
                    {
                        Cfgequipment taskAwardItem = Cfgequipment.Get(target_confs[i]);
                        if (taskAwardItem != null)
                            result += taskAwardItem.Name + "，";
                    }
                }
                // Each name is followed by a full-width comma, and the regex removes only the
                // final one, so two items give "A，B".
                result = Regex.Replace(result, "，$", "");
            }
            return result;
        }
        private static int GetHandinItemQuality(Cfgtask cfg)
        {
            int result = 0;
            int[] target_confs = cfg.target_conf;
            if (target_confs.Length > 0 && target_confs.Length % 2 == 0)
            {
                Dictionary<int, int> dicTypeId = new Dictionary<int, int>();
                for (int i = 0; i < target_confs.Length; i += 2)
                {
                    dicTypeId.Add(target_confs[i], target_confs[i + 1]);
                    if (target_confs[i] <= (int)ItemDefine.ITEM_EQUIP_START_TAG)
                    {
                        Cfgitem taskAwardItem = Cfgitem.Get(target_confs[i]);
                        if (taskAwardItem != null)
                            result = taskAwardItem.quality;
                    }
                    else
                    {
                        Cfgequipment taskAwardItem = Cfgequipment.Get(target_confs[i]);
                        if (taskAwardItem != null)
                            result = taskAwardItem.QualityType;
                    }
                }
            }
            return result;
        }
        #endregion

    }
}
