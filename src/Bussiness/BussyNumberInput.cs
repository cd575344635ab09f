/*
 * Drives a keypad popup for entering a sell price. Awake builds buttons 1–9 by cloning the first
 * child of List, wires the fixed 0, C and OK buttons, and routes every click through the handlers
 * below. Digits are appended to the Num label up to six characters, and C removes the last one. OK
 * or Close hides the popup and reports the result to the parent BussySell through SetSellPrice.
 * The parent must be assigned through parentPanel before OK or Close is clicked.
 */
using Common;
using Data;
using UnityEngine;

namespace Bussiness
{

    public class BussyNumberInput : MonoBehaviour
    {
        private BussySell m_parentPanel;
        public BussySell parentPanel { set { m_parentPanel = value; } }

        Transform m_numList;
        UILabel m_inputNum;//价格
        int m_maxLength = 6;//最大长度

        void Awake()
        {
            m_inputNum = transform.Find("Num").GetComponent<UILabel>();
            m_numList = transform.Find("List");
            Transform numItem = null;
            for (int i = 1; i <= 9; i++)
            {
                // The existing first child serves as button 1 and as the template for buttons 2–9,
                // so after the loop List holds nine buttons in order.
                if (i == 1)
                {
                    numItem = m_numList.GetChild(0);
                }else
                {
                    numItem = UnityEngine.Object.Instantiate(m_numList.GetChild(0).gameObject, m_numList).transform;
                }
                numItem.Reset();
                numItem.name = i.ToString();
                UIArrayTexture arrayTexture = numItem.GetComponent<UIArrayTexture>();
                arrayTexture.SetStrContent(i.ToString(), Color.white, '\0');
                UIEventListener listener = UIEventListener.Get(numItem.Find("BG").gameObject);
                // The digit is boxed into the listener parameter and unboxed with an int cast in
                // OnClick_Number, which is why the 0 button sets it as well.
                listener.parameter = i;
                listener.onClick += OnClick_Number;
            }
            //0
            numItem = transform.Find("0");
            UIArrayTexture UIArrTexture = numItem.GetComponent<UIArrayTexture>();
            UIArrTexture.SetStrContent(0.ToString(), Color.white, '\0');
            UIEventListener UIEve = UIEventListener.Get(numItem.Find("BG").gameObject);
            UIEve.parameter = 0;
            UIEve.onClick += OnClick_Number;
            //Canle
            numItem = transform.Find("C");
            UIArrayTexture canale = numItem.GetComponent<UIArrayTexture>();
            canale.SetStrContent("0", Color.white, '\n');
            UIEventListener canaleListener = UIEventListener.Get(numItem.Find("BG").gameObject);
            canaleListener.onClick += OnClick_Canel;
            //OK
            numItem = transform.Find("OK");
            UIArrayTexture ok = numItem.GetComponent<UIArrayTexture>();
            ok.SetStrContent("1", Color.white, '\n');
            UIEventListener okListener = UIEventListener.Get(numItem.Find("BG").gameObject);
            okListener.onClick += OnClick_OK;

            InitEvent();

            hasLoaded = true;
        }

        bool hasLoaded = false;

        void OnEnable()
        {
            // Awake runs before the first OnEnable, so the label is already found here, and each
            // reopening starts from an empty entry.
            m_inputNum.text = "";
        }
        void OnDestroy()
        {
        }
        /// <summary>
        /// 初始化面板按钮绑定
        /// </summary>
        private void InitEvent()
        {
            UIEventListener.Get(transform.Find("Close").gameObject).onClick = OnClick_Close;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        void OnClick_Close(GameObject go)
        {
            gameObject.SetActive(false);
            // Closing without OK reports a price of zero to the parent.
            m_parentPanel.SetSellPrice(0);
        }
        /// <summary>
        /// 输入数字
        /// </summary>
        void OnClick_Number(GameObject go)
        {
            int content = (int)UIEventListener.Get(go).parameter;
            // Rejects a leading zero: pressing 0 then 5 on an empty entry gives "5", not "05".
            if ((m_inputNum.text.Length == 0) && (content == 0))
            {
                return;
            }
            // Below six characters the digit is appended. Pressing any digit once six are shown
            // replaces the text with six nines and shows the length-limit prompt, formatted with
            // the limit.
            if (m_inputNum.text.Length < m_maxLength)
            {
                m_inputNum.text += content;
            }
            else
            {
                m_inputNum.text = "999999";
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.bribery_words_limit), m_maxLength), null, null, 0, MsgPriority.Low, true, true);
            }
        }
        /// <summary>
        /// 输入清除
        /// </summary>
        void OnClick_Canel(GameObject go)
        {
            if (m_inputNum.text.Length == 0)
            {
                return;
            }
            // Drops the last character, so "1205" becomes "120".
            m_inputNum.text = m_inputNum.text.Substring(0, m_inputNum.text.Length - 1);
        }
        /// <summary>
        /// OK
        /// </summary>
        void OnClick_OK(GameObject go)
        {
            gameObject.SetActive(false);
            int i = 0;
            // On an empty entry TryParse fails and leaves i at 0, so the parent receives 0. Six
            // digits at most always fit in an int.
            int.TryParse(m_inputNum.text, out i);
            m_parentPanel.SetSellPrice(i);
        }
    }
}
