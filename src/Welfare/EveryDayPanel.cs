/*
 * Shows the daily sign-in panel. On load it reads the sign-in info array from WelfareManager,
 * loads two character pictures and a background asynchronously, shows the first entry's reward
 * items and sets the buttons from that entry's sign state. The check button sends EveryDaySignIn
 * only while the state is 0. ChangeBtnState switches between the check and checked buttons and
 * plays the check-in animation.
 */
using UnityEngine;
using System.Collections.Generic;
using UICommon;
using GameDefine;
using Database;
using Locale;
using Foundation;
using Network;
using Network.Messages;

namespace Welfare
{
    public class EveryDayPanel : UIScene
    {
        private const int MaxShowCount = 4;

        /// <summary>
        /// Set at the start of OnUIResLoaded; ChangeBtnState does nothing until then, because the
        /// button fields are not yet assigned.
        /// </summary>
        private bool isAwake = false;

        /// <summary>
        /// Holds the array that WelfareManager exposed at load time; only element 0 is read.
        /// </summary>
        private SignInInfo[] checkInfo;

        private UILabel m_desc;
        private GameObject m_goodsParent;
        private GameObject m_clickBtn;
        private GameObject m_clickedBtn;
        private Animation m_checkInAni;
        private string m_bgPath = "Textures/UI/QianDao_bak";
        private string m_roleOneName = "Textures/Image_npc/NpcShow_21";
        private string m_roleTwoName = "Textures/Image_npc/NpcShow_18";

        protected override void OnUIResLoaded()
        {
            isAwake = true;

            checkInfo = Singleton<WelfareManager>.Instance.m_checkInInfo;

            m_desc = rootTransform.FindChild("Describel").GetComponent<UILabel>();
            m_goodsParent = rootTransform.FindChild("Goods").gameObject;
            m_clickBtn = rootTransform.FindChild("CheckButton").gameObject;
            m_clickedBtn = rootTransform.FindChild("CheckedButton").gameObject;
            m_checkInAni = m_clickedBtn.GetComponent<Animation>();
            // Each load callback captures its own local reference to the panel. If that reference
            // no longer holds a panel, the loaded texture is unloaded rather than used, and the
            // reference is cleared after the callback runs.
            EveryDayPanel tPanelOne = this;
            TextureLoader.AsyncLoadTexture(m_roleOneName, (retObject) =>
            {
                Texture2D tObject = retObject as Texture2D;
                if (tPanelOne != null)
                {
                    UITexture one = rootTransform.FindChild("RoleOne").GetComponent<UITexture>();
                    if (one != null && tObject != null)
                    {
                        one.mainTexture = tObject;
                        // The widget is first sized to the texture's own pixel size and then
                        // adjusted by ResizeUIByObj.
                        one.width = tObject.width;
                        one.height = tObject.height;
                        TextureLoader.ResizeUIByObj(one, retObject);
                    }

                    m_dynaUsedTextures.Add(tObject);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tObject);
                }
                tPanelOne = null;
            });

            EveryDayPanel tPanelTwo = this;
            TextureLoader.AsyncLoadTexture(m_roleTwoName, (retObject) =>
            {
                Texture2D tObject = retObject as Texture2D;
                if (tPanelTwo != null)
                {
                    UITexture two = rootTransform.FindChild("RoleTwo").GetComponent<UITexture>();
                    if (two != null && tObject != null)
                    {
                        two.mainTexture = tObject;
                        two.width = tObject.width;
                        two.height = tObject.height;
                        TextureLoader.ResizeUIByObj(two, retObject);
                    }

                    m_dynaUsedTextures.Add(tObject);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tObject);
                }
                tPanelTwo = null;
            });

