/*
 * Builds the shared frame of full-screen panels: a top bar with currency labels and buy buttons, a
 * page title, and a left column of main toggles that can expand into sub toggles. When resources
 * load, the panel takes a unique toggle group ID, locates the shared nodes, then runs the
 * overridable hooks OnLoadPanelUI, CreateDynamicToggle, InitData and InitEvent in that order.
 * InitEvent subscribes to the attribute-change signals, which OnPreDestroy removes, and lays out
 * the column through SetTogglePos. Subclasses hide entries by overriding CheckFunction, and track
 * page changes through the toggle click handlers.
 */
using UnityEngine;
using Common;
using System;
using PelnoTra;

public abstract class MaximizeBasePanel : UIScene
{
    /// <summary>
    /// Vertical step between consecutive visible main toggles. The column grows downward from y =
    /// 0, so the third visible main toggle sits at -130.
    /// </summary>
    const int MainToggleSpace = 65;
    /// <summary>
    /// Height of one sub toggle row. It sets both the spacing inside a SubList and the height of
    /// that list's BG sprite.
    /// </summary>
    const int SubToggleSpace = 57;
    const int ToggleListDepth = 6;
    /// <summary>
    /// Group ID of this panel instance. It is stamped on every toggle and on both clones, so NGUI
    /// treats them as one mutually exclusive set.
    /// </summary>
    int m_toggleGroupID;
    //------------    UI    -----------------
    // public part
    protected Transform m_publicUI;
    protected Transform m_panelOffset;
    //top right part
    protected UILabel m_coin;
    protected UILabel m_vitality;
    protected UILabel m_bindDiamond;
    protected UILabel m_diamond;
    //top left part
    protected UILabel m_pageName;
    //column
    protected Transform m_mainToggleList;
    protected GameObject m_mainToggleClone;
    protected GameObject m_subToggleClone;
    protected UISprite m_subListBG;
    /// <summary>
    /// Main toggle whose sub list is currently expanded, or null when every list is collapsed. Only
    /// OnClick_MainToggle changes it.
    /// </summary>
    protected Transform m_curOpenMainToggle;

    protected GameObject m_addGoldBtn;

	//---------    UI  end    --------------
    private static int ToggleGroupID = 100;

    public override UISceneType sceneType { get { return UISceneType.ET_MAXIMIZE; } }

    protected override void OnUIResLoaded()
    {
        // The ID is taken first so the clones and toggles found below can all be given it.
        m_toggleGroupID = GetTogglGrupID();

        base.OnUIResLoaded();

        var root = UIManager.Instance.root.GetComponent<UIRoot>();
        m_publicUI = _rootTransform.Find("PublicUI");
        m_panelOffset = _rootTransform.Find("PanelOffset");
        m_mainToggleList = m_publicUI.Find("TogglesOffset/Toggles");//主功能开关的父节点
        m_mainToggleList.GetComponent<UIPanel>().depth = ToggleListDepth;
        m_mainToggleClone = m_publicUI.Find("MainToggle").gameObject;//主功能开关的Clone
        // The group is set on the clones before the hooks run, so the clones already carry this
        // panel's group when CreateDynamicToggle is called.
        m_mainToggleClone.GetComponent<UIToggle>().group = m_toggleGroupID;
        m_subToggleClone = m_publicUI.Find("SubToggle").gameObject;
        m_subToggleClone.GetComponent<UIToggle>().group = m_toggleGroupID;
        //top right part
        var topRight = m_publicUI.Find("Top");
        topRight.Find("BG").GetComponent<UISprite>();
        topRight = m_publicUI.Find("TopRight");
        m_coin= topRight.Find("Gold/Value").GetComponent<UILabel>();
        m_vitality = topRight.Find("Vitality/Value").GetComponent<UILabel>();
        m_bindDiamond = topRight.Find("BindDiamond/Value").GetComponent<UILabel>();
        m_diamond = topRight.Find("Diamond/Value").GetComponent<UILabel>();
        //top left part
        topRight = m_publicUI.Find("TopLeft");
        m_pageName = topRight.Find("PageName").GetComponent<UILabel>();
        //bottom
        var bottom = m_publicUI.Find("Bottom");
		bottom.Find("BG0").GetComponent<UISprite>();
        m_addGoldBtn = m_publicUI.Find("TopRight/Gold/Add").gameObject;
        //是否屏蔽金币+按钮
        m_addGoldBtn.SetActive(Singleton<Welfare.WelfareManager>.Instance.IsWlfareOpen(Welfare.WelfareType.MoneyTree));
		//重载和初始化部分
		OnLoadPanelUI();
        // CreateDynamicToggle runs before InitEvent, so toggles it adds under the column are laid
        // out and wired by SetTogglePos.
        CreateDynamicToggle();
		InitData();
		InitEvent();
    }

