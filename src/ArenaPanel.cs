/*
 * Drives the arena screen. On load it binds the panel's widgets, makes sure there are three
 * challenger cards, and fills them from data already cached in ArenaPanelManager. It then
 * subscribes to that manager's callbacks so later server replies redraw the local stats, the
 * opponent cards, single player models and the battle record. Clicks on a card lead through a cost
 * confirmation and a map check to a challenge request. Models and loaded textures are owned by the
 * panel, and OnPreDestroy releases them and undoes every subscription made in InitArenaEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using Common;
using Locale;
using Network.Messages;
using PelnoTra;
using Common.CommonHelper;
public class ArenaPanel : MaximizeBasePanel
{
    private const int ChallengerCount = 3;
    /// <summary>
    /// Reuses an arena panel that already exists and only reactivates its root object; the prefab
    /// is loaded through UIManager only when no instance is found.
    /// </summary>
    public static ArenaPanel Open()
    {
        ArenaPanel arenaPanel = UIManager.Instance.FindUISceneByType<ArenaPanel>();
        if (arenaPanel == null)
        {
            arenaPanel = UIManager.Instance.OpenScene<ArenaPanel>("UI/Panel/ArenaPanel/ArenaPanel", true);
            return arenaPanel;
        }
        arenaPanel.rootGameObject.SetActive(true);
        return arenaPanel;
    }

    public static void Close()
    {
        ArenaPanel arenaPanel = UIManager.Instance.FindUISceneByType<ArenaPanel>(false);
        if (arenaPanel != null)
        {
            UIManager.Instance.CloseScene(arenaPanel);
        }
    }

    /// <summary>
    /// Builds the UI in a fixed order: widgets are looked up and the card array is filled before
    /// InitArenaData draws the cached data. The manager callbacks are subscribed only after that,
    /// and hasLoad is set last, so the public callbacks that check it ignore calls made before the
    /// panel is ready.
    /// </summary>
    protected override void OnLoadPanelUI()
    {
        base.OnLoadPanelUI();
        m_bgTextures = new List<UITexture>();

        Common.UIManager.Instance.OpenCamera(CameraType.Arena);

        Transform challengers = m_panelOffset.Find("PlayerCardsShow/List");
        m_challengers = new Transform[ChallengerCount];
        m_playerSkins = new List<PlayerSkinUI>();

        // Every card is a copy of the first child. Each is renamed to that base name plus its
        // index, for example "Card0", "Card1", "Card2", until InitTargetsData renames it to a role
        // ID.
        string cardBaseName = challengers.GetChild(0).name;
        for (int i = 0; i < 3; i++)
        {
            GameObject go;
            // If the prefab holds fewer than three cards, the first card is cloned, parented under
            // the list and given a reset transform, so indexes 0 to 2 always exist before
            // GetChild(i) runs.
            if (i >= challengers.childCount)
            {
                go = GameObject.Instantiate(challengers.GetChild(0).gameObject) as GameObject;
                if (go != null)
                {
                    go.transform.parent = challengers;
                    go.transform.Reset();
                }
            }

            m_challengers[i] = challengers.GetChild(i);
            m_challengers[i].name = cardBaseName + i;
        }

        // The grid is repositioned after cloning so that added cards are laid out beside the
        // existing ones.
        UIGrid grid = challengers.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }

        Transform bg = m_panelOffset.Find("Bg");
        AddTextrue("Textures/UI/Base_Bg_40", bg);

        Transform clip = m_panelOffset.Find("ContentsFrame/PlayerArenaStatusClip");
        m_randNum = clip.Find("ArenaRank_Label/Sprite").GetComponent<UIArrayTexture>();
        m_powerNum = clip.Find("ArenaBattleValue_Label/Sprite").GetComponent<UIArrayTexture>();
        m_challengeNum = clip.Find("ArenaChallengeCount_Label").GetComponent<UILabel>();

        m_refreshButtonSprite = m_panelOffset.Find("ContentsFrame/PlayerArenaInteraction/RefreshOpponent_Btn").GetComponent<UISprite>();
        // If the refresh cooldown is already running when the UI is bound, for example because
        // Awake has requested a list, the button starts gray to match the state Update keeps.
        if (m_refreshTimeCD > 0)
        {
            m_refreshButtonSprite.color = Color.gray;
        }
        m_refreshButtonText = m_panelOffset.Find("ContentsFrame/PlayerArenaInteraction/RefreshOpponent_Btn/Label").GetComponent<UILabel>();
        // The button's original caption is saved here because Update appends the countdown to it
        // and later restores it.
        m_refreshText = m_refreshButtonText.text;
        m_desc = m_panelOffset.Find("ContentsFrame/PlayerArenaInteraction/jjc_rewardtimetext").GetComponent<UILabel>();

        
        m_battleRecord = m_panelOffset.Find("SubPanel/BattleRecordPanel").gameObject.AddComponent<ArenaBattleRecordSubPanel>();

        InitArenaData();
        InitArenaEvent();
        hasLoad = true;
    }

    void Awake()
    {
        // Requests a fresh opponent list as soon as the component wakes and starts the refresh
        // cooldown. OnClick_Refresh null-checks the sprite because the widgets may not be bound
        // yet.
        OnClick_Refresh(null);
    }

    /// <summary>
    /// Each time the panel is re-enabled, every existing challenger model gets an Update call so it
    /// is refreshed after being hidden.
    /// </summary>
    void OnEnable()
    {
        if (m_playerSkins != null)
        {
            for (int i = 0; i < m_playerSkins.Count; i++)
            {
                if (m_playerSkins[i] != null)
                {
                    m_playerSkins[i].Update();
                }
            }
        }
    }

    /// <summary>
    /// Loads a texture asynchronously and puts it on the target's UITexture. The texture is also
    /// recorded in m_dynaUsedTextures and m_bgTextures so that OnPreDestroy can unload it.
    /// </summary>
    void AddTextrue(string path, Transform trans)
    {
        TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
        {
            Texture2D tex = retObject as Texture2D;
            if (tex != null)
            {
                // The callback may run after the panel has been destroyed. The Unity null checks
                // on this and rootTransform detect that, and in that case the texture is unloaded
                // at once so it does not stay in memory with no owner.
                if (m_dynaUsedTextures != null && this && this.rootTransform)
                {
                    m_dynaUsedTextures.Add(tex);
                    if (trans != null)
                    {
                        UITexture texture = trans.GetComponent<UITexture>();
                        if (texture != null)
                        {
                            texture.mainTexture = tex;
                            m_bgTextures.Add(texture);
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            }

        }, 0);

    }

    /// <summary>
    /// Each manager subscription made here has a matching unsubscribe in OnPreDestroy. Without it,
    /// the manager would keep calling into a destroyed panel.
    /// </summary>
    void InitArenaEvent()
    {
        Transform eventTransform = m_panelOffset.Find("ContentsFrame/PlayerArenaInteraction");
        UIEventListener.Get(eventTransform.Find("KingWorship_Btn").gameObject).onClick += OnClick_KingWorship;
        UIEventListener.Get(eventTransform.Find("BattleRecord_Btn").gameObject).onClick += OnClick_Record;
        UIEventListener.Get(eventTransform.Find("RefreshOpponent_Btn").gameObject).onClick += OnClick_Refresh;

        ArenaPanelManager.Instance.selfBattleInfoCallBack += InitLocalData;
        ArenaPanelManager.Instance.challengersInfoCallBack += InitTargetsData;
        ArenaPanelManager.Instance.updatePlayerModel += ReSetPlayerModel;
        ArenaPanelManager.Instance.recordCallBack += ReSetRecordData;
    }

    /// <summary>
    /// 初始化竞技场相关数据,设置界面
    /// </summary>
    public void InitArenaData()
    {
        //初始化本地数据
        if (ArenaPanelManager.Instance.localBattleInfo != null)
        {
            InitLocalData(ArenaPanelManager.Instance.localBattleInfo);
        }
        //初始化对战数据
        if (ArenaPanelManager.Instance.challengers != null)
        {
            InitTargetsData(ArenaPanelManager.Instance.challengers);
        }
    }

    /// <summary>
    /// 初始化本地玩家数据
    /// </summary>
    void InitLocalData(SelfBattleInfo info)
    {
        // The rank is drawn as two segments: the fixed numChar prefix, then the rank digits in the
        // glyph set based on 'A'. Power uses the glyph set based on '1'.
        m_randNum.SetStrContent(Color.white, new UIArrayTexture.StrAndChar[] { numChar, new UIArrayTexture.StrAndChar(info.m_ranksort.ToString(), 'A') });
        m_powerNum.SetStrContent(info.m_fightingCapacity.ToString(), Color.white, '1');

        // The count shows free challenges first and then extra ones. With 5 free and 10 max: cur 2
        // shows "3/5", and cur 7 takes the else branch and shows "(10-7)/(10-5)" = "3/5".
        int initTimes = Database.Cfgglobalsetup.GetInt("jjc_1v1_freetimes");
        if (info.m_cur_ChallengeTimes < initTimes)
        {
            m_challengeNum.text = (initTimes - info.m_cur_ChallengeTimes) + "/" + initTimes;
        }
        else
        {
            m_challengeNum.text = (info.m_max_ChallengeTimes - info.m_cur_ChallengeTimes) + "/" + (info.m_max_ChallengeTimes - initTimes);
        }

    }

    /// <summary>
    /// Maps each decimal digit to a character offset from s, where '1' maps to s itself. With s
    /// 'A', addstr "x" and value 12, the result is "xAB". A null prefix is treated as empty.
    /// </summary>
    string GetNumberStr(char s, string addstr, ulong value)
    {
        string digits = value.ToString();
        string result = addstr ?? "";
        for (int i = 0; i < digits.Length; ++i)
        {
            result += (char)(s + (digits[i] - '1'));
        }
        return result;
    }

    /// <summary>
    /// 初始化对手数据
    /// </summary>
    void InitTargetsData(List<ArenaPanelManager.ChallengerInfo> targetList)
    {
        for (int i = 0; i < m_playerSkins.Count; i++)
        {
            if (m_playerSkins[i] != null)
            {
                m_playerSkins[i].Destroy();
            }
        }
        m_playerSkins.Clear();

        // m_playerSkins gains one entry per shown card, null when no model could be built. Its
        // index therefore matches the card index for the first targetList.Count cards, and
        // ReSetPlayerModel relies on that.
        for (int i = 0; i < ChallengerCount; i++)
        {
            //多了没数据的需要隐藏
            if (i >= targetList.Count)
            {
                m_challengers[i].gameObject.SetActive(false);
            }
            else
            {
                m_challengers[i].gameObject.SetActive(true);
                LadderTargetInfo info = targetList[i].battleInfo;
                bool isMonster = !ArenaPanelManager.Instance.CheckRoleIDIsPlayer(info.m_roleID);
                // The card is renamed to the opponent's role ID. ReSetPlayerModel later finds the
                // card for an incoming model by matching this name.
                m_challengers[i].name = info.m_roleID.ToString();
                UILabel name = m_challengers[i].Find("Name").GetComponent<UILabel>();
                if (isMonster)
                {
                    // The cache key joins rank and role ID, for example rank 12 and ID 3005 give
                    // "12_3005". The same non-player opponent at the same rank keeps the same
                    // generated name across refreshes and sessions.
                    string localString = info.m_ranksort + "_" + info.m_roleID;
                    if (!string.IsNullOrEmpty(PlayerPrefs.GetString(localString)))
                    {
                        //随机值缓存
                        info.m_name = PlayerPrefs.GetString(localString);
                    }
                    else
                    {
                        //防止重名
                        info.m_name = RandName((Sex)info.m_sex, localString);
                    }
                }



                name.text = info.m_name;
                name.gameObject.SetActive(true);


                UIArrayTexture rank = m_challengers[i].Find("Rank").GetComponent<UIArrayTexture>();
                rank.SetStrContent(Color.white, new UIArrayTexture.StrAndChar[] { numChar, new UIArrayTexture.StrAndChar(info.m_ranksort.ToString(), 'A') });
                rank.gameObject.SetActive(true);

                UIArrayTexture power = m_challengers[i].Find("Power").GetComponent<UIArrayTexture>();
                power.SetStrContent(info.m_fightingCapacity.ToString(), Color.white, '1');
                power.gameObject.SetActive(true);

                Transform modelParent = m_challengers[i].Find("Model");
                GameObject modelParentGO = modelParent.gameObject;

                PlayerSkinUI dummyPlayer = null;
                if (isMonster)
                {
                    dummyPlayer = InitMonsterModel((int)info.m_roleID);
                }
                else
                {
                    // A player opponent with no model info gets a null entry here. Its model can
                    // arrive later through the updatePlayerModel callback.
                    if (targetList[i].modelInfo != null)
                    {
                        dummyPlayer = InitPlayerModel(targetList[i].modelInfo);
                        dummyPlayer.SetFashion(targetList[i].modelInfo.m_fashionIDs);
                        dummyPlayer.Play("idle", WrapMode.Once);
                    }
                }
                if (dummyPlayer != null)
                {
                    dummyPlayer.SetModelParent(modelParentGO, modelParentGO, new Vector3(0, 180, 0), m_modelScale);
                }
                m_playerSkins.Add(dummyPlayer);

                UIEventListener listener = UIEventListener.Get(m_challengers[i].Find("Button").gameObject);
                // The opponent's data rides on the button's listener so OnClick_Challenge can read
                // it back. onClick is assigned rather than added so repeated refreshes do not
                // stack handlers.
                listener.parameter = info;
                listener.onClick = OnClick_Challenge;


            }
        }


    }

    /// <summary>
    /// Returns null for ID 0 or for an ID with no monster row. In that case the card shows no model
    /// and a null entry is stored.
    /// </summary>
    PlayerSkinUI InitMonsterModel(int monsterID)
    {
        if (monsterID != 0)
        {
            Database.Cfgmonster monster = Database.Cfgmonster.Get(monsterID);
            if (monster != null)
            {
                PlayerSkinUI model = new PlayerSkinUI(monster.race, monster.sex, monster.career, monster.head, monster.weapon, monster.body, monster.wingLv, UniScene.LayerUtils.UIRole, "");
                // New models inherit the panel's current hidden state so that models created while
                // hasHide is set stay hidden.
                if (hasHide)
                {
                    model.hideUIModel = true;
                }
                return model;
            }
        }
        return null;
    }

    /// <summary>
    /// Finds the weapon and wing by scanning equipment: type 0 sets the weapon and type 3 sets the
    /// wing. A later matching entry overwrites an earlier one, and either value stays 0 if none is
    /// found.
    /// </summary>
    PlayerSkinUI InitPlayerModel(GS2U_SendPropList info)
    {
        List<PlayerEquip> pe = info.m_equipIDList;
        int weapon = 0;
        int wing = 0;
        if (pe != null)
        {
            for (int i = 0; i < pe.Count; i++)
            {
                PlayerEquip peq = pe[i];
                if (peq != null)
                {
                    Database.Cfgequipment dbequip = Database.Cfgequipment.GetFromDict(peq.m_equipID);
                    if (dbequip != null)
                    {
                        if (dbequip.Type == 3)
                        {
                            wing = dbequip.ID;
                        }
                        if (dbequip.Type == 0)
                        {
                            weapon = dbequip.ID;
                        }
                    }

                }
            }
        }

        PlayerSkinUI player = new PlayerSkinUI((int)info.m_race, (int)info.m_sex, (int)info.m_career, info.m_head, weapon, wing, info.m_wingLevel, UniScene.LayerUtils.UIRole, "");
        if (hasHide)
        {
            player.hideUIModel = true;
        }
        return player;
    }

    #region
    /// <summary>
    /// Builds a name from the first-name column of one random row and the boy or girl column of
    /// another. Range(1, rowCount) picks IDs from 1 to rowCount-1. The method calls itself again
    /// while the name equals a current opponent's name or the local player's name, and the accepted
    /// name is stored in PlayerPrefs under localString.
    /// </summary>
    string RandName(Sex sex, string localString)
    {
        string randomName = "";
        int id = UnityEngine.Random.Range(1, Database.Cfgrndname.rowCount);
        Database.Cfgrndname first = Database.Cfgrndname.Get(id);
        id = UnityEngine.Random.Range(1, Database.Cfgrndname.rowCount);
        Database.Cfgrndname surename = Database.Cfgrndname.Get(id);
        if (first != null && surename != null)
        {
            randomName = first.firstname + ((sex == Sex.Male) ? surename.boyname : surename.girlname);
        }
        if (ArenaPanelManager.Instance.challengers != null)
        {
            for (int i = 0; i < ArenaPanelManager.Instance.challengers.Count; i++)
            {
                if (ArenaPanelManager.Instance.challengers[i].battleInfo.m_name == randomName)
                {
                    return RandName(sex, localString);
                }
            }
        }
        if (LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name) == randomName)
        {
            return RandName(sex, localString);
        }

        PlayerPrefs.SetString(localString, randomName);
        return randomName;

    }

    #endregion


    /// <summary>
    /// Counts the refresh cooldown down each frame and shows it on the button, for example
    /// "Refresh(3.2)". When it reaches zero or below, the caption and the white color are restored
    /// so the button looks usable again.
    /// </summary>
    void Update()
    {
        if (m_refreshTimeCD > 0)
        {
            m_refreshTimeCD -= Time.deltaTime;
            if (m_refreshButtonText != null)
            {
                m_refreshButtonText.text = m_refreshText + "(" + m_refreshTimeCD.ToString("0.0") + ")";
            }


            if (m_refreshTimeCD <= 0)
            {
                if (m_refreshButtonText != null)
                {
                    m_refreshButtonText.text = m_refreshText;
                }
                if (m_refreshButtonSprite != null)
                {
                    m_refreshButtonSprite.color = Color.white;
                }
            }


        }

    }

    /// <summary>
    /// Teardown mirrors the load. It closes the arena camera, unloads background textures, destroys
    /// models and removes the four manager subscriptions. The UIManager check covers the case where
    /// the manager is already gone.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (Common.UIManager.Instance != null)
        {
            Common.UIManager.Instance.CloseCamera(CameraType.Arena);
        }

        for (int i = 0; i < m_bgTextures.Count; i++)
        {
            UITexture bgTexture = m_bgTextures[i];
            CommonHelper.UIHelps.UnloadTexture(ref bgTexture);
        }

        for (int i = 0; i < m_playerSkins.Count; i++)
        {
            if (m_playerSkins[i] != null)
            {
                m_playerSkins[i].Destroy();
            }
        }
        m_playerSkins.Clear();


        ArenaPanelManager.Instance.selfBattleInfoCallBack -= InitLocalData;
        ArenaPanelManager.Instance.challengersInfoCallBack -= InitTargetsData;
        ArenaPanelManager.Instance.updatePlayerModel -= ReSetPlayerModel;
        ArenaPanelManager.Instance.recordCallBack -= ReSetRecordData;
    }

    #region
    string m_refreshText = string.Empty;
    /// <summary>
    /// Scale passed to SetModelParent for every challenger model.
    /// </summary>
    int m_modelScale = 360;
    /// <summary>
    /// Prefix glyph segment drawn before the digits of each rank display.
    /// </summary>
    UIArrayTexture.StrAndChar numChar = new UIArrayTexture.StrAndChar("~");
    #endregion

    /// <summary>
    /// Seconds the refresh button stays locked after a request.
    /// </summary>
    const float RefreshTimeCD = 4.0f;
    public const int msr_arenaMapID = 184;
    Transform[] m_challengers;
    List<UITexture> m_bgTextures;
    List<PlayerSkinUI> m_playerSkins;
    UIArrayTexture m_randNum;
    UIArrayTexture m_powerNum;
    UILabel m_challengeNum;
    UILabel m_desc;
    UISprite m_refreshButtonSprite;
    UILabel m_refreshButtonText;
    /// <summary>
    /// Stays above zero while a refresh is locked. OnClick_Refresh sets it and Update counts it
    /// down.
    /// </summary>
    float m_refreshTimeCD = 0.0f;
    ArenaBattleRecordSubPanel m_battleRecord;
    /// <summary>
    /// Set only at the end of OnLoadPanelUI. It gates ChallengeTagCostConfirm and the public
    /// manager callbacks.
    /// </summary>
    bool hasLoad = false;

    /// <summary>
    /// Shows a confirm dialog and runs func only when the player presses Confirm. Cancel has no
    /// delegate. Before the panel has loaded, nothing is shown and func never runs.
    /// </summary>
    public void ChallengeTagCostConfirm(System.Action func)
    {
        if (!hasLoad)
        {
            return;
        }
        string message = string.Format(TextManager.GetText_S(TextDef.common_Arena_ChallengeConfirm));
        SelfBattleInfo info = ArenaPanelManager.Instance.localBattleInfo;
        // When the challenge costs money, the plain prompt is replaced by one that shows the
        // amount in green and the currency name. Bound gold and bound diamond are named as their
        // unbound forms.
        if (info.m_money > 0)
        {
            string moneyColorStr = string.Empty;
            string moneyType = string.Empty;
            WealthType wt = (WealthType)info.m_moneyType;
            if (wt == WealthType.BindGold)
            {
                wt = WealthType.Gold;
            }
            if (wt == WealthType.BindDiamond)
            {
                wt = WealthType.Diamond;
            }
            moneyType = RoleDefine.GetNameOfWealthyType((int)wt);
            moneyColorStr = info.m_money.ToString();
            message = string.Format(TextManager.GetText_S(TextDef.common_Arena_ChallengeCostConfirm), UIHelps.GetUILabelColorStr(moneyColorStr, Color.green), moneyType);
        }
        ButtonInformation confirmButton = new ButtonInformation();
        confirmButton.buttonDelegate = delegate(GameObject _go)
       {
           func();
       };
        ButtonInformation cancelButton = new ButtonInformation();

        confirmButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
        cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, message, confirmButton, cancelButton, 40);
    }

    /// <summary>
    /// Returns true when the arena map has no settings row, or when its scene asset file is
    /// present. A challenge is sent only in those cases.
    /// </summary>
    public static bool CheckAresExist()
    {
        Database.Cfgmapsetting mapSet = Database.Cfgmapsetting.Get(msr_arenaMapID);
        return mapSet == null || ResourcePatch.CheckSceneAssetFile(mapSet.id, mapSet.GetLevelName());
    }


    #region
    void OnClick_KingWorship(GameObject go)
    {
        ArenaPanelManager.Instance.RequestKingList();
        ArenaKingWorshipPanel.Open(transform);
    }

    void OnClick_Record(GameObject go)
    {
        ArenaPanelManager.Instance.RequestRecord();
        m_battleRecord.gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing while the cooldown runs. Otherwise it requests a new opponent list, restarts
    /// the four-second lock and grays the button, which Update whitens again later.
    /// </summary>
    void OnClick_Refresh(GameObject go)
    {
        if (m_refreshTimeCD <= 0)
        {
            ArenaPanelManager.Instance.RequestLadderTargetList();
            m_refreshTimeCD = RefreshTimeCD;
            if (m_refreshButtonSprite != null)
            {
                m_refreshButtonSprite.color = Color.gray;
            }
        }

    }

    /// <summary>
    /// Reads back the opponent data stored on the clicked button. After confirmation and the map
    /// check, it closes the daily panel and challenges a player by role ID, or a non-player by rank
    /// and generated name. That name is saved under "ArenaMonsterName".
    /// </summary>
    void OnClick_Challenge(GameObject go)
    {
        UnityEngine.Object _go = go;
        LadderTargetInfo info = (_go as GameObject).GetComponent<UIEventListener>().parameter as LadderTargetInfo;
        if (info != null)
        {
            ChallengeTagCostConfirm(delegate()
            {
                if (CheckAresExist())
                {
                    NewDailyPanel.Close();
                    if (ArenaPanelManager.Instance.CheckRoleIDIsPlayer(info.m_roleID))
                    {
                        ArenaPanelManager.Instance.ChallengeByRoleID(info.m_roleID);
                    }
                    else
                    {
                        ArenaPanelManager.Instance.ChallengeByRank(info.m_ranksort, info.m_name);
                        PlayerPrefs.SetString("ArenaMonsterName", info.m_name);
                    }
                }
            });
        }
    }


    /// <summary>
    /// Swaps in a newly arrived player model for the card whose name equals the role ID. The old
    /// model in the same slot is destroyed first. Calls before load, or with null info, are
    /// ignored.
    /// </summary>
    public void ReSetPlayerModel(GS2U_SendPropList info)
    {
        if (info == null || !hasLoad)
        {
            return;
        }
        for (int i = 0; i < 3; i++)
        {
            if (m_challengers[i].name == info.m_roleID.ToString())
            {
                PlayerSkinUI skin = InitPlayerModel(info);
                skin.SetFashion(info.m_fashionIDs);
                skin.Play("idle", WrapMode.Once);

                Transform modelParent = m_challengers[i].Find("Model");
                GameObject modelParentGO = modelParent.gameObject;
                if (skin != null)
                {
                    skin.SetModelParent(modelParentGO, modelParentGO, new Vector3(0, 180, 0), m_modelScale);
                    if (m_playerSkins[i] != null)
                    {
                        m_playerSkins[i].Destroy();
                    }
                    m_playerSkins[i] = skin;
                }



                break;
            }
        }


    }

    /// <summary>
    /// Opens the battle record subpanel and fills it with the received notes, but only once the
    /// panel has loaded.
    /// </summary>
    public void ReSetRecordData(GS2U_BattleNotes info)
    {
        if (m_battleRecord != null && hasLoad)
        {
            m_battleRecord.gameObject.SetActive(true);
            m_battleRecord.SetBattleNotes(info);
        }
    }

    #endregion


    /// <summary>
    /// While the panel is in this list, every existing challenger model is hidden. OnRemoveFormList
    /// shows them again.
    /// </summary>
    public override void OnInsertToList()
    {
        base.OnInsertToList();
        if (m_playerSkins != null)
        {
            for (int i = 0; i < m_playerSkins.Count; i++)
            {
                if (m_playerSkins[i] != null)
                {
                    m_playerSkins[i].hideUIModel = true;

                }
            }
        }
    }

    public override void OnRemoveFormList()
    {
        if (m_playerSkins != null)
        {
            for (int i = 0; i < m_playerSkins.Count; i++)
            {
                if (m_playerSkins[i] != null)
                {
                    m_playerSkins[i].hideUIModel = false;
                }
            }
        }
    }

    public enum RePositionTransition
    {
        DEFAULT = 0,
        REPOSITION = 1,
        WAITING = 2,
        RECENTER = 3,
    }
}
