/*
 * Builds the material-source list: one cloned row per CfgAccessresources entry that has new_rule 0
 * and an open menu, and, for daily-panel entries, an active daily activity. UpdatePageInfo walks
 * the table from loadNum, waiting a frame after each row it adds. AddPage builds a new row from
 * the off-screen template, or, for an ID already in addClone, only refreshes that row's owned
 * count. OnEnable restarts the walk from the top, and UpdateAll does the same after stopping any
 * walk in progress, so existing rows are refreshed in place instead of duplicated.
 */
using System.Collections.Generic;
using Common;
using Database;
using UnityEngine;
using Goods;

namespace ImproveFoece
{
    public class GetMaterial : MonoBehaviour
    {
        void Awake()
        {
            parent = transform.FindChild("List/Grid").gameObject;

            var trans = transform.FindChild("Clone");
            // The template's labels and icon are written before each copy, so each copy carries
            // the values set for it; the template itself is kept out of view.
            trans.position = GameUtil.Impossible_3DPosition;
            clone = trans.gameObject;
            iconSpr = trans.FindChild("Info/Icon").GetComponent<UISprite>();
            valueLab = trans.FindChild("Info/Value").GetComponent<UILabel>();
            promptLab = trans.FindChild("Prompt").GetComponent<UILabel>();
            getWayLab = trans.FindChild("GetWay").GetComponent<UILabel>();

            iconHeight = iconSpr.height;
        }

        void OnEnable()
        {
            loadNum = 0;
            StartCoroutine(UpdatePageInfo());
        }

        public void UpdateAll()
        {
            // Stopping first keeps two walks from sharing loadNum. The restart only happens while
            // active, since a coroutine cannot start on an inactive object, and OnEnable starts
            // one when it is shown again.
            StopAllCoroutines();
            loadNum = 0;
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(UpdatePageInfo());
            }
        }

        Dictionary<int, Transform> addClone = new Dictionary<int, Transform>();
        System.Collections.IEnumerator UpdatePageInfo()
        {
            var keys = Database.CfgAccessresources.GetAll();

            while (loadNum < keys.Length)
            {
                var dbInfo = keys[loadNum];
                if (dbInfo != null && dbInfo.new_rule == 0 && MainMenuPanel.IsMenuActive((TMenuType)dbInfo.exRelation_UI))
                {
                    if (dbInfo.exRelation_UI != (int)TMenuType.DailyPanel || Singleton<Daily.DailyManager>.Instance.IsDailyActive(dbInfo.exRelation_UI_Son))
                    {
                        AddPage(dbInfo);
                        // Only rows that pass the filter cost a frame.
                        yield return new WaitForEndOfFrame();
                    }
                }
                ++loadNum;
            }

            //上一帧执行顺序不对, 无法正确的得到大小信息, 显示有误, gameObject.SetActive(false/true) 也可以解决 
            var grid = gameObject.GetComponentInChildren<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }

        }

        void AddPage(CfgAccessresources dbInfo)
        {
            Transform trans = null;
            // addClone maps each config ID to its row, so a later walk finds the rows an earlier
            // one built.
            if (addClone.TryGetValue(dbInfo.ID, out trans))
            {
                // Existing row: only the owned count is refreshed, formatted as when first built;
                // the prompt and icon are left as first built.
                var existingLab = trans.FindChild("Info/Value").GetComponent<UILabel>();
                if (dbInfo.Type_id == 84)
                {
                    existingLab.text = dbInfo.Number_display == 1 ? Singleton<BackpackInfoManager>.Instance.GetContainerTypeItemNum(ContainerType.Item_Location_Pet_Bag).ToString() : "-";
                }
                else
                {
                    existingLab.text = dbInfo.Number_display == 1 ? UIData.GetStrNum((uint)BackpackInfoManager.GetItemNum(dbInfo.Type, dbInfo.Type_id), 4) : "-";
                }
                return;
            }
            //get数据
            if (dbInfo.Type_id == 84)
            {
                valueLab.text = dbInfo.Number_display == 1 ? Singleton<BackpackInfoManager>.Instance.GetContainerTypeItemNum(ContainerType.Item_Location_Pet_Bag).ToString() : "-";
            }
            else
            {
                valueLab.text = dbInfo.Number_display == 1 ? UIData.GetStrNum((uint)BackpackInfoManager.GetItemNum(dbInfo.Type, dbInfo.Type_id), 4) : "-";
            }
            promptLab.text = dbInfo.Description_1;
            getWayLab.text = dbInfo.Description_2;
            //图标
            if (dbInfo.Type == 1)
            {
                UIResourPath.SetMoneyIcon((WealthType)dbInfo.Type_id, iconSpr);
            }
            else
            {
                var tpl = Database.Cfgitem.GetFromDict(dbInfo.Type_id);
                UIResourPath.SetAllIcon(ResourceType.Item, iconSpr, (tpl == null ? string.Empty : tpl.iconPath.ToString()));
            }
            //按钮功能
            var page = NGUITools.AddChild(parent, clone);
            if (page != null)
            {
                page.SetActive(true);
                trans = page.transform;
                addClone[dbInfo.ID] = trans;
                // index grows only for new rows, so refreshes leave it unchanged and new rows go
                // below the old ones: index 3 gives y = -313.8.
                trans.localPosition = new Vector3(0f, -104.6f * index, 0f);
                UIEventListener.Get(trans.FindChild("Btn").gameObject).onClick = (GameObject _go) =>
                {
                    // dbInfo is captured per row, so each button opens its own entry's menu and
                    // sub-type.
                    ImproveForcePanel.OpenOtherPanel((TMenuType)dbInfo.exRelation_UI
                                                     , dbInfo.exRelation_UI_Son);
                };
                ++index;
            }
        }
        #region Data
        int loadNum = 0;
        int index = 0;//用作于布局
        int iconHeight = 0;//记录图标的原始高度

        GameObject parent;
        GameObject clone;
        UISprite iconSpr;
        UILabel valueLab;
        UILabel promptLab;
        UILabel getWayLab;
        #endregion
    }
}