    int GetTogglGrupID()
    {
        ToggleGroupID++;
        return ToggleGroupID;
    }

    protected virtual void OnLoadPanelUI() { }
    protected virtual void CreateDynamicToggle() { }
    protected virtual void InitData()
    {
        //UI数据
        Network.Messages.U2GS_get_action_point_info message = new Network.Messages.U2GS_get_action_point_info();
        // The request is only sent here; the labels below are filled from cached props. If the
        // props are null, the method returns early and the labels keep their prefab text until an
        // attribute-change event arrives.
        Network.Networker.Instance.SendMessage(message);

        var scene = PelnoTra.LPersistentData.props;
        if(scene == null)
            return;

        // Each value is read as an int, cast to ulong and shortened by UIData.GetStrNum with the
        // argument 4.
        m_coin.text = UIData.GetStrNum((ulong)scene.GetBaseProp<int>(RolebaseAttribute.Gold), 4);
        m_vitality.text = UIData.GetStrNum((ulong)scene.GetBaseProp<int>(RolebaseAttribute.ActivePoint), 4);
        m_bindDiamond.text = UIData.GetStrNum((ulong)scene.GetBaseProp<int>(RolebaseAttribute.BindDiamond), 4);
        m_diamond.text = UIData.GetStrNum((ulong)scene.GetBaseProp<int>(RolebaseAttribute.Diamond), 4);
    }

    /// <summary>
    /// isMain is true for a main toggle and false for a sub toggle. Returning false makes
    /// SetTogglePos hide the entry at zero scale and deactivate its UIToggledObjects targets. The
    /// default returns true, so every entry is shown.
    /// </summary>
    protected virtual bool CheckFunction(bool isMain, GameObject go) { return true; }

    protected virtual void InitEvent()
    {
        //对Prop事件的注册
        Game.Sig.property.slot_AttributeChange_int += CharacterAttributeChanged;
        // All three overloads are subscribed, but only the int overload updates labels in this
        // class.
        Game.Sig.property.slot_AttributeChange_UInt64 += CharacterAttributeChanged;
        Game.Sig.property.slot_AttributeChange_float += CharacterAttributeChanged;

        //关闭按钮
        UIEventListener.Get(m_publicUI.Find("TopLeft/Close").gameObject).onClick += delegate(GameObject _go){
            UIManager.Instance.CloseScene(this, true);
        };
        //上部
        UIEventListener.Get(m_addGoldBtn).onClick += OnClick_AddGold; 
        UIEventListener.Get(m_publicUI.Find("TopRight/Vitality/Add").gameObject).onClick += OnClick_AddVitality; 
        // Tapping the vitality number opens the countdown panel instead of the buy dialog.
        UIEventListener.Get(m_publicUI.Find("TopRight/Vitality/Value").gameObject).onClick += OnClick_ShowVitalityDownCount;
        UIEventListener.Get(m_publicUI.Find("TopRight/BindDiamond/Add").gameObject).onClick += OnClick_AddBindDiamond; 
        UIEventListener.Get(m_publicUI.Find("TopRight/Diamond/Add").gameObject).onClick += OnClick_AddDiamond; 
        //设置列表位置以及其上的事件
        SetTogglePos();
    }

