/*
 * Shows the word-collecting event panel from the data held by CollectFontManager. Once the UI
 * resource has loaded it builds the banner and one award row per reward, naming cloned children by
 * reward id and needed item id. Later calls from the manager's claim callback find those objects
 * by name and only refresh counts and the claim button. Each row's claim button sends its reward
 * id back through the manager. On destroy the panel unsubscribes and sets the manager's
 * isPanelOpened flag, which keeps the red point off until a relevant item changes.
 */
using UnityEngine;

public class CollectFontPanel : MaximizeBasePanel
{
    /// <summary>
    /// Reuses an existing instance of the scene by reactivating its root, or opens a new one from
    /// the prefab path.
    /// </summary>
    public static CollectFontPanel Open()
    {
        CollectFontPanel ui = Common.UIManager.Instance.FindUISceneByType<CollectFontPanel>(true);
        if (ui == null)
        {
            ui = Common.UIManager.Instance.OpenScene<CollectFontPanel>("UI/Panel/CollectFontPanel/CollectFontPanel", true, true);
        }
        else
        {
            ui.rootGameObject.SetActive(true);
        }
        return ui;
    }
    public override UISceneType sceneType
    {
        get { return UISceneType.maximize; }
    }
    /// <summary>
    /// False until the first full build; SetPanel uses it to choose between building and
    /// refreshing.
    /// </summary>
    private bool EndInti = false;
    private Transform Title;
    private Transform AwardList;
    private Transform Prefab;

    /// <summary>
    /// 加载完成后使用
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Title = rootTransform.FindChild("PanelOffset/Title");
        Transform awardPanel = rootTransform.FindChild("PanelOffset/AwardPanel");
        AwardList = awardPanel.FindChild("list");
        Prefab = awardPanel.FindChild("item");

