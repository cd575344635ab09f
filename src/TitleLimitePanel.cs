/*
 * Lists the limited titles in a two-column grid and lets the player dress or take off the selected
 * one, showing its description, remaining time and state. Awake finds the widgets, wires the dress
 * button, builds the grid and subscribes to attribute changes; OnDestroy unsubscribes. The dressed
 * id lives in dressTitleId, whose setter repaints the old and new entries through ChangeState. It
 * is set from the local player's attribute, the attribute signal or the static ChangeLimiteTitle,
 * while the button only sends a request message.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleLimitePanel : MonoBehaviour
{
    const int maxLineCount = 2;
    const int weightSpac = 345;
    const int heightSpac = 125;

    static TitleLimitePanel titleLimitePanel;

    Color selectColor = Color.green;
    Color noGetColor = new Color(1.0f, 0F, 0F);
    Color getColor = new Color(0F, 1.0f, 0F);
    Color dressColor = new Color(1.0f, 0.8f, 0F);

    UILabel m_timeLab;
    UILabel m_descLab;

    UILabel m_dresBtnLab;
    GameObject m_dresBtnObj;
    GameObject m_selectObj;

    GameObject m_parentObj;
    GameObject m_cloneObj;
    UISprite m_cloneBg;
    UISprite m_titlePic;
    UILabel m_titleState;

    bool isDressEd;
    int m_dressTitleId;
    /// <summary>
    /// An unchanged value is ignored; otherwise the entry that lost the dressed state and the one
    /// that gained it are both refreshed.
    /// </summary>
    int dressTitleId
    {
        get
        {
            return m_dressTitleId;
        }
        set
        {
            if (m_dressTitleId != value)
            {
                int old = m_dressTitleId;
                m_dressTitleId = value;
                ChangeState(old);
                ChangeState(m_dressTitleId);
            }
        }
    }

    int titleCount;
    long endTime;
    void Awake()
    {
        titleLimitePanel = this;

        Transform detailTr = transform.FindChild("Detail");
        m_timeLab = detailTr.FindChild("Time/Info").GetComponent<UILabel>();
        m_descLab = detailTr.FindChild("Desc/Info").GetComponent<UILabel>();

        m_dresBtnObj = detailTr.FindChild("DressButton").gameObject;
        m_dresBtnLab = detailTr.FindChild("DressButton/Name").GetComponent<UILabel>();

        m_parentObj = transform.FindChild("List/Grid").gameObject;
        Transform tr = transform.FindChild("List/Grid/Item");
        m_cloneObj = tr.gameObject;
        m_cloneBg = tr.GetComponent<UISprite>();
        m_titlePic = tr.FindChild("Pic").GetComponent<UISprite>();
        m_titleState = tr.FindChild("State").GetComponent<UILabel>();

        UIEventListener.Get(m_dresBtnObj).onClick = (GameObject _go) =>
        {
            // The casts make the comparison use Unity's object equality, so a destroyed selection
            // counts as null.
            if ((UnityEngine.Object)m_selectObj == (UnityEngine.Object)null)
            {
                return;
            }

            // A dressed selection sends id 0; otherwise the id is parsed from the entry's name (0
            // if that fails) and sent only when it differs from dressTitleId.
            if (isDressEd)
            {
                Network.Messages.U2GS_ChangeLimiteTitleState msg = new Network.Messages.U2GS_ChangeLimiteTitleState();
                msg.m_titleID = 0;
                Network.Networker.Instance.SendMessage(msg);
            }
            else
            {
                ushort titleId = 0;
                ushort.TryParse(m_selectObj.name, out titleId);

                if (titleId != dressTitleId)
                {
                    Network.Messages.U2GS_ChangeLimiteTitleState msg = new Network.Messages.U2GS_ChangeLimiteTitleState();
                    msg.m_titleID = titleId;
                    Network.Networker.Instance.SendMessage(msg);
                }
            }
        };
        
        InitAllTitle();

        Game.Sig.property.slot_AttributeChange_int += OnLpAttrChanged_int;
    }

    void Update()
    {
        // The countdown is rewritten every frame from endTime, which SelectTitle sets; 0 or less
        // shows the characters_countdown1 text.
        if (endTime > 0)
            m_timeLab.text = UICommon.BaseTips.GetTimeDesc(endTime, 0L, false);
        else
            m_timeLab.text = Locale.TextManager.GetText_S(Locale.TextDef.characters_countdown1);
    }

    void OnDestroy()
    {
        titleLimitePanel = null;
        Game.Sig.property.slot_AttributeChange_int -= OnLpAttrChanged_int;
    }

    void OnLpAttrChanged_int(PelnoTra.Character owner, RolebaseAttribute attr, int value, bool relativeValue)
    {
        if (owner != null && owner.IsLocal() && attr == RolebaseAttribute.LimiteTitle)
        {
            dressTitleId = value;
        }
    }

    /// <summary>
    /// Entries are grid children named by title id, so an id with no entry is ignored; if the entry
    /// is the selected one, the details and button text are refreshed too.
    /// </summary>
    void ChangeState(int titleId)
    {
        Transform findTr = m_parentObj.transform.FindChild(titleId.ToString());
        if (findTr != null)
        {
            Network.Messages.TitleInfo info = null;
            TitleSystemPanel.s_limiyeInfo.TryGetValue(titleId, out info);

            UILabel lab = findTr.FindChild("State").GetComponent<UILabel>();

            if (lab != null)
                GetStateDesc(info, lab);

            if (findTr.gameObject == m_selectObj)
                SelectTitle(findTr.gameObject, Database.Cfgtitlesystem.Get(titleId), info);
        }
    }

    void InitAllTitle()
    {
        //服务器不推送选择状态,只能自己主动获取
        InitDressTitleId();

        // InitDressTitleId runs before any entry exists, so its ChangeState calls find nothing and
        // the entries below are built with the dressed state already known.
        int typeId = (int)Common.TitleType.Limited;
        List<Database.Cfgtitlesystem> list = Database.Cfgtitlesystem.GetByType(typeId);
        list.Sort((a, b) => { return a.rank - b.rank; });
        // The template is active only while cloning so the copies start visible; the first title
        // by ascending rank is selected.
        m_cloneObj.SetActive(true);
        titleCount = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            InitTitleInfo(list[i], i == 0);
        }
        m_cloneObj.SetActive(false);
        transform.FindChild("List").GetComponent<UIScrollView>().ResetPosition();
    }

	void InitDressTitleId()
	{
        PelnoTra.Scene scene = WorldState.activeScene;
		// With no active scene or local player, dressTitleId stays as it was.
		PelnoTra.LocalPlayer player = scene == null ? null : scene.GetLocalPlayer();
		if ( player != null && player.props != null)
        {
			dressTitleId = player.props.GetBaseProp<int> (RolebaseAttribute.LimiteTitle);
		}
    }

    void InitTitleInfo(Database.Cfgtitlesystem info, bool isFist)
    {
        if (info == null)
        {
            return;
        }

        // The template's picture and state label are set before cloning, so each copy inherits
        // them.
        UIResourPath.SetAllSprite(ResourceType.Tittle, m_titlePic, info.param);
        m_titlePic.MakePixelPerfect();

        Network.Messages.TitleInfo ret = null;

        TitleSystemPanel.s_limiyeInfo.TryGetValue(info.id, out ret);

        GetStateDesc(ret, m_titleState);

        GameObject go = NGUITools.AddChild(m_parentObj, m_cloneObj);

        if (go != null)
        {
            go.name = info.id.ToString();

            if (isFist)
                SelectTitle(go, info, ret);

            // Entries fill two columns 345 apart and rows 125 apart: counts 0, 1, 2, 3 give (0,0),
            // (345,0), (0,-125), (345,-125), since -3/2 truncates to -1.
            go.transform.localPosition = new Vector3((titleCount % 2) * weightSpac, (-titleCount / 2) * heightSpac);
            ++titleCount;
            UIEventListener.Get(go).onClick = (GameObject _go) =>
            {
                SelectTitle(_go, info, ret);
            };
        }
    }

    void GetStateDesc(Network.Messages.TitleInfo info, UILabel lab)
    {
        if (lab == null)
        {
            return;
        }

        // No server info shows the characters_countdown1 text in red, the dressed title shows the
        // common_dressed text in gold, and an owned title that isn't dressed gets empty text.
        string stateText = string.Empty;
        Color col = noGetColor;
        if (info == null)
        {
            stateText = Locale.TextManager.GetText_S(Locale.TextDef.characters_countdown1);
            col = noGetColor;
        }
        else if(info.m_titleID == dressTitleId)
        {
            stateText = Locale.TextManager.GetText_S(Locale.TextDef.common_dressed);
            col = dressColor;
        }
        lab.text = stateText;
        lab.color = col;
    }

    void SelectTitle(GameObject obj, Database.Cfgtitlesystem infoDb, Network.Messages.TitleInfo infoMsg)
    {
        if (infoDb != null)
        {
            m_descLab.text = infoDb.describe;
            m_timeLab.text = GetTimeDesc(infoDb.id);
        }

        // The dress button appears only for titles with server info; its label is the fashion_down
        // text when the title is dressed and the G_8 text otherwise.
        m_dresBtnObj.SetActive(infoMsg != null ? true : false);
        if (infoMsg != null)
        {
            endTime = infoMsg.m_endTime;
            isDressEd = infoMsg.m_titleID == dressTitleId ? true : false;
            m_dresBtnLab.text = isDressEd ? Locale.TextManager.GetText_S(Locale.TextDef.fashion_down) : Locale.TextManager.GetText_S(Locale.TextDef.G_8);
        }
        else
            endTime = 0;

        // Reselecting the same entry refreshes the details above but leaves the highlight as is;
        // otherwise the previous entry goes back to white and the new one turns green.
        if (m_selectObj == obj)
            return;
        if (m_selectObj != null)
            m_selectObj.GetComponent<UISprite>().color = Color.white;

        m_selectObj = obj;
        obj.GetComponent<UISprite>().color = selectColor;
    }

    string GetTimeDesc(int titleId)
    {
        string timeDesc = string.Empty;

        Network.Messages.TitleInfo info = null;
        TitleSystemPanel.s_limiyeInfo.TryGetValue(titleId, out info);

        if (info != null && info.m_endTime > 0)
        {
            timeDesc = UICommon.BaseTips.GetTimeDesc(info.m_endTime, 0L, false);
        }
        else
            timeDesc = Locale.TextManager.GetText_S(Locale.TextDef.characters_countdown1);

        return timeDesc;
    }

    /// <summary>
    /// 针对的是气泡推送,并不是自己选择头衔时候的推送
    /// </summary>
    static public void ChangeLimiteTitle(int id, Network.Messages.TitleInfo info)
    {
        // Only a live panel is updated; the cast applies Unity's object equality, so a destroyed
        // panel is skipped.
        if ((UnityEngine.Object)titleLimitePanel != (UnityEngine.Object)null)
        {
            titleLimitePanel.dressTitleId = id;
        }
    }
}
