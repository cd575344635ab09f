/*
 * Fills one recommended-friend row from a Friend2InfoFormal record and handles its two buttons.
 * SetData stores the data and type, names the GameObject after the role id and fills the head,
 * name, level, career, sex and force. Clicking the head opens the info panel for the stored data;
 * clicking add sends a friend request and swaps the add button for an applied marker until a
 * configured cooldown timer restores it. The friend-info signal is subscribed in Awake and
 * removed, with the pending timer, in OnDestroy.
 */
using UnityEngine;
using Network.Messages;

public class NewCommendFriend : MonoBehaviour
{
    /// <summary>
    /// Kept so that OnInfo opens the info panel with the same record and type that SetData
    /// received.
    /// </summary>
    Friend2InfoFormal m_data;
    TFriendType m_type;
    /// <summary>
    /// Handle of the latest cooldown timer; OnDestroy removes it so the callback does not outlive
    /// the row.
    /// </summary>
    private int timerIndex;

    void Awake()
    {
        Game.Sig.Friend.slot_OnFriendInfoChanged += InfoChangedEvent;
    }

    void OnDestroy()
    {
        Game.Sig.Friend.slot_OnFriendInfoChanged -= InfoChangedEvent;
        TimerUtil.RemoveTimeOut(timerIndex);
    }


    public void SetData(Friend2InfoFormal info , TFriendType type)
    {
        m_data = info;
        m_type = type;
        // For example, role id 123 names the row "123", which lets other code find a row by id.
        gameObject.name = info.m_base.m_simple.m_id.ToString();
        SetupUI(m_data, type);
    }

    void SetupUI(Friend2InfoFormal info, TFriendType type)
    {
        if (info != null)
        {
            //头像
            UISprite headIcon = transform.FindChild("headIcon").GetComponent<UISprite>();
            if (headIcon != null)
            {
                PlayerCareer.SetHeadIcon(info.m_base.m_simple.m_race, info.m_base.m_simple.m_sex, info.m_base.m_simple.m_career, info.m_base.m_simple.m_head, headIcon);
                // The head is greyed when m_code is 0 and shown in white otherwise.
                headIcon.color = info.m_base.m_code != 0 ? Color.white : Color.gray;
            }

            //角色名称
            UILabel nameLabel = transform.FindChild("detail/name").GetComponent<UILabel>();
            if (nameLabel != null)
            {
                nameLabel.text = info.m_base.m_simple.m_name;
            }

            //角色等级
            UILabel level = transform.FindChild("lv").GetComponent<UILabel>();
            if (level != null)
            {
                level.text = info.m_base.m_simple.m_level.ToString();
            }

            //职业icon
            UISprite careerSpr = transform.Find("detail/career").GetComponent<UISprite>();
            if (careerSpr != null)
            {
                careerSpr.spriteName = PlayerCareer.GetCareerIcon(info.m_base.m_simple.m_career, true);
            }

            //性别icon
            UISprite sexSpr = transform.Find("detail/sex").GetComponent<UISprite>();
            if (sexSpr)
            {
                sexSpr.spriteName = PlayerCareer.GetSexIcon(info.m_base.m_simple.m_sex);
            }

            //力量值
            UILabel fightValue = transform.Find("detail/fightValue").GetComponent<UILabel>();
            fightValue.text = info.m_base.m_force.ToString();
            //查看其信息
            GameObject infoObj = transform.FindChild("headBg").gameObject;
            if (infoObj != null)
            {
                UIEventListener listen = UIEventListener.Get(infoObj);
                // Plain assignment replaces any earlier handler, so calling SetData again does not
                // stack clicks.
                listen.onClick = OnInfo;
                listen.parameter = info.m_base.m_simple.m_id;
            }

            //加好友按钮
            GameObject addBtnObj = transform.Find("addBtn").gameObject;
            if (addBtnObj != null)
            {
                UIEventListener listen = UIEventListener.Get(addBtnObj);
                listen.onClick = OnAdd;
                listen.parameter = info.m_base.m_simple.m_id;
            }
        }
    }


    /// <summary>
    /// The id is unboxed, but the panel is opened with the stored m_data and m_type.
    /// </summary>
    void OnInfo(GameObject go)
    {
        UIEventListener listen = go.GetComponent<UIEventListener>();
        if (listen)
        {
            ulong id = (ulong)listen.parameter;
            NewFriendInfoPanel.Open(m_data, m_type,true);
        }
    }

    /// <summary>
    /// Sends the request, then hides the add button and shows applied until the timer fires.
    /// </summary>
    void OnAdd(GameObject obj)
    {
        UIEventListener listen = obj.GetComponent<UIEventListener>();
        if (listen)
        {
            ulong id = (ulong)listen.parameter;
            Singleton<FriendsManager>.Instance.RequestAddFriend(id);
        }

        BoxCollider btn = obj.GetComponent<BoxCollider>();
        UISprite addIcon = btn.GetComponent<UISprite>();
        Transform Addbtn = transform.FindChild("addBtn");
        Transform Applayed = transform.FindChild("applyed");
        if (btn != null)
        {
            Addbtn.gameObject.SetActive(false);
            Applayed.gameObject.SetActive(true);
            // Only the first entry of the friend2_add_cd setting is used as the delay.
            int[] cdTime = Database.Cfgglobalsetup.GetIntArray("friend2_add_cd");
            timerIndex = TimerUtil.SetTimeOut(cdTime[0], delegate {
                // A destroyed Unity object compares equal to null, so the callback stops here if
                // the row is gone.
                if(this == null)
                {
                    return;
                }
                if (Addbtn == null || Applayed == null)
                {
                    TimerUtil.RemoveTimeOut(timerIndex);
                }
                if (Addbtn != null)
                {
                    Addbtn.gameObject.SetActive(true);
                }
                if (Applayed != null)
                {
                    Applayed.gameObject.SetActive(false);
                }
            }, 1, null);
        }
    }

    void InfoChangedEvent(ulong friendid)
    {
    }
}
