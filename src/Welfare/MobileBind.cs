/*
 * Drives a panel for binding a mobile number. The player types an 11-digit number and asks for a
 * verification code through an HTTP POST, then sends that code to the game server, and finally
 * claims a reward. OnUIResLoaded wires the three buttons and the reward icons. The number button
 * runs the WWWMobileBind coroutine, whose callback stores verifyid; the verify button later sends
 * verifyid, the cached token and the code in a U2GS_BindPhone message. A 30-second cooldown, timed
 * from the shared WelfareManager.lastGetTime, is counted down in OnUpdate. SetAllBtnState turns
 * the stored sign state into which buttons can be clicked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace Welfare
{
    public class MobileBind : UIScene
    {
        /// <summary>
        /// Allowed three-digit prefixes. MobileNumCheck looks up the first three characters of the
        /// input here with Array.IndexOf, so the order of this list does not matter.
        /// </summary>
        private readonly int[] mobileNum = new int[]{ 130, 131, 132, 133, 134, 135, 136, 137, 138, 139, 
        145, 147, 150, 151, 152, 153, 154, 155, 156, 157, 158, 159,
        176, 177, 178, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189};

        private string m_bgPath = "Textures/UI/BG_Diamond";

        /// <summary>
        /// Cooldown in seconds between code requests. It is measured from
        /// WelfareManager.lastGetTime, which is read through the type name, so the countdown
        /// carries over when the panel is rebuilt.
        /// </summary>
        private const float waitTime = 30;
        /// <summary>
        /// True while the cooldown runs. OnUpdate polls it each frame, and SetAllBtnState reads it
        /// to keep the number button disabled in the UnCheck state.
        /// </summary>
        private bool getNumIsCd = false;

        /// <summary>
        /// ChangeBtnState checks this flag, so calls made before the UI fields are found do
        /// nothing.
        /// </summary>
        private bool isAwake = false;   // 标记是否执行过OnAwake方法
        /// <summary>
        /// Caption of the number button as loaded. The countdown suffix is appended to it, and it
        /// is restored when the cooldown ends.
        /// </summary>
        private string buttonStr;

        private GameObject m_goodsParent;
        private UILabel m_mobileNumLab;
        private ButtonInfo m_inputMobileNumInfo;

        private ButtonInfo m_inputVerifyInfo;
        private ButtonInfo m_receiveInfo;

        private UILabel m_verifyLab;
        /// <summary>
        /// Id returned by the code request. Null or empty means no code has been sent yet, which
        /// keeps the verify button disabled; the value is also sent in U2GS_BindPhone.
        /// </summary>
        private string verifyid;

        /// <summary>
        /// 腾讯SDK返回的用于验证发送短信接口合法性
        /// </summary>
        private string token;

        /// <summary>
        /// 公共WWW请求地址
        /// </summary>
        private string address;
               
        /// <summary>
        /// Holds a button's object, background sprite, caption (the child named Name) and collider.
        /// It also keeps the last applied state, so SetButtonState can skip calls that change
        /// nothing.
        /// </summary>
        private class ButtonInfo
        {
            public GameObject button;
            public UISprite buttonBg;
            public UILabel buttonLabel;
            public BoxCollider boxColider;
            /// <summary>
            /// Starts true, so a first SetButtonState(info, true) leaves the colors and collider
            /// untouched.
            /// </summary>
            public bool canClick = true;

            public ButtonInfo(Transform btnTrs)
            {
                button = btnTrs.gameObject;
                buttonBg = btnTrs.GetComponent<UISprite>();
                buttonLabel = btnTrs.FindChild("Name").GetComponent<UILabel>();
                boxColider = btnTrs.GetComponent<BoxCollider>();
            }
        }

        /// <summary>
        /// Finds the UI parts, loads the background and attaches the click handlers. It then
        /// restores the cooldown flag from the shared timestamp, and only after that fills the
        /// buttons and rewards, because SetAllBtnState reads that flag.
        /// </summary>
        protected override void OnUIResLoaded()
        {
            isAwake = true;

            m_goodsParent = rootTransform.FindChild("Goods").gameObject;
            m_mobileNumLab = rootTransform.FindChild("InputMobileNum/Label").GetComponent<UILabel>();
            m_inputMobileNumInfo = new ButtonInfo(rootTransform.FindChild("InputMobileNum/Button"));
            m_verifyLab = rootTransform.FindChild("InputVerify/Label").GetComponent<UILabel>();
            m_inputVerifyInfo = new ButtonInfo(rootTransform.FindChild("InputVerify/Button"));
            m_receiveInfo = new ButtonInfo(rootTransform.FindChild("ReceiveButton"));

            // Read before any countdown text is written, so it holds the plain caption.
            buttonStr = m_inputMobileNumInfo.buttonLabel.text;

            // Local copy used by the async callback and set to null after one use; if it is null
            // when the callback runs, the texture is unloaded instead of kept.
            var tPanel = this;
            TextureLoader.AsyncLoadTexture(m_bgPath, (retObject) =>
            {
                // 安全性检查
                Texture2D tObj = retObject as Texture2D;
                if (tPanel != null)
                {
                    UITexture icon = rootTransform.FindChild("BG/LeftBgBak").GetComponent<UITexture>();
                    if (icon != null && tObj != null)
                    {
                        icon.mainTexture = tObj;
                    }
                    // Added to m_dynaUsedTextures even when the UITexture or tObj is null.
                    m_dynaUsedTextures.Add(tObj);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tObj);
                }
                tPanel = null;
            });

            // Starts the cooldown as soon as the number passes the check, before the request
            // finishes. It also clears the old verifyid and disables the verify button until a new
            // id arrives.
            UIEventListener.Get(m_inputMobileNumInfo.button).onClick = _go =>
            {
                ulong mobilenum = 0;
                // 验证码输入按钮
                if (MobileNumCheck(ref mobilenum))
                {
                    // 验证输入的手机号合格 改变当前手机号按钮状态
                    getNumIsCd = true;
                    verifyid = null;
                    SetButtonState(m_inputVerifyInfo, false);
                    // OnUpdate and the cooldown restore at load both count from this shared
                    // timestamp.
                    WelfareManager.lastGetTime = Time.time;
                    SetButtonState(m_inputMobileNumInfo, !getNumIsCd);

                    // 使用Http请求绑定手机号
                    IEnumerator iter = WWWMobileBind(mobilenum,
                        (www) =>
                        {
                            if (www != null)
                            {
                                string json = www.text;
                                JSONNode wwwJSon = JSONNode.Parse(json);

                                if (wwwJSon != null)
                                {
                                    // JSonGet returns null for a missing field. A null errorCode
                                    // falls to the default case, and a null dataNode gives a null
                                    // verifyid.
                                    string errorCode = JSonGet(wwwJSon, "error_code");
                                    JSONNode dataNode = wwwJSon["data"];

                                    verifyid = JSonGet(dataNode, "verify_id");

                                    // A verify id means the code was sent. Without one, the error
                                    // code is mapped to a message, and any code not listed shows
                                    // no message.
                                    if (!string.IsNullOrEmpty(verifyid))
                                    {
                                        // 获取验证码返回成功 可以进行验证码绑定
                                        SetButtonState(m_inputVerifyInfo, true);
                                    }
                                    else
                                    {
                                        string outMsg = null;
                                        switch (errorCode)
                                        {
                                            case "PAB101":
                                                outMsg = Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_accountisbind);
                                                break;
                                            case "PAB102":
                                                outMsg = Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_telnumisbind);
                                                break;
                                            case "PAB103":
                                                outMsg = Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_isdifferent);
                                                break;
                                            default:
                                                outMsg = null;
                                                break;
                                        }
                                        if (!string.IsNullOrEmpty(outMsg))
                                        {
                                            Singleton<SinglePanelMgr>.Instance.MessagePanel(
                                                MsgType.SystemPrompt, 
                                                outMsg, 
                                                null, 
                                                null, 
                                                0, MsgPriority.Low, true, true);
                                        }
                                    }
                                    
                                    // Both values are written to the running log through the
                                    // error-level call on every parsed response, whether or not a
                                    // code was sent.
                                    Common.ULogFile.sharedInstance.LogErrorEx(
                                        Common.ULogFile.CommonLogType.csRunningLog, "WWW ErrorCode : " + errorCode);
                                    Common.ULogFile.sharedInstance.LogErrorEx(
                                        Common.ULogFile.CommonLogType.csRunningLog, "WWW Verifyid : " + verifyid);
                                }
                                else
                                {
                                    Common.ULogFile.sharedInstance.LogErrorEx(
                                        Common.ULogFile.CommonLogType.csRunningLog, "WWW To JSon Is Null"); 
                                }
                            }
                            else
                            {
                                Common.ULogFile.sharedInstance.LogErrorEx(
                                    Common.ULogFile.CommonLogType.csRunningLog, "Get WWW Msg Is Null");
                            }
                        });

                    // The callback runs only if WWWMobileBind finds both an address and a token.
                    // Otherwise the cooldown still runs but no code is requested.
                    StartCoroutine(iter);
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(
                        MsgType.SystemPrompt,
                        Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_inputcorrecttelnum),
                        null, null, 0, MsgPriority.Low, true, true);
                }
            };

            // Needs a non-empty code and a number that still passes the check. The number is read
            // again from the label, so it may differ from the one the code was requested for.
            UIEventListener.Get(m_inputVerifyInfo.button).onClick = _go =>
            {
                string content = m_verifyLab.text;
                // NGUI label text is normally an empty string rather than null, so both count as
                // no code entered.
                if (!string.IsNullOrEmpty(content))
                {
                    ulong mobilenum = 0;
                    if (MobileNumCheck(ref mobilenum))
                    {
                        // 进行验证码绑定
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(
                              MsgType.SystemPrompt,
                              Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_msgissend),
                              null, null, 0, MsgPriority.Low, true, true);

                        // token was cached by the code request that produced verifyid, since that
                        // request runs only with a non-empty token.
                        Network.Messages.U2GS_BindPhone bindPhone = new Network.Messages.U2GS_BindPhone();
                        bindPhone.m_selrifenCilentID = PlatformInterface.GetClientId();
                        bindPhone.m_accessToken = token;
                        bindPhone.m_phoneNum = mobilenum;
                        bindPhone.m_verifyid = verifyid;
                        bindPhone.m_content = content;

                        // This handler does nothing with a reply; button states on this panel
                        // change only through ChangeBtnState, OnUpdate or a reload.
                        Network.Networker.Instance.SendMessage(bindPhone);
                    }
                    else
                    {
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(
                            MsgType.SystemPrompt,
                            Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_inputcorrecttelnum),
                            null, null, 0, MsgPriority.Low, true, true);
                    }
                    
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(
                        MsgType.SystemPrompt,
                        Locale.TextManager.GetText_S(Locale.TextDef.mobilebind_inputverify),
                        null, null, 0, MsgPriority.Low, true, true);
                }


            };

            // Sends an empty claim message. SetAllBtnState makes this button clickable only in the
            // Check state.
            UIEventListener.Get(m_receiveInfo.button).onClick = _go =>
            {
                // 领取绑定手机号的礼包

                Network.Messages.BindPhoneAwardGet phoneMsg = new Network.Messages.BindPhoneAwardGet();

                Network.Networker.Instance.SendMessage(phoneMsg);
            };

            // Example: lastGetTime 100 and Time.time 115 gives 130 > 115, so the cooldown resumes
            // with 15 s left.
            getNumIsCd = (WelfareManager.lastGetTime + waitTime > Time.time);

            InitMobileBindInfo();

        }

        /// <summary> 改变按钮的状态</summary>
        public void ChangeBtnState()
        {
            // Returns early before OnUIResLoaded, because SetAllBtnState uses the ButtonInfo
            // fields set there.
            if (isAwake)
            {
                Network.Messages.SignInInfo[] lists = Singleton<WelfareManager>.Instance.m_checkInInfo;
                if (lists != null)
                {
                    // Reads the entry at index 8, so the array must have at least nine entries; a
                    // null entry leaves the buttons unchanged.
                    Network.Messages.SignInInfo mobileInfo = lists[8];
                    if (mobileInfo != null)
                    {
                        SetAllBtnState((CheckState)mobileInfo.m_signState);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the stored state as ChangeBtnState does, then places the reward items. index
        /// grows only when SetGoods succeeds, so an item that fails to load leaves no gap.
        /// </summary>
        private void InitMobileBindInfo()
        {
            Network.Messages.SignInInfo[] lists = Singleton<WelfareManager>.Instance.m_checkInInfo;
            if (lists != null)
            {
                Network.Messages.SignInInfo mobileInfo = lists[8];
                if (mobileInfo != null && mobileInfo.m_itemList != null)
                {
                    SetAllBtnState((CheckState)mobileInfo.m_signState);

                    int index = 0;
                    for (int i = 0; i < mobileInfo.m_itemList.Count; i++)
                    {
                        if (SetGoods(mobileInfo.m_itemList[i].m_itemID, mobileInfo.m_itemList[i].m_itemNumber, index))
                        {
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one reward icon under m_goodsParent, positions it and attaches a tip on click.
        /// Returns false when ItemSet.SetItem gives null, so the caller does not advance the slot.
        /// </summary>
        private bool SetGoods(int itemId, uint itemNum, int index)
        {
            GameObject tItem = ItemSet.SetItem(m_goodsParent, itemId, itemNum, true, false);
            if (tItem != null)
            {
                // 添加碰撞体
                BoxCollider collider = tItem.AddComponent<BoxCollider>();
                // The collider is added so the icon can receive clicks; its depth is 0 and it is
                // 100 by 100 units.
                collider.size = new Vector3(100, 100, 0);

                // Example: the third placed item, index 2, sits at local x = 200.
                tItem.transform.localPosition = new Vector3(index * 100, 0, 0);

                // 添加Name属性以便点击事件返回
                tItem.name = itemId.ToString();

                UIEventListener.Get(tItem).onClick = _go =>
                {
                    if (_go != null)
                    {
                        int itemID = -1;
                        // A name that does not parse as an int shows no tip.
                        if (int.TryParse(_go.name, out itemID))
                        {
                            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(
                                itemID, 
                                _go, true, null, null, null, true);
                        }
                    }
                };

                return true;
            }
            else
            {
                return false;
            }
        }
        
        /// <summary>
        /// Runs only during cooldown. It updates the countdown caption, and once the time is up it
        /// restores the caption and re-enables the button.
        /// </summary>
        public override void OnUpdate()
        {
            if (getNumIsCd)
            {
                // Negative while cooling. Example: 12.4 s elapsed gives -17.6; (int) truncates to
                // -17, and negating that shows (17).
                float nowTime = Time.time - WelfareManager.lastGetTime - waitTime;
                if (nowTime > 0)
                {
                    m_inputMobileNumInfo.buttonLabel.text = buttonStr;
                    getNumIsCd = false;
                    SetButtonState(m_inputMobileNumInfo, !getNumIsCd);
                    // Reapplies the stored state afterwards, so a number that is already bound
                    // disables the button again.
                    ChangeBtnState();
                }
                else
                {
                    m_inputMobileNumInfo.buttonLabel.text = buttonStr + "(" + (-(int)nowTime) + ")";
                }
            }
        }

        /// <summary>
        /// Check enables only the reward button, and Checked disables all three. UnCheck depends on
        /// the cooldown and on verifyid.
        /// </summary>
        private void SetAllBtnState(CheckState state)
        {
            switch (state)
            {
                case CheckState.Check:
                    SetButtonState(m_inputMobileNumInfo, false);
                    SetButtonState(m_inputVerifyInfo, false);
                    SetButtonState(m_receiveInfo, true);
                    break;
                case CheckState.Checked:
                    SetButtonState(m_inputMobileNumInfo, false);
                    SetButtonState(m_inputVerifyInfo, false);
                    SetButtonState(m_receiveInfo, false);
                    break;
                case CheckState.UnCheck:
                    SetButtonState(m_inputMobileNumInfo, !getNumIsCd);  // 如果还不能获取验证码则设置手机号按钮不能点击
                    SetButtonState(m_inputVerifyInfo, !(string.IsNullOrEmpty(verifyid)));   // 是否能点击验证码按钮由是否获取到验证码决定
                    SetButtonState(m_receiveInfo, false);
                    break;
                // Any other state leaves every button as it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// Greys out (or whitens) the background and caption and toggles the collider, so a
        /// disabled button ignores clicks.
        /// </summary>
        private void SetButtonState(ButtonInfo info, bool canClick)
        {
            if (info.canClick != canClick)
            {
                info.canClick = canClick;

                Color color = canClick ? Color.white : Color.gray;
                info.buttonBg.color = color;
                info.buttonLabel.color = color;
                info.boxColider.enabled = canClick;
            }
        }



        /// <summary>
        /// Accepts exactly 11 characters that parse as a ulong and whose first three digits are in
        /// mobileNum. phoneNumber is written whenever parsing succeeds, even if the prefix is then
        /// rejected.
        /// </summary>
        private bool MobileNumCheck(ref ulong phoneNumber)
        {
            // 检测输入框里面是不是十一位数字
            string content = m_mobileNumLab.text;

            // The length is checked before parsing. For example, ten digits fail even when the
            // prefix is valid.
            if (content != null && content.Length == 11)
            {
                // 检查十一位数字是不是真实的手机号码
                // 用码段去验证
                if (ulong.TryParse(content, out phoneNumber))
                {
                    // Example: 13800000000 gives a header of 138, which is in the list.
                    int tNumHeader = Convert.ToInt32(content.Substring(0, 3));
                    if (Array.IndexOf(mobileNum, tNumHeader) != -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 在Json格式数据中获取字段的值
        /// </summary>
        /// <param name="json">Json数据</param>
        /// <param name="name">需要获取值的字段名</param>
        /// <returns>null 或者 字段值</returns>
        private string JSonGet(JSONNode json, string name)
        {
            // A null json or a missing node returns null, so callers can chain lookups without
            // their own checks.
            if (json != null)
            {
                JSONNode node = json[name];
                if (node != null)
                {
                    return node.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// 构造WWW请求去绑定手机
        /// </summary>
        /// <param name="phoneNumber">电话号码</param>
        /// <param name="wwwDelegate">WWW请求回调方法</param>
        /// <returns></returns>
        private IEnumerator WWWMobileBind(
            ulong phoneNumber,
            LoginModule.WWWDelegate wwwDelegate)
        {
            WWW www = null;
            try
            {
                // The address and token are built on the first call and then reused. If either is
                // still null, both are rebuilt from SDK and login data.
                if (this.address == null || token == null)
                {
                    JSONNode sdkEveData = Singleton<GameLauncher>.Instance.SDKEveData;

                    // The endpoint is the auth value from the SDK data with send appended.
                    address = JSonGet(sdkEveData, "auth") + "send";
                    PlatformUserInfo platformUserInfo = Singleton<LoginLogic>.Instance.platformUserInfo;

                    // With no login info the token stays null, the request below is skipped and
                    // the callback is never called.
                    if (platformUserInfo != null)
                    {
                        token = platformUserInfo.m_token;
                    }
                }

                // 请求构造
                if (!string.IsNullOrEmpty(address) && !string.IsNullOrEmpty(token))
                {
                    WWWForm postForm = new WWWForm();
                    postForm.AddField("access_token", token);
                    postForm.AddField("type", "bindphone");
                    postForm.AddField("tell", phoneNumber.ToString());

                    Common.ULogFile.sharedInstance.LogErrorEx(
                      Common.ULogFile.CommonLogType.csRunningLog, "WWW Dress : " + address);
                    Common.ULogFile.sharedInstance.LogErrorEx(
                      Common.ULogFile.CommonLogType.csRunningLog, "tell : " + phoneNumber);

                    www = new WWW(address, postForm);

                    // Suspends the coroutine until the request completes.
                    yield return www;

                    // The error is only logged. The callback still receives the www and parses
                    // whatever text it has.
                    if (www.error != null)
                    {
                        Common.ULogFile.sharedInstance.LogErrorEx(
                            Common.ULogFile.CommonLogType.csRunningLog, "WWW Down Error Data : " + www.error);
                    }

                    wwwDelegate(www);
                }

                yield break;
            }
            finally
            {
                if (www != null)
                {
                    www.Dispose();
                }
            }
        }

    }
}