            EveryDayPanel tPanelBg = this;
            TextureLoader.AsyncLoadTexture(m_bgPath, (retObject) =>
            {
                Texture2D tObject = retObject as Texture2D;
                if (tPanelBg != null)
                {
                    // Unlike the two role pictures, the background keeps the widget's existing
                    // size.
                    UITexture bg = rootTransform.FindChild("LeftBg/LeftBgBak").GetComponent<UITexture>();
                    if (bg != null && tObject != null)
                    {
                        bg.mainTexture = tObject;
                    }

                    m_dynaUsedTextures.Add(tObject);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tObject);
                }
                tPanelBg = null;
            });
           

            InitEveryData();

            // Assigned with = so that it replaces any earlier click handler on the button.
            UIEventListener.Get(m_clickBtn).onClick = (_go) =>
            {
                int dayIndex = 0; ;
                // Sends the sign-in request only when the first entry exists and its m_signState
                // is 0; this handler does not change the buttons itself.
                if (checkInfo != null && checkInfo[dayIndex] != null && checkInfo[dayIndex].m_signState == 0)
                {
                    EveryDaySignIn send = new EveryDaySignIn();
                    Networker.Instance.SendMessage(send);
                }
            };
        }

        /// <summary>
        /// OnEnable can run before OnUIResLoaded assigns m_checkInAni, so the animation is only
        /// touched once it has been assigned.
        /// </summary>
        void OnEnable()
        {
          
            if (m_checkInAni != null)
                m_checkInAni.enabled = false;
        }

        /// <summary>
        /// 更改按钮状态
        /// </summary>
        public void ChangeBtnState(CheckState state, bool playAni)
        {
            if (isAwake)
            {
                switch (state)
                {
                    case CheckState.Check:
                        m_clickBtn.SetActive(true);
                        m_clickedBtn.SetActive(false);
                        break;
                    case CheckState.Checked:
                        m_clickBtn.SetActive(false);
                        m_clickedBtn.SetActive(true);
                        break;
                    case CheckState.UnCheck:
                        m_clickBtn.SetActive(false);
                        m_clickedBtn.SetActive(false);
                        break;
                }

                // The animation plays only on a switch to Checked with playAni set, and every
                // other call disables it, so the initial state set by InitEveryData never
                // animates.
                if (playAni && state == CheckState.Checked)
                {
                    m_checkInAni.enabled = true;
                    m_checkInAni.Play("CheckIn");
                }
                else
                {
                    m_checkInAni.enabled = false;
                }
            }
           
        }
        /// <summary>
        /// 初始化签到数据
        /// </summary>
        private void InitEveryData()
        {
            int dayIndex = 0;
            if (checkInfo != null &&  checkInfo[dayIndex] != null)
            {
                SetCurItems(checkInfo[dayIndex].m_itemList);
                // The sign state number is used directly as a CheckState value.
                ChangeBtnState((CheckState)checkInfo[dayIndex].m_signState,false);
            }
        }

        /// <summary>
        /// 显示选中天奖励信息
        /// </summary>
        private void SetCurItems(List<SignItem> itemList)
        {
            if (itemList != null)
            {
                for (int i = 0; i < itemList.Count; i++)
                {
                    GameObject item = ItemSet.SetItem(m_goodsParent, itemList[i].m_itemID, itemList[i].m_itemNumber);
                    if (item != null)
                    {
                        // Items are laid out in rows of MaxShowCount, each row centred on x = 0
                        // and stacked upward by 100. With 6 items, i = 0..3 give rowCount 4 and x
                        // = -150, -50, 50, 150 at y 0, while i = 4 and 5 give rowCount 2 and x =
                        // -50, 50 at y 100.
                        int rowCount = itemList.Count - (i / MaxShowCount) * MaxShowCount;//当前行数
                        rowCount = rowCount > MaxShowCount ? MaxShowCount : rowCount;
                        // A 100 by 100 collider makes the item clickable so it can show its tip.
                        item.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
                        item.transform.localPosition = new Vector3((i % MaxShowCount * 100) - (50 * (rowCount - 1)), (i / MaxShowCount) * 100, 0);
                        // The item id is stored as the object's name so the click handler can
                        // parse it back; a name that does not parse shows no tip.
                        item.name = itemList[i].m_itemID.ToString();
                        UIEventListener.Get(item).onClick = (_go) =>
                        {
                            if (_go != null)
                            {
                                int tmpID = -1;
                                if (int.TryParse(_go.name, out tmpID))
                                {
                                    Singleton<BaseTips>.Instance.TipsPanelShow(tmpID,_go,true);
                                }
                            }
                        };
                    }
                }
            }
        }
    }
}
