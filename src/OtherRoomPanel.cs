/*
 * Runs the HUD shown while the player visits another player's home. It shows the owner's level,
 * name and stylish score, the owner's friend list, a gift button and a leave menu. Open stores the
 * home info in the static otherInfo before the scene loads, because OnUIResLoaded reads it to set
 * up the friend list; UpdatePanel replaces it later. The player can leave through the leave menu,
 * through the forced countdown started by OpenMaskPanel, or by going back to their own home. The
 * delayed paths keep timer IDs that OnPreDestroy cancels.
 */
using UnityEngine;
using US2C_UserProto;
using Network.Messages;
using Network;
using Database;
using UniScene;
using Privilege;
using PelnoTra;
using Furniture;
using Locale;

public class OtherRoomPanel : UIScene
{
    public override UISceneType sceneType { get { return UISceneType.Popup; } }
    protected override void OnUIResLoaded()
    {
        mgr = Singleton<HomeManager>.Instance;
        mTran = rootTransform.Find("Anchor");
        lvLabel = mTran.Find("TopLeft/RoomInfo/Level").GetComponent<UILabel>();
        nameLabel = mTran.Find("TopLeft/RoomInfo/Name").GetComponent<UILabel>();
        stylishLabel = mTran.Find("TopLeft/RoomInfo/stylish").GetComponent<UILabel>();
        tmp = mTran.Find("TopLeft/RoomInfo/Toggle/Clone").gameObject;
        scroll = mTran.Find("TopLeft/RoomInfo/Toggle/FriendsPanel/Panel").GetComponent<UIScrollView>();
        sendBtn = mTran.Find("TopRight/PresentBtn").gameObject;
        // A gift is allowed only when marriage info exists and its m_id equals the visited owner's
        // ID. Otherwise the home_cantgive prompt is shown.
        UIEventListener.Get(sendBtn).onClick += (o) =>
        {
            if(Singleton<NewMarriageManager>.Instance.marrigaeInfo == null)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_cantgive));
                return;
            }
            if (Singleton<NewMarriageManager>.Instance.marrigaeInfo.m_id != otherInfo.m_ownerID)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.home_cantgive));
                return;
            }
            PresentFurniPanel.Open(otherInfo);
        };
        returnBtn = mTran.Find("TopRight/ReturnBtn").gameObject;
        // Return only shows the leave menu; the leaving itself is done by that menu's buttons.
        UIEventListener.Get(returnBtn).onClick += (o) =>
        {
            leavePanel.SetActive(true);
        };
        friendListPanel =  scroll.gameObject.AddComponent<HomeFriendListPanel>();
        friendListPanel.Init(tmp,otherInfo.m_ownerID);

        leavePanel = mTran.Find("leavePanel").gameObject;
        backToMyHome = mTran.Find("leavePanel/backToMyHome").gameObject;
        UIEventListener.Get(backToMyHome).onClick += ClickBackToMyHome;

        back = mTran.Find("leavePanel/back").gameObject;
        // Ends furniture interaction first and leaves after a 0.5 second delay. The this == null
        // check uses Unity's destroyed-object comparison, so the callback does nothing if the
        // panel was destroyed in the meantime.
        UIEventListener.Get(back).onClick += (o) =>
        {
            Singleton<FurnitureDataManager>.Instance.EndLocalFurnitureInteraction();

            timeID2 = TimerUtil.SetTimeOut(0.5f, () =>
            {
                if (this == null)
                    return;
                Close();

                Network.Messages.U2GS_LeaveCopyMap leaveInfo = new Network.Messages.U2GS_LeaveCopyMap();
                Network.Networker.Instance.SendMessage(leaveInfo);
            });
        };
        leavePanelClose = mTran.Find("leavePanel/close").gameObject;
        UIEventListener.Get(leavePanelClose).onClick += (o) =>
        {
            leavePanel.SetActive(false);
        };

        friendListTran = mTran.Find("TopLeft/RoomInfo/Toggle/FriendsPanel");
        closeList = mTran.Find("TopLeft/RoomInfo/Toggle/CloseBtn");
        closeSprite = mTran.Find("TopLeft/RoomInfo/Toggle/CloseBtn/Sprite");
        UIEventListener.Get(closeList.gameObject).onClick += CloseList;

        maskPanel = mTran.Find("maskPanel").gameObject;
        countDownLabel = mTran.Find("maskPanel/InformationText/Text").GetComponent<UILabel>();
        
        okBtn = mTran.Find("maskPanel/ButtonOne").gameObject;
        // Confirming the mask panel leaves the same way as the back button, but keeps its own
        // timer ID.
        UIEventListener.Get(okBtn).onClick += (o) =>
        {
            Singleton<FurnitureDataManager>.Instance.EndLocalFurnitureInteraction();
            timeID3 = TimerUtil.SetTimeOut(0.5f, () =>
            {
                if (this == null)
                    return;
                Close();

                Network.Messages.U2GS_LeaveCopyMap leaveInfo = new Network.Messages.U2GS_LeaveCopyMap();
                Network.Networker.Instance.SendMessage(leaveInfo);
            });
        };
        Init();
        base.SetPanelBoxCollider(false);
    }
    /// <summary>
    /// otherInfo is assigned before the scene is found or opened, because OnUIResLoaded passes
    /// otherInfo.m_ownerID to the friend list.
    /// </summary>
    public static OtherRoomPanel Open(Network.Messages.GS2U_HomeInfo roleInfo)
    {
        otherInfo = roleInfo;
        OtherRoomPanel panel = Common.UIManager.Instance.FindUISceneByType<OtherRoomPanel>();
        if (panel == null)
        { 
            panel = Common.UIManager.Instance.OpenScene<OtherRoomPanel>("UI/Panel/Home/OtherRoomPanel", true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        panel.SetPanelBoxCollider(false);
        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByRoom(false);
        }
        return panel;
    }
    public static void Close()
    {
        OtherRoomPanel panel = Common.UIManager.Instance.FindUISceneByType<OtherRoomPanel>();
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel);
        }
        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null)
        {
            mainPanel.ShowMainPanelByRoom(true);
        }
    }
    private Transform mTran;
    private UILabel lvLabel;
    private UILabel nameLabel;
    private UILabel stylishLabel;
    private GameObject tmp;
    private UIScrollView scroll;
    private GameObject sendBtn;
    private GameObject returnBtn;
    private GameObject leavePanel;
    private GameObject backToMyHome;
    private GameObject back;
    private GameObject leavePanelClose;
    private Transform closeList;
    private Transform friendListTran;
    private Transform closeSprite;
    private GameObject maskPanel;
    private UILabel countDownLabel;
    private GameObject okBtn;


    private HomeManager mgr;
    /// <summary>
    /// Static so Open can set it before an instance exists; Close does not clear it.
    /// </summary>
    private static GS2U_HomeInfo otherInfo;
    private HomeFriendListPanel friendListPanel;
    /// <summary>
    /// timeID belongs to the countdown, timeID2 to the leave menu's back button and timeID3 to the
    /// mask confirm button. OnPreDestroy removes all three.
    /// </summary>
    private int timeID;
    private int countTime;
    private int timeID2;
    private int timeID3;
    private string timeLabel = "";

    /// <summary>
    /// When the friend list is shown, its close button sits at downPos; when hidden, at upPos.
    /// downRo turns the arrow sprite 180 degrees.
    /// </summary>
    private Vector3 downPos = new Vector3(-15f, -460, 0);
    private Vector3 upPos = new Vector3(-15f, -145, 0);
    private Vector3 downRo = new Vector3(0,0,180);
    /// <summary>
    /// CountDown is called once right away, so the label shows 5 at once, and then on each
    /// one-second timer tick. The label goes 5, 4, 3, 2, 1. The call that finds countTime at 0
    /// removes the timer, closes the panel and sends U2GS_LeaveCopyMap. timeLabel must contain a
    /// {0} slot.
    /// </summary>
    public void OpenMaskPanel()
    {
        timeLabel = TextManager.GetText_S(TextDef.home_leavecountdown);
        countTime = 5;
        timeID = TimerUtil.SetTimeOut(1f, CountDown, -1);
        CountDown();
        maskPanel.SetActive(true);
    }

    private void CountDown()
    {
        if(countTime <= 0)
        {
            TimerUtil.RemoveTimeOut(timeID);
            Close();
            Network.Messages.U2GS_LeaveCopyMap leaveInfo = new Network.Messages.U2GS_LeaveCopyMap();
            Network.Networker.Instance.SendMessage(leaveInfo);
        }
        else
        {
            countDownLabel.text = string.Format(timeLabel, countTime);
            countTime--;
        }
    }

    /// <summary>
    /// Refreshes the labels and the friend list for new home info and hides the MainPanel parts
    /// again.
    /// </summary>
    public void UpdatePanel(GS2U_HomeInfo roleInfo)
    {
        otherInfo = roleInfo;
        Init();
        friendListPanel.UpdatePanel(otherInfo.m_ownerID);
        {
            MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mainPanel != null)
            {
                mainPanel.ShowMainPanelByRoom(false);
            }
        }
    }
    //第一次打开
    private void Init()
    {
        if (otherInfo == null)
            return;
        lvLabel.text = otherInfo.m_homeLvl.ToString();
        // Appending an empty string turns a null name into an empty string.
        nameLabel.text = otherInfo.m_ownerName + "";
        stylishLabel.text = otherInfo.m_stylish.ToString();
    }

    /// <summary>
    /// Furniture interaction is ended even when the method then returns because the player's own
    /// home info is missing. The request uses the local role ID, or 0 when no persisted props are
    /// loaded. HomeLoadingPanel opens after this panel closes.
    /// </summary>
    private void ClickBackToMyHome(GameObject obj)
    {
        Singleton<Furniture.FurnitureDataManager>.Instance.EndLocalFurnitureInteraction();

        if (mgr.GetMyHomeInfo() == null)
            return;
        U2GS_EnterHome info = new U2GS_EnterHome();
        var props = PelnoTra.LPersistentData.props;
        info.m_roleID =  props == null ? 0 : props.GetBaseProp<ulong>(RolebaseAttribute.RoleID); 
        info.m_flag = 1;
        Networker.Instance.SendMessage(info);
        var mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>();
        if (mainPanel != null) mainPanel.DetectionUI();
        Close();
        HomeLoadingPanel.Open();

    }

    /// <summary>
    /// The list is hidden by scaling it to zero, not by deactivating it, and the scale also records
    /// the state. At zero scale a click shows the list, turns the arrow by downRo and moves the
    /// button to downPos (y -460).
    /// </summary>
    private void CloseList(GameObject obj)
    {
        if (friendListTran.localScale == Vector3.zero)
        {
            friendListTran.localScale = Vector3.one;
            closeSprite.localRotation =  Quaternion.Euler(downRo);
        }
        else
        {
            friendListTran.localScale = Vector3.zero;
            closeSprite.localRotation =  Quaternion.Euler(Vector3.zero);
        }
        closeList.localPosition = friendListTran.localScale == Vector3.one ? downPos : upPos;
    }

    /// <summary>
    /// Removing the three timers stops delayed leave callbacks once the panel is gone.
    /// HomeManager's otherHomeInfo is cleared as well.
    /// </summary>
    protected override void OnPreDestroy()
    {
        TimerUtil.RemoveTimeOut(timeID);
        TimerUtil.RemoveTimeOut(timeID2);
        TimerUtil.RemoveTimeOut(timeID3);
        mgr.otherHomeInfo = null;
    }
}
