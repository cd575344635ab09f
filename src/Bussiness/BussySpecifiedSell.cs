/*
 * Lets the player choose a named buyer for a specified sale, either by picking from the friend
 * list or by typing a name. Each time the panel is enabled, SetFriends rebuilds the friend rows,
 * and clicking a row copies that friend's name into the input. OK asks for confirmation and then
 * passes the input text to OnSpecifiedSell, while Close and Cancel hand control back to the
 * parent's shelf view.
 */
using Common;
using Network.Messages;
using System.Collections.Generic;
using UICommon;
using UnityEngine;
using Locale;

namespace Bussiness
{
    public class BussySpecifiedSell : MonoBehaviour
    {
        public delegate void SpecifiedSellCallBack(string name);

        /// <summary>
        /// Receives the chosen name on confirmation; if it is null, OK only hides the panel.
        /// </summary>
        public BussySpecifiedSell.SpecifiedSellCallBack OnSpecifiedSell;

        public BussySell parentPanel { set { m_parentPanel = value; } }

        private BussySell m_parentPanel;

        private Transform m_friendsList;
        private UIInput m_friendName;
        private GameObject m_desc;

        private bool hasLoaded;

        void Awake()
        {
            m_friendsList = transform.Find("Left/List");
            m_friendName = transform.Find("Right/Input").GetComponent<UIInput>();
            m_desc = transform.Find("Left/Desc").gameObject;

            InitEvent();
            hasLoaded = true;
        }

        /// <summary>
        /// hasLoaded ensures SetFriends only runs once Awake has looked up the list, input and
        /// hint.
        /// </summary>
        void OnEnable()
        {
            if (hasLoaded)
            {
                SetFriends();
            }
        }

        void Start()
        {

        }

        void Update()
        {

        }

        void OnDestroy()
        {

        }

        void InitEvent()
        {
            UIEventListener.Get(transform.Find("Close").gameObject).onClick += OnClick_Close;
            UIEventListener.Get(transform.Find("Right/Cancel").gameObject).onClick += OnClick_Close;
            UIEventListener.Get(transform.Find("Right/OK").gameObject).onClick += OnClick_Sell;
        }

        /// <summary>
        /// Clears the input and shows the hint first, so an empty or missing friend list leaves the
        /// hint visible.
        /// </summary>
        void SetFriends()
        {
            for (int i = 0; i < m_friendsList.childCount; i++)
            {
                m_friendsList.GetChild(i).gameObject.SetActive(false);
            }
            m_friendName.value = "";
            m_desc.SetActive(true);

            var list = Singleton<FriendsManager>.Instance.allFriends;
            if (list == null || list.Count == 0)
            {
                return;
            }

            Transform item = null;
            // Rows are reused in order, and extra rows are cloned from the first child, which must
            // exist.
            GameObject template = m_friendsList.GetChild(0).gameObject;

            for (int i = 0; i < list.Count; i++)
            {
                if (i < m_friendsList.childCount)
                {
                    item = m_friendsList.GetChild(i);
                }
                else
                {
                    item = GameObject.Instantiate(template).transform;
                    // Parenting with false keeps the template's local layout instead of its world
                    // position.
                    item.transform.SetParent(m_friendsList, false);
                }

                item.gameObject.SetActive(true);
                UnityUtils.Reset(item);
                var nameLab = item.Find("Name").GetComponent<UILabel>();
                nameLab.text = list[i].m_name;

                var evt = UIEventListener.Get(item.gameObject);
                // The friend stored here is read back by OnClick_Friend.
                evt.parameter = list[i];
                // The handler is removed before it is added each time the list is rebuilt, so a
                // reused row keeps a single OnClick_Friend.
                evt.onClick -= OnClick_Friend;
                UIEventListener.Get(item.gameObject).onClick += OnClick_Friend;                
            }

            var grid = m_friendsList.GetComponent<UIGrid>();
            if (grid != null)
            {
                grid.Reposition();
            }

            var sv = m_friendsList.GetComponent<UIScrollView>();
            if (sv != null)
            {
                sv.ResetPosition();
            }
            // The hint is hidden only after at least one friend row was filled.
            m_desc.SetActive(false);
        }

        #region UIEvent
        void OnClick_Close(GameObject go)
        {
            gameObject.SetActive(false);
            //重新打开上架界面
            m_parentPanel.ShowOnShelf();
        }

        /// <summary>
        /// Sends whatever is in the input, whether it was typed or filled from a friend row, and
        /// may be empty.
        /// </summary>
        void OnClick_Sell(GameObject go)
        {
            ButtonInformation okBtn = new ButtonInformation();
            okBtn.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            okBtn.buttonFunc = () =>
            {
                gameObject.SetActive(false);
                if (OnSpecifiedSell != null)
                    OnSpecifiedSell(m_friendName.value);
            };

            ButtonInformation cancelBtn = new ButtonInformation();
            cancelBtn.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            cancelBtn.buttonFunc = null;
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg,
                TextManager.GetText_S(TextDef.trade_agreeTrade), okBtn, cancelBtn);
        }

        void OnClick_Friend(GameObject go)
        {
            // Parameters that are not friend entries are ignored and leave the input unchanged.
            var info = UIEventListener.Get(go).parameter as Friend2InfoSimple;
            if (info != null)
            {
                m_friendName.value = info.m_name;
            }
        }
        #endregion
    }
}