        SetPanel();
        // Subscribed after the first build so claim acknowledgements refresh this panel;
        // OnPreDestroy removes it.
        Singleton<CollectFontManager>.Instance.OnExChangeCallBack += SetPanel;
    }
    protected override void OnPreDestroy()
    {
        if (Singleton<CollectFontManager>.Instance != null)
        {
            // Setting this mutes the CollectFont red point in the manager's check.
            Singleton<CollectFontManager>.Instance.isPanelOpened = true;
            Singleton<CollectFontManager>.Instance.OnExChangeCallBack -= SetPanel;
        }
    }
    #region 配表相关
    /// <summary>
    /// 设置界面
    /// </summary>
    void SetPanel()
    {
        // Calls made before the resources load are ignored.
        if (hasLoaded)
        {
            if (!EndInti)
            {
                SetBG();
                SetAward();
                EndInti = true;
            }
            else
            {
                UpdatePanel();
            }
        }
    }
    /// <summary>
    /// 刷新面板数据
    /// </summary>
    void UpdatePanel()
    {
        var list = Singleton<CollectFontManager>.Instance.ListReward;
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            Network.Messages.collectionWords_RewardCfg award = list[i];
            // Rows and needed-item entries are found by the names SetAward gave them, so this
            // relies on SetAward having run for the same reward list.
            Transform item = AwardList.FindChild(award.m_id.ToString());
            int count = (int)Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.DailyType_EveryDay_Get_CollectWordsAward, award.m_id);
            // The row's count label shows claims made so far against m_collect_num.
            item.transform.FindChild("count").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.collect_word_num), count, award.m_collect_num);
            for (int j = 0; j < award.m_listNeed.Count; j++)
            {
                GameObject go = item.transform.FindChild("m_list/" + award.m_listNeed[j].m_itemID).gameObject;
                int heldCount = Singleton<Goods.BackpackInfoManager>.Instance.GetItemCountInBag((int)award.m_listNeed[j].m_itemID);
                go.transform.FindChild("item/Item(Clone)/Num").GetComponent<UILabel>().text = heldCount.ToString();
                // The held amount is red when short of the requirement; otherwise the requirement
                // is green. Holding 1 of 3 gives a red "1" and a grey "/3".
                go.transform.FindChild("count").GetComponent<UILabel>().text = string.Format(heldCount < award.m_listNeed[j].m_count
                        ? "[FF0000]{0}[-][4C4C4C]/{1}[-]"
                        : "[4C4C4C]{0}/[-][00FF00]{1}[-]", (uint)heldCount, (uint)award.m_listNeed[j].m_count);
            }
            // A row that has reached its claim limit is greyed and its collider disabled so the
            // button no longer takes clicks.
            if (count >= award.m_collect_num)
            {
                item.transform.FindChild("GetBtn").GetComponent<UISprite>().color = UnityEngine.Color.gray;
                item.transform.FindChild("GetBtn").GetComponent<BoxCollider>().enabled = false;
            }
        }

    }
    /// <summary>
    /// 设置背景图
    /// </summary>
    void SetBG()
    {
        var data = Singleton<CollectFontManager>.Instance.CollectionWords;
        if (data == null) return;
        _LoadTexture(Title.FindChild("BG").GetComponent<UITexture>(), data.m_image);
        // The open date must have exactly three parts, year, month and day. The period then starts
        // at 04:00 that day and ends m_limit_time hours later, so a limit of 48 ends two days on
        // at 04:00. Both times are formatted as MM/dd HH:mm into m_info_1.
        if (data.m_open_y_m_d.Count == 3)
        {
            System.DateTime start = new System.DateTime(data.m_open_y_m_d[0], data.m_open_y_m_d[1], data.m_open_y_m_d[2], 4, 0, 0);
            System.DateTime end = start.AddHours(data.m_limit_time);
            string end_time = string.Format(data.m_info_1, start.ToString("MM/dd HH:mm"), end.ToString("MM/dd HH:mm"));
            Title.FindChild("Text0").GetComponent<UILabel>().text = end_time;
        }
        Title.FindChild("Text1").GetComponent<UILabel>().text = data.m_info_2;
    }
    /// <summary>
    ///  设置中间奖励
    /// </summary>
    void SetAward()
    {
        var list = Singleton<CollectFontManager>.Instance.ListReward;
        if (list == null) return;
        for (int i = 0; i < list.Count; i++)
        {
            Network.Messages.collectionWords_RewardCfg award = list[i];
            GameObject item = NGUITools.AddChild(AwardList.gameObject, Prefab.gameObject);
            item.name = award.m_id.ToString();
            int count = (int)Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.DailyType_EveryDay_Get_CollectWordsAward, award.m_id);
            for (int j = 0; j < award.m_listNeed.Count; j++)
            {
                // Each needed item gets a clone of the "m_list/0" template, named after the item
                // id so UpdatePanel can find it.
                GameObject go = NGUITools.AddChild(item.transform.FindChild("m_list").gameObject, item.transform.FindChild("m_list/0").gameObject);
                go.name = award.m_listNeed[j].m_itemID.ToString();
                int heldCount = Singleton<Goods.BackpackInfoManager>.Instance.GetItemCountInBag((int)award.m_listNeed[j].m_itemID);
                GameObject itemGo = ItemSet.SetTipsItem(go.transform.FindChild("item").gameObject, award.m_listNeed[j].m_itemID, (uint)heldCount, false, true, false);
                // The icon's own Num label is hidden; the count label beside it carries the held
                // and required amounts.
                itemGo.transform.FindChild("Num").gameObject.SetActive(false);
                go.transform.FindChild("count").GetComponent<UILabel>().text = string.Format(heldCount < award.m_listNeed[j].m_count
                        ? "[FF0000]{0}[-][4C4C4C]/{1}[-]"
                        : "[4C4C4C]{0}/[-][00FF00]{1}[-]", (uint)heldCount, (uint)award.m_listNeed[j].m_count);
            }

            item.transform.FindChild("m_list").GetComponent<UIGrid>().repositionNow = true;
            // Makes one fewer clone of "add_list/0" than there are needed items, so three needed
            // items give two clones.
            for (int j = 0; j < award.m_listNeed.Count - 1; j++)
            {
                GameObject go = NGUITools.AddChild(item.transform.FindChild("add_list").gameObject, item.transform.FindChild("add_list/0").gameObject);
                go.SetActive(true);
            }
            item.transform.FindChild("add_list").GetComponent<UIGrid>().repositionNow = true;
            for (int j = 0; j < award.m_listReward.Count; j++)
            {
                ItemSet.SetTipsItem(item.transform.FindChild("award_list").gameObject, award.m_listReward[j].m_itemID, award.m_listReward[j].m_count, false, true, false);
            }
            item.transform.FindChild("award_list").GetComponent<UIGrid>().repositionNow = true;
            if (count >= award.m_collect_num)
            {
                item.transform.FindChild("GetBtn").GetComponent<UISprite>().color = UnityEngine.Color.gray;
                item.transform.FindChild("GetBtn").GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                // The reward id is stored on the listener and read back in the click handler, so
                // each row's button claims its own reward.
                UIEventListener listener = UIEventListener.Get(item.transform.FindChild("GetBtn").gameObject);
                listener.parameter = award.m_id;
                listener.onClick += delegate(GameObject _go)
                {
                    Singleton<CollectFontManager>.Instance.RequstGetReward((int)UIEventListener.Get(_go).parameter);
                };
            }
            item.transform.FindChild("count").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.collect_word_num), count, award.m_collect_num);
            item.SetActive(true);
        }
        AwardList.GetComponent<UIGrid>().repositionNow = true;
    }
    private void _LoadTexture(UITexture uiTexture, string name)
    {
        // The texture loads asynchronously. A loaded Texture2D is applied, the widget resized to
        // it, and the texture added to m_dynaUsedTextures even if the UITexture is gone; any other
        // result is passed to UnloadTexture.
        TextureLoader.AsyncLoadTexture(name, retObject =>
        {
            Texture2D texture2d = retObject as Texture2D;
            if (texture2d != null)
            {
                if (uiTexture != null)
                {
                    uiTexture.mainTexture = texture2d;
                    TextureLoader.ResizeUIByObj(uiTexture, retObject);
                }
                this.m_dynaUsedTextures.Add(texture2d);
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture2d);
            }
        });
    }
    #endregion
}
