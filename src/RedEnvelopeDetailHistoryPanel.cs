/*
 * Shows the details of the envelope currently selected in RedEnvelopeManager: the creator's head,
 * name and level, the amount taken and the luck text. For target types other than 5 it also shows
 * who took how much. Open reuses an existing instance or opens the scene. InitPanel then fills the
 * labels and shows either the fore page, which turns into the detail page with an effect when
 * clicked, or the detail page directly. OnUIResLoaded caches widgets, starts background textures
 * and effects, and subscribes SetList and OnPicDownloadHandler to manager events; OnPreDestroy
 * removes those subscriptions and unloads tracked effects.
 */
using UnityEngine;
using System.Collections.Generic;
using Network.Messages;
using Friends;
using UniScene;

public class RedEnvelopeDetailHistoryPanel : UIScene
{
    private Transform m_forePage;
    private Transform m_detailPage;
    private UISprite m_headIcon;
    private UITexture m_headTexture;
    private UILabel m_level;
    private UILabel m_name;
    private UILabel m_money;
    private UILabel m_luckContent;
    private Transform m_single;
    private Transform m_more;
    private UILabel m_totalNum;
    private UILabel m_totalMoney;
    private UIGrid m_takeList;
    private Transform m_takeItem;

    /// <summary>
    /// Ids returned by PlayAt, unloaded in OnClick_ShowDetail and OnPreDestroy.
    /// </summary>
    private List<uint> m_vfxIDs = new List<uint>();

    private ulong m_curShowRedID;

    /// <summary>
    /// When true, InitPanel shows the fore page first; Open sets it before each InitPanel.
    /// </summary>
    private bool m_isShowOpen;

    /// <summary>
    /// Base info of the shown envelope; starts as an empty object so OnPicDownloadHandler can
    /// compare ids before InitPanel has run.
    /// </summary>
    private redEnvelopeBaseInfo tmpBase = new redEnvelopeBaseInfo();

    public static RedEnvelopeDetailHistoryPanel Open(bool isShowOpen=false)
    {
        RedEnvelopeDetailHistoryPanel panel = Common.UIManager.Instance.FindUISceneByType<RedEnvelopeDetailHistoryPanel>();
        if (null != panel)
        {
            panel.gameObject.SetActive(true);
        }
        else
        {
            panel = Common.UIManager.Instance.OpenScene<RedEnvelopeDetailHistoryPanel>(
                "UI/Panel/RedEnvelopePanel/RedEnvelopeDetailHistoryPanel", true, true);
        }
        // InitPanel also runs for a reused panel, so reopening refreshes it with the current
        // selection.
        panel.m_isShowOpen = isShowOpen;
        panel.InitPanel();
        return panel;
    }

    public static void Close()
    {
        RedEnvelopeDetailHistoryPanel panel = Common.UIManager.Instance.FindUISceneByType<RedEnvelopeDetailHistoryPanel>();
        if (null != panel)
        {
            Common.UIManager.Instance.CloseScene(panel);
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_forePage = _rootTransform.Find("ForePage");

        // Preloaded because OnClick_ShowDetail plays this effect.
        Singleton<VFXManager>.Instance.PreloadPrefab("ui/vfx_25_57");

        m_detailPage = _rootTransform.Find("DetailPage");
        Transform head = m_detailPage.Find("Head");
        m_headIcon = head.Find("Icon").GetComponent<UISprite>();
        m_headTexture = head.Find("Texture").GetComponent<UITexture>();
        
        m_name = head.Find("Name").GetComponent<UILabel>();
        m_level = head.Find("Level").GetComponent<UILabel>();

        m_money = m_detailPage.Find("Get/Money").GetComponent<UILabel>();

        m_single = m_detailPage.Find("Single");
        m_luckContent = m_single.Find("LuckContent").GetComponent<UILabel>();

        m_more = m_detailPage.Find("More");
        m_totalMoney = m_more.Find("Info/Money").GetComponent<UILabel>();
        m_totalNum = m_more.Find("Info/Number").GetComponent<UILabel>();
        m_takeList = m_more.Find("List").GetComponent<UIGrid>();

        m_takeItem = m_takeList.GetChild(0);

        _LoadTexture("Textures/UI/BaseFrame_OpenRedEnvelope",  m_forePage.Find("Background").GetComponent<UITexture>());
        _LoadTexture("Textures/UI/BaseFrame_OpenRedEnvelope_1",  m_detailPage.Find("Background").GetComponent<UITexture>());

        // Each load callback unloads the loaded handle, then plays the effect at the Mask position
        // and keeps the returned id so it can be unloaded later.
        Singleton<VFXManager>.Instance.LoadVFX<VFXffect>("ui/vfx_25_51", true, (vfx, objs) =>
        {
            if (vfx != null)
            {
                Singleton<VFXManager>.Instance.Unload(vfx);
            }
            m_vfxIDs.Add(  Singleton<VFXManager>.Instance.PlayAt("ui/vfx_25_51", base.rootTransform.Find("Mask").position,
                base.rootTransform.Find("Mask").gameObject.layer, null, 1f, 1f, false));
        });

        Singleton<VFXManager>.Instance.LoadVFX<VFXffect>("ui/vfx_25_56", true, (vfx, objs) =>
        {
            if (vfx != null)
            {
                Singleton<VFXManager>.Instance.Unload(vfx);
            }
            m_vfxIDs.Add(Singleton<VFXManager>.Instance.PlayAt("ui/vfx_25_56", base.rootTransform.Find("Mask").position,
                LayerUtils.UITop, null, 1f, base.rootTransform.lossyScale.x * 20f, false));            
        });

        // SetList is called whenever the manager's detail changes; it returns early until
        // resources are loaded.
        Singleton<RedEnvelopeManager>.Instance.m_detailChanged += SetList;

        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();

        // Unsubscribing here stops the managers from calling back into this destroyed panel.
        if (Singleton<RedEnvelopeManager>.Instance != null)
        {
            Singleton<RedEnvelopeManager>.Instance.m_detailChanged -= SetList;
        }

        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }

        if (Singleton<VFXManager>.Instance != null)
        {
            for (int i = 0; i < m_vfxIDs.Count; ++i)
            {
                Singleton<VFXManager>.Instance.Unload(m_vfxIDs[i]);
            }
        }
    }

