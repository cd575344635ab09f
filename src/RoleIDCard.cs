//------------------------------------------------------------------------------
//        FileName:  RoleIDCard
//
//        Purpose:  名片页面
//------------------------------------------------------------------------------
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PelnoTra;
using Common;
using Friends;
using Network.Messages;

/// <summary>
/// Shows and edits the local player's identity card: avatar, like count, career, profile fields,
/// tags and signature. Awake finds every widget by a fixed child path, wires click handlers and
/// subscribes to FriendsManager, RoleHeadPicManager and the platform permission callback; OnDestroy
/// removes those subscriptions. Field values come from FriendsManager.playerCardInfo and local role
/// properties, and InfoChanged patches single fields as edit messages arrive. Editing opens
/// CardSelectPanel or TabSelectPanel, or sends through FriendsManager. Update refreshes the report
/// countdown about once a second, and the photo flow runs permission request, permission callback,
/// report check, then a photo dialog or, in the editor, a screenshot.
/// </summary>
public class RoleIDCard : MonoBehaviour
{
    private UILabel cardPlayerLikeCount;
    private UISprite cardPlayerSexSprite;
    private UISprite cardPlayerCarrer;
    private UILabel cardPlayerCareerLabel;
    private UILabel cardPlayerName;
    private UILabel cardPlayerLv;
    private UISprite cardPlayerSex;
  
    private UILabel cardID;
    private UILabel cardHometown;
    private UILabel cardAge;
    private UILabel cardLocation;
    private UILabel cardConstellation;

    private UILabel cardBirthMonth;
    private UILabel cardBirthDay;

    private UILabel cardFamily;
    private UILabel cardBlood;

    /// <summary>
    /// Resource path loaded asynchronously into the add-photo button's texture in Awake and
    /// unloaded again in OnDestroy.
    /// </summary>
    private string Frame_AddPicture = "Textures/UI/Frame_AddPicture";

    /// <summary>
    /// Buttons beside each editable field; OpenCardSelectPanel tells which field was clicked by
    /// comparing the sender against these references.
    /// </summary>
    private GameObject clickHometown;
    private GameObject clickAge;
    private GameObject clickLocation;
    private GameObject clickConstellation;
    private GameObject clickBirthMonth;
    private GameObject clickBirthDay;
    private GameObject clickBlood;

    //选择的生日月份(以获得对应的日数)
    public int currentSelectBirthMonth = 0;
    
    //编辑按钮
    private GameObject editTab;

    /// <summary>
    /// Template row cloned into tabList when the card has more tags than the grid has reusable
    /// children.
    /// </summary>
    private GameObject tabTmp;
    private Transform tabList;

    private UIInput signInput;
    private UILabel signLabel;
    private GameObject editSign;

    private GameObject addPhoto;
    private UITexture mTexture;
    /// <summary>
    /// Picks a random tag background sprite for each tag row on every InitTab call, so backgrounds
    /// can change between refreshes.
    /// </summary>
    private System.Random rand = new System.Random();

    private UILabel m_ReportLab;

    private UITexture m_bg;
    private UITexture addBgTexture;
    /// <summary>
    /// Sent as the mark with the camera permission request, so ClicAddPhotoCore can ignore
    /// permission results raised for other requests.
    /// </summary>
    private readonly string MARK_ROLEID = "Role.ID";