    /// <summary>
    /// Lays out the column in child order. A main toggle takes a slot only if it passes
    /// CheckFunction and, when it has sub toggles, at least one of them passes too. Hidden entries
    /// keep zero scale and do not move yPos.
    /// </summary>
    public void SetTogglePos()
    {
        Transform mainToggle = null;	// 具体给每个MainToggle赋值
        Transform subList = null;			// 具体给每个subList赋值
        Transform subToggle = null;		// 具体给每个SubToggle赋值
        int yPos = 0;
        int validCtn = 0;
        for (int i = 0; i < m_mainToggleList.childCount; i++)
        {

            mainToggle = m_mainToggleList.GetChild(i);
            if (!CheckFunction(true, mainToggle.gameObject))
            {//关闭某个功能的时候用
                mainToggle.localScale = Vector3.zero;
                UIToggledObjects mainToggledObj = mainToggle.GetComponent<UIToggledObjects>();
                if (mainToggledObj != null)
                {
                    for(int activeCtn = 0; activeCtn < mainToggledObj.activate.Count; activeCtn++){
                        mainToggledObj.activate[activeCtn].SetActive(false);
                    }
                }
                continue;
            }
            mainToggle.GetComponent<UIToggle>().group = m_toggleGroupID;
            subList = mainToggle.Find("SubList");
            // SubList always holds its BG child, so more than one child means there is at least
            // one sub toggle.
            if (subList.childCount > 1)
            {//有可折叠列表内容
                int xPos = 0;
                int subValidCtn = 0;
                for (int j = 0; j < subList.childCount; j++)
                {
                    subToggle = subList.GetChild(j);
                    // The BG sprite is a sibling of the sub toggles but is neither laid out nor
                    // checked.
                    if (subToggle.name.Equals("BG")) continue;
                    if (!CheckFunction(false, subToggle.gameObject))
                    {//关闭某个功能的时候用
                        subToggle.localScale = Vector3.zero;
                        UIToggledObjects subToggledObj = subToggle.GetComponent<UIToggledObjects>();
                        if (subToggledObj != null)
                        {
                            for (int activeCtn = 0; activeCtn < subToggledObj.activate.Count; activeCtn++)
                            {
                                subToggledObj.activate[activeCtn].SetActive(false);
                            }
                        }
                        continue;
                    }
                    subToggle.GetComponent<UIToggle>().group = m_toggleGroupID;
                    subValidCtn++;
                    subToggle.localPosition = new Vector3(0, xPos, 0);
                    // Sub toggles stack downward inside SubList: 0, -57, -114 and so on.
                    xPos -= SubToggleSpace;
                    UIEventListener.Get(subToggle.gameObject).onClick += OnClick_SubToggle;
                }
                if (subValidCtn > 0)
                {
                    // A main toggle with visible sub toggles becomes a plain expander. Group 0
                    // takes it out of the radio set, and its Check mark is hidden.
                    mainToggle.GetComponent<UIToggle>().group = 0;
                    mainToggle.Find("Check").gameObject.SetActive(false);
                    //修改sublist的背景图高度
                    subList.Find("BG").GetComponent<UISprite>().height = SubToggleSpace * subValidCtn;
                }
                else
                {
                    // When every sub toggle is hidden, the main toggle is hidden too, and continue
                    // skips its slot.
                    mainToggle.localScale = Vector3.zero;
                    continue;
                }
            }
            else
            {
                // A main toggle without sub toggles gets no expand arrow.
                mainToggle.Find("SubClick").gameObject.SetActive(false);
            }
            //归宿化位置
            mainToggle.localPosition = new Vector3(0, yPos, 0);
            yPos -= MainToggleSpace;
            //主开关设置事件
            UIEventListener.Get(mainToggle.gameObject).onClick += OnClick_MainToggle;
            //关闭二级菜单
            subList.localScale = Vector3.zero;
        }
    }

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

    protected override void OnPreDestroy()
    {
		// The handlers removed here are the same three added in InitEvent. Without this, the
		// signals would keep calling into a destroyed panel.
		base.OnPreDestroy();
        //对Prop事件的取消
        Game.Sig.property.slot_AttributeChange_int -= CharacterAttributeChanged;
        Game.Sig.property.slot_AttributeChange_UInt64 -= CharacterAttributeChanged;
        Game.Sig.property.slot_AttributeChange_float -= CharacterAttributeChanged;
    }

    //属性变化事件回调
    protected virtual void CharacterAttributeChanged(PelnoTra.Character owner, RolebaseAttribute type, int value, bool relativeValue)
    {
        // hasLoaded guards against events arriving before the labels are found. Changes to other
        // characters are ignored.
        if (!hasLoaded || owner == null || !owner.IsLocalPlayer()) return;

        switch (type)
        {
            // Bound gold is recognized but has no label in this panel.
            case RolebaseAttribute.BindGold://常驻绑定金币
                break;
            case RolebaseAttribute.Gold://非绑金币
                m_coin.text = UIData.GetStrNum((ulong)value, 4);
                break;
            case RolebaseAttribute.ActivePoint://活动力
                m_vitality.text = UIData.GetStrNum((ulong)value, 4);
				break;
			case RolebaseAttribute.BindDiamond://绑定钻石
			m_bindDiamond.text =UIData.GetStrNum((ulong)value, 4);
				break;
			case RolebaseAttribute.Diamond://钻石
			m_diamond.text =UIData.GetStrNum((ulong)value, 4);
                    break;
        }
    }

