/*
 * Shows a reusable yes/no dialog with its own texts, a callback and an optional countdown.
 * OpenWith gets or opens the scene through Open and stores the texts and timeout. It writes the
 * labels at once only when the resources are already loaded; otherwise OnUIResLoaded writes them
 * from the stored strings. Update counts the timeout down once per accumulated second and then
 * fires the Ok or Cancel handler. Each handler closes the panel and passes the choice to the
 * callback.
 */
using UnityEngine;

using Common;
using Goods;

using Locale;
using UICommon;

public class ConfirmPanel : UIScene
{
    private UILabel lblDesc = null;
    private UILabel lblOk = null;
    private UILabel lblNo = null;
    private string strDesc;
    private string strOk;
    private string strNo;
    private float timeDelta;

    public delegate void CallbackDelegate(bool isOk);
    private CallbackDelegate callback = null;

    public static ConfirmPanel Open()
    {
        ConfirmPanel scene = UIManager.Instance.FindUISceneByType<ConfirmPanel>(false);

        if (scene == null)
        {
            scene = UIManager.Instance.OpenScene<ConfirmPanel>("UI/Panel/Guild/ConfirmPanel", true, true);
        }
        else
        {
            scene.gameObject.SetActive(true);
        }

        return scene;
    }

    /// <summary>
    /// A timeout of zero or below turns the countdown in Update off. timeOutForOk picks which
    /// button shows the countdown and which handler fires when it ends.
    /// </summary>
    public static ConfirmPanel OpenWith(string desc, string _strOk, string _strNo , CallbackDelegate _callback = null, int _timeOut = -1, bool _timeOutForOk = true)
    {
        ConfirmPanel scene = Open();

        scene.callback = _callback;
        scene.timeOut = _timeOut;
        scene.strDesc = desc;
        scene.strOk = _strOk;
        scene.strNo = _strNo;
        scene.timeOutForOk = _timeOutForOk;

        if (scene.hasLoaded)
        {
            scene.lblDesc.text = scene.strDesc;
            scene.lblOk.text = scene.strOk;
            scene.lblNo.text = scene.strNo;
        }
        // Resets the partial-second accumulator so a reused panel starts its countdown on a full
        // second.
        scene.timeDelta = 0;

        return scene;
    }

    /// <summary>
    /// Uses localized default button texts and no countdown.
    /// </summary>
    public static ConfirmPanel OpenWith(string info, CallbackDelegate _callback = null)
    {
        string lblOk = TextManager.GetText_S(TextDef.C_4);
        string lblNo = TextManager.GetText_S(TextDef.D_4);
        return OpenWith(info, lblOk, lblNo, _callback);
    }

    protected override void OnUIResLoaded()
    {
        UIEventListener.Get(rootTransform.Find("BtnOk").gameObject).onClick += BtnOkHandler;
        UIEventListener.Get(rootTransform.Find("BtnNo").gameObject).onClick += BtnCancelHandler;

        lblDesc = rootTransform.FindChild("LblDesc").GetComponent<UILabel>();
        lblOk = rootTransform.FindChild("BtnOk/Label").GetComponent<UILabel>();
        lblNo = rootTransform.FindChild("BtnNo/Label").GetComponent<UILabel>();
        lblDesc.text = strDesc;
        lblOk.text = strOk;
        lblNo.text = strNo;
    }

    int timeOut = -1;
    bool timeOutForOk = true;
    void Update()
    {
        // Example: timeOut 3 shows "(3)" on the chosen button. After more than one second
        // accumulates it drops to 2, and so on, so the label last reads "(1)". The handler fires
        // when it reaches 0, and with timeOut left at 0 Update does nothing more.
        if (timeOut > 0)
        {
            if (timeOutForOk)
            {
                lblOk.text = strOk + "(" + timeOut + ")";
            }
            else
            {
                lblNo.text = strNo + "(" + timeOut + ")";
            }
            timeDelta += Time.deltaTime;
            if (timeDelta > 1)
            {
                timeDelta -= 1;
                timeOut--;
            }

            if (timeOut <= 0)
            {
                if (timeOutForOk)
                {
                    BtnOkHandler(null);
                }
                else
                {
                    BtnCancelHandler(null);
                }
            }
        }
    }

    private void BtnOkHandler(GameObject go)
    {
        // The callback is cleared before closing so this handler passes the result to it at most
        // once.
        CallbackDelegate cb = callback;
        callback = null;
        UIManager.Instance.CloseScene(this);
        if (cb != null)
        {
            cb(true);
        }
    }

    private void BtnCancelHandler(GameObject go)
    {
        if (callback != null)
        {
            callback(false);
            callback = null;
        }
        UIManager.Instance.CloseScene(this);
    }
  
}