    /// <summary>
    /// Set at the end of Awake; OnEnable, InfoChanged and LoadLocalTexture do nothing until it is
    /// true.
    /// </summary>
    private bool hasLoaded = false;
    /// <summary>
    /// Seconds accumulated by Update; reset to zero each time the report label is refreshed, which
    /// throttles the refresh to about once a second.
    /// </summary>
    private float curtime = 0;
    /// <summary>
    /// Server time until which the role is under report, read from the role property in Update and
    /// in ClicAddPhotoCore.
    /// </summary>
    private long reportSTime;
    void Awake()
    {
        // Every Find below uses a fixed path; if the prefab hierarchy changes, the lookup returns
        // null and GetComponent throws here.
        Transform tempTrans = transform.Find("detail/");
        cardPlayerLikeCount = tempTrans.Find("like/count").GetComponent<UILabel>();
        cardPlayerSexSprite = tempTrans.Find("sex").GetComponent<UISprite>();
        cardPlayerCarrer = tempTrans.Find("career").GetComponent<UISprite>();
        cardPlayerCareerLabel = tempTrans.Find("career/careerLabel").GetComponent<UILabel>();
        cardPlayerName = tempTrans.Find("name").GetComponent<UILabel>();
        cardPlayerLv = tempTrans.Find("lv").GetComponent<UILabel>();
        cardPlayerSex = tempTrans.Find("sex").GetComponent<UISprite>();

        tempTrans = transform.Find("info");
        cardID = tempTrans.Find("ID/value").GetComponent<UILabel>();
        cardHometown = tempTrans.Find("hometown/value").GetComponent<UILabel>();
        cardAge = tempTrans.Find("age/value").GetComponent<UILabel>();
        cardLocation = tempTrans.Find("location/value").GetComponent<UILabel>();
        cardConstellation = tempTrans.Find("constellation/value").GetComponent<UILabel>();

        cardBirthMonth = tempTrans.Find("birth/month/value").GetComponent<UILabel>();
        cardBirthDay = tempTrans.Find("birth/day/value").GetComponent<UILabel>();

        cardFamily = tempTrans.Find("family/value").GetComponent<UILabel>();
        cardBlood = tempTrans.Find("blood/value").GetComponent<UILabel>();
        //可点击的选择框
        clickHometown = tempTrans.Find("hometown/Button").gameObject;
        clickAge = tempTrans.Find("age/Button").gameObject;
        clickLocation = tempTrans.Find("location/Button").gameObject;
        clickConstellation = tempTrans.Find("constellation/Button").gameObject;
        clickBirthMonth = tempTrans.Find("birth/month/Button").gameObject;
        clickBirthDay = tempTrans.Find("birth/day/Button").gameObject;
        clickBlood = tempTrans.Find("blood/Button").gameObject;

        editTab = transform.Find("edit").gameObject;

        tabTmp = transform.Find("right/tab/tmp").gameObject;
        tabList = transform.Find("right/tab/grid");

        signInput = transform.Find("sign/Input").GetComponent<UIInput>();
        // The signature length limit is the first element of the identity_sign_count config array.
        signInput.characterLimit = Database.Cfgglobalsetup.GetIntArray("identity_sign_count")[0];
        // Pressing submit on the input calls SubmitSign, which filters the text and sends it.
        EventDelegate.Add(signInput.onSubmit, SubmitSign);
        signLabel = transform.Find("sign/Input/Label").GetComponent<UILabel>();
        editSign = transform.Find("sign/edit").gameObject;
        // In cross mode the input's collider is off so it cannot be typed into, and the edit
        // overlay takes the clicks instead, calling IsInCross(true) with no other action.
        if (PanelTool.IsInCross(false))
        {
            signInput.GetComponent<BoxCollider>().enabled = false;
            editSign.GetComponent<BoxCollider>().enabled = true;
            UIEventListener.Get(editSign).onClick += (obj) =>
            {
                PanelTool.IsInCross(true);
            };
        }
        else
        {
            signInput.GetComponent<BoxCollider>().enabled = true;
            editSign.GetComponent<BoxCollider>().enabled = false;
        }
        addPhoto = transform.Find("head/add").gameObject;
        m_ReportLab = transform.Find("ReportLab").GetComponent<UILabel>();
        mTexture = transform.Find("head/texture").GetComponent<UITexture>();
        addBgTexture = transform.Find("head/add").GetComponent<UITexture>();
        // Loads are asynchronous; _LoadTexture assigns the texture only if the target widget still
        // exists when the load finishes.
        _LoadTexture(addBgTexture, Frame_AddPicture);
        m_bg = transform.Find("BG").GetComponent<UITexture>();
        _LoadTexture(m_bg, "Textures/UI/Base_bg_25");

        InitEvent();
        hasLoaded = true;

        // ClicAddPhotoCore receives permission results; ClicAddPhoto starts the request, and
        // OnDestroy removes this handler.
        PlatformInterface.AddRequestPermissionEvent(ClicAddPhotoCore);
    }

    void OnEnable()
    {
        // On first activation Awake has already run and set hasLoaded. If no card is cached, a
        // request for the own role ID is sent, and a later GS2U_Identity_Ack delivered through
        // OnIDCardInfoChanged fills the panel through InfoChanged.
        if (hasLoaded)
        {
            if (Singleton<FriendsManager>.Instance.playerCardInfo == null)
            {
                Singleton<FriendsManager>.Instance.RequestCardInfoByID(LPersistentData.lpRoleId, true);
            }
            else
            {
                InitCardInfoPanel();
            }
        }
       
    }

