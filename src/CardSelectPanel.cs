/*
 * A profile-editing popup lets the player pick one field of their player card: hometown, location,
 * age, birthday, blood type or zodiac sign. The static Open call stores the layout and field type,
 * then shows or creates the scene. When the scene's resources load, it looks up its child widgets,
 * wires the click handlers and calls Init, which fills one dropdown list (layout One) or a left
 * and right pair (layout Two). Option clicks update labels and selection fields. The sure button
 * sends the chosen values through FriendsManager and closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using Database;
using Locale;
using Network.Messages;

public class CardSelectPanel : UIScene
{
    /// <summary>
    /// Selects the layout: One shows a single dropdown under "Anchor/one", and Two shows a left and
    /// right pair under "Anchor/two".
    /// </summary>
    public enum CardSelectPanelTyp
    {
        One,
        Two,
    }
    /// <summary>
    /// Selects which card field is edited, which lists Init builds and which FriendsManager edit
    /// call the sure button makes.
    /// </summary>
    public enum InfoType
    {
        Hometown,
        Age,
        Location,
        Constellation,
        BirthMonth,
        BirthDay,
        Blood,
    }
    /// <summary>
    /// Static, like mInfoType, so Open can set it before the scene instance exists; Init and
    /// ClickBg read it later.
    /// </summary>
    static CardSelectPanelTyp showType = CardSelectPanelTyp.One;
    /// <summary>
    /// Both statics are written before the scene is looked up, so the instance that loads or
    /// reactivates sees the new values.
    /// </summary>
    public static CardSelectPanel Open(CardSelectPanelTyp type,InfoType infoType)
    {
        mInfoType = infoType;
        showType = type;
        CardSelectPanel panel = UIManager.Instance.FindUISceneByType<CardSelectPanel>(false);
        if(panel == null)
        {
            panel = UIManager.Instance.OpenScene<CardSelectPanel>("UI/Panel/PlayerInfoPanel/CardSelectPanel", true, true);
        }
        else
        {
            // A found panel is only reactivated here; the option lists that its earlier Init built
            // stay as they are.
            panel.rootGameObject.SetActive(true);
        }
        return panel;
    }
    /// <summary>
    /// Does nothing when no CardSelectPanel scene is found.
    /// </summary>
    public static void Close()
    {
        CardSelectPanel panel = UIManager.Instance.FindUISceneByType<CardSelectPanel>(false);
        if(panel != null)
        {
            UIManager.Instance.CloseScene(panel, true);
        }
    }
    private Transform mTran;
    private GameObject one;
    private GameObject two;
    private GameObject clickBg;
    private GameObject closeBtn;
    /// <summary>
    /// The arrow lookups assign to fields, so ClickArrow can tell the three arrows apart by
    /// reference. Init runs last because it uses every widget found here.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        mTran = _rootTransform;
        one = mTran.Find("Anchor/one").gameObject;
        two = mTran.Find("Anchor/two").gameObject;
        clickBg = mTran.Find("Anchor/Title/BackSprite").gameObject;

        closeBtn = mTran.Find("Anchor/Title/Close").gameObject;
        if (closeBtn != null)
        {
            UIEventListener.Get(closeBtn).onClick = OnClose;
        }
        if (clickBg != null)
        {
            UIEventListener.Get(clickBg).onClick = ClickBg;
        }
        //one
        one_arrow = mTran.Find("Anchor/one/arrow").gameObject;
        if(one_arrow != null)
        {
            UIEventListener.Get(one_arrow).onClick = ClickArrow;
        }
        one_label = mTran.Find("Anchor/one/Label").GetComponent<UILabel>();
        one_tmp = mTran.Find("Anchor/one/tmp").gameObject;
        oneGrid = mTran.Find("Anchor/one/detailPanel/detail/panel/grid").GetComponent<UIGrid>();
        oneTween = mTran.Find("Anchor/one/detailPanel/detail").GetComponent<TweenPosition>();
        oneScView = mTran.Find("Anchor/one/detailPanel/detail/panel").GetComponent<UIScrollView>();
        //two
        leftArrow = mTran.Find("Anchor/two/left/arrow").gameObject;
        if(leftArrow != null)
        {
            UIEventListener.Get(leftArrow).onClick = ClickArrow;
        }
        rightArrow = mTran.Find("Anchor/two/right/arrow").gameObject;
        if(rightArrow != null)
        {
            UIEventListener.Get(rightArrow).onClick = ClickArrow;
        }
        leftLabel = mTran.Find("Anchor/two/left/Label").GetComponent<UILabel>();
        rightLabel = mTran.Find("Anchor/two/right/Label").GetComponent<UILabel>();
        twoTmp = mTran.Find("Anchor/two/tmp").gameObject;
        leftGrid = mTran.Find("Anchor/two/left/detailPanel/detail/panel/grid").GetComponent<UIGrid>();
        rightGrid = mTran.Find("Anchor/two/right/detailPanel/detail/panel/grid").GetComponent<UIGrid>();
        leftTp = mTran.Find("Anchor/two/left/detailPanel/detail").GetComponent<TweenPosition>();
        rightTp = mTran.Find("Anchor/two/right/detailPanel/detail").GetComponent<TweenPosition>();
        leftScrollView = mTran.Find("Anchor/two/left/detailPanel/detail/panel").GetComponent<UIScrollView>();
        rightScrollview = mTran.Find("Anchor/two/right/detailPanel/detail/panel").GetComponent<UIScrollView>();

        buttons = mTran.Find("Anchor/buttons").gameObject;
        sureBtn = mTran.Find("Anchor/buttons/sure").gameObject;
        if (sureBtn != null)
        {
            UIEventListener.Get(sureBtn).onClick = ClickSureBtn;
        }
        cancelBtn = mTran.Find("Anchor/buttons/cancel").gameObject;
        if (cancelBtn != null)
        {
            // Cancel closes the panel without sending any edit.
            UIEventListener.Get(cancelBtn).onClick = delegate(UnityEngine.GameObject o) { OnClose(null); };
        }
        Init();
    }
    /// <summary>
    /// Reads the selection fields that the click handlers wrote and sends the edit that matches
    /// mInfoType; each value is cast to byte.
    /// </summary>
    void ClickSureBtn(GameObject obj)
    {
        if(mInfoType == InfoType.Hometown)
        {
            // A province or city that was never selected is sent as 0.
            byte idi_hometownprovince = currentSelectProvince == null ? (byte)0 : (byte)currentSelectProvince.id1;
            byte idi_hometowncity = currentSelectCity == null ? (byte)0 : (byte)currentSelectCity.id2;
            Singleton<FriendsManager>.Instance.EditHometown(idi_hometownprovince,idi_hometowncity);
        }
        else if(mInfoType == InfoType.Location)
        {
            byte idi_hometownprovince = currentSelectProvince == null ? (byte)0 : (byte)currentSelectProvince.id1;
            byte idi_hometowncity = currentSelectCity == null ? (byte)0 : (byte)currentSelectCity.id2;
            Singleton<FriendsManager>.Instance.EditLocation(idi_hometownprovince,idi_hometowncity);
        }
        else if(mInfoType == InfoType.Age)
        {
            // Sends 0 if no age option was clicked, because currentSelectAge starts at 0.
            Singleton<FriendsManager>.Instance.EditAge((byte)currentSelectAge);
        }
        else if(mInfoType == InfoType.Blood)
        {
            Singleton<FriendsManager>.Instance.EditBlood((byte)currentSelectBlood);
        }
        else if(mInfoType == InfoType.BirthMonth)
        {
            Singleton<FriendsManager>.Instance.EditBirth((byte)currentBirthMonth, (byte)currentBirthDay);
        }
        else if(mInfoType == InfoType.BirthDay)
        {
            // BirthDay mode sends currentBirthMonth, which starts from the player card in Init.
            Singleton<FriendsManager>.Instance.EditBirth((byte)currentBirthMonth, (byte)currentBirthDay);
        }
        else if(mInfoType == InfoType.Constellation)
        {
            Singleton<FriendsManager>.Instance.EditZodiac((byte)currentSelectZodiac.id);
        }
        
        OnClose(null);
    }
    /// <summary>
    /// Shows the layout chosen by showType and fills its grids from config or from the current
    /// player card, depending on mInfoType.
    /// </summary>
    void Init()
    {
        one.SetActive(showType == CardSelectPanelTyp.One);
        two.SetActive(showType == CardSelectPanelTyp.Two);
        if(mInfoType == InfoType.Hometown || mInfoType == InfoType.Location)
        {
            leftLabel.text = TextManager.GetText_S(TextDef.friend_6);
            rightLabel.text = TextManager.GetText_S(TextDef.friend_7);
            // Each key yields an array of areas that share a province; the first entry gives the
            // province's id1 and name, and the whole array is attached to the option for
            // ClickProvince.
            List<int> keys = Cfgidentity_area.GetKeys();
            for (int i = 0; i < keys.Count; i++)
            {
                Cfgidentity_area[] ares =  Cfgidentity_area.GetById(keys[i]);
                if(ares == null)continue;
                Cfgidentity_area firstArea = ares[0];
                GameObject option = GetClickObj(leftGrid, twoTmp, firstArea.id1.ToString(),firstArea.area1, leftScrollView);
                Common.UICustomDataHolder.Get(option).data = ares;
                UIEventListener.Get(option).onClick = ClickProvince;
            }
            // Returns early, so the right (city) grid stays empty until a province is clicked.
            return;
        }
        if(mInfoType == InfoType.Age)
        {
            one_label.text = TextManager.GetText_S(TextDef.friend_8);
            int[] age = Cfgglobalsetup.GetIntArray("identity_age_limit");
            if(age != null)
            {
                // Both bounds are inclusive: an array of {18, 30} gives 13 options, 18 to 30.
                for (int i = age[0]; i <= age[1]; i++)
                {
                    GameObject option = GetClickObj(oneGrid, one_tmp, i.ToString(),i.ToString(), oneScView);
                    UIEventListener.Get(option).onClick = ClicAge;
                }
            }
        }
        else if(mInfoType == InfoType.BirthMonth || mInfoType == InfoType.BirthDay)
        {
            // Birthday mode starts from the player's current card; 0 stands for a month or day
            // that is not set, including when the card is null.
            GS2U_Identity_Ack playCardInfo = Singleton<FriendsManager>.Instance.playerCardInfo;
            int month = playCardInfo == null ? 0 : playCardInfo.m_idi_birthmonth;
            currentBirthMonth = month;
            int day = playCardInfo == null ? 0 : playCardInfo.m_idi_birthday;
            currentBirthDay = day;
            
            leftLabel.text = month == 0 ? TextManager.GetText_S(TextDef.friend_9) : month.ToString();
            // The day label shows the placeholder text when either part is unset, because a day
            // has no meaning without its month.
            rightLabel.text = (month == 0 || day == 0) ? TextManager.GetText_S(TextDef.friend_10) : day.ToString();
            for (int i = 1; i <= 12; i++)
            {
                GameObject option = GetClickObj(leftGrid, twoTmp, i.ToString(), i.ToString(), leftScrollView);
                UIEventListener.Get(option).onClick = ClicMonth;
            }
            // The day list is built here only when the month is known; otherwise ClicMonth builds
            // it on the first month pick.
            if(month > 0)
            {
                int _day = GetDayByMonth(month);
                for (int i = 1; i <= _day; i++)
                {
                    GameObject option = GetClickObj(rightGrid, twoTmp, i.ToString(), i.ToString(), rightScrollview);
                    UIEventListener.Get(option).onClick = ClickDay;
                }
            }
        }
        else if(mInfoType == InfoType.Blood)
        {
            one_label.text = TextManager.GetText_S(TextDef.friend_11);
            // Blood types are the codes 1 to 4. The stored value is the code, and the visible text
            // comes from GetBloodName.
            for (int i = 1; i <= 4; i++)
            {
                GameObject option = GetClickObj(oneGrid, one_tmp, i.ToString(), Singleton<FriendsManager>.Instance.GetBloodName(i),oneScView);
                UIEventListener.Get(option).onClick = ClickBlood;
            }
        }
        else if(mInfoType == InfoType.Constellation)
        {
            one_label.text = TextManager.GetText_S(TextDef.friend_12);
            Cfgidentity_zodiac[] Infos = Cfgidentity_zodiac.GetAll();
            foreach (Cfgidentity_zodiac zodiac in Infos)
            {
                if(zodiac == null)continue;
                GameObject option = GetClickObj(oneGrid, one_tmp,zodiac.id.ToString(),zodiac.name, oneScView);
                Common.UICustomDataHolder.Get(option).data = zodiac;
                UIEventListener.Get(option).onClick = ClicZodiac;
            }
        }
    }

    /// <summary>
    /// Clones the template under the grid and names the clone after the option's value. It returns
    /// the clone's "bg" child, so handlers get that child: they read the value from
    /// obj.transform.parent.name, and data attached by callers sits on the bg object.
    /// </summary>
    GameObject GetClickObj(UIGrid parent, GameObject tmp, string name,string labelText, UIScrollView scrollView)
    {
        GameObject click = NGUITools.AddChild(parent.gameObject, tmp);
        click.SetActive(true);
        click.name = name;
        click.transform.Find("value").GetComponent<UILabel>().text = labelText;
        UIDragScrollView com = click.transform.Find("bg").GetComponent<UIDragScrollView>();
        com.scrollView = scrollView;
        // Asks the grid to lay out its children again, including the one just added.
        parent.repositionNow = true;
        return com.gameObject;
    }

    void ClicAge(GameObject obj)
    {
        // The parent's name holds the numeric value that GetClickObj assigned.
        one_label.text = obj.transform.parent.name;
        currentSelectAge = int.Parse(one_label.text);
        ShowInfo(oneTween, false);
    }

    void ClickBlood(GameObject obj)
    {
        int value = int.Parse(obj.transform.parent.name);
        one_label.text = Singleton<FriendsManager>.Instance.GetBloodName(value);
        currentSelectBlood = value;
        ShowInfo(oneTween, false);
    }

    int currentBirthMonth;
    int currentBirthDay;

    /// <summary>
    /// Rebuilds the day list for the new month and resets the day, so a day from an earlier month
    /// can't stay selected.
    /// </summary>
    void ClicMonth(GameObject obj)
    {
        leftLabel.text = obj.transform.parent.name;
        currentBirthMonth = int.Parse(leftLabel.text);
        rightScrollview.ResetPosition();
        for (int i = 0; i < rightGrid.transform.childCount; i++)
        {
            // GameObject.Destroy is deferred to the end of the frame, so childCount does not
            // change while this loop runs.
            GameObject.Destroy(rightGrid.transform.GetChild(i).gameObject);
        }
        // Resets the day to 1 because the old day may not exist in the new month; for example, day
        // 31 after picking month 4, which has 30 days.
        currentBirthDay = 1;
        rightLabel.text = "1";
        int day = GetDayByMonth(currentBirthMonth);
        for (int i = 1; i <= day; i++)
        {
            GameObject option = GetClickObj(rightGrid, twoTmp, i.ToString(), i.ToString(), rightScrollview);
            UIEventListener.Get(option).onClick = ClickDay;
        }
        ShowInfo(leftTp, false);
    }

    void ClickDay(GameObject obj)
    {
        rightLabel.text = obj.transform.parent.name;
        currentBirthDay = int.Parse(rightLabel.text);
        ShowInfo(rightTp, false);
    }

    void ClicZodiac(GameObject obj)
    {
        Cfgidentity_zodiac info = Common.UICustomDataHolder.Get(obj).data as Cfgidentity_zodiac;
        if(info == null)return;
        one_label.text = info.name;
        currentSelectZodiac = info;
        ShowInfo(oneTween, false);
    }
    Cfgidentity_area currentSelectProvince;
    Cfgidentity_area currentSelectCity;
    int currentSelectAge;
    Cfgidentity_zodiac currentSelectZodiac;
    /// <summary>
    /// Clears the city list and the city choice, then fills it from the province's area array and
    /// preselects the first city, so the sure button always has a city for a valid province.
    /// </summary>
    void ClickProvince(GameObject obj)
    {
        rightScrollview.ResetPosition();
        for (int i = 0; i < rightGrid.transform.childCount; i++)
        {
            GameObject.Destroy(rightGrid.transform.GetChild(i).gameObject);
        }
        currentSelectCity = null;
        Cfgidentity_area[] areas = Common.UICustomDataHolder.Get(obj).data as Cfgidentity_area[];
        // If no array is attached, the handler stops with the city list already cleared and
        // currentSelectCity null.
        if(areas == null)return;
        leftLabel.text = areas[0].area1;
        currentSelectProvince = areas[0];
        for (int i = 0; i < areas.Length; i++)
        {
            Cfgidentity_area _area = areas[i];
            GameObject option = GetClickObj(rightGrid, twoTmp, _area.id2.ToString(), _area.area2, rightScrollview);
            UIEventListener.Get(option).onClick = ClickCity;
            Common.UICustomDataHolder.Get(option).data = _area;
            if(i == 0)
            {
                rightLabel.text = _area.area2;
                currentSelectCity = _area;
            }
        }
        ShowInfo(leftTp, false);
    }

    /// <summary>
    /// The area object attached to the clicked option in ClickProvince becomes the city choice.
    /// </summary>
    void ClickCity(GameObject obj)
    {
        Cfgidentity_area _area = Common.UICustomDataHolder.Get(obj).data as Cfgidentity_area;
        currentSelectCity = _area;
        rightLabel.text = _area.area2;
        ShowInfo(rightTp, false);
    }

    /// <summary>
    /// Each arrow toggles its own dropdown. The right arrow shows a prompt and stays closed until
    /// the left side (province or month) has a value.
    /// </summary>
    void ClickArrow(GameObject obj)
    {
        if(obj == one_arrow)
        {
            ShowInfo(oneTween, !oneTween.gameObject.activeSelf);
        }
        else if(obj == leftArrow)
        {
            ShowInfo(leftTp, !leftTp.gameObject.activeSelf);
        }
        else if(obj == rightArrow)
        {
            if(mInfoType == InfoType.Hometown || mInfoType == InfoType.Location)
            {
                if(currentSelectProvince == null)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,TextManager.GetText_S(TextDef.friend_6), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            if(mInfoType == InfoType.BirthMonth || mInfoType == InfoType.BirthDay)
            {
                if(currentBirthMonth == 0)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,TextManager.GetText_S(TextDef.friend_9), null, null, 0, MsgPriority.Low, true, true);
                    return;
                }
            }
            ShowInfo(rightTp, !rightTp.gameObject.activeSelf);
        }
    }

    /// <summary>
    /// Clicking the background closes the open dropdowns of the current layout.
    /// </summary>
    void ClickBg(GameObject obj)
    {
        if(showType == CardSelectPanelTyp.One)
        {
            ShowInfo(oneTween, false);
        }
        else
        {
            ShowInfo(leftTp, false);
            ShowInfo(rightTp, false);
        }
    }

    /// <summary>
    /// Sets the dropdown's visibility, then shows the sure and cancel buttons once any selection
    /// field is non-null or nonzero. In birthday mode, Init loads the month and day from the card
    /// (for example 5 and 12), so the buttons appear at the first ShowInfo call.
    /// </summary>
    void ShowInfo(TweenPosition tp, bool isOpen)
    {
        tp.gameObject.SetActive(isOpen);
        buttons.SetActive(currentSelectProvince != null || currentSelectCity != null || currentSelectAge != 0 || currentSelectZodiac != null || currentBirthDay != 0 || currentBirthMonth != 0 || currentSelectBlood != 0);
    }

    /// <summary>
    /// February gives 29 so that any birthday can be picked. Months outside 1 to 12 fall to the
    /// default of 30.
    /// </summary>
    int GetDayByMonth(int month)
    {
        int day = 0;
        switch (month)
        {
            case 1:
            case 3:
            case 5:
            case 7:
            case 8:
            case 10:
            case 12:
                day = 31;
                break;
            case 2:
                day = 29;
                break;
            default:
                day = 30;
                break;
        }

        return day;
    }
    /// <summary>
    /// Static so that Open can set it before the instance exists; it keeps its value from one
    /// opening to the next.
    /// </summary>
    static InfoType mInfoType;
    private UILabel one_label;
    GameObject one_tmp;
    UIGrid oneGrid;
    TweenPosition oneTween;
    UIScrollView oneScView;
    private GameObject leftArrow;
    private GameObject rightArrow;
    private UILabel leftLabel;
    private UILabel rightLabel;
    GameObject twoTmp;
    UIGrid leftGrid;
    UIGrid rightGrid;
    TweenPosition leftTp;
    TweenPosition rightTp;
    UIScrollView leftScrollView;
    UIScrollView rightScrollview;
    int currentSelectBlood;
    GameObject buttons;
    GameObject sureBtn;
    GameObject cancelBtn;
    private GameObject one_arrow;

    /// <summary>
    /// Nothing is cleaned up before the scene is destroyed.
    /// </summary>
    protected override void OnPreDestroy()
    {
    }

	/// <summary>
	/// Used by the close button and the cancel button, and at the end of ClickSureBtn.
	/// </summary>
	void OnClose(GameObject go)
	{
		UIManager.Instance.CloseScene(this, true);
	}
}
