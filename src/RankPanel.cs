/*
 * Shows the game's leaderboards: a column of rank categories built from Cfgrank, a scrolling list
 * of entries for the chosen category, the local player's own standing, and a rotatable 3D preview
 * of the selected entry's character or pet. Rank lists and per-player equipment snapshots arrive
 * as network messages. SetRankInfo and SetRankProp store them in the static caches s_rank and
 * s_props and emit Sig.Rank signals, which the open panel listens to and redraws on. Choosing a
 * category goes through OnSelectType, which either reads the cache or sends a request and waits;
 * LoadRank then fills rows over several frames with a coroutine. Clicking a row once selects it
 * and loads its model, and clicking it again opens an interaction menu whose choices come back
 * through OnOption.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using Network.Messages;
using Network;
using Database;
using MountAndPet;
using Friends;

class RankPanel : MaximizeBasePanel
{
    /// <summary>
    /// Rank category ids. The numeric values are the keys of s_rank, the ids passed to Cfgrank.Get
    /// and the byte type sent in rank requests, so Level starts at 1 and the rest count up from it.
    /// </summary>
    public enum TRankType
    {
        /// <summary>
        /// None means no preselected category; InitTypeList then selects the first visible item.
        /// </summary>
        None = -1, //全部级别

        Level = 1, //等级
        Money, //财富
        Title, //成就值
        Force, //战力
        Pet, //宠物
        Achievement, //成就
        Praise, //点赞
        Guild, //公会
        King, //国王
        WarriorTrial, //勇士试炼
        PetPVPPoint, //灵宠战积分
        Evil, //恶魔入侵积分
        GuildBattle, //公会战
        Charm,//魅力
        BattleRoyale,//天梯
        Homepopularity,//主宰人气
        /// <summary>
        /// End is 17 here, which places RankType.rt_copyRanking at 18, past every listed category.
        /// </summary>
        End
    }
    // Rank list types outside TRankType (ClearData keys): the copy rankings.
    public static class RankType { public const int rt_copyRanking = (int)TRankType.End + 1; }

    /// <summary>
    /// Tracks whether a panel that covers the 3D preview is open. name holds that panel type's full
    /// name so OnUpdate can look it up with FindUISceneByTypeName.
    /// </summary>
    private class ThirdPanel
    {
        public bool isOpen;
        public string name = "";

        public ThirdPanel(bool opened, string name)
        {
            isOpen = opened;
            this.name = name;
        }
    }

    /// <summary>
    /// Static so the category requested by Open is still there when InitTypeList reads it;
    /// InitTypeList resets it to None when that category is not shown.
    /// </summary>
    private static TRankType m_seleckRankType = TRankType.None;
    /// <summary>
    /// Panels polled in OnUpdate while m_isCheckPanel is set; filled in OnUIResLoaded.
    /// </summary>
    List<ThirdPanel> m_trdPanel = new List<ThirdPanel>();
    /// <summary>
    /// Category currently displayed, -1 for none. ResetUI sets it back to -1 so that OnSelectType
    /// treats the same id as a change.
    /// </summary>
    int m_curType = -1;
    /// <summary>
    /// Entry whose model is previewed. LoadPetModel compares against it by reference to drop loads
    /// that finish after the selection moved.
    /// </summary>
    RankInfo m_curRank;
    float m_nameOriPosY = -18f;
    UIGrid m_rankGrid;
    GameObject m_giftBtn;
    /// <summary>
    /// The Bg transform of the highlighted row; a second click on this same transform opens the
    /// interaction menu.
    /// </summary>
    Transform m_selectRank;
    /// <summary>
    /// Pet model instance taken from the role pool. Player models live in m_roleSkin instead, and
    /// UnloadModel releases both.
    /// </summary>
    Transform m_model;
    UILabel m_rankParam;
    Transform m_cache;
    bool m_isOpenChat;
    /// <summary>
    /// Set when a CheckInfo option is chosen or while the model is hidden; OnUpdate polls
    /// m_trdPanel only while it is true.
    /// </summary>
    bool m_isCheckPanel;
    UILabel m_state;
    UISprite m_flag;
    Career m_curModelCarrer;
    PlayerSkinUI m_roleSkin;
    bool ischanged;
    GameObject m_plhead;
    ulong lpRoleID;
    /// <summary>
    /// Local player's rank per category id, -1 when neither the player nor their guild is in that
    /// list.
    /// </summary>
    Dictionary<int, int> m_lpRank = new Dictionary<int, int>();

    /// <summary>
    /// Stores the requested category before the scene is opened or reactivated, and opens the rank
    /// camera that OnPreDestroy closes again. An already existing panel is just set active rather
    /// than opened again.
    /// </summary>
    public static RankPanel Open(TRankType rankType = TRankType.None)
    {
        m_seleckRankType = rankType;
        Common.UIManager.Instance.OpenCamera(Common.CameraType.RANK_CAMERA);
        RankPanel panel = Common.UIManager.Instance.FindUISceneByType<RankPanel>();
        if (panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<RankPanel>("UI/Panel/Rank/RankPanel");
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        RankPanel panel = Common.UIManager.Instance.FindUISceneByType<RankPanel>(false);
        if (panel != null)
        {
            panel.OnClose(null);
        }
    }

    /// <summary>
    /// Cached equipment and appearance snapshot of one ranked player, stamped with Time.time so
    /// that GetPros can decide when to refresh it.
    /// </summary>
    private class RankPlayerProps
    {
        public float time;
        public ulong code;
        public int head = 1;
        public uint career;
        public sbyte race;
        public sbyte sex;
        public int wingLevel;
        public List<int> fashionIDs = null;
        public List<PlayerEquipLevel> levels = null;
        public List<PlayerEquip> props = null;
        /// <summary>
        /// Lowest equipment level stage: 0 when levels is null, 100000 for an empty list. For
        /// example, stages 5, 3 and 7 give 3.
        /// </summary>
        public int minLevel
        {
            get
            {
                if (levels == null) { return 0; }
                int min = 100000;
                for (int i = 0; i < levels.Count; ++i)
                {
                    if (min > levels[i].m_level)
                    {
                        min = levels[i].m_level;
                    }
                }
                return min;
            }
        }
    }
    /// <summary>
    /// Static caches shared by every panel instance: s_props is keyed by role id, s_rank by rank
    /// category id.
    /// </summary>
    private static Dictionary<ulong, RankPlayerProps> s_props = new Dictionary<ulong, RankPlayerProps>();
    private static Dictionary<int, List<RankInfo>> s_rank = new Dictionary<int, List<RankInfo>>();

    /// <summary>
    /// Replaces any cached list for msg.m_type. When the message carries no list it stores an empty
    /// one, so GetDatas stops re-requesting. Entries are sorted ascending by m_rankSort, and a null
    /// entry compares equal to anything. The props of the first entry after sorting are requested
    /// straight away, so they may already be cached when that row is selected. The signal fires
    /// last, after the cache is ready.
    /// </summary>
    public static void SetRankInfo(GS2U_SendRank msg)
    { 
        if (s_rank.ContainsKey(msg.m_type))
        {
            s_rank.Remove(msg.m_type);
        }
        if (msg.m_datas == null)
        {
            s_rank.Add(msg.m_type, new List<RankInfo>());
        }
        else
        {
            msg.m_datas.Sort(delegate(RankInfo a, RankInfo b)
            {
                if (a == null || b == null) { return 0; }
                return a.m_rankSort.CompareTo(b.m_rankSort);
            });
            s_rank.Add(msg.m_type, msg.m_datas);
        }
        if (msg.m_datas != null && msg.m_datas.Count > 0)
        {
            GetPros(msg.m_datas[0].m_roleID, msg.m_type);
        }
        Sig.Rank.emit_OnRecvRankInfo(msg.m_type);
    }

    /// <summary>
    /// Overwrites the snapshot for msg.m_roleID and stamps it with the current Time.time; the list
    /// fields keep the message's own list references. The signal lets the panel reload the model if
    /// this player is the one selected.
    /// </summary>
    public static void SetRankProp(GS2U_SendPropList msg)
    {
        if (s_props == null) { return; }
        if (s_props.ContainsKey(msg.m_roleID))
        {
            s_props.Remove(msg.m_roleID);
        }
        RankPlayerProps playerProps = new RankPlayerProps();
        playerProps.code = msg.m_playerCode;
        playerProps.props = msg.m_equipIDList;
        playerProps.levels = msg.m_equipLevelList;	//装备等级阶段
        playerProps.career = msg.m_career;
        playerProps.race = msg.m_race;
        playerProps.sex = msg.m_sex;
        playerProps.head = msg.m_head;
        playerProps.wingLevel = msg.m_wingLevel;
        playerProps.fashionIDs = msg.m_fashionIDs;
        playerProps.time = Time.time;
        s_props.Add(msg.m_roleID, playerProps);
        Sig.Rank.emit_OnRecvRankProp(msg.m_roleID);
    }

    /// <summary>
    /// Drops cached data for one category, or for all of them when type is 0, and redraws the panel
    /// if it is showing that category. The redraw finds no cache, so GetDatas requests fresh data
    /// and the rows stay hidden until OnRecvRankInfo arrives.
    /// </summary>
    public static void Refresh(int type)
    {
        ClearData(type);
        RankPanel panel = Common.UIManager.Instance.FindUISceneByType<RankPanel>(false);
        if (panel != null)
        {
            panel.ResetUI(type);
        }
    }

    /// <summary>
    /// These signal subscriptions are matched by removals in OnPreDestroy. The two tracked panel
    /// types are the ones whose opening hides the preview model in OnUpdate.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        Sig.Rank.slot_OnRecvRankInfo += OnRecvRankInfo;
        Sig.Rank.slot_OnRecvRankProp += OnRecvRankProp;
        m_trdPanel.Add(new ThirdPanel(false, typeof(RPAttribute).ToString()));
        m_trdPanel.Add(new ThirdPanel(false, typeof(MailPanel).ToString()));
    }

    /// <summary>
    /// InitEvent must run first. InitTypeList ends by selecting a category, and OnSelectType needs
    /// the m_rankGrid and m_giftBtn that InitEvent finds.
    /// </summary>
    protected override void OnStart()
    {
        InitEvent();
        InitTypeList();
        base.OnStart();
    }

    /// <summary>
    /// Closes the camera opened by Open and detaches from the static Sig.Rank signals so the
    /// destroyed panel is not called back.
    /// </summary>
    protected override void OnPreDestroy()
    {
        Common.UIManager.Instance.CloseCamera(Common.CameraType.RANK_CAMERA);
        Sig.Rank.slot_OnRecvRankInfo -= OnRecvRankInfo;
        Sig.Rank.slot_OnRecvRankProp -= OnRecvRankProp;
    }

    /// <summary>
    /// Finds fixed child objects by path. Dragging on Frame1 rotates the preview through
    /// OnDragModel.
    /// </summary>
    protected override void InitEvent()
    {
        Transform trans = rootTransform.FindChild("PanelOffset/Preview/Frame1");
        if (trans)
        {
            Transform bgTextureTran = trans.parent.FindChild("Texture");
            UITexture bg = bgTextureTran == null ? null : bgTextureTran.GetComponent<UITexture>();
            if (bg)
            {
                _LoadTexture(bg, "Textures/UI/Base_Bg_77");
            }
            UIEventListener listener = UIEventListener.Get(trans.gameObject);
            listener.onDrag += OnDragModel;
        }

        trans = rootTransform.FindChild("PanelOffset/Rank/List/Grid");
        if (trans)
        {
            m_rankGrid = trans.GetComponent<UIGrid>();
        }

        // OnSelectType toggles this button's visibility per category. The button opens the gift
        // panel with 0 as the target id.
        m_giftBtn = rootTransform.FindChild("PanelOffset/Preview/GiftButton").gameObject;
        UIEventListener.Get(m_giftBtn).onClick += delegate(GameObject go)
        {
            FriendGiftPanel.Open(0uL);
        };

        // A Cache child is created under PanelOffset when the prefab lacks one, and it is kept
        // inactive.
        m_cache = rootTransform.FindChild("PanelOffset/Cache");
        if (m_cache == null)
        {
            GameObject cacheObject = NGUITools.AddChild(rootTransform.FindChild("PanelOffset").gameObject);
            m_cache = cacheObject.transform;
        }
        m_cache.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds one toggle per Cfgrank row whose show_client is nonzero and orders them by show_id.
    /// The toggle to preselect is matched by the show_id of the requested category. base.InitEvent
    /// runs after the items exist, and the selection is applied last.
    /// </summary>
    private void InitTypeList()
    {
        GameObject item = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Rank/RankTypeItem", null);
        Transform typeList = rootTransform.FindChild("PublicUI/TogglesOffset/Toggles");
        GameObject goDefaultSelect = null;
        if (typeList)
        {
            Cfgrank[] ranks = Cfgrank.GetAll();
            List<Cfgrank> filterArray = new List<Cfgrank>();
            for(int i=0;i<ranks.Length;i++)
            {
                Cfgrank curRank = ranks[i];
                if (curRank.show_client == 0)
                    continue;
                // PetPVPPoint rows appear only while the BattleRoyaleRank server panel is active.
                if (ranks[i].id == (int)TRankType.PetPVPPoint
                    && !MainMenuPanel.GetServerPanelActive(MainMenuPanel.ServerActiveID.BattleRoyaleRank))
                    continue;

                filterArray.Add(curRank);
            }
            filterArray.Sort(delegate(Cfgrank a, Cfgrank b)
            {
                return a.show_id.CompareTo(b.show_id);
            });
            // Checks the requested category against the filtered list. If its show_id is absent,
            // the request falls back to None and the first item gets selected.
            if (m_seleckRankType != TRankType.None)
            {
                Cfgrank expect = Cfgrank.Get((int)m_seleckRankType);
                if (expect == null || !filterArray.Exists(delegate(Cfgrank r) { return r.show_id == expect.show_id; }))
                {
                    m_seleckRankType = TRankType.None;
                }
            }
            for (int i = 0; i < filterArray.Count; ++i)
            {
                Cfgrank rank = filterArray[i];
                GameObject typeItem = NGUITools.AddChild(typeList.gameObject, item);
                SetupTypeItem(typeItem.transform, rank);

                if (m_seleckRankType == TRankType.None)
                {
                    if (i == 0)
                    {
                        Transform tran = typeItem.transform;
                        UIToggle toggle = tran.GetComponent<UIToggle>();
                        if (toggle)
                        {
                            toggle.value = true;
                        }
                        goDefaultSelect = tran.gameObject;
                    }
                }else
                {
                    // When several configs share the expected show_id, each of their toggles is
                    // switched on and the last one becomes goDefaultSelect.
                    Cfgrank expectRank = Cfgrank.Get((int)m_seleckRankType);
                    if (expectRank != null && expectRank.show_id == rank.show_id)
                    {
                        Transform tran = typeItem.transform;
                        UIToggle toggle = tran.GetComponent<UIToggle>();
                        if (toggle)
                        {
                            toggle.value = true;
                        }
                        goDefaultSelect = tran.gameObject;
                    }
                }
            }

            // Repositions the grid after all children are added, then scrolls back to the start.
            UIGrid grid = typeList.GetComponent<UIGrid>();
            if (grid)
            {
                grid.repositionNow = true;
            }

            UIScrollView scroll = typeList.GetComponent<UIScrollView>();
            if (scroll)
            {
                scroll.ResetPosition();
            }
        }

        base.InitEvent();
        if (goDefaultSelect != null)
        {
            OnSelectType(goDefaultSelect);
        }
    }

    /// <summary>
    /// Tags the item with rank.id as listener.parameter, which OnSelectType(GameObject) reads back.
    /// Delegate.Combine keeps any click handler already on the listener. The normal and selected
    /// name labels get the same text.
    /// </summary>
    private void SetupTypeItem(Transform item, Cfgrank rank)
    {
        if (item == null && rank != null)
        {
            return;
        }
        Transform trans;
        trans = item;
        if (trans)
        {
            UIEventListener listener = UIEventListener.Get(trans.gameObject);
            listener.parameter = rank.id;
            listener.onClick = System.Delegate.Combine(listener.onClick, (UIEventListener.VoidDelegate)delegate(GameObject go) { OnSelectType(go); }) as UIEventListener.VoidDelegate;
        }
        trans = item.FindChild("Name");
        UILabel nameLabel;
        nameLabel = trans == null ? null : trans.GetComponent<UILabel>();
        if (nameLabel)
        {
            nameLabel.text = rank.show_name;
        }
        trans = item.FindChild("NameSelected");
        nameLabel = trans == null ? null : trans.GetComponent<UILabel>();
        if (nameLabel)
        {
            nameLabel.text = rank.show_name;
        }
    }

    /// <summary>
    /// Turns an entry into the text of its value column by category. WarriorTrial and GuildBattle
    /// fill localized two-value formats from m_rankValue1 and m_rankValue2, Homepopularity derives
    /// a score, and the rest print m_rankValue1. A null info gives an empty string.
    /// </summary>
    private string GetRankParam(int rankid, ref RankInfo info)
    {
        string ret = "";
        if (info != null)
        {
            switch ((TRankType)rankid)
            {
                case TRankType.Level:
                    ret = string.Format("{0}", info.m_rankValue1);
                    break;
                case TRankType.WarriorTrial:
                    string format = Locale.TextManager.GetText_S(Locale.TextDef.sl_time);
                    ret = string.Format(format, info.m_rankValue1, info.m_rankValue2);
                    break;
                case TRankType.GuildBattle:
                    ret = Locale.TextManager.GetText_S(Locale.TextDef.rank_guild_battle_disp);
                    ret = string.Format(ret, info.m_rankValue1, info.m_rankValue2);
                    break;
                case TRankType.Homepopularity:
                    // The score is value1 * 20 plus 3360 * atan(value2 / 1050), truncated to int;
                    // the atan part stays below about 5278. Example: value1 10 and value2 1050
                    // give 200 + 3360 * 0.7854 = 2838.9, shown as 2838.
                    int psa = (int)(info.m_rankValue1 * 20L + System.Math.Atan(info.m_rankValue2 / 1050d) * 3360d);
                    ret = string.Format("{0}", psa);
                    break;
                default:
                    ret = string.Format("{0}", info.m_rankValue1);
                    break;
            }
        }
        return ret;
    }

    /// <summary>
    /// Fills one row from info. Rows are reused across categories, so every child it touches is set
    /// explicitly. rank is the entry's m_rankSort and drives the medal and the alternating
    /// background.
    /// </summary>
    private void SetupRankItem(Transform item, int rank, int type, ref RankInfo info)
    {
        if (item == null || info == null)
        {
            return;
        }
        Transform trans;
        trans = item.FindChild("Bg");
        if (trans)
        {
            UIEventListener listener = UIEventListener.Get(trans.gameObject);
            // The row's Bg carries the RankInfo itself, and OnSelectItem reads it back from
            // listener.parameter. The handler is added only once because rows are reused on later
            // reloads.
            listener.parameter = info;
            if (listener.onClick == null)
            {
                listener.onClick += OnSelectItem;
            }
        }
        PlayerCareer.SetHeadIcon(info.m_race, info.m_sex, info.m_career, info.m_head, item.Find("head/icon").GetComponent<UISprite>());
        OnPicDownloadHandler(info.m_roleID, item);

        trans = item.FindChild("Rank");
        if (trans)
        {
            UISprite sprbg = item.FindChild("Bg").GetComponent<UISprite>();
            // Even and odd ranks alternate backgrounds; for example, rank 2 gets Base_Bg4_1 and
            // rank 3 gets Base_Bg4_3.
            if (rank % 2 == 0)
            {
                sprbg.spriteName = "Base_Bg4_1";
            }
            else
            {
                sprbg.spriteName = "Base_Bg4_3";
            }

            UILabel lab = trans.FindChild("Lab").GetComponent<UILabel>();
            UISprite spr = trans.FindChild("Spr").GetComponent<UISprite>();
            // Ranks 1 to 3 show a medal sprite, Charm_0 to Charm_2; the number label is set for
            // every rank.
            spr.gameObject.SetActive(rank <= 3);
            if (rank <= 3)
            {
                switch (rank)
                {
                    case 1: spr.spriteName = "Charm_0"; break;
                    case 2: spr.spriteName = "Charm_1"; break;
                    case 3: spr.spriteName = "Charm_2"; break;
                }
            }

            lab.text = rank.ToString();
        }
        UILabel label;
        trans = item.FindChild("Name");
        label = trans == null ? null : trans.GetComponent<UILabel>();
        if (label)
        {
            label.text = info.m_name;
        }
        //设置称号显示
        trans = item.FindChild("Title");
        if (trans != null)
        {
            // Guild rows hide the title column entirely.
            trans.gameObject.SetActive(type == (int)TRankType.Guild ? false : true);
            if (type != (int)TRankType.Guild)
            {
                // Children left from the row's previous use, such as edge or effect objects, are
                // hidden before the new title is drawn.
                for (int i = 0; i < trans.childCount; ++i)
                {
                    trans.GetChild(i).gameObject.SetActive(false);
                }
                if (info.m_title != null)
                {
                    label = trans.FindChild("Val").GetComponent<UILabel>();
                    Cfgtitlesystem cfg1 = Cfgtitlesystem.Get(info.m_title.m_title1);
                    Cfgtitlesystem cfg2 = Cfgtitlesystem.Get(info.m_title.m_title2);
                    Cfgtitlesystem cfg3 = Cfgtitlesystem.Get(info.m_title.m_title3);
                    Cfgtitlesystem clrcfg = Cfgtitlesystem.Get(info.m_title.m_color);
                    Cfgtitlesystem effectcfg = Cfgtitlesystem.Get(info.m_title.m_background);
                    string ntitle = cfg1 == null ? "" : cfg1.title;
                    ntitle += cfg2 == null ? "" : cfg2.title;
                    ntitle += cfg3 == null ? "" : cfg3.title;
                    // The text joins up to three title slots. Only when all three are empty and
                    // neither a color nor a background config exists is the no-title text shown.
                    if (clrcfg == null && effectcfg == null && ntitle.Length == 0)
                    { /*主动发送一个无称号*/
                        ntitle = Locale.TextManager.GetText_S(Locale.TextDef.title_has_nothing);
                    }
                    // The title position is reset every time because the Left edge style in
                    // SetupEffect moves this transform; without the reset, a reused row would keep
                    // the previous shift.
                    trans.localPosition = new Vector3(10, -22f, 0);
                    label.gameObject.SetActive(true);
                    label.text = ntitle;
                    // The color pass rewrites the label with color markup. The background pass
                    // then uses the label's measured width to place its sprite.
                    SetupEffect(clrcfg, trans.gameObject, ntitle, 10, 0, 0, Color.white);
                    SetupEffect(effectcfg, trans.gameObject, ntitle, 10, label.width, label.height, Color.white);
                }
            }
        }
        //设置数值显示
        trans = item.FindChild("Value");
        label = trans == null ? null : trans.GetComponent<UILabel>();
        label.text = GetRankParam(type, ref info);
        //设置数值变化趋势显示
        trans = item.FindChild("Tendency");
        if (trans)
        {
            // The signed m_rankSortC drives the tendency display. 0 hides it, a positive value
            // shows the up arrow and a negative value the down arrow, with the absolute value as
            // text; for example, -3 shows 3 with the down arrow.
            trans.gameObject.SetActive(info.m_rankSortC == 0 ? false : true);
            Transform valTran = trans.FindChild("Val");
            label = valTran == null ? null : valTran.GetComponent<UILabel>();
            if (label)
                label.text = Mathf.Abs(info.m_rankSortC).ToString();
            Transform tendencyUpTran = trans.FindChild("TendencyUp");
            if (info.m_rankSortC > 0 && tendencyUpTran)
                tendencyUpTran.gameObject.SetActive(true);
            else
                tendencyUpTran.gameObject.SetActive(false);
            Transform tendencyDownTran = trans.FindChild("TendencyDown");
            if (info.m_rankSortC < 0 && tendencyDownTran)
                tendencyDownTran.gameObject.SetActive(true);
            else
                tendencyDownTran.gameObject.SetActive(false);
        }
        UILabel decText = item.FindChild("Bg/Power").GetComponent<UILabel>();
        // The per-category caption comes from the config's dec field, so Cfgrank.Get(type) has to
        // return a row for any category shown.
        decText.text = Cfgrank.Get(type).dec;
    }
    
    /// <summary>
    /// Forces a reload of the visible category. Clearing m_curType makes OnSelectType hide all rows
    /// and unload the model before asking for data again. Any other type is ignored.
    /// </summary>
    private void ResetUI(int type)
    {
        if (type == m_curType)
        {
            int lastviewType = m_curType;
            m_curType = -1;
            OnSelectType(lastviewType);
        }
    }

    /// <summary>
    /// Applies one title config to the title object go according to its type2. Color wraps text in
    /// NGUI color markup on the Val label, Edge places a sprite in an edge child, and Effect
    /// instantiates a prefab under an effect child. Missing children are created by name, so repeat
    /// calls reuse them. depth lifts overlays above the base label, and w is the label width used
    /// for right alignment.
    /// </summary>
    private void SetupEffect(Cfgtitlesystem effect, GameObject go, string text, int depth, int w, int h, Color clr)
    {
        if (effect == null || go == null)
        {
            return;
        }
        TitleSystemPanel.TSubType type = (TitleSystemPanel.TSubType)effect.type2;
        switch (type)
        {
            case TitleSystemPanel.TSubType.Color:
                {
                    Transform valTran = go.transform.FindChild("Val");
                    if (valTran == null)
                    {
                        GameObject pObj = NGUITools.AddChild(go);
                        pObj.name = "Val";
                        valTran = pObj.transform;
                    }
                    valTran.gameObject.SetActive(true);
                    UILabel labValue = NGUITools.AddMissingComponent<UILabel>(valTran.gameObject);
                    UIResourPath.SetNormalFont(labValue, FontStyle.Normal);
                    labValue.depth = depth + 20;
                    // NGUI color markup: a param of ff0000 with text Hero gives [ff0000]Hero[-].
                    labValue.text = "[" + effect.param + "]" + text + "[-]";
                }
                break;
            case TitleSystemPanel.TSubType.Edge:
                {
                    //显示效果
                    string spriteName = effect.param;
                    // Keeps what follows the first backslash or, when there is none, the first
                    // slash; for example, Tittle/edge01 becomes edge01.
                    int slash = spriteName.IndexOf('\\');
                    if (slash < 0) slash = spriteName.IndexOf('/');
                    if (slash >= 0) spriteName = spriteName.Substring(slash + 1);

                    Transform parentTran = go.transform.FindChild("edge");
                    if (parentTran == null)
                    {
                        GameObject pObj = NGUITools.AddChild(go);
                        pObj.name = "edge";
                        parentTran = pObj.transform;
                    }
                    parentTran.gameObject.SetActive(true);
                    UISprite spr = NGUITools.AddMissingComponent<UISprite>(parentTran.gameObject);
                    UIResourPath.SetAllSprite(ResourceType.Tittle, spr, spriteName);
                    spr.depth = depth + 1;
                    spr.color = clr;
                    // If the atlas has no sprite by that name, the sprite stays assigned but none
                    // of the sizing or positioning below is applied.
                    UISpriteData spd = (spr.atlas == null) ? null : spr.atlas.GetSprite(spriteName);
                    if (spd == null)
                    {
                        return;
                    }
                    switch ((TitleSystemPanel.TShowType)effect.position)
                    {
                        case TitleSystemPanel.TShowType.Slide: //独立栏
                            spr.type = UIBasicSprite.Type.Sliced;
                            spr.width = 30;
                            spr.height = 30;
                            parentTran.transform.localPosition = new Vector3(0f, 0f, 0f);
                            break;
                        case TitleSystemPanel.TShowType.Left: //左对齐
                            spr.type = UIBasicSprite.Type.Simple;
                            //根据图片大小设置
                            if (spd != null)
                            {
                                spr.width = 30;
                                spr.height = 30;
                            }
                            // Left alignment puts the 30-wide sprite at x -15 and moves the whole
                            // title right to x 40 so the text clears it.
                            parentTran.transform.localPosition = new Vector3(-(spr.width / 2), 0f, 0f);
                            parentTran.parent.localPosition = new Vector3(10 + spr.width, -22f, 0);
                            break;
                        case TitleSystemPanel.TShowType.Center://居中
                            spr.type = UIBasicSprite.Type.Simple;
                            //根据图片大小设置
                            if (spd != null)
                            {
                                spr.width = 30;
                                spr.height = 30;
                            }
                            parentTran.transform.localPosition = new Vector3(0f, 0f, 0f);
                            break;
                        case TitleSystemPanel.TShowType.Right://右对齐
                            spr.type = UIBasicSprite.Type.Simple;
                            //根据图片大小设置
                            if (spd != null)
                            {
                                spr.width = 30;
                                spr.height = 30;
                            }
                            // Right alignment places the sprite past the label width; a label 80
                            // wide puts it at x 95.
                            parentTran.transform.localPosition = new Vector3(w + spr.width / 2, 0f, 0f);
                            break;
                    }
                }
                break;
            case TitleSystemPanel.TSubType.Effect:
                {
                    Transform parentTran = go.transform.FindChild("effect");
                    if (parentTran == null)
                    {
                        GameObject pObj = NGUITools.AddChild(go);
                        pObj.name = "effect";
                        parentTran = pObj.transform;
                    }
                    parentTran.gameObject.SetActive(true);
                    // DestroyImmediate drops the child count inside the loop. Destroy would leave
                    // the count unchanged until the end of the frame, so the loop would not exit.
                    while (0 < parentTran.childCount)
                    {
                        Object.DestroyImmediate(parentTran.GetChild(0).gameObject);
                    }
                    // If the prefab does not load, the effect child stays empty.
                    Object prefab = Res.ResManager.Instance.LoadAsset(effect.param);
                    if (prefab != null)
                    {
                        NGUITools.AddChild(parentTran.gameObject, prefab as GameObject);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Shows category rid. It takes the cached list, or sends a request and gets null. On a change
    /// of category it stops the running fill coroutine, hides all rows and unloads the model. It
    /// then sets m_curType, and rows are filled only when data was already cached. When requested
    /// data arrives, OnRecvRankInfo calls this again with the same id.
    /// </summary>
    private void OnSelectType(int rid)
    {
        Transform grid = m_rankGrid == null ? null : m_rankGrid.transform;
        if (grid == null)
        {
            return;
        }
        List<RankInfo> datas = GetDatas(rid);
        // The gift button only appears for the Charm ranking.
        m_giftBtn.SetActive(rid == (int)TRankType.Charm);
        
        if (m_curType != rid)
        {
            if (LoadThead != null)
                StopCoroutine(LoadThead);
            if (LoadThead != null)
            {
                StopCoroutine(LoadThead);
            }
            for (int i = 0; i < grid.childCount; ++i)
            {
                grid.GetChild(i).gameObject.SetActive(false);
            }
            UnloadModel();
        }
        m_curType = rid;
        if (datas != null)
        {
            LoadRank(datas, rid, grid);
            grid.parent.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// Index of the next row to fill. UpdateAllIEnumerator advances it, and LoadRank resets it to 0
    /// before each fill.
    /// </summary>
    int LoadIdex = 0;
    Coroutine LoadThead = null;
    /// <summary>
    /// Clears the old highlight, finds the local player's place in datas, starts the row fill and
    /// selects the first row. It then fills the MyRank footer from the player's own persistent
    /// properties.
    /// </summary>
    private void LoadRank(List<RankInfo> datas, int rankid, Transform grid)
    {
        Cfgrank cfg = Cfgrank.Get(rankid);
        // The default -1 means not on the list; the footer then shows the rank_noTop text.
        m_lpRank[m_curType] = -1;
        if (m_selectRank != null)
        {
            UISprite currSel = m_selectRank.FindChild("Sel").GetComponent<UISprite>();
            currSel.enabled = false;
        }
        m_selectRank = null;
        GameObject prefab = Res.ResManager.Instance.SyncLoadUIAsset<GameObject>("UI/Panel/Rank/RankItem", null);
        if (datas != null)
        {
            // guildID is the local player's guild, or 0 when not in one. A 0 never matches a Guild
            // entry.
            ulong guildID = Singleton<Guild.GuildManager>.Instance.guildID;
            PelnoTra.LocalPlayer lp = WorldState.activeScene == null ? null : WorldState.activeScene.GetLocalPlayer();
            ulong lpId = lp == null ? 0 : lp.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            for (int i = 0; i < datas.Count; ++i)
            {
                RankInfo info = datas[i];
                // For the Guild list, a match is the player's guild id in m_rankValue3; otherwise
                // it is the role id. A later match overwrites an earlier one.
                if (m_curType == (int)TRankType.Guild
                    && guildID != 0 && info.m_rankValue3 == (long)guildID)
                {
                    m_lpRank[m_curType] = info.m_rankSort;
                }else if (info.m_roleID == lpId)
                {
                    m_lpRank[m_curType] = info.m_rankSort;
                }
            }

            LoadIdex = 0;
            // StartCoroutine runs the coroutine up to its first yield immediately, so row 0 exists
            // and holds its RankInfo before the next lines select it.
            LoadThead = StartCoroutine(UpdateAllIEnumerator(datas, grid, prefab, guildID, lpId));
            // Selecting row 0 highlights it and loads its model; an empty list selects nothing.
            Transform tran = datas.Count > 0 ? grid.GetChild(0) : null;
            if (tran)
            {
                OnSelectItem(tran.FindChild("Bg").gameObject);
            }
        }
        Cfgrank Rank = Cfgrank.Get(rankid);
        Transform myRank = rootTransform.FindChild("PanelOffset/Rank/MyRank");
        if (myRank != null && Rank != null)
        {
            Transform rank = myRank.FindChild("Rank/Lab");
            Transform rankTitle = myRank.FindChild("Rank/Spr");
            Transform name = myRank.FindChild("Name");
            Transform headoffset = myRank.FindChild("head");
            Transform title = myRank.FindChild("Title");
            // Own ranks 1 to 3 get a medal in the footer; for example, rank 2 shows Charm_1.
            if (m_lpRank[m_curType] <= 3 && m_lpRank[m_curType] >= 1)
            {
                UISprite spr = rankTitle.GetComponent<UISprite>();
                switch (m_lpRank[m_curType])
                {
                    case 1: spr.spriteName = "Charm_0"; break;
                    case 2: spr.spriteName = "Charm_1"; break;
                    case 3: spr.spriteName = "Charm_2"; break;
                }
                rankTitle.gameObject.SetActive(true);
            }else
            {
                rankTitle.gameObject.SetActive(false);
            }
            if (m_lpRank[m_curType] > 0)
            {
                rank.GetComponent<UILabel>().text = m_lpRank[m_curType].ToString();
            }else
            {
                rank.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.rank_noTop);
            }
            // The footer reads the player's own data from LPersistentData. The matching above used
            // the active scene's local player, with role id 0 when there is none.
            PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
            int race = props.GetBaseProp<int>(RolebaseAttribute.Race);
            int sex = props.GetBaseProp<int>(RolebaseAttribute.Sex);
            int career = props.GetBaseProp<int>(RolebaseAttribute.Career);
            int head = props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
            ulong id = props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
            string namestr = props.GetBaseProp<string>(RolebaseAttribute.Name);
            PlayerCareer.SetHeadIcon(race, sex, career, head, headoffset.FindChild("icon").GetComponent<UISprite>());
            name.GetComponent<UILabel>().text = namestr;
            //设置称号显示
            string ntitle = "";
            Cfgtitlesystem cfg1 = Cfgtitlesystem.Get(props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1));
            Cfgtitlesystem cfg2 = Cfgtitlesystem.Get(props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2));
            Cfgtitlesystem cfg3 = Cfgtitlesystem.Get(props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3));
            string txt1 = cfg1 == null ? "" : cfg1.title;
            string txt2 = cfg2 == null ? "" : cfg2.title;
            string txt3 = cfg3 == null ? "" : cfg3.title;
            // A slot whose title text is "0" counts as empty; if all three are empty, the no-title
            // text is shown.
            ntitle += txt1 == "0" ? "" : txt1;
            ntitle += txt2 == "0" ? "" : txt2;
            ntitle += txt3 == "0" ? "" : txt3;
            title.FindChild("Val").GetComponent<UILabel>().text = string.IsNullOrEmpty(ntitle) ? Locale.TextManager.GetText_S(Locale.TextDef.title_has_nothing) : ntitle;
            // After storing the head object and role id on the panel, the downloaded head picture,
            // if present, replaces the icon.
            m_plhead = headoffset.gameObject;
            lpRoleID = id;
            OnMyPicDownloadHandler(lpRoleID, props,m_plhead);
        }
    }

    /// <summary>
    /// Fills rows from LoadIdex onward, reusing existing grid children and creating new ones at y =
    /// -cellHeight * index. Each row waits for one frame end and odd rows wait once more, so every
    /// two rows take three waits; 50 rows take 75. OnSelectType stops it when the category changes.
    /// </summary>
    IEnumerator UpdateAllIEnumerator(List<RankInfo> datas, Transform grid, GameObject prefab, ulong selfGuildID, ulong lpId)
    {
        for (; LoadIdex < datas.Count; LoadIdex++)
        {
            RankInfo info = datas[LoadIdex];
            Transform item = null;
            if (LoadIdex < grid.childCount)
            {
                item = grid.GetChild(LoadIdex);
            }
            else
            {
                GameObject row = NGUITools.AddChild(grid.gameObject, prefab);
                item = row.transform;
                item.localPosition = new Vector3(0, -m_rankGrid.cellHeight * LoadIdex, 0);
                item.localRotation = Quaternion.identity;
                item.localScale = Vector3.one;
                row.layer = grid.gameObject.layer;
            }
            item.gameObject.SetActive(true);
            // m_curType is passed here; OnSelectType set it before the fill started.
            SetupRankItem(item, info.m_rankSort, m_curType, ref info);
            if (LoadIdex % 2 == 1)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Makes info the previewed entry and rebuilds the model. Pet loads the pet whose id is in
    /// m_rankValue2, and every other category loads the player's model. A null info clears
    /// m_curRank and returns before the old model is unloaded.
    /// </summary>
    private void OnSelectRank(ref RankInfo info)
    {
        m_curRank = info;
        if (m_curRank == null)
        {
            return;
        }
        UnloadModel();
        Transform pos = rootTransform.FindChild("PanelOffset/Preview/Model");
        if (pos)
        {
            switch ((TRankType)m_curType)
            {
                case TRankType.Level:
                case TRankType.Money:case TRankType.Charm:
                case TRankType.Title:
                case TRankType.Force:
                case TRankType.Achievement:
                case TRankType.Praise:
                case TRankType.Guild:
                    LoadPlayerModel(pos);
                    break;
                case TRankType.Pet:
                    LoadPetModel(pos);
                    break;
                default:
                    LoadPlayerModel(pos);
                    break;
            }
        }
    }

    /// <summary>
    /// Loads the pet whose Cfgpet id is m_rankValue2 asynchronously from the role pool. requested
    /// captures the entry at request time. The callback discards the result if the selection or
    /// category changed in the meantime, so a slow load cannot replace a newer model.
    /// </summary>
    private void LoadPetModel(Transform parent)
    {
        UnloadModel();
        Cfgpet pet = m_curRank == null ? null : Cfgpet.Get((int)m_curRank.m_rankValue2);
        if (pet != null)
        {
            string path = PelnoTra.RoleLoader.EntityInfo.GetMountResourcePath(pet.PetModelID);
            RankInfo requested = m_curRank;
            Res.ResManager.Instance.LoadAssetsFromPool(path, GameObjectPool.rolePool, delegate(Transform trans, string repath, object[] arr)
            {
                if (trans != null)
                {
                    if (m_curRank != requested || m_curType != (int)TRankType.Pet)
                    {
                        UniScene.GameAssetsLoader.Unload(ref trans);
                        return;
                    }
                    if (m_model != null)
                    {
                        m_model.parent = null;
                        UniScene.GameAssetsLoader.Unload(ref m_model);
                    }
                    m_model = trans;
                    Xft.XffectComponent[] xxs = m_model.GetComponentsInChildren<Xft.XffectComponent>();
                    for (int i = 0; i < xxs.Length; i++)
                    {
                        if (xxs[i] != null)
                        {
                            // Effects on the pet render through the UI 3D camera.
                            xxs[i].MyCamera = Common.UIManager.Instance.Camera3D;
                        }
                    }
                    m_model.parent = parent;
                    // The scale is 360 times the config's UIModelScale; for example, 0.5 gives
                    // 180.
                    float scale = 360 * pet.UIModelScale;
                    float height = m_model.GetComponent<CharacterController>().height;
                    // The position comes from the Model anchor corrected by the
                    // CharacterController height. The pet is turned 180 degrees about Y and moved
                    // to the UIRole layer.
                    m_model.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(parent.position, height);
                    m_model.localScale = new Vector3(scale, scale, scale);
                    m_model.localRotation = Quaternion.Euler(0f, -180f, 0f);
                    NGUITools.SetLayer(m_model.gameObject, UniScene.LayerUtils.UIRole);
                    MAndPInfoBasePanel.ResetMaterials(m_model);
                    
                    Animation anim = m_model.GetComponent<Animation>();
                    if (anim != null)
                    {
                        anim.wrapMode = WrapMode.Loop;
                        anim.Play("idle");
                        anim.cullingType = AnimationCullingType.BasedOnRenderers;
                    }
                }
            });
        }
    }

    /// <summary>
    /// Uniform scale passed to SetModelParent for player models.
    /// </summary>
    private const int m_modelScale = 560;
    /// <summary>
    /// Builds the player model from the cached props. If none are cached, GetPros sends a request
    /// and nothing shows until OnRecvRankProp calls OnSelectRank again. Stale props are still used
    /// while their refresh is pending.
    /// </summary>
    private void LoadPlayerModel(Transform parent)
    {
        RankPlayerProps props = GetPros(m_curRank.m_roleID, m_curType, true);
        if (props != null)
        {
            int weaponid = 0;
            int wingid = 0;
            if (props.props != null)
            {
                // Picks the weapon (equipment Type 0) and the wing from the equipped list; if
                // several match, the last one wins. Equip ids with no config are skipped.
                for (int i = 0; i < props.props.Count; ++i)
                {
                    Cfgequipment cfg = Cfgequipment.GetFromDict((int)props.props[i].m_equipID);
                    if (cfg != null)
                    {
                        if (cfg.Type == (byte)ItemSystem.EEquipType.EE_Wings) //wing
                        {
                            wingid = cfg.ID;
                        }
                        else if (cfg.Type == 0)  //weapon
                        {
                            weaponid = cfg.ID;
                        }
                    }
                }
            }

            // Any previous skin is destroyed here before a new one replaces it.
            if (m_roleSkin != null)
                m_roleSkin.Destroy();
            m_roleSkin = null;
            m_roleSkin = new PlayerSkinUI(props.race, props.sex, (int)props.career, props.head, weaponid, wingid, props.wingLevel, 15, "");
            // While hasHide is true, the new model starts hidden.
            if (hasHide)
                m_roleSkin.hideUIModel = true;

            m_roleSkin.SetFashion(props.fashionIDs);
              
            // The model is attached to the anchor only when its skin root exists.
            if (m_roleSkin.skin.root != null)
                m_roleSkin.SetModelParent(parent.gameObject, null, new Vector3(10, -180, 0), m_modelScale);
        }
    }

    /// <summary>
    /// Releases both preview kinds. The pet is detached and handed back through GameAssetsLoader,
    /// and the player skin is destroyed. Does nothing when no model is loaded.
    /// </summary>
    private void UnloadModel()
    {
        if (m_model != null)
        {
            m_model.parent = null;
            UniScene.GameAssetsLoader.Unload(ref m_model);
        }
        m_model = null;
        if (m_roleSkin != null)
        {
            m_roleSkin.Destroy();
        }
        m_roleSkin = null;
    }

    /// <summary>
    /// Sets layer on trans and, recursively, on every descendant; a null transform ends the
    /// recursion.
    /// </summary>
    private void ModifyModelLayer(Transform trans, int layer)
    {
        if (trans != null)
        {
            trans.gameObject.layer = layer;
            for (int i = 0; i < trans.childCount; ++i)
            {
                ModifyModelLayer(trans.GetChild(i), layer);
            }
        }
    }

    /// <summary>
    /// Ticks the player skin every frame. While m_isCheckPanel is set, it watches the tracked
    /// panels: one appearing hides the model, and one disappearing shows it again.
    /// </summary>
    public override void OnUpdate()
    {
        if (m_roleSkin != null)
        {
            m_roleSkin.Update();
        }
        if (m_isCheckPanel)
        {
            for (int idx = 0; idx < m_trdPanel.Count; ++idx)
            {
                UIScene Scene = Common.UIManager.Instance.FindUISceneByTypeName(m_trdPanel[idx].name);
                if (Scene != null && !m_trdPanel[idx].isOpen)
                {
                    m_trdPanel[idx].isOpen = true;
                    SetModelVisible(false);
                }
                else if (Scene == null && m_trdPanel[idx].isOpen)
                {
                    m_trdPanel[idx].isOpen = false;
                    SetModelVisible(true);
                }
            }
        }
    }

    private void SetModelVisible(bool visible)
    {
        if (m_model)
        {
            m_model.gameObject.SetActive(visible);
            if (visible)
            {
                Animation anim = m_model.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.wrapMode = WrapMode.Loop;
                    anim.Play("idle");
                }
            }
        }
        if (m_roleSkin != null)
        {
            m_roleSkin.skin.root.gameObject.SetActive(visible);
            if (visible)
            {
                Animation anim = m_roleSkin.skin.root.GetComponent<Animation>();
                if (anim != null)
                {
                    anim.wrapMode = WrapMode.Loop;
                    anim.Play("idle");
                }
            }
        }
        // Polling stays on only while the model is hidden, so OnUpdate can bring the model back
        // once the covering panel closes.
        m_isCheckPanel = !visible;
    }

    /// <summary>
    /// Hides the player model and collapses the pet to scale zero; OnRemoveFormList restores both.
    /// </summary>
    public override void OnInsertToList()
    {
        base.OnInsertToList();
        if (m_roleSkin != null)
        {
            m_roleSkin.hideUIModel = true;
        }
        if (m_model != null)
        {
            m_model.localScale = Vector3.zero;
            StartCoroutine(DelaySetPetPos());
        }
    }

    /// <summary>
    /// Restores the pet scale from its config (UIModelScale 0.5 gives 180), then recomputes the
    /// pet's position.
    /// </summary>
    public override void OnRemoveFormList()
    {
        base.OnRemoveFormList();
        if (m_roleSkin != null)
        {
            m_roleSkin.hideUIModel = false;
        }
        if (m_model != null)
        {
            Cfgpet pet = m_curRank == null ? null : Cfgpet.Get((int)m_curRank.m_rankValue2);
            if (pet != null)
            {
                float scale = 360 * pet.UIModelScale;
                m_model.localScale = new Vector3(scale, scale, scale);
            }
            StartCoroutine(DelaySetPetPos());
        }
    }

    /// <summary>
    /// Waits two physics steps, then places the pet at the Model anchor corrected by its
    /// CharacterController height, as LoadPetModel does.
    /// </summary>
    IEnumerator DelaySetPetPos()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        float height = m_model.GetComponent<CharacterController>().height;
        m_model.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(
            rootTransform.FindChild("PanelOffset/Preview/Model").position, height);
    }
    //关闭当前界面的逻辑处理
    void OnClose(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this);
        
    }

    void OnAbout(GameObject go)
    {
    }

    /// <summary>
    /// Handles MutualPanel options, and its return value goes back to the menu. CheckInfo on a
    /// Guild row with a role id returns true; any other CheckInfo starts the panel polling that
    /// hides the model. ApplyInGuild sends a join request for the guild id held in m_rankValue3.
    /// </summary>
    private bool OnOption(MutualPanel.TOption opt, ulong id, ulong code, string name, int ex)
    {
        bool ret = false;
        switch (opt)
        {
            case MutualPanel.TOption.CheckInfo:
                //排行榜中已经有公会互动 不再使用角色互动的
                if (m_curType == (int)TRankType.Guild && m_curRank != null && m_curRank.m_roleID != 0)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                    m_isCheckPanel = true;
                }
                break;
            case MutualPanel.TOption.Chat:
            case MutualPanel.TOption.SendMail:
            case MutualPanel.TOption.SendFlower:
                ret = false;
                break;
            case MutualPanel.TOption.ApplyInGuild:
                U2GS_RequestJoinGuild msg = new U2GS_RequestJoinGuild();
                msg.m_guildID = (ulong)m_curRank.m_rankValue3;
                Networker.Instance.SendMessage(msg);
                ret = true;
                break;
            default:
                break;
        }
        return ret;
    }

    /// <summary>
    /// A first click on a row highlights it and previews its entry, and a click on the already
    /// selected row opens MutualPanel. For the Guild list the option mask depends on the player's
    /// guild: no guild or the listed guild each get their own option, and any other guild opens
    /// nothing.
    /// </summary>
    void OnSelectItem(GameObject go)
    {
        if (m_selectRank == go.transform)
        {
            if (m_curRank != null)
            {
                uint Option = 0;
                if (m_curType == (int)TRankType.Guild)
                {
                    ulong guildid = Singleton<Guild.GuildManager>.Instance.guildID;
                    if (guildid == 0)
                    {
                        Option = 0x00000400U; //可申请加入
                    }
                    else
                    {
                        if (m_curRank != null && (long)guildid == m_curRank.m_rankValue3)
                        {
                            Option = 4U; //退会
                        }
                        else
                        {
                            return ;
                        }
                    }
                }
                else
                {
                    // Every non-guild list uses this fixed option mask.
                    Option = 0x0000021FU;
                }
                
                //上面设置默认选项 下面的函数可以进行系统定制化的选项选择
                RankPlayerProps props = GetPros(m_curRank.m_roleID, m_curType);
                MutualPanel panel = MutualPanel.Open(m_curRank.m_name, m_curRank.m_roleID, props == null ? 0 : props.code, Option, go, null);
                panel.onOption += OnOption;
            }
            return;
        }
        if(m_selectRank != null)
        {
            UISprite currSel = m_selectRank.FindChild("Sel").GetComponent<UISprite>();
            currSel.enabled = false;
        }
        m_selectRank = go.transform;
        if (m_selectRank != null)
        {
            UISprite currSel = m_selectRank.FindChild("Sel").GetComponent<UISprite>();
            currSel.enabled = true;
            UIEventListener childListener = m_selectRank.GetComponent<UIEventListener>();
            // SetupRankItem stored this RankInfo on the Bg listener.
            RankInfo info = childListener.parameter as RankInfo;
            OnSelectRank(ref info);
        }
    }

    /// <summary>
    /// Click handler for category toggles. It moves the SubClick marker to this item and reloads
    /// only when the id in listener.parameter differs from the current category, so a re-click does
    /// not restart the fill.
    /// </summary>
    void OnSelectType(GameObject go)
    {
        base.OnClick_MainToggle(go);
        for (int i = 0; i < go.transform.parent.childCount; i++)
        {
            go.transform.parent.GetChild(i).Find("SubClick").gameObject.SetActive(false);
        }
        go.transform.FindChild("SubClick").gameObject.SetActive(true);
        UIEventListener listener = go.transform.GetComponent<UIEventListener>();
        int rid = (int)listener.parameter;
        if(m_curType != rid)
        {
            OnSelectType(rid);
        }
    }

    /// <summary>
    /// Turns the model around Y by the negative of the horizontal drag; for example, a drag of 10
    /// to the right turns it by -10 degrees.
    /// </summary>
    void OnDragModel(GameObject go, Vector2 delta)
    {
        if (m_model)
        {
            m_model.Rotate(0f, -delta.x, 0f);
        }
        if (m_roleSkin != null && m_roleSkin.skin.root != null)
        {
            m_roleSkin.skin.root.Rotate(0f, -delta.x, 0f);
        }
    }

    /// <summary>
    /// Reloads the list only when the arriving category is the one shown.
    /// </summary>
    void OnRecvRankInfo(byte type)
    {
        if (m_curType == type)
        {
            OnSelectType((int)type);
        }
    }

    /// <summary>
    /// Rebuilds the preview when fresh props arrive for the selected entry's player.
    /// </summary>
    void OnRecvRankProp(ulong playerID)
    {
        if (m_curRank != null && m_curRank.m_roleID == playerID)
        {
            OnSelectRank(ref m_curRank);
        }
    }


    /// <summary>
    /// Returns the cached snapshot, which may be stale or null. When reqeust is true, it sends a
    /// refresh if the entry is missing, unstamped, older than 300 seconds, or has code 0 and is
    /// older than 60 seconds. Example: an entry stored at time 100 with code 0 and read at 170
    /// triggers a new request, yet the old entry is still returned. The reply arrives later through
    /// SetRankProp.
    /// </summary>
    private static RankPanel.RankPlayerProps GetPros(ulong playerID, int type, bool reqeust = true)
    {
        RankPlayerProps props = null;
        if (!s_props.TryGetValue(playerID, out props) || props.time == 0 || 
            (Time.time - props.time) > (5 * 60)  ||
            (props.code == 0 && (Time.time - props.time) > (1 * 60)))
        {
            if (reqeust)
            {
                U2GS_RequestPropList msg = new U2GS_RequestPropList();
                msg.m_roleID = playerID;
                msg.m_type = (byte)type;
                Networker.Instance.SendMessage(msg);
            }
        }
        return props;
    }

    /// <summary>
    /// Returns the cached list for rank, or sends a request and returns null. A cached list, even
    /// an empty one, is returned without asking the server again until ClearData removes it.
    /// </summary>
    public static List<RankInfo> GetDatas(int rank)
    {
        List<RankInfo> infos = null;
        if (!s_rank.TryGetValue(rank, out infos))
        {
            U2GS_RequestRank msg = new U2GS_RequestRank();
            msg.m_type = (byte)rank;
            Networker.Instance.SendMessage(msg);
        }
        return infos;
    }

    /// <summary>
    /// Type 0 empties both caches; any other value removes only that rank list and keeps the player
    /// props.
    /// </summary>
    public static void ClearData(int type = 0)
    {
        if (type == 0)
        {
            if (s_props != null)
            {
                s_props.Clear();
            }
            if (s_rank != null)
            {
                s_rank.Clear();
            }
        }else
        {
            s_rank.Remove(type);
        }
    }

    /// <summary>
    /// Shows the player's downloaded head picture when RoleHeadPicManager has one; otherwise it
    /// shows the class icon set by SetHeadIcon.
    /// </summary>
    private void OnPicDownloadHandler(ulong id, Transform item)
    {
        Texture2D pic = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(id, true, true);
        UITexture texture = item.Find("head/Texture").GetComponent<UITexture>();
        GameObject headicon = item.FindChild("head/icon").gameObject;
        if (pic != null && texture != null)
        {
            headicon.SetActive(false);
            texture.gameObject.SetActive(true);
            texture.mainTexture = pic;
        }
        else
        {
            headicon.SetActive(true);
            texture.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does the same as OnPicDownloadHandler for the footer head, applied only when id matches the
    /// role id held in getProps.
    /// </summary>
    private static void OnMyPicDownloadHandler(ulong id, PelnoTra.RolePropertyComponent getProps, GameObject  m_headoffset)
    {
        if (getProps != null && getProps.GetBaseProp<ulong>(RolebaseAttribute.RoleID) == id)
        {
            Texture2D pic = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(id, true, true);
            GameObject texture = m_headoffset.transform.FindChild("Texture").gameObject;
            if (pic != null)
            {
                m_headoffset.transform.FindChild("icon").gameObject.SetActive(false);
                texture.SetActive(true);
                texture.GetComponent<UITexture>().mainTexture = pic;
            }
            else
            {
                m_headoffset.transform.FindChild("icon").gameObject.SetActive(true);
                texture.SetActive(false);
            }
        }
    }
}