    /// <summary>
    /// These two overloads are empty here; subclasses override them to react to ulong or float
    /// attributes.
    /// </summary>
    protected virtual void CharacterAttributeChanged(PelnoTra.Character owner, RolebaseAttribute type, ulong value) { }
    protected virtual void CharacterAttributeChanged(PelnoTra.Character owner, RolebaseAttribute type, float value) { }
    /// <summary> 点击上部加金币按钮 </summary>
    void OnClick_AddGold(GameObject go)
    {
        Welfare.NewWelfarePanel.Open(Welfare.WelfareType.MoneyTree);

    }
    /// <summary> 点击上部加活动力按钮 </summary>
    void OnClick_AddVitality(GameObject go)
    {
        // Shows a dialog for buying vitality. The price is for the next purchase, buyTimes + 1.
        // Once buyTimes reaches the action_buytime setting, only a prompt is shown.
        PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();

        int nVitCost = Singleton<CopyManager>.Instance.GetBuyVitCostByTimes(Database.Copy.buyTimes+1);

        int nDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.Diamond);
        int nBindDiamond = player.props.GetBaseProp<int>(RolebaseAttribute.BindDiamond);

        if (Database.Cfgglobalsetup.GetInt("action_buytime") <= Database.Copy.buyTimes)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_times_buymax), null, null);
            return;
        }

        ButtonInformation okBtn = new ButtonInformation();
        ButtonInformation cancelBtn = new ButtonInformation();

        cancelBtn.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();

        string szText = "";
        // Each balance is checked alone and not summed. With a cost of 50, a bind diamond balance
        // of 30 and a diamond balance of 60, the buy path is offered. With 30 and 40, the recharge
        // path is offered.
        if (nVitCost <= nBindDiamond || nVitCost <= nDiamond)
        {
            okBtn.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();

            okBtn.buttonDelegate = delegate(GameObject o){
                // The dialog only sends the purchase request. The new vitality value comes back
                // through the attribute-change signal.
                Network.Messages.U2GS_buy_action_point message = new Network.Messages.U2GS_buy_action_point();
                Network.Networker.Instance.SendMessage(message);
            };

            szText = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.UI_copy_vitality_buy_inquiry), nVitCost, Singleton<CopyManager>.Instance.VitDelta());
            szText = string.Format(szText, nVitCost);
        }
        else
        {
            okBtn.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.recharge);
            okBtn.buttonDelegate = delegate(GameObject o)
            {
                // The recharge button starts the same cash purchase as the add-diamond button.
                RechargeData.RequstBuy("", TRechargeType.cash, true);
            };

            szText = Locale.TextManager.GetText_S(Locale.TextDef.recharge_monthcard_buy_diamond_not_enought);
            szText = string.Format(szText, nVitCost);
        }

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, szText, okBtn, cancelBtn, 40);
    }
    /// <summary> 点击上部活动力数量按钮 </summary>
    void OnClick_ShowVitalityDownCount(GameObject go)
    {
        // The countdown panel opens only if one is not already open.
        if (null == UIManager.Instance.FindUISceneByType<AddPointCountDownPanel>(false))
        {
            AddPointCountDownPanel.Open();
        }
    }
    /// <summary> 点击上部加绑定钻石按钮 </summary>
    void OnClick_AddBindDiamond(GameObject go)
    {
        AchievementPanel.Open();
    }
    /// <summary> 点击上部加钻石按钮 </summary>
    void OnClick_AddDiamond(GameObject go)
    {
        RechargeData.RequstBuy("", TRechargeType.cash, true);
    }

    /// <summary> 点击下部主开关 </summary>
    protected virtual void OnClick_MainToggle(GameObject go)
    {
        // Main toggles with a sub list work as an accordion. Clicking the open one collapses it,
        // and clicking another collapses every other list and opens this one. Clicking a main
        // toggle without sub toggles sets the page title instead.
        Transform subList = go.transform.Find("SubList");
        if (subList.childCount > 1)
        {
            int yPos = 0;
            Transform mainToggle = null;
            Transform sl = null;
            for (int i = 0; i < m_mainToggleList.childCount; i++)
            {
                mainToggle = m_mainToggleList.GetChild(i);
                // Visible main toggles are repositioned on each click; ones hidden at zero scale
                // take no slot, matching SetTogglePos.
                if (mainToggle.localScale == Vector3.zero) continue;
                mainToggle.localPosition = new Vector3(0, yPos, 0);
                sl = mainToggle.Find("SubList");
                if (mainToggle == go.transform)
                {
                    if (m_curOpenMainToggle != null && m_curOpenMainToggle == mainToggle)
                    {//关闭列表
                        m_curOpenMainToggle = null;
                        sl.localScale = Vector3.zero;
                        // A zero rotation marks the list as collapsed, and -90 degrees marks it as
                        // open.
                        mainToggle.Find("SubClick").localEulerAngles = Vector3.zero;
                    }
                    else
                    {//打开列表
                        m_curOpenMainToggle = mainToggle;
                        sl.localScale = Vector3.one;
                        // The open sub list pushes every later main toggle down by one
                        // SubToggleSpace per visible sub toggle, e.g. 3 visible sub toggles give 3 *
                        // 57 = 171 extra units before the usual 65.
                        for (int j = 0; j < sl.childCount; j++)
                        {
                            Transform st = sl.GetChild(j);
                            if (!st.name.Equals("BG") && st.localScale != Vector3.zero)
                                yPos -= SubToggleSpace;
                        }
                        mainToggle.Find("SubClick").localEulerAngles = new Vector3(0, 0, -90);
                    }
                }
                else
                {
                    // Every other visible list is collapsed, so at most one is open at a time.
                    sl.localScale = Vector3.zero;
                    mainToggle.Find("SubClick").localEulerAngles = Vector3.zero;
                }
                // A toggle's own step is applied after any sub list rows, so the next toggle lands
                // below both.
                yPos -= MainToggleSpace;
            }
        }
        else
        {
            // A main toggle without sub toggles is a page itself, so its Name label becomes the
            // page title.
            m_pageName.text = go.transform.Find("Name").GetComponent<UILabel>().text;
        }
    }

    /// <summary> 点击下部次开关 </summary>
    protected virtual void OnClick_SubToggle(GameObject go)
    {
        // The title shows the label of the sub toggle that was clicked.
        m_pageName.text = go.transform.Find("Name").GetComponent<UILabel>().text;
    }


    /// <summary> 图片加载函数 </summary>
    protected void _LoadTexture(UITexture bgTexture, string path)
    {
        // The load is asynchronous. If the target texture widget still exists and the result is a
        // Texture2D, it is shown and recorded in m_dynaUsedTextures. Otherwise the loaded texture
        // is released at once.
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D logoTexture2d = retObject as Texture2D;
            if (bgTexture != null && logoTexture2d != null)
            {
                bgTexture.mainTexture = logoTexture2d;
                m_dynaUsedTextures.Add(logoTexture2d);
            }
            else
                TextureLoader.UnloadTexture(ref logoTexture2d);
        }, 0);
    }

    /// <summary> 格式化数字 </summary>
    protected string FormatNum(float coin)
    {
        // Values below 10000, including negative ones, print as they are. From 10000 up to 10000 *
        // 10000, the value is divided by 10000, rounded to 2 decimals and given the localized
        // ten-thousand suffix, so 123456 becomes 12.35 with that suffix. From 10000 * 10000 up,
        // the hundred-million suffix is used, so 250000000 becomes 2.5 with that suffix.
        string text = "";
        if (coin < 10000)
        {
            text = coin.ToString();
        }
        else if (coin >= 10000 && coin < 10000 * 10000)
        {
            text = (Math.Round(coin / 10000, 2)) + Locale.TextManager.GetText_S(Locale.TextDef.common_ten_thousand);
        }
        else if (coin >= 10000 * 10000)
        {
            text = (Math.Round(coin / (10000 * 10000), 2)) + Locale.TextManager.GetText_S(Locale.TextDef.common_hundred_million);
        }
        return text;
    }
}
