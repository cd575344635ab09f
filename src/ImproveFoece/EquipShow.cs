/*
 * Fills a vertical column of page buttons, one per equipment-display config row whose
 * Occupation_ID equals ItemCheck.GetCareer, by copying a hidden template button at most one row
 * per frame. The template's label is written just before each copy, so the copy takes that name.
 * Each copy's click passes its own config row to UpdatePageInfo. The exchange button shows the
 * fighting-force system prompt when curDbInfo is set and its level is above ItemCheck.GetLevel.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
using Goods;
using Game;
using EquipAssist;

namespace ImproveFoece
{
    public class EquipShow : MonoBehaviour
    {
        void Awake()
        {
            btnParent = transform.FindChild("ChangeButton/Offset").gameObject;

            var trans = btnParent.transform.FindChild("Clone");
            // The template stays in place as the copy source and is moved out of view.
            trans.position = GameUtil.Impossible_3DPosition;
            btnClone = trans.gameObject;
            btnName = trans.FindChild("Label").GetComponent<UILabel>();

            promptLab = transform.FindChild("Prompt").GetComponent<UILabel>();

            UIEventListener.Get(transform.FindChild("ExchangeBtn").gameObject).onClick = (GameObject _go) => {
                if (curDbInfo != null) {
                    if (curDbInfo.level <= ItemCheck.GetLevel) {
                        return;
                    }
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.common_FightingForce), null, null, 0, MsgPriority.Low, true, true);
                }
            };
        }

        void OnEnable()
        {
            // loadNum is not reset here, so a later enable resumes after the last row examined and
            // buttons already added are not added again.
            StartCoroutine(InitPageBtn());
        }

        System.Collections.IEnumerator InitPageBtn()
        {
            var keys = Database.CfgEquipmentDisplay.GetAll();

            while (loadNum < keys.Length) {
                var dbInfo = keys[loadNum];
                if (dbInfo != null && dbInfo.Occupation_ID == ItemCheck.GetCareer) {
                    AddPage(dbInfo);
                    // Waits one frame per added button; rows for other careers are skipped without
                    // waiting.
                    yield return new WaitForEndOfFrame();
                }
                ++loadNum;
            }
        }

        void AddPage(Database.CfgEquipmentDisplay dbInfo)
        {
            btnName.text = dbInfo.name;
            var page = NGUITools.AddChild(btnParent, btnClone);
            if (page != null) {
                // Rows step down 70 units, so the third button (index 2) sits at y = -140; index
                // only grows when a copy is actually made.
                page.transform.localPosition = new Vector3(0f, -70 * index, 0f);
                UIEventListener.Get(page.transform.FindChild("Btn").gameObject).onClick = (GameObject _go) => {
                    UpdatePageInfo(dbInfo);
                };
                ++index;
            }
        }

        #region 更新页面显示信息
        void UpdatePageInfo(Database.CfgEquipmentDisplay dbInfo)
        {
        }
        #endregion

        int loadNum = 0;
        int index = 0;

        Database.CfgEquipmentDisplay curDbInfo;

        GameObject btnParent;
        GameObject btnClone;
        UILabel btnName;

        UILabel promptLab;
    }
}