    /// <summary>
    /// Acts only for the current creator's id: it shows the downloaded head texture in place of the
    /// sprite icon, or falls back to the sprite when no texture is returned.
    /// </summary>
    private void OnPicDownloadHandler(ulong id)
    {
        if (null != tmpBase && id == tmpBase.m_creatorRoleID)
        {
            Texture2D _head = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(tmpBase.m_creatorRoleID, true, true);
            if (null != _head && null != m_headTexture)
            {
                m_headIcon.gameObject.SetActive(false);
                m_headTexture.gameObject.SetActive(true);
                m_headTexture.mainTexture = _head;
            }else
            {
                m_headIcon.gameObject.SetActive(true);
                m_headTexture.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Closes the panel when nothing is selected. Target type 5 uses the Single layout and its luck
    /// label. Other types use the More layout with taken and total counts, money and the taker
    /// list.
    /// </summary>
    private void InitPanel()
    {
        redEnvelopeInfo data = Singleton<RedEnvelopeManager>.Instance.GetCurSelectDetail();
        if (null == data)
        {
            Close();
            return;
        }

        tmpBase = data.m_baseInfo;

        PlayerCareer.SetHeadIcon(tmpBase.m_creatorRace, tmpBase.m_creatorSex, (int)tmpBase.m_creatorCareer, tmpBase.m_creatorHead, m_headIcon);

        m_level.text = tmpBase.m_creatorLevel.ToString();
        m_name.text = tmpBase.m_creatorName;

        m_money.text = tmpBase.m_takenMoney.ToString();

        // Called directly so a head picture that is already available shows without waiting for a
        // download event.
        OnPicDownloadHandler(tmpBase.m_creatorRoleID);

        if (data.m_baseInfo.m_targetType == 5)
        {
            m_luckContent = m_single.Find("LuckContent").GetComponent<UILabel>();
            m_more.gameObject.SetActive(false);
            m_single.gameObject.SetActive(true);
        }
        else
        {
            m_luckContent = m_more.Find("LuckContent").GetComponent<UILabel>();
            // The AlreadyReceive text gets the taken count first, then the total count.
            m_totalNum.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.AlreadyReceive), tmpBase.m_takenNumber, tmpBase.m_allNumber);
            m_totalMoney.text = tmpBase.m_takenMoney + "/" + tmpBase.m_allMoney;

            m_more.gameObject.SetActive(true);
            m_single.gameObject.SetActive(false);
            SetList(data.m_takenList);
        }

        // An empty luck text clears whatever the label already showed.
        if (!string.IsNullOrEmpty(data.m_baseInfo.m_luckContent))
        {
            m_luckContent.text = data.m_baseInfo.m_luckContent;
        }
        else
        {
            m_luckContent.text = string.Empty;
        }

        // InitPanel runs on every Open, so each handler is removed before it is added to keep a
        // single subscription.
        UIEventListener.Get(m_forePage.Find("Background").gameObject).onClick -= OnClick_ShowDetail;
        UIEventListener.Get(m_forePage.Find("Background").gameObject).onClick += OnClick_ShowDetail;
        UIEventListener.Get(m_detailPage.Find("OKButton").gameObject).onClick -= OnClick_Close;
        UIEventListener.Get(m_detailPage.Find("OKButton").gameObject).onClick += OnClick_Close;
        UIEventListener.Get(m_detailPage.Find("OpenRed").gameObject).onClick -= OnClick_OpenRedEnvelopePanel;
        UIEventListener.Get(m_detailPage.Find("OpenRed").gameObject).onClick += OnClick_OpenRedEnvelopePanel;

        if (m_isShowOpen)
        {
            m_forePage.gameObject.SetActive(true);
            m_detailPage.gameObject.SetActive(false);
        }
        else
        {
            m_forePage.gameObject.SetActive(false);
            m_detailPage.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Puts the largest take first, fills existing rows or clones new ones, marks row 0 as Best and
    /// hides leftover rows.
    /// </summary>
    private void SetList(List<takeHistory> takeList)
    {
        if (!base.hasLoaded)
        {
            return;
        }

        int count = takeList != null ? takeList.Count : 0;

        // put the largest take first
        // in server is not ordered
        Transform item = null;
        takeHistory info = null;
        UILabel label = null;
        List<takeHistory> list = new List<takeHistory>();
        if (count > 0)
        {
            list.Add(takeList[0]);
        }

        // Only the front is kept as the maximum: an entry goes to the front when it beats the
        // current first, otherwise to the end. E.g. 5, 8, 3, 9 gives 9, 8, 5, 3, but 5, 3, 4 stays
        // 5, 3, 4.
        for (int i = 1; i < count; ++i)
        {
            info = takeList[i];
            if (info.m_takeMoney > list[0].m_takeMoney)
            {
                list.Insert(0, info);
            }
            else
            {
                list.Add(info);
            }
        }

        takeList = list;

        // set items
        for (int i = 0; i < count; ++i)
        {
            info = takeList[i];
            if (i < m_takeList.transform.childCount)
            {
                item = m_takeList.transform.GetChild(i);
                item.gameObject.SetActive(true);
            }
            else
            {
                // Extra rows are cloned from row 0 and parented to the grid before the shared
                // reset call.
                GameObject itemObj = GameObject.Instantiate(m_takeList.transform.GetChild(0).gameObject);
                item = itemObj.transform;
                item.parent = m_takeList.transform;
            }
            Common.UnityUtils.Reset(item);

            label = item.Find("Name").GetComponent<UILabel>();
            label.text = info.m_takeName;

            label = item.Find("Money").GetComponent<UILabel>();
            label.text = info.m_takeMoney.ToString();

            if (i == 0)
            {
                item.Find("Best").gameObject.SetActive(true);
            }
            else
            {
                item.Find("Best").gameObject.SetActive(false);
            }
        }

        // Rows beyond count are hidden rather than destroyed, so a later, longer list can reuse
        // them.
        for (int i = count; i < m_takeList.transform.childCount; ++i)
        {
            m_takeList.transform.GetChild(i).gameObject.SetActive(false);
        }
        m_takeList.Reposition();
    }

    /// <summary>
    /// Unloads the tracked effects, plays the opening effect over the detail page and swaps to the
    /// detail page; the new id joins the list so OnPreDestroy unloads it.
    /// </summary>
    private void OnClick_ShowDetail(GameObject go)
    {
        for (int i = 0; i < m_vfxIDs.Count; ++i)
        {
            Singleton<VFXManager>.Instance.Unload(m_vfxIDs[i]);
        }
        m_vfxIDs.Add(Singleton<VFXManager>.Instance.PlayAt("ui/vfx_25_57", m_detailPage.position,
            LayerUtils.UITop, null, 1f, m_detailPage.lossyScale.x * 20f, false));
        m_forePage.gameObject.SetActive(false);
        m_detailPage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes this panel first, then opens the red envelope panel on the page matching the selected
    /// envelope's target type.
    /// </summary>
    private void OnClick_OpenRedEnvelopePanel(GameObject go)
    {
        Close();
        RedEnvelopePanel.Open(RedEnvelopePanel.TotalPageType.RedEnvelope, (RedEnvelopePanel.RedEnvelopePageType)Singleton<RedEnvelopeManager>.Instance.GetCurSelectDetail().m_baseInfo.m_targetType);
    }

    private void OnClick_Share(GameObject go)
    {
    }

    private void OnClick_Close(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// When the load finishes after the panel is destroyed, Unity's null check on this fails and
    /// the texture is unloaded instead; otherwise it is assigned when both widget and texture
    /// exist, and recorded in m_dynaUsedTextures.
    /// </summary>
    private void _LoadTexture(string path, UITexture trans)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D tex = retObject as Texture2D;
            if (this != null)
            {
                if (trans != null && tex != null)
                {
                    trans.mainTexture = tex;
                }
                m_dynaUsedTextures.Add(tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tex);
            }
        });
    }
}