    void Update()
    {
        curtime +=  Time.deltaTime;
        // The accumulator is reset to zero rather than reduced by one, so any fraction over one
        // second is dropped.
        if (curtime > 1)
        {
            curtime = 0;
            reportSTime = LPersistentData.props.GetBaseProp<long>(RolebaseAttribute.PriProp_Report_Time);
            // While the report end time is still ahead of server time, the label shows the
            // remaining time. The difference plus a fixed constant goes through GameTime's
            // conversion and is formatted as HH:mm:ss. Once the time passes, the label is cleared.
            if (reportSTime > (long)GameTime.GetCurServeTime)
            {
                var reportTime =  GameTime.GetDataTimeBySerTime((UInt64)reportSTime - GameTime.GetCurServeTime + 62167219200L);
                
                string date = reportTime.ToString(" HH:mm:ss");
                m_ReportLab.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.head_Report_3), date);
            }
            else
            {
                m_ReportLab.text = "";
            }
        }
    }

    /// <summary>
    /// Assigning onClick with = replaces any handler already on those listeners. The clickBirthDay
    /// button is not wired here, so OpenCardSelectPanel's birth-day branch runs only if another
    /// handler sends it.
    /// </summary>
    private void InitEvent()
    {
        if (clickHometown != null) { UIEventListener.Get(clickHometown).onClick = OpenCardSelectPanel; }
        if (clickAge != null) { UIEventListener.Get(clickAge).onClick = OpenCardSelectPanel; }
        if (clickLocation != null) { UIEventListener.Get(clickLocation).onClick = OpenCardSelectPanel; }
        if (clickConstellation != null) { UIEventListener.Get(clickConstellation).onClick = OpenCardSelectPanel; }
        if (clickBirthMonth != null) { UIEventListener.Get(clickBirthMonth).onClick = OpenCardSelectPanel; }
        
        if (clickBlood != null) { UIEventListener.Get(clickBlood).onClick = OpenCardSelectPanel; }
        if (editTab != null)
        {
            // Edits are blocked while PanelTool.IsInCross(true) reports true; otherwise the tag
            // selection panel opens.
            UIEventListener.Get(editTab).onClick = (obj) =>
            {
                if (PanelTool.IsInCross(true))
                    return;
                TabSelectPanel.Open();
            };
        }

        if (addPhoto != null) { UIEventListener.Get(addPhoto).onClick = ClicAddPhoto; }
        // OnDestroy removes both subscriptions; without that, the managers would keep calling into
        // a destroyed component.
        RoleHeadPicManager.Instance.onPicDownload += OnPicDownloadHandler;
        FriendsManager.Instance.OnIDCardInfoChanged += InfoChanged;
    }

    /// <summary>
    /// Fills the panel from the cached card. Name, level, sex, guild and career icon come from
    /// local role properties, while the career label, like count and profile fields come from the
    /// card. A zero in any optional card field means unset and shows as empty text.
    /// </summary>
    private void InitCardInfoPanel()
    {
        if (Singleton<FriendsManager>.Instance.playerCardInfo == null)
        {
            return;
        }

        GS2U_Identity_Ack card = Singleton<FriendsManager>.Instance.playerCardInfo;
        RolePropertyComponent props = LPersistentData.props;

        cardPlayerLikeCount.text = card.m_like.ToString();
        cardPlayerCarrer.spriteName = PlayerCareer.GetCareerIcon(props.GetBaseProp<int>(RolebaseAttribute.Career), true);
        cardPlayerCareerLabel.text = Database.Cfgplayer_desc.Get(card.m_career).name;
        cardPlayerSexSprite.spriteName = PlayerCareer.GetSexIcon(props.GetBaseProp<int>(RolebaseAttribute.Sex));
        cardPlayerName.text = props.GetBaseProp<string>(RolebaseAttribute.Name);
        cardPlayerLv.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.equip_refining_level), props.GetBaseProp<int>(RolebaseAttribute.Level));
        // The sprite name is "Button_" followed by the Sex enum member name for the stored
        // integer.
        cardPlayerSex.spriteName = "Button_" + ((Sex)props.GetBaseProp<int>(RolebaseAttribute.Sex)).ToString();

        //角色信息
        cardID.text = FriendsManager.getShortUID((long)card.m_id).ToString();
        cardHometown.text = Singleton<FriendsManager>.Instance.GetProvinceAndCity(card.m_idi_hometown1, card.m_idi_hometown2);
        cardAge.text = (card.m_idi_age == 0) ? "" : card.m_idi_age.ToString();
        cardLocation.text = Singleton<FriendsManager>.Instance.GetProvinceAndCity(card.m_idi_location1, card.m_idi_location2);
        cardConstellation.text = (card.m_idi_zodiac == 0) ? "" : Database.Cfgidentity_zodiac.Get(card.m_idi_zodiac).name;
        cardBirthMonth.text = (card.m_idi_birthmonth == 0) ? "" : card.m_idi_birthmonth.ToString();
        cardBirthDay.text = (card.m_idi_birthday == 0) ? "" : card.m_idi_birthday.ToString();
        cardFamily.text = props.GetBaseProp<string>(RolebaseAttribute.GuildName);
        cardBlood.text = (card.m_idi_bloodType == 0) ? "" : Singleton<FriendsManager>.Instance.GetBloodName(card.m_idi_bloodType);

        InitTab(card.m_idi_listTag);
       
        signLabel.text = card.m_idi_sign;

        // Calls the download handler directly with the own role ID, so the avatar shows whatever
        // picture RoleHeadPicManager currently holds, without waiting for a download event.
        OnPicDownloadHandler(props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
    }

    /// <summary>
    /// Routes a field button to CardSelectPanel with that field's InfoType. Hometown, location,
    /// birth month and birth day use the Two layout; age, constellation and blood use One. Nothing
    /// opens while PanelTool.IsInCross(true) reports true.
    /// </summary>
    private void OpenCardSelectPanel(GameObject obj)
    {
        if (PanelTool.IsInCross(true))
            return;
        if (obj == clickHometown)
        {
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.Two, CardSelectPanel.InfoType.Hometown);
        }
        else if (obj == clickAge)
        {
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.One, CardSelectPanel.InfoType.Age);
        }
        else if (obj == clickLocation)
        {
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.Two, CardSelectPanel.InfoType.Location);
        }
        else if (obj == clickConstellation)
        {
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.One, CardSelectPanel.InfoType.Constellation);
        }
        else if (obj == clickBirthMonth)
        {
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.Two, CardSelectPanel.InfoType.BirthMonth);
        }
        else if (obj == clickBirthDay)
        {
            //月份没设置，点击日期需要提示先设置月份
            GS2U_Identity_Ack identityAck = FriendsManager.Instance.playerCardInfo;
            // The day choice depends on the month, so a card with no stored month, or no cached
            // card at all, shows a prompt and stops.
            int month = 0;
            if (identityAck != null) { month = identityAck.m_idi_birthmonth; }
            if (month == 0)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.friend_9), setPriority: MsgPriority.Low);
                return;
            }
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.Two, CardSelectPanel.InfoType.BirthDay);
        }
        else if (obj == clickBlood)
        {
            CardSelectPanel.Open(CardSelectPanel.CardSelectPanelTyp.One, CardSelectPanel.InfoType.Blood);
        }
    }

    /// <summary>
    /// The unfiltered input is compared with the stored sign, so "abc " against a stored "abc"
    /// still counts as a change. The text is then trimmed and keyword-filtered, written back into
    /// the input and sent; an unchanged value sends nothing.
    /// </summary>
    private void SubmitSign()
    {
        GS2U_Identity_Ack identityAck = FriendsManager.Instance.playerCardInfo;
        string oldSign = identityAck == null ? "" : identityAck.m_idi_sign;
        if (oldSign != signInput.value)
        {
            signInput.value = Database.Cfgoffstringingame.ReplaceKeyWords(signInput.value.Trim());
            FriendsManager.Instance.EditSign(signInput.value);
        }
    }

    private void ClicAddPhoto(GameObject obj)
    {
        if (PanelTool.IsInCross(true))
            return;
        // Only starts the request; the flow continues in ClicAddPhotoCore when the platform
        // reports the result.
        PlatformInterface.RequestPermission(PlatformInterface.AndroidPermission_Camera, MARK_ROLEID);
   
    }

    /// <summary>
    /// Handles every permission result but acts only on camera results carrying MARK_ROLEID. A
    /// denied permission shows a message. An active report period blocks the upload with a prompt.
    /// </summary>
    private void ClicAddPhotoCore(bool value, string permission, string mark)
    {
        if (permission != PlatformInterface.AndroidPermission_Camera || mark != MARK_ROLEID)
            return;
        if (!value)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, Singleton<Locale.TextManager>.Instance.GetText(Locale.TextDef.unauthorized_camera), setPriority: MsgPriority.Low);
            return;
        }
        reportSTime = LPersistentData.props.GetBaseProp<long>(RolebaseAttribute.PriProp_Report_Time);
        if (reportSTime > (long)GameTime.GetCurServeTime)
        {
            SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.head_Report_2), setPriority: MsgPriority.Low);
            return;
        }


        // In the Unity editor, the upload is a screenshot sent as the head picture after the user
        // confirms.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            string txt = Locale.TextManager.GetText_S(Locale.TextDef.orphans_strings_6);
            ConfirmPanel.OpenWith(txt, delegate(bool isOk)
            {
                if (isOk)
                {
                    RoleHeadPicManager.Instance.CutScreenAndUploadAsHeadPic();
                }
            });
        }
        else
        {
            var mMemory = MemoryInfoPlugin.GetFreeMemoryMByte();
            // When free memory is below RoleDefine.CameraMemeryCheck, a two-button message is
            // shown first; only the first button opens the photo dialog, with its last argument
            // false. Otherwise the dialog opens at once.
            if (mMemory < RoleDefine.CameraMemeryCheck)
            {
                var btn1 = new ButtonInformation();
                var btn2 = new ButtonInformation();
                CommonHelper.UIHelps.ShowConfirmMessageBox(ref btn1, Locale.TextManager.GetText_S(Locale.TextDef.C_4), (go) =>
                {
                    PlatformHelper.DevicesOperator.ShowPhotoChooseDialog(256, 256, 0, 75, false);
                }, ref btn2, Locale.TextManager.GetText_S(Locale.TextDef.D_4), null);
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.PersonalityPanel_Tips1), btn1, btn2, setPriority: MsgPriority.Low);


            }
            else
            {
                PlatformHelper.DevicesOperator.ShowPhotoChooseDialog(256, 256, 0, 75);
            }
        }
    }

    /// <summary>
    /// Loads asynchronously; if the target widget is gone or the result is not a Texture2D, the
    /// loaded object is unloaded instead of assigned.
    /// </summary>
    void _LoadTexture(UITexture bgTexture, string path)
    {
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
        {
            Texture2D bgTex = retObject as Texture2D;
            if (bgTexture != null && bgTex != null)
            {
                bgTexture.mainTexture = bgTex;
            }
            else
            {
                TextureLoader.UnloadTexture(ref bgTex);
            }
        }, 0);
    }

    /// <summary>
    /// Finds the index of the entry in allPhoto whose m_md5 matches md5 byte for byte. For example,
    /// a match at index 2 gives the PlayerPrefs key "&lt;roleId&gt;_UploadPhoto_2"; with no match
    /// the index stays -1. If that key holds the path of an existing file whose MD5 equals md5, the
    /// file is loaded into the avatar texture.
    /// </summary>
    private void UpdateFaceTexture(List<byte> md5, List<MD5> allPhoto)
    {
        if (md5 == null || allPhoto == null)
        {
            return;
        }
        if (md5.Count == 0)
        {
            return;
        }
        int index = -1;
        for (int i = 0; i < allPhoto.Count; i++)
        {
            // Entries whose hash length differs are skipped without comparing bytes; count reaches
            // the full length only if every byte matched.
            if (allPhoto[i] != null && allPhoto[i].m_md5 != null && allPhoto[i].m_md5.Count == md5.Count)
            {
                int count = 0;
                for (int j = 0; j < allPhoto[i].m_md5.Count; j++)
                {
                    if (allPhoto[i].m_md5[j] != md5[j])
                    {
                        break;
                    }
                    count++;
                }
                if (count == allPhoto[i].m_md5.Count)
                {
                    index = i;
                    break;
                }
            }
        }
        string filePath = PlayerPrefs.GetString(LPersistentData.lpRoleId.ToString() + "_UploadPhoto_" + index);
        if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
        {
            List<byte> localFileMD5 = MD5Utils.GetMD5Bytes(filePath);
            bool sameFlag = false;
            // Hashes of different lengths leave sameFlag false, so the file is not loaded.
            if (localFileMD5.Count == md5.Count)
            {
                sameFlag = true;
                for (int i = 0; i < localFileMD5.Count; i++)
                {
                    if (localFileMD5[i] != md5[i])
                    {
                        sameFlag = false;
                        break;
                    }
                }
            }
            if (sameFlag)
            {
                StartCoroutine(LoadLocalTexture(filePath, mTexture));
            }
        }
    }

    public IEnumerator LoadLocalTexture(string filePath, UITexture mTexture)
    {
        if (hasLoaded)
        {
            var strb = StringUtils.newStringBuilder;
            strb.Append("file://");
            strb.Append(filePath);
            WWW www = new WWW(strb.ToString());
            yield return www;
            if (mTexture != null)
            {
                mTexture.mainTexture = www.texture;
            }
            else
            {
                Destroy(www.texture);
            }
        }
    }

    /// <summary>
    /// Hides every grid child, then shows one row per tag, reusing children by index and cloning
    /// tabTmp for the rest. For example, 5 tags and 3 existing children give 3 reused rows and 2
    /// new clones; extra children stay hidden. A null list leaves every row hidden.
    /// </summary>
    private void InitTab(List<byte> tabs)
    {
        for (int i = 0; i < tabList.childCount; i++)
        {
            tabList.transform.GetChild(i).gameObject.SetActive(false);
        }
        if (tabs == null)
            return;
        for (int i = 0; i < tabs.Count; i++)
        {
            GameObject go = null;
            if (i < tabList.childCount)
            {
                go = tabList.GetChild(i).gameObject;
            }
            else
            {
                go = NGUITools.AddChild(tabList.gameObject, tabTmp);
            }
            go.SetActive(true);
            go.name = tabs[i].ToString();
            Database.Cfgidentity_tag setTag = Database.Cfgidentity_tag.Get(tabs[i]);
            // A tag ID with no config entry shows an empty label.
            go.transform.Find("value").GetComponent<UILabel>().text = setTag == null ? "" : setTag.tag;
            // Random.Next's upper bound is exclusive, so the sprite is TitleBg_0, TitleBg_1 or
            // TitleBg_2.
            go.transform.Find("Background").GetComponent<UISprite>().spriteName = "TitleBg_" + rand.Next(0, 3);
            GameObject btn = go.transform.Find("delete").gameObject;
            // The tag ID is stored as an int on the delete button; DeleteTab converts it back to a
            // byte.
            UICustomDataHolder.Get(btn).data = (int)tabs[i];
            UIEventListener.Get(btn).onClick = DeleteTab;
        }
        // Repositioning the grid and resetting the scroll view keeps the shown rows laid out after
        // rows were shown, hidden or added.
        tabList.GetComponent<UIGrid>().Reposition();
        transform.Find("right").GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Sends each FriendsManager card message to the matching partial update by its runtime type; a
    /// full GS2U_Identity_Ack rebuilds the whole panel. Messages that arrive before Awake finishes,
    /// or of other types, are ignored.
    /// </summary>
    public void InfoChanged(Network.Messages.BaseMessage msg)
    {
        if (!hasLoaded)
            return;
        if (msg is GS2U_Identity_Ack)
        {
            InitCardInfoPanel();
        }
        else if (msg is GS2U_IdentityLike_Sync)
        {
            // m_valueNew is cast to uint before display.
            UpdatePlayerLikeCount((uint)(msg as GS2U_IdentityLike_Sync).m_valueNew);
        }
        else if (msg is GS2U_IdentityEditTag_Ack)
        {
            UpdateTab((msg as GS2U_IdentityEditTag_Ack).m_idi_listTag);
        }
        else if (msg is U2GS2U_IdentityEditAge)
        {
            UpdateAge((msg as U2GS2U_IdentityEditAge).m_idi_age);
        }
        else if (msg is U2GS2U_IdentityEditBirth)
        {
            UpdateBirth(msg as U2GS2U_IdentityEditBirth);
        }
        else if (msg is U2GS2U_IdentityEditZodiac)
        {
            UpdateZodiac((msg as U2GS2U_IdentityEditZodiac).m_idi_zodiac);
        }
        else if (msg is U2GS2U_IdentityEditBloodType)
        {
            UpdateBlood((msg as U2GS2U_IdentityEditBloodType).m_idi_bloodType);
        }
        else if (msg is U2GS2U_IdentityEditSign)
        {
            UpdateSign((msg as U2GS2U_IdentityEditSign).m_idi_sign);
        }
        else if (msg is U2GS2U_IdentityEditLocation)
        {
            U2GS2U_IdentityEditLocation loc = msg as U2GS2U_IdentityEditLocation;
            UpdateLocation(loc.m_idi_location1, loc.m_idi_location2);
        }
        else if (msg is U2GS2U_IdentityEditHometown)
        {
            U2GS2U_IdentityEditHometown hom = msg as U2GS2U_IdentityEditHometown;
            UpdateHometown(hom.m_idi_hometown1, hom.m_idi_hometown2);
        }
    }

    private void UpdateCompleteDegree()
    {
    }

    private void UpdatePlayerLikeCount(uint like)
    {
        cardPlayerLikeCount.text = like.ToString();
    }

    /// <summary>
    /// Closes an open TabSelectPanel before rebuilding the rows, so the edit panel goes away once
    /// the server confirms the tag change.
    /// </summary>
    private void UpdateTab(List<byte> tabs)
    {
        TabSelectPanel panel = UIManager.Instance.FindUISceneByType<TabSelectPanel>(false);
        if (panel)
        {
            TabSelectPanel.Close();
        }
        InitTab(tabs);
    }

    private void DeleteTab(GameObject obj)
    {
        if (PanelTool.IsInCross(true))
            return;
        // OperateCD.OpCdHandle(0) must allow the action; otherwise the click is dropped.
        if (!OperateCD.OpCdHandle(0))
            return;
        byte tagId = Convert.ToByte(Common.UICustomDataHolder.Get(obj).data);
        FriendsManager.Instance.DeleteTab(tagId);
    }

    private void UpdateAge(byte age)
    {
        cardAge.text = (age == 0) ? "" : age.ToString();
    }

    private void UpdateHometown(byte provinceID, byte cityID)
    {
        cardHometown.text = FriendsManager.Instance.GetProvinceAndCity(provinceID, cityID);
    }

    private void UpdateLocation(byte provinceID, byte cityID)
    {
        cardLocation.text = FriendsManager.Instance.GetProvinceAndCity(provinceID, cityID);
    }

    private void UpdateBlood(byte blood)
    {
        cardBlood.text = (blood == 0) ? "" : FriendsManager.Instance.GetBloodName(blood);
    }

    private void UpdateZodiac(byte zodiac)
    {
        cardConstellation.text = zodiac == 0 ? "" : Database.Cfgidentity_zodiac.Get(zodiac).name;
    }

    /// <summary>
    /// Unlike the other updates, zero values here are shown as "0" rather than as empty text.
    /// </summary>
    private void UpdateBirth(U2GS2U_IdentityEditBirth msg)
    {
        cardBirthMonth.text = msg.m_idi_birthmonth.ToString();
        cardBirthDay.text = msg.m_idi_birthday.ToString();
    }

    private void UpdateSign(string sign)
    {
        signLabel.text = sign;
    }

    /// <summary>
    /// Removes the handlers added in Awake and InitEvent and unloads the two textures loaded in
    /// Awake. The manager null checks allow teardown when a singleton is already gone.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
        if (Singleton<FriendsManager>.Instance != null)
        {
            Singleton<FriendsManager>.Instance.OnIDCardInfoChanged -= InfoChanged;
        }
        Texture2D tex = null;
        if (addBgTexture != null)
        {
            tex = addBgTexture.mainTexture as Texture2D;
            TextureLoader.UnloadTexture(ref tex);
        }
        if (m_bg != null)
        {
            tex = m_bg.mainTexture as Texture2D;
            TextureLoader.UnloadTexture(ref tex);
        }

        PlatformInterface.RemoveRequestPermissionEvent(ClicAddPhotoCore);
    
    }

    /// <summary>
    /// Updates the avatar only for the own role ID; downloads for other roles are ignored.
    /// </summary>
    private void OnPicDownloadHandler(ulong roleId)
    {
        if (roleId == LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
        {
            mTexture.mainTexture = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(roleId);
        }       
    }

}
